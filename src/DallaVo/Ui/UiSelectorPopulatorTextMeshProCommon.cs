using TMPro;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Base class to suport multiple text mesh pro text types in a <see cref="UiSelectorPopulatorTextCommon{TNodeText,TDataValue}"/> object
    /// </summary>
    public abstract class UiSelectorPopulatorTextMeshProCommon<TNodeText, TDataValue> : UiSelectorPopulatorTextCommon<TNodeText, TDataValue> where TNodeText : UiDataStorageNodeTextCommon<TDataValue> where TDataValue : UiDataStorageNode.IDataValue
    {
        // Serialised fields
        [SerializeField]
        protected TextMeshProUGUI text;

        /// <summary>
        /// Called to initialise the populator, using the default 
        /// </summary>
        protected override void Initialise()
        {
            defaultText = text.text;
            defaultColour = text.color;
            
            base.Initialise();
        }

        protected override void Refresh(State textState)
        {
            if (textState != null)
            {
                text.color = textState.colourValue.Value;
                text.text = textState.textData.Format(textState.TextValue);
            }
            else
            {
                text.color = defaultColour;
                text.text = defaultText;
            }
        }
    }
}
