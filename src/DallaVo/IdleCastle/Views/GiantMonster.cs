/*
 * Monster whose health is scaled by giantHealthModifier and whose kill value passes that modifier,
 * cast to int.
 */
using UnityEngine;
using Tweens = DG.Tweening;
using DallaVo.IdleCastle.Managers;

namespace DallaVo.IdleCastle.Views
{
    public class GiantMonster : Monster
    {
        [SerializeField] protected float giantHealthModifier = 2f;


        public override void SetHealth(float health)
        {
            // Example: base 100 with modifier 2 gives 200. Monster.Awake calls this virtual
            // method, so the inspector maxHealth is scaled as well.
            currentHealth = health * giantHealthModifier;
            maxHealth = health * giantHealthModifier;
        }

        protected override void ProcessMonsterValue()
        {
            LevelManager.Instance.idleGameManager.ProcessProduct((int)giantHealthModifier, this);
        }
    }
}
