/*
 * Keeps the first child of a spawned promo canvas placed over a chosen RectTransform. Start
 * creates that canvas, and every Update reads the target's position at its pivot in its own
 * canvas, then sets the child to that position with the same pivot.
 */
using DallaVo;
using DallaVo.Ui;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Template.VoodooHelper
{
    public class VoodooCrossPromo : MonoBehaviour
    {
        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private Canvas canvasCrossPromoPrefab;

        private Canvas canvasCrossPromo;
        private RectTransform voodooCrossPromo;

        protected virtual void Start()
        {
            canvasCrossPromo = Instantiate(canvasCrossPromoPrefab);
            // Update uses this child every frame, so Start must have run first.
            voodooCrossPromo = (RectTransform)canvasCrossPromo.transform.GetChild(0);
        }

        public void Show(bool show = true)
        {
            
        }
        
        protected virtual void Update()
        {
            var pivot = rectTransform.pivot;
            var position = rectTransform.GetScreenPosition(canvas, pivot);
            voodooCrossPromo.SetScreenPosition(canvasCrossPromo, position, pivot);
        }
    }
}
