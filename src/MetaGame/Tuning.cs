/*
 * Key holds the names used as both dictionary keys and PlayerPrefs keys. Tuning keeps serialized
 * default values, and Initialise builds a dictionary in which each entry comes from PlayerPrefs
 * when saved and from the serialized field otherwise. The indexer reads that dictionary, so
 * Initialise must run first, and a key missing from the dictionary throws KeyNotFoundException.
 * SaveConfig writes the dictionary values back to PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using DallaVo.Execution;
using System;

namespace MetaGame
{
	public static class Key
	{
		public static readonly string ScoreBaseConversionRate = "ScoreBaseConversionRate";

		public static readonly string InitialLevelScore = "InitialLevelScore";

		public static readonly string NextLevelScoreIncrement = "NextLevelScoreIncrement";

		public static readonly string LevelUpUpgrade0PercentIncrement = "LevelUpUpgrade0PercentIncrement";

		public static readonly string LevelUpCurrencyPercentIncrement = "LevelUpCurrencyPercentIncrement";

		public static readonly string UpgradeCostPercentIncrement = "UpgradeCostPercentIncrement";

		public static readonly string OfflineEarningSecondsConversionRate = "OfflineEarningSecondsConversionRate";

		public static readonly string MaxOfflineSeconds = "MaxOfflineSeconds";

		public static readonly string MinimumOfflineSecondsBeforeEarning = "MinimumOfflineSecondsBeforeEarning";

		public static readonly string DisplayInterstitialAfterTurns = "DisplayInterstitialAfterTurns";

		public static readonly string IncrementalFrequency = "IncrementalFrequency";

		public static readonly string FreeUpgradeAfterMissedRewarded = "FreeUpgradeAfterMissedRewarded";

		public static readonly string CurrencyRewardMultiplier = "CurrencyRewardMultiplier";
	}

	[Serializable]
	public class Tuning
	{
		[SerializeField]
		float scoreBaseConversionRate = 0.6f;

		[SerializeField]
		float initialLevelScore = 500f;
		
		[SerializeField]
		float nextLevelScoreIncrement = 1000f;
		
		[SerializeField]
		float levelUpUpgrade0PercentIncrement = 3;
		
		[SerializeField]
		float levelUpCurrencyPercentIncrement = 3;
		
		[SerializeField]
		float upgradeCostPercentIncrement = 10;
		
		[SerializeField]
		float offlineEarningSecondsConversionRate =  0.5f;
		
		[SerializeField]
		float maxOfflineSeconds = 28800;
		
		[SerializeField]
		float minimumOfflineSecondsBeforeEarning = 120;

        [SerializeField]
        float displayInterstitialAfterTurns = 1;

        [SerializeField]
        float incrementalFrequency = 3;

        [SerializeField]
        float freeUpgradeAfterMissedRewarded = 3;

        [SerializeField]
        float currencyRewardMultiplier = 2;

        /// <summary>
        /// Values are stored as object and unboxed here. This works because InitDefaults only
        /// stores the floats returned by GetFloat.
        /// </summary>
        public float this[string k] { get { return (float)defaults[k]; } }

		private Dictionary<string, object> defaults;

		bool firebaseInitialised;

		protected ExecutionManager ExecutionManager { get; private set; }

		public void Initialise(ExecutionManager executionManager)
		{
			ExecutionManager = executionManager;


			InitDefaults();
			
		}
		
		void InitDefaults()
		{
			defaults = new Dictionary<string, object>();
			// These PlayerPrefs keys are the bare Key strings, without the "Incremental_" prefix
			// that Profile adds, so saved overrides take priority over the serialized defaults.
			defaults [Key.ScoreBaseConversionRate] = PlayerPrefs.GetFloat (Key.ScoreBaseConversionRate, scoreBaseConversionRate);
			defaults [Key.InitialLevelScore] = PlayerPrefs.GetFloat (Key.InitialLevelScore, initialLevelScore);
			defaults [Key.NextLevelScoreIncrement] = PlayerPrefs.GetFloat (Key.NextLevelScoreIncrement, nextLevelScoreIncrement);
			defaults [Key.LevelUpUpgrade0PercentIncrement] = PlayerPrefs.GetFloat (Key.LevelUpUpgrade0PercentIncrement, levelUpUpgrade0PercentIncrement);
			defaults [Key.LevelUpCurrencyPercentIncrement] = PlayerPrefs.GetFloat (Key.LevelUpCurrencyPercentIncrement, levelUpCurrencyPercentIncrement);
			defaults [Key.UpgradeCostPercentIncrement] = PlayerPrefs.GetFloat (Key.UpgradeCostPercentIncrement, upgradeCostPercentIncrement);
			defaults [Key.OfflineEarningSecondsConversionRate] = PlayerPrefs.GetFloat (Key.OfflineEarningSecondsConversionRate, offlineEarningSecondsConversionRate);
			defaults [Key.MaxOfflineSeconds] = PlayerPrefs.GetFloat (Key.MaxOfflineSeconds, maxOfflineSeconds);
			defaults [Key.MinimumOfflineSecondsBeforeEarning] = PlayerPrefs.GetFloat (Key.MinimumOfflineSecondsBeforeEarning, minimumOfflineSecondsBeforeEarning);
            defaults[Key.DisplayInterstitialAfterTurns] = PlayerPrefs.GetFloat(Key.DisplayInterstitialAfterTurns, displayInterstitialAfterTurns);
            defaults[Key.IncrementalFrequency] = PlayerPrefs.GetFloat(Key.IncrementalFrequency, incrementalFrequency);
            defaults[Key.FreeUpgradeAfterMissedRewarded] = PlayerPrefs.GetFloat(Key.FreeUpgradeAfterMissedRewarded, freeUpgradeAfterMissedRewarded);
            defaults[Key.CurrencyRewardMultiplier] = PlayerPrefs.GetFloat(Key.CurrencyRewardMultiplier, currencyRewardMultiplier);
        }

		/// <summary>
		/// Each value is read through the indexer, so this needs the dictionary from Initialise.
		/// </summary>
		void SaveConfig()
		{
			PlayerPrefs.SetFloat (Key.ScoreBaseConversionRate, this[Key.ScoreBaseConversionRate]);
			PlayerPrefs.SetFloat (Key.InitialLevelScore, this[Key.InitialLevelScore]); 
			PlayerPrefs.SetFloat (Key.NextLevelScoreIncrement, this[Key.NextLevelScoreIncrement]);  
			PlayerPrefs.SetFloat (Key.LevelUpUpgrade0PercentIncrement, this[Key.LevelUpUpgrade0PercentIncrement]); 
			PlayerPrefs.SetFloat (Key.LevelUpCurrencyPercentIncrement, this[Key.LevelUpCurrencyPercentIncrement]); 
			PlayerPrefs.SetFloat (Key.UpgradeCostPercentIncrement, this[Key.UpgradeCostPercentIncrement]); 
			PlayerPrefs.SetFloat (Key.OfflineEarningSecondsConversionRate, this[Key.OfflineEarningSecondsConversionRate]); 
			PlayerPrefs.SetFloat (Key.MaxOfflineSeconds, this[Key.MaxOfflineSeconds]); 
			PlayerPrefs.SetFloat (Key.MinimumOfflineSecondsBeforeEarning, this[Key.MinimumOfflineSecondsBeforeEarning]);
            PlayerPrefs.SetFloat(Key.DisplayInterstitialAfterTurns, this[Key.DisplayInterstitialAfterTurns]);
            PlayerPrefs.SetFloat(Key.IncrementalFrequency, this[Key.IncrementalFrequency]);
            PlayerPrefs.SetFloat(Key.FreeUpgradeAfterMissedRewarded, this[Key.FreeUpgradeAfterMissedRewarded]);
            PlayerPrefs.SetFloat(Key.CurrencyRewardMultiplier, this[Key.CurrencyRewardMultiplier]);
        }
	}
}
