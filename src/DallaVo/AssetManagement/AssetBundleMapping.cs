/*
 * Serializable table from asset name to bundle name and file extension. Unity cannot serialize the
 * dictionary, so before serializing it is flattened into two parallel arrays with matching
 * indices. After deserializing, the dictionary is rebuilt from those arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.AssetManagement
{
	public class AssetBundleMapping : UnityScriptableObject, ISerializationCallbackReceiver
	{
		#region structs
		[Serializable]
		public struct Value
		{
			public string bundleName;
			public string extension;

			public Value(string assetBundleName, string fileExtension)
			{
				bundleName = assetBundleName;
				extension = fileExtension;
			}
		}
		#endregion

		#region variables
		public Dictionary<string, Value> assetBundleMapping = new Dictionary<string, Value>();

		[SerializeField]
		private string[] keyList;

		[SerializeField]
		private Value[] valueList;
		#endregion

		#region ISerializationCallbackReceiver
		public virtual void OnBeforeSerialize()
		{
			int index = 0;
			int count = assetBundleMapping.Count;

			keyList = new string[count];
			valueList = new Value[count];

			foreach(string key in assetBundleMapping.Keys)
			{
				keyList[index] = key;
				valueList[index] = assetBundleMapping[key];
				index++;
			}
		}

		public virtual void OnAfterDeserialize()
		{
			assetBundleMapping.Clear();
			int count = keyList.Length;

			// The arrays must match pair by pair; a repeated key in keyList makes Add throw.
			if(valueList.Length != count)
			{
				throw new InvalidOperationException("Key and value lists do not match length");
			}
			for(int index = 0; index < count; index++)
			{
				assetBundleMapping.Add(keyList[index], valueList[index]);
			}
		}
		#endregion
	}
}
