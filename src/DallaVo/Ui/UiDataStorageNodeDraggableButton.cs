using System;
using UnityEngine.EventSystems;

namespace DallaVo.Ui
{
	/// <summary>
	/// Specialised button DataStorageNode allowing for dragging behaviour.
	/// </summary>
	public class UiDataStorageNodeDraggableButton : UiDataStorageNodeButton
	{
		/// <summary>
		/// Callbacks for UIDataStorageNodeButtons when a drag event occurs on the attached gameobject.
		/// </summary>
		public event Action<PointerEventData> dragAction;

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (dragAction != null)
				dragAction.Invoke(eventData);
		}
	}
}
