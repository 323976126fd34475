/*
 * A MonoBehaviour that hosts asynchronous work. Unity's Update, LateUpdate and FixedUpdate
 * messages each tick the UpdateCollection for that phase, which is created when the first delegate
 * for the phase is added. Coroutines start only through CreateCoroutineForExecutor, which records
 * the Unity handle for each CoroutineExecutor so it can be stopped later. The inherited
 * StartCoroutine and StopCoroutine members are hidden and throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DallaVo.Collections.Generic;

namespace DallaVo.Execution
{
	using Coroutine = UnityEngine.Coroutine;
	
	public class UnityAsyncExecution : UnityEngine.MonoBehaviour
	{
        /// <summary>
        /// Nested so it can read the owner's private fields. It keeps a reference to the owner, so
        /// each value reflects the owner at the moment it is read.
        /// </summary>
        public class DebugInfo
        {
            private UnityAsyncExecution owner;


            public DebugInfo(UnityAsyncExecution owner)
            {
                this.owner = owner;
            }


            public bool TryGetDebugInfoForUpdateType(UpdateType updateType, out UpdateCollection.DebugInfo debugInfo)
            {
                UpdateCollection updateCollection;

                // Returns false for a phase that has never had a delegate added, since collections
                // are only created on first use.
                if (owner.collectionsByType.TryGetValue(updateType, out updateCollection))
                {
                    debugInfo = new UpdateCollection.DebugInfo(updateCollection);
                    return true;
                }
                else
                {
                    debugInfo = null;
                    return false;
                }
            }


            public int MaxConcurrentCoroutines
            {
                get { return owner.maxConcurrentCoroutines; }
            }

            public int TotalSpawnedCoroutines
            {
                get { return owner.totalSpawnedCoroutines; }
            }

            public IEnumerable<CoroutineExecutor> CoroutineExecutors
            {
                get { return owner.coroutinesByExecutor.Keys; }
            }
        }


		/// <summary>
		/// Highest value coroutinesByExecutor.Count has reached. For example, starting three,
		/// cancelling one and starting another leaves the count at 3, this field at 3 and
		/// totalSpawnedCoroutines at 4.
		/// </summary>
		private int maxConcurrentCoroutines;
        private int totalSpawnedCoroutines;

        private Dictionary<UpdateType, UpdateCollection> collectionsByType = new Dictionary<UpdateType, UpdateCollection>();

		/// <summary>
		/// Maps each executor to the Unity handle that StopCoroutine needs. Entries are removed
		/// only in CancelCoroutineExecutor.
		/// </summary>
		private DeferredDictionary<CoroutineExecutor, Coroutine> coroutinesByExecutor = new DeferredDictionary<CoroutineExecutor, Coroutine>();
		

		private void Update()
		{
            UpdateCollection updateCollection;

            if(collectionsByType.TryGetValue(UpdateType.Update, out updateCollection))
            {
                updateCollection.Update();
            }
		}
		
		private void LateUpdate()
		{
            UpdateCollection updateCollection;

            if (collectionsByType.TryGetValue(UpdateType.LateUpdate, out updateCollection))
            {
                updateCollection.Update();
            }
		}
		
		private void FixedUpdate()
		{
            UpdateCollection updateCollection;

            if (collectionsByType.TryGetValue(UpdateType.FixedUpdate, out updateCollection))
            {
                updateCollection.Update();
            }
		}
		

		
		public void AddUpdateDelegate(UpdateDelegate delegateToAdd, UpdateType updateType = UpdateType.Update)
		{
            UpdateCollection updateCollection;

            if (! collectionsByType.TryGetValue(updateType, out updateCollection))
            {
                // UpdateCollection is a ScriptableObject, so it is made with CreateInstance rather
                // than new.
                updateCollection = UnityEngine.ScriptableObject.CreateInstance<UpdateCollection>();
                collectionsByType.Add(updateType, updateCollection);
            }

            updateCollection.AddDelegate(delegateToAdd);
		}
		
		public void RemoveUpdateDelegate(UpdateDelegate delegateToRemove, UpdateType updateType = UpdateType.Update)
		{
            // A delegate must already have been added for this phase, because the Dictionary
            // indexer throws KeyNotFoundException for a missing key.
            collectionsByType[updateType].RemoveDelegate(delegateToRemove);
		}
		
		
		
		
		public Coroutine CreateCoroutineForExecutor(IEnumerator enumerator, CoroutineExecutor executor)
		{
			// Calls the base method because this class's own StartCoroutine overloads throw.
			Coroutine unityCoroutine = base.StartCoroutine(enumerator);
			coroutinesByExecutor.Add(executor, unityCoroutine);

			if (maxConcurrentCoroutines < coroutinesByExecutor.Count)
			{
				maxConcurrentCoroutines = coroutinesByExecutor.Count;
			}

            totalSpawnedCoroutines ++;

			return unityCoroutine;
		}
		
		public void CancelCoroutineExecutor(CoroutineExecutor executor)
		{
			Coroutine unityCoroutine = coroutinesByExecutor[executor];

            // StopCoroutine is called only while the executor reports it is still executing. The
            // mapping is removed either way.
            if (executor.IsExecuting)
            {
                base.StopCoroutine(unityCoroutine);
            }

			coroutinesByExecutor.Remove(executor);
		}
		
		
		
		
		/// <summary>
		/// These new members hide MonoBehaviour's, so callers holding a UnityAsyncExecution get
		/// NotSupportedException. A call through a MonoBehaviour reference still reaches Unity's
		/// version, because hiding is not overriding.
		/// </summary>
		public new Coroutine StartCoroutine(string methodName)
		{
			throw new NotSupportedException("Method is not supported in the DallaVo engine.");
		}
		
		public new Coroutine StartCoroutine(string methodName, object value)
		{
			throw new NotSupportedException("Method is not supported in the DallaVo engine.");
		}
		
		public new Coroutine StartCoroutine(IEnumerator enumerator)
		{
			throw new NotSupportedException("Method is not supported in the DallaVo engine.");
		}
		
		public new Coroutine StartCoroutine_Auto(IEnumerator enumerator)
		{
			throw new NotSupportedException("Method is not supported in the DallaVo engine.");
		}
		
		public new void StopCoroutine(string methodName)
		{
			throw new NotSupportedException("Method is not supported in the DallaVo engine.");
		}
		
		public new void StopCoroutine(Coroutine coroutine)
		{
			throw new NotSupportedException("Method is not supported in the DallaVo engine.");
		}
		
		public new void StopCoroutine(IEnumerator enumerator)
		{
			throw new NotSupportedException("Method is not supported in the DallaVo engine.");
		}
		
		public new void StopAllCoroutines()
		{
			throw new NotSupportedException("Method is not supported in the DallaVo engine.");
		}
	}
}
