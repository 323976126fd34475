/*
 * Holds one timed bonus and the GameObject that shows it, and clears both when a fever wave ends.
 * The assigned flag changes only through SetAssigned, separately from AssignTimedBonus. Removal
 * waits in a coroutine, then destroys the object and clears the flag.
 */
using DallaVo.IdleCastle.Managers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class BonusSlot : MonoBehaviour
    {
        private void OnEnable()
        {
            WaveManager.OnEndOfFeverWave += HandleEndOfFeverMode;
        }

        private void HandleEndOfFeverMode()
        {
            // Empty slots are skipped, so only occupied ones start a removal, here delayed by 3
            // seconds.
            if (IsAssigned())
            {
                RemoveAssigned(3f);
            }
        }

        private void OnDisable()
        {
            WaveManager.OnEndOfFeverWave -= HandleEndOfFeverMode;
            
        }

        [SerializeField]
        private bool assigned;
        private ITimedBonus assignedTimedBonus;
        private GameObject assignedGameObject;
        public void AssignTimedBonus(GameObject goRef, ITimedBonus bonus, bool initialize = true)
        {
            assignedGameObject = goRef;
            assignedTimedBonus = bonus;
            // Passing false attaches an existing bonus without restarting it; true sets it to 60
            // and initializes it first.
            if (initialize)
            {
                assignedTimedBonus.SetTimedBonus(60f);
                assignedTimedBonus.InitializeTimedBonus();
            }
        }

        public ITimedBonus GetTimedBonus()
        {
            return assignedTimedBonus;
        }

        public void SetAssigned(bool v)
        {
            assigned = v;
        }
        public bool IsAssigned()
        {
            return assigned;
        }

        public void RemoveAssigned(float delay = 0f)
        {
            SetRemoveAssignedRoutine(delay);
        }

        private IEnumerator removeAssignedRoutine;
        private void SetRemoveAssignedRoutine(float delay)
        {
            // Only one removal is pending at a time: a new request cancels the old one, so the
            // most recent delay wins.
            if (removeAssignedRoutine != null)
            {
                StopCoroutine(removeAssignedRoutine);
                removeAssignedRoutine = null;
            }
            removeAssignedRoutine = RemoveAssignedRoutine(delay);
            StartCoroutine(removeAssignedRoutine);
        }

        private IEnumerator RemoveAssignedRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            Destroy(assignedGameObject);
            // Only the object and the flag are cleared; assignedTimedBonus still holds the old
            // bonus.
            SetAssigned(false);
        }
    }
}
