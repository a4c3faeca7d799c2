// Shared enums of the app's state (DataManager.jalnenixState, ixtaNixConfig, quanoLioConfig) and menus.

/// <summary>Which course the app is showing.</summary>
public enum JALNENIX_EDU_FOR
{
    ENGLISH,
    MATH
}

/// <summary>Where the parent-info form was opened from.</summary>
public enum CHANNEL_INFO_PARENT
{
    other
}

/// <summary>Where a registration whose result is tracked was started.</summary>
public enum REGISTER_RESULT_SOURCE
{
    other
}

/// <summary>Which L1 report screen started a registration.</summary>
public enum REGISTER_RESULT_SOURCE_REPORT
{
    None
}

/// <summary>The scene that sent the user to the buy-VIP (MHBL) screen.</summary>
public enum CHANNEL_TO_MHBL_FROM_SCENE
{
    NONE,
    MATH,
    LIVECLASS,
    CATEGORY,
    SUPPERMARKET,
    STICKER,
    L1_NEW
}

/// <summary>Where the maths parent gate moves on to.</summary>
public enum PARENT_GATE_MATH_SCENE_MOVE
{
    BENEFIT
}

/// <summary>Kind of a local push notification; its lower-cased name is the notification's data.</summary>
public enum TYPE_NOTIFICATION
{
    US_1,
    US_TET_1,
    US_TET_2,
    US_TET_3,
    US_TET_4,
    US_TET_5,
    US_TET_6
}

/// <summary>How often a local push notification repeats.</summary>
public enum TYPE_REPEAT
{
    ONE_TIMES
}

/// <summary>How the last game scene ended.</summary>
public enum STATE_GAME
{
    COMPLETED,
    QUIT
}

/// <summary>Which category screen opened the buy-VIP panel.</summary>
public enum SOURCE_MHBL
{
    NONE,
    Categories_BuyVip,
    Categories_Sticker_BuyVIP,
    Categories_Sticker_Popup_Full,
    Categories_Story_BuyVIP
}

/// <summary>Which category screen opened the flash-sale buy-VIP panel.</summary>
public enum SOURCE_MHBL_FLASHSALE
{
    NONE,
    Categories_Game_BuyVip_FS,
    Categories_Sticker_BuyVIP_FS,
    Categories_Story_BuyVIP_FS,
    Categories_Supermarket_BuyVip_FS
}

/// <summary>The selected tab of the School bottom menu.</summary>
public enum BottomMenuSchool
{
    NONE,
    LESSON,
    SETTING
}

/// <summary>The selected tab of the English-home bottom menu.</summary>
public enum BottomMenu
{
    HOME
}

/// <summary>
/// Look of a lesson part. HomeManagerSchool picks a config whose member name, lower-cased, contains
/// the part name from the API (trimmed, lower-cased, hyphens removed), else the one containing "none";
/// the report part uses "report", else "default".
/// </summary>
public enum PART_TYPE
{
    None,
    Default,
    Report,
    WarmUp,
    Vocabulary,
    Presentation,
    Practice,
    Song,
    Story,
    Phonics,
    WrapUp
}

namespace IxtaNix
{
    /// <summary>Kind of an English-home lesson (IxtaNix.LessonInfo.typeLesson).</summary>
    public enum LessonType
    {
        NONE
    }

    /// <summary>How the current lesson was chosen (quanoLioConfig.sourceDataFrom).</summary>
    public enum SOURCE_DATA_FROM
    {
        NONE,
        TOPIC_LIST,
        CHOOSE_LESSON_FROM_ALL_LESSON
    }
}

namespace QuanoLio
{
    /// <summary>Sign-in kind, sent as the "flag" form field.</summary>
    public enum UserType
    {
        MEMBER_TYPE_USER_NAME = 0,
        MEMBER_TYPE_PHONE = 1
    }
}
