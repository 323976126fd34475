using DallaVo.AudioManagement;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo
{
	/// <summary>
	/// Asks the AudioManager to play a clip under a parent object after a delay.
	/// </summary>
	public class NotificationPlayAudioClip : BaseNotification
	{
		public readonly AudioClipProperties properties;
		public readonly GameObject parent;
		public readonly float delay;

		public NotificationPlayAudioClip(AudioClipProperties properties, GameObject parent, float delay)
		{
			this.properties = properties;
			this.parent = parent;
			this.delay = delay;
		}
	}
}
