/*
 * Reference-counts two kinds of shared rendering resource. For each RenderToTexture key, the first
 * acquire instantiates a copy of the creator's root game object and the release that brings the
 * count to zero destroys it. Mesh projectors are counted per instance ID, and the main camera
 * renders a depth texture while any projector is registered. SetMainCamera has to be called before
 * the first projector registers or unregisters, because both paths write to mainCamera.
 */
using DallaVo.Hierarchy;
using DallaVo.Pattern;
using DallaVo.Rendering.Projector;
using DallaVo.UnityWrapper;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace DallaVo.Rendering
{
    public class RenderManager : Manager
    {
        /// <summary>
        /// One shared instance per creator and id pair; the count says how many users currently
        /// hold it.
        /// </summary>
        private readonly Dictionary<RenderToTextureUniqueId, ReferenceCount<GameObject>> instanceReferenceCountsByRenderToTexture = new Dictionary<RenderToTextureUniqueId, ReferenceCount<GameObject>>();
        private readonly Dictionary<MeshProjectorUniqueId, ReferenceCount<MeshProjector>> instanceReferenceCountsByMeshProjector = new Dictionary<MeshProjectorUniqueId, ReferenceCount<MeshProjector>>();
        private Camera mainCamera;
        
        public void SetMainCamera(Camera camera)
        {
            this.mainCamera = camera;
        }

        /// <summary>
        /// Repeated acquires with an equal key share one instance, e.g. two usages of the same
        /// creator and id take the count to 2 without a second Instantiate.
        /// </summary>
        public void AcquireRenderToTexture(RenderToTextureUniqueId renderToTextureIds)
        {
            RenderToTextureCreator renderToTexture = renderToTextureIds.renderToTexture;
            string id = renderToTextureIds.id;

            if (!instanceReferenceCountsByRenderToTexture.TryGetValue(renderToTextureIds, out ReferenceCount<GameObject> value))
            {
                // The whole hierarchy above the creator is copied, not just the creator's own
                // object.
                GameObject renderToTextureGameObject = renderToTexture.transform.root.gameObject;
                value = new ReferenceCount<GameObject>(HierarchyHelper.Instantiate(Initialiser, renderToTextureGameObject));
                instanceReferenceCountsByRenderToTexture.Add(renderToTextureIds, value);
            }
            value.Acquire();
        }

        /// <summary>
        /// Each call must pair with an earlier acquire of an equal key; at a count of zero the copy
        /// is destroyed and the key removed, so a later acquire creates a fresh copy.
        /// </summary>
        public void ReleaseRenderToTexture(RenderToTextureUniqueId renderToTextureIds)
        {
            RenderToTextureCreator renderToTexture = renderToTextureIds.renderToTexture;
            string id = renderToTextureIds.id;

            if (instanceReferenceCountsByRenderToTexture.TryGetValue(renderToTextureIds, out ReferenceCount<GameObject> value))
            {
                value.Release();
                if (value.referenceCount == 0)
                {
                    HierarchyHelper.Destroy(value.data);
                    instanceReferenceCountsByRenderToTexture.Remove(renderToTextureIds);
                }
            }
            else
            {
                // Releasing a key that is not held, or one already released to zero, throws.
                throw new InvalidOperationException(string.Concat(new object[]
                {
                    "We have not acquired the specified RenderToTexture to be able to release it (renderToTexture=",
                    renderToTexture,
                    ", id='",
                    id,
                    "')."
                }));
            }
        }

        /// <summary>
        /// Null projectors are ignored. The depth texture is switched on only when the dictionary
        /// was empty, before the first entry is added.
        /// </summary>
        public void RegisterMeshProjector(MeshProjector projector)
        {
            if (projector != null)
            {
                MeshProjectorUniqueId key = new MeshProjectorUniqueId(projector);
                if (instanceReferenceCountsByMeshProjector.Count == 0)
                {
                    mainCamera.depthTextureMode = DepthTextureMode.Depth;
                }
                if (!instanceReferenceCountsByMeshProjector.TryGetValue(key, out ReferenceCount<MeshProjector> value))
                {
                    value = new ReferenceCount<MeshProjector>(projector);
                    instanceReferenceCountsByMeshProjector.Add(key, value);
                }
                // Counts repeated registrations of the same projector; each one needs a matching
                // unregister.
                value.Acquire();
            }
        }

        /// <summary>
        /// The depth texture is switched off once the last entry is removed; an unregister that
        /// leaves other entries changes nothing on the camera.
        /// </summary>
        public void UnregisterMeshProjector(MeshProjector projector)
        {
            if (projector != null)
            {
                MeshProjectorUniqueId key = new MeshProjectorUniqueId(projector);
                if (instanceReferenceCountsByMeshProjector.TryGetValue(key, out ReferenceCount<MeshProjector> value))
                {
                    value.Release();
                    if (value.referenceCount == 0)
                    {
                        instanceReferenceCountsByMeshProjector.Remove(key);
                    }
                    if (instanceReferenceCountsByMeshProjector.Count == 0)
                    {
                        mainCamera.depthTextureMode = DepthTextureMode.None;
                    }
                }
                else
                {
                    // Unregistering a projector with no entry throws, so unregisters cannot
                    // outnumber registers.
                    throw new InvalidOperationException(string.Concat(new object[]
                    {
                        "We have not acquired the specified MeshProjector to be able to release it (meshProjector=",
                        projector,
                        ", id='",
                        key.id,
                        "')."
                    }));
                }
            }
        }
    }
}
