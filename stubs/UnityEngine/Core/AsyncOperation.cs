// Stands in for UnityEngine.AsyncOperation and ResourceRequest: operations that the frame loop
// completes in a later frame.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        Action<AsyncOperation> handlers;

        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : progressValue; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        /// <summary>Raised when the operation completes; a handler added after that is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else handlers += value; }
            remove { handlers -= value; }
        }

        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            var h = handlers;
            handlers = null;
            h?.Invoke(this);
        }
    }

    /// <summary>Stands in for UnityEngine.ResourceRequest: the result of Resources.LoadAsync.</summary>
    public class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset { get { return result; } }
    }
}
