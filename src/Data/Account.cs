using System;
using System.Collections.Generic;

// Account, sign-in and profile responses (Newtonsoft.Json).

/// <summary>Status part of a response (API_CREATE_NEW_USER).</summary>
[Serializable]
public class BaseResponse
{
    public int resultCode;
}

/// <summary>Status part of most account responses.</summary>
[Serializable]
public class ResponseMessage
{
    public int resultCode;
    public string message;
    public string phone;
    // Error code as text (API_UPDATE_USER_PHONE).
    public string phoneVip;
}

/// <summary>Status part of the user-name / e-mail / offline sign-in responses.</summary>
[Serializable]
public class ResponseLoginByUserNamePassword
{
    public int resultCode;
    public int errorCode;
    public string message;
    // Empty for a regular account, "1" for an offline-channel account.
    public string isOfflineChannel;
    public string token;
}

/// <summary>Status part of the Google / phone sign-in response.</summary>
[Serializable]
public class ResponseLoginByGoogle
{
    public int resultCode;
    public string message;
}

/// <summary>The signed-in account: its info, its profiles and its tokens.</summary>
[Serializable]
public class UserInfo
{
    public MainInfo info;
    public List<UserInfoProfile> users;
    public List<UserInfoToken> access_token;
}

/// <summary>Account info (also the whole body of API_USER_INFO).</summary>
[Serializable]
public class MainInfo
{
    public int id;
    public int days_vip;
    public int days_vip_class;
    public int days_vip_math;
    public int days_vip_story;
    public string attach_phone;
    public string active_code;
    public string voucher_id;
    // Numeric text.
    public string active_state;
}

/// <summary>One profile (child) of the account.</summary>
[Serializable]
public class UserInfoProfile
{
    public int id;
}

[Serializable]
public class UserInfoToken
{
    public string token;
}

/// <summary>Learning profile (API_PROFILE_USER).</summary>
[Serializable]
public class ProfileUser
{
    public int resultCode;
    public bool is_new_version_over2024;
    public bool is_flow_math_business;
    public ProfileUserData data;
}

[Serializable]
public class ProfileUserData
{
    public List<string> unlockedStickers;
    public ProfileSchoolInfo schoolInfo;
    public ProfileSchoolLastLog schoolLastLog;
    // Keyed by level id.
    public Dictionary<string, ProfileLevelInfo> levelInfos;
    public Dictionary<string, ProfileLevelInfoClass> levelInfosClass;
    public Dictionary<string, ProfileLevelInfoSchool> levelInfosSchool;
}

[Serializable]
public class ProfileSchoolInfo
{
    // A level id.
    public int school_start_level;
    public string school_current_class;
}

[Serializable]
public class ProfileSchoolLastLog
{
    public int unitid;
    public int levelid;
    public int lessonid;
}

/// <summary>English progress in one level.</summary>
[Serializable]
public class ProfileLevelInfo
{
    public bool isFinishedLevel;
    public List<string> lessonFinished;
    // Lesson id -> points.
    public Dictionary<string, float> lessonPoints;
}

/// <summary>Class progress in one level.</summary>
[Serializable]
public class ProfileLevelInfoClass
{
    public List<string> lessonFinished;
    public Dictionary<string, float> lessonPoints;
    // Part id -> points.
    public Dictionary<string, float> partPoints;
}

/// <summary>School progress in one level.</summary>
[Serializable]
public class ProfileLevelInfoSchool
{
    public bool isFinishedLevel;
    public int totalWordLearned;
    public List<string> lessonFinished;
    public Dictionary<string, float> lessonPoints;
    public Dictionary<string, float> partPoints;
}

/// <summary>API_GET_LIST_DEVICE response: the devices the account signed in from.</summary>
[Serializable]
public class DataListDevice
{
    public List<DataListDeviceItem> data;
}

[Serializable]
public class DataListDeviceItem
{
    public string deviceid;
    public string deviceName;
    public string deviceModel;
    // "yyyy-MM-dd HH:mm:ss".
    public string lastLogin;
}

/// <summary>API_GET_USER_SETTING response: the value saved under the key.</summary>
[Serializable]
public class DataGetUserSeting
{
    public DataGetUserSetingData data;
}

[Serializable]
public class DataGetUserSetingData
{
    public string key;
    public string value;
}

/// <summary>Declared by APIRequest; never filled or read.</summary>
[Serializable]
public class ProfileData
{
}

/// <summary>Declared by APIRequest; never filled or read.</summary>
[Serializable]
public class UserData
{
}
