using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// Base of the populators that show an animate node's playback at its normalised time.
	/// </summary>
	public abstract class UiAnimatePopulator : UiPopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		protected UiDataStorageNodeAnimate animateData;

		public override UiDataStorageNode Node { get { return animateData; } }

		public float NormalizedPlaybackTime { get { return animateData.NormalizedPlaybackTime; } }

		public override void Register(UiDataStorageNode node)
		{
			animateData = (UiDataStorageNodeAnimate)node;
		}

		protected override bool Setup()
		{
			return animateData != null;
		}

		protected override void Refresh()
		{
			RefreshAnimate();
		}

		protected abstract void RefreshAnimate();
	}

	/// <summary>
	/// Maps the playback time through a curve, for subclasses to apply.
	/// </summary>
	public abstract class UiAnimatePopulatorCurve : UiAnimatePopulator
	{
		[SerializeField]
		private AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

		protected float CurrentCurveValue { get { return curve.Evaluate(NormalizedPlaybackTime); } }
	}

	/// <summary>
	/// Samples one clip of an Animation at the playback time; setting a clip plays it from the start.
	/// </summary>
	public class UiAnimatePopulatorSingleClip : UiAnimatePopulator
	{
		[SerializeField]
		private Animation animationComponent;

		private AnimationClip clip;

		public UiDataStorageNodeAnimate AnimationDataStorageNode { get { return animateData; } }

		protected override bool Setup()
		{
			return base.Setup() && animationComponent != null;
		}

		public void AddClip(AnimationClip animationClip, string clipName)
		{
			animationComponent.AddClip(animationClip, clipName);
		}

		public void SetClip(AnimationClip animationClip)
		{
			clip = animationClip;
			animateData.SetAnimationTimeValues(clip.length);
			animateData.AnimateState = UiDataStorageNodeAnimate.State.Start;
			animateData.AnimateState = UiDataStorageNodeAnimate.State.Forward;
		}

		protected override void RefreshAnimate()
		{
			if (clip != null)
			{
				AnimationState state = animationComponent[clip.name];
				state.enabled = true;
				state.weight = 1.0f;
				state.normalizedTime = NormalizedPlaybackTime;
				animationComponent.Sample();
				state.enabled = false;
			}
		}
	}
}
