// Stands in for the UnityEngine.AI namespace, which a game file imports without calling into it:
// NavMeshAgent is present as a component type only; no navigation mesh is built.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour { }
}
