/*
 * Slides a pair of letterbox bars in at the start of a timeline clip and out at its end. Setup
 * stores the bars, easing and slide settings and records each bar's height, and the behaviour acts
 * only when both bars were supplied. Playing shows the bars' parent and pausing hides it, and both
 * snap the bars back to rest at y 0. ProcessFrame offsets the bars vertically during the first and
 * last duration seconds of the clip and keeps them at rest in between.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    [Serializable]
    public class CutsceneBarsPlayable : PlayableBehaviour
    {
        public enum EaseType
        {
            Linear = 0,

            EaseIn,
            EaseOut,
            EaseInOut
        }

        private EaseType easeType;

        private RectTransform topBar;
        private RectTransform bottomBar;

        private float duration;

        private float topHeight;
        private float bottomHeight;

        private bool slideIn;
        private bool slideOut;

        private bool valid;

        /// <summary>
        /// Heights are read once here, so later resizing of the bars is not picked up until Setup
        /// runs again.
        /// </summary>
        public void Setup(EaseType easeType, RectTransform topBar, RectTransform bottomBar, float duration, bool slideIn, bool slideOut)
        {
            this.easeType = easeType;

            this.topBar = topBar;
            this.bottomBar = bottomBar;

            this.duration = duration;

            this.slideIn = slideIn;
            this.slideOut = slideOut;

            if (topBar != null && bottomBar != null)
            {
                valid = true;

                topHeight = topBar.rect.height;
                bottomHeight = bottomBar.rect.height;
            }
        }

        private void ResetPosition()
        {
            var topPos = topBar.anchoredPosition;
            topPos.y = 0;
            topBar.anchoredPosition = topPos;

            var botPos = bottomBar.anchoredPosition;
            botPos.y = 0;
            bottomBar.anchoredPosition = botPos;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (!valid) return;

            topBar.parent.gameObject.SetActive(true);

            ResetPosition();
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (!valid) return;

            topBar.parent.gameObject.SetActive(false);

            ResetPosition();
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!valid) return;

            var time = (float)playable.GetTime();
            var fullDuration = (float)playable.GetDuration();

            // The last duration seconds count as the slide-out section. When the clip is shorter
            // than twice duration, overlapping times are treated as slide-out.
            var isReverse = fullDuration - time <= duration;

            if (isReverse)
            {
                // Mirrors time so it counts down to 0 at the clip end; with a 5 second clip, time
                // 4.5 becomes 0.5.
                time = fullDuration - time;
            }

            if(time <= duration)
            {
                var type = this.easeType;
                // Swapping EaseIn and EaseOut keeps the closing curve a mirror image of the
                // opening one. Linear and EaseInOut are symmetric and stay unchanged.
                if (isReverse)
                {
                    if (type == EaseType.EaseIn)
                    {
                        type = EaseType.EaseOut;
                    }
                    else if (type == EaseType.EaseOut)
                    {
                        type = EaseType.EaseIn;
                    }
                }

                // Progress is 1 at the clip edge and 0 once duration seconds are inside. For
                // duration 1 and time 0.25 it is 0.75, which EaseInOut turns into -1 + 2.5 * 0.75
                // = 0.875.
                var progress = 1f - (time / duration);

                // A disabled slide holds the bars at rest for that section.
                if (isReverse && !slideOut)
                {
                    progress = 0f;
                }
                else if (!isReverse && !slideIn)
                {
                    progress = 0f;
                }
                else
                {
                    switch (type)
                    {
                        case EaseType.EaseIn:
                            progress = progress * progress;
                            break;
                        case EaseType.EaseOut:
                            progress = progress * (2f - progress);
                            break;
                        case EaseType.EaseInOut:
                            progress = progress < 0.5f ? 2f * progress * progress : -1f + (4f - 2f * progress) * progress;
                            break;
                    }
                }

                var topPos = topBar.anchoredPosition;
                // Progress 1 moves the top bar up by its full height and the bottom bar down by
                // its height. Progress 0 leaves both at y 0.
                topPos.y = Mathf.Lerp(0, topHeight, progress);
                topBar.anchoredPosition = topPos;

                var botPos = bottomBar.anchoredPosition;
                botPos.y = Mathf.Lerp(0, -bottomHeight, progress);
                bottomBar.anchoredPosition = botPos;
            }
            else
            {
                var topPos = topBar.anchoredPosition;
                topPos.y = 0;
                topBar.anchoredPosition = topPos;

                var botPos = bottomBar.anchoredPosition;
                botPos.y = 0;
                bottomBar.anchoredPosition = botPos;
            }
        }
    }
}
