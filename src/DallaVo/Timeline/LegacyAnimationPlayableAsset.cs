/*
 * Builds the LegacyAnimationPlayable for a clip, resolving the exposed Animation reference and
 * packing it with the serialized clip name.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    public class LegacyAnimationPlayableAsset : PlayableAsset
    {
        [SerializeField]
        private ExposedReference<Animation> legacyAnimation;

        [SerializeField]
        private string animationName;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<LegacyAnimationPlayable>.Create(graph);

            var animation = this.legacyAnimation.Resolve(graph.GetResolver());
            // Setup runs only when the Animation resolves and a name is given. A missing component
            // or an empty name yields a playable that does nothing.
            if (animation != null && !(string.IsNullOrEmpty(this.animationName)))
            {
                var animationPack = new LegacyAnimationPlayable.LegacyAnimationPack();
                animationPack.legacyAnimation = animation;
                animationPack.animationName = animationName;

                playable.GetBehaviour().Setup(animationPack);
            }

            return playable;
        }
    }
}
