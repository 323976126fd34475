/*
 * Exposes the serialized id and colour pairs as a dictionary. The dictionary is built on first
 * access and cached, so later changes to shaderColourList are not reflected.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeMesh : UiDataStorageNode
	{
		[UnityEngine.SerializeField] private ShaderColour[] shaderColourList;

		Dictionary<string, ColourValue> cachedShaderColourMap;
		public Dictionary<string, ColourValue> ShaderColourMap
		{
			get
			{
				if (cachedShaderColourMap == null)
				{
					cachedShaderColourMap = new Dictionary<string, ColourValue>();

					Array.ForEach(shaderColourList, item =>
					{
						// Dictionary.Add throws on a duplicate or null id, so ids must be unique
						// and set.
						cachedShaderColourMap.Add(item.id, item.colour);
					});
				}

				return cachedShaderColourMap;
			}
		}

		[Serializable]
		private class ShaderColour
		{
			public string id;
			public ColourValue colour;
		}
	}
}
