/*
 * Brings one castle stage into play and takes over from earlier stages. Activation reparents
 * adopted fortifications under this stage. If there are subtractive fortifications, it sinks them
 * to y -30, moves their heroes into this stage's slots and marks the old slots occupied. The stage
 * then reaches y 0, by tween in SetActive or at once in SetStageActive. isActive turns true when
 * the rise tween ends, or immediately in SetStageActive.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DallaVo.IdleCastle.Views
{
    public class CastleStage : MonoBehaviour
    {
        [SerializeField] protected bool isActive = false;
        [Tooltip("Child fortifications of this stage")]
        [SerializeField] protected Fortification[] fortifications;
        [Tooltip("Fortifications from previously active CastleStages which need to be replaced or removed to make space for this CastleStage")]
        [SerializeField] protected Fortification[] subtractiveFortifications;
        [Tooltip("Fortifications from previously active CastleStages which need to be moved up with fortifications from this CastleStage")]
        [SerializeField] protected Fortification[] adoptedFortifications;

        /// <summary>
        /// Only the true case does anything; false leaves the position and the flag untouched.
        /// </summary>
        public void SetActive(bool on)
        {
            if (on)
            {
                if (adoptedFortifications != null && adoptedFortifications.Length > 0)
                {
                    ProcessAdoptedFortifications();
                }
                if (subtractiveFortifications != null && subtractiveFortifications.Length > 0)
                {
                    ProcessSubtractiveFortifications();
                }
                else
                {
                    // With nothing to sink, the stage rises at once. Otherwise the rise starts
                    // from the completion of each sinking tween.
                    MoveStageIntoView();
                }
            }
        }

        private void ProcessAdoptedFortifications()
        {
            foreach (Fortification fort in adoptedFortifications)
            {
                fort.transform.SetParent(transform);
            }
        }

        /// <summary>
        /// Snaps without a tween: active goes to y 0 and inactive to y -30, and isActive is set at
        /// once. The subtractive processing it calls still starts sinking tweens, whose callbacks
        /// later tween this stage to y 0, where it already is.
        /// </summary>
        public void SetStageActive(bool active)
        {
            Vector3 pos = Vector3.zero;
            if (active)
            {
                if (adoptedFortifications != null && adoptedFortifications.Length > 0)
                {
                    ProcessAdoptedFortifications();
                }
                if (subtractiveFortifications != null && subtractiveFortifications.Length > 0)
                {
                    ProcessSubtractiveFortifications();
                }

                pos = new Vector3(transform.position.x, 0, transform.position.z);
            }
            else
            {
                pos = new Vector3(transform.position.x, -30, transform.position.z);
            }

            isActive = active;
            transform.position = pos;
        }

        private void MoveStageIntoView()
        {
            Vector3 target = new Vector3(transform.position.x, 0, transform.position.z);
            // This is a two-second OutCirc tween. IsActive reads false until it completes.
            transform.DOMove(target, 2f)
                .SetEase(Ease.OutCirc)
                .OnComplete(delegate { isActive = true; });
        }

        /// <summary>
        /// When snapIntoPosition is false, each old fortification gets a 1 s tween down to y -30,
        /// and every completion calls MoveStageIntoView, so two subtractive fortifications start
        /// the rise twice. When it is true, the old fortifications stay in place and this stage is
        /// placed at y 0 instead.
        /// </summary>
        private void ProcessSubtractiveFortifications(bool snapIntoPosition = false)
        {
            List<Slot> heroSlots = new List<Slot>();
            List<Slot> stageSlots = GetStageSlots();

            for (int i = 0; i < subtractiveFortifications.Length; i++)
            {
                List<Slot> subFortSlots = subtractiveFortifications[i].GetAssignedSlots();
                for (int j = 0; j < subFortSlots.Count; j++)
                {
                    heroSlots.Add(subFortSlots[j]);
                }

                Transform fortTransform = subtractiveFortifications[i].transform;
                Vector3 target = new Vector3(fortTransform.position.x, -30, fortTransform.position.z);
                if (!snapIntoPosition)
                {
                    fortTransform.DOMove(target, 1f)
                        .OnComplete(delegate { MoveStageIntoView(); });
                }
                else
                {
                    Vector3 posNew = new Vector3(transform.position.x, 0, transform.position.z);
                    transform.position = posNew;
                }
            }

            //Do Hero transfers
            for (int i = 0; i < heroSlots.Count; i++)
            {
                // Heroes match by list position: the i-th occupied old slot goes to the i-th stage
                // slot, with stage slots counted fortification by fortification. This stage needs
                // at least as many slots as there are occupied old slots.
                Hero tempHero = heroSlots[i].GetAssignedHero();
                if (tempHero != null)
                {
                    stageSlots[i].AssignHero(tempHero);
                    stageSlots[i].GetAssignedHero().transform.position = stageSlots[i].transform.position;
                    stageSlots[i].GetAssignedHero().transform.SetParent(stageSlots[i].transform);
                    heroSlots[i].AssignHero(null);
                    stageSlots[i].SetAssigned(true);
                }
            }
            //Process the removal of previous stages so new stage can take its place
            for (int i = 0; i < subtractiveFortifications.Length; i++)
            {
                // This runs last because RemoveSlots marks every old slot as assigned. Called
                // before GetAssignedSlots above, it would make empty slots appear occupied too.
                subtractiveFortifications[i].RemoveSlots();
            }
        }


        public bool IsActive()
        {
            return isActive;
        }

        public Fortification[] GetFortifications()
        {
            return fortifications;
        }

        private List<Slot> GetStageSlots()
        {
            List<Slot> slots = new List<Slot>();
            for (int i = 0; i < fortifications.Length; i++)
            {
                Slot[] tempSlots = fortifications[i].GetSlots();
                for (int j = 0; j < tempSlots.Length; j++)
                {
                    slots.Add(tempSlots[j]);
                }
            }
            return slots;
        }

        public List<Fortification> GetFortificationsList()
        {
            List<Fortification> f = new List<Fortification>();
            foreach(Fortification temp in fortifications)
            {
                f.Add(temp);
            }
            return f;
        }
    }
}
