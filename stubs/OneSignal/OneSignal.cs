// Stand-in for the OneSignal SDK's (2.x) builder API (global namespace), plain: EndInit records the app id, handlers and in-focus option.
using System;

public class OSNotification
{
}

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    /// <summary>Stand-in extra: the settings of the last EndInit (null before it).</summary>
    public static UnityBuilder current;

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
    }

    public class UnityBuilder
    {
        public string appID;
        public string googleProjectNumber;
        public NotificationReceived notificationReceived;
        public NotificationOpened notificationOpened;
        public OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

        public UnityBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            notificationReceived = handler;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            notificationOpened = handler;
            return this;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            inFocusDisplayType = display;
            return this;
        }

        public void EndInit()
        {
            // In this stub EndInit only keeps this builder in current and prints the app id, while
            // the SDK's EndInit starts the native plugin with these settings; here the stored
            // handlers are never called.
            current = this;
            Console.Out.WriteLine("[OneSignal] started " + appID);
        }
    }
}
