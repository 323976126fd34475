// Stands in for UnityEngine.ScriptableObject: a data asset created with CreateInstance, which gets
// Awake/OnEnable on creation and OnDisable/OnDestroy when destroyed.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.InitFields(so);
            World.StartScriptable(so);
            return so;
        }
    }
}
