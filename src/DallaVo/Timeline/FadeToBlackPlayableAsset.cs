/*
 * Configures a colour fade clip. The fade type picks a preset curve or the hidden custom curve,
 * and that curve is handed to FadeToBlackPlayable together with the source, destination and reset
 * colours and the resolved Image.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace DallaVo.Timeline
{
    public class FadeToBlackPlayableAsset : PlayableAsset
    {
        public enum FadeType
        {
            FadeToBlack = 0,
            FadeFromBlack,
            FadeToFrom,
            FadeFromTo,
            Custom
        }

        public ExposedReference<Image> fadeUi;
        public FadeType fadeType;

		public Color sourceColor = Color.black;
		public Color destinationColor = Color.black;

		public Color resetColor = Color.black;

		[HideInInspector]
        public AnimationCurve fadeCurve;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            // The chosen curve is stored back into fadeCurve, so after building with a non-Custom
            // type the custom curve holds that preset.
            this.fadeCurve = this.GetAnimationCurve();

            var playable = ScriptPlayable<FadeToBlackPlayable>.Create(graph);

            var exposedReferenceResolver = graph.GetResolver();

            // An unresolved Image reference passes null, which the playable treats as nothing to
            // fade.
            playable.GetBehaviour().Setup(fadeCurve, this.fadeUi.Resolve(exposedReferenceResolver), sourceColor, destinationColor, resetColor);

            return playable;
        }

        /// <summary>
        /// Every preset runs over time 0 to 1 and gives the lerp weight toward the destination
        /// colour. FadeToBlack rises from 0 to 1 and FadeFromBlack falls from 1 to 0. FadeToFrom
        /// goes 0, then 1 at the midpoint, then 0 again; FadeFromTo goes 1, 0, 1.
        /// </summary>
        public AnimationCurve GetAnimationCurve()
        {
            var curve = new AnimationCurve();

            switch (this.fadeType)
            {
                case FadeType.FadeToBlack:
                    curve = AnimationCurve.Linear(0, 0, 1, 1);
                    break;
                case FadeType.FadeFromBlack:
                    curve = AnimationCurve.Linear(0, 1, 1, 0);
                    break;
                case FadeType.FadeFromTo:
                    curve = new AnimationCurve();
                    curve.keys = new Keyframe[] { new Keyframe(0, 1), new Keyframe(0.5f, 0), new Keyframe(1, 1) };
                    curve.keys[1].inTangent = curve.keys[1].outTangent = 0;
                    break;
                case FadeType.FadeToFrom:
                    curve = new AnimationCurve();
                    curve.keys = new Keyframe[] { new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0) };
                    curve.keys[1].inTangent = curve.keys[1].outTangent = 0;
                    break;
                case FadeType.Custom:
                    // Custom returns the stored curve object itself rather than a copy.
                    curve = this.fadeCurve;
                    break;
                    
            }

            return curve;
        }
    }
}
