// Stand-in for Unity's Mobile Notifications sample (NotificationSamples): schedules are kept in memory and printed, nothing is delivered.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NotificationSamples
{
    public interface IGameNotification
    {
        int? Id { get; set; }
        string Title { get; set; }
        string Subtitle { get; set; }
        string Body { get; set; }
        string Data { get; set; }
        string Group { get; set; }
        bool ShouldAutoCancel { get; set; }
        DateTime? DeliveryTime { get; set; }
    }

    public struct GameNotificationChannel
    {
        public enum NotificationStyle { None = 0, Default = 3 }
        public enum PrivacyMode { Secret = -1, Private = 0, Public = 1 }

        /// <summary>Only the id is kept: nothing shows a channel's name, description or settings.</summary>
        public readonly string Id;

        public GameNotificationChannel(string id, string name, string description) : this(id, name, description, NotificationStyle.Default) { }

        public GameNotificationChannel(string id, string name, string description, NotificationStyle style, bool showsBadge = true,
            bool showLights = false, bool vibrates = true, bool highPriority = false, PrivacyMode privacy = PrivacyMode.Public)
        {
            Id = id;
        }
    }

    public class PendingNotification
    {
        public bool Reschedule;
        public readonly IGameNotification Notification;
        public PendingNotification(IGameNotification notification) { Notification = notification ?? throw new ArgumentNullException(nameof(notification)); }
    }

    /// <summary>
    /// As the sample's manager: Initialize registers the channels, CreateNotification makes a notification to fill in,
    /// ScheduleNotification adds it to PendingNotifications, the Cancel calls remove pending ones. Each schedule and cancel
    /// is printed, with a warning for a group that is no registered channel. Calls before Initialize throw, as the sample's do.
    /// </summary>
    public class GameNotificationsManager : MonoBehaviour
    {
        sealed class Notification : IGameNotification
        {
            public int? Id { get; set; }
            public string Title { get; set; }
            public string Subtitle { get; set; }
            public string Body { get; set; }
            public string Data { get; set; }
            public string Group { get; set; }
            public bool ShouldAutoCancel { get; set; }
            public DateTime? DeliveryTime { get; set; }
        }

        readonly List<GameNotificationChannel> channels = new List<GameNotificationChannel>();
        public List<PendingNotification> PendingNotifications { get; private set; }
        bool initialized;

        public void Initialize(params GameNotificationChannel[] channels)
        {
            if (initialized) return;
            initialized = true;
            PendingNotifications = new List<PendingNotification>();
            this.channels.Clear();
            this.channels.AddRange(channels ?? Array.Empty<GameNotificationChannel>());
        }

        public IGameNotification CreateNotification()
        {
            CheckInitialized();
            // The result is a plain holder of the fields, where the sample's manager returns the
            // platform's own notification type.
            return new Notification();
        }

        public PendingNotification ScheduleNotification(IGameNotification notification)
        {
            CheckInitialized();
            if (notification == null) return null;
            if (!notification.Id.HasValue) notification.Id = Math.Abs(DateTime.Now.ToString("yyMMddHHmmssffffff").GetHashCode());
            var pending = new PendingNotification(notification);
            // Nothing is delivered here. An entry stays in PendingNotifications until a Cancel
            // call removes it, even after its DeliveryTime has passed.
            PendingNotifications.Add(pending);
            Console.WriteLine($"Notification scheduled #{notification.Id} [{notification.Group}] {notification.DeliveryTime:yyyy-MM-dd HH:mm}: {notification.Title} | {notification.Body}");
            if (!channels.Any(c => c.Id == notification.Group))
                Debug.LogWarning($"Notification #{notification.Id}: channel '{notification.Group}' was not registered in Initialize.");
            return pending;
        }

        public void CancelNotification(int notificationId)
        {
            CheckInitialized();
            int removed = PendingNotifications.RemoveAll(p => p.Notification.Id == notificationId);
            Console.WriteLine($"Notification cancelled #{notificationId}" + (removed == 0 ? " (none pending)" : ""));
        }

        public void CancelAllNotifications()
        {
            CheckInitialized();
            PendingNotifications.Clear();
            Console.WriteLine("Notifications cancelled: all");
        }

        void CheckInitialized()
        {
            if (!initialized) throw new InvalidOperationException("Must call Initialize() first.");
        }
    }
}
