using System;
using System.Collections.Generic;

// Remote config, notifications and marketing responses (Newtonsoft.Json).

/// <summary>Remote config as API_GET_CONFIG returns it and APIRequest.dataConfig holds it. Not [Serializable]: null until
/// loaded, as DEFINESchool.GetTimeCurrent checks.</summary>
public class DataCMS
{
    public int code;
    public DataConfigInfo data;
}

[Serializable]
public class DataConfigInfo
{
    public List<NodeConfig> configs;
    // Server time, parsed with Convert.ToDateTime / Define.ConvertStringtoDateTime.
    public string current_time;
}

/// <summary>One remote-config entry.</summary>
[Serializable]
public class NodeConfig
{
    public string key;
    public string value;
}

/// <summary>Notification list (API_GET_NOTIFY).</summary>
[Serializable]
public class MainNotification
{
    public int code;
    public MainNotificationData data;
}

[Serializable]
public class MainNotificationData
{
    public List<Notification> notify;
}

/// <summary>One server notification (no field read).</summary>
[Serializable]
public class Notification
{
}

/// <summary>Marketing pop-ups (API_GET_POPUP_MKT); the raw JSON is kept in PlayerPrefs.</summary>
[Serializable]
public class DataMKT
{
    public const string KEY_MKT_POPUP = "KEY_MKT_POPUP";

    public int resultCode;
    public List<DataMKTItem> data;
}

/// <summary>One marketing pop-up: MarketingPopup finds it by name and shows its art and sound.</summary>
[Serializable]
public class DataMKTItem
{
    public string name;
    public string image;
    public string image_close;
    public string audio;
}

/// <summary>Marketing local-push texts. NotificationDetails is the push screen's own data class.</summary>
[Serializable]
public class NotifyMKT
{
    public NotifyListMKT notifyListMKT;
}

[Serializable]
public class NotifyListMKT
{
    public List<NotificationDetails> US_1;
}

/// <summary>The Tết event's local-push texts (CasePushNotificationCtrls.contentNotifyTet2025).</summary>
[Serializable]
public class NotifyTet2024
{
    public NotifyListTet2024 notifyTet2024;
}

[Serializable]
public class NotifyListTet2024
{
    public List<NotificationDetails> N1TET;
    public List<NotificationDetails> N2TET;
    public List<NotificationDetails> N3TET;
    public List<NotificationDetails> N4TET;
    public List<NotificationDetails> N5TET;
    public List<NotificationDetails> N6TET;
}

/// <summary>A local push notification of one kind, with the texts it may show.</summary>
[Serializable]
public class UserNotification
{
    public int id;
    public TYPE_NOTIFICATION typeNotification;
    public TYPE_REPEAT typeRepeat;
    public List<NotificationDetails> notificationDetails = new List<NotificationDetails>();
}

// Declared by APIRequest; never filled or read.
[Serializable] public class TimeCurrentInfo { }
[Serializable] public class DataPackage { }
[Serializable] public class BuyPackage { }
[Serializable] public class DataShareImage { }
[Serializable] public class PopupList { }
[Serializable] public class MHBLData { }
[Serializable] public class BannerIxtaNix { }
[Serializable] public class ShopIxtaNix { }

/// <summary>APIRequest.themeInApp: the in-app theme, whose art files sit under the persistent data folder.</summary>
[Serializable]
public class ThemeResponse
{
    public ThemeBgFolder bgFolder = new ThemeBgFolder();
}

[Serializable]
public class ThemeBgFolder
{
    // Path of the long home background, e.g. "/theme/bg_home_long.png".
    public string bg_Home_long;
}

/// <summary>The texts of one local push notification.</summary>
[Serializable]
public class NotificationDetails
{
    public string title;
    public string subTitle;
    public string content;
    public string timePush;
}
