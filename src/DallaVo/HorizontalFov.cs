/*
 * Keeps a camera's horizontal field of view fixed at fieldOfView degrees. It does this by
 * recomputing Unity's vertical fieldOfView from the current pixel size when the component is
 * enabled and on every Update, in edit mode as well.
 */
using UnityEngine;

namespace DallaVo
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class HorizontalFov : MonoBehaviour
    {
        [SerializeField]
        [Range(1.0f, 179.0f)]
        float fieldOfView = 45.0f;

        Camera targetCamera;

        public void Awake()
        {
            this.targetCamera = this.GetComponent<Camera>();
            if (this.targetCamera == null)
            {
                this.enabled = false;
            }
        }

        protected virtual void OnEnable()
        {
            Refresh();
        }

        protected virtual void Update()
        {
            Refresh();
        }

        /// <summary>
        /// alpha is the screen width divided by the tangent of half the horizontal angle, so half
        /// the vertical angle is atan(height / alpha). For example, 90 degrees at 1920 by 1080
        /// gives alpha 1920 and a vertical angle of about 58.7 degrees.
        /// </summary>
        protected void Refresh()
        {
            float width = targetCamera.pixelWidth;
            float frustumDistance = Mathf.Tan(Mathf.Deg2Rad * (0.5f * fieldOfView));
            float alpha = width / frustumDistance;
            float beta = Mathf.Atan(targetCamera.pixelHeight / alpha);

            targetCamera.fieldOfView = Mathf.Rad2Deg * (2 * beta);
        }
    }
}
