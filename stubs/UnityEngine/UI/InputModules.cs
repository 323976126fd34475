// Stands in for UnityEngine.EventSystems BaseInputModule, PointerInputModule and StandaloneInputModule:
// each frame the touches (or, with none, the mouse's left button) read from Input are raycast into
// the UI and sent as enter/exit, down/up/click and drag events to the handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        [System.NonSerialized] protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();
        public virtual bool IsPointerOverGameObject(int pointerId) { return false; }

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var r in candidates)
                if (r.gameObject != null) return r;
            return new RaycastResult();
        }

        /// <summary>Sends exit to the objects the pointer left and enter to those it entered, below their common parent.</summary>
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            var old = currentPointerData.pointerEnter;
            if (old == newEnterTarget) return;
            Transform common = null;
            if (old != null && newEnterTarget != null)
                for (var t = old.transform; t != null && common == null; t = t.parent)
                    if (newEnterTarget.transform.IsChildOf(t)) common = t;
            if (old != null)
                for (var t = old.transform; t != null && t != common; t = t.parent)
                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
            currentPointerData.pointerEnter = newEnterTarget;
            if (newEnterTarget != null)
                for (var t = newEnterTarget.transform; t != null && t != common; t = t.parent)
                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        [System.NonSerialized] protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        /// <summary>Finds the pointer's data, creating it when asked; true when it was created.</summary>
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (m_PointerData.TryGetValue(id, out data) || !create) return false;
            data = new PointerEventData(eventSystem) { pointerId = id };
            m_PointerData.Add(id, data);
            return true;
        }

        protected void RemovePointerData(PointerEventData data) { m_PointerData.Remove(data.pointerId); }

        protected PointerEventData GetLastPointerEventData(int id)
        {
            GetPointerData(id, out var data, false);
            return data;
        }

        /// <summary>Updates the pointer's position and delta and raycasts it into the UI.</summary>
        protected void UpdatePointer(PointerEventData data, Vector2 position, bool created)
        {
            data.delta = created ? Vector2.zero : position - data.position;
            data.position = position;
            data.button = PointerEventData.InputButton.Left;
            eventSystem.RaycastAll(data, m_RaycastResultCache);
            data.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
        }

        protected PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
        {
            bool created = GetPointerData(input.fingerId, out var data, true);
            pressed = created || input.phase == TouchPhase.Began;
            released = input.phase == TouchPhase.Ended || input.phase == TouchPhase.Canceled;
            UpdatePointer(data, input.position, created);
            if (input.phase == TouchPhase.Canceled) data.pointerCurrentRaycast = new RaycastResult();
            return data;
        }

        protected virtual void ProcessMove(PointerEventData pointerEvent)
        {
            HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
        }

        /// <summary>Starts a drag once the pointer moved past the threshold while pressed, then sends drag events;
        /// a drag taken by another object than the pressed one cancels the press.</summary>
        protected virtual void ProcessDrag(PointerEventData pointerEvent)
        {
            if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null) return;
            if (!pointerEvent.dragging)
            {
                float threshold = eventSystem.pixelDragThreshold;
                if (pointerEvent.useDragThreshold && (pointerEvent.pressPosition - pointerEvent.position).sqrMagnitude < threshold * threshold) return;
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                pointerEvent.dragging = true;
            }
            if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
            }
            ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
        }

        /// <summary>Down on press (to the first handler up the hierarchy), and on release up, then click when the
        /// release is over the pressed object, then the end of a drag.</summary>
        protected void ProcessPress(PointerEventData data, bool pressed, bool released)
        {
            var target = data.pointerCurrentRaycast.gameObject;
            if (pressed)
            {
                data.eligibleForClick = true;
                data.delta = Vector2.zero;
                data.dragging = false;
                data.useDragThreshold = true;
                data.pressPosition = data.position;
                HandlePointerExitAndEnter(data, target);
                var pressTarget = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
                if (pressTarget == null) pressTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
                data.pointerPress = pressTarget;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
                if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
            if (released)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                if (data.eligibleForClick && data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                if (data.pointerDrag != null && data.dragging)
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.pointerDrag = null;
                data.dragging = false;
            }
        }

        public override bool IsPointerOverGameObject(int pointerId)
        {
            var data = GetLastPointerEventData(pointerId);
            return data != null && data.pointerEnter != null;
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        /// <summary>Processes every touch, or the mouse when there is none.</summary>
        public override void Process()
        {
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    var touch = Input.GetTouch(i);
                    var data = GetTouchPointerEventData(touch, out bool pressed, out bool released);
                    ProcessTouchPress(data, pressed, released);
                    if (released) RemovePointerData(data);
                    else { ProcessMove(data); ProcessDrag(data); }
                }
            }
            else ProcessMouseEvent();
        }

        /// <summary>Press and release of a touch; a lifted finger also leaves what it was over.</summary>
        protected virtual void ProcessTouchPress(PointerEventData pointerEvent, bool pressed, bool released)
        {
            ProcessPress(pointerEvent, pressed, released);
            if (released) HandlePointerExitAndEnter(pointerEvent, null);
        }

        /// <summary>The left mouse button as pointer kMouseLeftId: press, release, hover and drag.</summary>
        protected virtual void ProcessMouseEvent()
        {
            bool created = GetPointerData(kMouseLeftId, out var data, true);
            var mouse = Input.mousePosition;
            UpdatePointer(data, new Vector2(mouse.x, mouse.y), created);
            ProcessPress(data, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
            ProcessMove(data);
            ProcessDrag(data);
        }
    }
}
