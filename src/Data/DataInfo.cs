// Static keys and values shared by the app (PlayerPrefs keys, remote-config keys, cached values).

/// <summary>PlayerPrefs keys and their yes/no values.</summary>
public static class DataInfo
{
    public const string KEY_USER_ID = "KEY_USER_ID";
    public const string KEY_PROFILE_ID = "KEY_PROFILE_ID";
    public const string KEY_TOKEN = "KEY_TOKEN";
    public const string KEY_ATTACH_PHONE = "KEY_ATTACH_PHONE";
    public const string KEY_ACTIVE_CODE = "KEY_ACTIVE_CODE";
    public const string KEY_VOUCHER_ID = "KEY_VOUCHER_ID";
    public const string KEY_L1_TYPE = "KEY_L1_TYPE";
    public const string KEY_SAVE_PUSH_NOTIFICATION_TET_2024 = "KEY_SAVE_PUSH_NOTIFICATION_TET_2024";
    public const string REGISTER_FORM_V3_SUCCESS = "REGISTER_FORM_V3_SUCCESS";

    // Values stored under KEY_L1_TYPE.
    public const string TYPE_L1_EASY = "TYPE_L1_EASY";
    public const string TYPE_L1_HART = "TYPE_L1_HART";

    // Same values as DEFINESchool.YES / NO.
    public const string YES = "YES";
    public const string NO = "NO";
}

/// <summary>PlayerPrefs key holding the raw notification JSON (APIRequest.TaskGetNotification).</summary>
public static class DataNotification
{
    public const string KEY_NOTIFICATION = "KEY_NOTIFICATION";
}

/// <summary>Remote-config keys (NodeConfig.key) of the level-2 package offer.</summary>
public static class SpecialPackageLevel2
{
    public const string KEY_IS_ON_PACKAGE2 = "BABICLASS_IS_ON_PACKAGE2";
    public const string KEY_IS_ON_GIFTPACKAGE2 = "BABICLASS_IS_ON_GIFTPACKAGE2";
    public const string KEY_DAYS_PACKAGE2_OFF_POPUP = "BABICLASS_DAYS_PACKAGE2_OFF_POPUP";
}

/// <summary>Result of the last video call, applied to the profile by APIRequest.</summary>
public static class VideoCallData
{
    public static string keyLesson;
    public static string levelId;
    public static string lessonId;
    public static float tempScore;
}
