// Stands in for UnityEngine.UI.CanvasScaler: each frame sets the scale factor of its root
// screen-space canvas to a constant.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public float matchWidthOrHeight { get; set; }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() { Handle(); }

        protected virtual void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            canvas.scaleFactor = scaleFactor;
            canvas.SyncRootRect();
        }
    }
}
