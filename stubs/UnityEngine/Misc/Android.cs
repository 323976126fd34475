// Stands in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Java interop). This is not an Android
// device, so, as Unity's do off a device, they fail: constructing one throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw Unavailable(className); }
        internal AndroidJavaObject() { }

        internal static Exception Unavailable(string className)
        {
            return new Exception("JNI: " + className + " is unavailable: Java interop needs an Android device");
        }

        public void Call(string methodName, params object[] args) { throw Unavailable(methodName); }
        public T Call<T>(string methodName, params object[] args) { throw Unavailable(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { throw Unavailable(methodName); }
        public T GetStatic<T>(string fieldName) { throw Unavailable(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw Unavailable(className); }
    }
}
