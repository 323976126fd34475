/*
 * Drives a float property on a mesh renderer's material from an animation curve. Setup succeeds
 * only when the base setup does and a renderer is assigned. Each refresh writes CurrentCurveValue
 * under shaderPropertyName.
 */
using UnityEngine;


namespace DallaVo.Ui
{
	public class Ui3dAnimatePopulatorShaderFloatProperty : UiAnimatePopulatorCurve
	{
		[SerializeField]
		private MeshRenderer meshRenderer;
		[SerializeField]
		private string shaderPropertyName;

		protected override bool Setup()
		{
			if (!base.Setup())
			{
				return false;
			}
			else if (meshRenderer == null)
			{
				return false;
			}

			return true;
		}

		protected override void RefreshAnimate()
		{
			if (meshRenderer != null)
			{
				meshRenderer.material.SetFloat(this.shaderPropertyName, CurrentCurveValue);
			}
		}
	}
}
