// Stands in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, with the
// messages as protected virtual methods that subclasses override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        /// <summary>True while the component is enabled on an active GameObject.</summary>
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
