/*
 * Builds the FadeTypewritePlayable for a clip from the resolved Text, the animation parameters and
 * the text set through SetLocalisedText.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace DallaVo.Timeline
{
    public class FadeTypewritePlayableAsset : PlayableAsset
    {
        public ExposedReference<Text> textUi;

        [TextArea(5, 20)]
        public string text;

		[HideInInspector]
        public FadeTypewritePlayable.AnimationParameters parameters;

        [TextArea(5, 20)]
        public string sampleText;

        private string localisedText;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<FadeTypewritePlayable>.Create(graph);

            var exposedReferenceResolver = graph.GetResolver();

            // The playable receives localisedText, not the text field. If SetLocalisedText has not
            // run before this point, the text is null and the playable shows nothing.
            playable.GetBehaviour().Setup(this.textUi.Resolve(exposedReferenceResolver), this.localisedText, this.parameters);

            return playable;
        }

        public void SetLocalisedText(string text)
        {
            this.localisedText = text;
        }
    }
}
