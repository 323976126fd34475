/*
 * Tests RenderManager's reference counting and the objects it builds. A render-to-texture rig is
 * created once for two acquires of equal ids and destroyed on the last release. Mesh projectors
 * keep the main camera's depth texture on while registered. A UI render texture is set up through
 * a manager that a scene initialiser acquires. Build and World helpers make prefabs and step
 * frames.
 */
using System;
using DallaVo.Helper;
using DallaVo.Hierarchy;
using DallaVo.Maths;
using DallaVo.Rendering;
using DallaVo.Rendering.Projector;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The RenderManager: render-to-texture rigs and mesh projectors, reference-counted.</summary>
    public class RenderingTests
    {
        [Fact]
        public void ARenderToTextureRigIsBuiltOnceWhileAcquiredAndFramesItsPrefab()
        {
            RenderManager render = World.Manager<RenderManager>();
            GameObject model = Build.Prefab("Model", go =>
            {
                // The cuboid is 2 by 4 by 1, so its height of 4 gives the framed orthographic size
                // of 2, half the vertical extent.
                go.AddComponent<MeshFilter>().sharedMesh = MeshHelper.GenerateCuboid(new Vector3(2f, 4f, 1f), Vector3.zero, Normal.up);
                go.AddComponent<MeshRenderer>();
            });
            RenderToTextureCreator creator = null;
            Build.Prefab("Rig", go =>
            {
                var camera = Build.Obj("Camera", go.transform).AddComponent<Camera>();
                creator = Build.Add<RenderToTextureCreator>(go, "orthographicCamera", camera, "prefab", model, "targetTexture", new RenderTexture(64, 64, 0));
            });
            var id = new RenderToTextureUniqueId(creator, "portrait");

            render.AcquireRenderToTexture(id);
            // A second id built separately with the same creator and name counts as the same rig,
            // so the two acquires build only one.
            render.AcquireRenderToTexture(new RenderToTextureUniqueId(creator, "portrait"));
            World.Frames(1);
            Camera rig = Assert.Single(UnityEngine.Object.FindObjectsOfType<RenderToTextureCreator>()).GetComponentInChildren<Camera>();
            Assert.True(rig.orthographic);
            Assert.Equal(2f, rig.orthographicSize, 3);

            render.ReleaseRenderToTexture(id);
            World.Frames(1);
            // One release of two leaves the rig; the second removes it, and a third release, with
            // no acquire left, throws InvalidOperationException.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<RenderToTextureCreator>());
            render.ReleaseRenderToTexture(id);
            World.Frames(1);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<RenderToTextureCreator>());
            Assert.Throws<InvalidOperationException>(() => render.ReleaseRenderToTexture(id));
        }

        [Fact]
        public void MeshProjectorsTurnTheDepthTextureOnWhileAnyIsRegistered()
        {
            RenderManager render = World.Manager<RenderManager>();
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            render.SetMainCamera(camera);
            var go = new GameObject("Projector");
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            var projector = go.AddComponent<MeshProjector>();

            render.RegisterMeshProjector(projector);
            // Registering the same projector twice counts twice: depth stays on after one
            // unregister and turns off only after the second.
            render.RegisterMeshProjector(projector);
            Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
            render.UnregisterMeshProjector(projector);
            Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
            render.UnregisterMeshProjector(projector);
            Assert.Equal(DepthTextureMode.None, camera.depthTextureMode);

            projector.SetPerspectiveFov(Angle.FromDegrees(30f));
            // Setting a 30 degree field of view must set the projector's local scale to (5, 5,
            // 10).
            Assert.Equal(new Vector3(5f, 5f, 10f), go.transform.localScale);
        }

        private class UiTextureInitialiser : SceneInitialiser
        {
            public DallaVo.Ui.UiRenderTextureManager Textures;
            protected override void OnInitialise()
            {
                base.OnInitialise();
                // The UI texture manager is acquired after base initialisation and kept in a field
                // for the test to use.
                Textures = AcquireManager<DallaVo.Ui.UiRenderTextureManager>();
            }
        }

        [Fact]
        public void AUiRenderTextureRendersItsPrefabThroughItsOwnCamera()
        {
            World.Fresh();
            UiTextureInitialiser initialiser = null;
            Engine.RegisterScene("Textures", () => initialiser = new GameObject("Initialiser").AddComponent<UiTextureInitialiser>());
            UnityEngine.SceneManagement.SceneManager.LoadScene("Textures");
            // Five frames let the registered scene load and its initialiser run before Textures is
            // read.
            World.Frames(5);
            var target = initialiser.Textures.CreateRenderTexture(false);
            // SetupUi with these arguments must throw InvalidOperationException on this texture,
            // while the orthographic setup below succeeds.
            Assert.Throws<InvalidOperationException>(() => target.SetupUi(64, 64, null));
            target.SetupOrthographic(128, 64, Build.Prefab("Coin", go => { }), new Vector3(0f, 0f, 10f), Quaternion.identity, 1f, 50f, 3f);
            World.Frames(1);

            // The rendered texture keeps the 128 by 64 size given to setup, and its camera, found
            // by name, is orthographic with size 3, the last setup argument.
            RenderTexture texture = target.RenderAndRelease();

            Assert.Equal(128, texture.width);
            Assert.Equal(64, texture.height);
            Camera camera = GameObject.Find("RenderTexture Camera").GetComponent<Camera>();
            Assert.True(camera.orthographic);
            Assert.Equal(3f, camera.orthographicSize);
        }
    }
}
