// Stands in for UnityEngine.Behaviour: a component that can be enabled or disabled.
using System;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledValue = true;
        [NonSerialized] internal bool awoken, enabledCalled, started;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                World.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledCalled; } }
    }
}
