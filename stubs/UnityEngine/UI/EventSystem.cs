// Stands in for UnityEngine.EventSystems.EventSystem: the current event system, which each frame lets
// its input module route the pointers (read from Input) to the UI, and raycasts through every active
// raycaster, top-most hit first.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem() { Engine.Resetting += () => systems.Clear(); }

        [System.NonSerialized] private BaseInputModule m_CurrentInputModule;

        /// <summary>The first enabled event system; setting one moves it to the front.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                if (!systems.Remove(value)) return;
                systems.Insert(0, value);
            }
        }

        public int pixelDragThreshold { get; set; } = 10;

        protected override void OnEnable() { base.OnEnable(); systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

        /// <summary>Lets the first active input module on this object process the pointers.</summary>
        protected virtual void Update()
        {
            if (current != this) return;
            BaseInputModule module = null;
            foreach (var m in GetComponents<BaseInputModule>())
                if (m.IsActive()) { module = m; break; }
            m_CurrentInputModule = module;
            if (module != null) module.Process();
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(PointerInputModule.kMouseLeftId); }

        /// <summary>Whether the pointer with this id is over a UI object that a raycaster hit.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId);
        }

        /// <summary>Raycasts through every active raycaster and sorts the hits, top-most first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in FindObjectsOfType<BaseRaycaster>())
                if (r.IsActive()) r.Raycast(eventData, raycastResults);
            raycastResults.Sort(Compare);
        }

        static int Compare(RaycastResult a, RaycastResult b)
        {
            if (a.module != b.module && a.module.sortOrderPriority != b.module.sortOrderPriority)
                return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.module == b.module && a.depth != b.depth) return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }
    }
}
