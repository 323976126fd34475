/*
 * Marker on a bar: it is placed at a fraction of its parent's width and shows a number, hiding
 * itself when that number is not positive.
 */
using DallaVo.Ui;
using UnityEngine;

namespace MetaGame
{
    public class DistancePanel : MonoBehaviour
    {
        public void SetPosition(float normalisedPosition)
        {
            RectTransform t = (RectTransform)transform;
            // The fraction is clamped to 0..1 and scaled by the parent width, so 0.25 on a
            // 400-wide parent gives x=100, and y is kept. The parent must be a RectTransform.
            t.anchoredPosition = new Vector2(Mathf.Clamp01(normalisedPosition) * ((RectTransform)t.parent).rect.width, t.anchoredPosition.y);
        }

        public void SetText(int distance, UiDataStorageNodeNumberText label)
        {
            if (distance <= 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
            // The label is updated even while the panel is hidden.
            label.number = distance;
        }
    }
}
