/*
 * Inspector-set bone transforms of a character model, read by other code to parent weapons to a
 * hand or to aim at the head.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class Character : MonoBehaviour
    {
        [SerializeField] private Transform main;
        [SerializeField] private Transform characterLeftHand;
        [SerializeField] private Transform characterRightHand;
        [SerializeField] private Transform characterChest;
        [SerializeField] private Transform characterHead;

        public Transform GetCharacterRightHand()
        {
            return characterRightHand;
        }
        public Transform GetCharacterLeftHand()
        {
            return characterLeftHand;
        }
        public Transform GetMainBodyTransform()
        {
            return main;
        }
        public SkinnedMeshRenderer GetMainSkinnedMeshRenderer()
        {
            // Looked up with GetComponent on every call rather than cached.
            return main.GetComponent<SkinnedMeshRenderer>();
        }
        public Transform GetCharacterChest()
        {
            return characterChest;
        }
        public Transform GetCharacterHead()
        {
            return characterHead;
        }
    }
}
