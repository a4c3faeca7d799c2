/*
 * Builds the backend's request URLs by joining one shared domain string with each endpoint path,
 * and offers two helpers for downloaded files. One helper tells whether a string is an absolute
 * http or https URL; the other maps such a URL to a path under the app's persistent data folder.
 * The URL fields are plain static strings computed during static initialization, not on each read.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The backend's addresses: every API_* URL sits on the API domain; content files named by a
/// relative URL ("/files/...") are fetched from the same domain.
/// </summary>
public static class LocalPathUtils
{
    /// <summary>
    /// Each API_* field below copies this value at static initialization, so reassigning domain
    /// later leaves them on the old host. The field must also stay above them: initializers run in
    /// textual order, and a null domain would turn API_JSON_GAME into the relative
    /// "/api/json_game".
    /// </summary>
    public static string domain = "https://api.lessons-app.example";

    /// <summary>
    /// Lesson content, reports and score endpoints. Each field is a mutable public static, so one
    /// endpoint can be redirected on its own without touching domain.
    /// </summary>
    public static string API_JSON_GAME = domain + "/api/json_game";
    public static string API_LIST_LEVEL = domain + "/api/list_level";
    public static string API_LIST_LEVEL_CLASS = domain + "/api/list_level_class";
    public static string API_LIST_LEVEL_SCHOOL = domain + "/api/list_level_school";
    public static string API_LIST_LEVEL_MATH = domain + "/api/list_level_math";
    public static string API_LIST_UNIT = domain + "/api/list_unit";
    public static string API_LIST_UNIT_CLASS = domain + "/api/list_unit_class";
    public static string API_LIST_UNIT_AND_LESSON_SCHOOL = domain + "/api/list_unit_and_lesson_school";
    public static string API_LIST_UNIT_MATH = domain + "/api/list_unit_math";
    public static string API_GET_WEEKLY_CLASS = domain + "/api/get_weekly_class";
    public static string API_GET_WEEKLY_INDEX_CLASS = domain + "/api/get_weekly_index_class";
    public static string API_LIST_PART = domain + "/api/list_part";
    public static string API_LIST_PART_WEEKLY = domain + "/api/list_part_weekly";
    public static string API_LIST_PART_SCHOOL = domain + "/api/list_part_school";
    public static string API_LIST_GAME = domain + "/api/list_game";
    public static string API_LIST_NGAM = domain + "/api/list_ngam";
    public static string API_GET_JALNENIX_REPORT_MATH = domain + "/api/get_report_math";
    public static string API_GET_STICKER_TOPIC_CLASS = domain + "/api/get_sticker_topic_class";
    public static string API_LESSON_REPORT = domain + "/api/lesson_report";
    public static string API_TEACHER_COMMENT = domain + "/api/teacher_comment";
    public static string API_SCHOOL_PART_INFO = domain + "/api/school_part_info";
    public static string API_SCHOOL_TUTORIAL = domain + "/api/school_tutorial";
    public static string API_UP_POINT = domain + "/api/up_point";
    public static string API_UPDATE_ENERGY_VOTE = domain + "/api/update_energy_vote";

    /// <summary>
    /// Sign-in, account, OTP, device and settings endpoints, built the same way as the group above.
    /// </summary>
    public static string API_CREATE_NEW_USER = domain + "/api/create_new_user";
    public static string API_LOGIN_BY_USERNAME_PASSWORD = domain + "/api/login_by_username_password";
    public static string API_LOGIN_BY_EMAIL_PASSWORD = domain + "/api/login_by_email_password";
    public static string API_LOGIN_OFFLINE_USER = domain + "/api/login_offline_user";
    public static string API_LOGIN_BY_GOOGLE = domain + "/api/login_by_google";
    public static string API_LOGIN_BY_PHONE_NUMBERS = domain + "/api/login_by_phone_numbers";
    public static string API_LOGIN_BY_ACTIVE_CODE = domain + "/api/login_by_active_code";
    public static string API_UPDATE_USER_PHONE = domain + "/api/update_user_phone";
    public static string API_VALIDATE_TOKEN = domain + "/api/validate_token";
    public static string API_PROFILE_USER = domain + "/api/profile_user";
    public static string API_USER_INFO = domain + "/api/user_info";
    public static string API_UPDATE_PROFILE_INFO = domain + "/api/update_profile_info";
    public static string API_UPDATE_USER_INFO = domain + "/api/update_user_info";
    public static string API_GET_OTP = domain + "/api/get_otp";
    public static string API_CHECK_OTP = domain + "/api/check_otp";
    public static string API_GET_LIST_DEVICE = domain + "/api/get_list_device";
    public static string API_DELETE_DEVICE = domain + "/api/delete_device";
    public static string API_UPDATE_USER_SETTING = domain + "/api/update_user_setting";
    public static string API_GET_USER_SETTING = domain + "/api/get_user_setting";

    /// <summary>
    /// Remote config, notification, marketing, tracking and log endpoints.
    /// </summary>
    public static string API_GET_CONFIG = domain + "/api/get_config";
    public static string API_GET_NOTIFY = domain + "/api/get_notify";
    public static string API_GET_POPUP_MKT = domain + "/api/get_popup_mkt";
    public static string API_GET_CATEGORIES = domain + "/api/get_categories";
    public static string API_MARK_READ_NOTIFY = domain + "/api/mark_read_notify";
    public static string API_CHECK_USING_CODE_B2B = domain + "/api/check_using_code_b2b";
    public static string API_SAVE_TYPE_USER = domain + "/api/save_type_user";
    public static string API_GET_DATA_MHBL = domain + "/api/get_data_mhbl";
    public static string API_SAVE_TRACKING = domain + "/api/save_tracking";
    public static string API_SAVE_LOG_REPORT = domain + "/api/save_log_report";

    /// <summary>True for an absolute http(s) URL, the only kind that can be downloaded.</summary>
    public static bool IsDomainExists(string url)
    {
        return !string.IsNullOrEmpty(url) &&
            Uri.TryCreate(url, UriKind.Absolute, out Uri uri) &&
            (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    /// <summary>The file of a URL kept under persistentDataPath/folder, named as on the server.</summary>
    public static string GetIntroGamesLocalPath(string folder, string url)
    {
        string fileName = Path.GetFileName(new Uri(url).AbsolutePath);
        // The folder is not created here. A rooted folder argument makes Path.Combine discard
        // persistentDataPath.
        return Path.Combine(Application.persistentDataPath, folder, fileName);
    }
}
