/*
 * Sets an Image's colour according to the selector's current state. Setup records the image's
 * starting colour as the default and gives each state that has a colour node a wrapper built with
 * that default. Refresh applies the matching state's colour, or the default when no valid state
 * matches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace DallaVo.Ui
{
	public class UiSelectorPopulatorImageColour : UiSelectorPopulator
	{
		[SerializeField]
		private Image image;
		[SerializeField]
		private State[] stateList;
		/// <summary>
		/// Read from the image in Initialise, before any state colour has been applied.
		/// </summary>
		Color defaultColour;

		[Serializable]
		class State
		{
			[SerializeField]
			[UiDataStorageNodeSelector.State]
			public string state;
			public ColourValue colourValue;
			[SerializeField]
			[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
			public UiDataStorageNode.ColourValue colourData;

			public bool Valid
			{
				get
				{
					return colourData != null;
				}
			}

			public void Initialise(UiSelectorPopulatorImageColour selectorImage)
			{
				// The wrapper is built from the state's colour node together with the image's
				// starting colour.
				colourValue = new ColourValue(colourData, selectorImage.defaultColour);
			}
		}

		override protected bool Setup()
		{
			// Unlike the image selector, the image reference is not checked here, and Initialise
			// reads its colour straight away.
			if (base.Setup() && stateList != null)
			{
				Initialise();
				return true;
			}
			return false;
		}

		protected void Initialise()
		{
			defaultColour = image.color;

			foreach (var state in stateList)
			{
				if (state.Valid)
				{
					state.Initialise(this);
				}
			}
		}
		
		protected override void Refresh()
		{
			var currentState = selectorData.CurrentStateString;
			// The match is on the whole current state string, taking the first state with that
			// name.
			var state = Array.Find(stateList, item => item.state == currentState);
			if (state != null && state.Valid)
			{
				image.color = state.colourValue.Value;
			}
			else
			{
				image.color = defaultColour;
			}
		}

		public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
		{
		}
	}
}
