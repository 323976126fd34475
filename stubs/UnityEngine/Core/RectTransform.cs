// Stands in for UnityEngine.RectTransform and RectTransformUtility: a Transform placed by anchors, pivot,
// anchored position and size inside its parent's rectangle.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f), anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f), sizeDeltaValue = new Vector2(100f, 100f), anchoredValue;

        internal RectTransform() { }

        public Vector2 anchorMin { get { return anchorMinValue; } set { var s = rect.size; anchorMinValue = value; Changed(s); } }
        public Vector2 anchorMax { get { return anchorMaxValue; } set { var s = rect.size; anchorMaxValue = value; Changed(s); } }
        public Vector2 pivot { get { return pivotValue; } set { pivotValue = value; } }
        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { var s = rect.size; sizeDeltaValue = value; Changed(s); } }
        public Vector2 anchoredPosition { get { return anchoredValue; } set { anchoredValue = value; } }

        public Vector2 offsetMin
        {
            get { return anchoredValue - Vector2.Scale(sizeDeltaValue, pivotValue); }
            set
            {
                var d = value - offsetMin;
                var s = rect.size;
                sizeDeltaValue -= d;
                Changed(s);
                anchoredValue += Vector2.Scale(d, Vector2.one - pivotValue);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredValue + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue); }
            set
            {
                var d = value - offsetMax;
                var s = rect.size;
                sizeDeltaValue += d;
                Changed(s);
                anchoredValue += Vector2.Scale(d, pivotValue);
            }
        }

        /// <summary>Sends OnRectTransformDimensionsChange when the size moved from <paramref name="old"/>.</summary>
        void Changed(Vector2 old) { if (rect.size != old) DimensionsChanged(); }

        /// <summary>Sends OnRectTransformDimensionsChange to this object's active scripts and to the children whose size follows it.</summary>
        internal void DimensionsChanged()
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour m && m.enabledCalled) Messages.Call(m, "OnRectTransformDimensionsChange");
            foreach (var ch in children.ToArray())
                if (ch is RectTransform r && r.anchorMinValue != r.anchorMaxValue) r.DimensionsChanged();
        }

        Rect ParentRect { get { return parentTr is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); } }

        public Rect rect
        {
            get
            {
                var size = sizeDeltaValue + Vector2.Scale(anchorMaxValue - anchorMinValue, ParentRect.size);
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Where the anchored position is measured from, in the parent's local space.</summary>
        Vector2 AnchorReference()
        {
            var pr = ParentRect;
            var a = new Vector2(anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x, anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y);
            return pr.min + Vector2.Scale(a, pr.size);
        }

        internal override Vector3 GetLocalPosition()
        {
            var p = AnchorReference() + anchoredValue;
            return new Vector3(p.x, p.y, lp.z);
        }

        internal override void SetLocalPosition(Vector3 v)
        {
            anchoredValue = new Vector2(v.x, v.y) - AnchorReference();
            lp = v;
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point of a world point: through the camera, or the point itself for an overlay canvas (no camera).</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            var s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

        /// <summary>Casts the screen point (through the camera, or straight along +z without one) onto the rectangle's plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin, dir;
            if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -1000f); dir = Vector3.forward; }
            else { var ray = cam.ScreenPointToRay(screenPoint); origin = ray.origin; dir = ray.direction; }
            var normal = rect.rotation * Vector3.forward;
            float denom = Vector3.Dot(dir, normal);
            if (Math.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            if (t < 0f) return false;
            var local = rect.InverseTransformPoint(origin + dir * t);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
