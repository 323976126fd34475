using System;
using UnityEngine;
using DallaVo.Localisation;

namespace DallaVo.Ui
{
    /// <summary>
    /// Ui populator to handle data for a text element
    /// </summary>
    public class UiTextMeshProPopulator : UiTextMeshProPopulatorCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue, UiPopulator.LocalisationValue>
    {
        /// <summary>
        /// Enumeration to represent the display mode of the text
        /// </summary>
        private enum DisplayMode
        {
            /// <summary>
            /// Display text as-is
            /// </summary>
            AsIs,
            
            /// <summary>
            /// Filter all text so it is all capitalised
            /// </summary>
            UpperCase,
            
            /// <summary>
            /// Filter all text so it is all lowercase
            /// </summary>
            LowerCase,
        }
        
        // Serialised variables
        [SerializeField]
        private DisplayMode mode;

        protected override bool useObservers => false;

        protected override void Refresh()
        {
            base.Refresh();

            string preFormattedText = textData.Format(textValue.Value);

            switch (mode)
            {
                case DisplayMode.UpperCase:
                    SetText(preFormattedText.ToUpper());
                    break;
                
                case DisplayMode.LowerCase:
                    SetText(preFormattedText.ToLower());
                    break;
                
                case DisplayMode.AsIs:
                    SetText(preFormattedText);
                    break;
                
                default:
                    throw new InvalidOperationException($"Unsupported display mode: {mode}");
            }
        }

        protected override void RegisterObservers()
        {
            base.RegisterObservers();

            RegisterForObservation(colourValue);
            RegisterForObservation(textValue);
        }

        protected override void UnregisterObservers()
        {
            UnregisterForObservation(colourValue);
            UnregisterForObservation(textValue);
            
            base.UnregisterObservers();
        }
    }
}
