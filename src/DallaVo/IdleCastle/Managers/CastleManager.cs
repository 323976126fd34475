/*
 * Manages the castle's upgrade stages, its fortifications and the hero slots they provide. Awake
 * collects slots from the serialized fortifications, loads the saved stage from PlayerPrefs and
 * activates every stage up to it. Each later upgrade from LevelManager activates one more stage
 * and merges its fortifications and slots into the shared lists. HeroManager and EnemyManager read
 * these lists and listen to its static events.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using DallaVo.IdleCastle.Views;

namespace DallaVo.IdleCastle.Managers 
{

	public class CastleManager : MonoBehaviour 
	{
		/// <summary>
		/// Set by the first instance to run Awake; later instances leave it unchanged.
		/// </summary>
		public static CastleManager Instance;
		public delegate void CreatedSlotAction();
		public static event CreatedSlotAction OnSlotCreated;

		public delegate void LastStageAction();
		public static event LastStageAction OnLastStage;

		public delegate void UpdatedCastlePerimeterRadiusAction(float radius);
		public static event UpdatedCastlePerimeterRadiusAction OnUpdatedCastlePerimeterRadius;

		[SerializeField] private float castlePerimeterRadius = 50f;

		[SerializeField] private HeroManager heroManager;
		[Tooltip ("Array should be set in order the stages will appear.")]
		[SerializeField] private List<Fortification> fortifications = new List<Fortification>();
		[SerializeField] private List<Slot> activeSlots = new List<Slot>();

		public UnityEvent SlotsAvailable;
		public UnityEvent slotsUnavailable;

		[SerializeField] private int castleStage;
		/// <summary>
		/// Stages are indexed by castleStage, so a saved level must be below castleStages.Length,
		/// or PreparePreviousStages goes past the array.
		/// </summary>
		[SerializeField] private CastleStage[] castleStages;
		private CastleStage currentCastleStage;

		void Awake() {
			if(Instance == null) {
				Instance = this;
			}

			foreach (Fortification fortification in fortifications) {
				ExtractSlotsFromFortification(fortification);
			}

			// SetCastleStage writes the loaded value straight back to the same PlayerPrefs key, so
			// the saved level and castleStage always match.
			SetCastleStage(GetCastleData());
			PreparePreviousStages();
		}

		private void OnEnable ()
		{
			LevelManager.OnCastleUpgrade += HandleCastleUpgrade;
		}

		private int GetCastleData() 
		{
			return PlayerPrefs.GetInt("Castle_Level", 0);
		}

		private void SetCastleData(int level)
		{
			PlayerPrefs.SetInt("Castle_Level", level);
		}

		private void SetCastleStage(int level)
		{
			castleStage = level;
			SetCastleData(castleStage);
		}

		/// <summary>
		/// The loop is inclusive: with a saved level of 2, stages 0, 1 and 2 are activated and all
		/// their fortifications and slots are added.
		/// </summary>
		private void PreparePreviousStages() 
		{
			for (int i = 0; i <= castleStage; i++) {
				castleStages[i].SetStageActive(true);
				Fortification[] fortifications = castleStages [i].GetFortifications ();
				castleStages[i].SetActive(true);
				foreach (Fortification fortification in fortifications) {
					AddToFortifications (fortification);
					ExtractSlotsFromFortification(fortification);
				}		
			}
		}

		private void HandleCastleUpgrade() 
		{
			NextCastleStage();
		}

		private void OnDisable ()
		{
			LevelManager.OnCastleUpgrade -= HandleCastleUpgrade;
		}

		void Start() {
			SetCastlePerimeterRadius(castlePerimeterRadius);
		}

		/// <summary>
		/// Trace with 3 stages at castleStage 1: it moves to 2 and activates that stage;
		/// IsNextStageAvailable is then false (2 &lt; 2 fails), so OnLastStage fires in this same
		/// call. Calling it again at 2 adds nothing but fires OnLastStage again.
		/// </summary>
		public void NextCastleStage() 
		{
			if (castleStage < castleStages.Length - 1) {				
				SetCastleStage(castleStage + 1);
				currentCastleStage = castleStages [castleStage];
				currentCastleStage.SetActive(true);
				foreach (Fortification fortification in currentCastleStage.GetFortifications()) {
					AddToFortifications (fortification);
					ExtractSlotsFromFortification (fortification);
				}
			}

			if (!IsNextStageAvailable() && OnLastStage != null) {
				OnLastStage.Invoke ();
			}

			// Heroes are told about free slots only if any slot is still unassigned after the new
			// stage's slots were added.
			if (CastleHasAvailableSlots ()) {
				heroManager.UpdateSlotsAvailabilityStatus (true);
			}
		}

		public bool IsNextStageAvailable() 
		{
			if (castleStage < castleStages.Length - 1) {
				return true;
			}

			return false;
		}

		public void SetCastlePerimeterRadius(float radius) 
		{
			castlePerimeterRadius = radius;
			if (OnUpdatedCastlePerimeterRadius != null) {
				OnUpdatedCastlePerimeterRadius.Invoke (castlePerimeterRadius);
			}
		}

		public float GetCastlePerimeterRadius() 
		{
			return castlePerimeterRadius;
		}

		/// <summary>
		/// Stage code passes false and calls ExtractSlotsFromFortification itself; true does both
		/// steps in one call.
		/// </summary>
		public void AddToFortifications(Fortification fortification, bool automaticallyExtractSlots = false) {			
			fortifications.Add(fortification);

			if (automaticallyExtractSlots) {
				ExtractSlotsFromFortification(fortification);
			}
		}

		public void ExtractSlotsFromFortification(Fortification fortification) 
		{
			Slot[] slotObjects = fortification.GetSlots();
			if (slotObjects != null && slotObjects.Length > 0) 
			{
				foreach (Slot slot in slotObjects) {
					AddToSlots(slot);
				}
			}	
		}

		/// <summary>
		/// OnSlotCreated fires once per slot, so a fortification with four slots raises it four
		/// times.
		/// </summary>
		public void AddToSlots(Slot slot) {
			activeSlots.Add(slot);

			// This notifies all the listeners (Idle Game Manager) that a new Slot has appeared.
			// Consequently, Weapons can appear at the new Castle slot.
			if (OnSlotCreated != null) {
				OnSlotCreated();
			}
		}
			
		/// <summary>
		/// Returns the live list, so callers that change it change this manager's slots.
		/// </summary>
		public List<Slot> GetSlots() {
			return activeSlots;
		}

		/// <summary>
		/// Builds a new list on each call, so callers can change it freely; it is empty, not null,
		/// when every slot is assigned.
		/// </summary>
		public List<Slot> GetAvailableSlots() {
			List<Slot> availableSlots = new List<Slot>();

			foreach (Slot slot in activeSlots) {
				if (!slot.IsAssigned()) {
					availableSlots.Add(slot);
				}
			}

			return availableSlots;
		}

		public Slot GetRandomAvailableSlot() {
			List<Slot> availableSlots = GetAvailableSlots();
			if (availableSlots != null && availableSlots.Count > 0) {
				// The int overload of Random.Range excludes its upper bound, so with 3 free slots
				// the index is 0, 1 or 2.
				return availableSlots [Random.Range (0, availableSlots.Count)];
			}

			return null;
		}

		public bool CastleHasAvailableSlots() 
		{
			List<Slot> availableSlots = GetAvailableSlots();
			if (availableSlots != null && availableSlots.Count > 0) {
				return true;
			}

			return false;
		}
			
		public List<Fortification> GetFortifications() {
			return fortifications;
		}

		/// <summary>
		/// Only fortifications closer than 10000 units can win; the result is null if the list is
		/// empty or all are farther.
		/// </summary>
		public Fortification GetClosestFortification(Transform from) {
			Fortification resultFortification = null;

			float minDistance = 10000;

			foreach (Fortification fortification in fortifications) {
				float distance = Vector3.Distance(fortification.transform.position, from.position);
				if (distance < minDistance) {
					minDistance = distance;
					resultFortification = fortification;
				}
			}

			return resultFortification;
		}
	}	
}
