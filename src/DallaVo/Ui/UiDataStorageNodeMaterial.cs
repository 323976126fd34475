/*
 * Holds per-shader-property colour and float values. FindShader returns the first array entry
 * whose ShaderName equals the name, or the type's default when none does.
 */
using System;
using DataModuleExtensions = DallaVo.DataManagement.DataStorage.DataModuleExtensions;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeMaterial : UiDataStorageNode
	{
		public ColourShaderValue[] colourShaderValue = new ColourShaderValue[0];
		public FloatShaderValue[] floatShaderValue = new FloatShaderValue[0];

		public T FindShader<T>(T[] array, string shaderName) where T : IShaderName
		{
			return Array.Find<T>(array, item => item.ShaderName == shaderName);
		}
	}
}
