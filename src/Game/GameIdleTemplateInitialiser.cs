/*
 * Extends the template initialiser with a nested enum of modes: none plus three day-two-retention
 * variants.
 */
namespace Game
{
    using Template;
    using UnityEngine;

    public class GameIdleTemplateInitialiser : IdleTemplateInitialiser
    {
        public enum ExperimentMode
        {
            None,
            DayTwoRetention,
            DayTwoRetentionSlow,
            DayTwoRetentionFast
        }
    }
}
