// Stands in for UnityEngine.EventSystems.BaseRaycaster and UnityEngine.UI.GraphicRaycaster: finds the
// raycast-target Graphics of a Canvas whose screen rectangle holds the pointer, drawn-last first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        /// <summary>Orders hits of different raycasters: higher first.</summary>
        public virtual int sortOrderPriority { get { return int.MinValue; } }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas canvas { get { return GetComponent<Canvas>(); } }

        /// <summary>Overlay canvases sort by their sorting order, above camera and world canvases.</summary>
        public override int sortOrderPriority
        {
            get { var c = canvas; return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority; }
        }

        /// <summary>No camera for an overlay canvas (or a camera canvas without one); else the canvas camera, or the main one.</summary>
        private Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null || !c.isActiveAndEnabled) return;
            c.SyncRootRect();
            var cam = eventCamera;
            var graphics = c.GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.IsActive() || g.canvas != c || !g.Raycast(eventData.position, cam)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    index = resultAppendList.Count,
                    depth = i,
                    sortingOrder = c.sortingOrder
                });
            }
        }
    }
}
