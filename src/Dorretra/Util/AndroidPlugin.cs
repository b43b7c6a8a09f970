/*
 * Forwards clipboard and local-notification requests from C# to the current Android activity
 * through Unity's Java bridge. Each method looks up the activity from the Unity player class on
 * every call, then posts a runnable with runOnUiThread so that the named Java method runs on
 * Android's UI thread. The Java methods themselves must exist on that activity.
 */
using UnityEngine;

namespace Dorretra.Util
{ 
    public class AndroidPlugin
    {
        const string className = "com.unity3d.player.UnityPlayer";
        private static AndroidJavaObject activityContext = null;

        public static void CopyMessgeToClipBord(string messge)
        {
            // The using block releases the Java class handle, while the activity object fetched
            // inside stays captured by the runnable.
            using (AndroidJavaClass jc = new AndroidJavaClass(className))
            {
                AndroidJavaObject activityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
                activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    activityContext.Call("copyMessage", messge);
                }));
            }
        }

        public static void ScheduledLocalNotifications(string title, string body, int time , int notificationId)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(className))
            {
                AndroidJavaObject activityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
                activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    // All four values pass through unchanged, and their meaning is decided by the
                    // Java method.
                    activityContext.Call("ScheduledLocalNotifications",title, body , time , notificationId);
                }));
            }
        }
        

        public static void CancelNotiifcation()
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(className))
            {
                AndroidJavaObject activityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
                activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    activityContext.Call("CancelNotiifcation");
                }));
            }
        }
    }
}
