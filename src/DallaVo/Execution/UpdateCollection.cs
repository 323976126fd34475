/*
 * Calls each stored update delegate on Update and drops any that return UpdateState.Finished; the
 * delegates live in a DeferredHashSet, which DebugInfo exposes along with two counters.
 */
using System.Collections;
using System.Collections.Generic;

using DallaVo.Collections.Generic;

using UnityEngine;

namespace DallaVo.Execution
{
  public class UpdateCollection : UnityScriptableObject
  {
    private DeferredHashSet<UpdateDelegate> delegates = new DeferredHashSet<UpdateDelegate>();

    private int maxDelegates = 0;
    private int totalDelegates = 0;

    public void AddDelegate(UpdateDelegate delegateToAdd)
    {
      delegates.Add(delegateToAdd);
      // Counts every AddDelegate call and never decreases, unlike the set's current size.
      totalDelegates++;
    }

    public void RemoveDelegate(UpdateDelegate delegateToRemove)
    {
      delegates.Remove(delegateToRemove);
    }

    public void Update()
    {
      foreach (var updateDelegate in delegates)
      {
        if (updateDelegate() == UpdateState.Finished)
        {
          RemoveDelegate(updateDelegate);
        }
      }

      // Peak size, sampled once per Update after the loop.
      if (maxDelegates < delegates.Count)
      {
        maxDelegates = delegates.Count;
      }
    }

    public class DebugInfo
    {
      UpdateCollection owner;
      public DebugInfo(UpdateCollection owner)
      {
        this.owner = owner;
      }

      public int MaxDelegates { get { return owner.maxDelegates; } }
      public int TotalDelegates { get { return owner.totalDelegates; } }

      public IEnumerable<UpdateDelegate> Delegates { get { return owner.delegates; } }
    }
  }
}
