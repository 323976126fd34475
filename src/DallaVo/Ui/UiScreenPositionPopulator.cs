/*
 * Keeps a transform's position in step with a screen position held in a data node. Setup adopts
 * the transform's position when the node has none, then wraps the node value so changes are
 * observed. Refresh moves the transform to the wrapped value. A change in rect transform
 * dimensions writes the current position back into the node.
 */
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiScreenPositionPopulator : UiPopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		private UiDataStorageNodeScreenPosition screenPositionData;
		public override UiDataStorageNode Node { get { return screenPositionData; } }

		protected Vector3Value screenPosition;

		override protected bool useObservers
		{
			get
			{
				return true;
			}
		}

		public override void Register(UiDataStorageNode node)
		{
			screenPositionData = (UiDataStorageNodeScreenPosition)node;
		}

		protected override bool Setup()
		{
			if (screenPositionData != null && transform != null)
			{
				// An assigned node position takes priority; otherwise the node takes the
				// transform's current position, so an empty node does not move the object.
				var position = screenPositionData.screenPosition.Assigned ? screenPositionData.screenPosition.Value : transform.position;

				screenPositionData.screenPosition.Value = position;
				screenPosition = new Vector3Value(screenPositionData.screenPosition, position);

				return true;
			}
			return false;
		}

		void OnRectTransformDimensionsChange()
		{
			// After a layout change the transform is the source of truth, and its position is
			// pushed into the node.
			screenPositionData.screenPosition.Value = transform.position;
		}

		protected override void Refresh()
		{
			// Only the position is set; rotation and scale are left as they are.
			transform.position = screenPosition.Value;
		}

		override protected void RegisterObservers()
		{
			base.RegisterObservers();
			this.RegisterForObservation(screenPosition);
		}

		override protected void UnregisterObservers()
		{
			this.UnregisterForObservation(screenPosition);
			base.UnregisterObservers();
		}
		
	}
}
