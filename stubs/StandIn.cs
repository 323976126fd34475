// Stand-in marker for the stubs assembly: the engine and outside libraries that the game calls
// are replaced here (see README.md, "Stand-ins").
namespace StandIns
{
    internal static class StandIn
    {
    }
}
