// Stand-in for the Firebase Analytics plugin: events and screens go to the log.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Debug.Log("Analytics event: " + name);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("Analytics screen: " + screenName);
        }
    }
}
