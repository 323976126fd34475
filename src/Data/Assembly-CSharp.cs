/// <summary>
/// Collects the shared contracts the rest of the game codes against: interfaces for damage, input,
/// pickups, timed bonuses, asynchronous and network operations, camera, audio, GUI, state machines,
/// notifications and timing, plus enums that give states and options fixed integer values. Nothing
/// here holds state or logic, so behaviour comes entirely from implementers, and callers depend
/// only on these members. Contracts layer on each other: IAsyncExecutor joins the completion,
/// failure and cancellation callbacks with IHandle's Cancel, and ITimer and IAudioHandle extend
/// IHandle too. Enum members without an explicit value count up from zero, so inserting or
/// reordering members shifts the integers behind later ones.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// A const is copied into every calling assembly at compile time, so changing the value means
	/// rebuilding those callers too.
	/// </summary>
	public const string leaderboard_high_score = "";
}
public interface IDamageable
{
	/// <summary>
	/// The contract puts no range on amount, so any handling of zero or negative damage belongs to
	/// the implementer.
	/// </summary>
	void TakeDamage(float amount);
	/// <summary>
	/// Only the origin is passed, and no direction or strength is part of this contract.
	/// </summary>
	void Throw(UnityEngine.Vector3 fromPosition);

}
public interface IInputHandlerManager
{
	bool IsHandlingInput();

	/// <summary>
	/// Narrows the parameterless check to a single pointer, so the two overloads can give different
	/// answers while several pointers are active.
	/// </summary>
	bool IsHandlingInput(int pointerId);
}
public interface IPickupable
{
	void Pickup();
}
public interface ITimedBonus
{
	/// <summary>
	/// The time unit, and whether a repeated call replaces or extends the bonus, are not fixed by
	/// this contract.
	/// </summary>
	void SetTimedBonus(float time);

	void InitializeTimedBonus();

	void EndTimedBonus();
}
public enum IronSourceBannerPosition
{
	/// <summary>
	/// TOP is set to 1, so BOTTOM takes 2 and no member has the value 0; a default-initialised
	/// field of this type therefore matches neither name.
	/// </summary>
	TOP = 1,
	BOTTOM
}
public interface SingularDeferredDeepLinkHandler
{
	void OnDeferredDeepLink(string deepLink);

}
public interface SingularLinkHandler
{
	/// <summary>
	/// Receives a resolved SingularLinkParams object, whereas OnDeferredDeepLink gets the link only
	/// as a raw string.
	/// </summary>
	void OnSingularLinkResolved(SingularLinkParams linkParams);
}
namespace Data
{
	public interface IDataKey
	{
		string id { get; }
	}
	/// <summary>
	/// It has the same single id member as IDataKey, so the two interfaces are told apart by type
	/// alone.
	/// </summary>
	public interface IDataStorageNode
	{
		string id { get; }
	}
}
namespace Game
{
	public enum GameState
	{
		/// <summary>
		/// Idle is the zero value, so a GameState field that is never assigned reads as Idle.
		/// </summary>
		Idle,
		MidGame,
		EndGame
	}

}
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		/// <summary>
		/// Undefined is the zero member in each of these enums, so an unset field reads as
		/// Undefined and not as a real value.
		/// </summary>
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}


	public enum GAGender
	{
		Undefined,
		/// <summary>
		/// The lowercase names mean ToString() yields exactly "male" and "female".
		/// </summary>
		male,
		female
	}

	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}

	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}
}
namespace MetaGame
{
	public enum CurrencyId
	{
		/// <summary>
		/// Coins is the only member and has the value 0, so a default CurrencyId is Coins.
		/// </summary>
		Coins
	}

	public interface IMetaGameManager
	{
		Template.IncrementalGameTemplateInitialiser Initialiser { get; }
		/// <summary>
		/// The caller normalises the rating before the call, and the mini-game's upgrade state
		/// comes back as UpgradeLevels.
		/// </summary>
		UpgradeLevels StartMiniGame(float shotRatingNormalised);

		void UpdateCurrentScore(int score);

		/// <summary>
		/// The amount is a long, while scores throughout this interface are int, so currency values
		/// beyond the int range still fit this call.
		/// </summary>
		void CollectMiniGameCurrency(long value, CurrencyId currency);
		/// <summary>
		/// Because parameters is a params array, a call with no extra arguments passes an empty
		/// array; an explicit null can still arrive.
		/// </summary>
		void EndMiniGame(int finalScore, int localMultiplier = 1, params LogParameter[] parameters);
		string GetRatingString(float rating);
		int GetHighScore();
		int GetPlayerLevel();
		int GetTotalPlays();
		/// <summary>
		/// Returns a float, while the high score and current score are int, so comparing them mixes
		/// the two types.
		/// </summary>
		float GetTargetScore();
	}
	/// <summary>
	/// As a struct it is copied on assignment, and all five int fields start at 0 when it is
	/// created with new or default.
	/// </summary>
	public struct LevelUpInfo
	{
		public int level;
		public int upgrade0PercentIncrement;
		public int currencyPercentIncrement;
		public int currentUpgrade0Bonus;
		public int currentCurrencyBonus;
	}
	public enum UpgradeId
	{
		Upgrade0,
		Upgrade1,
		Upgrade2
	}
}
namespace DallaVo
{

	// Interface Type
	public interface IAsynchronousOperation : IAsynchronousOperationFailure
	{
		/// <summary>
		/// Completion carries no result here; the generic form below passes a TData value instead.
		/// </summary>
		void OnComplete();
	}

	// Interface Type
	public interface IAsynchronousOperationFailure
	{
		/// <summary>
		/// Failures are split three ways: an IError the operation reports, a thrown Exception, and
		/// a separate cancellation call.
		/// </summary>
		void OnFailed(IError error);

		void OnException(System.Exception exception);

		void OnCancel();
	}

	// Interface Type
	public interface IAsynchronousOperation<TData> : IAsynchronousOperationFailure
	{
		void OnComplete(TData data);
	}

	// Interface Type
	public interface IError
	{
		/// <summary>
		/// Each error logs itself, so a failure callback can report an IError without knowing its
		/// concrete type.
		/// </summary>
		void Log();
	}

	// Interface Type
	public interface IHandle
	{
		/// <summary>
		/// The bool result lets a caller detect a cancel that did not take effect.
		/// </summary>
		bool Cancel();
	}

	// Interface Type
	public interface IManaged : System.IDisposable
	{
		DallaVo.Hierarchy.Initialiser Initialiser { get; }
	}

	// Interface Type
	public interface IManaged<TManager> : IManaged, System.IDisposable
	{
		TManager Manager { get; }

		void OnInitialise(TManager ownerManager);

		/// <summary>
		/// OnShutdown is separate from the Dispose inherited through IManaged, so shutdown and
		/// disposal are distinct calls in this contract.
		/// </summary>
		void OnShutdown();
	}

	// Interface Type
	public interface ITouchableBehaviour
	{
		void OnTouched();
	}

	// Interface Type
	public interface ITouchableBehaviourExtended
	{
		/// <summary>
		/// Unlike ITouchableBehaviour, this contract passes a TouchableBehaviourData argument with
		/// the touch.
		/// </summary>
		void OnTouched(TouchableBehaviourData data);
	}

	namespace Analytics
	{

		// Interface Type
		public interface IAnalyticsController
		{
			/// <summary>
			/// The session timeout is an int whose unit this contract does not state.
			/// </summary>
			void SetupController(AnalyticsManager ownerManager, int sessionTimeout);

			void SetPlayerId(string id);

			void SetExperiment(string experiment);

			void Activate();

			void Deactivate();

			void LogCustomEvent(string eventName, System.Collections.Generic.Dictionary<string, object> eventData);

			/// <summary>
			/// transactionId and payload default to null, so implementers must accept a call that
			/// supplies neither; decimal keeps base-10 prices free of binary rounding.
			/// </summary>
			void LogTransaction(string productId, decimal price, string currency, string transactionId = null, string payload = null);
		}

	}
	namespace AssetManagement
	{

		// Interface Type
		public interface IAssetCacheQuerying
		{
			bool Contains(string assetName);

			TAsset GetAsset<TAsset>(string assetName) where TAsset : UnityEngine.Object;

			/// <summary>
			/// The Try forms report a missing name through their bool result, so callers need not
			/// rely on what the plain getters do in that case.
			/// </summary>
			bool TryGetAsset<TAsset>(string assetName, out TAsset asset) where TAsset : UnityEngine.Object;

			TComponent GetComponent<TComponent>(string assetName) where TComponent : UnityEngine.Component;

			bool TryGetComponent<TComponent>(string assetName, out TComponent component) where TComponent : UnityEngine.Component;
		}

	}
	namespace AudioManagement
	{

		// Interface Type
		public interface IAudioHandle : IHandle
		{
			/// <summary>
			/// Handlers receive the handle itself, so one handler can serve many sounds and tell
			/// them apart.
			/// </summary>
			event System.Action<IAudioHandle> onCancel;

			event System.Action<IAudioHandle> onComplete;

			void Play(float delay);

			bool IsPlaying { get; }
		}

	}
	namespace CameraManagement
	{

		// Interface Type
		public interface IAnimatableCameraProxy : DallaVo.Pattern.IProxy
		{
			/// <summary>
			/// The property is write-only, so callers can swap the animator controller but never
			/// read it back.
			/// </summary>
			UnityEngine.RuntimeAnimatorController runtimeAnimatorController { set; }

			/// <summary>
			/// The overloads cover trigger, bool, float and int animator parameters, all addressed
			/// by an int id.
			/// </summary>
			void SetAnimationTrigger(int id);

			void SetAnimationValue(int id, bool value);

			void SetAnimationValue(int id, float value);

			void SetAnimationValue(int id, int value);
		}

		// Interface Type
		public interface ICameraControlProxy : ICameraProxy, DallaVo.Pattern.IProxy
		{
			void UpdateCamera(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation);

			/// <summary>
			/// Same as the overload above, but it also sets the field of view in the same call.
			/// </summary>
			void UpdateCamera(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, DallaVo.Maths.Angle fieldOfView);
		}

		// Interface Type
		public interface ICameraProxy : DallaVo.Pattern.IProxy
		{
			UnityEngine.Camera cameraComponent { get; }

			UnityEngine.Vector3 cameraPosition { get; }

			UnityEngine.Quaternion cameraRotation { get; }

			DallaVo.Maths.Angle cameraFieldOfView { get; }

			void CopyFromCamera(UnityEngine.Camera otherCamera);

			UnityEngine.Vector3 WorldToViewportPoint(UnityEngine.Vector3 worldSpace);

			UnityEngine.Vector3 ViewportToWorldPoint(UnityEngine.Vector3 viewportSpace);

			UnityEngine.Vector3 WorldSpaceToLocalSpace(UnityEngine.Vector3 worldSpace);

			UnityEngine.Vector3 LocalSpaceToWorldSpace(UnityEngine.Vector3 localSpace);

			UnityEngine.Vector3 WorldSpaceToScreenSpace(UnityEngine.Vector3 worldSpace);

			UnityEngine.Vector3 ScreenSpaceToWorldSpace(UnityEngine.Vector3 screenSpace);

			/// <summary>
			/// These overloads sit beside the Vector3 ones, so the argument type alone chooses
			/// which conversion runs.
			/// </summary>
			DallaVo.Maths.Normal WorldSpaceToLocalSpace(DallaVo.Maths.Normal worldSpace);

			DallaVo.Maths.Normal LocalSpaceToWorldSpace(DallaVo.Maths.Normal localSpace);

			/// <summary>
			/// Takes a Vector2, unlike the other screen-space conversions, which use Vector3.
			/// </summary>
			UnityEngine.Ray ScreenPointToRay(UnityEngine.Vector2 screenSpace);
		}

		// Interface Type
		public interface ISphericalCameraControlProxy : DallaVo.CameraManagement.ICameraControlProxy, DallaVo.CameraManagement.ICameraProxy, DallaVo.Pattern.IProxy
		{
			/// <summary>
			/// Places the camera by a pivot, a look direction and a sphere radius, not by a direct
			/// position and rotation.
			/// </summary>
			void UpdateCamera(UnityEngine.Vector3 pivotPosition, DallaVo.Maths.Normal lookAtDirection, float sphereRadius);

			void UpdateCamera(UnityEngine.Vector3 pivotPosition, DallaVo.Maths.Normal lookAtDirection, float sphereRadius, DallaVo.Maths.Angle fieldOfview);
		}
	}
	namespace Execution
	{

		// Interface Type
		public interface IAsyncExecutor : IAsynchronousOperation, IAsynchronousOperationFailure, IHandle
		{
			bool IsExecuting { get; }
		}

		// Interface Type
		public interface IAsyncExecutorCallbacks<TExecutor> where TExecutor : IAsyncExecutor
		{
			/// <summary>
			/// The events are typed on TExecutor, so handlers get the concrete executor without a
			/// cast.
			/// </summary>
			event System.Action<TExecutor> onCancel;

			event System.Action<TExecutor> onComplete;

			event System.Action<TExecutor, IError> onFailed;

			event System.Action<TExecutor, System.Exception> onException;
		}

		// Interface Type
		public interface IExecutable
		{
			void Execute();
		}

		// Delegate Type
		public delegate UpdateState UpdateDelegate();

		public enum UpdateState : int
		{
			Updating,
			Finished,
		}

		public enum UpdateType : int
		{
			/// <summary>
			/// The members share their names with Unity's three MonoBehaviour update callbacks.
			/// </summary>
			Update,
			LateUpdate,
			FixedUpdate,
		}
	}
	namespace Gui
	{

		// Interface Type
		public interface IGuiElement
		{
			bool enabled { get; set; }

			UnityEngine.Rect CalculateBounds(DallaVo.Gui.IGuiPositioning positioning);

			DallaVo.Gui.GuiPadding padding { get; }

			DallaVo.Gui.GuiAlignment alignment { get; }

			/// <summary>
			/// Returns a bool where callers might expect void, so rendering reports an outcome back
			/// to its caller.
			/// </summary>
			bool Render(UnityEngine.Rect position);
		}

		// Interface Type
		public interface IGuiElementGroup : DallaVo.Gui.IGuiElement
		{
			/// <summary>
			/// A group is itself an IGuiElement, so groups can nest inside other groups.
			/// </summary>
			void AddElement(DallaVo.Gui.IGuiElement element);
		}

		// Interface Type
		public interface IGuiPositioning
		{
			UnityEngine.Rect position { get; }

			void MoveHorizontal(float delta);

			void MoveVertical(float delta);

			void Move(UnityEngine.Vector2 delta);

			void Move(float deltaX, float deltaY);
		}
	}
	namespace Helper
	{

		// Interface Type
		public interface IPerformanceCounterHandle : IHandle, System.IDisposable
		{
			string fullName { get; }

			/// <summary>
			/// The handle is IDisposable as well as cancellable, so a using block can end its
			/// measurement.
			/// </summary>
			System.TimeSpan duration { get; }
		}
	}
	namespace Hierarchy
	{

		// Interface Type
		public interface IComponentLocator : IMutableLocator, ILocator
		{
			UnityEngine.GameObject InstantiateChild(UnityEngine.GameObject prefab);

			UnityEngine.GameObject InstantiateChild(UnityEngine.GameObject prefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation);

			TComponent AcquireComponent<TComponent>() where TComponent : UnityEngine.Component;

			void LinkChild(UnityEngine.Transform childTransform);
		}

		// Interface Type
		public interface IInitialiser
		{
			/// <summary>
			/// The new() constraint means every manager type has a public parameterless
			/// constructor; TryGetManager reports an absent manager through its bool.
			/// </summary>
			TManager GetManager<TManager>() where TManager : DallaVo.BaseManager, new();

			bool TryGetManager<TManager>(out TManager manager) where TManager : DallaVo.BaseManager, new();
		}

		// Interface Type
		public interface ILocator
		{
			UnityEngine.Vector3 position { get; }

			UnityEngine.Quaternion rotation { get; }

			UnityEngine.Vector3 scale { get; }

			DallaVo.Maths.Normal forward { get; }
		}

		// Interface Type
		public interface IMutableLocator : ILocator
		{
			/// <summary>
			/// These members hide the ILocator getters with settable versions, so through an
			/// ILocator reference only reading is possible.
			/// </summary>
			new UnityEngine.Vector3 position { get; set; }

			new UnityEngine.Quaternion rotation { get; set; }

			new UnityEngine.Vector3 scale { get; set; }
		}
	}
	namespace IdleCastle.Enums
	{
		public enum Faction
		{
			Humans,
			Undead
		}

		public enum Hand
		{
			Left,
			Right
		}

	}
	namespace Io.Path
	{

		// Interface Type
		public interface IPathManipulation<TPath> where TPath : DallaVo.Io.Path.BasePath
		{
			/// <summary>
			/// Each method returns TPath, so chained calls keep the concrete path type.
			/// </summary>
			TPath Append(DallaVo.Io.Path.BaseRelativePath pathToAppend);

			TPath AppendRelativePath(string pathStringToAppend);

			TPath CreateTemporary();

			TPath GetDirectory();
		}
	}
	namespace Json
	{
		public enum JsonTypeHandling : int
		{
			/// <summary>
			/// Off is the zero value, so an unset JsonTypeHandling reads as Off.
			/// </summary>
			Off,
			Auto,
			On
		}

	}
	namespace LocalNotifications
	{

		// Interface Type
		public interface ILocalNotificationServices
		{
			/// <summary>
			/// Completion is signalled through onComplete and not by returning, so the other calls
			/// may be made before setup has finished.
			/// </summary>
			void Initialise(LocalNotificationManager manager, System.Action onComplete);

			void Shutdown();

			void CancelAllLocalNotifications();

			void CancelLocalNotification(int notificationId);

			void ScheduleLocalNotification(LocalNotification notification);

			DallaVo.LocalNotifications.NotificationsEnabledState NotificationsEnabled { get; }
		}

		public enum NotificationsEnabledState
		{
			/// <summary>
			/// Unknown is the zero value, so it is what a default NotificationsEnabledState reads
			/// as.
			/// </summary>
			Unknown,
			Enabled,
			Disabled
		}
	}
	namespace Localisation
	{

		// Interface Type
		public interface ILocalisationConverter
		{
			string LanguageCode { get; }

			string ConvertLocalisationText(string key);
		}
	}
	namespace Maths
	{

		// Interface Type
		public interface IFixedPoint
		{
			float ToFloat();

			double ToDouble();
		}

		// Interface Type
		public interface IInterpolationTime : System.IComparable
		{
			/// <summary>
			/// The IComparable base lets times be ordered, and the result's normalisedValue
			/// expresses currentTime relative to this time and endTime.
			/// </summary>
			INormalisedTime CreateNormalisedTime(IInterpolationTime endTime, IInterpolationTime currentTime);
		}

		// Interface Type
		public interface IInterpolation<TTime, TData> where TTime : IInterpolationTime
		{
			event System.Action<TTime, TData> onUpdate;

			TData currentData { get; }

			void Reset(TTime time, TData data);

			void AddDataPoint(TTime time, TData data);

			void ResetErrorCorrection(TTime errorCorrectionTime);

			void CalculateInterpolatedData(TTime time);
		}

		// Interface Type
		public interface IInterpolatorErrorCorrection<TTime, TData> where TTime : IInterpolationTime
		{
			bool isEnabled { get; }

			/// <summary>
			/// Takes both interpolated and corrected data at a start time, so Apply can work from
			/// the gap between the two.
			/// </summary>
			void Reset(TTime startTime, TData interpolatedData, TData correctedData);

			TData Apply(TTime currentTime, TData currentData);
		}

		// Interface Type
		public interface IInterpolator<TTime, TData> where TTime : IInterpolationTime
		{
			void Reset(TTime initialTime, TData initialData);

			void AddDataPoint(TTime time, TData data);

			TData Interpolate(TTime time);
		}

		// Interface Type
		public interface ILiteralNumeric<TType>
		{
			TType value { get; }
		}

		// Interface Type
		public interface INormalisedTime
		{
			float normalisedValue { get; }
		}
	}
	namespace Networking
	{

		// Interface Type
		public interface INetworkOperationCommon<TStatus>
		{
			/// <summary>
			/// Adds OnIncomplete and OnTimeout, and repeats OnFailed, OnException and OnCancel
			/// rather than inheriting IAsynchronousOperationFailure.
			/// </summary>
			void OnIncomplete(TStatus status);

			void OnTimeout();

			void OnFailed(IError error);

			void OnException(System.Exception exception);

			void OnCancel();
		}

		// Interface Type
		public interface INetworkOperation<TStatus> : INetworkOperationCommon<TStatus>
		{
			void OnComplete(TStatus status);
		}

		// Interface Type
		public interface INetworkOperation<TStatus, TData> : INetworkOperationCommon<TStatus>
		{
			void OnComplete(TStatus status, TData data);
		}

		// Interface Type
		public interface ISession
		{
			/// <summary>
			/// ISession does not inherit ISessionSender, so an ISession goes where an
			/// ISessionSender is expected only if its class implements both.
			/// </summary>
			void Close();

			void SendMessage(ISessionMessage message);

			void SendMessage(ISessionMessage message, SessionResponseOperation operation);

			/// <summary>
			/// The new() constraint means each response type has a public parameterless constructor
			/// available to implementers.
			/// </summary>
			void SendMessageReceiveResponse<TResponse>(ISessionMessage message, SessionResponseOperation operation) where TResponse : ISessionMessageResponse, new();
		}

		// Interface Type
		public interface ISessionSender
		{
			void SendMessage(ISessionMessage message);

			void SendMessage(ISessionMessage message, SessionResponseOperation operation);

			void SendMessageReceiveResponse<TResponse>(ISessionMessage message, SessionResponseOperation operation) where TResponse : ISessionMessageResponse, new();
		}

		// Interface Type
		public interface ITransportResponse
		{
			int StatusCodeValue { get; }

			string ErrorCode { get; }
		}
	}
	namespace NotificationManagement
	{

		// Interface Type
		public interface INotificationListenerComplete : INotificationListenerPredicate, INotificationListenerSimple, INotificationListener
		{
			bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification;

			/// <summary>
			/// The listener object identifies the registration, so the same reference must be
			/// passed to Listen and later to the stop and query calls.
			/// </summary>
			void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification;
		}

		// Interface Type
		public interface INotificationListenerPredicate : INotificationListenerSimple, INotificationListener
		{
			void Listen<TNotification>(INotificationListener listener, System.Action<TNotification> action, System.Predicate<TNotification> predicate) where TNotification : INotification;

			/// <summary>
			/// The action may take a more derived type than the predicate, since
			/// TActionNotification must inherit TPredicateNotification.
			/// </summary>
			void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, System.Action<TActionNotification> action, System.Predicate<TPredicateNotification> predicate) where TActionNotification : TPredicateNotification where TPredicateNotification : INotification;
		}

		// Interface Type
		public interface INotificationListenerSimple : INotificationListener
		{
			void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger) where TNotification : INotification;

			void Listen<TNotification>(INotificationListener listener, System.Action<TNotification> action) where TNotification : INotification;

			void StopListener(INotificationListener listener);
		}

		// Interface Type
		public interface INotificationTrigger
		{
			/// <summary>
			/// Each trigger carries an int priority next to its Invoke method.
			/// </summary>
			int priority { get; }

			void Invoke(INotification notification);
		}

		// Interface Type
		public interface INotifier
		{
			void Trigger(INotification notification);
		}
	}
	namespace Onboarding
	{

		// Interface Type
		public interface IOnboardingObjectLocator
		{
			string Id { get; }

			TComponent GetLinkedComponent<TComponent>() where TComponent : UnityEngine.Component;

			UnityEngine.GameObject GetLinkedGameObject();

			UnityEngine.Transform GetLinkedTransform();
		}
	}
	namespace Pattern
	{

		// Interface Type
		public interface IController : System.IDisposable
		{
			bool isInitialised { get; }

			event System.Action<IController> onInitialisationComplete;

			void Reset();
		}

		// Interface Type
		public interface IReferenceCount
		{
			/// <summary>
			/// The current count is exposed alongside Acquire and Release, so callers can inspect
			/// it between calls.
			/// </summary>
			int referenceCount { get; }

			void Acquire();

			void Release();
		}
	}
	namespace Reflection
	{

		// Interface Type
		public interface IReflectionTypeQuery
		{
			System.Type objectType { get; }

			DallaVo.Reflection.IReflectionTypeResult result { get; }
		}

		// Interface Type
		public interface IReflectionTypeResult
		{
			System.Type objectType { get; }

			System.Collections.Generic.IEnumerable<System.Reflection.FieldInfo> fields { get; }

			System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo> properties { get; }

			void ForeachField(System.Action<System.Reflection.FieldInfo> onField);

			void ForeachProperty(System.Action<System.Reflection.PropertyInfo> onProperty);
		}
	}
	namespace Social
	{

		// Interface Type
		public interface IDallaVoLocalUser : UnityEngine.SocialPlatforms.ILocalUser, UnityEngine.SocialPlatforms.IUserProfile, IDallaVoUserProfile
		{
			IDallaVoUserProfile[] GetFriends();
		}

		// Interface Type
		public interface IDallaVoUserProfile : UnityEngine.SocialPlatforms.IUserProfile
		{
			DallaVo.Social.SocialPlatform socialPlatform { get; }

			void Invite();
		}
	}
	namespace StateManagement
	{

		// Interface Type
		public interface IState : System.IDisposable
		{
			bool canBeInterruptedExternally { get; }

			void Enter();

			/// <summary>
			/// Returns an IState where callers might expect void, so a state can hand back the
			/// state the machine should take next.
			/// </summary>
			DallaVo.StateManagement.IState Update();

			void RenderGui();

			void Exit();
		}

		// Interface Type
		public interface IStateMachine<TState> : DallaVo.StateManagement.IStateMachine, System.IDisposable
		{
			/// <summary>
			/// Update and RenderGui are redeclared with new, hiding the base IStateMachine members,
			/// so which one runs depends on the reference type used.
			/// </summary>
			void RequestState(TState newState);

			bool hasPendingState { get; }

			new TState Update();

			new void RenderGui();
		}
	}
	namespace StatusManagement
	{

		// Interface Type
		public interface IStatusLogging
		{
			/// <summary>
			/// The value is typed as System.Object, so any type can be attached under a key.
			/// </summary>
			void SetKeyValue(string key, System.Object value);

			void Log(string message);

			void SetUserIdentifier(string userId);

			void SetUsername(string username);

			void SetUserEmailAddress(string emailAddress);
		}
	}
	namespace Timing
	{

		// Interface Type
		public interface IMonotonicTimeSynchronisation
		{
			MonotonicTime synchronisedMonotonicNow { get; }
		}

		// Interface Type
		public interface ITimer : DallaVo.IHandle
		{
			DallaVo.Timing.MonotonicTime expiryTime { get; }

			System.TimeSpan duration { get; }

			/// <summary>
			/// Exposes the expiry point, the full duration and the time remaining side by side, so
			/// callers need not compute one from the others.
			/// </summary>
			System.TimeSpan timeRemaining { get; }
		}

		// Interface Type
		public interface ITimerCallbacks<TTimer> where TTimer : DallaVo.Timing.ITimer
		{
			event System.Action<TTimer> onExpiry;

			event System.Action<TTimer> onCancel;
		}
	}
	namespace Timing.Timer
	{
		public enum TimerState
		{
			/// <summary>
			/// Updating is the zero value, so a default TimerState reads as Updating.
			/// </summary>
			Updating,
			Restarting,
			Finished,
		}

	}
	namespace Ui
	{

		// Interface Type
		public interface IUiDataStorageTextSubstitution
		{
			bool Assigned { get; }

			string AssignedText { get; }

			string SubstitutionIdentifier { get; }

			string Format(string originalText);

			/// <summary>
			/// Takes the localisation converter at initialisation, so the Assigned and AssignedText
			/// values can depend on the active language.
			/// </summary>
			void Initialise(DallaVo.Localisation.ILocalisationConverter localisationConverter);
		}

		// Interface Type
		public interface IUiLocator
		{
			string Id { get; }

			UnityEngine.Vector2 Position { get; }

			bool Active { get; }
		}
	}
	namespace Ui.UiAdjust
	{
		public enum UiAdjustDisplayType
		{
			/// <summary>
			/// None is the zero value, so a default UiAdjustDisplayType means no display
			/// adjustment.
			/// </summary>
			None,
			iPhoneX
		}

	}
	namespace UnityWrapper
	{

		// Interface Type
		internal interface IBehaviourEvents : IBehaviourWrapperEvents, IObjectWrapperEvents
		{
			/// <summary>
			/// The method name matches the Unity message sent when the application quits.
			/// </summary>
			void OnApplicationQuit();
		}
	}

}
