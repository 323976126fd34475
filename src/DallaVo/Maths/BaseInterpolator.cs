using DallaVo.Helper;
using UnityEngine;

namespace DallaVo.Maths
{
	/// <summary>
	/// The base interpolator exposes some functionality which cannot be exposed in the BaseManager or anywhere else.
	/// It's also used to association the 'type' that the manager derrives from
	/// </summary>
	public abstract class BaseInterpolator : IDebugLogType
	{
		protected static readonly DebugHelper.LineAttributes resultDebugLineAttributes = new DebugHelper.LineAttributes(Color.magenta, 10);
		protected static bool renderDebugLines = false;

		protected BaseInterpolator()
		{
		}
	}
}
