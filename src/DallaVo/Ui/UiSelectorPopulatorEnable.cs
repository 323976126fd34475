/*
 * Activates the GameObjects listed for the selector's current states and deactivates every other
 * object that any state lists. The current state string may name several states separated by '|',
 * and all their lists are combined. The work only runs when the state string differs from the
 * previous refresh. Dereference and ReplaceAllInstancesOfGameObjectWith change the serialised
 * lists in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DallaVo.Ui
{
	public class UiSelectorPopulatorEnable : UiSelectorPopulator
	{
		[SerializeField]
		private State[] stateList;
		string previousState;

		[Serializable]
		class State
		{
			[SerializeField]
			[UiDataStorageNodeSelector.State]
			public string state;
			[SerializeField]
			public GameObject[] enableList;
		}

		public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
		{
			// Each list is turned into a set and the dereferenced objects are removed from it. The
			// array is rebuilt only when the count changes, which also happens when the list held
			// duplicates, and the new order follows the set's enumeration.
			foreach (var state in stateList)
			{
				var intersection = new HashSet<GameObject>(state.enableList);
				intersection.ExceptWith(dereferenceGameObjectSet);
				if (intersection.Count != state.enableList.Length)
				{
					state.enableList = new GameObject[intersection.Count];
					intersection.CopyTo(state.enableList);
				}
			}
		}

		override protected bool Setup()
		{
			if (base.Setup() && stateList != null)
			{
				return true;
			}
			return false;
		}

		public void ReplaceAllInstancesOfGameObjectWith(GameObject replaceObject, GameObject withObject)
		{
			foreach (var state in stateList)
			{
				for(uint index = 0; index < state.enableList.Length; ++index)
				{
					// Matching is by instance ID, so every occurrence in every state's list is
					// replaced.
					if (state.enableList[index].GetInstanceID() == replaceObject.GetInstanceID())
					{
						state.enableList[index] = withObject;
					}
				}
			}
		}
		
		protected override void Refresh()
		{
			var state = selectorData.CurrentStateString;
			if (previousState != state)
			{
				// For example, "open|highlighted" selects the states named "open" and
				// "highlighted"; names that match no state are ignored.
				var states = state.Split('|');
				var currentStates = new List<State>();
				for (int stateStringIndex = 0; stateStringIndex < stateList.Length; ++stateStringIndex)
				{
					var currentState = stateList[stateStringIndex];
					for(int currentStateStringIndex = 0; currentStateStringIndex < states.Length; ++currentStateStringIndex)
					{
						if (currentState.state == states[currentStateStringIndex])
						{
							currentStates.Add(currentState);
							break;
						}
					}
				}
				var enabled = new HashSet<GameObject>();
				foreach (var currentState in currentStates)
				{
					enabled.UnionWith(currentState.enableList);
				}

				// Enabling comes before disabling, and the disable pass skips anything in the
				// enabled set, so an object listed by both an active and an inactive state stays
				// active.
				foreach (var shouldEnable in enabled)
				{
					shouldEnable.SetActive(true);
				}

				foreach (var otherState in stateList)
				{
					foreach (var item in otherState.enableList)
					{
						if (!enabled.Contains(item))
						{
							item.SetActive(false);
						}
					}
				}
				// previousState starts out null, so the first refresh always applies the lists.
				previousState = state;
			}
		}
	}
}
