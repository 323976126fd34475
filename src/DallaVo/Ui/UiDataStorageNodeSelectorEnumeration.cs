/*
 * Two selectors keyed by an enum type. The bitmask selector treats the enum as flags stored in one
 * serialized field and converts it to and from a uint to set, unset or clear bits. After each
 * change it rebuilds a cached display string joined with "|" and then raises StateSet. The
 * single-value selector holds one enum value, caches its name and raises StateSet on every
 * assignment. In both, CurrentStateString is read-only and StateStringList lists every enum name.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace DallaVo.Ui
{
    public abstract class UiDataStorageNodeSelectorBitmaskEnumeration<TEnumeration> : UiDataStorageNodeSelector
    {
        [SerializeField]
        private TEnumeration bitmask;

        /// <summary>
        /// Every bit operation below goes through this property, reading and writing the enum field
        /// as a plain uint.
        /// </summary>
        private uint IntegerBitmask { get { return ObjectToAny<uint>(bitmask); } set { bitmask = (TEnumeration) Enum.ToObject(typeof(TEnumeration), value);} }

        private string cachedStateString;

        static T ObjectToAny<T>(object any)
        {
            return (T) Convert.ChangeType(any, typeof(T));
        }

        void SetState(TEnumeration state, bool disallowSetState)
        {
            uint stateBitmask = ObjectToAny<uint>(state);

            // A state counts as present when all of its bits are set: with mask 5, state 4 returns
            // early, while state 2 falls through and makes the mask 7; a state of 0 always counts
            // as present and never changes the mask.
            if ((IntegerBitmask & stateBitmask) == stateBitmask)
            {
                if (disallowSetState)
                {
                    throw new InvalidOperationException("Cannot add a bitmask of the state which is already in the list: " + state);
                }

                return;
            }

            IntegerBitmask |= stateBitmask;

            // The cached string is rebuilt before StateSet, so listeners that read
            // CurrentStateString see the new flags.
            cachedStateString = CreateBitmaskString();
            StateSet();
        }

        [Obsolete("Use SetState instead as AddState will be removed")]
        public void AddState(TEnumeration state)
        {
            SetState(state, true);
        }

        public void SetState(TEnumeration state)
        {
            SetState(state, false);
        }

        public void UnsetState(TEnumeration state)
        {
            RemoveState(state, false);
        }

        [Obsolete("Use UnsetState instead as RemoveState will be removed")]
        public void RemoveState(TEnumeration state)
        {
            RemoveState(state, true);
        }

        private void RemoveState(TEnumeration state, bool disallowUnsetState)
        {
            uint stateBitmask = ObjectToAny<uint>(state);

            uint newBitmask = IntegerBitmask;

            // A state counts as absent only when it shares no bits with the mask: with mask 5,
            // unsetting 6 shares bit 4 and leaves 1, while unsetting 2 returns early; a state of 0
            // always counts as absent.
            if ((newBitmask & stateBitmask) == 0)
            {
                if (disallowUnsetState)
                {
                    throw new InvalidOperationException("Cannot remove a bitmask of the state which is not already in the list: " + state);
                }

                return;
            }

            newBitmask &= ~stateBitmask;

            IntegerBitmask = newBitmask;

            cachedStateString = CreateBitmaskString();
            StateSet();
        }

        public void ClearState()
        {
            IntegerBitmask = 0;

            cachedStateString = CreateBitmaskString();
            StateSet();
        }

        private string CreateBitmaskString()
        {
            var bitmaskBuilder = new System.Text.StringBuilder();

            bool first = true;
            uint bitmask = IntegerBitmask;
            int shifts = 0;

            // Walks the bits from lowest to highest and appends the enum name for each set bit's
            // single-bit value, so mask 5 yields the names for 1 and 4 joined by "|" in that
            // order, and mask 0 yields an empty string.
            while (bitmask > 0)
            {
                if ((bitmask & 1) > 0)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        bitmaskBuilder.Append("|");
                    }

                    uint value = 1U << shifts;

                    var state = (TEnumeration) Enum.ToObject(typeof(TEnumeration), value);

                    bitmaskBuilder.Append(state);
                }

                bitmask >>= 1;
                shifts++;
            }

            return bitmaskBuilder.ToString();
        }

        public override string CurrentStateString
        {
            get
            {
                // The cache is null until first read, for example after deserialization, and is
                // built here on demand.
                if (cachedStateString == null)
                {
                    cachedStateString = CreateBitmaskString();
                }

                return cachedStateString;
            }
            set
            {
                throw new InvalidOperationException("Set the state with 'AddState() or RemoveState()'");
            }
        }

        public override string[] StateStringList
        {
            get
            {
                return Enum.GetNames(typeof(TEnumeration));
            }
        }

        public TEnumeration GetState(string stateString)
        {
            // Enum.Parse throws ArgumentException for a name that is not in the enum.
            return (TEnumeration) Enum.Parse(typeof(TEnumeration), stateString);
        }
    }

    public abstract class UiDataStorageNodeSelectorEnumeration<TEnumeration> : UiDataStorageNodeSelector
    {
        [SerializeField]
        [FormerlySerializedAs("currentState")]
        private TEnumeration state;

        private string cachedStateString;

        public TEnumeration CurrentState
        {
            get { return state; }
            set
            {
                // The cache is refreshed only when the value changes, yet StateSet is raised on
                // every assignment, including repeated ones.
                if (!value.Equals(state))
                {
                    state = value;

                    cachedStateString = value.ToString();
                }

                StateSet();
            }
        }

        public override string CurrentStateString
        {
            get
            {
                if (cachedStateString == null)
                {
                    cachedStateString = state.ToString();
                }

                return cachedStateString;
            }
            set
            {
                throw new InvalidOperationException("Set the state with 'CurrentState'");
            }
        }

        public override string[] StateStringList
        {
            get
            {
                return Enum.GetNames(typeof (TEnumeration));
            }
        }

        public TEnumeration GetState(string stateString)
        {
            return (TEnumeration) Enum.Parse(typeof(TEnumeration), stateString);
        }
    }
}
