/*
 * Selector populator for a legacy Unity Text element whose per-state text is a localisation value.
 * Each ConcreteState pairs the node's localised text with the populator's defaultText. The Unity
 * base copies that default from the Text component before any state is initialised.
 */
using System;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Ui populator to set the text of a unity text element, using localisation
    /// </summary>
    public class UiSelectorPopulatorText : UiUnitySelectorPopulatorTextCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue>
    {
        // Serialised variables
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
