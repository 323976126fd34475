// Stand-in for UnityEngine.TouchScreenKeyboard and UnityEngine.TouchScreenKeyboardType: an on-screen keyboard
// that keeps its text and status; the host types into it and finishes it (HostSubmit, HostCancel).
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0,
    }

    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible = 0,
            Done = 1,
            Canceled = 2,
            LostFocus = 3,
        }

        static TouchScreenKeyboard open;
        string textValue;

        TouchScreenKeyboard(string text, int characterLimit) { this.characterLimit = characterLimit; this.text = text; }

        public static bool visible => open != null;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "", int characterLimit = 0)
        {
            if (open != null) open.status = Status.LostFocus;
            open = new TouchScreenKeyboard(text, characterLimit) { type = keyboardType, status = Status.Visible };
            return open;
        }

        public string text
        {
            get { return textValue; }
            set { textValue = value != null && characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value ?? ""; }
        }

        public int characterLimit { get; set; }
        public TouchScreenKeyboardType type { get; private set; }
        public Status status { get; private set; }

        /// <summary>Host: the user confirms the open keyboard with <paramref name="text"/>.</summary>
        public static void HostSubmit(string text)
        {
            if (open == null) return;
            open.text = text;
            open.status = Status.Done;
            open = null;
        }

        /// <summary>Host: the user dismisses the open keyboard.</summary>
        public static void HostCancel()
        {
            if (open == null) return;
            open.status = Status.Canceled;
            open = null;
        }
    }
}
