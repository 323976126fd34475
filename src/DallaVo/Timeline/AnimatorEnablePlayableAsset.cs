/*
 * Builds the AnimatorEnablePlayable for a clip, resolving the exposed Animator reference against
 * the graph's resolver and passing it on with the enable flag.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    public class AnimatorEnablePlayableAsset : PlayableAsset
    {
        [SerializeField]
        private ExposedReference<Animator> animatorBehaviour;

        [SerializeField]
        private bool toEnable;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<AnimatorEnablePlayable>.Create(graph);
            var asset = this.animatorBehaviour.Resolve(graph.GetResolver());
            // If the reference does not resolve, Setup is skipped and the playable leaves every
            // Animator alone.
            if (asset != null)
            {
                playable.GetBehaviour().Setup(asset, toEnable);
            }

            return playable;
        }
    }
}
