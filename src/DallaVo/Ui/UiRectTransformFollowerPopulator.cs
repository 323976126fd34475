/*
 * Drives a RectTransformFollower from a data node. When the node has a rectangle, the follower is
 * enabled and given that rectangle; otherwise the follower is switched off.
 */
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiRectTransformFollowerPopulator : UiPopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		private UiDataStorageNodeRectTransformFollower followerData;
		public override UiDataStorageNode Node { get { return followerData; } }

		[SerializeField]
		private RectTransformFollower follower;

		public override void Register(UiDataStorageNode node)
		{
			followerData = (UiDataStorageNodeRectTransformFollower)node;
		}

		/// <summary>
		/// Setup succeeds only once a node has been registered or serialised in; the follower
		/// reference itself is not checked here.
		/// </summary>
		protected override bool Setup()
		{
			if (followerData != null)
			{
				return true;
			}
			return false;
		}

		protected override void Refresh()
		{
			// The rectangle is copied on every refresh, so changes to the node's rectangle reach
			// the follower on the next refresh.
			if (followerData.HasRectangle)
			{
				follower.enabled = true;
				follower.rectangle = followerData.Rectangle;
			}
			else
			{
				follower.enabled = false;
			}
		}
	}
}
