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
			var text = textData.Format(stringValue.Value);
			base.Refresh();
			SetText(text);
		}

		override protected void RegisterObservers()
		{
			base.RegisterObservers();
			this.RegisterForObservation(colourValue);
			this.RegisterForObservation(stringValue);
		}

		override protected void UnregisterObservers()
		{
			this.UnregisterForObservation(colourValue);
			this.UnregisterForObservation(stringValue);
			base.UnregisterObservers();
		}
	}
}
