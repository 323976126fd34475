using System;
using DallaVo.AudioManagement;

namespace DallaVo.Ui
{
	/// <summary>
	/// An audio clip that ui nodes play (button clicks, selector phases).
	/// </summary>
	public class UiDataStorageNodeAudioClip : UiDataStorageNode
	{
		public AudioClipProperties audioClipProperties;
	}

	/// <summary>
	/// A bounce played on an element; the component playing it reports the end through BounceFinished.
	/// </summary>
	public class UiDataStorageNodeBounce : UiDataStorageNode
	{
		public enum Animation
		{
			None,
			Forward
		}

		public EnumerationValue<Animation> animation;

		public event Action finishedAction;

		public void BounceFinished()
		{
			finishedAction?.Invoke();
		}
	}
}
