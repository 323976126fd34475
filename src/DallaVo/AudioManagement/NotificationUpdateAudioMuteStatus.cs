/*
 * Notification that carries an audio category and its new mute state; the category is fixed, and
 * the mute flag stays writable.
 */
using DallaVo.NotificationManagement;

namespace DallaVo.AudioManagement
{
	public class NotificationUpdateAudioMuteStatus : BaseNotification
	{
		public readonly AudioManager.AudioCategory audioCategory;
		public bool mute;
		
		public NotificationUpdateAudioMuteStatus(AudioManager.AudioCategory updatedAudioCategory, bool updatedMute)
		{
			audioCategory = updatedAudioCategory;
			mute = updatedMute;
		}
	}
}
