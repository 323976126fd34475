/*
 * Serializable music clip description that can name an exposed mixer parameter used as its volume,
 * and the value that parameter takes at regular volume.
 */
using System;
using UnityEngine;

namespace DallaVo.AudioManagement
{
	[Serializable]
	public class MusicAudioClipProperties : AudioClipProperties
	{
		/// <summary>
		/// If specified, this is the name of the exposed parameter that will be set to control the volume for this clip.
		/// </summary>
		public string exposedVolumeParameter;

		/// <summary>
		/// This is the magnitude that the exposed volume parameter will be set to.
		/// </summary>
		public float regularVolumeValue;

		public MusicAudioClipProperties(string clipName) : base(clipName, 1f, false)
		{
			
		}
	}
}
