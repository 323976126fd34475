/*
 * Makes a UI node pressable and relays press, press-down, press-up and hold input to subscribers.
 * On a full press, OnPressed may first need to claim the single touch from the manager. It then
 * plays the yes audio clip through a notification, triggers the configured haptic and invokes the
 * pressed events. If no pressed event has subscribers, it broadcasts a UiButtonNotification
 * instead. The down, up and held handlers only forward to their events. The Clear methods drop
 * subscriber lists in groups. The nested AnimationValue links the click animation setting to a
 * referenced value node and remaps that link through a ReferenceMap.
 */
using DallaVo.Notification;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using DataModuleExtensions = DallaVo.DataManagement.DataStorage.DataModuleExtensions;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeButton : UiDataStorageNodeInteractable
	{
		[Serializable]
		public class AnimationValue : EnumerationValue<Animation>
		{
			[SerializeField] protected UiDataStorageNodeButtonAnimationValue referenceValue;

			protected override UiDataStorageNodeValue<Animation> Reference { get { return referenceValue; } }

			public override void RemapReference(ReferenceMap referenceMap) { referenceMap.TryRemap(ref referenceValue); }
		}

		/// <summary>
		/// When true, a press counts only if the manager grants the single touch; when false, the
		/// manager is never asked.
		/// </summary>
		[SerializeField] bool singleTouch = true;
		public AnimationValue animation;
		[SerializeField] UiDataStorageNodeAudioClip yesAudio;
		[SerializeField] UiDataStorageNodeAudioClip noAudio;
		[SerializeField] private HapticMode hapticMode;
		public BackButtonMode backButtonMode;
		public FloatValue holdDuration;
		/// <summary>
		/// An unassigned animation behaves like Animation.None, so no click animation is used.
		/// </summary>
		public bool UseClickAnimation { get { return animation.Assigned && animation.Value != Animation.None; } }

		public event Action pressedAction;
		public event Action<UiDataStorageNodeButton> pressedActionShared;
		public event Action pressedDownAction;
		public event Action pressedUpAction;
		public event Action heldAction;
		public event Action<PointerEventData> pressedActionWithData;
		public event Action<PointerEventData> pressedUpActionWithData;
		public event Action<PointerEventData> pressedDownActionWithData;

		public void ClearPressedActionList()
		{
			// Setting an event to null inside the class removes every subscriber, including ones
			// added by other objects.
			pressedAction = null;
			pressedActionShared = null;
			pressedActionWithData = null;
		}

		public void ClearHeldActionList()
		{
			heldAction = null;
		}

		public void ClearPressedDownActionList()
		{
			pressedDownAction = null;
			pressedDownActionWithData = null;
		}

		public void ClearPressedUpActionList()
		{
			pressedUpAction = null;
			pressedUpActionWithData = null;
		}

		public void ClearAllActions()
		{
			ClearPressedActionList();
			ClearHeldActionList();
			ClearPressedDownActionList();
			ClearPressedUpActionList();
		}

		public virtual void OnPressedDown(PointerEventData data)
		{
			if (pressedDownAction != null)
				pressedDownAction.Invoke();
			// The data event is skipped when data is null, but the parameterless event above still
			// fires.
			if (pressedDownActionWithData != null && data != null)
				pressedDownActionWithData.Invoke(data);
		}

		public virtual void OnPressedUp(PointerEventData data)
		{
			if (pressedUpAction != null)
				pressedUpAction.Invoke();
			if (pressedUpActionWithData != null && data != null)
				pressedUpActionWithData.Invoke(data);
		}

		public virtual void OnHeld()
		{
			if (heldAction != null)
				heldAction.Invoke();
		}

		bool AcquireSingleTouch()
		{
			return DataStorageAsset.Manager.AcquireSingleTouch();
		}

		void TriggerHaptic()
		{
			switch(hapticMode)
			{
				// None, and any value not listed, produces no vibration.
				case HapticMode.None: break; case HapticMode.Selection: HapticFeedback.SelectionVibrate(); break;
				case HapticMode.LightImpact: HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Light); break;
				case HapticMode.MediumImpact: HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Medium); break;
				case HapticMode.HeavyImpact: HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Heavy); break;
				case HapticMode.SuccessNotification: HapticFeedback.NotificationVibrate(HapticFeedback.NotificationType.Success); break;
				case HapticMode.WarningNotification: HapticFeedback.NotificationVibrate(HapticFeedback.NotificationType.Warning); break;
				case HapticMode.ErrorNotification: HapticFeedback.NotificationVibrate(HapticFeedback.NotificationType.Error); break;
			}
		}

		public virtual void OnPressed(PointerEventData data)
		{
			bool notify = true;

			// The || short-circuits, so with singleTouch false no touch is acquired. A refused
			// acquisition skips the audio, the haptic and all callbacks.
			if(!singleTouch || AcquireSingleTouch())
			{
				if (yesAudio != null)
				{
					// The audio notification is sent before the haptic and the callbacks,
					// whichever of them runs.
					NotificationPlayAudioClip notification = new NotificationPlayAudioClip(yesAudio.audioClipProperties, null, 0f);
					Manager.Trigger(notification);
				}

				TriggerHaptic();

				// Unlike the down and up handlers, pressedActionWithData here is invoked even when
				// data is null.
				if (pressedAction != null)
				{
					pressedAction.Invoke();
					notify = false;
				}

				if (pressedActionShared != null)
				{
					pressedActionShared.Invoke(this);
					notify = false;
				}

				if (pressedActionWithData != null)
				{
					pressedActionWithData.Invoke(data);
					notify = false;
				}

				// This fallback fires only when none of the three pressed events had subscribers.
				// For example, a button with no listeners still broadcasts a UiButtonNotification
				// that others can react to.
				if (notify)
					Manager.Trigger(new UiButtonNotification(this));
			}
		}

		public enum HapticMode
		{
			None,
			Selection,
			LightImpact,
			MediumImpact,
			HeavyImpact,
			SuccessNotification,
			WarningNotification,
			ErrorNotification
		}

		public enum Animation
		{
			None,
			LightClick
		}

		public enum BackButtonMode
		{
			None,
			Back,
			BackOnly
		}
	}
}
