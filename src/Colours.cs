/*
 * Holds two player colours as static fields, so every caller reads the same values.
 */
using UnityEngine;

public class Colours : ScriptableObject
{
    [SerializeField]
    public static Color defaultPlayerAgentColour;
    [SerializeField]
    public static Color leaderPlayerAgentColour;
}
