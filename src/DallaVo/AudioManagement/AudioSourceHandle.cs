/*
 * Wraps one AudioSource that plays one clip. A handle gets its clip either at once from an asset
 * cache or through an asynchronous AssetManager load. It then fetches or adds an AudioSource on
 * its parent, configures it from the clip properties and, unless told otherwise, plays it. While
 * playing, it stays registered for per-frame updates and raises onComplete once playback ends, or
 * onCancel when cancelled or when its source has been destroyed.
 */
using System;
using DallaVo.AssetManagement;
using DallaVo.Execution;
using DallaVo.Hierarchy;
using DallaVo.Helper;
using UnityEngine;
using Debug = DebugLogging.Debug;

namespace DallaVo.AudioManagement
{
    public class AudioSourceHandle : UnityScriptableObject, IAudioHandle
	{
		public AudioClipProperties properties;

		public event Action<IAudioHandle> onCancel;
		public event Action<IAudioHandle> onComplete;

		/// <summary>
		/// Lets one generic setup path serve both a GameObject parent and an IComponentLocator
		/// parent.
		/// </summary>
		private delegate AudioSource AcquireAudioSourceDelegate<TParent>(TParent parent);

		/// <summary>
		/// Synchronous path: the clip is read from the cache, and the source is configured before
		/// this returns.
		/// </summary>
		private void Setup<TParent>(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, TParent parent, float delay, bool playOnLoad, AcquireAudioSourceDelegate<TParent> acquireAudioSource) {
			string assetName = properties.clipName;
			AudioClip clip = assetCacheQuerying.GetAsset<AudioClip>(assetName);
			
			this.name = assetName;
			this.properties = properties;

			this.OnClipLoaded(clip, parent, delay, playOnLoad, acquireAudioSource);
		}

		/// <summary>
		/// Asynchronous path: the name and properties are set now, and the source only when the
		/// load completes. A cancelled load cancels the handle, and a failed one is logged.
		/// </summary>
		private void Setup<TParent>(AssetManager assetManager, AudioClipProperties properties, TParent parent, float delay, bool playOnLoad, AcquireAudioSourceDelegate<TParent> acquireAudioSource) {
			DefaultAsynchronousOperation<AudioClip> loadAudioClipOperation = new DefaultAsynchronousOperation<AudioClip>();

			Action<AudioClip> completionAction = delegate(AudioClip clip) {
				if(!this.cancelled) {
					this.OnClipLoaded(clip, parent, delay, playOnLoad, acquireAudioSource);
				}
			};

			Action cancelAction = delegate() {
				this.Cancel();
			};

			string assetName = properties.clipName;

			this.name = assetName;
			this.properties = properties;

			loadAudioClipOperation.completionAction += completionAction;
			loadAudioClipOperation.failedAction += this.OnError;
			loadAudioClipOperation.exceptionAction += this.OnException;
			loadAudioClipOperation.cancelAction += cancelAction;

			assetManager.LoadAsset<AudioClip>(assetName, loadAudioClipOperation);
		}

		private void OnError(IError error) {
			error.Log();
		}

		private void OnException(Exception exception) {
			UnityEngine.Debug.LogException(exception);
			this.Cancel();
		}

		private static AudioSource AcquireAudioSource(GameObject parent) {
			AudioSource output = parent.GetComponent<AudioSource>();
			if(output == null) {
				output = parent.AddComponent<AudioSource>();
			}

			return output;
		}

		private static AudioSource AcquireAudioSource(IComponentLocator parent) {
			return parent.AcquireComponent<AudioSource>();
		}

		/// <summary>
		/// With a null parent nothing is configured and audioSource stays null, so IsPlaying
		/// reports false. The mixer group comes from properties, which the manager fills in before
		/// creating the handle.
		/// </summary>
		private void OnClipLoaded<TParent>(AudioClip clip, TParent parent, float delay, bool playOnLoad, AcquireAudioSourceDelegate<TParent> acquireAudioSource) {

			if(parent != null) {

				this.audioSource = acquireAudioSource(parent);

				this.audioSource.clip = clip;
				this.audioSource.playOnAwake = this.properties.playOnAwake;
				this.audioSource.loop = this.properties.looped;
				this.audioSource.spatialBlend = this.properties.spatialBlend;
				this.audioSource.volume = this.properties.volume;

				this.audioSource.outputAudioMixerGroup = properties.audioMixerGroup;

				if(playOnLoad) {
					this.Play(delay);
				}
			}
		}

		public bool IsPlaying {
			get {
				return this.audioSource != null && audioSource.isPlaying;
			}
		}

		private AudioSource audioSource;

		private bool cancelled;
		
		/// <summary>
		/// Unregistering keeps OnUpdate from later raising onComplete for the stopped source.
		/// onCancel is raised even when no source was ever set.
		/// </summary>
		public bool Cancel() {
			this.cancelled = true;

			if(this.audioSource != null) {
				this.audioSource.Stop();

				if(this.properties.releaseClipOnCancel) {
					this.audioSource.clip = null;
				}
			}

			if(this.IsRegisteredForUpdate(UpdateType.Update)) {
				this.UnregisterForUpdate(UpdateType.Update);
			}
			
			if(this.onCancel != null) {
				this.onCancel(this);
			}

			return true;
		}

		/// <summary>
		/// Needs the clip to have loaded, since audioSource is set only then. Registering here is
		/// what lets OnUpdate notice the end of playback.
		/// </summary>
		public void Play(float delay) {
			this.audioSource.PlayDelayed(delay);

			if(!this.IsRegisteredForUpdate(UpdateType.Update)) {
				this.RegisterForUpdate(UpdateType.Update);
			}
		}

		/// <summary>
		/// A destroyed source compares equal to null in Unity and is reported as a cancel. Once
		/// isPlaying goes false, for example when a non-looped clip reaches its end, onComplete
		/// fires and the update finishes.
		/// </summary>
		public override UpdateState OnUpdate()
		{
			if(this.audioSource == null) {
				if(this.onCancel != null) {
					this.onCancel(this);
				}
				return UpdateState.Finished;
			}

			if(this.audioSource.isPlaying) {
				return UpdateState.Updating;
			}

			if(this.onComplete != null) {
				this.onComplete(this);
			}
			return UpdateState.Finished;
		}

		public override string ToString() {
			return DallaVo.Helper.TypeHelper.GetDebugString(this);
		}

		/// <summary>
		/// Cancels first, so the source stops and listeners drop the handle.
		/// </summary>
		public override void Dispose() {
			this.Cancel();
			base.Dispose();
		}

		/// <summary>
		/// Each factory creates the handle as a scriptable object instance and runs the matching
		/// setup; cached copies pass playOnLoad false.
		/// </summary>
		public static AudioSourceHandle Create(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, GameObject parent, float delay = 0f, bool playOnLoad = true) {
			AudioSourceHandle handle = UnityScriptableObject.CreateInstance<AudioSourceHandle>();
			handle.Setup(assetCacheQuerying, properties, parent, delay, playOnLoad, AcquireAudioSource);
			return handle;
		}

		public static AudioSourceHandle Create(AssetManager assetManager, AudioClipProperties properties, GameObject parent, float delay = 0f, bool playOnLoad = true) {
			AudioSourceHandle handle = UnityScriptableObject.CreateInstance<AudioSourceHandle>();
			handle.Setup(assetManager, properties, parent, delay, playOnLoad, AcquireAudioSource);
			return handle;
		}

		public static AudioSourceHandle Create(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, IComponentLocator parent, float delay = 0f, bool playOnLoad = true) {
			AudioSourceHandle handle = UnityScriptableObject.CreateInstance<AudioSourceHandle>();
			handle.Setup(assetCacheQuerying, properties, parent, delay, playOnLoad, AcquireAudioSource);
			return handle;
		}

		public static AudioSourceHandle Create(AssetManager assetManager, AudioClipProperties properties, IComponentLocator parent, float delay = 0f, bool playOnLoad = true) {
			AudioSourceHandle handle = UnityScriptableObject.CreateInstance<AudioSourceHandle>();
			handle.Setup(assetManager, properties, parent, delay, playOnLoad, AcquireAudioSource);
			return handle;
		}

	}
}
