/*
 * Placement point for a hero that records its slot kind, the hero assigned to it and an assigned
 * flag.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class Slot : MonoBehaviour
    {
        public SlotType slotType;

        [SerializeField]
        private Hero assignedHero = null;
        [SerializeField]
        private bool assigned;
        /// <summary>
        /// Hides the inherited transform property with a copy cached in Awake; GetSlotTransform
        /// returns null if it is called before Awake.
        /// </summary>
        private Transform transform;

        private void Awake() {
            transform = GetComponent<Transform>();
        }

        public Transform GetSlotTransform() {
            return transform;
        }

        public void AssignHero(Hero hero) {
            assignedHero = hero;
        }

        public Hero GetAssignedHero() {
            return assignedHero;
        }

        public SlotType GetSlotType() {
            return slotType;
        }

        /// <summary>
        /// This flag is set separately from AssignHero, so callers must update both to keep them
        /// consistent.
        /// </summary>
        public void SetAssigned(bool a) {
            assigned = a;
        }

        public bool IsAssigned() {
            return assigned;
        }

        public enum SlotType {
            FortificationHero,
            FieldHero
        }
    }
}
