/*
 * A ScriptableObject asset holding one shared bool; both method pairs overwrite Value, either with
 * a given bool or by copying another asset's current value.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Global/Flag")]
public class BoolVariable : ScriptableObject
{
	public bool Value;

	public void SetValue(bool value)
	{
		Value = value;
	}

	public void SetValue(BoolVariable variable)
	{
		Value = variable.Value;
	}

	public void ApplyChange(bool value)
	{
		Value = value;
	}

	public void ApplyChange(BoolVariable variable)
	{
		Value = variable.Value;
	}
}
