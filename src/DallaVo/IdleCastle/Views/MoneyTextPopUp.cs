/*
 * Floating money label. It fixes its own rotation at Start, and ShowMoneyText writes the amount,
 * lifts the object and fades the text.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tweens = DG.Tweening;
using Sequences = DG.Tweening.Sequence;
using TMPro;

namespace DallaVo.IdleCastle.Views
{
    public class MoneyTextPopUp : MonoBehaviour
    {
        [SerializeField] private GameObject textObject;
        [SerializeField] private TextMeshPro text;
        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void Start()
        {
            // Sets a fixed world rotation of 45° pitch and 315° yaw, whatever the spawn rotation
            // was.
            transform.eulerAngles = new Vector3(45, 315f, 0);
        }

        public void SetMoneyText(int amount)
        {
            text.text = "$" + amount.ToString();
        }

        public void ShowMoneyText(int amount)
        {
            SetMoneyText(amount);
            // The label rises 10 units in 2 s while the 5 s InQuint fade keeps the text mostly
            // opaque until near its end.
            transform.DOMove(transform.position + Vector3.up * 10f, 2f)
             .SetEase(Tweens.Ease.OutQuart);

           text.DOFade(0f, 5f).SetEase(Tweens.Ease.InQuint);
        }


        void Update()
        {

        }
    }
}
