/*
 * Sets a chosen Animator's enabled flag when its timeline clip starts playing, using the Animator
 * and flag handed over by Setup.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    public class AnimatorEnablePlayable : PlayableBehaviour
    {
        private Animator animatorBehaviour;

        private bool toEnable;

        public void Setup(Animator animatorBehaviour, bool toEnable)
        {
            this.animatorBehaviour = animatorBehaviour;
            this.toEnable = toEnable;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Without Setup, or with a null Animator, the clip does nothing.
            if (this.animatorBehaviour != null)
            {
                this.animatorBehaviour.enabled = toEnable;
            }
        }
    }
}
