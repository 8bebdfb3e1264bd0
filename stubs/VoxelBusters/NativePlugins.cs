// Stands in for VoxelBusters Native Plugins: local notifications kept in memory; sharing prints what is shared.
using System;
using System.Collections;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    public enum eShareResult
    {
        CLOSED,
        SUCCEEDED
    }

    public class CrossPlatformNotification
    {
        internal string Id;

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public string SoundName { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public string GetNotificationID()
        {
            return Id;
        }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }
    }

    public class NotificationService
    {
        public delegate void RegisterForRemoteNotificationCompletion(string _deviceToken, string _error);
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;

        private static readonly List<CrossPlatformNotification> Scheduled = new List<CrossPlatformNotification>();
        private static int _lastId;
        private NotificationType _enabledTypes;

        static NotificationService()
        {
            UnityEngine.Host.PlayerLoop.Resetting += () => Scheduled.Clear();
        }

        // The local notifications now scheduled, for inspection.
        public static IReadOnlyList<CrossPlatformNotification> ScheduledNotifications
        {
            get { return Scheduled.AsReadOnly(); }
        }

        // Host side: the user opens the app from a scheduled notification; it leaves the list and the app hears it launched with it.
        public static void Launch(CrossPlatformNotification notification)
        {
            Scheduled.Remove(notification);
            if (DidLaunchWithLocalNotificationEvent != null)
            {
                DidLaunchWithLocalNotificationEvent(notification);
            }
        }

        public void RegisterNotificationTypes(NotificationType _notificationTypes)
        {
            _enabledTypes = _notificationTypes;
        }

        public NotificationType EnabledNotificationTypes()
        {
            return _enabledTypes;
        }

        // There is no push service here, so registering reports an error.
        public void RegisterForRemoteNotifications()
        {
            if (DidFinishRegisterForRemoteNotificationEvent != null)
            {
                DidFinishRegisterForRemoteNotificationEvent(null, "Remote notifications are not available");
            }
        }

        public void UnregisterForRemoteNotifications()
        {
        }

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            _notification.Id = (++_lastId).ToString();
            Scheduled.Add(_notification);
            return _notification.Id;
        }

        public void CancelLocalNotification(string _notificationID)
        {
            Scheduled.RemoveAll(n => n.Id == _notificationID);
        }

        public void CancelAllLocalNotification()
        {
            Scheduled.Clear();
        }

        // Clears the delivered ones from the notification bar; nothing was delivered here.
        public void ClearNotifications()
        {
        }
    }

    public interface IShareView
    {
    }

    public class ShareSheet : IShareView
    {
        public string Text { get; set; }
    }

    public class FBShareComposer : IShareView
    {
        public string Text { get; set; }
        public string URL { get; set; }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult _result);

        public bool IsFBShareServiceAvailable()
        {
            // A fixed true in this stub; the real plugin reports whether the device can post to
            // Facebook at the time.
            return true;
        }

        // Prints what is shared; the user shares it.
        public void ShowView(IShareView _shareView, SharingCompletion _onCompletion)
        {
            var composer = _shareView as FBShareComposer;
            if (composer != null)
            {
                Console.WriteLine("[Share] Facebook: " + composer.Text + " " + composer.URL);
            }
            else
            {
                Console.WriteLine("[Share] " + ((ShareSheet)_shareView).Text);
            }
            if (_onCompletion != null)
            {
                // Every view ends in SUCCEEDED here, at once and with no user step; on a device
                // the plugin reports what the user did, and closing the sheet gives CLOSED.
                _onCompletion(eShareResult.SUCCEEDED);
            }
        }
    }

    public class NativeUI
    {
        // Anchors the iPad popover; there is no popover here.
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public static class NPBinding
    {
        public static NotificationService NotificationService { get; } = new NotificationService();
        public static Sharing Sharing { get; } = new Sharing();
        public static NativeUI UI { get; } = new NativeUI();
    }
}

namespace VoxelBusters.Utility
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumMaskFieldAttribute : Attribute
    {
        public EnumMaskFieldAttribute(Type enumType)
        {
        }
    }

    public static class StringExtensions
    {
        public static string GetPrintableString(this string _string)
        {
            return _string ?? "NULL";
        }
    }
}
