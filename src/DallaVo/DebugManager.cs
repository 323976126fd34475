using System;
using System.Diagnostics;
using UnityEngine;

namespace DallaVo
{
    public class DebugManager : Manager, IInputHandlerManager
    {
        /// <summary>
        /// Sets the title that will appear in the default debugger, or nothing if it wasn't previously invoked
        /// </summary>
        /// <returns>The set title.</returns>
        public string Title { get; set; }
        #region Options Registration
        #region Method Attributes

        #region Option
        /// <summary>
        /// Just a simple attribute without any custom settings for now.
        /// </summary>
        public sealed class OptionAttribute : Attribute
        {
            public string Name { get; private set; }
            public OptionFlag Flags { get; private set; }
            public string ToggleName { get; private set; }

            public OptionAttribute(string optionName, OptionFlag optionFlags = OptionFlag.None, string optionToggleName = "")
            {
                Name = optionName;
                Flags = optionFlags;
                ToggleName = optionToggleName;
            }
        }
        #endregion // Option

        #region Range
        public sealed class RangeAttribute : Attribute
        {
            public float Minimum { get; private set; }
            public float Maximum { get; private set; }

            /// <summary>
            /// This attribute allows you to set the range on the parameter, so that it 
            /// becomes a slider and reflected in the debugger.  Got to be indepotant, so call
            /// each update
            /// </summary>
            /// <param name="rangeMinimum">Range minimum.</param>
            /// <param name="rangeMaximum">Range maximum.</param>
            public RangeAttribute(float rangeMinimum, float rangeMaximum)
            {
                Minimum = rangeMinimum;
                Maximum = rangeMaximum;
            }
        }
        #endregion // Range

        #region Edit Field
        public sealed class EditFieldAttribute : Attribute
        {
            public string Title { get; private set; }
            public int MaximumCharacters { get; private set; }

            /// <summary>
            /// Present an edit field instead of just typing the text
            /// </summary>
            /// <param name="fieldTitle">Title to show in the edit box</param>
            /// <param name="fieldMaximumCharacters">THe maximum number of characters that textfield will take</param>
            public EditFieldAttribute(string fieldTitle, int fieldMaximumCharacters)
            {
                Title = fieldTitle;
                MaximumCharacters = fieldMaximumCharacters;
            }
        }
        #endregion // Edit Field

        #endregion // Method Attributes

        #region Option Flags
        [Flags]
        public enum OptionFlag
        {
            None = 0x0,
            HideValue = 0x1,
            UseSubOption = 0x2,
            CloseWhenPressed = 0x4,
        }
        #endregion // Option Flags
        #endregion // Options Registration

        [Conditional("DEVELOPMENT_BUILD")]
        public void RegisterObject(object debugObject, string debugObjectName = "")
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        public void UnregisterObject(object debugObject)
        {
        }

        #region IInputHandlerManager

        public bool IsHandlingInput()
        {
            return false;
        }

        public bool IsHandlingInput(int pointerId)
        {
            return false;
        }
        #endregion // IInputHandlerManager

        #region EventSystem

        [Conditional("DEVELOPMENT_BUILD")]
        public void HandleStandardInput()
        {
        }

        #endregion // EventSystem
    }
}
