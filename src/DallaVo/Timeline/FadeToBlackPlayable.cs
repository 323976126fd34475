/*
 * Drives the colour of an Image over a timeline clip. Playing shows the Image's parent. Each frame
 * evaluates the fade curve at the clip's fractional time and lerps from the source to the
 * destination colour. Pausing sets the reset colour and hides the parent again.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace DallaVo.Timeline
{
    [Serializable]
    public class FadeToBlackPlayable : PlayableBehaviour
    {
        private AnimationCurve fadeCurve;

        private Image fadeUi;

        private Color sourceColor;
        private Color destinationColor;
        private Color resetColor;

        public void Setup(AnimationCurve fadeCurve, UnityEngine.UI.Image fadeUi, Color sourceColor, Color destinationColor, Color resetColor)
        {
            this.fadeCurve = fadeCurve;
            this.fadeUi = fadeUi;

            this.sourceColor = sourceColor;
            this.destinationColor = destinationColor;
            this.resetColor = resetColor;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (this.fadeUi != null)
            {
                this.fadeUi.gameObject.transform.parent.gameObject.SetActive(true);
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (this.fadeUi != null)
            {
                this.fadeUi.color = resetColor;

                this.fadeUi.gameObject.transform.parent.gameObject.SetActive(false);
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (this.fadeUi != null)
            {
                // Progress runs from 0 to 1 across the clip. With a linear 0 to 1 curve, at 2 of 4
                // seconds the colour is halfway between source and destination.
                float progress = (float)(playable.GetTime() / playable.GetDuration());

                Color color = Color.Lerp(sourceColor, destinationColor, fadeCurve.Evaluate(progress));

                this.fadeUi.color = color;
            }
        }
    }
}
