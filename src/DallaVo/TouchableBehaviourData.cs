/*
 * Bundles one touch's data, its raycast hit and a pressure-touch flag into a record whose readonly
 * fields are set once in the constructor.
 */
using UnityEngine;

namespace DallaVo
{
public class TouchableBehaviourData
{
    public readonly TouchData TouchData;
    public readonly RaycastHit RaycastHit;
    
    public readonly bool PressureTouch;

	public TouchableBehaviourData (
        TouchData data,
        RaycastHit hit,
        bool pressure
    )
	{
        TouchData = data;
        RaycastHit = hit;
        PressureTouch = pressure;
	}
}
}
