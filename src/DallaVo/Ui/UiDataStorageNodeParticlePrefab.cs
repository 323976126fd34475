using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace DallaVo.Ui
{
   // A node for storing data related to a particle effect
   public class UiDataStorageNodeParticlePrefab : UiDataStorageNodePrefab
   {
      //!@kvpTitle Particle State
      //!@kvpHint The active state instance to use for this particle effect
      [HideInInspector]
      public UiDataStorageNode.BooleanValue active = null;

      public void Trigger()
      {
         active.Value = true;
         this.Manager.StartCoroutine(this.WaitForTrigger());
      }

      IEnumerator WaitForTrigger()
      {
         // Wait until the next frame so the particle effect updates
         yield return null;

         // Wait until the end of the frame so the particle effect updates
         yield return new WaitForEndOfFrame();

         // Reset the state
         this.active.Unset();
      }
   }
}
