/*
 * Drives a Unity UI Text from a text data node. Setup requires the Text to be assigned before the
 * base setup runs. Initialise pairs each node field with the Text's current value as a fallback.
 * Refresh writes the resolved font, style, colour and scaled size back to the Text. ScaledText
 * components use their target font size both as the fallback and as a second place to write.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ExtendedSerialisationBehaviour;

namespace DallaVo.Ui
{
    /// <summary>
    /// Base class for UI text/text-mesh-pro populators.
    /// </summary>
    /// <typeparam name="TNodeText">The type of UI nodes to work with.</typeparam>
    /// <typeparam name="TDataValue">The type of the data value.</typeparam>
    /// <typeparam name="TElementValue">The type of the value managed by the implementation.</typeparam>
    public abstract class UiUnityTextPopulatorCommon<TNodeText, TDataValue, TElementValue> :
        UiTextPopulatorCommon<TNodeText, TDataValue, TElementValue>
        where TNodeText : UiDataStorageNodeTextCommon<TDataValue>
        where TDataValue : UiDataStorageNode.IDataValue
    {
        [SerializeField]
        protected Text text = null;
        
        protected FontValue fontValue;
        protected EnumerationValue<FontStyle> fontStyle;
        
        protected void SetText(string newText)
        {
            var oldText = text.text;
            
            if (!newText.Equals(oldText))
            {
                var rtText = text as TextElement;
                
                if (rtText == null)
                {
                    text.text = newText;
                    return;
                }
                
                rtText.text = newText;
            }
        }

        protected override bool Setup()
        {
            // The && short-circuits, so base.Setup is skipped entirely when no Text is assigned.
            return text != null && base.Setup();
        }

        protected override void Initialise()
        {
            base.Initialise();
            
            // The element value type is built by reflection from the data text and the current
            // text in that order. It therefore needs a public constructor with that signature, or
            // CreateInstance throws.
            value = (TElementValue) Activator.CreateInstance(typeof(TElementValue), textData.text, text.text);
            colourValue = new ColourValue(textData.colour, text.color);
            fontValue = new FontValue(textData.font, text.font);
            fontStyle = new EnumerationValue<FontStyle>(textData.fontStyle, text.fontStyle);

            var scaledText = text as ScaledText;

            if (scaledText != null)
            {
                fontSize = new FloatValue(textData.fontSize, scaledText.targetFontSize);
            }
            else
            {
                fontSize = new FloatValue(textData.fontSize, text.fontSize);
            }
        }

        protected override void Refresh()
        {
            text.font = fontValue.Value;
            text.fontStyle = fontStyle.Value;
            text.color = colourValue.Value;
            // The scaled size is truncated: a size of 20 with a scale of 1.25 gives 25, and 18
            // with 1.3 gives 23 rather than 23.4.
            text.fontSize = (int)(fontSize.Value * fontScale.Value);
            
            var scaledText = text as ScaledText;

            if (scaledText != null)
            {
                // ScaledText also receives the same truncated size as its target, so both sizes
                // stay in step.
                scaledText.targetFontSize = (int)(fontSize.Value * fontScale.Value);
            }
        }
    }
}
