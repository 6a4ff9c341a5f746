/*
 * Schedules local notifications while the app is in the background and cancels them when it
 * returns. Start creates the channel and clears anything pending. On pause, each configured
 * notification is scheduled at its time of day for each of the next repeatRegister days, starting
 * today. A slot is only used when it lies at least its minimum delay ahead of now. Test mode
 * instead queues nine messages one minute apart.
 */
using UnityEngine;
using System;
using System.Linq;
using Sirenix.OdinInspector;
using NotificationSamples;
using System.Collections.Generic;

public class Notifications : MonoBehaviour
{
    [SerializeField] private GameNotificationsManager manager;
    /// <summary>
    /// The number of days, counting today, for which notifications are scheduled.
    /// </summary>
    [SerializeField, BoxGroup("Notifications Settings", centerLabel:true, showLabel:true, GroupID = "settings"), HideIf("TestMode")] private int repeatRegister = 7;
    [SerializeField, BoxGroup("Notifications Settings", centerLabel:true, showLabel:true, GroupID = "settings"), HideIf("TestMode")] private string ChannelId = "";
    [SerializeField, BoxGroup("Notifications Settings", centerLabel:true, showLabel:true, GroupID = "settings"), HideIf("TestMode")] private List<NotificationObject> notifications;
    
    [SerializeField] private bool TestMode;

    private void Start()
    {
        var channel = new GameNotificationChannel(ChannelId, "Idle Grass Cutter", "Generic notifications");
        manager.Initialize(channel);
        
        // Clears notifications left over from an earlier pause that the player came back before.
        Unregister();
    }

    private void Register()
    {
        if (TestMode)
        {
            RegisterTest();
            return;
        }
        
        // Now and today are captured once, so every slot is measured against the same moment.
        var now = DateTime.Now;
        var day = DateTime.Today;
        Enumerable.Range(0, repeatRegister)
            .ToList()
            .ForEach(x =>
            {
                var currentDay = day.AddDays(x);
                // With now at 20:00, a 21:00 target and a 2-hour minimum delay, today's slot is
                // only 1 hour away and is skipped; tomorrow's is 25 hours away and is scheduled.
                notifications.Where(y => currentDay + y.TargetTime - now >= y.MinTimeDelta).ToList().ForEach(y =>
                {
                    var notificationPlayDatetime = currentDay + y.TargetTime;
                    
                    var notification = manager.CreateNotification();
                    notification.Title = y.notificationTitle;
                    notification.Body = y.notificationMessage;
                    notification.DeliveryTime = notificationPlayDatetime;
                    
                    manager.ScheduleNotification(notification);
                });
            });
    }

    private void RegisterTest()
    {
        var now = DateTime.Now;
        Enumerable.Range(0, 3).ToList().ForEach(x =>
        {
            Enumerable.Range(0, 3).ToList().ForEach(y =>
            {
                var notification = manager.CreateNotification();
                notification.Title = $"Test Title #{y + 1} iteration ${x + 1}";
                notification.Body = $"Test Message #{y + 1} iteration ${x + 1}";
                // Delivery offsets run from x*3+y+1, so the nine messages arrive 1 to 9 minutes
                // from now.
                notification.DeliveryTime = now + new TimeSpan(0, x * 3 + y + 1, 0);
                manager.ScheduleNotification(notification);
            });
        });
    }

    private void Unregister()
    {
        if (TestMode)
        {
            // Both modes cancel all notifications.
            manager.CancelAllNotifications();
            return;
        }
        
        manager.CancelAllNotifications();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // A pause before Start has initialized the manager does nothing.
        if(!manager.Initialized)
            return;
        
        if (pauseStatus)
            Register();
        else
            Unregister();
    }

    [Serializable]
    public class NotificationObject
    {
        [TextArea] public string notificationMessage;
        [TextArea] public string notificationTitle;

        /// <summary>
        /// Hour and minute of the delivery time of day, bounded to 0–23 and 0–59 in the inspector.
        /// </summary>
        [HorizontalGroup("time", 0, 0, 0, 0), BoxGroup("time/currentTime", true, true, GroupName = "Target time"),
         HorizontalGroup("time/currentTime/time", 0, 0, 0, 0), LabelWidth(15),
         MinValue(0), MaxValue(23), LabelText("H"), SerializeField] private int h;

        [HorizontalGroup("time/currentTime/time", 0, 0, 0, 0), LabelWidth(15),
         MinValue(0), MaxValue(59), LabelText("M"), SerializeField] private int m;
        
        /// <summary>
        /// The minimum lead time before delivery; hours have no upper bound, so it can exceed a day
        /// and rule out the nearer days.
        /// </summary>
        [BoxGroup("time/timeSpan", true, true, GroupName = "Min time delta"),
         HorizontalGroup("time/timeSpan/time", 0, 0, 0, 0), LabelWidth(15),
         MinValue(0),LabelText("H"), SerializeField] private int spanH;

        [HorizontalGroup("time/timeSpan/time", 0, 0, 0, 0), LabelWidth(15),
         MinValue(0), MaxValue(59), LabelText("M"), SerializeField] private int spanM;

        public TimeSpan MinTimeDelta => new TimeSpan(spanH, spanM, 0);
        public TimeSpan TargetTime => new TimeSpan(h, m, 0);
    }
}
