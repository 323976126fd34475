/*
 * Holds slider values and limits; OnSliderChanged stores the new value before notifying listeners,
 * so they already read the updated value.
 */
using DallaVo.Ui;
using System;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeSlider : UiDataStorageNode
	{
		public UiDataStorageNode.BooleanValue pressEnabled;

		public UiDataStorageNode.FloatValue maximumValue;

		public UiDataStorageNode.FloatValue minimumValue;
		
		public UiDataStorageNode.FloatValue value;

		public event Action<float> valueChangedAction;

		public void OnSliderChanged(float value)
		{
			this.value.Value = value;
		
			if (valueChangedAction != null)
			{
				valueChangedAction(value);
			}
		}
	}
}
