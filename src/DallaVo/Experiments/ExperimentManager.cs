/*
 * Base of the application's experiment manager. The subclass creates its experiment variables
 * (with their default values) and then calls Initialise, which fetches the variant of each running
 * experiment from the remote-config service and hands every one to ActivateExperimentVariant, after
 * PrepareForActivate has cleared what an earlier session stored.
 */
using System;
using System.Collections.Generic;

namespace DallaVo.Experiments
{
    public abstract class ExperimentManager : Manager
    {
        #region Types
        /// <summary>
        /// The remote-config service: it answers with the variant assigned to each experiment.
        /// </summary>
        internal interface IRemoteConfigService
        {
            void Fetch(Action<IDictionary<string, string>> onFetched);
        }
        #endregion

        #region Members
        private readonly IRemoteConfigService remoteConfigService = new RemoteConfigService();
        #endregion

        #region Methods
        protected abstract void PrepareForActivate();

        protected abstract void ActivateExperimentVariant(string experiment, string variant);

        /// <summary>
        /// Fetches and activates the experiment variants; call it after creating the variables.
        /// </summary>
        protected void Initialise()
        {
            remoteConfigService.Fetch(variantsByExperiment =>
            {
                PrepareForActivate();

                foreach (var pair in variantsByExperiment)
                {
                    ActivateExperimentVariant(pair.Key, pair.Value);
                }
            });
        }
        #endregion
    }
}
