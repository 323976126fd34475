/*
 * Destroys a list of scene objects through HierarchyHelper when its timeline clip starts, then
 * asks Unity to unload unused assets and runs a garbage collection.
 */
using DallaVo.Hierarchy;
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    [Serializable]
	public class DestroyObjectsPlayable : PlayableBehaviour
	{
		private GameObject[] objectsToDestroy;

        public void Setup(GameObject[] objectsToDestroy)
        {
            this.objectsToDestroy = objectsToDestroy;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (this.objectsToDestroy != null)
            {
                for (var i = 0; i < objectsToDestroy.Length; i++)
                {
                    // Unity's bool conversion skips null and already destroyed objects. Clearing
                    // the slot afterwards means replaying the clip does not destroy it again.
                    if (this.objectsToDestroy[i])
                    {
                        HierarchyHelper.Destroy(this.objectsToDestroy[i]);
                        this.objectsToDestroy[i] = null;
                    }
                }

                Resources.UnloadUnusedAssets();
                GC.Collect();
            }
        }
    }
}
