/*
 * Base for timed siege bonuses. SetTimedBonus stores a lifetime, and SetLifeRoutine starts a
 * coroutine that waits that long and then calls the overridable EndTimedBonus. The other virtual
 * hooks are empty here, for subclasses to fill in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class SiegeCraft : MonoBehaviour, ITimedBonus
    {
        public Enums.Faction faction;
        
        [SerializeField]
        protected bool Stationary = false;

        [SerializeField]
        protected float maxMoveSpeed;

        [SerializeField]
        protected float acceleration;

        [SerializeField]
        protected bool isPlayerControlled = false;

        IEnumerator lifeRoutine;
        protected float lifeTime;

        public virtual void EndTimedBonus() {
           
        }

        public virtual void InitializeTimedBonus() {
          
        }

        public virtual void SetTimedBonus(float time) {
            SetLifeTime(time);
        }

        protected virtual void UseSiegeCraft() {
          
        }

        protected void SetLifeTime(float time) {
            lifeTime = time;
        }

        /// <summary>
        /// Stopping a running routine first keeps only one timer alive. Calling this again restarts
        /// the countdown from the current lifeTime instead of ending the bonus twice.
        /// </summary>
        protected void SetLifeRoutine() {
            if (!Equals(lifeRoutine, null)) {
                StopCoroutine(lifeRoutine);
                lifeRoutine = null;
            }

            lifeRoutine = LifeRoutine();
            StartCoroutine(lifeRoutine);
        }

        IEnumerator LifeRoutine() {
            // lifeTime is read when the coroutine first runs, so SetLifeTime must come before
            // SetLifeRoutine.
            yield return new WaitForSeconds(lifeTime);
            EndTimedBonus();
        }
    }
}
