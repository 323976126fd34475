/*
 * Slot subtype that declares no members of its own and behaves as Slot.
 */
using UnityEngine;
using UnityEngine.UI;
using DallaVo.IdleCastle.Views;

namespace DallaVo.IdleCastle.Views
{
    public class FieldHeroSlot : Slot
    {
    }
}
