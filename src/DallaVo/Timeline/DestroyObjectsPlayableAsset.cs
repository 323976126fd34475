/*
 * Turns a serialized list of exposed GameObject references into a plain array for
 * DestroyObjectsPlayable, resolving each reference against the graph when the playable is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    public class DestroyObjectsPlayableAsset : PlayableAsset
    {
        [Serializable]
        public struct ObjectRef
        {
            public ExposedReference<GameObject> objectReference;
        }

        [SerializeField]
        public List<ObjectRef> objectsToDestroy;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<DestroyObjectsPlayable>.Create(graph);

            if (this.objectsToDestroy != null)
            {
                // Array positions match list positions, and a reference that does not resolve
                // leaves a null entry that the playable skips. A null list skips Setup, so nothing
                // is destroyed.
                var gameObjects = new GameObject[this.objectsToDestroy.Count];
                var exposedReferenceResolver = graph.GetResolver();
                for (int i = 0; i < this.objectsToDestroy.Count; i++)
                {
                    ObjectRef obj = this.objectsToDestroy[i];
                    gameObjects[i] = obj.objectReference.Resolve(exposedReferenceResolver);
                }
                playable.GetBehaviour().Setup(gameObjects);
            }

            return playable;
        }
    }
}
