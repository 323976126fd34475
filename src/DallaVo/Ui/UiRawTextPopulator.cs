/*
 * Shows a string value as formatted text: Refresh formats the current value through the text node,
 * lets the base class refresh, then writes the formatted string. The colour and the value are
 * registered for observation alongside the base observers.
 */
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiRawTextPopulator : UiUnityTextPopulatorCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue, UiPopulator.StringValue>
	{
		override protected bool useObservers
		{
			get
			{
				return false;
			}
		}

		override protected void Refresh()
		{
			var text = textData.Format(value.Value);
			base.Refresh();
			SetText(text);
		}

		override protected void RegisterObservers()
		{
			base.RegisterObservers();
			this.RegisterForObservation(colourValue);
			this.RegisterForObservation(value);
		}

		override protected void UnregisterObservers()
		{
			// Unregistration mirrors RegisterObservers in reverse: this class's own values first,
			// then the base.
			this.UnregisterForObservation(colourValue);
			this.UnregisterForObservation(value);
			base.UnregisterObservers();
		}
	}
}
