/*
 * Schedules local notifications through a GameNotificationsManager held by a singleton that
 * survives scene loads. There are two kinds: a daily reminder laid out over 30 days, and six
 * one-off event notifications built from a JSON string. Start parses the event content unless a
 * remote config switch reads "OFF", registers the channels, waits one second, and may then log an
 * analytics open event. Before scheduling a day, both paths skip it if a pending notification
 * already has the same Data string on the same calendar date. The isCanSendNotiTet2024 flag gates
 * the event path: HandlerNotiTet2024 clears it, and CancelNotificationTet2024 sets it again before
 * rescheduling.
 */
using NotificationSamples;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;

public class CasePushNotificationCtrls : MonoBehaviour
{
    #region HolidayNewYear

    /// <summary>
    /// JSON fallback for the reminder content. FetchDataFromConfig parses it into
    /// APIRequest.instance.notifyMKT, but only when it is non-empty.
    /// </summary>
    public string dataBackup;
    /// <summary>
    /// The string below is the event JSON that FetchDataHoliday2025 parses into notifyTet2025. An
    /// empty value leaves notifyTet2025 null, so no event notification can be scheduled.
    /// </summary>
    [Header("Tet 2024")]
    public string contentNotifyTet2025;
    /// <summary>
    /// Stays null until a parse succeeds. SendNotificationTet2024 retries the parse once and stops
    /// if this is still null.
    /// </summary>
    private NotifyTet2024 notifyTet2025;

    #endregion
    public static CasePushNotificationCtrls instance;
    public string dataNotification = string.Empty;
    /// <summary>
    /// Starts true. HandlerNotiTet2024 sets it false after starting its six sends, and
    /// CancelNotificationTet2024 sets it true again.
    /// </summary>
    private bool isCanSendNotiTet2024 = true;

    #region Notification

    /// <summary>
    /// Channel id for the daily reminder. GetNotifyChannelByType returns it, and
    /// InitGameNotificationChanel registers it.
    /// </summary>
    public const string LocalChannel_US1 = "local_channel_us_1";

    #endregion

    #region Notification Tet 2024

    /// <summary>
    /// One channel id per event type. GetTetNotifyChannelByType maps US_TET_1 to US_TET_6 onto
    /// these in order, and InitGameNotificationChanel registers all six.
    /// </summary>
    public const string LocalChannel_Tet2024_US1 = "local_channel_tet2024_us_15";
    public const string LocalChannel_Tet2024_US2 = "local_channel_tet2024_us_16";
    public const string LocalChannel_Tet2024_US3 = "local_channel_tet2024_us_17";
    public const string LocalChannel_Tet2024_US4 = "local_channel_tet2024_us_18";
    public const string LocalChannel_Tet2024_US5 = "local_channel_tet2024_us_19";
    public const string LocalChannel_Tet2024_US6 = "local_channel_tet2024_us_20";

    #endregion

    /// <summary>
    /// The first instance claims the static field and is kept across scene loads. A later copy
    /// destroys only this component (Destroy(this)), so its GameObject stays.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Set in the Inspector. Every create, schedule and cancel call in this class goes through it.
    /// </summary>
    [SerializeField]
    protected NotificationSamples.GameNotificationsManager manager;

    #region Function Notifications

    /// <summary>
    /// The event content is parsed before Init registers channels. Parsing only reads config and
    /// builds UserNotification objects, so the manager is not needed yet.
    /// </summary>
    void Start()
    {
        FetchDataHoliday2025();
        StartCoroutine(Init());
    }

    /// <summary>
    /// Replaces notifyMKT with the parsed backup. SendRemindToStudyVIPClass then reads its US_1
    /// list.
    /// </summary>
    public void FetchDataFromConfig()
    {
        if (!string.IsNullOrEmpty(dataBackup))
        {
            APIRequest.instance.notifyMKT = Newtonsoft.Json.JsonConvert.DeserializeObject<NotifyMKT>(dataBackup);
        }
    }

    /// <summary>
    /// The null-conditional chain yields null when dataConfig or any inner part is missing. In that
    /// case the switch counts as on and parsing proceeds; only a value of exactly "OFF" stops it.
    /// </summary>
    public void FetchDataHoliday2025()
    {
        if (!string.IsNullOrEmpty(contentNotifyTet2025))
        {
            // Kiểm tra nếu push notification tet2024 bị tắt
            NodeConfig nodeConfig = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals("BABICLASS_IS_ON_EVENT_TET2025"));
            if (nodeConfig != null && nodeConfig.value.Equals("OFF")) return;

            notifyTet2025 = Newtonsoft.Json.JsonConvert.DeserializeObject<NotifyTet2024>(contentNotifyTet2025);
            // The ids 2100 to 2600 are the same bases that GetCountNotifiByTypeTet2024 returns for
            // each event type. A null list is logged and skipped.
            CreateUserNotification(2100, TYPE_NOTIFICATION.US_TET_1, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N1TET);
            CreateUserNotification(2200, TYPE_NOTIFICATION.US_TET_2, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N2TET);
            CreateUserNotification(2300, TYPE_NOTIFICATION.US_TET_3, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N3TET);
            CreateUserNotification(2400, TYPE_NOTIFICATION.US_TET_4, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N4TET);
            CreateUserNotification(2500, TYPE_NOTIFICATION.US_TET_5, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N5TET);
            CreateUserNotification(2600, TYPE_NOTIFICATION.US_TET_6, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N6TET);
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled game time, so the tracking check runs one game second after the
    /// channels are registered.
    /// </summary>
    IEnumerator Init()
    {
        InitGameNotificationChanel();
        yield return new WaitForSeconds(1f);
        GetTrackingData();
    }

    /// <summary>
    /// The six event channels use the three-argument constructor and keep its remaining defaults.
    /// The reminder channel and firebase_channel_1 set style, flags and privacy explicitly.
    /// </summary>
    void InitGameNotificationChanel()
    {
        GameNotificationChannel local_us1 = new GameNotificationChannel(LocalChannel_US1, "Local Notification Channel 1", "Your channel description",
   GameNotificationChannel.NotificationStyle.Default,
   true, false, true, true, GameNotificationChannel.PrivacyMode.Public);
        GameNotificationChannel local_tet2024_1 = new GameNotificationChannel(LocalChannel_Tet2024_US1, "Local Notification Tet2024 1", "Tet 2024 D0");
        GameNotificationChannel local_tet2024_2 = new GameNotificationChannel(LocalChannel_Tet2024_US2, "Local Notification Tet2024 2", "Tet 2024 D3");
        GameNotificationChannel local_tet2024_3 = new GameNotificationChannel(LocalChannel_Tet2024_US3, "Local Notification Tet2024 3", "Tet 2024 D7");
        GameNotificationChannel local_tet2024_4 = new GameNotificationChannel(LocalChannel_Tet2024_US4, "Local Notification Tet2024 4", "Tet 2024 D10");
        GameNotificationChannel local_tet2024_5 = new GameNotificationChannel(LocalChannel_Tet2024_US5, "Local Notification Tet2024 5", "Tet 2024 D11");
        GameNotificationChannel local_tet2024_6 = new GameNotificationChannel(LocalChannel_Tet2024_US6, "Local Notification Tet2024 6", "Tet 2024 D3 Active");

        GameNotificationChannel channel = new GameNotificationChannel("firebase_channel_1", "Firebase Notification Channel 1", "Your channel description",
    GameNotificationChannel.NotificationStyle.Default,
    true, false, true, true, GameNotificationChannel.PrivacyMode.Public);

        // All eight channels are handed to the manager in a single Initialize call.
        manager.Initialize(local_us1, channel, local_tet2024_1, local_tet2024_2, local_tet2024_3, local_tet2024_4, local_tet2024_5, local_tet2024_6);
    }

    void CreateUserNotification(int id, TYPE_NOTIFICATION typeNoti, TYPE_REPEAT typeRepeat, List<NotificationDetails> notifications)
    {
        // A null list logs an error and returns before any UserNotification is built.
        if (notifications == null)
        {
            Debug.LogError("notifications is null");
            return;
        }
        UserNotification userNotification = new UserNotification();
        userNotification.id = id;
        userNotification.typeNotification = typeNoti;
        userNotification.typeRepeat = typeRepeat;
        for (int i = 0; i < notifications.Count; i++)
        {
            userNotification.notificationDetails.Add(notifications[i]);
        }
    }

    /// <summary>
    /// Range with int bounds excludes the upper bound, so the index falls in [0, Count). Callers
    /// must pass a non-empty list; SendRemindToStudyVIPClass checks Count &gt; 0 first.
    /// </summary>
    NotificationDetails GetNotificationDetails(List<NotificationDetails> userNotification)
    {
        int rangeRandom = UnityEngine.Random.Range(0, userNotification.Count);
        NotificationDetails notificationDetails = userNotification[rangeRandom];
        // Content longer than 100 characters keeps its first 101 characters plus "...". For
        // example, 150 characters become 104. NotificationDetails is a class (it is compared with
        // null), so this shortens the item inside the list itself.
        if (notificationDetails.content.Length > 100)
        {
            notificationDetails.content = notificationDetails.content.Substring(0, 101) + "...";
        }
        return notificationDetails;
    }

    /// <summary>
    /// Logs the open event only when dataNotification is non-empty and a stored user id is above
    /// zero. A missing key reads as -1, so nothing is logged.
    /// </summary>
    public void GetTrackingData()
    {
        if (!string.IsNullOrEmpty(dataNotification))
        {
            int studentID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            if (studentID > 0)
            {
                UsingFirebaseAnalytic.instance.Class_DailyForVip_Open(studentID.ToString());
            }
        }
    }

    // Push notification nhắc nhở học bài cho vip
    public void SendRemindToStudyVIPClass()
    {
        // Every link down to a non-empty US_1 list must exist. Otherwise no reminder is scheduled
        // and nothing is logged.
        if (APIRequest.instance.notifyMKT != null && APIRequest.instance.notifyMKT.notifyListMKT != null && APIRequest.instance.notifyMKT.notifyListMKT.US_1 != null && APIRequest.instance.notifyMKT.notifyListMKT.US_1.Count > 0)
        {
            // The first item's timePush is read as hours and minutes split on ':', for example
            // "19:30" gives 19 and 30. int.Parse throws when either part is missing or not a
            // number.
            string[] timePush = APIRequest.instance.notifyMKT.notifyListMKT.US_1[0].timePush.Split(':');
            DateTime dateTimeNow = DateTime.Now.ToLocalTime();
            DateTime dateTimePush = new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day, int.Parse(timePush[0]), int.Parse(timePush[1]), 0, DateTimeKind.Local);

            // If today's time has already passed, the series starts tomorrow. For example, at
            // 20:00 with timePush 19:30, day 0 is tomorrow at 19:30.
            if (dateTimeNow > dateTimePush)
            {
                dateTimePush = dateTimePush.AddDays(1);
            }
            // One random item is chosen once, so all 30 days share the same title and body.
            NotificationDetails notificationDetails = GetNotificationDetails(APIRequest.instance.notifyMKT.notifyListMKT.US_1);

            // gửi thông báo
            string intentData = GetDataNotifyByType(TYPE_NOTIFICATION.US_1);
            int quantityNotifySent = 0;
            if (manager.PendingNotifications != null && manager.PendingNotifications.Count > 0)
            {
                var arrayNotify = manager.PendingNotifications.ToArray();

                // Day i is scheduled at dateTimePush plus i days with id i + 1, giving ids 1 to
                // 30. A day that already has a pending "us_1" entry on that date is skipped and
                // not counted.
                for (int i = 0; i < 30; i++)
                {
                    DateTime notificationTime = dateTimePush.ToLocalTime().AddDays(i);
                    if (!arrayNotify.Any(x =>
                        {
                            return IsExistPendingNotification(x.Notification, intentData, notificationTime);
                        }))
                    {
                        quantityNotifySent++;
                        SendNotification(GetNotifyChannelByType(TYPE_NOTIFICATION.US_1), i + 1, notificationDetails.title, notificationDetails.content, notificationTime,
                    intentData);
                    }
                }
            }
            else
            {
                // With nothing pending, all 30 days are scheduled without checks, so the count
                // always reaches 30.
                for (int i = 0; i < 30; i++)
                {
                    quantityNotifySent++;
                    DateTime notificationTime = dateTimePush.ToLocalTime().AddDays(i);
                    SendNotification(GetNotifyChannelByType(TYPE_NOTIFICATION.US_1), i + 1, notificationDetails.title, notificationDetails.content, notificationTime,
                intentData);
                }
            }

            // The create event is logged only if at least one day was scheduled and a stored user
            // id is above zero.
            if (quantityNotifySent > 0)
            {
                int studentID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
                if (studentID > 0)
                {
                    UsingFirebaseAnalytic.instance.Class_DailyForVip_Create(studentID.ToString());
                }
            }
        }
    }

    /// <summary>
    /// A match needs the same Data string and the same calendar date as formatted "yyyyMMdd", so
    /// the time of day is ignored. A null DeliveryTime makes the date comparison false.
    /// </summary>
    private bool IsExistPendingNotification(IGameNotification noti, string checkData, DateTime timePush)
    {
        if (noti != null)
        {
            if (checkData.Equals(noti.Data))
            {
                if (timePush.ToString("yyyyMMdd").Equals(noti.DeliveryTime?.ToString("yyyyMMdd")))
                {
                    return true;
                }
            }
        }
        return false;
    }

    #endregion

    #region Library Function

    /// <summary>
    /// Returns quietly if the manager cannot create a notification. The channel id goes into Group,
    /// and Reschedule is set on the pending entry that scheduling returns.
    /// </summary>
    void SendNotification(string channelId, int notificationId, string title, string body, DateTime deliveryTime, string data)
    {
        var notification = manager.CreateNotification();
        if (notification == null)
            return;

        notification.Group = channelId;
        notification.Id = notificationId;
        notification.Data = data;
        notification.Title = title;
        notification.Body = body;
        notification.DeliveryTime = deliveryTime;
        notification.ShouldAutoCancel = true;

        var notificationToDisplay = manager.ScheduleNotification(notification);
        notificationToDisplay.Reschedule = true;
    }

    /// <summary>
    /// Both branches assign LocalChannel_US1, so every type maps to that channel.
    /// </summary>
    string GetNotifyChannelByType(TYPE_NOTIFICATION type)
    {
        string channel;

        if (type == TYPE_NOTIFICATION.US_1)
            channel = LocalChannel_US1;
        else
            channel = LocalChannel_US1;

        return channel;
    }

    /// <summary>
    /// The enum name in lower case, for example US_TET_3 becomes "us_tet_3". This string is the key
    /// used in duplicate checks.
    /// </summary>
    string GetDataNotifyByType(TYPE_NOTIFICATION type)
    {
        return type.ToString().ToLower();
    }

    /// <summary>
    /// Each time focus returns, the tracking check runs again after half a second, so the open
    /// event can be logged many times per session.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            StartCoroutine(DelayGetTrackingData());
        }
    }

    bool isPaused;
    void OnApplicationPause(bool pauseStatus)
    {
        isPaused = pauseStatus;
    }

    IEnumerator DelayGetTrackingData()
    {
        yield return new WaitForSeconds(0.5f);
        GetTrackingData();
    }
    #endregion

    #region New Implement

    /// <summary>
    /// Clears every notification the manager tracks, reminders and event notifications alike.
    /// </summary>
    public void CancelAllNotify()
    {
        manager.CancelAllNotifications();
    }

    /// <summary>
    /// A non-VIP user returns without touching the flag. Each async call runs synchronously up to
    /// its final await, so all six check the flag and schedule before it is cleared below. A second
    /// call returns with nothing scheduled until CancelNotificationTet2024 resets the flag.
    /// </summary>
    public void HandlerNotiTet2024()
    {
        if (!APIRequest.instance.IsVIPClass()) return;
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_1).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_2).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_3).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_4).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_5).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_6).Forget();
        isCanSendNotiTet2024 = false;
        // The saved marker is written only once; the check just avoids rewriting YES.
        if (PlayerPrefs.GetString(DataInfo.KEY_SAVE_PUSH_NOTIFICATION_TET_2024, DataInfo.NO).Equals(DataInfo.YES)) return;
        PlayerPrefs.SetString(DataInfo.KEY_SAVE_PUSH_NOTIFICATION_TET_2024, DataInfo.YES);
    }

    /// <summary>
    /// With the switch at "OFF" this returns before cancelling anything. Otherwise it cancels the
    /// ids 2101 to 2601, which are each base plus the fixed id 1 that SendNotificationTet2024
    /// passes, then reopens the flag and schedules again.
    /// </summary>
    public void CancelNotificationTet2024()
    {
        // Nếu push notification tet2024 bị tắt
        NodeConfig nodeConfig = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals("BABICLASS_IS_ON_EVENT_TET2025"));
        if (nodeConfig != null && nodeConfig.value.Equals("OFF")) return;

        manager.CancelNotification(2101);
        manager.CancelNotification(2201);
        manager.CancelNotification(2301);
        manager.CancelNotification(2401);
        manager.CancelNotification(2501);
        manager.CancelNotification(2601);
        isCanSendNotiTet2024 = true;
        HandlerNotiTet2024();
    }

    private async UniTaskVoid SendNotificationTet2024(TYPE_NOTIFICATION type)
    {
        Debug.Log("SEND NOTI TET " + type);
        if (!isCanSendNotiTet2024) return;
        if (!APIRequest.instance.IsVIPClass()) return;

        // Nếu push notification tet2024 bị tắt
        NodeConfig nodeConfig = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals("BABICLASS_IS_ON_EVENT_TET2025"));
        if (nodeConfig != null && nodeConfig.value.Equals("OFF")) return;
        // Content left unread at start, while the switch was off, is read now; without any there
        // is nothing to schedule.
        if (notifyTet2025 == null) FetchDataHoliday2025();
        if (notifyTet2025 == null) return;

        // A type outside the six skips the switch and keeps this non-null empty object. It then
        // goes on with base 0, an offset of 0 and the default channel.
        NotificationDetails notificationDetails = new NotificationDetails();
        // The notification object is created before content is chosen. A null result ends the send
        // before any timing work.
        IGameNotification notification = manager.CreateNotification();
        if (notification == null) return;
        switch (type)
        {
            case TYPE_NOTIFICATION.US_TET_1:
                // Only the first item of each event list is used; an empty list schedules nothing.
                // Its timePush also sets the hour of delivery.
                notificationDetails = notifyTet2025.notifyTet2024.N1TET.FirstOrDefault();
                break;
            case TYPE_NOTIFICATION.US_TET_2:
                notificationDetails = notifyTet2025.notifyTet2024.N2TET.FirstOrDefault();
                break;
            case TYPE_NOTIFICATION.US_TET_3:
                notificationDetails = notifyTet2025.notifyTet2024.N3TET.FirstOrDefault();
                break;
            case TYPE_NOTIFICATION.US_TET_4:
                notificationDetails = notifyTet2025.notifyTet2024.N4TET.FirstOrDefault();
                break;
            case TYPE_NOTIFICATION.US_TET_5:
                notificationDetails = notifyTet2025.notifyTet2024.N5TET.FirstOrDefault();
                break;
            case TYPE_NOTIFICATION.US_TET_6:
                notificationDetails = notifyTet2025.notifyTet2024.N6TET.FirstOrDefault();
                break;
        }
        if (notificationDetails == null) return;

        // The final id is this base plus 1, for example 2301 for US_TET_3.
        int countNotifi = GetCountNotifiByTypeTet2024(type);
        var startTime = string.Empty;

        DateTime baseTime;
        // With no config data, the base is now. Otherwise the config date value, the item's
        // timePush and ":00" are joined, for example "D 19:30:00" for value "D" and timePush
        // "19:30".
        if (APIRequest.instance.dataConfig.data == null)
        {
            baseTime = DateTime.Now.ToLocalTime();
        }
        else
        {
            NodeConfig nodeConfigTime = APIRequest.instance.dataConfig?.data?.configs
           ?.FirstOrDefault(x => x.key.Equals("BABICLASS_DAYS_NOTI_TET_2025"));
            if (nodeConfigTime != null)
            {
                startTime = nodeConfigTime.value + " " + notificationDetails.timePush + ":00";
            }
            DateTime configuredStart = Define.ConvertStringtoDateTime(startTime);
            // The parsed fields are copied into a new value marked Local, so it carries the same
            // kind as the other scheduled times.
            baseTime = new DateTime(configuredStart.Year, configuredStart.Month, configuredStart.Day, configuredStart.Hour, configuredStart.Minute, configuredStart.Second, DateTimeKind.Local);
        }

        int total_day = 0;
        // The offsets from the base are 0, 3, 7, 10 and 11 days for US_TET_1 to US_TET_5. For
        // example, US_TET_4 with a 19:30 base lands ten days later at 19:30.
        total_day = GetTotalDayByTypeTet2024(type, total_day);

        DateTime dateTimePush;
        // US_TET_6 ignores both the base and the offset. It is always scheduled for 18:30 local
        // time, three days after today.
        if (type != TYPE_NOTIFICATION.US_TET_6)
        {
            dateTimePush = baseTime.AddDays(total_day);
        }
        else
        {
            DateTime now = DateTime.Now;
            DateTime localNow = now.ToLocalTime();

            now = new DateTime(localNow.Year, localNow.Month, localNow.Day, 18, 30, 0, DateTimeKind.Local);

            dateTimePush = now.AddDays(3);
        }

        var channel = GetTetNotifyChannelByType(type);

        // gửi thông báo
        string intentData = GetDataNotifyByType(type);
        if (manager.PendingNotifications != null && manager.PendingNotifications.Count > 0)
        {
            var arrayNotify = manager.PendingNotifications.ToArray();
            // A pending entry with the same Data string on the same date blocks the send; a
            // different time of day still counts as a match.
            bool isCanSendNoti = !arrayNotify.Any(x => IsExistPendingNotification(x.Notification, intentData, dateTimePush));
            if (isCanSendNoti)
            {
                SendNotification(notification, notificationDetails, intentData, countNotifi, channel, 1, dateTimePush);
            }
        }
        else
        {
            SendNotification(notification, notificationDetails, intentData, countNotifi, channel, 1, dateTimePush);
        }

        // A zero-second delay; every check and schedule above has already run before this point.
        await UniTask.Delay(TimeSpan.FromSeconds(0));
    }

    /// <summary>
    /// The id is countNotify plus id, for example 2500 + 1 = 2501. Subtitle is set here, which the
    /// private overload does not do.
    /// </summary>
    public void SendNotification(IGameNotification notification, NotificationDetails notificationDetails, string data, int countNotify, string group, int id, DateTime dateTime)
    {
        notification.Group = group;
        notification.Id = countNotify + id;
        notification.Data = data;
        notification.Title = notificationDetails.title;
        notification.Subtitle = notificationDetails.subTitle;
        notification.Body = notificationDetails.content;
        notification.DeliveryTime = dateTime;
        notification.ShouldAutoCancel = true;

        var notificationToDisplay = manager.ScheduleNotification(notification);
        notificationToDisplay.Reschedule = true;
    }

    /// <summary>
    /// Event types map to bases 2100 to 2600, and any other type maps to 0.
    /// </summary>
    private int GetCountNotifiByTypeTet2024(TYPE_NOTIFICATION type)
    {
        switch (type)
        {
            case TYPE_NOTIFICATION.US_TET_1:
                return 2100;
            case TYPE_NOTIFICATION.US_TET_2:
                return 2200;
            case TYPE_NOTIFICATION.US_TET_3:
                return 2300;
            case TYPE_NOTIFICATION.US_TET_4:
                return 2400;
            case TYPE_NOTIFICATION.US_TET_5:
                return 2500;
            case TYPE_NOTIFICATION.US_TET_6:
                return 2600;
        }
        return 0;
    }

    /// <summary>
    /// Adds the type's offset to the passed value; the caller passes 0. US_TET_1 and any unlisted
    /// type add nothing.
    /// </summary>
    private int GetTotalDayByTypeTet2024(TYPE_NOTIFICATION type, int total_day)
    {
        switch (type)
        {
            case TYPE_NOTIFICATION.US_TET_2:
                total_day += 3;
                break;
            case TYPE_NOTIFICATION.US_TET_3:
                total_day += 7;
                break;
            case TYPE_NOTIFICATION.US_TET_4:
                total_day += 10;
                break;
            case TYPE_NOTIFICATION.US_TET_5:
                total_day += 11;
                break;
            case TYPE_NOTIFICATION.US_TET_6:
                total_day += 3;
                break;
            default:
                break;
        }
        return total_day;
    }

    /// <summary>
    /// Any unlisted type falls back to the first event channel.
    /// </summary>
    private string GetTetNotifyChannelByType(TYPE_NOTIFICATION type)
    {
        string channel;
        switch (type)
        {
            case TYPE_NOTIFICATION.US_TET_1:
                channel = LocalChannel_Tet2024_US1;
                break;
            case TYPE_NOTIFICATION.US_TET_2:
                channel = LocalChannel_Tet2024_US2;
                break;
            case TYPE_NOTIFICATION.US_TET_3:
                channel = LocalChannel_Tet2024_US3;
                break;
            case TYPE_NOTIFICATION.US_TET_4:
                channel = LocalChannel_Tet2024_US4;
                break;
            case TYPE_NOTIFICATION.US_TET_5:
                channel = LocalChannel_Tet2024_US5;
                break;
            case TYPE_NOTIFICATION.US_TET_6:
                channel = LocalChannel_Tet2024_US6;
                break;
            default:
                channel = LocalChannel_Tet2024_US1;
                break;
        }
        return channel;
    }

    #endregion
}
