// Stand-in for UnityEngine.Screen and UnityEngine.ScreenOrientation: a device screen whose size and dpi
// the host sets (defaults: a 1080x1920 portrait phone at 420 dpi).
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public static class Screen
    {
        static ScreenOrientation orientationValue;

        static Screen()
        {
            Reset();
            Engine.Resetting += Reset;
        }

        static void Reset()
        {
            width = 1080;
            height = 1920;
            dpi = 420f;
            orientationValue = ScreenOrientation.Portrait;
        }

        /// <summary>Pixel width; settable by the host.</summary>
        public static int width { get; set; }
        /// <summary>Pixel height; settable by the host.</summary>
        public static int height { get; set; }
        /// <summary>Dots per inch; settable by the host (0 when unknown).</summary>
        public static float dpi { get; set; }

        /// <summary>Setting a fixed orientation turns the screen, so width and height swap when it changes between portrait and landscape.</summary>
        public static ScreenOrientation orientation
        {
            get { return orientationValue; }
            set
            {
                if (value == ScreenOrientation.AutoRotation || value == ScreenOrientation.Unknown) return;
                bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if (landscape != (width > height) && width != height) { int w = width; width = height; height = w; }
                orientationValue = value;
            }
        }
    }
}
