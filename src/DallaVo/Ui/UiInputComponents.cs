using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DallaVo.Ui
{
	/// <summary>
	/// A scroll rect that can be made non-interactable and reports when a drag starts scrolling it.
	/// </summary>
	public class ScrollRect : UnityEngine.UI.ScrollRect
	{
		public bool Interactable { get; set; } = true;

		public event Action startedScrolling;

		public override void OnBeginDrag(PointerEventData eventData)
		{
			if (Interactable)
			{
				base.OnBeginDrag(eventData);
				startedScrolling?.Invoke();
			}
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (Interactable)
			{
				base.OnDrag(eventData);
			}
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			if (Interactable)
			{
				base.OnEndDrag(eventData);
			}
		}
	}

	/// <summary>
	/// Shows the one scroll view that belongs to the selected state.
	/// </summary>
	public class ScrollViewSelector : MonoBehaviour
	{
		[Serializable]
		private class Entry
		{
			[UiDataStorageNodeSelector.State]
			public string state;
			public GameObject scrollView;
		}

		[SerializeField]
		private Entry[] scrollViewList;

		public bool Select(string state)
		{
			Entry selected = Array.Find(scrollViewList, item => item.state == state);
			if (selected == null)
			{
				return false;
			}

			foreach (Entry entry in scrollViewList)
			{
				entry.scrollView.SetActive(entry == selected);
			}

			return true;
		}
	}

	/// <summary>
	/// Snaps a horizontal scroll rect to whole pages (the children of its content) when a drag ends,
	/// and reports drags past the first or last page.
	/// </summary>
	public class ScrollViewPageSnap : MonoBehaviour, IDragHandler, IEndDragHandler
	{
		[SerializeField]
		private ScrollRect scrollRect;

		private int activePage;

		public event Action<Vector2, Vector2, bool> draggingOverLimit;

		public bool Interactable { get { return scrollRect.Interactable; } set { scrollRect.Interactable = value; } }

		public int PageCount { get { return scrollRect.content != null ? scrollRect.content.childCount : 0; } }

		public int ActivePage
		{
			get { return activePage; }
			set
			{
				activePage = Mathf.Clamp(value, 0, Mathf.Max(PageCount - 1, 0));
				scrollRect.horizontalNormalizedPosition = PageCount > 1 ? (float)activePage / (PageCount - 1) : 0.0f;
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			float position = scrollRect.horizontalNormalizedPosition;
			if (draggingOverLimit != null && (position < 0.0f || position > 1.0f))
			{
				draggingOverLimit(new Vector2(position < 0.0f ? -1.0f : 1.0f, 0.0f), eventData.delta, true);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (PageCount > 1)
			{
				ActivePage = Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition * (PageCount - 1));
			}
		}
	}

	/// <summary>
	/// A graphic raycaster that registers with the panel of its scene, so the UiManager can block it
	/// and test screen positions against it.
	/// </summary>
	public class GraphicRaycaster : UnityEngine.UI.GraphicRaycaster
	{
		private UiPanel panel;

		protected override void OnEnable()
		{
			base.OnEnable();

			foreach (GameObject root in gameObject.scene.GetRootGameObjects())
			{
				panel = root.GetComponent<UiPanel>();
				if (panel != null)
				{
					panel.OnRaycasterAdded(this);
					break;
				}
			}
		}

		protected override void OnDisable()
		{
			if (panel != null)
			{
				panel.OnRaycasterRemoved(this);
				panel = null;
			}

			base.OnDisable();
		}

		public void Raycast(Vector2 position, EventSystem eventSystem, List<RaycastResult> resultList)
		{
			PointerEventData eventData = new PointerEventData(eventSystem);
			eventData.position = position;
			Raycast(eventData, resultList);
		}
	}

	/// <summary>
	/// The input module of the UiManager's event system; also reports each tap released over a ui
	/// object.
	/// </summary>
	public class StandaloneInputModuleExtended : StandaloneInputModule
	{
		public class TouchedObjectInfo
		{
			public readonly GameObject touchedObject;
			public readonly PointerEventData pointerData;

			public TouchedObjectInfo(GameObject touched, PointerEventData data)
			{
				touchedObject = touched;
				pointerData = data;
			}
		}

		public event Action<TouchedObjectInfo> validTapOnUiObjectEvent;

		public override void Process()
		{
			base.Process();

			if (validTapOnUiObjectEvent != null && Input.GetMouseButtonUp(0) && EventSystem.current != null)
			{
				PointerEventData pointerData = new PointerEventData(EventSystem.current);
				pointerData.position = Input.mousePosition;

				List<RaycastResult> resultList = new List<RaycastResult>();
				EventSystem.current.RaycastAll(pointerData, resultList);

				if (resultList.Count > 0)
				{
					validTapOnUiObjectEvent(new TouchedObjectInfo(resultList[0].gameObject, pointerData));
				}
			}
		}
	}
}
