// Stands in for UnityEngine.Playables.IPlayableBehaviour, PlayableBehaviour (the overridable callbacks a
// graph calls) and PlayableAsset (an asset that creates playables in a graph).
namespace UnityEngine.Playables
{
    public interface IPlayableBehaviour
    {
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
        /// <summary>No graph is destroyed here, so nothing calls this; the game overrides it.</summary>
        public virtual void OnPlayableDestroy(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
