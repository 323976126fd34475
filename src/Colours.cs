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

    [SerializeField]
    private Color defaultPlayerAgentColourValue;
    [SerializeField]
    private Color leaderPlayerAgentColourValue;

    private void OnEnable()
    {
        defaultPlayerAgentColour = defaultPlayerAgentColourValue;
        leaderPlayerAgentColour = leaderPlayerAgentColourValue;
    }
}
