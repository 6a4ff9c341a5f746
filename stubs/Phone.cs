// Stand-ins for what the phone itself offers: the haptic feedback plugin (a singleton whose Trigger does
// nothing the player could feel: there is no device), the toast plugin (the toast is printed) and the mobile
// notifications sample (it keeps, prints and cancels scheduled notifications).
using System;
using System.Collections.Generic;
using UnityEngine;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType { SelectionChange, ImpactLight, ImpactMedium, ImpactHeavy, Success, Warning, Failure }

    private static iOSHapticFeedback instance;
    public static iOSHapticFeedback Instance => instance ??= new iOSHapticFeedback();

    public void Trigger(iOSFeedbackType type)
    {
    }
}

namespace ToastPlugin
{
    public static class ToastHelper
    {
        public static void ShowToast(string text, bool isLong) => Debug.Log("[Toast] " + text);
    }
}

namespace NotificationSamples
{
    public struct GameNotificationChannel
    {
        public string Name;
        public GameNotificationChannel(string id, string name, string description) => Name = name;
    }

    public interface IGameNotification
    {
        string Title { get; set; }
        string Body { get; set; }
        DateTime? DeliveryTime { get; set; }
    }

    public class GameNotificationsManager : MonoBehaviour
    {
        private sealed class Notification : IGameNotification
        {
            public string Title { get; set; }
            public string Body { get; set; }
            public DateTime? DeliveryTime { get; set; }
        }

        private readonly List<IGameNotification> scheduled = new();
        public bool Initialized { get; private set; }

        public void Initialize(params GameNotificationChannel[] channels)
        {
            Initialized = true;
            Debug.Log($"[Notifications] initialised, channel \"{channels[0].Name}\"");
        }

        public IGameNotification CreateNotification() => new Notification();

        public void ScheduleNotification(IGameNotification notification)
        {
            scheduled.Add(notification);
            Debug.Log($"[Notifications] scheduled \"{notification.Title}\" for {notification.DeliveryTime:yyyy-MM-dd HH:mm}: {notification.Body}");
        }

        public void CancelAllNotifications()
        {
            Debug.Log($"[Notifications] cancelled {scheduled.Count}");
            scheduled.Clear();
        }
    }
}
