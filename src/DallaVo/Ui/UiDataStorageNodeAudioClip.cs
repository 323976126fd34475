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

	public class UiDataStorageNodeBounce : UiDataStorageNode
	{
		public enum Animation
		{
			None,
			Forward
		}

		public EnumerationValue<Animation> animation;
	}
}
