/*
 * Steps a nested routine by hand, keeping the running enumerators on a stack whose top is the
 * innermost one. Each Update call advances the top enumerator and pushes any enumerator it yields.
 * It pops enumerators that are done and keeps stepping until a wait instruction or some other
 * value comes out. The caller keeps calling Update until isFinished is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DallaVo.Execution
{
    public class CoroutineWrapper : IDisposable
    {
        Stack<IEnumerator> currentEnumerators;

        public bool isFinished
        {
            get
            {
                return this.currentEnumerators.Count == 0;
            }
        }

        public bool isUpdating
        {
            get
            {
                return this.currentEnumerators.Count > 0;
            }
        }

        public CoroutineWrapper( IEnumerator enumerator )
        {
            this.currentEnumerators = new Stack<IEnumerator>();
            this.currentEnumerators.Push( enumerator );
        }

        public void Dispose()
        {
            // After this call, Update and both properties cannot be used, because they read the
            // stack.
            this.currentEnumerators = null;
        }

        /// <summary>
        /// Returns null both for a plain yielded value such as null and when everything is done, so
        /// only isFinished tells them apart.
        /// </summary>
        public UnityEngine.YieldInstruction Update()
        {
            while ( this.currentEnumerators.Count > 0 )
            {
                var currentEnumerator = this.currentEnumerators.Peek();

                if ( currentEnumerator.MoveNext() )
                {
                    var enumeratorResult = currentEnumerator.Current;

                    if ( enumeratorResult is UnityEngine.YieldInstruction yieldInstruction )
                    {
                        return yieldInstruction;
                    }
                    else if ( enumeratorResult is IEnumerator enumerator )
                    {
                        // The child runs in this same call, on the next pass of the loop, so
                        // yielding a routine adds no wait of its own.
                        this.currentEnumerators.Push( enumerator );
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Dropping a finished child lets its parent resume in this same call.
                    this.currentEnumerators.Pop();
                }
            }

            return null;
        }
    }
}
