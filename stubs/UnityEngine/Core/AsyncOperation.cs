// Stands in for UnityEngine.AsyncOperation and ResourceRequest: operations that the frame loop
// completes in a later frame.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete() { isDone = true; }
    }

    /// <summary>Stands in for UnityEngine.ResourceRequest: the result of Resources.LoadAsync.</summary>
    public class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset { get { return result; } }
    }
}
