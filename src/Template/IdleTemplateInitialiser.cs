/*
 * Chooses an experiment for the idle template and builds the game from it. The first read of
 * CurrentExperiment draws one at random by weight and saves its mode name in PlayerPrefs, so later
 * reads and later sessions return the same experiment. OnInitialise then makes a runtime copy of
 * that experiment's MetaDataStorage and acquires the IdleGameManager.
 */
namespace Template
{
	using Game;
	using DallaVo.DataManagement;
	using System;
	using UnityEngine;

	public class IdleTemplateInitialiser : TemplateInitialiser
	{
		#region Private Consts
		private const string ExperimentKey = "Experiment";
		private const string TemplateInitialiserKey = "TemplateInitialiser";
		private const string TemplateInitialiserExperimentKey = "TemplateInitialiser_Experiment";
		#endregion Private Consts

		#region Classes
		[Serializable]
		public class Experiment
		{
			public GameIdleTemplateInitialiser.ExperimentMode mode;
			public MetaDataStorage metaDataStorage;
			/// <summary>
			/// Relative weight used by SelectExperiment, not a percentage; an entry with weight 0
			/// is never drawn.
			/// </summary>
			public int probability = 100;
		}
		#endregion Classes

		#region SerializeFields
#pragma warning disable 0649

		[DallaVo.EmbeddedScriptableObject] public IdleTemplateInitialiserData embeddedData;
#pragma warning restore 0649
		#endregion SerializeFields

		#region Public Properties

		public Experiment[] ExperimentList { get { return embeddedData.experimentList; } }
		public GameIdleTemplateInitialiser.ExperimentMode DebugExperiment { get { return embeddedData.debugExperiment; } }

		public IdleGameManager GameManager { get; private set; }
		public MetaDataStorage MetaDataStorage { get; private set; }
		
		public Experiment CurrentExperiment
		{
			get
			{
				Experiment experiment;
				if (PlayerPrefs.HasKey(TemplateInitialiserExperimentKey)) {
					var key = PlayerPrefs.GetString(TemplateInitialiserExperimentKey);
					// Matches the saved mode name against the list; a saved name no longer in the
					// list falls back to the entry whose mode is None.
					experiment = Array.Find(ExperimentList, item => item.mode.ToString() == key);
					if (experiment == null) {
						experiment = Array.Find(ExperimentList, item => item.mode == GameIdleTemplateInitialiser.ExperimentMode.None);
					}
					return experiment;
				}
				Experiment selectExperiment;
				PlayerPrefs.SetString(TemplateInitialiserExperimentKey, 
					(selectExperiment = SelectExperiment()).mode.ToString());
				return selectExperiment;
			}
		}

		private Experiment SelectExperiment()
		{
			int totalProbability = 0;
			Array.ForEach(ExperimentList, parameters => { totalProbability += parameters.probability; });
			// Picks a number in [0, total) and walks the list, subtracting each weight until one
			// exceeds what is left. With weights 70 and 30 and a roll of 85, the first fails (85 ≥
			// 70, leaving 15) and the second matches (15 < 30).
			int randomProbability = UnityEngine.Random.Range(0, totalProbability);
			return Array.Find(ExperimentList, parameter => {
				if (randomProbability < parameter.probability) {
					return true;
				}
				randomProbability -= parameter.probability;
				return false;
			});
		}
		#endregion Public Properties

		#region Inherit
		protected override void OnInitialise()
		{
			base.OnInitialise();
			MetaDataStorage = Instantiate(CurrentExperiment.metaDataStorage);
			GameManager = AcquireManager<IdleGameManager>();
		}
		#endregion Inherit
	}
}
