using DallaVo.Execution;
using DallaVo.NotificationManagement;

namespace DallaVo.UnityWrapper
{
    /// <summary>
    /// What an ObjectWrapper calls on its owner: the update methods that RegisterForUpdate runs each
    /// frame of the chosen phase until they return Finished. The owner is also a listener, so it can
    /// stop its own notifications on shutdown.
    /// </summary>
    public interface IObjectWrapperEvents : INotificationListener
    {
        UpdateState OnUpdate();

        UpdateState OnLateUpdate();

        UpdateState OnFixedUpdate();
    }
}
