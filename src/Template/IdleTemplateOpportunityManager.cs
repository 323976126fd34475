/*
 * Runs the idle game's timed advert opportunities through three slots: a boost, a reward and a
 * chained multiplier, each picked from sheet rows loaded through MetaDataStorage. Check is polled,
 * and each call moves every slot through offer, acceptance, progress, and then completion or
 * revocation, raising events and analytics along the way. Offer and accept times persist in
 * PlayerPrefs, keyed by each opportunity's Placement, and so does the current multiplier's id. The
 * offered set, the boost, the reward and the lockout timestamps live only in memory. Accepting
 * goes through a rewarded advert, and only its success callback stamps the accepted time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DallaVo;
using DallaVo.Utilities.Adverts;

namespace Template
{
	public sealed class IdleTemplateOpportunityManager : Manager
	{
		#region Classes & Structures

		/// <summary>
		/// Saved keys are built from this prefix, "_", OfferedKey or AcceptedKey, "_", then
		/// Placement, for example "IdleGameOpportunityManager_Offered_xp_boost".
		/// </summary>
		const string OpportunityManagerKeyPrefix = "IdleGameOpportunityManager";
		const string OfferedKey = "Offered";
		const string AcceptedKey = "Accepted";
		const string MultiliperIdKey = "MultiplierID";
		const string OpportunityManagerOfferedKey = "IdleGameOpportunityManager" + "_" + OfferedKey;
		const string OpportunityManagerAcceptedKey = "IdleGameOpportunityManager" + "_" + AcceptedKey;
		const string OpportunityManagerMultiplierIdKey = "IdleGameOpportunityManager" + "_" + MultiliperIdKey;

		/// <summary>
		/// Opportunities offered in this session; the Add and Remove results decide whether offer
		/// and revoke events fire, so a duplicate offer raises nothing.
		/// </summary>
		HashSet<MetaDataStorageIdleOpportunity> offeredSet;
		/// <summary>
		/// Seconds that must pass after any completion or revocation before any slot can offer
		/// again.
		/// </summary>
		int minimumLockout;

		/// <summary>
		/// Held in memory, so both start at zero each session and the shared lockout only covers
		/// opportunities ended in this run.
		/// </summary>
		int previousCompleteTime;
		int previousRevokeTime;
		
		/// <summary>
		/// True while an advert started by Accept is pending, so CheckComplete won't revoke an
		/// offer whose advert is on screen.
		/// </summary>
		bool attemptingAccept;

		#endregion

		#region Events

		public event Action<MetaDataStorageIdleOpportunity> OnOffer;
		public event Action<MetaDataStorageIdleOpportunity> OnComplete;
		public event Action<MetaDataStorageIdleOpportunity> OnOfferActivated;
		public event Action<MetaDataStorageIdleOpportunity> OnOfferRevoked;
		public event Action<MetaDataStorageIdleOpportunity, float> OnProgress;
		public event Action<MetaDataStorageIdleOpportunity, float> OnOfferProgress;

		#endregion

		#region Properties

		public new IdleTemplateInitialiser Initialiser => (IdleTemplateInitialiser)base.Initialiser;
		public DallaVo.DataManagement.MetaDataStorage MetaDataStorage => Initialiser.MetaDataStorage;
		public IdleTemplateGameManager GameManager => Initialiser.GameManager;
		public TemplateAnalyticsManager AnalyticsManager => Initialiser.AnalyticsManager;

		private MetaDataStorageIdleBoostOpportunity Boost { get; set; }
		private MetaDataStorageIdleRewardOpportunity Reward { get; set; }
		/// <summary>
		/// Persisted by id so the chosen multiplier survives restarts; -1 means none, and the
		/// getter searches MultiplierList on every read.
		/// </summary>
		private MetaDataStorageIdleMultiplierOpportunity Multiplier
		{
			get
			{
				int id = PlayerPrefs.GetInt(OpportunityManagerMultiplierIdKey, -1);
				return id >= 0 ? MultiplierList.Find(item => item.id == id) : null;
			}
			set
			{
				PlayerPrefs.SetInt(OpportunityManagerMultiplierIdKey, value == null ? -1 : value.id);
			}
		}
		/// <summary>
		/// Upgrade offered while Multiplier is running, found as the row whose id is one higher.
		/// </summary>
		private MetaDataStorageIdleMultiplierOpportunity nextMultiplier;

		private List<MetaDataStorageIdleMultiplierOpportunity> cachedMultiplierList;
		/// <summary>
		/// Loaded on first read and cached; BoostList and RewardList behave the same way.
		/// </summary>
		public List<MetaDataStorageIdleMultiplierOpportunity> MultiplierList
		{
			get
			{
				if (cachedMultiplierList == null)
				{
					cachedMultiplierList = MetaDataStorage.GetDataStorage<MetaDataStorageIdleMultiplierOpportunity>();
				}

				return cachedMultiplierList;
			}
		}
		private List<MetaDataStorageIdleBoostOpportunity> cachedBoostList;
		public List<MetaDataStorageIdleBoostOpportunity> BoostList
		{
			get
			{
				if (cachedBoostList == null)
				{
					cachedBoostList = MetaDataStorage.GetDataStorage<MetaDataStorageIdleBoostOpportunity>();
				}

				return cachedBoostList;
			}
		}
		private List<MetaDataStorageIdleRewardOpportunity> cachedRewardList;
		public List<MetaDataStorageIdleRewardOpportunity> RewardList
		{
			get
			{
				if (cachedRewardList == null)
				{
					cachedRewardList = MetaDataStorage.GetDataStorage<MetaDataStorageIdleRewardOpportunity>();
				}

				return cachedRewardList;
			}
		}

		#endregion

		#region Manager Methods

		protected override void OnInitialise()
		{
			base.OnInitialise();

			offeredSet = new HashSet<MetaDataStorageIdleOpportunity>();
			minimumLockout = MetaDataStorage.GetSingleDataStorage<MetaDataStorageIdleGlobals>().minimumOpportunityLockout;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Stamps the offered time only when the offer is new, so repeated calls don't push back
		/// the offer window or lockout.
		/// </summary>
		void Offer(MetaDataStorageIdleOpportunity opportunity)
		{
			if (InvokeOffer(opportunity))
			{
				PlayerPrefs.SetInt(OpportunityManagerKeyPrefix + "_" + OfferedKey + "_" + opportunity.Placement, EpochSeconds);
			}
		}

		bool InvokeOffer(MetaDataStorageIdleOpportunity opportunity)
		{
			if (offeredSet.Add(opportunity))
			{
				AnalyticsManager.LogOpportunityOffer(opportunity.Placement);

				OnOffer?.Invoke(opportunity);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The revoke time is recorded and the event raised only for an offer still in the set.
		/// </summary>
		void RevokeOffer(MetaDataStorageIdleOpportunity opportunity)
		{
			if (offeredSet.Remove(opportunity))
			{
				previousRevokeTime = EpochSeconds;
				OnOfferRevoked?.Invoke(opportunity);
			}
		}

		/// <summary>
		/// Unlike revoking, this removes without checking and always restamps the completion time
		/// used by the global lockout.
		/// </summary>
		void CompleteReward(MetaDataStorageIdleOpportunity opportunity)
		{
			offeredSet.Remove(opportunity);
			previousCompleteTime = EpochSeconds;
			OnComplete?.Invoke(opportunity);
		}

		#endregion

		#region Getters
		int GetOfferedTime(MetaDataStorageIdleOpportunity opportunity)
		{
			return PlayerPrefs.GetInt(OpportunityManagerKeyPrefix + "_" + OfferedKey + "_" + opportunity.Placement, 0);
		}

		/// <summary>
		/// Reports an accepted boost of the given type; multiplier is 0 when none applies, and the
		/// properties below substitute 1.
		/// </summary>
		bool GetActiveBoost(MetaDataStorageIdleBoostOpportunity.Type type, out double multiplier)
		{
			if (Boost != null && GetAccepted(Boost) && Boost.type == type)
			{
				multiplier = Boost.multiplier;
				return true;
			}

			multiplier = 0;
			return false;
		}

		public double SpeedBoostMultiplier =>  GetActiveBoost(MetaDataStorageIdleBoostOpportunity.Type.Speed, out double multiplier) ? multiplier : 1;

		/// <summary>
		/// Scales the multiplier by the share of the offline window it still covered, with
		/// remaining time clamped to 0..maximumDuration. Example: duration 3600, accepted at 1000,
		/// offlineTime 2800 and maximumDuration 7200 give elapsed 1800, remaining 1800, and a
		/// factor of 0.25.
		/// </summary>
		double GetOfflineMultiplier(int offlineTime, int maximumDuration, MetaDataStorageIdleOpportunity opportunity)
		{
			int elapsedTime = offlineTime - GetAcceptedTime(opportunity);
			int remainingTime = Multiplier.duration - elapsedTime;
			int clampedTime = Mathf.Clamp(remainingTime, 0, maximumDuration);

			return Multiplier.multiplier * ((double)clampedTime / maximumDuration);
		}

		public double GetOfflineProductMultiplier(int offlineTime, int maximumDuration)
		{
			double multiplier = 1;

			if (Multiplier != null && GetAccepted(Multiplier))
			{
				multiplier *= GetOfflineMultiplier(offlineTime, maximumDuration, Multiplier);
			}

			return multiplier;
		}

		/// <summary>
		/// Accepted multiplier times accepted income boost, e.g. 2 × 3 = 6; the result is 1 when
		/// neither is active.
		/// </summary>
		public double ProductMultiplier
		{
			get
			{
				double multiplier = 1;

				if (Multiplier != null && GetAccepted(Multiplier))
				{
					multiplier *= Multiplier.multiplier;
				}

				if (GetActiveBoost(MetaDataStorageIdleBoostOpportunity.Type.Income, out double tempMulti))
				{
					multiplier *= tempMulti;
				}
				return multiplier;
			}
		}

		public int XpMultiplier
		{
			get
			{	
				// The boost multiplier is truncated, so 1.5 gives 1.
				return GetActiveBoost(MetaDataStorageIdleBoostOpportunity.Type.XP, out double multiplier)? (int)multiplier : 1;
			}
	
		}

		/// <summary>
		/// The accepted key holds the accepted timestamp; any non-zero value counts as accepted,
		/// and ClearAccepted deletes it.
		/// </summary>
		bool GetAccepted(MetaDataStorageIdleOpportunity opportunity)
		{
			return PlayerPrefs.GetInt(OpportunityManagerKeyPrefix + "_" + AcceptedKey + "_" + opportunity.Placement, 0) != 0;
		}

		void ClearAccepted(MetaDataStorageIdleOpportunity opportunity)
		{
			PlayerPrefs.DeleteKey(OpportunityManagerKeyPrefix + "_" + AcceptedKey + "_" + opportunity.Placement);
		}

		int GetAcceptedTime(MetaDataStorageIdleOpportunity opportunity)
		{
			return PlayerPrefs.GetInt(OpportunityManagerKeyPrefix + "_" + AcceptedKey + "_" + opportunity.Placement, 0);
		}

		int GetTimeSinceOffered(MetaDataStorageIdleOpportunity opportunity)
		{
			return EpochSeconds - GetOfferedTime(opportunity);
		}

		#endregion

		#region Selectors

		/// <summary>
		/// An opportunity can be offered when a rewarded video can show, the row's lockout has
		/// passed since the later of its offered and accepted times, and the global lockout has
		/// passed since the last completion or revoke. Example: offered at 1000 with lockout 300
		/// blocks it until 1300. A zero offerDuration ignores the offered time.
		/// </summary>
		bool CanOffer(MetaDataStorageIdleOpportunity opportunity)
		{
			int epochSeconds = EpochSeconds;
			int offeredTime = opportunity.offerDuration < Mathf.Epsilon ? 0 : GetOfferedTime(opportunity);
			int previousTime = Mathf.Max(previousCompleteTime, previousRevokeTime);
			offeredTime = Mathf.Max(offeredTime, GetAcceptedTime(opportunity));
			return GameManager.CanShowAdvert(AdType.VideoReward) && epochSeconds >= offeredTime + opportunity.lockout && epochSeconds >= previousTime + minimumLockout;
		}

		/// <summary>
		/// Returns true once the opportunity leaves its slot, either completed after its duration
		/// or revoked because its offer window passed or videos can't show. Otherwise it reports
		/// progress. Callers clear their slot on true.
		/// </summary>
		bool CheckComplete(MetaDataStorageIdleOpportunity opportunity)
		{
			int epochSeconds = EpochSeconds;

			if (GetAccepted(opportunity))
			{
				int time = GetAcceptedTime(opportunity);

				if (epochSeconds >= time + opportunity.duration)
				{
					ClearAccepted(opportunity);
					CompleteReward(opportunity);
					return true;
				}
				else
				{
					float progress = (float)(RealEpochSeconds - time) / opportunity.duration;
					OnProgress?.Invoke(opportunity, progress);
				}
			}
			else if (!attemptingAccept)
			{
				if (opportunity.offerDuration > 0)
				{
					int time = GetOfferedTime(opportunity);
					float progress = (float)(RealEpochSeconds - time) / opportunity.offerDuration;
					OnOfferProgress?.Invoke(opportunity, progress);

					if (epochSeconds > time + opportunity.offerDuration)
					{
						RevokeOffer(opportunity);
						return true;
					}
				}

				if (!GameManager.CanShowAdvert(AdType.VideoReward))
				{
					RevokeOffer(opportunity);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Tries every row once, starting from a random index and wrapping round, so with 3 rows
		/// and a start of 2 it tests 2, 0, 1. Returns the first offerable row; CheckBoost checks
		/// Count &gt; 0 first.
		/// </summary>
		bool GetRandomBoostOffer(out MetaDataStorageIdleBoostOpportunity opportunity)
		{
			int count = BoostList.Count;
			int index = UnityEngine.Random.Range(0, count);

			for (int i = 0; i < count; i++)
			{
				opportunity = BoostList[(index + i) % count];

				if (CanOffer(opportunity))
				{
					return true;
				}
			}

			opportunity = null;
			return false;
		}

		/// <summary>
		/// Same wrap-around search as GetRandomBoostOffer, over reward rows.
		/// </summary>
		bool GetRandomRewardOffer(out MetaDataStorageIdleRewardOpportunity opportunity)
		{
			int count = RewardList.Count;
			int index = UnityEngine.Random.Range(0, count);

			for (int i = 0; i < count; i++)
			{
				opportunity = RewardList[(index + i) % count];

				if (CanOffer(opportunity))
				{
					return true;
				}
			}

			opportunity = null;
			return false;
		}
		#endregion

		#region Checkers

		/// <summary>
		/// Fills an empty boost slot with a random offerable row, or clears the slot once
		/// CheckComplete reports it finished or revoked. CheckReward follows the same pattern.
		/// </summary>
		void CheckBoost()
		{
			if (BoostList.Count > 0)
			{
				if (Boost == null)
				{
					MetaDataStorageIdleBoostOpportunity opportunity;

					if (GetRandomBoostOffer(out opportunity))
					{
						Boost = opportunity;
						Offer(opportunity);
					}
				}
				else if (CheckComplete(Boost))
				{
					Boost = null;
				}
			}
		}

		void CheckReward()
		{
			if (RewardList.Count > 0)
			{
				if (Reward == null)
				{
					MetaDataStorageIdleRewardOpportunity opportunity;

					if (GetRandomRewardOffer(out opportunity))
					{
						Reward = opportunity;
						Offer(opportunity);
					}
				}
				else if (CheckComplete(Reward))
				{
					Reward = null;
				}
			}
		}

		MetaDataStorageIdleMultiplierOpportunity FindNextMultiplier(MetaDataStorageIdleMultiplierOpportunity multiplierOpportunity)
		{
			return MultiplierList.Find(item => item.id == multiplierOpportunity.id + 1);
		}

		/// <summary>
		/// Multipliers run as a chain. The first offer is always the first row. While that row is
		/// accepted, the row with the next id is offered as an upgrade, and when the current one
		/// ends, any pending upgrade is revoked.
		/// </summary>
		void CheckMultiplier()
		{
			List<MetaDataStorageIdleMultiplierOpportunity> multiplierList = MultiplierList;

			if (multiplierList.Count > 0)
			{
				if (Multiplier == null)
				{
					MetaDataStorageIdleMultiplierOpportunity opportunity = multiplierList[0];

					if (CanOffer(opportunity))
					{
						Multiplier = opportunity;
						Offer(opportunity);
					}
				}
				else
				{
					if (CheckComplete(Multiplier))
					{
						Multiplier = null;

						if (nextMultiplier != null)
						{
							RevokeOffer(nextMultiplier);
							nextMultiplier = null;
						}
					}
					else if (GetAccepted(Multiplier))
					{
						if (nextMultiplier == null)
						{
							MetaDataStorageIdleMultiplierOpportunity next = FindNextMultiplier(Multiplier);

							if (next != null && CanOffer(next))
							{
								nextMultiplier = next;
								Offer(nextMultiplier);
							}
						}
						if (nextMultiplier != null && CheckComplete(nextMultiplier))
						{
							nextMultiplier = null;
						}
					}
					else if (CanOffer(Multiplier))
					{
						// A saved multiplier that was neither accepted nor ended is announced
						// again without restamping its offered time; InvokeOffer stays silent if
						// it is already offered.
						InvokeOffer(Multiplier);
					}
				}
			}
		}

		#endregion

		#region Acceptors

		/// <summary>
		/// Both read the persisted multiplier; the end time is the accepted stamp plus duration,
		/// and 0 when none is set.
		/// </summary>
		public bool MultiplierAccepted => Multiplier != null ? GetAccepted(Multiplier) : false;
		public int MultiplierEndTime => Multiplier != null ? GetAcceptedTime(Multiplier) + Multiplier.duration : 0;

		public bool AcceptReward()
		{
			return Reward != null ? Accept(Reward) : false;
		}

		public bool AcceptBoost()
		{
			return Boost != null ? Accept(Boost) : false;
		}

		/// <summary>
		/// Accepts the current multiplier if it isn't accepted yet, or the pending upgrade if it
		/// is; returns false when neither applies.
		/// </summary>
		public bool AcceptMultiplier()
		{
			if (Multiplier != null)
			{
				if (GetAccepted(Multiplier))
				{
					if (nextMultiplier != null)
					{
						// The exchange returns the old multiplier's remaining seconds, which
						// Accept adds to the new accepted stamp. Example: duration 600, accepted
						// 400 seconds ago, leaves 200, so the upgrade's timer starts 200 seconds
						// ahead and ends 200 seconds after its own duration.
						return Accept(nextMultiplier, () =>
						{
							int time = Multiplier.duration - (EpochSeconds - GetAcceptedTime(Multiplier));

							Multiplier = nextMultiplier;
							nextMultiplier = null;

							return time;
						});
					}
				}
				else
				{
					return Accept(Multiplier);
				}
			}

			return false;
		}

		/// <summary>
		/// Records the request time for analytics and holds attemptingAccept until the advert
		/// reports success, cancel or error. Only success stamps the accepted time, logs, and
		/// raises OnOfferActivated. The return value is whatever GameManager.ShowOpportunityAdvert
		/// returns.
		/// </summary>
		bool Accept(MetaDataStorageIdleOpportunity opportunity, Func<int> onExchange = null)
		{
			int acceptedTime = EpochSeconds;
			attemptingAccept = true;
			return GameManager.ShowOpportunityAdvert(() =>
			{
				attemptingAccept = false;
				// onExchange runs before the stamp, so for an upgrade Multiplier already points at
				// the new row.
				int time = onExchange == null ? 0 : onExchange();
				PlayerPrefs.SetInt(OpportunityManagerKeyPrefix + "_" + AcceptedKey + "_" + opportunity.Placement, EpochSeconds + time);
				AnalyticsManager.LogOpportunityAccepted(opportunity.Placement, acceptedTime - GetOfferedTime(opportunity));

				OnOfferActivated?.Invoke(opportunity);
			}, () =>
			{
				attemptingAccept = false;
			}, error =>
			{
				attemptingAccept = false;
			}, opportunity.Placement);
		}

		#endregion

		/// <summary>
		/// Multiplier goes first. A completion or revoke there sets the shared timestamps, which
		/// blocks boost and reward offers in the same call whenever minimumLockout is above zero.
		/// </summary>
		public void Check()
		{
			CheckMultiplier();
			CheckBoost();
			CheckReward();
		}
	}
}
