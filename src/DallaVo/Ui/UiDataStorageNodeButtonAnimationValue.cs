/*
 * Gives the button Animation enumeration its own data storage node value type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeButtonAnimationValue : UiDataStorageNodeEnumerationValue< UiDataStorageNodeButton.Animation >
	{
		
	}
	
}
