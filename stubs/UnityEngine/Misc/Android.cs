// Stands in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Java interop). Off Android (the default:
// Application.platform is the machine's desktop player) they fail as Unity's do off a device: constructing
// one throws. When the host plays an Android device (Application.platform = Android), the device's Java side
// is a plain stand-in holding only the class the game calls, java.util.Locale, answered from the culture.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) : this(className) { }

        internal AndroidJavaObject(string className)
        {
            if (Application.platform != RuntimePlatform.Android || className != "java.util.Locale")
            {
                throw Unavailable(className);
            }
            this.className = className;
        }

        internal static Exception Unavailable(string className)
        {
            return new Exception("JNI: " + className + " is unavailable: Java interop needs an Android device");
        }

        public void Call(string methodName, params object[] args) { throw Unavailable(className + "." + methodName); }

        public T Call<T>(string methodName, params object[] args)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            string[] parts = culture.Name.Split('-');
            switch (methodName)
            {
                case "getLanguage": return (T)(object)(parts[0].Length > 0 ? parts[0] : "en");
                case "getCountry": return (T)(object)(parts.Length > 1 ? parts[parts.Length - 1] : "US");
                case "getScript": return (T)(object)(parts.Length > 2 ? parts[1] : "");
            }
            throw Unavailable(className + "." + methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(className);
            }
            throw Unavailable(className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName) { throw Unavailable(className + "." + fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
