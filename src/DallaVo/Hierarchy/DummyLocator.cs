/*
 * Holds position, rotation and scale as plain settable values. The constructors default rotation
 * to identity and scale to one, and forward is computed from the current rotation on every read.
 */
using UnityEngine;
using DallaVo.Maths;

namespace DallaVo.Hierarchy
{
	public class DummyLocator : IMutableLocator, ILocator
	{
		public Vector3 position {get; set;}
		public Quaternion rotation {get; set;}
		public Vector3 scale {get; set;}
		public Normal forward { get{ return rotation.GetForward(); } }

		public DummyLocator( Vector3 position )
		{
			this.position = position;
			rotation = Quaternion.identity;
			scale = Vector3.one;
		}

		public DummyLocator( Vector3 position, Quaternion rotation )
		{
			this.position = position;
			this.rotation = rotation;
			scale = Vector3.one;
		}

		public DummyLocator( Vector3 position, Quaternion rotation, Vector3 scale )
		{
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
		}
	}
}
