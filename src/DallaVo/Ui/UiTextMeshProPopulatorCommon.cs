using System;
using TMPro;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Generic population element to handle text mesh pro objects within a specific node type and value type
    /// </summary>
    /// <typeparam name="TNodeText">The specific text node type</typeparam>
    /// <typeparam name="TDataValue">The data enum value type of the text node</typeparam>
    /// <typeparam name="TElementValue">The storage class for the populator</typeparam>
    public abstract class UiTextMeshProPopulatorCommon<TNodeText, TDataValue, TElementValue> : UiTextPopulatorCommon<TNodeText, TDataValue, TElementValue> where TNodeText : UiDataStorageNodeTextCommon<TDataValue> where TDataValue : UiDataStorageNode.IDataValue
    {
        // Serialised variables
        [SerializeField]
        protected TextMeshProUGUI text;

        // Private variables
        protected TElementValue textValue;
        protected UiPopulator.TextMeshProFontValue fontValue;
        protected UiPopulator.EnumerationValue<FontStyles> fontStyle;

        // Properties
        public override UiDataStorageNode Node => textData;

        /// <summary>
        /// Sets the current value of the text control
        /// </summary>
        /// <param name="newText">The new value for the text control</param>
        protected void SetText(string newText)
        {
            text.text = newText;
        }

        protected override bool Setup()
        {
            return text != null && base.Setup();
        }

        protected override void Initialise()
        {
            base.Initialise();

            textValue = (TElementValue) Activator.CreateInstance(typeof(TElementValue), textData.text, text.text);
            colourValue = new UiPopulator.ColourValue(textData.colour, text.color);
            fontValue = new UiPopulator.TextMeshProFontValue(textData.proFont, text.font);
            fontStyle = new UiPopulator.EnumerationValue<FontStyles>(textData.proFontStyle, text.fontStyle);

            ScaledTextMeshPro scaledFontText = text as ScaledTextMeshPro;
            if (scaledFontText != null)
            {
                fontSize = new UiPopulator.FloatValue(textData.fontSize, scaledFontText.targetFontSize);
            }
            else
            {
                fontSize = new UiPopulator.FloatValue(textData.fontSize, text.fontSize);
            }
        }

        public override void OnEditorRefresh()
        {
            base.OnEditorRefresh();

            DallaVoTextMeshPro dallaVoText = text as DallaVoTextMeshPro;
            
            if (dallaVoText != null)
            {
                if (textData != null && textData.proFont.Assigned)
                {
                    dallaVoText.overrideFontAsset = textData.proFont.Value;
                }
                else
                {
                    dallaVoText.overrideFontAsset = null;
                }
            }
        }

        protected override void Refresh()
        {
            // Set the colour
            text.color = colourValue.Value;
            
            // Set the font and style
            text.font = fontValue.Value;
            text.fontStyle = fontStyle.Value;
            
            // Set the font size
            text.fontSize = (int) (fontSize.Value * fontScale.Value);

            // Set the unscaled font size value if we have a scaled font
            ScaledTextMeshPro scaledFontText = text as ScaledTextMeshPro;
            if (scaledFontText != null)
            {
                scaledFontText.targetFontSize = (int) (fontSize.Value * fontScale.Value);
            }
        }
    }
}
