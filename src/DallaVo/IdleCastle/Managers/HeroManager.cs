/*
 * Creates heroes in free castle slots and keeps their weapon reload time in sync. Each recruit
 * takes a random free slot from CastleManager, marks it assigned, and spawns a random hero prefab
 * under it. The hero gets a Human ranged or melee weapon from WeaponsManager according to the slot
 * type. The global reload time and the hero count are saved to PlayerPrefs. When LevelManager
 * reports its game manager is assigned, heroes are recreated from a template level.
 */
using UnityEngine;
using System.Collections.Generic;
using DallaVo.IdleCastle.Views;
using DallaVo.IdleCastle.Enums;

namespace DallaVo.IdleCastle.Managers
{
	public class HeroManager : MonoBehaviour {

		public delegate void HasSlotsAction(bool hasSlots);
		public static event HasSlotsAction OnHasSlots;

		public delegate void SetHeroSpeedAction(float speed);
		public static event SetHeroSpeedAction OnSetHeroSpeed;

		[SerializeField] private CastleManager castleManager;

		[SerializeField] private WeaponsManager weaponsManager;

		[SerializeField] private float heroSpeed = 1f;
		[SerializeField] private List<GameObject> heroPrefabs = new List<GameObject>();
		[SerializeField] private List<Hero> currentHeroes = new List<Hero>();

		[SerializeField] private float maxReloadRate = 5f;
		[SerializeField] private float minReloadRate = 0.5f;

		private float globalReloadTime = 5f;

		void OnEnable() {
			CastleManager.OnSlotCreated += HandleSlotCreated;
			LevelManager.OnUpgrageHero += HandleUpgradeHero;
			LevelManager.OnRecruitArcher += HandleRecruitArcher;
			LevelManager.OnIdleGameManagerAssigned += HandleGameManagerAssigned;
		}

		private void HandleGameManagerAssigned ()
		{
			GetSavedHeroes ();
		}

		void Awake() 
		{
			// The saved reload time defaults to maxReloadRate, and SetGlobalReloadTime writes it
			// back at once.
			SetGlobalReloadTime (GetWeaponReloadSpeedData ());
		}

		void Start () 
		{
		}

		private void HandleRecruitArcher ()
		{
			CreateNewHero ();
		}

		private void GetSavedHeroes() 
		{
			// Each CreateNewHero returns early when no slot is free, so fewer heroes than
			// heroCount appear when slots run out.
			int heroCount = LevelManager.Instance.GetTemplateLevel (Template.IdleUpgrade.ProcessingCapacity2); 

			if (heroCount > 0) {
				for (int i = 0; i < heroCount; i++) {
					CreateNewHero ();
				}
			}
		}

		void HandleUpgradeHero (float rate)
		{
			// Reload time is maxReloadRate divided by rate: with 5 and a rate of 2, every hero
			// gets 2.5 seconds. A rate of 0 gives positive infinity.
			SetGlobalReloadTime (maxReloadRate / rate);
			foreach (Hero hero in currentHeroes) {
				hero.SetWeaponReloadTime (GetGlobalReloadTime());
			}
		}

		void HandleSlotCreated ()
		{
		}			

		void OnDisable() {
			CastleManager.OnSlotCreated -= HandleSlotCreated;
			LevelManager.OnUpgrageHero -= HandleUpgradeHero;
			LevelManager.OnRecruitArcher -= HandleRecruitArcher;
			LevelManager.OnIdleGameManagerAssigned -= HandleGameManagerAssigned;
		}

		public void UpdateSlotsAvailabilityStatus (bool available)
		{
			if (OnHasSlots != null) {
				OnHasSlots (available);
			}
		}

		public void CreateNewHero ()
		{
			Slot slot = castleManager.GetRandomAvailableSlot ();
			if (slot == null || slot.IsAssigned()) {
				return;
			}

			// Marked before the availability check so that check already counts this slot as
			// taken; taking the last free slot raises OnHasSlots(false).
			slot.SetAssigned (true);

			if (!castleManager.CastleHasAvailableSlots ()) {
				UpdateSlotsAvailabilityStatus (false);
			}

			// The hero is parented to the slot's transform.
			Hero hero = Instantiate (GetRandomHeroPrefab(), slot.GetSlotTransform()).GetComponent<Hero> ();
			List<Weapon> weapons = weaponsManager.GetWeaponsOfFaction (Faction.Humans);

			// FortificationHero slots get a ranged weapon and a fixed position, FieldHero slots a
			// melee weapon; any other slot type gets no weapon.
			switch (slot.GetSlotType ()) {
			case Slot.SlotType.FortificationHero:
				hero.EquipWeapon (weaponsManager.GetRandomWeapon<RangedWeapon> (weaponsManager.GetRangedWeapons (weapons)));
				hero.SetIsFixedPosition (true);
				break;
			case Slot.SlotType.FieldHero:
				hero.EquipWeapon (weaponsManager.GetRandomWeapon<MeleeWeapon> (weaponsManager.GetMeleeWeapons (weapons)));
				break;
			}

			slot.AssignHero (hero);
			currentHeroes.Add (hero);

			// Saved after each recruit, so the stored count equals the list size at that moment.
			SetHeroCountData (currentHeroes.Count);			
		}

		public void RemoveHero (Hero hero)
		{			
			if (currentHeroes.Contains (hero)) {
				currentHeroes.Remove (hero);
			}
		}

		public void SetHeroSpeed (float speed) 
		{
			heroSpeed = speed;
			if (OnSetHeroSpeed != null) {
				OnSetHeroSpeed (heroSpeed);
			}
		}

		public float GetHeroSpeed() 
		{
			return heroSpeed;
		}

		private GameObject GetRandomHeroPrefab() 
		{
			return heroPrefabs [Random.Range(0, heroPrefabs.Count)];
		}

		public void SetGlobalReloadTime (float time)
		{
			globalReloadTime = time;
			SetWeaponReloadSpeedData (globalReloadTime);
		}

		public float GetGlobalReloadTime () 
		{
			return globalReloadTime;
		}

		private void SetWeaponReloadSpeedData (float data) 
		{
			PlayerPrefs.SetFloat ("Hero_Reload_Speed", data);
		}

		private float GetWeaponReloadSpeedData () 
		{
			return PlayerPrefs.GetFloat ("Hero_Reload_Speed", maxReloadRate);
		}

		private void SetHeroCountData (int data) 
		{
			PlayerPrefs.SetInt ("Hero_Count", data);
		}

		private int GetHeroCountData () 
		{
			return PlayerPrefs.GetInt ("Hero_Count", 0);
		}
	}	
}
