/*
 * Keeps the visible world width of an orthographic camera constant by setting orthographicSize
 * from the pixel aspect ratio on enable and on every Update, in edit mode too.
 */
using UnityEngine;

namespace DallaVo
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class HorizontalSize : MonoBehaviour
    {
        /// <summary>
        /// The relative amount of the desired width region will be fitted in the window regardless
        /// of the relative height of the window.
        /// </summary>
        public float size = 5f;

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
        /// orthographicSize is half the visible height, so size times height over width shows 2 *
        /// size units across. Size 5 at 1920 by 1080 gives 2.8125, which is a visible width of 10.
        /// </summary>
        protected void Refresh()
        {
            targetCamera.orthographicSize = size * ((float)targetCamera.pixelHeight / (float)targetCamera.pixelWidth);
        }
    }
}
