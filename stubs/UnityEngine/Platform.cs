// Stands in for Unity's device and network bridges: WWW, AndroidJavaObject and AndroidJavaClass.
// The editor path that runs here does not reach them; they answer plainly.
using System;

namespace UnityEngine
{
    public sealed class WWW
    {
        public WWW(string url, byte[] postData) { }
        public bool isDone => true;
        public string text => "";
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => default;
    }
}
