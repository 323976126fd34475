/*
 * Shows text on a UI Text with a typewriter reveal and an alpha fade over a timeline clip. Play
 * starts a fresh AnimationTypewrite for the text. Each frame feeds it the frame's delta time and
 * copies its current Text into the UI. The alpha fades in from the clip start, holds, then fades
 * out once the reveal is complete and the read delay has passed. Pausing stops the typewriter, and
 * destroying the playable drops it.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using System;

namespace DallaVo.Timeline
{
    [Serializable]
    public class FadeTypewritePlayable : PlayableBehaviour
    {
        [Serializable]
        public struct AnimationParameters
        {
            public float letterPause;

            public float fadeInTime;

            public float readDelay;

            public float fadeOutTime;

            [Range(0, 1)]
            public float targetAlpha;
        }

        private Text textUi;

        private string text;

        private AnimationParameters animParams;

        private AnimationTypewrite typewrite;

        public void Setup(Text textUi, string text, AnimationParameters parameters)
        {
            this.textUi = textUi;
            this.text = text;
            this.animParams = parameters;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (this.text != null)
            {
                this.typewrite = new AnimationTypewrite(this.text, this.animParams.letterPause);
                this.typewrite.Play();
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (this.typewrite != null)
            {
                this.typewrite.Stop();
            }

            // Only a pause caused by a seek during manual evaluation hides the text, by zeroing
            // its alpha.
            if (this.textUi != null && info.seekOccurred && info.evaluationType == FrameData.EvaluationType.Evaluate)
            {
                var color = this.textUi.color;
                color.a = 0;
                this.textUi.color = color;
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (this.typewrite != null && this.textUi != null)
            {
                var currentTime = (float)playable.GetTime();

                typewrite.Update(info.deltaTime);

                this.textUi.text = this.typewrite.Text;

                // Fade-out starts once the typewriter is complete and readDelay seconds have
                // passed after the later of its total duration and the fade-in time. With
                // TotalDuration 2, fadeInTime 1, readDelay 3, fadeOutTime 1 and targetAlpha 1,
                // time 5.5 gives (5.5 - 2 - 3) / 1 = 0.5, so alpha is 0.5.
                if (this.typewrite.Complete && currentTime - Mathf.Max(this.typewrite.TotalDuration, this.animParams.fadeInTime) > this.animParams.readDelay)
                {
                    var fadeOutProgression = (currentTime - Mathf.Max(this.typewrite.TotalDuration, this.animParams.fadeInTime) - this.animParams.readDelay) / this.animParams.fadeOutTime;

                    Color color = this.textUi.color;
                    color.a = Mathf.Lerp(this.animParams.targetAlpha, 0f, fadeOutProgression);
                    this.textUi.color = color;
                }
                else
                {
                    // Mathf.Lerp clamps its weight, so after fadeInTime the alpha stays at
                    // targetAlpha until fade-out begins.
                    var fadeInProgression = currentTime / this.animParams.fadeInTime;

                    Color color = this.textUi.color;
                    color.a = Mathf.Lerp(0f, this.animParams.targetAlpha, fadeInProgression);
                    this.textUi.color = color;
                }
            }
        }

        public override void OnPlayableDestroy(Playable playable)
        {
            typewrite = null;
        }
    }
}
