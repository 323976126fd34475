/*
 * Wraps an advert platform that a subclass creates through the abstract Activate and tears down
 * through Deactivate. Public Activate starts activation, and a callback reports the outcome later.
 * Success sets Activated and runs the queued activated actions. Failure sets Failed and drops
 * every pending activated and ready action. The manager becomes Ready only after RequestConsent or
 * UpdateConsent runs following a successful activation, and most advert methods return false or do
 * nothing before then. Separately, the advertising identifier is fetched on initialise and again
 * on each resume.
 */
using System;
using Locale = DallaVo.Locale;

namespace DallaVo.Utilities.Adverts
{
	public abstract partial class AdvertManager : Manager
	{
		#region Overrides

		protected abstract bool Activate(Action<bool> onActivated, out IAdvertPlatform advertPlatform);
		protected abstract void Deactivate(IAdvertPlatform advertPlatform);

		#endregion

		private IAdvertPlatform platform;
		public bool IdentifierReady { get; private set; }
		public bool IdentifierSupported { get; private set; }
		public bool TrackingEnabled { get; private set; }
		public string Identifier { get; private set; }

		public bool Available { get; private set; }
		public bool Failed { get; private set; }
		public bool Activated { get; private set; }
		public bool Ready { get; private set; }
		public int RequestCount { get; private set; }
		public bool GdprApplicable
		{
			get
			{ 
				// The platform's own answer takes priority, and the locale region flag is used
				// only when the platform reports null.
				if( !Activated ) throw new InvalidOperationException( "AdvertManager is not activated - unable to obtain GdprApplicable status" );
				return platform.GdprApplicable ?? Locale.GdprRegion;
			}
		}

		public bool BannerAdvertHidden { get; private set; }

		#region Actions

		public void RegisterIdentifierReadyAction( Action action )
		{
			// The action runs at once if the identifier is already known and also stays
			// subscribed, so it runs again after each later Refresh; this list is never cleared.
			if( IdentifierReady ) action();
			IdentifierReadyAction += action;
		}

		public void UnregisterIdentifierReadyAction( Action action )
		{
			IdentifierReadyAction -= action;
		}

		public void RegisterActivatedAction( Action action )
		{
			// The activated and failed outcomes exclude each other: once one is known,
			// registrations for the other are ignored, and registrations for the known one run
			// immediately instead of queueing.
			if( Failed ) return;
			if( Activated ) action();
			else ActivatedAction += action;
		}

		public void RegisterFailedAction( Action action )
		{
			if( Activated ) return;
			if( Failed ) action();
			else FailedAction += action;
		}

		public void RegisterReadyAction( Action action )
		{
			if( Failed ) return;
			if( Ready ) action();
			else ReadyAction += action;
		}

		private void SetReady()
		{
			// This guard makes ready actions fire at most once; clearing the list sends later
			// registrations down the immediate path in RegisterReadyAction.
			if( Ready ) return;
			Ready = true;
			ReadyAction?.Invoke();
			ReadyAction = null;
		}

		private event Action ActivatedAction;
		private event Action FailedAction;
		private event Action ReadyAction;
		private event Action IdentifierReadyAction;

		#endregion

		#region Event

		public event Action<AdType, bool> OnAdvertAvailable;
		
		#endregion

		public bool Activate( Action onComplete, Action onFailed )
		{

			// Available only says whether the subclass obtained a platform; the result callback
			// may run later or during this call. onComplete waits for Ready, so it also needs a
			// consent call.
			Available = Activate( result =>
			{
				if( result )
				{
					Activated = true;
					ActivatedAction?.Invoke();
					ActivatedAction = null;
					if( onComplete != null ) RegisterReadyAction( onComplete );
				}
				else
				{
					Failed = true;
					FailedAction?.Invoke();
					FailedAction = null;
					// Pending ready and activated actions are discarded because neither can fire
					// after failure.
					ReadyAction = null;
					ActivatedAction = null;
					onFailed?.Invoke();
				}
			}, out platform );

			if( Available )
			{
				platform.AvailabilityEvent += OnAvailabilty;
			}

			return Available;
		}

		private void OnAvailabilty( AdType adType, bool available )
		{
			OnAdvertAvailable?.Invoke( adType, available );
		}

		protected override void OnInitialise()
		{
			base.OnInitialise();
			Refresh();
		}

		protected override void OnShutdown()
		{
			if( Available ) Deactivate( platform );
			base.OnShutdown();
		}

		protected virtual void Update()
		{
			if( this.platform != null ) this.platform.Update();
		}

		private void SetIdentifier( string id, bool tracking )
		{
			Identifier = id;
			TrackingEnabled = tracking;
			IdentifierReady = true;
			IdentifierReadyAction?.Invoke();
		}

		private void Refresh()
		{
			IdentifierReady = false;
			// The error argument is ignored. When async requests are unsupported, the identifier
			// is set to null with tracking off, so IdentifierReady becomes true either way.
			IdentifierSupported = UnityEngine.Application.RequestAdvertisingIdentifierAsync(
				( id, tracking, error ) => { SetIdentifier( id, tracking ); } );
			if( !IdentifierSupported ) SetIdentifier( null, false );
		}

		protected override void OnPause( bool paused )
		{
			base.OnPause( paused );
			if( !paused ) Refresh();
			if( this.Activated ) this.platform.OnApplicationPause( paused );
		}

		public bool RequestAdvert( AdType type, Action onComplete = null, Action<string> onFailed = null )
		{
			if( CanRequestAdvert( type ) )
			{
				// RequestCount tracks in-flight requests: it is raised before the call and lowered
				// in whichever callback the platform invokes.
				RequestCount++;
				platform.RequestAd( type,
					() =>
					{
						RequestCount--;
						// A banner that finishes loading while not hidden is explicitly shown,
						// which keeps it in line with BannerAdvertHidden.
						if( type == AdType.Banner && !BannerAdvertHidden ) platform.HideAd( AdType.Banner, false );
						onComplete?.Invoke();
					},
					errorMessage =>
					{
						RequestCount--;
						onFailed?.Invoke( errorMessage );
					} );
				return true;
			}

			return false;
		}

		#region Adverts

		public void RequestConsent()
		{
			if( !Available ) throw new InvalidOperationException( "RequestConsent should not be called before Activate()" );
			if( Ready ) throw new InvalidOperationException( "RequestConsent cannot be called after the manager is ready" );

			// Waits for activation, then marks Ready when the platform's consent flow calls
			// SetReady.
			RegisterActivatedAction( () => { platform.RequestGdprConsent( SetReady ); } );
		}

		public void UpdateConsent( bool ageConfirmed, bool consentGiven )
		{
			if( !Available ) throw new InvalidOperationException( "UpdateConsent should not be called before Activate()" );

			RegisterActivatedAction( () =>
			{
				// if gdpr not applicable then ignore, otherwise
				// enforce age limit and give consent status of our supplied arguments
				var nonGdprRegion = !GdprApplicable;
				// Outside a GDPR region both flags become true whatever is passed. Inside one,
				// UpdateConsent(false, true) stores age false and consent true. A repeat call
				// after Ready still re-applies the flags, and SetReady then does nothing.
				platform.GdprAgeConfirmed = nonGdprRegion || ageConfirmed;
				platform.GdprConsentGiven = nonGdprRegion || consentGiven;
				SetReady();
			} );
		}

		public bool CanRequestAdvert( AdType type )
		{
			// A type can be requested only when none of it is requested, loaded, displaying or
			// hiding, so duplicate requests are refused.
			return
				Ready &&
				platform.IsAdOfTypeSupported( type ) &&
				!platform.IsAdOfTypeRequested( type ) &&
				!platform.HasAdOfType( type ) &&
				!platform.DisplayingAdOfType( type ) &&
				!platform.HidingAdOfType( type );
		}

		public bool HasAdvert( AdType adType )
		{
			return Ready && platform.IsAdOfTypeSupported( adType ) && platform.HasAdOfType( adType );
		}

		public bool AdvertCapped( AdType adType, string placement = null, Action onUncapped = null )
		{
			// Before Ready this reports uncapped and calls onUncapped straight away; after that,
			// the platform decides and may call onUncapped later.
			if( !Ready )
			{
				onUncapped?.Invoke();
				return false;
			}

			var delayed = false;
			var capped = platform.IsAdOfTypeCapped( adType, placement, () =>
			{
				onUncapped?.Invoke();
			} );
			delayed = true;
			return capped;
		}

		public bool RequestingAdvert( AdType adType )
		{
			return Ready && platform.IsAdOfTypeSupported( adType ) && platform.IsAdOfTypeRequested( adType );
		}

		public bool DisplayAdvert( AdType adType, Action completeAction, Action cancelledAction, Action<string> failedAction,
			Action<string, double> rewardGiven = null, string placement = null )
		{
			// Returns false without calling any of the callbacks when no loaded advert of that
			// type exists.
			if( !HasAdvert( adType ) ) return false;
			platform.DisplayAd( adType, completeAction, cancelledAction, failedAction, rewardGiven, placement );
			return true;
		}

		public void HideBannerAdvert( bool hide = true )
		{
			if( !Ready || BannerAdvertHidden == hide ) return;

			// Unhiding requests a new banner. If one is already loaded or showing,
			// CanRequestAdvert refuses the request, and the existing banner is shown through
			// HideAd below.
			if( !hide ) RequestAdvert( AdType.Banner );
			if( platform.DisplayingAdOfType( AdType.Banner ) )
				platform.HideAd( AdType.Banner, hide );
			// The flag is stored even when no banner is displaying, so a banner that finishes
			// loading later through RequestAdvert honours it.
			BannerAdvertHidden = hide;
		}

		public void SetBannerPosition( BannerPosition bannerPosition )
		{
			// Positions set before Ready are dropped, not kept for later.
			if( Ready ) platform.BannerPosition = bannerPosition;
		}

		#endregion
	}
}
