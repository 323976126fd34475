/*
 * A group of hero slots on the castle. CastleStage reads its occupied slots to move heroes
 * elsewhere, then calls RemoveSlots. That marks every slot as assigned, so the fortification
 * counts as full from then on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.IdleCastle.Views
{
    public class Fortification : MonoBehaviour
    {
        [SerializeField] private Slot[] slots;

        public void TransferSlots(Fortification newFortification)
        {
            List<Slot> tempSlots = GetAssignedSlots();
            if (tempSlots == null || tempSlots.Count <= 0)
            {
                return;
            }
            else
            {
                //Transfer hero to next Fortification's Slot
                Slot[] newSlots = newFortification.GetSlots();

                // Slots pair by index: the i-th occupied slot here goes to newSlots[i], so
                // newFortification needs at least as many slots. If that target is already taken,
                // the hero stays where it is.
                for (int i = 0; i < tempSlots.Count; i++)
                {
                    if (!newSlots[i].IsAssigned())
                    {
                        newSlots[i].AssignHero(tempSlots[i].GetAssignedHero());
                        newSlots[i].GetAssignedHero().transform.position = newSlots[i].transform.position;
                        newSlots[i].GetAssignedHero().transform.SetParent(newSlots[i].transform);
                        tempSlots[i].AssignHero(null);
                        newSlots[i].SetAssigned(true);
                    }
                }
            }
        }

        public Slot[] GetSlots()
        {
            return slots;
        }

        public List<Slot> GetAssignedSlots()
        {
            List<Slot> tempList = new List<Slot>();
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].IsAssigned())
                {
                    tempList.Add(slots[i]);
                }
            }
            return tempList;
        }

        public void RemoveSlots()
        {
            foreach (Slot slot in slots)
            {
                slot.SetAssigned(true);
            }
        }
    }
}
