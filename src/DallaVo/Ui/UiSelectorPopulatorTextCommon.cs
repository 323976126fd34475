using System;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Base class for a text element selector
    /// </summary>
    public abstract class UiSelectorPopulatorTextCommon<TNodeText, TDataValue> : UiSelectorPopulator where TNodeText : UiDataStorageNodeTextCommon<TDataValue> where TDataValue : UiDataStorageNode.IDataValue
    {
        /// <summary>
        /// Class to encapsulate data for each text state in the selector
        /// </summary>
        protected abstract class State
        {
            /// <summary>
            /// The state of this item, from the <see cref="UiDataStorageNodeSelector"/> 
            /// </summary>
            [UiDataStorageNodeSelector.State] [SerializeField]
            public string state;

            /// <summary>
            /// The colour the text should be 
            /// </summary>
            public UiPopulator.ColourValue colourValue;

            /// <summary>
            /// The data for the text
            /// </summary>
            [ExtendedSerialisationBehaviour.NullPrefabSerialisation] [SerializeField]
            public TNodeText textData;

            /// <summary>
            /// The string value of the <see cref="textData"/>
            /// </summary>
            public abstract string TextValue { get; }

            /// <summary>
            /// Called to initialise the state from the selector text populator
            /// </summary>
            /// <param name="selectorText">The selector text populator</param>
            public virtual void Initialise(UiSelectorPopulatorTextCommon<TNodeText, TDataValue> selectorText)
            {
                colourValue = new UiPopulator.ColourValue(textData.colour, selectorText.defaultColour);
            }
        }

        // Public variables
        public string defaultText;

        // Private variables
        protected Color defaultColour;

        protected abstract State[] StateList { get; }

        // Called to refresh the selector with a given text state
        protected abstract void Refresh(State textState);

        protected override bool Setup()
        {
            if (base.Setup() && StateList != null)
            {
                Initialise();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called to initialise the populator
        /// </summary>
        protected virtual void Initialise()
        {
            foreach (State state in StateList)
            {
                state.Initialise(this);
            }
        }

        public override void Register(UiDataStorageNode node)
        {
            base.Register(node);

            // Find the reference to our node
            foreach (State state in StateList)
            {
                foreach (var reference in selectorData.referenceList)
                {
                    if (reference is TNodeText text && state.textData.identifier == reference.identifier)
                    {
                        state.textData = text;
                    }
                }
            }
        }

        protected override void Refresh()
        {
            string currentState = selectorData.CurrentStateString;

            State textState = Array.Find(StateList, item => item.state == currentState);

            Refresh(textState);
        }
    }
}
