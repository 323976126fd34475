/*
 * Binds a ScrollRect to a scroll-view data node. Setup wraps the node's interactable, horizontal,
 * vertical and normalised vertical position values, seeding each from the scroll rect, and
 * subscribes to scroll starts and position changes. Refresh copies the flags to the scroll rect,
 * reports a scroll start that arrived since the last refresh, and resets the position when the
 * node asks for it. Refresh relies on the values Initialise creates, so Setup must succeed first.
 */
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiScrollViewPopulator : UiPopulator
	{
		[SerializeField]
		private ScrollRect scrollRect;
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		private UiDataStorageNodeScrollView scrollViewData;
		public override UiDataStorageNode Node { get { return scrollViewData; } }

		/// <summary>
		/// Latched by the scroll-start callback and consumed by Refresh, so the node hears about a
		/// scroll start on the next refresh rather than inside the scroll event.
		/// </summary>
		bool hasStartedScrolling;

		public BooleanValue interactable;
		public BooleanValue horizontal;
		public BooleanValue vertical;

		FloatValue normalizedVerticalPosition;

		public override void Register(UiDataStorageNode node)
		{
			scrollViewData = (UiDataStorageNodeScrollView)node;
		}

		protected override void Refresh()
		{
			scrollRect.Interactable = interactable.Value;
			scrollRect.horizontal = horizontal.Value;
			scrollRect.vertical = vertical.Value;

			if (hasStartedScrolling)
			{
				hasStartedScrolling = false;
				scrollViewData.OnStartedScrolling();
			}
			// The flag is only read, never cleared here, so the position is set back to zero on
			// every refresh while the flag stays set.
			if (scrollViewData.resetNormalizedPosition)
			{
				scrollRect.normalizedPosition = Vector2.zero;
			}
		}

		void Initialise()
		{
			scrollRect.startedScrolling += OnStartedScrolling;
			interactable = new BooleanValue(scrollViewData.interactable, scrollRect.Interactable);
			horizontal = new BooleanValue(scrollViewData.horizontal, scrollRect.horizontal);
			vertical = new BooleanValue(scrollViewData.vertical, scrollRect.vertical);
			normalizedVerticalPosition = new FloatValue(scrollViewData.normalizedVerticalPosition, scrollRect.verticalNormalizedPosition);
			// Changes to the node's vertical position are applied to the scroll rect straight away
			// instead of waiting for Refresh.
			normalizedVerticalPosition.onDataValueChanged += OnNormalizedVerticalPositionChanged;
		}

		void OnNormalizedVerticalPositionChanged(float oldValue, float newValue)
		{
			scrollRect.verticalNormalizedPosition = newValue;
		}

		override protected bool Setup()
		{
			if (scrollRect != null && scrollViewData != null)
			{
				Initialise();

				return true;
			}
			return false;
		}

		void OnStartedScrolling()
		{
			hasStartedScrolling = true;
		}

		override protected void Shutdown()
		{
			// Both handlers added in Initialise are removed before the base shutdown.
			normalizedVerticalPosition.onDataValueChanged -= OnNormalizedVerticalPositionChanged;
			scrollRect.startedScrolling -= OnStartedScrolling;
			base.Shutdown();
		}
	}
}
