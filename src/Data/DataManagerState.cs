using System;
using System.Collections.Generic;
using QuanoLio;

// Plain state and config holders kept by DataManager (one instance each).
// Strings and lists start empty, as Unity's serializer leaves them on a scene object.

/// <summary>DataManager.jalnenixState: where the user came from and how the last game ended.</summary>
[Serializable]
public class JalnenixState
{
    public JALNENIX_EDU_FOR JalnenixEdu;
    public CHANNEL_INFO_PARENT channelInfoParent;
    public REGISTER_RESULT_SOURCE_REPORT registerSourceReportL1;
    public CHANNEL_TO_MHBL_FROM_SCENE channelMHBLFromAnother;
    public PARENT_GATE_MATH_SCENE_MOVE parentGateMathSceneMove;
    public STATE_GAME stateGame;
}

/// <summary>DataManager.jalnenixKeyProfile: the signed-in account and its VIP days.</summary>
[Serializable]
public class JalnenixKeyProfile
{
    public string userId = "";
    public string profileid = "";
    public string token = "";
    public int vipDay;
    public int vipDayClass;
    public int vipDayMath;
    public int vipDayStory;
}

/// <summary>DataManager.jalnenixKeyInt: current ids and numbers.</summary>
[Serializable]
public class JalnenixKeyInt
{
    public int idLevel;
    // Level number of idLevel.
    public int level;
    public int idUnit;
    public int idLesson;
    public int idPart;
    public int idLiveClass;
    public int idInfoParent;
    public int dayPackageLevel2OffPopup;
    // Seconds before the skip-video button shows.
    public float timeEnableSkipVideo;
}

/// <summary>DataManager.jalnenixKeyBool: current flags.</summary>
[Serializable]
public class JalnenixKeyBool
{
    public bool isLessonComplete;
    public bool isIgnoreDisable;
    public bool isPartFinal;
    public bool isPartComplete;
    public bool isPauseAutoNextPart;
    public bool isFromSceneGame;
    public bool isOnPackage2;
    public bool isOnGiftPackage2;
    public bool checkVipDay;
}

/// <summary>DataManager.jalnenixKeyString: current strings.</summary>
[Serializable]
public class JalnenixKeyString
{
    public string urlIxtaNixCall = "";
    public string part_Code = "";
}

/// <summary>DataManager.jalnenixConfigL1: first-level (L1) trial settings.</summary>
[Serializable]
public class JalnenixConfigL1
{
    public bool isL1;
    public bool isInFirstPart;
    // Lesson ids (as in lessonFinished) of the new L1 course.
    public List<string> listLessonIDForL1New = new List<string>();
}

/// <summary>DataManager.jalnenixConfigAPI: values from remote config.</summary>
[Serializable]
public class JalnenixConfigAPI
{
    public const string KEY_RANGE_VERIFY_AGE_FREE_USER_MATH_NEW = "BABICLASS_RANGE_VERIFY_AGE_FREE_USER_MATH_NEW";

    // "min-max" age, from the remote config's KEY_RANGE_VERIFY_AGE_FREE_USER_MATH_NEW.
    public string rangeVerifyAgeFreeUserMathNew = "";
}

/// <summary>DataManager.jalnenixCategoryConfig: category-screen navigation.</summary>
[Serializable]
public class JalnenixCategoryConfig
{
    public int countBackCategory;

    /// <summary>Counts one back-press from a category, or resets the count.</summary>
    public void addCountBackCategory(bool isReset)
    {
        if (isReset)
        {
            countBackCategory = 0;
        }
        else
        {
            countBackCategory++;
        }
    }
}

/// <summary>DataManager.jalnenixDictionary: per-part totals.</summary>
[Serializable]
public class JalnenixDictionary
{
    // Part code -> average score of the part.
    public Dictionary<string, float> dicTotalPart = new Dictionary<string, float>();
}

/// <summary>DataManager.jalnenixMathConfig.</summary>
[Serializable]
public class JalnenixMathConfig
{
    public bool isShowPopupMath;
}

/// <summary>DataManager.ixtaNixConfig: English-home (IxtaNix) settings.</summary>
[Serializable]
public class IxtaNixConfig
{
    public bool isReview;
    public bool isIgnoreLoadingCircle;
    public bool isOpenPopupBGV;
    public bool isPopupAlive;
    public int currentLevelSelected;
    public int week;
    public int weekSelected;
    public string currentUnitName = "";
    public string currentUnitNameSelected = "";
    // Lesson ids locked for non-VIP users.
    public List<string> listPartLock = new List<string>();
    public SOURCE_MHBL sourceMHBL;
    public SOURCE_MHBL_FLASHSALE sourceMHBLFlashSale;

    /// <summary>Copies the account's VIP days, ids and token into DataManager.jalnenixKeyProfile.</summary>
    public void ReadData(UserInfo userInfo)
    {
        if (userInfo == null)
        {
            return;
        }
        JalnenixKeyProfile profile = DataManager.Instance.jalnenixKeyProfile;
        if (userInfo.info != null)
        {
            profile.vipDay = userInfo.info.days_vip;
            profile.vipDayClass = userInfo.info.days_vip_class;
            profile.vipDayMath = userInfo.info.days_vip_math;
            profile.vipDayStory = userInfo.info.days_vip_story;
            if (userInfo.info.id > 0)
            {
                profile.userId = userInfo.info.id.ToString();
            }
        }
        if (userInfo.users != null && userInfo.users.Count > 0)
        {
            profile.profileid = userInfo.users[0].id.ToString();
        }
        if (userInfo.access_token != null && userInfo.access_token.Count > 0)
        {
            profile.token = userInfo.access_token[0].token;
        }
    }
}

/// <summary>DataManager.quanoLioConfig: School (QuanoLio) settings and lesson lists.</summary>
[Serializable]
public class QuanoLioConfig
{
    public List<LessonItemInfoSchool> _allLessonSchool = new List<LessonItemInfoSchool>();
    public UnitInfoListSchool _unitInfoList = new UnitInfoListSchool();
    public int _idLessonLasted;
    public int _idUnitLasted;
    public bool _isDownloadIntro;
    public bool _isNewOnboarding;
    public bool _isShowPopupVoteEnergy;
    public bool _isShowProgressGame;
    public bool isIgnoreLoadingCircle;
    public IxtaNix.SOURCE_DATA_FROM sourceDataFrom;
}

/// <summary>DataManager.lessonData / lessonDataNgam: the games of the last part fetched.</summary>
[Serializable]
public class LessonDataStore
{
    public DataPartDetail data;

    public void Update(DataPartDetail data)
    {
        this.data = data;
    }
}

/// <summary>DataManager.reportMath: the raw maths report JSON.</summary>
[Serializable]
public class ReportMath
{
    public string json;

    public void Init(string json)
    {
        this.json = json;
    }
}
