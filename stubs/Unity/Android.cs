// Stand-in for Unity's Android bridge (AndroidJavaClass, UnityEngine.Android.Permission) and for the
// native Android host's side of it: every static call the app makes on a Java class is recorded in
// AndroidHost, where the start program prints it and tests read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The native host's side: what the app sent it.</summary>
    public static class AndroidHost
    {
        public static readonly List<(string Class, string Method, string Event, string Message)> Calls = new List<(string, string, string, string)>();
        /// <summary>Raised for each HandleEvent(event, message) call.</summary>
        public static event Action<string, string> EventSent;

        internal static void Receive(string cls, string method, object[] args)
        {
            string ev = args.Length > 0 ? args[0]?.ToString() : "";
            string msg = args.Length > 1 ? args[1]?.ToString() : "";
            Calls.Add((cls, method, ev, msg));
            if (method == "HandleEvent") EventSent?.Invoke(ev, msg);
        }
    }

    public class AndroidJavaClass
    {
        readonly string m_ClassName;
        public AndroidJavaClass(string className) { m_ClassName = className; }
        public void CallStatic(string methodName, params object[] args) { AndroidHost.Receive(m_ClassName, methodName, args); }
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        static readonly HashSet<string> s_Granted = new HashSet<string>();
        public static bool HasUserAuthorizedPermission(string permission) { return s_Granted.Contains(permission); }
        /// <summary>The device's user grants what is asked.</summary>
        public static void RequestUserPermission(string permission) { s_Granted.Add(permission); }
    }
}
