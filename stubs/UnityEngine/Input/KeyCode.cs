// Stand-in for UnityEngine.KeyCode: the keys the game asks about, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        D = 100,
        N = 110,
    }
}
