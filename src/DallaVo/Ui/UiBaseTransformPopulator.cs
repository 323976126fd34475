using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// Base of the populators of transform nodes: registers as an instance of the node and, unless it
	/// moves the element itself, writes the element's screen rectangle back into the node.
	/// </summary>
	public abstract class UiBaseTransformPopulator : UiPopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		protected UiDataStorageNodeTransform transformData;

		[SerializeField]
		protected bool ignoreMovement;

		private bool animated;

		public override UiDataStorageNode Node { get { return transformData; } }

		protected abstract Rect CurrentScreenRectangle { get; set; }

		public Rect ScreenRectangle { get { return CurrentScreenRectangle; } }

		public override void Register(UiDataStorageNode node)
		{
			transformData = (UiDataStorageNodeTransform)node;
		}

		protected override bool Setup()
		{
			if (transformData != null)
			{
				transformData.RegisterInstance(this);
				return true;
			}

			return false;
		}

		protected override void Shutdown()
		{
			transformData.UnregisterInstance(this);
		}

		void OnRectTransformDimensionsChange()
		{
			animated = true;
		}

		protected virtual void OnAnimate()
		{
		}

		protected override void Refresh()
		{
			if (animated)
			{
				animated = false;
				OnAnimate();
			}

			RefreshTransform();
		}

		protected virtual void RefreshTransform()
		{
			RefreshTransform(true);
		}

		protected void RefreshTransform(bool updateData)
		{
			if (updateData)
			{
				transformData.screenRectangle.Value = CurrentScreenRectangle;
			}
		}
	}
}
