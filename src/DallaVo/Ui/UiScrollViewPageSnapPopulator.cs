/*
 * Links a paging scroll view to a data node. Setup wraps the node's interactable flag and target
 * page, seeding them from the view, and subscribes to target-page assignments and over-limit drag
 * events. Refresh pushes the interactable flag to the view, applies the target page once pages
 * exist, reports the active page under this populator's id, and forwards any latched over-limit
 * drag. Shutdown removes both subscriptions before the base shutdown.
 */
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiScrollViewPageSnapPopulator : UiPopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		private UiDataStorageNodeScrollViewPageSnap scrollViewPageSnapData;
		public override UiDataStorageNode Node { get { return scrollViewPageSnapData; } }

		[SerializeField]
		private ScrollViewPageSnap scrollViewPageSnap;

		/// <summary>
		/// The per-axis speed that a drag past a limit must exceed before it is reported.
		/// </summary>
		[SerializeField]
		private Vector2 scrollLimitVelocity = new Vector2(1, 1);

		private BooleanValue interactable;
		private IntegerValue targetPage;
		/// <summary>
		/// Set after the first refresh that finds pages, so the stored target page is applied only
		/// once.
		/// </summary>
		bool activePageSet;
		/// <summary>
		/// Latched by the drag callback and cleared once Refresh has forwarded it; null means there
		/// is nothing to report.
		/// </summary>
		private DragLimit draggedOverLimit;

		class DragLimit
		{
			public readonly Vector2 Limit;
			public readonly Vector3 Velocity;
			public readonly bool Held;

			public DragLimit(Vector2 dragLimit, Vector3 dragVelocity, bool dragHeld)
			{
				Limit = dragLimit;
				Velocity = dragVelocity;
				Held = dragHeld;
			}
		}

		[SerializeField]
		private string id;

		public override void Register(UiDataStorageNode node)
		{
			scrollViewPageSnapData = (UiDataStorageNodeScrollViewPageSnap)node;
		}

		protected override bool Setup()
		{
			if (scrollViewPageSnapData != null && scrollViewPageSnap != null) 
			{
				interactable = new BooleanValue(scrollViewPageSnapData.interactable, scrollViewPageSnap.Interactable);
				targetPage = new IntegerValue(scrollViewPageSnapData.targetPage, scrollViewPageSnap.ActivePage);
				targetPage.onDataValueAssigned += OnTargetPageAssigned;
				scrollViewPageSnap.draggingOverLimit += OnDraggingOverLimit;
				return true;
			}
			return false;
		}

		private void OnDraggingOverLimit(Vector2 limit, Vector2 velocity, bool held)
		{
			// An axis qualifies when its speed beats the threshold and its sign is opposite to the
			// limit's. For example, with limit.x = 1 and a threshold of 1, velocity.x = -3
			// qualifies but velocity.x = -0.5 does not.
			bool overX = Mathf.Abs(velocity.x) > scrollLimitVelocity.x && Mathf.Sign(velocity.x) != Mathf.Sign(limit.x);
			bool overY = Mathf.Abs(velocity.y) > scrollLimitVelocity.y && Mathf.Sign(velocity.y) != Mathf.Sign(limit.y);
			if (overX || overY)
			{
				draggedOverLimit = new DragLimit(limit, velocity, held);
			}
			else
			{
				// A later drag that does not qualify clears any event not yet forwarded.
				draggedOverLimit = null;
			}
		}

		void OnTargetPageAssigned(int currentValue, int value)
		{
			// A later assignment to the target page goes straight to the view, so it is not held
			// back by the activePageSet latch.
			scrollViewPageSnap.ActivePage = value;
		}

		protected override void Shutdown()
		{
			targetPage.onDataValueAssigned -= OnTargetPageAssigned;
			scrollViewPageSnap.draggingOverLimit -= OnDraggingOverLimit;
			base.Shutdown();
		}

		protected override void Refresh()
		{
			scrollViewPageSnap.Interactable = interactable.Value;
			// With no pages yet, neither the target page nor the active page is handled, so this
			// is retried on later refreshes.
			if (scrollViewPageSnap.PageCount > 0)
			{
				if (!activePageSet)
				{
					scrollViewPageSnap.ActivePage = targetPage.Value;
					activePageSet = true;
				}
				// The active page is reported on every refresh, including pages the user has
				// reached by dragging.
				scrollViewPageSnapData.RegisterInstance(id, scrollViewPageSnap.ActivePage);
			}
			if (draggedOverLimit != null)
			{
				// The velocity is kept in the latched event but is not forwarded; only the limit
				// and the held state are passed on.
				scrollViewPageSnapData.DraggedOverLimit(id, draggedOverLimit.Limit, draggedOverLimit.Held);
				draggedOverLimit = null;
			}
		}
	}
}
