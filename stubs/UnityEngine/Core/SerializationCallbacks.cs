// Stands in for UnityEngine.ISerializationCallbackReceiver: Instantiate calls OnBeforeSerialize on the
// original and OnAfterDeserialize on the copy, as Unity's copy through serialization does.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
