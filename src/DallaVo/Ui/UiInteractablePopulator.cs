/*
 * Sets a Selectable's interactable flag and graphic colour from an interactable node and passes
 * clicks on to the subclass's Feedback. Wherever the node leaves a value unassigned, the
 * component's own state at setup is used instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DallaVo.Ui
{
	/// <summary>
	/// Base of the populators of pressable nodes: keeps the Selectable's interactable state and
	/// colour in line with the node and hands a click on to Feedback.
	/// </summary>
	public abstract class UiInteractablePopulator : UiPopulator, IPointerClickHandler
	{
		[SerializeField]
		protected Selectable button;

		protected PointerEventData pointerData;

		private BooleanValue pressEnabled;
		private ColourValue colour;
		private ColourValue disabledColour;

		protected abstract UiDataStorageNodeInteractable InteractableData { get; }

		protected override bool Setup()
		{
			if (button != null && InteractableData != null)
			{
				Initialise();
				return true;
			}

			// Until both the Selectable and the node exist, UiPopulator tries Setup again on the
			// next frame.
			return false;
		}

		protected virtual void Initialise()
		{
			// Both colours fall back to the graphic's colour at setup. So an unassigned disabled
			// colour leaves the graphic unchanged when pressing is turned off.
			Color graphicColour = button.targetGraphic != null ? button.targetGraphic.color : Color.white;

			pressEnabled = new BooleanValue(InteractableData.pressEnabled, button.interactable);
			colour = new ColourValue(InteractableData.colour, graphicColour);
			disabledColour = new ColourValue(InteractableData.disabledColour, graphicColour);
		}

		protected override void Refresh()
		{
			button.interactable = pressEnabled.Value;

			if (button.targetGraphic != null)
			{
				button.targetGraphic.color = button.interactable ? colour.Value : disabledColour.Value;
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			pointerData = eventData;
			Feedback();
		}

		protected abstract void Feedback();
	}
}
