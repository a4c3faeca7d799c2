using IxtaNix;
using QuanoLio;
using UnityEngine;

/// <summary>
/// The app's shared state, one instance kept across scenes: who is signed in, the current level,
/// lesson and part, flags and configs, and the last part data fetched. It also hosts coroutines
/// for static helpers.
/// </summary>
public class DataManager : MonoBehaviour
{
    public static DataManager Instance;

    public JalnenixState jalnenixState = new JalnenixState();
    public JalnenixKeyProfile jalnenixKeyProfile = new JalnenixKeyProfile();
    public JalnenixKeyInt jalnenixKeyInt = new JalnenixKeyInt();
    public JalnenixKeyBool jalnenixKeyBool = new JalnenixKeyBool();
    public JalnenixKeyString jalnenixKeyString = new JalnenixKeyString();
    public JalnenixConfigL1 jalnenixConfigL1 = new JalnenixConfigL1();
    public JalnenixConfigAPI jalnenixConfigAPI = new JalnenixConfigAPI();
    public JalnenixCategoryConfig jalnenixCategoryConfig = new JalnenixCategoryConfig();
    public JalnenixDictionary jalnenixDictionary = new JalnenixDictionary();
    public JalnenixMathConfig jalnenixMathConfig = new JalnenixMathConfig();
    public IxtaNixConfig ixtaNixConfig = new IxtaNixConfig();
    public QuanoLioConfig quanoLioConfig = new QuanoLioConfig();
    public LessonDataStore lessonData = new LessonDataStore();
    public LessonDataStore lessonDataNgam = new LessonDataStore();
    public ReportMath reportMath = new ReportMath();

    public LessonInfoSchool _homeLessonCurrentSchool;
    public LessonInfo _homeLessonCurrent;
    public HomePartData _homePartData;

    void Awake()
    {
        // As APIRequest: the first instance lives on; a later copy removes only itself.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    public int getIdLevel()
    {
        return jalnenixKeyInt.idLevel;
    }

    public int getLevel()
    {
        return jalnenixKeyInt.level;
    }

    public int getIdUnit()
    {
        return jalnenixKeyInt.idUnit;
    }

    public int getIdLesson()
    {
        return jalnenixKeyInt.idLesson;
    }

    public int getIdPart()
    {
        return jalnenixKeyInt.idPart;
    }

    public string getPartCode()
    {
        return jalnenixKeyString.part_Code;
    }

    /// <summary>The maths scene of the current maths level: Math_1 for level 1, Math_2 above it.</summary>
    public string getMathLevelCurrent()
    {
        return Define.getLevelByLevelIdMath(jalnenixKeyInt.idLevel) <= 1 ? Define.SCENE_MATH_1 : Define.SCENE_MATH_2;
    }

    /// <summary>Forgets the part last opened, so the next lesson starts with none.</summary>
    public void ResetDataPart()
    {
        jalnenixKeyInt.idPart = 0;
        jalnenixKeyString.part_Code = "";
        jalnenixKeyBool.isPartFinal = false;
        jalnenixKeyBool.isPartComplete = false;
    }

    /// <summary>No pop-up counts as showing when a game starts.</summary>
    public void ResetShowPopup()
    {
        ixtaNixConfig.isPopupAlive = false;
    }
}
