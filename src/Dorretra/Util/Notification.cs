/*
 * Thin facade over AndroidPlugin for local notifications. Scheduling always cancels through the
 * plugin first and then schedules, so both requests reach the UI thread in that order.
 * Registration and badge reset do nothing.
 */
using UnityEngine;

using Dorretra.Util;

namespace Dorretra.Util
{
    public class Notification
    {
        private const string ANDROID_CLASS = "com.dorretra.unityplugin.DorretraNotification";

        private const string NotificationId = "notiId";

        public static void RegisterNotifications()
        {
           
        }

        /// <summary>
        /// When the caller omits notificationId, it defaults to -1, which is forwarded as is.
        /// </summary>
        public static void ScheduledLocalNotifications(string title, string body, int time , int notificationId = -1)
        {
            CancelNotiifcation();
            AndroidPlugin.ScheduledLocalNotifications(title,body, time, notificationId);
        }

        public static void CancelNotiifcation()
        {
            AndroidPlugin.CancelNotiifcation();
        }

        public static void ResetAppBadgeIcon()
        {

        }
    }
}
