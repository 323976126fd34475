/*
 * ScriptableObject asset holding an experiment list and a debug experiment mode.
 */
using UnityEngine;

namespace Template
{
    public class IdleTemplateInitialiserData : ScriptableObject
    {
        public IdleTemplateInitialiser.Experiment[] experimentList;

        public Game.GameIdleTemplateInitialiser.ExperimentMode debugExperiment;
    }
}
