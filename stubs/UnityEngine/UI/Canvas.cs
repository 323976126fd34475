// Stands in for UnityEngine.Canvas and RenderMode: the root of a UI. A root screen-space canvas
// drives its RectTransform to cover the screen (overlay: one unit per pixel divided by scaleFactor;
// camera: a plane planeDistance in front of its camera), at the start of every frame and when asked.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        static readonly List<Canvas> all = new List<Canvas>();

        static Canvas()
        {
            Engine.FrameStarted += ForceUpdateCanvases;
            Engine.Resetting += () => all.Clear();
        }

        public Canvas() { all.Add(this); }

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;

        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        /// <summary>Brings the rectangles of all active root screen-space canvases in line with the screen.</summary>
        public static void ForceUpdateCanvases()
        {
            all.RemoveAll(c => c == null);
            foreach (var c in all.ToArray())
                if (c.gameObject.activeInHierarchy) c.SyncRootRect();
        }

        internal void SyncRootRect()
        {
            var rt = transform as RectTransform;
            if (rt == null || !enabled || renderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            float s = scaleFactor > 0f ? scaleFactor : 1f;
            var size = new Vector2(Screen.width / s, Screen.height / s);
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = size;
            var cam = worldCamera;
            if (renderMode == RenderMode.ScreenSpaceCamera && cam != null)
            {
                var ct = cam.transform;
                float worldHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float k = size.y > 0f ? worldHeight / size.y : 1f;
                rt.localScale = new Vector3(k, k, k);
                rt.rotation = ct.rotation;
                rt.position = ct.position + ct.forward * planeDistance;
            }
            else
            {
                rt.localScale = new Vector3(s, s, s);
                rt.rotation = Quaternion.identity;
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            }
        }
    }

    /// <summary>Stands in for UnityEngine.CanvasGroup: alpha and the interactable and raycast-blocking
    /// switches for everything below it.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        /// <summary>Whether the enabled groups from t upwards (up to one that ignores its parents) all pass the test.</summary>
        internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> test)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!test(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}
