/*
 * Holds a Vector3 screen position value together with a float rotation value.
 */
using DallaVo.Ui;
using Vector3Value = DallaVo.Ui.UiDataStorageNode.Vector3Value;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeScreenPositionAndRotation : UiDataStorageNode
	{
		public Vector3Value screenPosition;
		public UiDataStorageNode.FloatValue rotation;
	}
}
