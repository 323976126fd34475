/*
 * Spawns trebuchet bonuses into bonus slots and gives out the point the trebuchets aim around. A
 * fever-mode event from LevelManager fills every configured slot with a trebuchet, while the
 * parameterless SpawnTrebuchet picks one slot at random. Each spawn instantiates the prefab at the
 * slot's position and rotation, parents it to the slot, hands its ITimedBonus component to the
 * slot and marks the slot assigned. Trebuchets read GetTargetingArea through the static Instance
 * to centre their search for monsters.
 */
using DG.Tweening;
using UnityEngine;

namespace DallaVo.IdleCastle.Managers
{
    public class BonusManager : MonoBehaviour
    {
        [SerializeField]
        private Views.BonusSlot[] bonusSlots;

        [SerializeField]
        private GameObject trebuchetPrefab;
         
        [SerializeField]
        private Transform specialTargetingCentre;       

        public static BonusManager Instance { get; private set; }

        /// <summary>
        /// Only the first instance to wake becomes Instance; any later one stays alive but cannot
        /// be reached through it.
        /// </summary>
        private void Awake() {
            if (Instance == null)
                Instance = this;
        }

        private void OnEnable() {
            LevelManager.OnFeverMode += HandleFeverMode;
        }

        void HandleFeverMode() {
            foreach(Views.BonusSlot bonusSlot in bonusSlots)
                SpawnTrebuchet(bonusSlot);
        }

        private void OnDisable() {
            LevelManager.OnFeverMode -= HandleFeverMode;
        }
        public void SpawnTrebuchet() {
            Views.BonusSlot bonusSlot = GetRandomBonusSlot();
            SpawnTrebuchet(bonusSlot);
        }

        public void SpawnTrebuchet(Views.BonusSlot slot) {
            GameObject trebuchet = GameObject.Instantiate(trebuchetPrefab, slot.transform.position, slot.transform.rotation);
            trebuchet.transform.SetParent(slot.transform);
            ITimedBonus timedBonus = trebuchet.GetComponent<ITimedBonus>();
            slot.AssignTimedBonus(trebuchet, timedBonus, true);
            slot.SetAssigned(true);
        }
        
        private Views.BonusSlot GetRandomBonusSlot() {
            // The int overload of Random.Range excludes the maximum, so the index runs from 0 to
            // Length - 1; an empty array gives index 0 and throws IndexOutOfRangeException.
            return bonusSlots[Random.Range(0, bonusSlots.Length)];
        }

        public Vector3 GetTargetingArea() {
            return specialTargetingCentre.position;
        }
    }
}
