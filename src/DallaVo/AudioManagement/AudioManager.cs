/*
 * Keeps a set of mute reasons per audio category, seeded from PlayerPrefs, and copies mute changes
 * onto the master mixer's volume parameters, sending a notification each time. Mixers load
 * asynchronously with scene assets and are wrapped in MixerParameterControl objects that this
 * manager advances every frame, which drives timed volume fades. Effects play through
 * AudioSourceHandle instances routed to a mixer group and tracked until they complete or cancel,
 * optionally pre-built in a per-clip cache. Music tracks are registered once by InitialiseMusic,
 * then started, faded and stopped by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DallaVo.AnalyticsManagement;
using DallaVo.AssetManagement;
using DallaVo.Execution;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;
using UnityEngine;
using UnityEngine.Audio;
using Authority = DebugLogging.Authority;
using Category = DebugLogging.CategoryAttribute;
using Debug = DebugLogging.Debug;

namespace DallaVo.AudioManagement
{
    public class AudioManager : Manager
	{
		[Category]
		public static readonly string logCategory = "AudioManager";

		protected AssetManager assetManager;

		/// <summary>
		/// Set in OnInitialise and cleared in OnShutdown; static mute calls reach the mixer only
		/// while it is non-null.
		/// </summary>
		private static AudioManager instance = null;

		/// <summary>
		/// The one reason under which the player's saved mute choices are held, so a player toggle
		/// never clears a mute that other code added under its own reason.
		/// </summary>
		private const string muteReason = "PlayerPreferences";

		public const string MasterMixerName = "MasterMixer";
		public const string MasterMixerGroupName = "Master";
		public const string MasterSfxMixerGroupName = "MasterSfx";
		public const string MasterMusicMixerGroupName = "MasterMusic";
		public const string MasterVolumeParameterKey = "MasterVolume";
		public const string MasterMusicVolumeParameterKey = "MasterMusicVolume";
		public const string MasterSfxVolumeParameterKey = "MasterSfxVolume";
		/// <summary>
		/// Mixer volumes are in decibels; -80 is the mixer's floor, and 0 leaves the group at its
		/// authored level.
		/// </summary>
		public const float MixerMutedVolume = -80f;
		public const float MixerRegularVolume = 0f;

		public enum AudioCategory
		{
			Sfx,
			Music,
			All
		}

		/// <summary>
		/// Always true here, so InitialiseCategory always reads the saved settings.
		/// </summary>
		private static bool isPlaying
		{
			get {
				return true;
			}
		}

		/// <summary>
		/// A category counts as muted while it holds at least one reason. Reasons are a set, so
		/// adding the same reason twice keeps one entry, and one removal clears it.
		/// </summary>
		private class MuteReasons
		{
			public virtual bool AddReason(string reason) {
				return this.reasons.Add(reason);
			}

			public virtual bool RemoveReason(string reason) {
				return this.reasons.Remove(reason);
			}

			/// <summary>
			/// Returns whether the set changed; for example, adding a reason that is already
			/// present returns false.
			/// </summary>
			public bool SetReason(string reason, bool muted) {
				if(muted) return this.AddReason(reason);
				return this.RemoveReason(reason);
			}

			public bool IsMutedForReason(string reason) {
				return this.reasons.Contains(reason);
			}

			public bool isMuted {
				get {
					return this.reasons.Count > 0;
				}
			}

			protected readonly HashSet<string> reasons = new HashSet<string>();

		}
		
		private static Dictionary<AudioCategory, MuteReasons> internalMuteReasonsByCategory = null;

		/// <summary>
		/// Built on first access, which may come from static calls before any AudioManager exists.
		/// All three categories are created together, so indexing by any AudioCategory never
		/// misses.
		/// </summary>
		private static Dictionary<AudioCategory, MuteReasons> muteReasonsByCategory {
			get {
				if(internalMuteReasonsByCategory == null) {
					internalMuteReasonsByCategory = new Dictionary<AudioCategory, MuteReasons>();
					InitialiseCategory(AudioCategory.All);
					InitialiseCategory(AudioCategory.Music);
					InitialiseCategory(AudioCategory.Sfx);
				}
				return internalMuteReasonsByCategory;
			}
		}

		private static string GetKeyForCategory(AudioCategory category) {
			switch(category) {
			case AudioCategory.All:		return "muteAllKey";
			case AudioCategory.Music:	return "muteMusicKey";
			case AudioCategory.Sfx:		return "muteSfxKey";
			}
			throw new ArgumentException("Invalid category="+category);
		}

		/// <summary>
		/// Only the saved-settings reason is restored. A missing key leaves the category unmuted,
		/// and any stored non-zero integer counts as muted.
		/// </summary>
		private static void InitialiseCategory(AudioCategory category) {
			MuteReasons muteReasons = new MuteReasons();

			if(isPlaying) {
				string muteKey = GetKeyForCategory(category);
				if(PlayerPrefs.HasKey(muteKey)) {
					bool muted = (PlayerPrefs.GetInt(muteKey) != 0);
					muteReasons.SetReason(muteReason, muted);
				}
			}
			internalMuteReasonsByCategory.Add(category, muteReasons);
		}

		/// <summary>
		/// Returns false with no side effects when the reason is already in the requested state.
		/// Otherwise it updates the set. If an instance exists, it sets the category's master
		/// volume parameter straight to the muted or regular value of the whole category (muted
		/// while any reason remains) and sends NotificationUpdateAudioMuteStatus. With no instance,
		/// the mixer is brought into line later, when the mixers finish loading.
		/// </summary>
		public static bool SetCategoryMuted(AudioCategory category, string reason, bool muted) {
			MuteReasons muteReasons = muteReasonsByCategory[category];
			if(muteReasons.IsMutedForReason(reason) == muted) {
				return false;
			}
			bool value = muteReasons.SetReason(reason, muted);
			if(instance != null) {
				instance.UpdateMasterMixerMute(category, muteReasons.isMuted);
			}
			return value;
		}

		public static bool IsCategoryMuted(AudioCategory category) {
			MuteReasons muteReasons = muteReasonsByCategory[category];
			return muteReasons.isMuted;
		}

		public static bool IsCategoryMuted(AudioCategory category, string reason) {
			MuteReasons muteReasons = muteReasonsByCategory[category];
			return muteReasons.IsMutedForReason(reason);
		}

		/// <summary>
		/// Saves the choice before applying it so it survives restarts. The key is written even
		/// when the reason was already in that state.
		/// </summary>
		private static bool SetPlayerPrefsCategoryMuted(AudioCategory category, bool muted) {
			string key = GetKeyForCategory(category);
			int value = muted ? 1 : 0;
			PlayerPrefs.SetInt(key, value);
			return SetCategoryMuted(category, muteReason, muted);
		}

		/// <summary>
		/// Until the master mixer has loaded only the notification goes out; the mixer load then
		/// applies the mutes in force.
		/// </summary>
		private void UpdateMasterMixerMute(AudioCategory category, bool muted) {
			float muteValue = muted ? MixerMutedVolume : MixerRegularVolume;
			string parameterKey = GetMasterMixerVolumeParameterKey(category);
			if(mixerParameterControls != null && mixerParameterControls.ContainsKey(MasterMixerName)) {
				mixerParameterControls[MasterMixerName].SetParameterValue(parameterKey, muteValue);
			}

			this.Trigger(new NotificationUpdateAudioMuteStatus(category, muted));
		}

		/// <summary>
		/// The getter reports only the player's own setting, not mutes added under other reasons;
		/// IsCategoryMuted(category) gives the combined state.
		/// </summary>
		public bool AllMuted {
			get {
				return IsCategoryMuted(AudioCategory.All, muteReason);
			}

			set {
				SetPlayerPrefsCategoryMuted(AudioCategory.All, value);
			}
		}

		public bool SfxMuted {
			get {
				return IsCategoryMuted(AudioCategory.Sfx, muteReason);
			}

			set {
				SetPlayerPrefsCategoryMuted(AudioCategory.Sfx, value);
			}
		}

		public bool MusicMuted {
			get {
				return IsCategoryMuted(AudioCategory.Music, muteReason);
			}

			set {
				SetPlayerPrefsCategoryMuted(AudioCategory.Music, value);
			}
		}

		/// <summary>
		/// Sets the static instance first, so mute changes from here on reach the mixer, and builds
		/// the clip cache before any play notification can arrive.
		/// </summary>
		protected override void OnInitialise()
		{
			base.OnInitialise();

			instance = this;

			this.assetManager = Initialiser.AcquireManager<AssetManager>();

			this.InitialiseCache();

			this.Listen<NotificationPlayAudioClip>(this, OnNotificationPlayAudioClip);

			this.RegisterForUpdate(UpdateType.Update);
		}

		/// <summary>
		/// Runs every frame to advance mixer parameter transitions. It always returns Updating, so
		/// it stays registered.
		/// </summary>
		public override UpdateState OnUpdate()
		{
			this.UpdateMixerParameters();
			return UpdateState.Updating;
		}

		public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
		{
			base.OnLoadSceneAssets(parentHandle);
			this.LoadAndCacheAudioMixers(parentHandle);
		}

		protected override void OnShutdown() {
			instance = null;

			base.OnShutdown();
		}

		/// <summary>
		/// Handles created through CreateAudioHandle stay here until they raise onComplete or
		/// onCancel.
		/// </summary>
		private readonly List<IAudioHandle> handles = new List<IAudioHandle>();

		protected void OnHandleCompleted(IAudioHandle handle) {
			this.handles.Remove(handle);
		}
		
		protected void OnHandleCancelled(IAudioHandle handle) {
			this.handles.Remove(handle);
		}

		protected virtual void OnNotificationPlayAudioClip(NotificationPlayAudioClip notification) {
			if(notification.parent == null) {
				this.PlayAudioClip(notification.properties, notification.delay);
			} else {
				this.PlayAudioClip(notification.properties, notification.parent, notification.delay);
			}
		}

		/// <summary>
		/// Reusable handles keyed by clip name, all parented under cachedAudioParent.
		/// </summary>
		private Dictionary<string, List<AudioSourceHandle>> cachedAudioHandles;
		private Transform cachedAudioParent;

		/// <summary>
		/// Keyed by mixer asset name. It stays null until LoadAndCacheAudioMixers runs and fills up
		/// as each load completes.
		/// </summary>
		private Dictionary<string, MixerParameterControl> mixerParameterControls;

		private void InitialiseCache() {
			this.WipeCache();
		}

		/// <summary>
		/// Replaces the cache dictionary and its parent object, so handles cached earlier are no
		/// longer reachable through PlayCachedClip.
		/// </summary>
		public void WipeCache() {
			this.cachedAudioHandles = new Dictionary<string, List<AudioSourceHandle>>();
			if(this.cachedAudioParent != null) {
				// Destroy old object
				UnityEngine.Object.Destroy(this.cachedAudioParent.gameObject);
			}
			this.cachedAudioParent = new GameObject("CachedAudio").transform;
			this.cachedAudioParent.parent = this.transform;
			this.cachedAudioParent.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Adds to any instances already cached for the clip, so calling this twice with 2 gives 4.
		/// The handles are built with playOnLoad false, so they configure their source but wait for
		/// PlayCachedClip. Unlike PlayAudioClip, this fills in no mixer group and does not track
		/// the handles in handles.
		/// </summary>
		public void CacheClip(AudioClipProperties properties, int numberOfInstances) {
			if(!this.cachedAudioHandles.ContainsKey(properties.clipName)) {
				this.cachedAudioHandles.Add(properties.clipName, new List<AudioSourceHandle>());
			}

			for(int i = 0; i < numberOfInstances; i++) {
				GameObject obj = new GameObject("CachedAudio_"+properties.clipName+"_"+i);
				obj.transform.parent = cachedAudioParent;
				AudioSourceHandle handle = AudioSourceHandle.Create(this.AssetManager, properties, obj, 0f, false);
				this.cachedAudioHandles[properties.clipName].Add(handle);
			}
		}

		/// <summary>
		/// Plays the first idle instance and returns it, or returns null when all are busy. For
		/// example, with three instances where the first two are playing, the third is used. Throws
		/// KeyNotFoundException for a clip that was never cached.
		/// </summary>
		public AudioSourceHandle PlayCachedClip(string clipName, float delay = 0f) {
			List<AudioSourceHandle> cachedHandles = this.cachedAudioHandles[clipName];
			for(int i = 0; i < cachedHandles.Count; i++) {
				if(!cachedHandles[i].IsPlaying) {
					cachedHandles[i].Play(delay);
					return cachedHandles[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Raised once for each mixer as it finishes loading; when the last one loads, it is raised
		/// after the stored mutes have been applied.
		/// </summary>
		public event Action<AudioMixer> OnMixerLoaded = null;

		/// <summary>
		/// Overridable list of mixers to load. It must include MasterMixerName, since mute handling
		/// and default routing look that mixer up.
		/// </summary>
		protected virtual string[] AudioMixerAssetNames {
			get {
				return new string[] { MasterMixerName };
			}
		}

		protected SceneInitialiser SceneInitialiser {
			get {
				return (SceneInitialiser)this.Initialiser;
			}
		}

		/// <summary>
		/// The scene initialiser's asset manager, which CacheClip uses; the AssetManager-based
		/// PlayAudioClip overloads use the assetManager field acquired in OnInitialise instead.
		/// </summary>
		private AssetManager AssetManager {
			get {
				return this.SceneInitialiser.AssetManager;
			}
		}

		/// <summary>
		/// Runs only the first time; later scene loads keep the mixers already wrapped. Each load
		/// completes on its own, so a counter shared by the callbacks waits for the last one before
		/// applying saved mutes. With the default single master mixer, the first completion brings
		/// the counter to 1, equal to the list length, and every muted category's volume parameter
		/// is set to -80. This is how mutes restored from PlayerPrefs reach a mixer that did not
		/// exist yet.
		/// </summary>
		private void LoadAndCacheAudioMixers(AssetManager.IHandle parentHandle) {
			if(this.mixerParameterControls == null) {
				this.mixerParameterControls = new Dictionary<string, MixerParameterControl>();
				int totalMixerControlsCreated = 0;

				foreach(string assetName in AudioMixerAssetNames) {
					DefaultAsynchronousOperation<AudioMixer> loadAudioMixerOperation = new DefaultAsynchronousOperation<AudioMixer>();

					loadAudioMixerOperation.completionAction += delegate (AudioMixer loadedAudioMixer) {
						this.mixerParameterControls.Add(assetName, new MixerParameterControl(loadedAudioMixer));

						totalMixerControlsCreated++;

						if(totalMixerControlsCreated == AudioMixerAssetNames.Length) {
							foreach(AudioCategory category in Enum.GetValues(typeof(AudioCategory))) {
								if(IsCategoryMuted(category)){
									string masterMixerVolume = this.GetMasterMixerVolumeParameterKey(category);
									SetMixerParameterFloat(MasterMixerName, masterMixerVolume, MixerMutedVolume);
								}
							}
						}

						if(this.OnMixerLoaded != null) {
							this.OnMixerLoaded(loadedAudioMixer);
						}
						
					};

					AssetManager.LoadAsset<AudioMixer>(assetName, loadAudioMixerOperation, parentHandle);
				}
			}
		}

		public void SetMixerParameterFloat(string mixerKey, string parameter, float floatValue) {
			this.mixerParameterControls[mixerKey].SetParameterValue(parameter, floatValue);
		}

		/// <summary>
		/// Hands the change to the mixer's MixerParameterControl, which OnUpdate advances every
		/// frame and which receives onComplete. Negative rates are rejected here.
		/// </summary>
		public void SetMixerParameterFloat(string mixerKey, string parameter, float floatValue, float transitionDeltaPerSecond, Action onComplete = null) {
			if (transitionDeltaPerSecond < 0)
			{
				throw new System.InvalidOperationException("Cannot transition audio mixer parameter with a delta speed of less than '0'. The value will not change. Mixer: " + mixerKey + ". Parameter: " + parameter);
			}
			this.mixerParameterControls[mixerKey].TransitionParameterFloat(parameter, floatValue, transitionDeltaPerSecond, onComplete);
		}

		/// <summary>
		/// The same onComplete is passed to every mixer, so it can run once per mixer.
		/// </summary>
		public void SetAllMixersParameterFloat(string parameter, float floatValue, float transitionDeltaPerSecond, Action onComplete = null) {
			foreach(string mixerKey in this.mixerParameterControls.Keys) {
				this.SetMixerParameterFloat(mixerKey, parameter, floatValue, transitionDeltaPerSecond, onComplete);
			}
		}

		private void UpdateMixerParameters() {
			if(this.mixerParameterControls == null) return;

			foreach(string mixerKey in this.mixerParameterControls.Keys) {
				this.mixerParameterControls[mixerKey].Update();
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException if the mixer has not finished loading.
		/// </summary>
		public AudioMixer GetMixer(string mixerName) {
			MixerParameterControl mixerParameterControl = this.mixerParameterControls[mixerName];
			return mixerParameterControl.AudioMixer;
		}

		/// <summary>
		/// FindMatchingGroups matches on the group path, so it can return several groups. Only a
		/// group whose name equals mixerGroupName exactly is accepted; otherwise this throws.
		/// </summary>
		public AudioMixerGroup GetMixerGroup(AudioMixer mixer, string mixerGroupName) {
			AudioMixerGroup[] mixerGroups = mixer.FindMatchingGroups(mixerGroupName);
			foreach(AudioMixerGroup mixerGroup in mixerGroups) {
				if(mixerGroup.name == mixerGroupName)
					return mixerGroup;
			}

			throw new ArgumentOutOfRangeException("mixerGroupName", "Cannot find mixer-group "+mixerGroupName);
		}

		public AudioMixerGroup GetMixerGroup(string mixerName, string mixerGroupName) {
			AudioMixer audioMixer = this.GetMixer(mixerName);
			return this.GetMixerGroup(audioMixer, mixerGroupName);
		}

		private string GetMasterMixerGroupName(AudioCategory category) {
			switch(category) {
			case AudioCategory.All:		return MasterMixerGroupName;
			case AudioCategory.Music:	return MasterMusicMixerGroupName;
			case AudioCategory.Sfx:		return MasterSfxMixerGroupName;
			}
			throw new ArgumentException("Invalid category="+category);
		}

		private AudioMixerGroup GetMasterMixerGroup(AudioCategory category) {
			string mixerGroupName = GetMasterMixerGroupName(category);
			return GetMixerGroup(MasterMixerName, mixerGroupName);
		}

		private string GetMasterMixerVolumeParameterKey(AudioCategory category) {
			switch(category) {
			case AudioCategory.All:		return MasterVolumeParameterKey;
			case AudioCategory.Music:	return MasterMusicVolumeParameterKey;
			case AudioCategory.Sfx:		return MasterSfxVolumeParameterKey;
			}
			throw new ArgumentException("Invalid category="+category);
		}

		/// <summary>
		/// Clip properties may name their own mixer; otherwise the master mixer is used.
		/// </summary>
		private AudioMixer GetSfxMixer(AudioClipProperties properties) {
			AudioMixer mixer = properties.audioMixer;
			if(mixer == null) {
				mixer = this.GetMixer(MasterMixerName);
			}
			return mixer;
		}

		/// <summary>
		/// A group set on the properties wins; otherwise the MasterSfx group of the chosen mixer is
		/// used.
		/// </summary>
		private AudioMixerGroup GetSfxMixerGroup(AudioClipProperties properties) {
			AudioMixer mixer = this.GetSfxMixer(properties);
			AudioMixerGroup mixerGroup = properties.audioMixerGroup;
			if(mixerGroup == null) {
				mixerGroup = this.GetMixerGroup(mixer, MasterSfxMixerGroupName);
			}			
			return mixerGroup;
		}

		/// <summary>
		/// Writes the resolved group back into properties before the handle is created, because the
		/// handle copies properties.audioMixerGroup onto its AudioSource. The handle is then
		/// tracked and is removed from handles on completion or cancel.
		/// </summary>
		private IAudioHandle CreateAudioHandle(AudioClipProperties properties, Func<IAudioHandle> createAudioHandle) {
			properties.audioMixerGroup = this.GetSfxMixerGroup(properties);

			IAudioHandle output = createAudioHandle();
			output.onCancel += OnHandleCancelled;
			output.onComplete += OnHandleCompleted;
			this.handles.Add(output);
			return output;
		}

		/// <summary>
		/// Without a parent, a new GameObject named after the clip is created to hold the
		/// AudioSource. The clip is taken straight from the given cache rather than loaded.
		/// </summary>
		public IAudioHandle PlayAudioClip(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, float delay = 0f) {
			GameObject parent = HierarchyHelper.CreateGameObject(properties.clipName);
			Func<IAudioHandle> createAudioHandle = delegate() { return AudioSourceHandle.Create(assetCacheQuerying, properties, parent, delay); };
			return this.CreateAudioHandle(properties, createAudioHandle);
		}

		public IAudioHandle PlayAudioClip(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, GameObject parent, float delay = 0f) {
			Func<IAudioHandle> createAudioHandle = delegate() { return AudioSourceHandle.Create(assetCacheQuerying, properties, parent, delay); };
			return this.CreateAudioHandle(properties, createAudioHandle);
		}

		public IAudioHandle PlayAudioClip(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, IComponentLocator parent, float delay = 0f) {
			Func<IAudioHandle> createAudioHandle = delegate() { return AudioSourceHandle.Create(assetCacheQuerying, properties, parent, delay); };
			return this.CreateAudioHandle(properties, createAudioHandle);
		}

		/// <summary>
		/// Loads the clip through the asset manager, so playback starts only after the asynchronous
		/// load completes.
		/// </summary>
		public IAudioHandle PlayAudioClip(AudioClipProperties properties, float delay = 0f) {
			GameObject parent = HierarchyHelper.CreateGameObject(properties.clipName);
			Func<IAudioHandle> createAudioHandle = delegate() { return AudioSourceHandle.Create(this.assetManager, properties, parent, delay); };
			return this.CreateAudioHandle(properties, createAudioHandle);
		}

		public IAudioHandle PlayAudioClip(AudioClipProperties properties, GameObject parent, float delay = 0f) {
			Func<IAudioHandle> createAudioHandle = delegate() { return AudioSourceHandle.Create(this.assetManager, properties, parent, delay); };
			return this.CreateAudioHandle(properties, createAudioHandle);
		}

		public IAudioHandle PlayAudioClip(AudioClipProperties properties, IComponentLocator parent, float delay = 0f) {
			Func<IAudioHandle> createAudioHandle = delegate() { return AudioSourceHandle.Create(this.assetManager, properties, parent, delay); };
			return this.CreateAudioHandle(properties, createAudioHandle);
		}

		protected GameObject MusicParentObject {
			get; private set;
		}

		/// <summary>
		/// Must run before any other music method. It creates one child object per track under a
		/// Music object and registers each track by clip name, with no handle yet. A duplicate clip
		/// name throws from Dictionary.Add. Calling it again replaces the registry and creates a
		/// new Music object.
		/// </summary>
		public void InitialiseMusic(IEnumerable<MusicAudioClipProperties> allMusicAudioClipProperties) {
			this.MusicParentObject = HierarchyHelper.CreateGameObject("Music");
			this.MusicParentObject.transform.parent = this.transform;
			this.musicSourceInfos = new Dictionary<string, MusicSourceInfo>();
			foreach(MusicAudioClipProperties properties in allMusicAudioClipProperties) {
				GameObject parent = HierarchyHelper.CreateGameObject(properties.clipName);
				parent.transform.parent = this.MusicParentObject.transform;
				MusicSourceInfo musicSourceInfo = new MusicSourceInfo() {
					sourceGameObject = parent,
					clipProperties = properties
				};
				this.musicSourceInfos.Add(properties.clipName, musicSourceInfo);
			}
		}

		/// <summary>
		/// A value type, so every read from musicSourceInfos is a copy, and changes must be written
		/// back.
		/// </summary>
		private struct MusicSourceInfo {
			public GameObject sourceGameObject;
			public MusicAudioClipProperties clipProperties;
			public IAudioHandle audioHandle;
		}

		/// <summary>
		/// audioHandle is null until the track has been played once, so this needs an earlier
		/// PlayMusic call.
		/// </summary>
		public bool IsMusicPlaying(string musicName) {
			return this.musicSourceInfos[musicName].audioHandle.IsPlaying;
		}

		private Dictionary<string, MusicSourceInfo> musicSourceInfos;

		/// <summary>
		/// Sets the loop flag on the track's clip properties, which the handle later copies onto
		/// its AudioSource.
		/// </summary>
		private MusicSourceInfo UpdateAndGetMusicSourceInfo(string musicName, bool loop) {
			MusicSourceInfo musicSourceInfo = this.musicSourceInfos[musicName];
			musicSourceInfo.clipProperties.looped = loop;
			return musicSourceInfo;
		}

		/// <summary>
		/// Stores the new handle back into the dictionary; without this write, the struct copy
		/// would be dropped and StopMusic would not find the handle. A previous handle for the same
		/// track is replaced here, not cancelled.
		/// </summary>
		private void PlayMusic(MusicSourceInfo musicSourceInfo) {
			musicSourceInfo.audioHandle = this.PlayAudioClip(musicSourceInfo.clipProperties, musicSourceInfo.sourceGameObject);
			this.musicSourceInfos[musicSourceInfo.clipProperties.clipName] = musicSourceInfo;
		}

		public void PlayMusic(string musicName, bool loop = true) {
			MusicSourceInfo musicSourceInfo = this.UpdateAndGetMusicSourceInfo(musicName, loop);
			this.PlayMusic(musicSourceInfo);
		}

		/// <summary>
		/// Starts a transition of the track's exposed volume parameter toward its regular value at
		/// the given rate, from wherever the parameter currently sits, then starts playback.
		/// </summary>
		public void PlayMusic(string musicName, float fadeDeltaPerSecond, bool loop = true) {
			MusicSourceInfo musicSourceInfo = this.UpdateAndGetMusicSourceInfo(musicName, loop);
			this.SetMixerParameterFloat(musicSourceInfo.clipProperties.AudioMixerKey, musicSourceInfo.clipProperties.exposedVolumeParameter, musicSourceInfo.clipProperties.regularVolumeValue, fadeDeltaPerSecond, null);
			this.PlayMusic(musicSourceInfo);
		}

		/// <summary>
		/// Snaps the parameter to fromVolume first so the fade begins from a known value, then
		/// defers to the fading overload.
		/// </summary>
		public void PlayMusic(string musicName, float fromVolume, float fadeDeltaPerSecond, bool loop = true) {
			MusicSourceInfo musicSourceInfo = this.UpdateAndGetMusicSourceInfo(musicName, loop);
			this.SetMixerParameterFloat(musicSourceInfo.clipProperties.AudioMixerKey, musicSourceInfo.clipProperties.exposedVolumeParameter, fromVolume);
			this.PlayMusic(musicName, fadeDeltaPerSecond, loop);
		}

		/// <summary>
		/// Cancelling stops the source and fires the handle's onCancel, which removes it from
		/// handles. A track that was never played is ignored.
		/// </summary>
		public void StopMusic(string musicName) {
			if(this.musicSourceInfos == null) {
				throw new UnassignedReferenceException("Trying to stop music: "+musicName+" but AudioManager.InitialiseMusic() has not been called yet");
			}
			MusicSourceInfo musicInfo = this.musicSourceInfos[musicName];
			if(musicInfo.audioHandle != null) {
				musicInfo.audioHandle.Cancel();
			}
		}

		/// <summary>
		/// Cancels only handles that are currently playing and skips excluded clip names.
		/// </summary>
		public virtual void StopAllMusic(List<string> excludeList = null) {
			if(this.musicSourceInfos == null) {
				throw new UnassignedReferenceException("Trying to stop all music but AudioManager.InitialiseMusic() has not been called yet");
			}

			foreach(MusicSourceInfo musicInfo in this.musicSourceInfos.Values) {
				if(musicInfo.audioHandle != null && musicInfo.audioHandle.IsPlaying == true) {
					if(excludeList == null || excludeList.Contains(musicInfo.clipProperties.clipName) == false) {
						musicInfo.audioHandle.Cancel();
					}
				}
			}
		}

		/// <summary>
		/// Fades every non-excluded track toward -80 at the given rate and stops it when that fade
		/// completes, whether or not it is playing. The copy into musicKey gives each stop callback
		/// its own track name.
		/// </summary>
		public void StopAllMusic(float fadeDeltaPerSecond = 0f, List<string> excludeList = null) {
			if(this.musicSourceInfos == null) {
				throw new UnassignedReferenceException("Trying to fade and stop all music but AudioManager.InitialiseMusic() has not been called yet");
			}
			foreach(string trackName in this.musicSourceInfos.Keys) {
				if(excludeList == null || excludeList.Contains(trackName) == false) {
					string musicKey = trackName;
					System.Action stopAction = delegate() {
						this.StopMusic(musicKey);
					};
					MusicAudioClipProperties clipProperties = this.musicSourceInfos[trackName].clipProperties;
					this.SetMixerParameterFloat(clipProperties.AudioMixerKey, clipProperties.exposedVolumeParameter, MixerMutedVolume, fadeDeltaPerSecond, stopAction);
				}
			}
		}

	}
}
