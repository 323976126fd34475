/*
 * Binds a Unity UI Slider to a slider data node in both directions. User changes are forwarded to
 * the node through OnChanged, and Refresh pushes the node's minimum, maximum and value into the
 * slider. Setup succeeds only when both the slider and the node are assigned. Initialise wraps
 * each node value together with the slider's current setting.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.Ui
{
    /// <summary>
    /// Ui populator to handle data for a slider element
    /// </summary>
    public class UiSliderPopulator : UiPopulator
    {
        // Public properties
        public Slider SliderComponent => slider;

        public override UiDataStorageNode Node => sliderData;

        // Serialised variables
        [SerializeField] [ExtendedSerialisationBehaviour.NullPrefabSerialisation]
        private UiDataStorageNodeSlider sliderData;
        [SerializeField] 
        private Slider slider;

        // Private variables
        private UiPopulator.FloatValue maximumValue;
        private UiPopulator.FloatValue minimumValue;
        private UiPopulator.FloatValue sliderValue;

        protected override bool Setup()
        {
            if (slider != null && sliderData != null)
            {
                Initialise();
                return true;
            }

            return false;
        }

        protected void Initialise()
        {
            slider.onValueChanged.AddListener(OnChanged);
            
            sliderValue = new UiPopulator.FloatValue(sliderData.value, slider.value);
            maximumValue = new UiPopulator.FloatValue(sliderData.maximumValue, slider.maxValue);
            minimumValue = new UiPopulator.FloatValue(sliderData.minimumValue, slider.minValue);
            
            // The range is applied at setup, before any Refresh writes a value.
            slider.minValue = minimumValue.Value;
            slider.maxValue = maximumValue.Value;
        }

        /// <summary>
        /// Called when the slider value changes
        /// </summary>
        /// <param name="value">The new value</param>
        private void OnChanged(float value)
        {
            // Slider's value setter raises onValueChanged when the value changes, so the value
            // written in Refresh also reaches the node here.
            sliderData.OnSliderChanged(value);
        }

        public override void Register(UiDataStorageNode node)
        {
            // A node of another type throws InvalidCastException. Register does not rebuild the
            // wrapped values.
            sliderData = (UiDataStorageNodeSlider) node;
        }

        protected override void Refresh()
        {
            // Bounds go first because Slider clamps its value to the current range. With an old
            // range of 0..1 and a new one of 0..10, writing 5 first would store 1.
            slider.minValue = minimumValue.Value;
            slider.maxValue = maximumValue.Value;
            slider.value = sliderValue.Value;
        }
    }
}
