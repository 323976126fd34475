/*
 * Extension methods that move a RectTransform between its screen footprint and its layout values.
 * Reading projects the four world corners to screen space and takes their bounding box; a point
 * inside that box is found by interpolating with a pivot. Writing sets the anchors to the centre,
 * converts the target screen points into the transform's own local space, and adds the result to
 * localPosition. Both directions choose their camera through GetWorldCamera, and the setters
 * overwrite the anchors and the pivot.
 */
using System;
using UnityEngine;

namespace DallaVo.Ui
{
    public static class RectTransformExtensions
    {
        public enum Alignment
        {
            BottomLeft,
            TopLeft,
            TopRight,
            BottomRight,
            Centre,
        }

        /// <summary>
        /// Returns null for a missing canvas or an overlay canvas. RectTransformUtility treats a
        /// null camera as screen-space overlay.
        /// </summary>
        private static Camera GetWorldCamera(Canvas canvas)
        {
            if ((canvas != null) && (canvas.renderMode != RenderMode.ScreenSpaceOverlay))
            {
                return canvas.worldCamera;
            }
            return null;
        }

        /// <summary>
        /// The result is an axis-aligned box around the four projected corners, so a rotated
        /// rectangle gives the box that encloses it.
        /// </summary>
        public static Rect GetScreenRectangle(this RectTransform transform, Canvas canvas)
        {
            Camera camera = GetWorldCamera(canvas);
            Vector3[] worldCorners = new Vector3[4];
            transform.GetWorldCorners(worldCorners);
            Vector3 pos = RectTransformUtility.WorldToScreenPoint(camera, worldCorners[0]);
            // Starts from a zero-size rectangle at the first corner so that the loop only needs to
            // widen it.
            Rect rect = Rect.MinMaxRect(pos.x, pos.y, pos.x, pos.y);
            for (int i = 1; i < 4; ++i)
            {
                Vector3 worldCorner = worldCorners[i];
                pos = RectTransformUtility.WorldToScreenPoint(camera, worldCorner);
                rect.xMin = Mathf.Min(rect.xMin, pos.x);
                rect.xMax = Mathf.Max(rect.xMax, pos.x);
                rect.yMin = Mathf.Min(rect.yMin, pos.y);
                rect.yMax = Mathf.Max(rect.yMax, pos.y);
            }
            return rect;
        }

        public static Vector2 GetScreenPosition(this RectTransform transform, Canvas canvas)
        {
            return transform.GetScreenPosition(canvas, transform.pivot);
        }

        public static Vector2 GetScreenPosition(this RectTransform transform, Canvas canvas, Vector2 pivot)
        {
            Rect bounds = transform.GetScreenRectangle(canvas);
            // Each axis is interpolated across the screen box. For example, xMin 100, xMax 300 and
            // pivot.x 0.5 give 200.
            return new Vector2(Mathf.Lerp(bounds.xMin, bounds.xMax, pivot.x), Mathf.Lerp(bounds.yMin, bounds.yMax, pivot.y));
        }

        /// <summary>
        /// The local points are measured from the transform's current pivot. They are read only
        /// after the pivot has been reset to the centre, so their midpoint is the offset from the
        /// rectangle's current centre.
        /// </summary>
        public static void SetScreenRectangle(this RectTransform transform, Canvas canvas, Rect rectangle)
        {
            Camera camera = GetWorldCamera(canvas);
            Vector2 min = new Vector2(rectangle.xMin, rectangle.yMin);
            Vector2 max = new Vector2(rectangle.xMax, rectangle.yMax);

            // Place anchors at centre to make it easier to position
            transform.anchorMin = new Vector2(0.5f, 0.5f);
            transform.anchorMax = new Vector2(0.5f, 0.5f);
            transform.pivot = new Vector2(0.5f, 0.5f);

            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, min, camera, out Vector2 minLocal);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, max, camera, out Vector2 maxLocal);

            // offset into place, then resize
            Vector2 centre = (minLocal + maxLocal) / 2.0f;
            // The anchors coincide, so sizeDelta is the full size. For example, minLocal (-50,-20)
            // and maxLocal (150,80) give a centre of (50,30) and a size of (200,100).
            Vector2 size = maxLocal - minLocal;
            Vector3 translation = new Vector3(centre.x, centre.y, 0.0f);
            transform.localPosition += translation;
            transform.sizeDelta = size;
        }

        public static void SetScreenPosition(this RectTransform transform, Canvas canvas, Vector2 position, Alignment alignment)
        {
            Vector2 alignmentPivot;
            switch (alignment)
            {
                case Alignment.BottomLeft:
                    alignmentPivot = new Vector2(0.0f, 0.0f);
                    break;
                case Alignment.TopLeft:
                    alignmentPivot = new Vector2(0.0f, 1.0f);
                    break;
                case Alignment.TopRight:
                    alignmentPivot = new Vector2(1.0f, 1.0f);
                    break;
                case Alignment.BottomRight:
                    alignmentPivot = new Vector2(1.0f, 0.0f);
                    break;
                case Alignment.Centre:
                    alignmentPivot = new Vector2(0.5f, 0.5f);
                    break;

                default:
                    // Any value outside the five named alignments is rejected rather than given a
                    // default pivot.
                    throw new ArgumentOutOfRangeException(nameof(alignment));
            }

            // Set anchor and pivot to alignment setting
            transform.SetScreenPosition(canvas, position, alignmentPivot);
        }

        public static void SetScreenPosition(this RectTransform transform, Canvas canvas, Vector2 position, Vector2 pivot)
        {
            Camera camera = GetWorldCamera(canvas);

            // Place anchors at centre to make it easier to position
            transform.anchorMin = new Vector2(0.5f, 0.5f);
            transform.anchorMax = new Vector2(0.5f, 0.5f);
            // The pivot is set before the conversion, so the local point is measured from the new
            // pivot. Adding it to localPosition then places that pivot on the given screen point.
            transform.pivot = pivot;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, position, camera, out Vector2 localPosition);

            // offset into place
            Vector3 translation = new Vector3(localPosition.x, localPosition.y, 0.0f);
            transform.localPosition += translation;
        }
    }
}
