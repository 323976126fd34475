// Stand-in for UnityEngine.Rigidbody: a body whose velocity (and gravity, when used) Physics.Simulate
// integrates each fixed step unless it is kinematic.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }
}
