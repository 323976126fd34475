/*
 * Turns game, advert, store and notification activity into named analytics events with key/value
 * data, and sends all of them through the base class's LogCustomEvent. A persisted session count,
 * the first-launch time and an interstitial tally are kept in PlayerPrefs. The session count goes
 * up on each initialise and on each resume after more than 60 seconds in the background. A
 * per-session game count kept in memory links minigame start and completion events. Advert calls
 * follow a request, failed or loaded, started, served or clicked path; the timing and warnings for
 * it are tracked in three collections per ad type that OnInitialise creates, so it must run before
 * any advert logging. A successful fullscreen or rewarded advert show or click is reported as a
 * verbose np_ad_ event, a design event and monetisation events.
 */
using System;
using System.Collections.Generic;
using DallaVo.Analytics;
using DallaVo.LocalNotifications;
using DallaVo.NotificationManagement;
using DallaVo.Utilities.Adverts;
using UnityEngine;

namespace Template
{

/////////////////////////////////////////////////////////////////////////////////////////
public sealed class TemplateAnalyticsManager : AnalyticsManager
{
  /// <summary>
  /// Written into Continue_Reason by LogContinue through ToString, so renaming a member changes the
  /// logged value.
  /// </summary>
  public enum ContinueReason
  {
    Interval,
    Score,
    IntervalAndScore
  }

  public enum ContinueState
  {
    Offered,
    Claimed
  }

  public enum PromotionState 
  {
    Served,
    Clicked
  }

  /// <summary>
  /// Logged by LogResourceEvent through ToString, so the values sent are the member names "Sink"
  /// and "Source".
  /// </summary>
  public enum Flow 
  {
    Sink,
    Source
  }

  #region Constants

  /// <summary>
  /// Used as a prefix to build the PlayerPrefs keys below, so stored values such as
  /// "Analytics_First_Launch" do not share a name with the First_Launch event.
  /// </summary>
  const string AnalyticsKey = "Analytics";
  const string FirstLaunchKey = "First_Launch";
  const string SessionCountKey = "Session_Count";
  const string InterstitialCountKey = "Interstitial_Count";
  const string MinigameCompletedStateKey = "State";
  const string MinigameCompletedDescriptionKey = "Win_Reason";
  const string MinigameFailedDescriptionKey = "Death_Reason";

  /// <summary>
  /// Expands to "Analytics_First_Launch" and holds the first-launch time read back by
  /// SecondsSinceFirstLaunch.
  /// </summary>
  const string AnalyticsFirstLaunchKey = AnalyticsKey + "_" + FirstLaunchKey;
  /// <summary>
  /// Expands to "Analytics_Session_Count"; the persisted session counter is stored under this key.
  /// </summary>
  const string AnalyticsSessionCountKey = AnalyticsKey + "_" + SessionCountKey;
  /// <summary>
  /// Expands to "Analytics_Interstitial_Count"; the lifetime tally of successful interstitials is
  /// stored under this key.
  /// </summary>
  const string AnalyticsInterstitialCountKey = AnalyticsKey + "_" + InterstitialCountKey;
  
  const string ScoreKey = "Score";
  const string BouncesKey = "Bounces";
  const string LevelKey = "Level";
  const string HighScoreKey = "High_Score";
  const string TimeInMenuKey = "Time_In_Menu";
  const string EnvironmentKey = "Env_Level"; // Named to be compatible with old dashboards
  const string CurrencyKey = "Coins"; // Named to be compatible with old dashboards

  const string StartMinigameKey = "Start_MiniGame";
  const string MinigameCompletedKey = "MiniGame_Completed";
  const string TimeTakenKey = "Time_Taken";
  const string SessionGameCountKey = "Session_Game_Count";

  const string ContinueClaimedKey = "Continue_Claimed";
  const string ContinueOfferedKey = "Continue_Offered";
  const string ContinueReasonKey = "Continue_Reason";

  const string PromotionGameKey = "Promotion_Game";
  const string PromotionAssetIdKey = "Asset_Id";
  const string PromotionServedKey = "Promotion_Served";
  const string PromotionClickedKey = "Promotion_Clicked";

  const string GameBackgroundKey = "Game_Background";
  const string DeepLinkKey = "Deep_Link";
  
  const string LevelUpKey = "Level_Up"; // Only for incremental games

  const string SkillUpgradedKey = "Upgraded"; // Only for incremental games

  const string FreeUpgradeOfferedKey = "Upgrade_Offered"; // Only for incremental games
  const string FreeUpgradeClaimedKey = "Upgrade_Claimed"; // Only for incremental games

  const string MultiplierRewardOfferedKey = "Reward_Offered"; // Only for incremental games
  const string MultiplierRewardClaimedKey = "Reward_Claimed"; // Only for incremental games

  const string UrlKey = "URL";

  const string NotificationsEnabledStateChangeKey = "Notifications_Enabled_State";
  const string NotificationsEnabledStateKey = "Enabled_State";
  const string NotificationsEnabledFirstTimeKey = "Registering_For_First_Time";

  const string StreaksPageKey = "Streaks_Page";
  const string PromotionGameCountKey = "Promo_Games";
  const string PlayedGameCountKey = "Played_Games";
  const string StreakDaysKey = "Streak_Days";

  const string BonusOfferedKey = "Bonus_Offered";
  const string BonusAcceptedKey = "Bonus_Accepted";
  const string BonusDescriptionKey = "Bonus_Description";
    
  const string LevelStartKey = "Level_Start"; // Only for Progression-Based games
  const string LevelCompleteKey = "Level_Complete"; // Only for Progression-Based games
  const string SkipLevelRewardClaimedKey = "Skip_Level_Reward_Claimed"; // Only for Progression-Based games
  const string LevelCompleteRewardOfferedKey = "Level_Complete_Reward_Offered"; // Only for Progression-Based games
  const string LevelCompleteRewardClaimedKey = "Level_Complete_Reward_Claimed"; // Only for Progression-Based games

  const string ProductKey = "Product";
  const string ProductClassKey = "Product_Class";
  const string ProductClassRemainingKey = "Products_Left";
  const string PurchaseKey = "Purchase";
  const string StoreOpenedKey = "Store_Opened";
  
  const string PlacementKey = "Placement";
  const string ExperimentKey = "Experiment";

  const int SafeExperimentValueLength = 10;
    
  /// <summary>
  /// Combined with "_shown" or "_closed" by LogInterstitialBlocker to form the full event name.
  /// </summary>
  const string InterstitialBlockerKey = "np_ad_interstitial_blocker";
  
  const string GenericVerboseKey = "parameter";
  const string AdvertsEnabledVerboseKey = "ads_enabled";

  /// <summary>
  /// Prefix for every verbose advert event, which is built as np_ad_&lt;type&gt;_&lt;stage&gt;.
  /// </summary>
  const string AdvertServedVerboseKey = "np_ad";
  const string AdvertMessageKey = "message";
  const string AdvertPlacementKey = "placement";
  const string AdvertTimeTakenKey = "time_taken";
  const string AdvertRewardKey = "reward";
  const string AdvertAmountKey = "amount";
  const string AdvertWarningKey = "warning";

  const string FullscreenAdvertVerboseKey = "np_full_screen_ad_served";
  
  const string IncrementalPlayerLevelKey = "Player_Level"; // Only for incremental games
  const string IncrementalRewardKey = "Reward"; // Only for incremental games
  const string IncrementalUpgradeTypeKey = "Upgrade_Type"; // Only for incremental games
  const string IncrementalUpgradeLevelKey = "Upgrade_Level"; // Only for incremental games

  /// <summary>
  /// Has the same text as PlacementKey, so opportunity events and any other placement data share
  /// one column.
  /// </summary>
  const string OpportunityPlacementKey = "Placement";
  const string OpportunityOfferKey = "OpportunityOffered";
  const string OpportunityAcceptedKey = "OpportunityAccepted";
  const string OpportunityTimeTakenKey = "TimeTaken";

  /// <summary>
  /// 24 * 60 * 60 seconds; used to turn seconds since first launch into whole days.
  /// </summary>
  const int SecondsPerDay = 86400;
  /// <summary>
  /// LogAdvertServedMonetisationEvent sends the FS_x20 milestone only when the persisted
  /// interstitial tally equals this value exactly.
  /// </summary>
  const int MonetisationInterstitialTriggerCount = 20;

  #endregion

  /////////////////////////////////////////////////////////////////////////////////////////
  private TemplateInitialiser TemplateInitialiser
  {
	// Casts the base Initialiser, so this throws InvalidCastException if the manager is set up by
	// an initialiser of another type.
	get { return (TemplateInitialiser)Initialiser; }
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public event Action sessionEndedEvent;

  /////////////////////////////////////////////////////////////////////////////////////////
  public TemplateExperimentManager ExperimentManager
  {
	// Looked up again on every access instead of being cached.
	get { return Initialiser.GetManager<TemplateExperimentManager>(); }
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  int SessionCount
  {
	// Returns 0 until OnInitialise has stored a value.
	get { return PlayerPrefs.GetInt(AnalyticsSessionCountKey, 0); }
	set
	{
	  PlayerPrefs.SetInt(AnalyticsSessionCountKey, value);
	  // Saved right away so the count survives if the app is killed in the background.
	  PlayerPrefs.Save();
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  int MonetisationInterstitialCount
  {
	// Returns 0 before the first successful interstitial has been counted.
	get { return PlayerPrefs.GetInt(AnalyticsInterstitialCountKey, 0); }
	set
	{
	  PlayerPrefs.SetInt(AnalyticsInterstitialCountKey, value);
	  PlayerPrefs.Save();
	}
  }
  
  /////////////////////////////////////////////////////////////////////////////////////////
  public bool FirstSession
  {
	// True only while the stored count is 1: OnInitialise on a fresh install raises it from 0 to
	// 1, and the first resume that starts a new session raises it to 2.
	get { return SessionCount == 1; }
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  protected override int SessionTimeout
  {
	// OnPause compares the background time against this value in seconds.
	get { return 60; } // A session last 60 seconds in background
  }

  // Used to keep track of the background time to know if a new session has to be created
  float applicationPauseTime;

  // Number of games started in the current session
  int sessionGameCount;

  /////////////////////////////////////////////////////////////////////////////////////////
  protected override void OnPause(bool paused)
  {
	// The base handler runs first, before the timeout check that may start a new session.
	base.OnPause(paused);

	// The pause moment uses realtimeSinceStartup, which keeps running while the app is in the
	// background, so the gap can be measured on resume.
	if (paused)
	  applicationPauseTime = Time.realtimeSinceStartup;
	else
	{
	  // Example: paused at 100.0 and resumed at 170.5; 170.5 > 100.0 + 60, so a new session
	  // begins. A resume at 159.0 keeps the old session.
	  if (Time.realtimeSinceStartup > applicationPauseTime + SessionTimeout)
	  {
		// Subscribers are notified before the counter goes up, so they still read the count of the
		// session that is ending.
		sessionEndedEvent?.Invoke();
		SessionCount++;
		// Reset so Session_Game_Count in completion events counts from the start of the new
		// session.
		sessionGameCount = 0;
	  }
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  int SecondsSinceFirstLaunch
  {
	get
	{
	  // The current time is passed as the default, so the result is 0 when no first-launch time
	  // has been stored yet.
	  int time = EpochSeconds;
	  return time - PlayerPrefs.GetInt(AnalyticsFirstLaunchKey, time);
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  int DaysSinceFirstLaunch
  {
	// Integer division rounds down: 86399 seconds gives day 0 and 90000 gives day 1. Day 0
	// triggers the _24 monetisation events.
	get { return SecondsSinceFirstLaunch / SecondsPerDay; }
  }

  // Used to know if an advert failled to load before a request is sent
  HashSet<AdType> advertFailedSet; // Set containing AdType whose advert request has failled
  /// <summary>
  /// An entry is added by LogAdvertRequestedVerbose and removed when a served call with no
  /// unavailable reason reaches GetAdvertRequestDuration.
  /// </summary>
  HashSet<AdType> advertRequestedSet; // Set containing AdType that were requested in order to log an error if we get no response
  /// <summary>
  /// Holds realtimeSinceStartup at the request. It is left unchanged while a failure is
  /// outstanding, so a retry keeps measuring from the first request.
  /// </summary>
  Dictionary<AdType, float> advertRequestTime; // Map AdType to the time an advert was requested.

  /////////////////////////////////////////////////////////////////////////////////////////
  protected override void OnInitialise()
  {
	// The base initialisation runs before first launch is checked and before the session count
	// goes up.
	base.OnInitialise();

	// Only set the first launch time here, to give time to PersistenceManager.sharedManager to read data
	if (!PlayerPrefs.HasKey(AnalyticsFirstLaunchKey))
	{
	  // The first-launch event is sent before the timestamp is stored, so it is sent only while
	  // the key is absent.
	  LogFirstLaunch();
	  // Stored once per install. Later launches skip this block and keep the original time.
	  PlayerPrefs.SetInt(AnalyticsFirstLaunchKey, EpochSeconds);
	  PlayerPrefs.Save();
	}

	// Runs on every initialise: a fresh install goes from 0 to 1 and marks the first session, and
	// each later cold start adds one more session.
	SessionCount++;

	// Created empty; AddSafeExperiementData copies whatever entries it holds into minigame events.
	safeExperimentMap = new Dictionary<string, object>();

	// These collections must exist before any advert logging method runs, because those methods
	// read them without null checks.
	advertRequestTime = new Dictionary<AdType, float>();
	advertFailedSet = new HashSet<AdType>();
	advertRequestedSet = new HashSet<AdType>();
	// Subscribes to changes in the local-notification enabled state; the listener turns each
	// change into a Notifications_Enabled_State event.
	this.Listen<NotificationLocalNotificationsEnabledStatusChanged>(this, NotificationLocalNotificationsEnabledStatusChangedListener);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  protected override string GetPlayerId()
  {
	  // The device id from the initialiser is used as the player id.
	  return TemplateInitialiser.DeviceId;
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  protected override void AddCommonParameters(Dictionary<string, object> eventData)
  {
	// Read from PlayerPrefs each time, so the value includes sessions started by resuming after
	// the timeout.
	eventData[SessionCountKey] = SessionCount;
  }


  #region FIRST LAUNCH ///////////////////////////////////////////////////////////////
  
  /////////////////////////////////////////////////////////////////////////////////////////
  void LogFirstLaunch()
  {
	// Device information will only be shown in the first launch design event
	var eventData = DallaVo.Helper.DeviceHelper.Data;
	// The device data dictionary is sent as the event's parameters, with nothing added to it.
	LogCustomEvent(FirstLaunchKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogTransaction(TemplateIapManager.Receipt receipt)
  {
  }

  #endregion


  #region MINIGAMES ///////////////////////////////////////////////////////////////

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogStartMinigame(float timeInMenu, string environment)
  {
	// Time_In_Menu is always present. The environment is added only when it is non-empty.
	var eventData = new Dictionary<string, object>();
	eventData[TimeInMenuKey] = timeInMenu;
	if (!string.IsNullOrEmpty(environment))
	  eventData[EnvironmentKey] = environment;

	// Experiment data is merged last, so an experiment key with the same name as a standard key
	// replaces its value.
	AddSafeExperiementData(eventData);

	LogCustomEvent(StartMinigameKey, eventData, true);
	// Incremented after the event is sent. The first start of a session logs no count, and its
	// completion reports Session_Game_Count 1.
	sessionGameCount++;
  }
  
  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogExperimentLegacy(string experimentName, string experimentValue)
  {
	// Builds the event name from both arguments. For example, "Speed" and "Fast" give
	// "Speed_Experiment_Fast"; no parameters are sent.
	var eventKey = experimentName + "_Experiment_" + experimentValue;
	LogCustomEvent(eventKey, null, true);
  }
  
  /// <summary>
  /// Keyed by parameter name and merged into start and completion events. OnInitialise creates it,
  /// and it must exist before those methods run.
  /// </summary>
  Dictionary<string, object> safeExperimentMap;

  /////////////////////////////////////////////////////////////////////////////////////////
  void AddSafeExperiementData(Dictionary<string, object> eventData)
  {
	// Overwrites any key that is already in eventData.
	foreach (var key in safeExperimentMap.Keys)
	  eventData[key] = safeExperimentMap[key];
  }

  #endregion

  #region PROGRESSION ///////////////////////////////////////////////////////////////

  /////////////////////////////////////////////////////////////////////////////////////////
   public void LogLevelProgression (int level)
  {
	var eventData = new Dictionary<string, object>();
	// Progression events put a status word in the status parameter and a subject in the first
	// parameter. Here the word is "Level" and the subject is the level number as text; for
	// example, 3 gives "3".
	eventData[StatusParameterKey] = LevelKey;
	eventData[FirstParameterKey] = level.ToString();
	LogCustomEvent(ProgressionEventName, eventData, false);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
   public void LogProgressionStartGame()
   {
	   var eventData = new Dictionary<string, object>();
	   eventData[StatusParameterKey] = "Start";
	   // Always marks the start of a game with status "Start" and subject "game".
	   eventData[FirstParameterKey] = "game";
	   LogCustomEvent(ProgressionEventName, eventData, false);
   }

	/////////////////////////////////////////////////////////////////////////////////////////
   public void LogProgressionStopGame(bool completed, int score)
   {
	   var eventData = new Dictionary<string, object>();
	   // Selects "Complete" or "Fail" and also attaches the raw score under "Score".
	   eventData[StatusParameterKey] = completed ? "Complete" : "Fail";
	   eventData[FirstParameterKey] = "game";
	   eventData["Score"] = score;
	   LogCustomEvent(ProgressionEventName, eventData, false);
   }
  #endregion

  #region DESIGN ///////////////////////////////////////////////////////////////
  
  /////////////////////////////////////////////////////////////////////////////////////////
   void LogDesignEvent(Dictionary<string, object> eventData, params string[] parameteters)
  {
	// Each parameter is stored under its position as text. For example, ("FS", "Extra") becomes
	// {"0":"FS","1":"Extra"}.
	for (int i = 0; i < parameteters.Length; i++)
	  eventData[i.ToString()] = parameteters[i];

	// Progression and design events pass false as the last argument, while most other events here
	// pass true.
	LogCustomEvent(DesignEventName, eventData, false);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
   public void LogDesignEvent(params string[] parameteters)
  {
	var eventData = new Dictionary<string, object>();
	LogDesignEvent(eventData, parameteters);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
   public void LogDesignEvent(float value, params string[] parameteters)
  {
	var eventData = new Dictionary<string, object>();
	// The numeric value is stored before the positional keys are added; those keys are digit
	// strings, so they cannot overwrite it.
	eventData[ValueParameterKey] = value;
	LogDesignEvent(eventData, parameteters);
  }
  #endregion
  
  #region MONETISATION ///////////////////////////////////////////////////////////////
  
  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogMonetisationEvent(string eventName)
  {
	var eventData = new Dictionary<string, object>();
	// The name goes in the first parameter of the shared monetisation event. Advert code uses this
	// with names such as "FS", "RV_Clicked" and "FS_24".
	eventData[TemplateAnalyticsManager.FirstParameterKey] = eventName;
	LogCustomEvent(TemplateAnalyticsManager.MonetisationEventName, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogMonetisationEvent(string eventName, string eventValue)
  {
	var eventData = new Dictionary<string, object>();
	eventData[TemplateAnalyticsManager.FirstParameterKey] = eventName;
	eventData[TemplateAnalyticsManager.SecondParameterKey] = eventValue;
	LogCustomEvent(TemplateAnalyticsManager.MonetisationEventName, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogResourceEvent(TemplateAnalyticsManager.Flow flow, string itemType, string itemId, float amount, string currency)
  {
	var eventData = new Dictionary<string, object>();
	// Sends "Sink" or "Source", together with item type, item id, amount and currency, as one
	// monetisation event.
	eventData[TemplateAnalyticsManager.FlowTypeParameterKey] = flow.ToString();
	eventData[TemplateAnalyticsManager.ItemTypeParameterKey] = itemType;
	eventData[TemplateAnalyticsManager.ItemIdParameterKey] = itemId;
	eventData[TemplateAnalyticsManager.AmountParameterKey] = amount;
	eventData[TemplateAnalyticsManager.CurrencyParameterKey] = currency;
	LogCustomEvent(TemplateAnalyticsManager.MonetisationEventName, eventData, true);
  }

  #endregion

  #region DEBUG //////////////////////////////////////////////////////////////////////

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogDebugEvent(string message)
  {
	var eventData = new Dictionary<string, object>();
	// The message text is sent as the event value. Advert failures use this for "FS request error:
	// ..." and "RV display error: ...".
	eventData[ValueParameterKey] = message;
	LogCustomEvent(DebugEventName, eventData, true);
  }

  #endregion

  #region GAME ///////////////////////////////////////////////////////////////////////

  /////////////////////////////////////////////////////////////////////////////////////////
  string GetReasonDescriptionKey(TemplateGameManager.StopGameReason reason)
  {
	// Selects which key will hold the reason text: Death_Reason for a failure and Win_Reason for a
	// completed level. Any other reason throws.
	switch (reason)
	{
	  case TemplateGameManager.StopGameReason.Failed: return MinigameFailedDescriptionKey;
	  case TemplateGameManager.StopGameReason.LevelComplete: return MinigameCompletedDescriptionKey;
	  // This is reached only when a reason description is supplied, because LogMinigameCompleted
	  // calls this method only in that case.
	  default: throw new NotImplementedException();
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogMinigameCompleted(int score, int level, float timeTaken, string environment, int currency, TemplateGameManager.StopGameReason reason, string reasonDescription, Dictionary<string, object> gameAnalyticsData)
  {
	var eventData = new Dictionary<string, object>();
	eventData[ScoreKey] = score;
	eventData[TimeTakenKey] = timeTaken;
	// The number of starts logged so far in this session, which includes the game that is now
	// completing.
	eventData[SessionGameCountKey] = sessionGameCount;
	eventData[LevelKey] = level;
	// The reason's enum name is stored under State whether or not a description is given.
	eventData[MinigameCompletedStateKey] = reason.ToString();
	if (!string.IsNullOrEmpty(reasonDescription))
	  eventData[GetReasonDescriptionKey(reason)] = reasonDescription;
	if (!string.IsNullOrEmpty(environment))
	  eventData[EnvironmentKey] = environment;
	// A negative value such as -1 leaves Coins out, while 0 and above are logged.
	if (currency >= 0)
	  eventData[CurrencyKey] = currency;// Needed to accomodate for any monetization design events
		  
		  
	// The dictionary must not be null, because a null dictionary throws here. Its entries
	// overwrite any standard key with the same name.
	foreach (var key in gameAnalyticsData.Keys)
	  eventData[key] = gameAnalyticsData[key];

	// Experiment data is merged last and takes priority over both the standard and the
	// game-supplied keys.
	AddSafeExperiementData(eventData);

	// Sent under the same event name as LogIncrementalGameCompleted, so a dashboard sees both as
	// one completion event.
	LogCustomEvent(MinigameCompletedKey, eventData, true);
  }

  #endregion /////////////////////////////////////////////////////////////////////////

  #region SPECIFIC INCREMENTAL MINIGAMES /////////////////////////////////////////////

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogIncrementalGameCompleted(int playerLevel, int score, int highScore, float timeTaken, long reward, MetaGame.LogParameter[] parameters)
  {
	var eventData = new Dictionary<string, object>();
	eventData[IncrementalPlayerLevelKey] = playerLevel;
	eventData[TimeTakenKey] = timeTaken;
	eventData[ScoreKey] = score;
	eventData[HighScoreKey] = highScore;
	eventData[IncrementalRewardKey] = reward;  // Needed to accomodate for any monetization design events
	// Each LogParameter adds its _name and _paramValue. A repeated name keeps the last value, and
	// a name such as Score replaces the standard entry.
	foreach (var param in parameters)
	  eventData[param._name] = param._paramValue;

	AddSafeExperiementData(eventData);

	// The same MiniGame_Completed event as LogMinigameCompleted, with the incremental fields
	// instead of level and session count.
	LogCustomEvent(MinigameCompletedKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogIncrementalSkillUpgraded(int playerLevel, string upgradeType, int upgradeLevel)
  {
	var eventData = new Dictionary<string, object>();
	eventData[IncrementalPlayerLevelKey] = playerLevel;
	eventData[IncrementalUpgradeTypeKey] = upgradeType;
	eventData[IncrementalUpgradeLevelKey] = upgradeLevel;
	// The event name is "Upgraded"; it carries the player level, the upgrade type and the new
	// upgrade level.
	LogCustomEvent(SkillUpgradedKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogIncrementalFreeUpgradeOffered(int playerLevel, string upgradeType)
  {
	var eventData = new Dictionary<string, object>();
	eventData[IncrementalPlayerLevelKey] = playerLevel;
	eventData[IncrementalUpgradeTypeKey] = upgradeType;
	// Only the player level and the upgrade type are sent; the level is added when the upgrade is
	// claimed.
	LogCustomEvent(FreeUpgradeOfferedKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogIncrementalFreeUpgradeClaimed(int playerLevel, string upgradeType, int upgradeLevel)
  {
	var eventData = new Dictionary<string, object>();
	eventData[IncrementalPlayerLevelKey] = playerLevel;
	eventData[IncrementalUpgradeTypeKey] = upgradeType;
	eventData[IncrementalUpgradeLevelKey] = upgradeLevel;
	LogCustomEvent(FreeUpgradeClaimedKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogIncrementalDoubleRewardOffered(int playerLevel, int multiplier)
  {
	var eventData = new Dictionary<string, object>();
	eventData[IncrementalPlayerLevelKey] = playerLevel;
	// The multiplier becomes part of the event name. For example, 2 gives "x2_Reward_Offered" and
	// 3 gives "x3_Reward_Offered", so each multiplier is its own event.
	var eventKey = string.Format("x{0}_{1}", multiplier, MultiplierRewardOfferedKey);
	LogCustomEvent(eventKey, eventData, true);
  }
  
  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogIncrementalDoubleRewardClaimed(int playerLevel, int multiplier)
  {
	var eventData = new Dictionary<string, object>();
	eventData[IncrementalPlayerLevelKey] = playerLevel;
	// Mirrors the offered event. For example, 2 gives "x2_Reward_Claimed".
	var eventKey = string.Format("x{0}_{1}", multiplier, MultiplierRewardClaimedKey);
	LogCustomEvent(eventKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogIncrementalLevelUp(int playerLevel)
  {
	var eventData = new Dictionary<string, object>();
	eventData[IncrementalPlayerLevelKey] = playerLevel;
	// Only the new player level is sent, under Player_Level.
	LogCustomEvent(LevelUpKey, eventData, true);
  }

  #endregion /////////////////////////////////////////////////////////////////////////

  #region VERBOSE LOGGING /////////////////////////////////////////////////////////////

  /////////////////////////////////////////////////////////////////////////////////////////
  string GetAdvertTypeKey(AdType type)
  {
	// Builds the middle part of every np_ad_ event name. A type not listed here throws, so every
	// verbose advert method fails for it.
	switch (type)
	{
	  case AdType.Banner: return "banner";
	  case AdType.Interstitial: return "interstitial";
	  case AdType.OfferWall: return "offerwall";
	  case AdType.VideoReward: return "rewarded";
	  default: throw new NotImplementedException();
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  string GetAdvertStatusKey(BaseTemplateGameManager.AdvertServedStatus status, BaseTemplateGameManager.AdvertUnavailableReason unavailableReason)
  {
	switch (status)
	{
	  // A Default status is split by the unavailable reason: None gives "shown", Unavailable gives
	  // "not_loaded", and any other reason gives its lowercased enum name.
	  case BaseTemplateGameManager.AdvertServedStatus.Default:
	  {
		switch (unavailableReason)
		{
		  case BaseTemplateGameManager.AdvertUnavailableReason.None: return "shown";
		  case BaseTemplateGameManager.AdvertUnavailableReason.Unavailable: return "not_loaded";
		  default: return unavailableReason.ToString().ToLower();
		}
	  }
	  
	  // Cancelled and Error map to "closed" and "failed" and ignore the unavailable reason.
	  case BaseTemplateGameManager.AdvertServedStatus.Cancelled: return "closed";
	  case BaseTemplateGameManager.AdvertServedStatus.Error: return "failed";
	}

	// Any status not handled above ends up here.
	throw new NotImplementedException();
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertRequestedVerbose(AdType type)
  {
	// np_ad_[banner,interstitial,offerwall,rewarded]_requested
	var eventKey = AdvertServedVerboseKey + "_" + GetAdvertTypeKey(type) + "_requested";
	// Sent without parameters. The request time is tracked separately for the timing of later
	// stages.
	LogCustomEvent(eventKey, null, true);
	// The requested mark is checked by GetAdvertRequestDuration to decide which warning, if any,
	// to attach.
	advertRequestedSet.Add(type);
	if (!advertFailedSet.Contains(type)) {
	  // While a failure is outstanding the first request time is kept. Example: request at 10 s,
	  // failure, retry at 15 s, load at 16 s gives time_taken 6000 ms.
	  advertRequestTime[type] = Time.realtimeSinceStartup;
	}
  }
  
  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertLoadedVerbose(AdType type)
  {
	// np_ad_[banner,interstitial,offerwall,rewarded]_loaded
	var eventKey = AdvertServedVerboseKey + "_" + GetAdvertTypeKey(type) + "_loaded";
	
	// Logging if there was no failure before that
	var eventData = new Dictionary<string, object>();
	// The failure is cleared before the duration is computed, so a successful load after a failure
	// carries no failure warning.
	advertFailedSet.Remove(type);
	// The default remove is false, so the request time and the requested mark stay for the started
	// and served stages.
	GetAdvertRequestDuration(type, eventData);
	LogCustomEvent(eventKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertServedVerbose(AdType type, BaseTemplateGameManager.AdvertServedStatus status, BaseTemplateGameManager.AdvertUnavailableReason unavailableReason, string message, string placement)
  {
	// ads_enabled is sent when an advert was shown or not loaded; the other Default reasons do not
	// send it.
	if (status == BaseTemplateGameManager.AdvertServedStatus.Default)
	{
	  if (unavailableReason == BaseTemplateGameManager.AdvertUnavailableReason.None
		  || unavailableReason == BaseTemplateGameManager.AdvertUnavailableReason.Unavailable)
		LogAdvertsEnabledVerbose();
	}

	// np_ad_[banner,interstitial,offerwall,rewarded]_[shown,closed,failed,no_fill,not_loaded,daily_frequency_reached]
	var eventKey = AdvertServedVerboseKey + "_" + GetAdvertTypeKey(type) + "_" + GetAdvertStatusKey(status, unavailableReason);
	var eventData = new Dictionary<string, object>();
	// Tracking is cleared only when there is no unavailable reason, which covers shown, closed and
	// failed. not_loaded and the other reasons keep it for a later serve.
	bool remove = (unavailableReason == BaseTemplateGameManager.AdvertUnavailableReason.None);
	GetAdvertRequestDuration(type, eventData, remove);

	if (!string.IsNullOrEmpty(message))
	  eventData[AdvertMessageKey] = message;
	if (!string.IsNullOrEmpty(placement))
	  eventData[AdvertPlacementKey] = placement;
	// message and placement are added only when they are non-empty.
	LogCustomEvent(eventKey, eventData, true);

	// np_full_screen_ad_served
	if(type != AdType.Banner)
	LogCustomEvent(FullscreenAdvertVerboseKey, null, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertClickedVerbose(AdType type)
  {
	// np_ad_[banner,interstitial,offerwall,rewarded]_clicked
	var eventKey = AdvertServedVerboseKey + "_" + GetAdvertTypeKey(type) + "_clicked";
	// Sent without parameters and without using the request timing.
	LogCustomEvent(eventKey, null, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  static bool GetVideoAdvertShortName(AdType type, out string name)
  {
	// Only interstitials (FS) and rewarded videos (RV) have a short name. The monetisation, design
	// and debug events depend on it, so banners and offer walls produce only verbose events.
	switch (type)
	{
	  case AdType.Interstitial:
	  {
		name = "FS";
		return true;
	  }

	  case AdType.VideoReward:
	  {
		name = "RV";
		return true;
	  }
		  
	  default:
	  {
		name = null;
		return false;
	  }
	}
  }
  
  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertServedMonetisationEvent(AdType type, BaseTemplateGameManager.AdvertServedStatus status, BaseTemplateGameManager.AdvertUnavailableReason unavailableReason)
  {
	// Counts only successful shows of FS or RV adverts. Closed, failed and unavailable results
	// send nothing here.
	if (status == BaseTemplateGameManager.AdvertServedStatus.Default
		&& unavailableReason == BaseTemplateGameManager.AdvertUnavailableReason.None
		&& GetVideoAdvertShortName (type, out string shortName))
	{
	  LogMonetisationEvent(shortName);
	  if (type == AdType.Interstitial)
	  {
		// The tally is kept in PlayerPrefs for the life of the install and is saved on every
		// increment.
		MonetisationInterstitialCount = MonetisationInterstitialCount + 1;
		// Equality fires once: the 20th interstitial sends "FS_x20", and later ones (21, 22 and so
		// on) do not.
		if (MonetisationInterstitialCount == MonetisationInterstitialTriggerCount)
		  LogMonetisationEvent(shortName + "_x" + MonetisationInterstitialCount);
	  }
	  
	  var days = DaysSinceFirstLaunch;
	  // During the first 24 hours after first launch, each show also sends "FS_24" or "RV_24".
	  if (days == 0)
		LogMonetisationEvent(shortName + "_24");
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertClickedMonetisationEvent (AdType type)
  {
	if (GetVideoAdvertShortName (type, out string shortName))
	{
	  // For example, a rewarded click sends "RV_Clicked" and, on day 0, also "RV_24_Clicked".
	  LogMonetisationEvent(shortName + "_Clicked");

	  var days = DaysSinceFirstLaunch;
	  if (days == 0)
		LogMonetisationEvent(shortName + "_24_Clicked");
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertServedDesignEvent(AdType type, BaseTemplateGameManager.AdvertServedStatus status, BaseTemplateGameManager.AdvertUnavailableReason unavailableReason)
  {
	// Uses the same success rule as the monetisation counterpart and sends a design event with the
	// short name, such as "FS", under key "0".
	if (status == BaseTemplateGameManager.AdvertServedStatus.Default
		&& unavailableReason == BaseTemplateGameManager.AdvertUnavailableReason.None
		&& GetVideoAdvertShortName (type, out string shortName))
	  LogDesignEvent(shortName);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertClickedDesignEvent (AdType type)
  {
	// Sends "FS_Clicked" or "RV_Clicked" as a design event. Other types are ignored.
	if (GetVideoAdvertShortName (type, out string shortName))
	  LogDesignEvent(shortName + "_Clicked");
  }
  
  /////////////////////////////////////////////////////////////////////////////////////////
  bool loggedAdvertsEnabledVerbose;

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertsEnabledVerbose()
  {
	if (loggedAdvertsEnabledVerbose == false)
	{
	  loggedAdvertsEnabledVerbose = true;
	  var eventData = new Dictionary<string, object>();
	  
	  // The single value "1" is stored under the generic "parameter" key.
	  eventData[GenericVerboseKey] = "1";
	  LogCustomEvent(AdvertsEnabledVerboseKey, eventData, true);
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertRequestFailedVerbose(AdType type, string message)
  {
	// np_ad_[banner,interstitial,offerwall,rewarded]_request_failed
	var eventKey = AdvertServedVerboseKey + "_" + GetAdvertTypeKey(type) + "_request_failed";
	var eventData = new Dictionary<string, object>();
	
	if (!string.IsNullOrEmpty(message))
	  eventData[AdvertMessageKey] = message;

	// The failure is marked before the duration is computed, so the event carries the "Advert
	// request failed" warning when the type had been requested.
	advertFailedSet.Add(type);
	GetAdvertRequestDuration(type, eventData);
	LogCustomEvent(eventKey, eventData, true);
	
	// Log debug event for failure
	if (GetVideoAdvertShortName (type, out string shortName))
	  LogDebugEvent (shortName + " request error: " + message);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogAdvertRequestFailed(AdType type, string message)
  {
	// Calls the verbose variant directly; no design or monetisation event is sent for failed
	// requests.
	LogAdvertRequestFailedVerbose(type, message);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogAdvertRewardGiven(AdType type, string reward, double amount)
  {
	// Forwards to the verbose variant, which is also public.
	LogAdvertRewardGivenVerbose(type, reward, amount);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogAdvertRewardGivenVerbose(AdType type, string reward, double amount)
  {
	// np_ad_[banner,interstitial,offerwall,rewarded]_reward
	var eventKey = AdvertServedVerboseKey + "_" + GetAdvertTypeKey(type) + "_reward";
	var eventData = new Dictionary<string, object>();
	
	// Amount is always sent. The reward name is added only when it is non-empty.
	if (!string.IsNullOrEmpty(reward))
	  eventData[AdvertRewardKey] = reward;
	eventData[AdvertAmountKey] = amount;
	LogCustomEvent(eventKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Only log Interstitial, VideoReward and OfferWall
  /// </summary>
  /// <param name="type"></param>
  /// <param name="reason"></param>
  /// <param name="placement"></param>
  public void LogAdvertStarted(AdType type, BaseTemplateGameManager.AdvertServedReason reason, string placement = null)
  {
	// Calls the verbose variant, which records the placement and the request timing.
	LogAdvertStartedVerbose(type, reason, placement);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void LogAdvertStartedVerbose(AdType type, BaseTemplateGameManager.AdvertServedReason reason, string placement)
  {
	var eventData = new Dictionary<string, object>();

	// np_ad_[banner,interstitial,offerwall,rewarded]_started
	var eventKey = AdvertServedVerboseKey + "_" + GetAdvertTypeKey(type) + "_started";
	
	// The default remove is false, so the tracking stays for the served event that comes later.
	GetAdvertRequestDuration(type, eventData);
	if (!string.IsNullOrEmpty(placement))
	  eventData[AdvertPlacementKey] = placement;
	LogCustomEvent(eventKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Only log Interstitial, VideoReward and OfferWall
  /// </summary>
  /// <param name="type"></param>
  public void LogAdvertRequested(AdType type)
  {
	// Calls the verbose variant, which also starts the timing for this ad type.
	LogAdvertRequestedVerbose(type);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  void GetAdvertRequestDuration(AdType adType, Dictionary<string, object> eventData, bool remove = false)
  {
	// Reports milliseconds since the request, truncated. For example, a request at 12.4 s and a
	// call at 13.65 s give 1250.
	if (advertRequestTime.TryGetValue(adType, out var requestTime))
	{
	  int timeTaken = (int)((Time.realtimeSinceStartup - requestTime) * 1000);
	  eventData[AdvertTimeTakenKey] = timeTaken;
	}

	// When the type is still marked as requested, a failure warning is added. With remove, the
	// request time is dropped only if there was no failure, and the requested mark is always
	// dropped.
	if (advertRequestedSet.Contains(adType))
	{
	  if (advertFailedSet.Contains(adType))
		eventData[AdvertWarningKey] = "Advert request failed";
	  else if (remove)
		advertRequestTime.Remove(adType);

	  if (remove)
		advertRequestedSet.Remove(adType);
	}
	else
	{
	  // No pending request means the advert was never requested, or an earlier serve cleared it.
	  // After a failed request and a serve, the request time remains, so a later call can still
	  // report time_taken alongside the "not requested after failure" warning.
	  if (advertFailedSet.Contains(adType))
		eventData[AdvertWarningKey] = "Advert was not requested after failure";
	  else
		eventData[AdvertWarningKey] = "Advert was not requested";
	}
  }


  /////////////////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Only log Interstitial, VideoReward and OfferWall
  /// </summary>
  /// <param name="type"></param>
  public void LogAdvertLoaded(AdType type)
  {
	// Calls the verbose variant, which clears any outstanding failure for the type.
	LogAdvertLoadedVerbose(type);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Only log Interstitial, VideoReward and OfferWall
  /// </summary>
  /// <param name="type"></param>
  /// <param name="status"></param>
  public void LogAdvertServed (AdType type, BaseTemplateGameManager.AdvertServedReason reason, BaseTemplateGameManager.AdvertServedStatus status = BaseTemplateGameManager.AdvertServedStatus.Default, BaseTemplateGameManager.AdvertUnavailableReason unavailableReason = BaseTemplateGameManager.AdvertUnavailableReason.None, string message = null, string placement = null)
  {
	// The verbose event is sent first, so its timing is read before the design and monetisation
	// events.
	LogAdvertServedVerbose(type, status, unavailableReason, message, placement);

	LogAdvertServedDesignEvent(type, status, unavailableReason);
	LogAdvertServedMonetisationEvent(type, status, unavailableReason);
	
	// Log debug event for display failure
	if (status == BaseTemplateGameManager.AdvertServedStatus.Error
	   && GetVideoAdvertShortName (type, out string shortName))
	  LogDebugEvent (shortName + " display error: " + message);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Only log Interstitial, VideoReward and OfferWall
  /// </summary>
  /// <param name="type"></param>
  public void LogAdvertClicked(AdType type)
  {
	// The verbose, design and monetisation click events run in that order. The last two do nothing
	// for banners and offer walls.
	LogAdvertClickedVerbose(type);
	
	LogAdvertClickedDesignEvent(type);
	LogAdvertClickedMonetisationEvent(type);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogInterstitialBlocker(bool shown)
  {
	// Sends "np_ad_interstitial_blocker_shown" or "np_ad_interstitial_blocker_closed" with no
	// parameters.
	var eventKey = InterstitialBlockerKey + "_" + (shown ? "shown" : "closed");
	LogCustomEvent(eventKey, null, true);
  }

  #endregion /////////////////////////////////////////////////////////////////////////

  #region MENU ///////////////////////////////////////////////////////////////////////

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogBonusOffered(string bonusDescription)
  {
	var eventData = new Dictionary<string, object>();
	// Offered and accepted events share the Bonus_Description key, so the two can be matched by
	// their description text.
	eventData[BonusDescriptionKey] = bonusDescription;
	LogCustomEvent(BonusOfferedKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogBonusAccepted(string bonusDescription)
  {
	var eventData = new Dictionary<string, object>();
	eventData[BonusDescriptionKey] = bonusDescription;
	LogCustomEvent(BonusAcceptedKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogContinue(ContinueState state, ContinueReason reason)
  {
	var eventData = new Dictionary<string, object>();
	// The reason's enum name is attached to both the offered and the claimed event.
	eventData[ContinueReasonKey] = reason.ToString();
	switch (state)
	{
	  case ContinueState.Offered:
	  {
		LogCustomEvent(ContinueOfferedKey, eventData, true);
		break;
	  }

	  case ContinueState.Claimed:
	  {
		LogCustomEvent(ContinueClaimedKey, eventData, true);
		break;
	  }

	  default:
	  {
		// Reached only for a value outside the enum, such as a cast integer. The exception message
		// carries that value.
		throw new NotImplementedException(state.ToString());
	  }
	}
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogPromotion(PromotionState state, string name, string assetId)
  {
	var eventData = new Dictionary<string, object>();
	// The game name and asset id are attached to both the served and the clicked event.
	eventData[PromotionGameKey] = name;
	eventData[PromotionAssetIdKey] = assetId;

	switch (state)
	{
	  case PromotionState.Served:
	  {
		LogCustomEvent(PromotionServedKey, eventData, true);
		break;
	  }

	  case PromotionState.Clicked:
	  {
		LogCustomEvent(PromotionClickedKey, eventData, true);
		break;
	  }

	  default:
	  {
		// Reached only for a value outside the enum. The exception message carries that value.
		throw new NotImplementedException(state.ToString());
	  }
	}
  }

  #endregion /////////////////////////////////////////////////////////////////////////

  #region Style Choice
	
	#region Deep Link
	public void LogPaused(float? timeInMenu = null)
	{
		var eventData = new Dictionary<string, object>();
		
		// When timeInMenu is null, the Game_Background event is sent with no parameters.
		if (timeInMenu != null)
			eventData[TimeInMenuKey] = timeInMenu;
		
		LogCustomEvent(GameBackgroundKey, eventData, true);
	}

	public void LogDeepLink(string url)
	{
		var eventData = new Dictionary<string, object>();
		// The URL is sent unchanged under the URL key.
		eventData[UrlKey] = url;
		LogCustomEvent(DeepLinkKey, eventData, true);
	}
	#endregion

	#region Notifications

	/// <summary>
	/// OnInitialise registers this listener. Each status change sends the new state and whether
	/// this was the first registration for the service.
	/// </summary>
	private void NotificationLocalNotificationsEnabledStatusChangedListener(NotificationLocalNotificationsEnabledStatusChanged notification)
    {
		var eventData = new Dictionary<string, object>();
		eventData[NotificationsEnabledStateKey] = notification.NewStatus;
		eventData[NotificationsEnabledFirstTimeKey] = notification.IsRegisteringForServiceForFirstTime;
		LogCustomEvent(NotificationsEnabledStateChangeKey, eventData, true);
    }
	#endregion

	#region Monetisation v2.0

	/////////////////////////////////////////////////////////////////////////////////////////
	public void LogStreaksPage(int promotionCount, int gameCount, int streakDays)
	{	
		var eventData = new Dictionary<string, object>();
		// Sends the promotion count, the played-game count and the streak length as one
		// Streaks_Page event.
		eventData[PromotionGameCountKey] = promotionCount;
		eventData[PlayedGameCountKey] = gameCount;
		eventData[StreakDaysKey] = streakDays;
		LogCustomEvent(StreaksPageKey, eventData, true);
	}

	#endregion Monetisation v2.0
	#region Monetisation v3.0

	/////////////////////////////////////////////////////////////////////////////////////////
	public void LogGameEvent(string eventKey, Dictionary<string,object> eventData)
	{
		// The caller chooses the event name and supplies the dictionary, which is passed on
		// unchanged; no experiment data is merged in.
		LogCustomEvent(eventKey, eventData, true);
	}

	#endregion Monetisation v3.0
  #region Monetisation v4.0
  
	/////////////////////////////////////////////////////////////////////////////////////////
	public void LogPurchase(TemplateStoreManager.Product product, int currencyRemaining, Dictionary<TemplateStoreManager.ProductClass, int> remainingProductCountMap)
	{
		var eventData = new Dictionary<string, object>();
		eventData[ProductKey] = product.Id;
		// The class's enum name is logged as text, and the remaining currency goes under the Coins
		// key.
		eventData[ProductClassKey] = product.Class.ToString();
		eventData[CurrencyKey] = currencyRemaining;

		// Adds one key per product class, named after the class, such as "<Class>_Products_Left"
		// with its remaining count. An empty map adds none.
		foreach (var productClass in remainingProductCountMap.Keys)
			eventData[productClass.ToString() + "_" + ProductClassRemainingKey] = remainingProductCountMap[productClass];

		LogCustomEvent(PurchaseKey, eventData, true);
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void LogStoreOpened(TemplateStoreManager.ProductClass productClass)
	{
		var eventData = new Dictionary<string, object>();
		// Only the class name is sent, as text.
		eventData[ProductClassKey] = productClass.ToString();
		LogCustomEvent(StoreOpenedKey, eventData, true);
	}
	  
	#endregion Monetisation v4.0

  #region Opportunity
  
  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogOpportunityOffer (string placement)
  {
	var eventData = new Dictionary<string, object>();
	// Uses the same "Placement" text as the other placement keys.
	eventData[OpportunityPlacementKey] = placement;
	
	LogCustomEvent(OpportunityOfferKey, eventData, true);
  }

  /////////////////////////////////////////////////////////////////////////////////////////
  public void LogOpportunityAccepted (string placement, int time)
  {
	var eventData = new Dictionary<string, object>();
	eventData[OpportunityPlacementKey] = placement;
	// The time is logged unchanged as an int under TimeTaken; no unit conversion is done here.
	eventData[OpportunityTimeTakenKey] = time;

	LogCustomEvent(OpportunityAcceptedKey, eventData, true);
  }
	  
  #endregion Opportunity

  #endregion Style Choice
}

} // End of Template namespace
