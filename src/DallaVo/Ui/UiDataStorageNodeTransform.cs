using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// The screen rectangle of a ui element; the transform populators showing the node register as its
	/// instances, and another element's rectangle can be taken over (until unfollowed).
	/// </summary>
	public class UiDataStorageNodeTransform : UiDataStorageNode
	{
		public enum FollowMode
		{
			Rectangle
		}

		public RectangleValue screenRectangle;

		private readonly List<UiBaseTransformPopulator> instanceList = new List<UiBaseTransformPopulator>();

		public int InstanceCount { get { return instanceList.Count; } }

		public Rect FirstInstanceRectangle { get { return instanceList[0].ScreenRectangle; } }

		public void RegisterInstance(UiBaseTransformPopulator instance)
		{
			instanceList.Add(instance);
		}

		public void UnregisterInstance(UiBaseTransformPopulator instance)
		{
			instanceList.Remove(instance);
		}

		public void FollowOtherElement(UiDataStorageNodeTransform otherElement, FollowMode mode)
		{
			if (mode == FollowMode.Rectangle)
			{
				screenRectangle.Value = otherElement.FirstInstanceRectangle;
			}
		}

		public void UnfollowOtherElement()
		{
			screenRectangle.Unset();
		}
	}
}
