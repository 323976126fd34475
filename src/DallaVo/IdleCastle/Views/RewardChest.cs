/*
 * Pickup chest that plays an appear animation on start. When it is picked up, it plays its open
 * animation, credits currency and destroys itself ten seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class RewardChest : MonoBehaviour, IPickupable
    {
        private Animator animator;

        private void Awake() {
            animator = GetComponentInChildren<Animator>();
        }

        private void Start() {
            animator.SetTrigger("ChestAppear");
        }

        public void Pickup()
        {
            animator.SetTrigger("ChestOpen");
            StartCoroutine(AutoDestroyRoutine());
            // The reward grows with the current wave: wave 3 pays 300.
            Managers.LevelManager.Instance.AddToGameCurrency(Managers.LevelManager.Instance.GetCurrentWave() * 100);
        }

        IEnumerator AutoDestroyRoutine() {
            yield return new WaitForSeconds(10f);
            Destroy(this.gameObject);
        }
    }
}
