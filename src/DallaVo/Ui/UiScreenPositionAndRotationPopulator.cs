/*
 * Keeps a transform's screen position and z rotation in step with a data node, in both directions.
 * Setup seeds any unassigned node value from the transform, then wraps both node values so
 * observers can react to changes. Refresh places the transform from the wrapped values. When the
 * rect transform's dimensions change, the transform's position is written back into the node.
 * Setup must succeed before Refresh or the dimension callback runs, because both use the wrapped
 * values or the node.
 */
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiScreenPositionAndRotationPopulator : UiPopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		private UiDataStorageNodeScreenPositionAndRotation screenPositionAndRotationData;
		public override UiDataStorageNode Node { get { return screenPositionAndRotationData; } }

		Vector3Value screenPosition;
		FloatValue rotation;

		override protected bool useObservers
		{
			get
			{
				return true;
			}
		}

		public override void Register(UiDataStorageNode node)
		{
			screenPositionAndRotationData = (UiDataStorageNodeScreenPositionAndRotation)node;
		}

		protected override bool Setup()
		{
			if (screenPositionAndRotationData != null && transform != null)
			{
				// An assigned node value wins; otherwise the transform's current value is used, so
				// a node with nothing set adopts where the object already sits. Only the z Euler
				// angle, in degrees, is kept as the rotation.
				var position = screenPositionAndRotationData.screenPosition.Assigned ? screenPositionAndRotationData.screenPosition.Value : transform.position;
				var rotation = screenPositionAndRotationData.rotation.Assigned ? screenPositionAndRotationData.rotation.Value : transform.rotation.eulerAngles.z;

				// Writing the chosen values back first makes the node and the new wrappers start
				// from the same value.
				screenPositionAndRotationData.screenPosition.Value = position;
				screenPositionAndRotationData.rotation.Value = rotation;
				screenPosition = new Vector3Value(screenPositionAndRotationData.screenPosition, position);
				this.rotation = new FloatValue(screenPositionAndRotationData.rotation, rotation);

				return true;
			}
			return false;
		}

		void OnRectTransformDimensionsChange()
		{
			screenPositionAndRotationData.screenPosition.Value = transform.position;
		}

		protected override void Refresh()
		{
			// The rotation is rebuilt around z only, so any x or y rotation on the transform is
			// reset to zero.
			transform.SetPositionAndRotation(screenPosition.Value, Quaternion.Euler(0, 0, rotation.Value));
		}

		override protected void RegisterObservers()
		{
			base.RegisterObservers();
			this.RegisterForObservation(screenPosition);
			this.RegisterForObservation(rotation);
		}

		override protected void UnregisterObservers()
		{
			this.UnregisterForObservation(screenPosition);
			this.UnregisterForObservation(rotation);
			base.UnregisterObservers();
		}
	}
}
