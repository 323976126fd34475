/*
 * Loads two localisation tables from Resources when the manager initialises and sets each one to
 * the device language. ConvertLocalisationText then translates a key with the game table first and
 * falls back to the template table. The language code is read from the locale once and cached.
 * Remote data loading does no work and finishes at once by invoking its callback.
 */
using UnityEngine;
using DallaVo.DataManagement;
using DallaVo.Localisation;

namespace Template
{
    public sealed class TemplateDataManager : BaseDataManager, ILocalisationConverter
    {
        public string LanguageCode
        {
            get
            {
                // The locale is read only on the first access. Later reads return the cached
                // string even if the device locale changes during the session.
                if (cachedLanguageCode == null)
                {
                    cachedLanguageCode = DallaVo.Locale.LanguageCode;
                }

                return cachedLanguageCode;
            }
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            // Either asset may be missing. A null result leaves that table out of
            // ConvertLocalisationText and does not cause a failure.
            templateLocalisationData = Resources.Load<LocalisationDataStorage>("data_template_localisation");
            gameLocalisationData = Resources.Load<LocalisationDataStorage>("data_game_localisation");

            if (templateLocalisationData != null)
            {
                templateLocalisationData.SetLanguage(LanguageCode);
            }

            if (gameLocalisationData != null)
            {
                gameLocalisationData.SetLanguage(LanguageCode);
            }
        }

        public string ConvertLocalisationText(string key)
        {
            // The result starts as the key itself. With no tables loaded, or when neither table
            // changes the key, the key is returned unchanged, e.g. "play" returns "play".
            var converted = key;
            if (gameLocalisationData != null)
            {
                converted = gameLocalisationData.Translate(key);
            }

            // Fall back to the template table only if no replacement has occurred.
            if (templateLocalisationData != null && converted == key)
            {
                converted = templateLocalisationData.Translate(key);
            }

            return converted;
        }

        public override void LoadRemoteData(System.Action onCompleteCallback)
        {
            // The callback runs synchronously on the caller's stack, and a null callback is
            // skipped.
            onCompleteCallback?.Invoke();
        }

        private LocalisationDataStorage templateLocalisationData;
        private LocalisationDataStorage gameLocalisationData;
        private string cachedLanguageCode;
    }
}
