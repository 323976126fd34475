/*
 * Selector populator for a TextMeshPro label whose per-state text is a localisation value. The
 * TextMeshPro base records the label's text and colour as defaults before calling each
 * ConcreteState's Initialise, which wraps the node's localised text with that default.
 */
using System;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Ui populator to set the text of a text mesh pro u guy
    /// </summary>
    public class UiSelectorPopulatorTextMeshPro : UiSelectorPopulatorTextMeshProCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue>
    {
        // Serialised fields
        [SerializeField]
        private ConcreteState[] stateList;

        protected override State[] StateList => stateList;

        [Serializable]
        private class ConcreteState : State
        {
            private UiPopulator.LocalisationValue text;

            public override string TextValue => text.Value;

            public override void Initialise(UiSelectorPopulatorTextCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue> selectorText)
            {
                base.Initialise(selectorText);

                text = new UiPopulator.LocalisationValue(textData.text, selectorText.defaultText);
            }
        }
    }
}
