using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Sets the position of the current rectangle based on the data node.
    /// </summary>
    public class UiTransformPopulator : UiBaseTransformPopulator
    {
        [SerializeField]
        private bool moveRectangle;
        [SerializeField]
        private Canvas canvas;
		private RectangleValue screenRectangle;

        private RectTransform RectangleTransform{get{return transform as RectTransform;}}
        protected virtual Rect DefaultScreenRectangle{get{return RectangleTransform.rect;}}

        protected override Rect CurrentScreenRectangle
        {
            get
            {
                return RectangleTransform.GetScreenRectangle(canvas);
            }
            set
            {
                RectangleTransform.SetScreenRectangle(canvas, value);
            }
        }

		// PROTECTED METHODS -----------------------------------------------------

		/// <summary>
		/// Call the inherited Setup and then initialises a rectangle component.
		/// </summary>
		protected override bool Setup()
		{
			if (base.Setup() && RectangleTransform != null)
			{
                screenRectangle = new RectangleValue(transformData.screenRectangle, DefaultScreenRectangle);
				
				return true;
			}
			
			return false;
		}

        protected override void OnAnimate()
        {
            base.OnAnimate();
            screenRectangle.UpdateDefault(DefaultScreenRectangle);
        }

        /// <summary>
        /// Sets the rectangle position if it should move.
        /// </summary>
        protected override void RefreshTransform()
        {
            Canvas.ForceUpdateCanvases();
            
            if (!ignoreMovement && moveRectangle)
            {
                CurrentScreenRectangle = screenRectangle.Value;
            }
            
            RefreshTransform(!moveRectangle);
        }
    }
}
