// Stand-in for the analytics and social services (Firebase Analytics, Facebook, AppsFlyer): each
// call is kept where a check can read it; nothing is sent.
using System;
using System.Collections.Generic;

namespace Firebase
{
    public static class FirebaseApp { }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>Stand-in only: the events logged and the user properties set.</summary>
        public static readonly List<string> Events = new List<string>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        public static void LogEvent(string name) => Events.Add(name);
        public static void SetUserProperty(string name, string property) => UserProperties[name] = property;
    }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }
        public static void ActivateApp() { }
    }
}

public static class AppsFlyer
{
    /// <summary>Stand-in only: the events tracked.</summary>
    public static readonly List<string> Events = new List<string>();
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) => Events.Add(eventName);
}
