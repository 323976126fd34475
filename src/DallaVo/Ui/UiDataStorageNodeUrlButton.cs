using UnityEngine;
using UnityEngine.EventSystems;

namespace DallaVo.Ui
{
	/// <summary>
	/// A button showing a link, which it opens when pressed.
	/// </summary>
	public class UiDataStorageNodeUrlButton : UiDataStorageNodeInteractable
	{
		public StringValue url;
		public StringValue text;

		public string FormattedText { get { return text.Assigned ? text.Value : url.Value; } }

		public virtual void OnPressed(PointerEventData data)
		{
			if (url.Assigned)
			{
				Application.OpenURL(url.Value);
			}
		}
	}
}
