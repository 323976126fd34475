/*
 * Keeps yes/no settings in PlayerPrefs as int 1 or 0; reading treats any nonzero value as true and
 * a missing key as false.
 */
using UnityEngine;

namespace DallaVo.Helper
{
	public static class PlayerPrefsHelper
    {
        #region Public Methods

        public static bool GetBoolValue(string prefsKey)
        {
            bool boolValueFound = PlayerPrefs.GetInt(prefsKey, 0) != 0;
            return boolValueFound;
        }

        public static void SetBoolValue(string prefsKey, bool boolValue)
        {
            PlayerPrefs.SetInt(prefsKey, boolValue ? 1 : 0);
        }

        #endregion Public Methods
    }
}
