using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Ui populator to handle data for a text element
    /// </summary>
    public abstract class UiTextPopulatorCommon : UiPopulator
    {
        // Protected variables
        protected UiPopulator.ColourValue colourValue;
        protected UiPopulator.FloatValue fontSize;
        protected UiPopulator.FloatValue fontScale;
    }

    /// <summary>
    /// Generic population element to handle text objects within a specific node type and value type
    /// </summary>
    /// <typeparam name="TNodeText">The specific text node type</typeparam>
    /// <typeparam name="TDataValue">The data enum value type of the text node</typeparam>
    /// <typeparam name="TElementValue">The storage class for the populator</typeparam>
    public abstract class UiTextPopulatorCommon<TNodeText, TDataValue, TElementValue> : UiTextPopulatorCommon where TNodeText : UiDataStorageNodeTextCommon<TDataValue> where TDataValue : UiDataStorageNode.IDataValue
    {
        // Serialised variables
        [SerializeField] [ExtendedSerialisationBehaviour.NullPrefabSerialisation]
        protected TNodeText textData;

        // Private variables
        protected TElementValue value;

        // Public properties
        public override UiDataStorageNode Node => textData;

        protected override bool Setup()
        {
            if (textData != null)
            {
                Initialise();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called to initialise the text populator
        /// </summary>
        protected virtual void Initialise()
        {
            // Preload the scale with the value in the data
            fontScale = new UiPopulator.FloatValue(textData.fontScale, 1.0f);
        }

        public override void Register(UiDataStorageNode node)
        {
            textData = (TNodeText) node;
        }
    }
}
