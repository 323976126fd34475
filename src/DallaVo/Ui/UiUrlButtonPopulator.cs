/*
 * Shows a URL button's data node in the UI. Refresh writes the node's formatted text into the text
 * component, and Feedback passes a press on to the node when the button is interactable and
 * pointer data is present.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DallaVo;

namespace DallaVo.Ui
{
	public class UiUrlButtonPopulator : UiInteractablePopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisationAttribute]
		protected UiDataStorageNodeUrlButton buttonData;
		
		[SerializeField]
		protected DallaVoTextMeshPro text;
		
		UiPopulator.StringValue textValue;
		
		public override UiDataStorageNode Node { get { return buttonData; } }
		
		protected override UiDataStorageNodeInteractable InteractableData { get { return buttonData; } }
		
		/// <summary>
		/// The cast throws InvalidCastException for any node other than a URL button node.
		/// </summary>
		public override void Register(UiDataStorageNode node)
		{ buttonData = (UiDataStorageNodeUrlButton)node; }
		
		protected override void Refresh()
		{
			base.Refresh();
			
			text.text = buttonData.FormattedText;
		}
		
		protected override void Feedback()
		{
			if (button.IsInteractable() && pointerData != null)
			{ buttonData.OnPressed( pointerData ); }
			
			// Cleared even when nothing was forwarded, so the same pointer data is never sent
			// twice.
			pointerData = null;
		}
	}
	
}
