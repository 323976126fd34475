/*
 * Supplies the raw-text selector with its serialised concrete states. Each state's text is read
 * through a string wrapper that the state builds during initialisation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DallaVo.Ui
{
	public class UiSelectorPopulatorRawText : UiUnitySelectorPopulatorTextCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue>
	{
		[SerializeField]
		private ConcreteState[] stateList;

		/// <summary>
		/// Exposes the serialised concrete states through the base type's State array.
		/// </summary>
		protected override State[] StateList
		{
			get
			{
				return stateList;
			}
		}

		[Serializable]
		class ConcreteState : State
		{
			/// <summary>
			/// Valid only after Initialise has created the wrapper.
			/// </summary>
			public override string TextValue { get { return text.Value; } }
			StringValue text;

			override public void Initialise(UiSelectorPopulatorTextCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue> selectorText)
			{
				// The base initialisation runs first; the wrapper then pairs the state's text node
				// with the selector's default text.
				base.Initialise(selectorText);
				text = new StringValue(textData.text, selectorText.defaultText);
			}
		}

		public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
		{
		}
	}
}
