// Stands in for UnityEngine.UI.CanvasScaler: each frame sets the scale factor of its root
// screen-space canvas, either a constant or from the screen size against a reference resolution.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; } = ScreenMatchMode.MatchWidthOrHeight;
        /// <summary>0 matches the width, 1 the height, in between a blend (in log space).</summary>
        public float matchWidthOrHeight { get; set; }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() { Handle(); }

        protected virtual void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            float factor = scaleFactor;
            var r = referenceResolution;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize && r.x > 0f && r.y > 0f)
            {
                float w = Screen.width / r.x, h = Screen.height / r.y;
                switch (screenMatchMode)
                {
                    case ScreenMatchMode.Expand: factor = Mathf.Min(w, h); break;
                    case ScreenMatchMode.Shrink: factor = Mathf.Max(w, h); break;
                    default:
                        float lw = (float)System.Math.Log(w, 2.0), lh = (float)System.Math.Log(h, 2.0);
                        factor = Mathf.Pow(2f, Mathf.Lerp(lw, lh, matchWidthOrHeight));
                        break;
                }
            }
            canvas.scaleFactor = factor;
            canvas.SyncRootRect();
        }
    }
}
