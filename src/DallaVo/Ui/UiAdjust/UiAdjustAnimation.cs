/*
 * Swaps the clip of a sibling Animation component for each display type and orientation. The new
 * clip starts at the normalized playback time reported by a sibling UiAnimatePopulator and is
 * sampled straight away.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public class UiAdjustAnimation: UiAdjustGeneric<AnimationClip>
    {
        private Animation animationComponent;
        private UiAnimatePopulator uiAnimatePopulator;

        protected override void CacheUiComponent()
        {
            animationComponent = GetComponent<Animation>();
            uiAnimatePopulator = GetComponent<UiAnimatePopulator>();
        }

        [System.Serializable]
        protected class AdjustInfoAnimationClip : AdjustInfo
        {

        }

        [SerializeField]
        private AdjustInfoAnimationClip[] adjustInfos;

        protected override IEnumerable<AdjustInfo> AdjustInfos
        {
            get
            {
                return adjustInfos.Cast<AdjustInfo>();
            }
        }

        protected override AnimationClip CurrentUiValue
        {
            get
            {
                return animationComponent.clip;
            }
        }

        protected override void SetUiValue(AnimationClip setValue)
        {
            // Restoring the recorded value goes through the apply path, because the delta here is
            // a whole clip rather than an offset.
            ApplyAdjustDelta(setValue);
        }

        protected override void ApplyAdjustDelta(AnimationClip deltaAdjust)
        {
            animationComponent.clip = deltaAdjust;
            // This looks up the AnimationState by the name of the clip just assigned, so the clip
            // must be non-null and known to the component.
            animationComponent[animationComponent.clip.name].normalizedTime = uiAnimatePopulator.NormalizedPlaybackTime;
            animationComponent.Play();
            // Sample applies the pose at the set time immediately instead of waiting for the next
            // animation update.
            animationComponent.Sample();
        }
    }
}
