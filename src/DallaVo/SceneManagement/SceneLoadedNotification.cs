/*
 * Notification that carries the scene that was loaded.
 */
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo.SceneManagement
{
    public class SceneLoadedNotification : INotification
    {
        public readonly SceneManager.IScene scene;
        
        public SceneLoadedNotification(SceneManager.IScene scene)
        {
            this.scene = scene;
        }
    }
}
