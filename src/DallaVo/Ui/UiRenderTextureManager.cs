/*
 * Renders content into textures with a private camera that Unity does not draw on its own. The
 * first CreateRenderTexture builds a scene holding a disabled camera and a camera-space canvas on
 * the RenderTexture layer. Each target is created inactive under the canvas or the camera and is
 * registered as a managed object. Render switches one target on, copies its clip planes,
 * projection and texture onto the camera, renders once and switches it off again. Releasing the
 * last target tears the scene down, and the next create builds it again.
 */
using System;
using DallaVo.Hierarchy;
using DallaVo.Localisation;
using UnityEngine;
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;

namespace DallaVo.Ui
{
	public sealed class UiRenderTextureManager : Manager
	{
		/// <summary>
		/// This layer must exist in the project's layer settings; Prepare throws otherwise, since
		/// NameToLayer returns -1 for an unknown name.
		/// </summary>
		private const string RenderLayerName = "RenderTexture";
		
		private SceneManager.IScene scene;
		private Camera renderCamera;
		private Canvas renderCanvas;

		private int renderLayer;
		
		private SceneInitialiser SceneInitialiser
		{
			get
			{
				return (SceneInitialiser)Initialiser;
			}
		}

		private SceneManager SceneManager
		{
			get
			{
				return SceneInitialiser.SceneManager;
			}
		}

		/// <summary>
		/// Prepare sets scene and Finish clears it, so a non-null scene means the camera and canvas
		/// exist.
		/// </summary>
		private bool Prepared
		{
			get
			{
				return scene != null;
			}
		}

		/// <summary>
		/// Detaches the target texture before the scene holding the camera is unloaded.
		/// </summary>
		private void Finish()
		{
			renderCamera.targetTexture = null;
			scene.Unload(false);
			scene = null;
			renderCamera = null;
			renderCanvas = null;
		}

		private void Prepare()
		{
			renderLayer = LayerMask.NameToLayer(RenderLayerName);

			if (renderLayer == -1)
			{
				throw new InvalidOperationException("UiRenderTextureManager requires an assigned layer called \"RenderTexture\"");
			}

			GameObject cameraObject = new GameObject("RenderTexture Camera");
			GameObject canvasObject = new GameObject("RenderTexture Canvas");

			scene = SceneManager.CreateScene("uirendertexturescene", true, new GameObject[] { cameraObject, canvasObject });
			renderCamera = cameraObject.AddComponent<Camera>();
			renderCanvas = canvasObject.AddComponent<Canvas>();
			canvasObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();

			cameraObject.layer = renderLayer;
			// Disabled so it renders only on an explicit Render call. It clears to transparent, so
			// a texture's background has zero alpha, and the culling mask limits it to the render
			// layer; for example, layer 8 gives mask 256.
			renderCamera.enabled = false;
			renderCamera.clearFlags = CameraClearFlags.SolidColor;
			renderCamera.backgroundColor = Color.clear;
			renderCamera.cullingMask = 1 << renderLayer;

			canvasObject.layer = renderLayer;

			// A camera-space canvas bound to this camera, so UI targets placed under it are drawn
			// by Render.
			renderCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			renderCanvas.worldCamera = renderCamera;
		}

		public UiRenderTexture CreateRenderTexture(bool ui, bool persistDeactivate = false)
		{
			if (!Prepared)
			{
				Prepare();
			}

			GameObject renderObject = scene.CreateGameObject("RenderTexture Target");
			UiRenderTexture renderTexture = renderObject.AddComponent<UiRenderTexture>();
			
			if (ui)
			{
				renderTexture.ConfigureForUi();
				RectTransform rect = renderObject.AddComponent<RectTransform>();
				rect.SetParent(renderCanvas.transform, false);
				rect.localScale = Vector3.one;
				rect.localPosition = Vector3.zero;
				rect.anchoredPosition = Vector2.zero;
				
				// Anchors from 0 to 1 with a zero sizeDelta stretch the target over the whole
				// canvas.
				rect.anchorMin = Vector2.zero;
				rect.anchorMax = Vector2.one;
				rect.pivot = Vector2.one*0.5f;
				
				rect.sizeDelta = Vector2.zero;
			}
			else
			{
				renderObject.transform.parent = renderCamera.transform;
			}
			
			renderObject.layer = renderLayer;
			// Targets start inactive; Render turns a target on only while drawing it, so other
			// targets stay out of the picture.
			renderObject.SetActive(false);

			this.RegisterManagedBehaviour<UiRenderTextureManager, UiRenderTexture>(renderTexture);

			if (persistDeactivate)
			{
				PersistManagedObject(renderTexture);
			}

			return renderTexture;
		}

		public void Release(UiRenderTexture renderTexture)
		{
			ReleaseManagedObject(renderTexture);

			// The scene is kept while any managed object remains; only a ManagedCount of zero
			// unloads it.
			if (ManagedCount == 0)
			{
				Finish();
			}
		}

		public GameObject SetupRenderTexture(UiRenderTexture renderTexture)
		{
			GameObject gameObject = UnityObject.Instantiate(
				renderTexture.Prefab,
				renderTexture.transform.position + renderTexture.Offset,
				renderTexture.Rotation,
				renderTexture.transform);

			// Moves every child, including inactive ones, onto the render layer so that the
			// camera's culling mask includes the whole prefab instance.
			Array.ForEach(gameObject.GetComponentsInChildren<Transform>(true), (item) =>
			{
				item.gameObject.layer = renderLayer;
			});

			return gameObject;
		}

		/// <summary>
		/// Requires a prepared manager: the camera exists only between the first
		/// CreateRenderTexture and the Finish after the last Release.
		/// </summary>
		public void Render(UiRenderTexture target)
		{
			GameObject gameObject = target.gameObject;
			gameObject.SetActive(true);

			renderCamera.nearClipPlane = target.Near;
			renderCamera.farClipPlane = target.Far;
			renderCamera.targetTexture = target.Texture;
			renderCamera.orthographic = target.Orthographic;
			renderCamera.orthographicSize = target.OrthographicSize;
			renderCamera.fieldOfView = target.Fov;
			renderCamera.Render();

			gameObject.SetActive(false);
		}
	}
}
