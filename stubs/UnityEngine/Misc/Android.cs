// Stands in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Java interop). Off Android (the default:
// Application.platform is the machine's desktop player) they fail as Unity's do off a device: constructing
// one throws. When the host plays an Android device (Application.platform = Android), the device's Java side
// is a plain stand-in holding only the classes the game calls: java.util.Locale (answered from the culture),
// and the share intent's android.content.Intent, android.net.Uri, java.util.ArrayList and the
// UnityPlayer's current activity, which records the intents it is asked to start.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly string[] deviceClasses =
        {
            "java.util.Locale", "android.content.Intent", "android.net.Uri", "java.util.ArrayList",
            "com.unity3d.player.UnityPlayer", "android.app.Activity"
        };

        /// <summary>The intents the device's current activity was asked to start.</summary>
        public static readonly List<AndroidJavaObject> StartedActivities = new List<AndroidJavaObject>();

        readonly string className;

        /// <summary>An intent's action, type and extras, a Uri's text or an ArrayList's items.</summary>
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public readonly List<object> Items = new List<object>();

        public AndroidJavaObject(string className, params object[] args) : this(className) { }

        internal AndroidJavaObject(string className)
        {
            if (Application.platform != RuntimePlatform.Android || Array.IndexOf(deviceClasses, className) < 0)
            {
                throw Unavailable(className);
            }
            this.className = className;
        }

        internal static Exception Unavailable(string className)
        {
            return new Exception("JNI: " + className + " is unavailable: Java interop needs an Android device");
        }

        public void Call(string methodName, params object[] args)
        {
            if (className != "android.app.Activity" || methodName != "startActivity") throw Unavailable(className + "." + methodName);
            StartedActivities.Add((AndroidJavaObject)args[0]);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (className + "." + methodName)
            {
                case "java.util.Locale.getLanguage": return (T)(object)LocalePart(0);
                case "java.util.Locale.getCountry": return (T)(object)LocalePart(2);
                case "java.util.Locale.getScript": return (T)(object)LocalePart(1);
                case "java.util.ArrayList.add": Items.Add(args[0]); return (T)(object)true;
                case "android.content.Intent.setAction": Values["action"] = args[0]; return (T)(object)this;
                case "android.content.Intent.setType": Values["type"] = args[0]; return (T)(object)this;
                case "android.content.Intent.putExtra":
                case "android.content.Intent.putParcelableArrayListExtra": Values[(string)args[0]] = args[1]; return (T)(object)this;
            }
            throw Unavailable(className + "." + methodName);
        }

        /// <summary>Language (0), script (1) or country (2) of the culture, as java.util.Locale gives them.</summary>
        static string LocalePart(int part)
        {
            string[] parts = CultureInfo.CurrentCulture.Name.Split('-');
            switch (part)
            {
                case 0: return parts[0].Length > 0 ? parts[0] : "en";
                case 1: return parts.Length > 2 ? parts[1] : "";
                default: return parts.Length > 1 ? parts[parts.Length - 1] : "US";
            }
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            AndroidJavaObject result;
            switch (className + "." + methodName)
            {
                case "java.util.Locale.getDefault": result = new AndroidJavaObject(className); break;
                case "android.net.Uri.parse": result = new AndroidJavaObject(className); result.Values["uri"] = args[0]; break;
                case "android.content.Intent.createChooser":
                    result = new AndroidJavaObject(className);
                    result.Values["action"] = "android.intent.action.CHOOSER";
                    result.Values["android.intent.extra.INTENT"] = args[0];
                    result.Values["android.intent.extra.TITLE"] = args[1];
                    break;
                default: throw Unavailable(className + "." + methodName);
            }
            return (T)(object)result;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            }
            if (className == "android.content.Intent" && fieldName.StartsWith("ACTION_"))
            {
                return (T)(object)("android.intent.action." + fieldName.Substring(7));
            }
            if (className == "android.content.Intent" && fieldName.StartsWith("EXTRA_"))
            {
                return (T)(object)("android.intent.extra." + fieldName.Substring(6));
            }
            throw Unavailable(className + "." + fieldName);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
