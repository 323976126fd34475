/*
 * Publishes a RectTransform's on-screen rectangle to a data node. Each refresh reads the rectangle
 * relative to the serialised canvas and stores it in the node; data flows only from the view to
 * the node.
 */
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiScreenRectanglePopulator : UiPopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		private UiDataStorageNodeScreenRectangle screenRectangleData;
		public override UiDataStorageNode Node { get { return screenRectangleData; } }

		[SerializeField]
		private Canvas canvas;

		override protected bool useObservers
		{
			get
			{
				return true;
			}
		}

		public override void Register(UiDataStorageNode node)
		{
			screenRectangleData = (UiDataStorageNodeScreenRectangle)node;
		}

		protected override bool Setup()
		{
			// Succeeds once a node is present; the canvas is not checked here.
			return screenRectangleData != null && transform != null;
		}

		protected override void Refresh()
		{
			// The cast gives null when the transform is a plain Transform rather than a
			// RectTransform.
			var rectTransform = transform as RectTransform;

			screenRectangleData.screenRectangle.Value = rectTransform.GetScreenRectangle(canvas);
		}
	}
}
