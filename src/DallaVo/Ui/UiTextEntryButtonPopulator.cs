/*
 * Lets a button edit text through the platform's on-screen keyboard. A click opens the keyboard,
 * seeded with the current text and with the node's unset text as the placeholder. Each Refresh
 * then polls the keyboard. When the user finishes, it stores the text and reports it to the node;
 * on cancel or focus loss it drops the keyboard. The abstract base leaves keyboard options and
 * text storage to subclasses, and the concrete class fills them from inspector fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ExtendedSerialisationBehaviour;


namespace DallaVo.Ui
{
    public abstract class UiTextEntryButtonPopulatorBase : UiInteractablePopulator
    {
        [SerializeField, NullPrefabSerialisation] protected UiDataStorageNodeTextEntryButton buttonData;
        [SerializeField] private bool secure = false;
        [SerializeField] private bool alert = false;

        /// <summary>
        /// Non-null only while a keyboard opened by this button is still waiting for a result.
        /// </summary>
        private TouchScreenKeyboard keyboard;

        protected abstract bool Autocorrection { get; }
        protected abstract bool Multiline { get; }
        protected abstract int CharacterLimit { get; }
        protected abstract TouchScreenKeyboardType KeyboardType { get; }
        public abstract string CurrentText { get; protected set; }

        public override UiDataStorageNode Node { get { return buttonData; } }
        protected override UiDataStorageNodeInteractable InteractableData { get { return buttonData; } }

        public override void Register(UiDataStorageNode node)
        {
            buttonData = (UiDataStorageNodeTextEntryButton)node;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // No second keyboard is opened while this button's own is pending, or while any
            // keyboard is already showing.
            if (keyboard == null && !TouchScreenKeyboard.visible)
            {
                var unsetText = buttonData.unsetText;
                // Without an assigned unset text the keyboard gets an empty placeholder.
                var placeholderText = unsetText.Assigned ? unsetText.AssignedText : "";

                keyboard = TouchScreenKeyboard.Open(
                    CurrentText,
                    KeyboardType,
                    Autocorrection,
                    Multiline,
                    secure,
                    alert,
                    placeholderText,
                    CharacterLimit
                );
            }
        }
        
        protected override void Refresh()
        {
            base.Refresh();

            if (keyboard != null)
            {
                // Statuses not listed below, such as Visible, keep the keyboard, so polling
                // continues on the next frame.
                switch (keyboard.status)
                {
                    case TouchScreenKeyboard.Status.Done:
                        // The text is stored before the node is notified, so OnChanged and any
                        // later reads of CurrentText see the same value.
                        CurrentText = keyboard.text;
                        buttonData.OnChanged(CurrentText);
                        keyboard = null;
                        break;
                    // Cancel or focus loss drops the keyboard without changing CurrentText or
                    // notifying the node.
                    case TouchScreenKeyboard.Status.Canceled:
                    case TouchScreenKeyboard.Status.LostFocus:
                        keyboard = null;
                        break;
                }
            }
        }
        
        protected override void Feedback()
        {
            // Presses are only forwarded while the button is interactable and a pointer event was
            // recorded. The event is cleared afterward, so each press is reported once.
            if (button.IsInteractable() && pointerData != null)
            {
                buttonData.OnPressed(pointerData);
            }

            pointerData = null;
        }
    }


    public class UiTextEntryButtonPopulator : UiTextEntryButtonPopulatorBase
    {
        [SerializeField] private bool autocorrection = false;
        [SerializeField] private bool multiline = false;
        /// <summary>
        /// Zero means no character limit for the touch-screen keyboard.
        /// </summary>
        [SerializeField] private int characterLimit = 0;
        [SerializeField] private TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default;

        private string currentText;

        protected override bool Autocorrection { get { return autocorrection; } }
        protected override bool Multiline { get { return multiline; } }
        protected override int CharacterLimit { get { return characterLimit; } }
        protected override TouchScreenKeyboardType KeyboardType { get { return keyboardType; } }
        
        public override string CurrentText { get { return currentText; } protected set { currentText = value; } }
    }
}
