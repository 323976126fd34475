/*
 * Drives a TextMeshPro label from a selector node, with one serialised state per selector state
 * whose text comes from a raw string node rather than a localisation lookup. The base captures the
 * label's text and colour as defaults, then initialises each state.
 */
using System;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Ui populator to set the text of a text mesh pro u guy
    /// </summary>
    public class UiSelectorPopulatorRawTextMeshPro : UiSelectorPopulatorTextMeshProCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue>
    {
        // Serialised fields
        [SerializeField]
        private ConcreteState[] stateList;

        protected override State[] StateList => stateList;

        [Serializable]
        private class ConcreteState : State
        {
            private UiPopulator.StringValue text;

            public override string TextValue => text.Value;

            public override void Initialise(UiSelectorPopulatorTextCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue> selectorText)
            {
                base.Initialise(selectorText);

                // By now the base has set colourValue, and the TextMeshPro base has already copied
                // defaultText from the label.
                text = new UiPopulator.StringValue(textData.text, selectorText.defaultText);
            }
        }
    }
}
