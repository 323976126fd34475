/*
 * Loads a sprite by string reference through the asset manager and stores it in the inherited
 * sprite value. This object receives the load's completion, failure, exception or cancel callback,
 * and each one clears handle. Failure or exception unsets both the reference and the sprite, so
 * setting the same reference again retries the load. Unset and OnShutdown cancel any pending load.
 */
using DallaVo.AssetManagement;
using UnityEngine;
using PreloaderModuleExtensions = DallaVo.DataManagement.Preloader.PreloaderModuleExtensions;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeImageReference : UiDataStorageNodeImage, IAsynchronousOperation<SpriteReference>, IAsynchronousOperationFailure
	{
		[SerializeField] private StringValue imageReference;
		private AssetManager.IHandle handle;

		public void OnComplete(SpriteReference spriteReference)
		{
			sprite.Value = spriteReference.sprite;
			handle = null;
		}

		public void OnFailed(IError error)
		{
			imageReference.Unset();
			sprite.Unset();
			handle = null;
		}

		public void OnException(System.Exception exception)
		{
			imageReference.Unset();
			sprite.Unset();
			handle = null;
		}

		public void OnCancel()
		{
			handle = null;
		}
		
		public virtual string Reference
		{
			set
			{
				// Setting the same, already assigned reference does nothing, so no reload starts.
				// A new value cancels the previous load before requesting the next.
				if(!imageReference.Assigned || imageReference.Value != value)
				{
					imageReference.Value = value;

					if (handle != null)
						handle.Cancel();

					handle = Manager.AssetManager.LoadAsset<SpriteReference>(imageReference.Value, this, null, null, false);
				}
			}
		}

		public void Unset()
		{
			if (handle != null)
				handle.Cancel();
			sprite.Unset();
			imageReference.Unset();
		}

		public override void OnShutdown()
		{
			if (handle != null)
				handle.Cancel();
			base.OnShutdown();
		}
	}
}
