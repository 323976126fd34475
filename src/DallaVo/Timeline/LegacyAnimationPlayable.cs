/*
 * Plays a named clip on a legacy Animation component when its timeline clip starts, using the
 * component and name packed together by Setup.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    public class LegacyAnimationPlayable : PlayableBehaviour
    {
        public class LegacyAnimationPack
        {
            public Animation legacyAnimation;
            public string animationName;
        }

        private LegacyAnimationPack animation;

        public void Setup(LegacyAnimationPack animation)
        {
            this.animation = animation;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // A null pack, which remains when Setup was not called, plays nothing.
            if (this.animation != null)
            {
                this.animation.legacyAnimation.Play(this.animation.animationName);
            }
        }
    }
}
