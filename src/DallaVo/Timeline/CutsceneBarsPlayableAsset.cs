/*
 * Builds the CutsceneBarsPlayable for a clip. It takes the top and bottom bars from the first and
 * second children of the resolved bars root and passes them on with the easing settings.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    public class CutsceneBarsPlayableAsset : PlayableAsset
    {
        public CutsceneBarsPlayable.EaseType easingType = CutsceneBarsPlayable.EaseType.EaseInOut;

        public float easingDuration = 1f;

		[HideInInspector]
        public bool slideIn = true;

		[HideInInspector]
        public bool slideOut = true;

        public ExposedReference<RectTransform> barsRoot;

        [HideInInspector]
        public RectTransform topBar;
        [HideInInspector]
        public RectTransform bottomBar;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<CutsceneBarsPlayable>.Create(graph);

            var exposedReferenceResolver = graph.GetResolver();

            var root = this.barsRoot.Resolve(exposedReferenceResolver);
            if (root != null)
            {
                // The root needs at least two children. A child that is not a RectTransform
                // becomes null, which leaves the behaviour inactive. The bars found here are also
                // written back to the hidden topBar and bottomBar fields.
                topBar = root.GetChild(0) as RectTransform;
                bottomBar = root.GetChild(1) as RectTransform;

                playable.GetBehaviour().Setup(easingType, topBar, bottomBar, easingDuration, slideIn, slideOut);
            }

            return playable;
        }
    }
}
