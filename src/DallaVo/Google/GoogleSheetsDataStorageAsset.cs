using UnityEngine;
using System;
using DallaVo;

namespace DallaVo.Google
{
	public class GoogleSheetsDataStorageAsset : UnityScriptableObject
	{
		// string to represent the ID of the sheet to use, as found in the sheet's URL
		public string sheetId;

		public string masterSheetGid;

		// Prevents fetches being done when parsing is already active
		[NonSerialized]
		public bool busy = false;

		public bool allowFetch = false;

		event Action fetchSheetAction;

		public void SetFetchSheetAction(Action action)
		{
			fetchSheetAction = action;
		}

		public void FetchSheet()
		{
			fetchSheetAction();
		}
	}
}
