/*
 * Builds a readable path by recursing up to the root: a root gives "Scene:Root", and each child
 * appends "/Name", as in "Scene:Root/Arm/Hand".
 */
using UnityEngine;

namespace DallaVo.Helper
{
	public static class TransformHelper
    {
        #region Public Methods

        public static string GetPathOfNames(Transform transform)
        {
            Transform parent = transform.parent;

            if (parent == null)
            {
                return transform.gameObject.scene.name + ":" + transform.name;
            }

            return GetPathOfNames(parent) + "/" + transform.name;
        }

        #endregion Public Methods
    }
}
