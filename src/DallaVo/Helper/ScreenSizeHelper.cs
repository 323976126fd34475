/*
 * Reads resolution, pixel density, diagonal size and a rough aspect ratio class from Unity's
 * Screen values, and converts lengths between pixels and inches. ScreenDpi is the base of the size
 * and of both conversions, so its fallback affects every result.
 */
using UnityEngine;

namespace DallaVo.Helper
{
    public class ScreenSizeHelper
    {
        #region Nested Types

        public enum AspectRatio
        {
            Unlisted,
            FourByThree,
            SixteenByNine,
            SixteenByTen
        };

        #endregion Nested Types

        #region Fields

        /// <summary>
        /// Assumed diagonal in inches, used only when Unity reports no usable dpi.
        /// </summary>
        private const float DefaultScreenSize = 5.5f;

        #endregion Fields

        #region Properties

        public static Vector2 ScreenResolution
        {
            get
            {
                return new Vector2(Screen.width, Screen.height);
            }
        }

        public static float ScreenDpi
        {
            get
            {
                // With no usable dpi, density is estimated as diagonal pixels over 5.5 inches:
                // 1920 × 1080 has a diagonal of about 2203 pixels, which gives about 400 dpi.
                if (Screen.dpi < 1f)
                    return new Vector2(Screen.width, Screen.height).magnitude / DefaultScreenSize;

                return Screen.dpi;
            }
        }

        public static float PhysicalScreenSizeInInches
        {
            get
            {
                Vector2 screenResolution = ScreenResolution;
                float screenSizeInInches = Mathf.Sqrt(Mathf.Pow(screenResolution.x, 2) + Mathf.Pow(screenResolution.y, 2)) / ScreenDpi;
                return screenSizeInInches;
            }
        }

        #endregion Properties

        #region Public Methods

        public static float ConvertPixelsToInches(float pixels)
        {
            // Multiplying by diagonal inches over diagonal pixels is the same as dividing by
            // ScreenDpi, so under the fallback 2203 pixels come out as 5.5 inches.
            return pixels / ScreenResolution.magnitude * PhysicalScreenSizeInInches;
        }

        public static Vector2 ConvertPixelsToInches(Vector2 pixels)
        {
            return new Vector2(ConvertPixelsToInches(pixels.x), ConvertPixelsToInches(pixels.y));
        }

        public static float ConvertInchesToPixels(float inches)
        {
            return inches * ScreenDpi;
        }

        public static Vector2 ConvertInchesToPixels(Vector2 inches)
        {
            return new Vector2(ConvertInchesToPixels(inches.x), ConvertInchesToPixels(inches.y));
        }

        public static AspectRatio CurrentAspectRatio
        {
            get
            {
                // Height over width, so landscape screens give values below 1: 768/1024 = 0.75 is
                // 4:3, 1080/1920 = 0.5625 is 16:9 and 1200/1920 = 0.625 is 16:10. Portrait screens
                // and a zero width fall through to Unlisted.
                var aspectRatio = (float)Screen.height / Screen.width;

                if (aspectRatio > 0.74f && aspectRatio < 0.76f)
                    return AspectRatio.FourByThree;

                if (aspectRatio > 0.5525 && aspectRatio < 0.5725)
                    return AspectRatio.SixteenByNine;

                if (aspectRatio > 0.615 && aspectRatio < 0.635f)
                    return AspectRatio.SixteenByTen;

                return AspectRatio.Unlisted;
            }
        }

        #endregion Public Methods
    }
}
