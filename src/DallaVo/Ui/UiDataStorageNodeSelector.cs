/*
 * Base for nodes that hold a named state, leaving the list of state names and the current state
 * string for subclasses to supply. It raises stateSetAction through StateSet and forwards started
 * and complete notifications for a state string to listeners. referenceList holds other nodes,
 * which are swapped for their mapped counterparts during reference remapping.
 */
using System;
using UnityEngine;

namespace DallaVo.Ui
{
    public abstract class UiDataStorageNodeSelector : UiDataStorageNode
    {
        public class StateAttribute : PropertyAttribute
        {
        }

        public UiDataStorageNode[] referenceList;

        public event Action stateSetAction;
        public event Action<string> stateStartedAction;
        public event Action<string> stateCompleteAction;

        public void StateSet()
        {
            if (stateSetAction != null)
            {
                stateSetAction();
            }
        }

        public virtual void OnStateStarted(string stateString)
        {
            if (stateStartedAction != null)
            {
                stateStartedAction(stateString);
            }
        }

        public virtual void OnStateComplete(string stateString)
        {
            if (stateCompleteAction != null)
            {
                stateCompleteAction(stateString);
            }
        }

        public abstract string[] StateStringList
        {
            get;
        }

        public abstract string CurrentStateString
        {
            get;
            set;
        }

        public override void RemapReferences(ReferenceMap referenceMap)
        {
            base.RemapReferences(referenceMap);

            // Each entry is replaced in place with the map's counterpart for it.
            for (int i = 0; i != referenceList.Length; i++)
            {
                referenceList[i] = referenceMap.Remap<UiDataStorageNode>(referenceList[i]);
            }
        }
    }
}
