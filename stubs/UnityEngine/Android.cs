// Stand-in for UnityEngine (Unity engine API): the Java bridge (AndroidJavaObject and friends); there is no device, so calls do nothing and return defaults.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's jvalue holds one JNI argument in overlapping fields, one for each primitive and
    /// object type; this one has no fields.
    /// </summary>
    public struct jvalue
    {
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }

        public void CallStatic(string methodName, params object[] args) { }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }

        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }

        public IntPtr GetRawClass() { return IntPtr.Zero; }

        public IntPtr GetRawObject() { return IntPtr.Zero; }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
    }

    public static class AndroidJNIHelper
    {
        public static jvalue[] CreateJNIArgArray(object[] args) { return new jvalue[args.Length]; }

        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return IntPtr.Zero; }
    }
}
