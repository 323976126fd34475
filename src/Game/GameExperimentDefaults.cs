/*
 * Declares an empty class marked Serializable; it holds no fields or behaviour.
 */
namespace Game
{
    using System;

    [Serializable]
    public class GameExperimentDefaults
    {
    }
}
