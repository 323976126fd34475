/*
 * Notification types triggered by UiManager. NotificationUiPanel is sent with Opened when Load
 * finishes a panel and with Closed when the panel shuts down. The two occlusion notifications
 * carry no data and mark when full-screen occlusion by UI starts and when it stops.
 */
using UnityEngine;

namespace DallaVo.Ui
{
    public class NotificationUiPanel : DallaVo.NotificationManagement.INotification
    {
        public enum State
        {
            Opened,
            Closed
        }
        
        public readonly UiManager.Panel Panel;
        public readonly State PanelState;
        
        public NotificationUiPanel(UiManager.Panel uiPanel, State state)
        {
            Panel = uiPanel;
            PanelState = state;
        }
    }

    public class ScreenHasBecomeOccludedByUiNotification : DallaVo.NotificationManagement.INotification
    {
        public ScreenHasBecomeOccludedByUiNotification()
        {

        }
    }

    public class ScreenHasStoppedBeingOccludedByUiNotification : DallaVo.NotificationManagement.INotification
    {
        public ScreenHasStoppedBeingOccludedByUiNotification()
        {

        }
    }
}
