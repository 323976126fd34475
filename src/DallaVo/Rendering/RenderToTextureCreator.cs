/*
 * Prepares an orthographic camera to render a prefab into a texture. Awake merges the bounds of
 * every renderer in the prefab, then creates one instance under the camera and fits the camera's
 * size, clip planes and target texture to those bounds. Awake throws when the prefab has no
 * renderer.
 */
using DallaVo.Hierarchy;
using DallaVo.Maths;
using DallaVo.UnityWrapper;
using UnityEngine;

namespace DallaVo.Rendering
{
    public class RenderToTextureCreator : BaseNotificationBehaviour
    {
        [SerializeField]
        private Camera orthographicCamera;
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private RenderTexture targetTexture;

        /// <summary>
        /// Starts from the first renderer's bounds and grows them to enclose each later renderer;
        /// the return value is false when no renderer was found and bounds is left untouched.
        /// </summary>
        private bool CalculateBounds(ref Bounds bounds)
        {
            Renderer[] renderers = prefab.GetComponentsInChildren<Renderer>();
            bool hasCalculatedBounds = false;
            Renderer[] array = renderers;

            foreach (Renderer renderer in array)
            {
                if (!hasCalculatedBounds)
                {
                    bounds = renderer.bounds;
                    hasCalculatedBounds = true;
                    continue;
                }
                bounds.Encapsulate(renderer.bounds);
            }
            return hasCalculatedBounds;
        }
        
        /// <summary>
        /// Worked example: bounds size (4, 2, 3) gives an orthographic size of 2, near 0.1, far
        /// 3.1, and places the instance at z 1.6, midway between the clip planes.
        /// </summary>
        private void InstantiatePrefab(Bounds bounds)
        {
            Vector3 size = bounds.size;
            float value = Mathf.Max(size.x, size.y) * 0.5f;
            float num = 0.1f;
            float num2 = num + size.z;
            float z = (num + num2) * 0.5f;
            Transform parent = orthographicCamera.transform;
            Transform transform = Object.Instantiate(prefab, parent).transform;
            Vector3 localPosition = new Vector3(0f, 0f, z);
            // The instance is turned by EulerAngles(90°, 0, 0) relative to the camera.
            EulerAngles localEuler = new EulerAngles(Angle.degrees90, Angle.zero, Angle.zero);
            transform.localPosition = localPosition;
            transform.localRotation = localEuler.ToQuaternion();
            orthographicCamera.orthographic = true;
            orthographicCamera.orthographicSize = value;
            orthographicCamera.nearClipPlane = num;
            orthographicCamera.farClipPlane = num2;
            orthographicCamera.targetTexture = targetTexture;
        }

        /// <summary>
        /// Bounds are computed before base.Awake runs; the exception is thrown after it.
        /// </summary>
        public override void Awake()
        {
            Bounds bounds = default(Bounds);
            bool hasCalculatedBounds = CalculateBounds(ref bounds);
            base.Awake();

            if (hasCalculatedBounds)
            {
                InstantiatePrefab(bounds);
            }
            else
            {
                throw new System.InvalidOperationException("RenderToTexture behaviour must have a prefab with at least 1 renderer.");
            }
        }
    }
}
