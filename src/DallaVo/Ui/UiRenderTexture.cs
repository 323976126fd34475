using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// Proxy class for interacting with a render texture processing system.
	/// Basically render textures are textures created from the output of a camera.
	/// This means you can then use them wherever textures are used. The catch is
	/// that they have higher requirements than regular textures and therefore are
	/// a little more expensive to maintain. The attempt `UiRenderTexture` makes
	/// is to allow you to better control and configure the cameras that create
	/// the textures as well as control the textures themselves for the duration of
	/// there creation.
	/// </summary>
	public class UiRenderTexture : ManagedBehaviour<UiRenderTextureManager>
	{
		// PUBLIC PROPERTIES ------------------------------------------------------

		/// <summary>
		/// The type of prefab rendered for this target. The camera for
		/// this object will be configured to render this prefab
		/// and nothing else.
		/// </summary>
		/// <value>The prefab target.</value>
        public GameObject Prefab{get; private set;}
        /// <summary>
		/// The local position relative to the center of the `Prefab`
		/// the camera will be located. That is *exactly* where it will
		/// be, take this into consideration when setting the `Rotation`.
		/// </summary>
		/// <value>The target offset.</value>
        public Vector3 Offset{get; private set;}
        /// <summary>
		/// The local rotation the camera will have.
		/// </summary>
		/// <value>The rotation.</value>
        public Quaternion Rotation{get; private set;}

		/// <summary>
		/// Whether the camera to be setup is orthographic (otherwise it is
		/// considered a field of view camera).
		/// </summary>
		/// <value><c>true</c> if orthographic; otherwise, <c>false</c>.</value>
        public bool Orthographic{get; private set;}
        /// <summary>
		/// If the configured camera is orthographic, specifies the size of the view.
		/// </summary>
		/// <value>The orthographic size.</value>
        public float OrthographicSize{get; private set;}
        /// <summary>
		/// The near clip distance of the camera. None of the `Prefab` that is
		/// intended to be rendered should place itself outside of this range.
		/// </summary>
		/// <value>The near.</value>
        public float Near{get; private set;}
        /// <summary>
		/// The far clip distance of the camera. None of the `Prefab` that is
		/// intended to be rendered should place itself outside of this range.
		/// </summary>
        /// <value>The far.</value>
        public float Far{get; private set;}
        /// <summary>
		/// If the configured camera is has a field of view, specifies the visible portion
		/// of the scene.
		/// </summary>
        /// <value>The fov.</value>
        public float Fov{get; private set;}
		
		// PUBLIC PROPERTIES ------------------------------------------------------
		
		/// <summary>
		/// Based on `Prefab` as a type, this is the instance that was
		/// created and rendered by the system. Needless to say this is
		/// *NOT* `Prefab`.
		/// </summary>
		/// <value>The prefab instance.</value>
		public GameObject PrefabInstance{get; private set;}
        /// <summary>
		/// The texture instance that stores the final value of the render of `PrefabInstance`
		/// as seen by the camera. Typically this texture will be used as a texture elsewhere.
		/// </summary>
		/// <value>The texture.</value>
		public RenderTexture Texture{get; private set;}
        
        // PUBLIC PROPERTIES ------------------------------------------------------
        
        /// <summary>
		/// Whether this instance renders a UI prefab.
		/// This property will be made <c>true</c> if `ConfigureForUi()`
		/// is used.
		/// </summary>
		/// <value><c>true</c> if UI; otherwise, <c>false</c>.</value>
        public bool Ui{get; private set;}
		
		// PRIVATE METHODS --------------------------------------------------------
		
		/// <summary>
		/// Sets up all of the properties.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="targetPrefab">Target prefab.</param>
		/// <param name="targetOffset">Target offset.</param>
		/// <param name="targetRotation">Target rotation.</param>
		/// <param name="nearClip">Near clip.</param>
		/// <param name="farClip">Far clip.</param>
        private void Setup(
			int width,
			int height, 
			GameObject targetPrefab, 
			Vector3 targetOffset,
			Quaternion targetRotation,
			float nearClip, 
			float farClip)
        {
            Texture = new RenderTexture(width, height, 16);
            Prefab = targetPrefab;
            Offset = targetOffset;
            Rotation = targetRotation;
            Near = nearClip;
            Far = farClip;
            
            if (PrefabInstance != null)
			{
				Destroy(PrefabInstance);
			}
            
            PrefabInstance = Manager.SetupRenderTexture(this);
        }
		
		// PUBLIC METHODS ---------------------------------------------------------
		
		/// <summary>
		/// Marks this instance as rendering a UI prefab.
		/// </summary>
		public void ConfigureForUi()
		{
			Ui = true;
		}
		
		/// <summary>
		/// Sets up the object to render a specified prefab with a
		/// specific rotation, offset, width and height and camera properties.
		/// After this call it will be possible to call `Render() / RenderAndRelease()` in order to
		/// obtain the output of the operation.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="targetPrefab">Target prefab.</param>
		/// <param name="targetOffset">Target offset.</param>
		/// <param name="targetRotation">Target rotation.</param>
		/// <param name="cameraNearClip">Camera near clip.</param>
		/// <param name="cameraFarClip">Camera far clip.</param>
		/// <param name="cameraFov">Camera fov.</param>
        public void Setup(
			int width, 
			int height, 
			GameObject targetPrefab, 
			Vector3 targetOffset,
			Quaternion targetRotation,
			float cameraNearClip, 
			float cameraFarClip, 
			float cameraFov)
		{
			if (Ui)
			{
				throw new System.InvalidOperationException("Cannot call Setup() on a UI render texture");
			}
			
			Setup(width, height, targetPrefab, targetOffset, targetRotation, cameraNearClip, cameraFarClip);
			Fov = cameraFov;
			Orthographic = false;
		}
		
		/// <summary>
		/// Sets the object as if `Setup()` was called except the render operation being
		/// for cameras with an orthographic projection.
		/// instead of a field of view, orthographic size.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="targetPrefab">Target prefab.</param>
		/// <param name="targetOffset">Target offset.</param>
		/// <param name="targetRotation">Target rotation.</param>
		/// <param name="cameraNearClip">Camera near clip.</param>
		/// <param name="cameraFarClip">Camera far clip.</param>
		/// <param name="cameraSize">Camera size.</param>
		public void SetupOrthographic(
			int width, 
			int height, 
			GameObject targetPrefab, 
			Vector3 targetOffset,
			Quaternion targetRotation,
			float cameraNearClip, 
			float cameraFarClip, 
			float cameraSize)
		{
			if (Ui)
			{
				throw new System.InvalidOperationException("Cannot call SetupOrthographic() on a UI render texture");
			}
			
			Setup(width, height, targetPrefab, targetOffset, targetRotation, cameraNearClip, cameraFarClip);
			
			Orthographic = true;
			OrthographicSize = cameraSize;
		}
		
		/// <summary>
		/// Sets up the object to render a specified prefab with a
		/// specific rotation, offset, width and height and camera properties 
		/// that are specific to UI prefabs.	
		/// After this call it will be possible to call `Render() / RenderAndRelease()` in order to
		/// obtain the output of the operation.
		/// </summary>
		/// <remarks>
		/// Note that this function requires `ConfigureForUi()`
		/// is called before this function.
		/// </remarks>
		public void SetupUi(int width, int height, GameObject uiPrefabTarget)
		{
			if (!Ui)
			{
				throw new System.InvalidOperationException("Cannot call SetupUi() on a non-UI render texture");
			}
			
			Setup(width, height, uiPrefabTarget, Vector3.zero, Quaternion.identity, 50f, 150f);
			Fov = 45f;
		}
		
		/// <summary>
		/// Calls the manager to render the object in a way that will update
		/// `Texture` property.
		/// </summary>
		public void Render()
		{
			Manager.Render(this);
		}
		
		/// <summary>
		/// Renders the object and takes ownership of `Texture `away from this object.
		/// This function should be used instead of `Render` when you no longer care about 
		/// this particular render texture.
		/// </summary>
		public RenderTexture RenderAndRelease()
		{
			Manager.Render(this);
			var texture = Texture;
			Manager.Release(this);
			return texture;
		}
		
		/// <summary>
		/// Destroys the game object when the Manager shuts this instance down.
		/// </summary>
		public override void OnShutdown ()
		{
			Destroy(gameObject);
			base.OnShutdown ();
		}
	}
}
