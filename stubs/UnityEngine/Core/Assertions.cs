// Stands in for the UnityEngine.Assertions namespace, which the game imports without calling any of its members.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
