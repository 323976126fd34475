/*
 * A Manager subclass holding a logging configuration field; its initialisation only defers to the
 * base Manager.
 */
using DallaVo.Io.Path;

namespace DallaVo
{
    public class DebugLoggingConfigurationManager : Manager
    {
        DebugLoggingConfiguration configuration;
        #region Lifecycle

        protected override void OnInitialise()
        {
            base.OnInitialise();
        }
        #endregion // Lifecycle
    }
}
