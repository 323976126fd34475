/*
 * Opens the on-screen touch keyboard and reports its outcome through callbacks, with only one
 * keyboard open at a time. Each public overload wraps the matching TouchScreenKeyboard.Open call
 * in a delegate for the private OpenKeyboard. That method stores the keyboard and callbacks and
 * registers for per-frame updates. OnUpdate then polls the keyboard status until it is done,
 * cancelled or has lost focus. It runs the matching callback and clears the keyboard so another
 * can be opened.
 */
using System;
using DallaVo.Execution;
using UnityEngine;

namespace DallaVo
{
    public class KeyboardManager : Manager
    {
        /// <summary>
        /// Non-null while a keyboard is open. OnUpdate dereferences it, so updates must only run
        /// after a successful open.
        /// </summary>
        TouchScreenKeyboard keyboard;
        Action<string> onComplete;
        Action onCancelled;

        bool OpenKeyboard(Func<TouchScreenKeyboard> function, Action<string> completionAction, Action cancelledAction = null)
        {
            // A second request while a keyboard is open does not replace it. The new caller's
            // cancel callback runs at once and false is returned, leaving the open keyboard's
            // callbacks in place.
            if (keyboard == null)
            {
                keyboard = function();
                onComplete = completionAction;
                onCancelled = cancelledAction;

                // This registration is what drives OnUpdate, and it is made only after the
                // keyboard has been created.
                RegisterForUpdate(UpdateType.Update);
                return true;
            }

            if (cancelledAction != null)
                cancelledAction();

            return false;
        }

        public bool OpenKeyboard(string text, Action<string> completionAction, Action cancelledAction = null)
        {
            return OpenKeyboard(() => TouchScreenKeyboard.Open(text), completionAction, cancelledAction);
        }

        public bool OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, Action<string> completionAction, Action cancelledAction = null)
        {
            return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType), completionAction, cancelledAction);
        }

        public bool OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, Action<string> completionAction, Action cancelledAction = null)
        {
            return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType, autocorrection), completionAction, cancelledAction);
        }

        public bool OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, Action<string> completionAction, Action cancelledAction = null)
        {
            return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline), completionAction, cancelledAction);
        }

        public bool OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, Action<string> completionAction, Action cancelledAction = null)
        {
            return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure), completionAction, cancelledAction);
        }

        public bool OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, Action<string> completionAction, Action cancelledAction = null)
        {
            return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure, alert), completionAction, cancelledAction);
        }

        /// <summary>
        /// Clearing the field before returning Finished is what lets the next OpenKeyboard call
        /// succeed.
        /// </summary>
        UpdateState Finished()
        {
            keyboard = null;
            return UpdateState.Finished;
        }

        public override UpdateState OnUpdate()
        {
            switch (keyboard.status)
            {
                case TouchScreenKeyboard.Status.Done:
                    if (onComplete != null)
                        onComplete(keyboard.text);

                    return Finished();
                case TouchScreenKeyboard.Status.Canceled:
                // Losing focus is handled like a cancel: only the cancel callback fires and the
                // typed text is not delivered.
                case TouchScreenKeyboard.Status.LostFocus:
                    if (onCancelled != null)
                        onCancelled();

                    return Finished();
                default:
                    break;
            }

            // Any other status, such as still visible, keeps polling on the next frame.
            return UpdateState.Updating;
        }
    }
}
