/*
 * Drives a two-state switch control. It reads a boolean from the switch node and eases a slider
 * and an optional fill aspect ratio between their off and on looks over slideDuration seconds.
 * Presses made while the button is interactable are passed back to the node.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExtendedSerialisationBehaviour;


namespace DallaVo.Ui
{
    public class UiSwitchPopulator : UiInteractablePopulator
    {
        [SerializeField, NullPrefabSerialisation] protected UiDataStorageNodeSwitch switchData;
        [SerializeField] private RectTransform slider;
        [SerializeField] private float fillRatio = 1.0f;
        [SerializeField] private AspectRatioFitter fillFitter;
        [SerializeField] private Vector2 sliderOffset;
        [SerializeField] private float slideDuration = 0.25f;
        
        private UiPopulator.BooleanValue stateValue;
        private Vector2 sliderPosition;
        private float fillAspectRatio;
        private float sliderAlpha;
        
        public override UiDataStorageNode Node { get { return switchData; } }
        protected override UiDataStorageNodeInteractable InteractableData { get { return switchData; } }
        
        /// <summary>
        /// Captures the slider's position and the fitter's aspect ratio as the off look, before any
        /// Refresh moves them.
        /// </summary>
        protected override void Initialise()
        {
            base.Initialise();
            
            stateValue = new UiPopulator.BooleanValue(switchData.state, switchData.DefaultState);
            
            if (slider != null)
            {
                sliderPosition = slider.anchoredPosition;
            }
            
            if (fillFitter != null)
            {
                fillAspectRatio = fillFitter.aspectRatio;
            }
        }
        
        /// <summary>
        /// The cast throws if the node is not a switch node.
        /// </summary>
        public override void Register(UiDataStorageNode node)
        {
            switchData = (UiDataStorageNodeSwitch)node;
        }
        
        protected override void Refresh()
        {
            base.Refresh();
            
            var deltaTime = switchData.Manager.DeltaTime;
            // Moves alpha toward 1 when the switch is on and toward 0 when it is off, at
            // 1/slideDuration per second. With slideDuration 0.25 and 0.05 s frames, a full
            // crossing takes 5 frames.
            sliderAlpha += (stateValue.Value ? deltaTime : -deltaTime) * (1.0f / slideDuration);
            sliderAlpha = Mathf.Clamp01(sliderAlpha);
            
            if (slider != null)
            {
                // The shift is the slider's own size scaled component-wise by sliderOffset, so an
                // offset of (1, 0) moves it one full width at alpha 1.
                slider.anchoredPosition = sliderPosition + slider.sizeDelta * sliderOffset * sliderAlpha;
            }
            
            if (fillFitter != null)
            {
                fillFitter.aspectRatio = Mathf.Lerp(fillAspectRatio, fillRatio, sliderAlpha);
            }
        }
        
        protected override void Feedback()
        {
            if (button.IsInteractable() && pointerData != null)
            {
                switchData.OnPressed(pointerData);
            }
            
            // Cleared in every case so that each press is reported at most once.
            pointerData = null;
        }
    }
}
