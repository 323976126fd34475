/*
 * Extends the template initialiser with four arcade-side managers that its subclasses can reach as
 * properties.
 */
using DallaVo;
using DallaVo.LocalNotifications;

namespace Template
{
    /// <summary>
    /// Initialiser of the arcade lineage (TemplateGameManager): adds the keyboard, store, screen
    /// capture and local notification managers.
    /// </summary>
    public abstract class GameTemplateInitialiser : TemplateInitialiser
    {
        public KeyboardManager KeyboardManager { get; private set; }
        public TemplateStoreManager StoreManager { get; private set; }
        public ScreenCaptureManager ScreenCaptureManager { get; private set; }
        public LocalNotificationManager LocalNotificationManager { get; private set; }

        protected override void OnInitialise()
        {
            // The base runs first, so the configuration and the shared template managers exist
            // before these four are acquired.
            base.OnInitialise();

            KeyboardManager = AcquireManager<KeyboardManager>();
            StoreManager = AcquireManager<TemplateStoreManager>();
            ScreenCaptureManager = AcquireManager<ScreenCaptureManager>();
            LocalNotificationManager = AcquireManager<LocalNotificationManager>();
        }
    }
}
