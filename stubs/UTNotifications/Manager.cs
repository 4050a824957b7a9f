// Stand-in for the UTNotifications plug-in (UTNotifications.Manager): accepts every call and shows no notification.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class Manager : MonoBehaviour
    {
        private static Manager instance;

        /// <summary>
        /// Created on first use on its own object, as the plug-in does.
        /// </summary>
        public static Manager Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("UTNotificationsManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Manager>();
                }
                return instance;
            }
        }

        public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

        /// <summary>
        /// Never raised: there is no push provider here.
        /// </summary>
        public event OnSendRegistrationIdHandler OnSendRegistrationId;

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
        {
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
        {
        }

        public void CancelAllNotifications()
        {
        }
    }
}
