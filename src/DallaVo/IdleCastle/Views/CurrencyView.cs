/*
 * Keeps a UI text showing the current currency by listening to LevelManager.OnSetCurrency while
 * enabled.
 */
using DallaVo.IdleCastle.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.IdleCastle.Views
{
    public class CurrencyView : MonoBehaviour
    {
        [SerializeField]
        private Text currencyText;

        void OnEnable()
        {
            LevelManager.OnSetCurrency += HandleSetCurrency;
        }

        void HandleSetCurrency(int currency)
        {
            // Example: 250 is shown as $250.
            currencyText.text = "$" + currency.ToString();
        }

        void OnDisable()
        {
            LevelManager.OnSetCurrency -= HandleSetCurrency;
        }

    }
}
