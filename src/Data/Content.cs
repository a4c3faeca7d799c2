using System;
using System.Collections.Generic;

// Lesson content responses: levels, units, lessons, parts, games, reports (Newtonsoft.Json).

/// <summary>Level list (API_LIST_LEVEL*). Not [Serializable]: APIRequest.dataHome is null until loaded, as LevelControllerSchool checks.</summary>
public class DataHome
{
    public List<Level> data;
}

[Serializable]
public class Level
{
    // Level id (e.g. 224).
    public int id;
    // Level number (1, 2, 3...).
    public int levelId;
    public string description;
    public string vocabulary;
    public string spSentences;
    public string song;
}

/// <summary>Units with their lessons (API_LIST_UNIT*).</summary>
[Serializable]
public class DataUnit
{
    public List<DataUnitItem> data;
}

[Serializable]
public class DataUnitItem
{
    public DataUnitInfo info;
    public List<Lesson> lessons;
}

[Serializable]
public class DataUnitInfo
{
    public int id;
    public int levelId;
    public int weekIndex;
    public int position;
    public string name;
    public string nameVi;
}

[Serializable]
public class Lesson
{
    public int id;
    public int unitId;
    public int position;
    public string name;
    public string nameVi;
    public string imgLearned;
    public LessonUnit unit;
}

/// <summary>The unit a lesson belongs to.</summary>
[Serializable]
public class LessonUnit
{
    public int position;
    public string nameVi;
}

/// <summary>Parts of a lesson (API_LIST_PART*).</summary>
[Serializable]
public class DataPart
{
    public DataPartInfo info;
    public List<DataPartItem> parts;
}

/// <summary>The lesson the parts belong to.</summary>
[Serializable]
public class DataPartInfo
{
    public int id;
}

[Serializable]
public class DataPartItem
{
    public int id;
    public int lessonId;
    public string partCode;
    public string name;
}

/// <summary>Game list response (API_LIST_GAME / API_LIST_NGAM).</summary>
[Serializable]
public class LessonData
{
    public DataPartDetail data;
}

/// <summary>Games of one part (APIRequest.dataListGame).</summary>
[Serializable]
public class DataPartDetail
{
    public DataPartDetailInfo info;
    public List<DataPartDetailGame> games;
}

[Serializable]
public class DataPartDetailInfo
{
    public DataPartDetailLesson lesson;
}

[Serializable]
public class DataPartDetailLesson
{
    public int unitId;
}

/// <summary>One game (step) of a part.</summary>
[Serializable]
public class DataPartDetailGame
{
    // Step id; the key of APIRequest.dicData and PartResourcesStatus.listStepsId.
    public int id;
    public Data jsonObj;
}

/// <summary>Request body of the game-list calls.</summary>
[Serializable]
public class GamePartRequest
{
    public int partId;
}

/// <summary>Maths level list (API_LIST_LEVEL_MATH), in the shape of the other level lists.</summary>
[Serializable]
public class DataLevelMath : DataHome
{
}

/// <summary>Maths units (API_LIST_UNIT_MATH).</summary>
[Serializable]
public class DataUnitMath
{
    public List<DataUnitMathItem> data;
}

[Serializable]
public class DataUnitMathItem
{
    public DataUnitMathInfo info;
}

[Serializable]
public class DataUnitMathInfo
{
    public int levelId;
}

/// <summary>Category list. CategoryTypeGroup is the category screen's own data class.</summary>
[Serializable]
public class DataCategories
{
    public int resultCode;
    public List<DataCategoriesItem> data;
}

[Serializable]
public class DataCategoriesItem
{
    public int categoryType;
    public List<CategoryTypeGroup> items;
}

/// <summary>Current level of the class (API_GET_WEEKLY_CLASS).</summary>
[Serializable]
public class UserCurrentWeek
{
    public int resultCode;
    public UserCurrentWeekData data;
}

[Serializable]
public class UserCurrentWeekData
{
    public int? currentLevel;
}

/// <summary>Current level and week of the class.</summary>
[Serializable]
public class WeekIndexByLevel
{
    public int resultCode;
    public WeekIndexByLevelData data;
}

[Serializable]
public class WeekIndexByLevelData
{
    public int? levelId;
    public int? weekIndex;
}

/// <summary>Intro and sticker media of a part (school part info).</summary>
[Serializable]
public class School_PartInfo
{
    public int resultCode;
    public School_PartInfoData data;
}

[Serializable]
public class School_PartInfoData
{
    public int partId;
    public string urlStickerBg;
    public List<School_StepDetail> lstGame;
}

[Serializable]
public class School_StepDetail
{
    public int gameId;
    public string audioUrlVn;
    public List<School_RoundDetail> roundList;
}

[Serializable]
public class School_RoundDetail
{
    public int roundPosition;
    public string stickerUrl;
    public string questionUrlVn;
    public string questionUrlEn;
    public string subEn;
    public string subVn;
}

/// <summary>Lesson overview (school tutorial). Not [Serializable]: null until fetched, as HomeManagerSchool.OnClickLearnGuide checks.</summary>
public class DataTutorialSchool
{
    public int resultCode;
    public DataTutorialSchoolData data;
}

[Serializable]
public class DataTutorialSchoolData
{
    public int lessonId;
    public string name;
    public string week;
    public string vocalbulary;
    public string sentence;
    // Goals separated by ';'.
    public string target;
    public string urlPdf;
    public string urlVideo;
    public string stickerFinishUrl;
}

/// <summary>Lesson report (API_LESSON_REPORT).</summary>
[Serializable]
public class LessonReport
{
    public LessonReportData data;
}

[Serializable]
public class LessonReportData
{
    public int totalWord;
    public int totalSentence;
    public int video;
    // Energy stars.
    public int energy;
    public List<LessonReportItem> reads;
    public List<LessonReportItem> listens;
    public List<LessonReportItem> writes;
    public List<LessonReportItem> speaks;
}

[Serializable]
public class LessonReportItem
{
    public string content;
    public float point;
    // Relative URL of the model pronunciation (speaks).
    public string mp3OfSystem;
}

/// <summary>API_TEACHER_COMMENT response: the comment for the learner's level.</summary>
[Serializable]
public class TeacherComment
{
    public TeacherCommentData data;
}

[Serializable]
public class TeacherCommentData
{
    public string teacher;
    public string comment;
}

/// <summary>One sticker topic (API_GET_STICKER_TOPIC_CLASS returns a list of these).</summary>
[Serializable]
public class DataListStickerTopic
{
    public int id;
    public string name;
    public string background;
    public string icon;
    public string icon2;
    public int levelUnlock;
    public List<DataListStickerTopicSticker> stickers;
}

[Serializable]
public class DataListStickerTopicSticker
{
    public int id;
}

/// <summary>Next English level (APIRequest.GetNextLvEnglishInfomation).</summary>
[Serializable]
public class IsFinishedLevel
{
    public int level;
    public int idLv;
    public bool isFinished;
}

/// <summary>Word info for the speaking games (word -> TrueFalse).</summary>
[Serializable]
public class TuDongAm
{
    public Dictionary<string, TrueFalse> tuDongAmIspeak;
}

/// <summary>Value of TuDongAm: whether the word is known.</summary>
[Serializable]
public class TrueFalse
{
    public bool value;
}

// Declared by APIRequest; never filled or read.
[Serializable] public class DataPartMath { }
[Serializable] public class MathReportInfo { }
[Serializable] public class CategoryListByType { }
[Serializable] public class CategoryListGame { }
[Serializable] public class LessonOverview { }
[Serializable] public class SwapPartConfig { }
[Serializable] public class ThumbsByFlow { }
[Serializable] public class PartImagesL1New { }
[Serializable] public class DataGameLiveClass { }
[Serializable] public class DataListInfoLiveClass { }
[Serializable] public class RankingLiveClass { }
[Serializable] public class ReactInfo { }

/// <summary>One category group of a category screen: its name and items (videos or stories).</summary>
[Serializable]
public class CategoryTypeGroup
{
    public int categoryId;
    public string categoryName;
    public List<CategoryChildItem> items;
}

[Serializable]
public class CategoryChildItem
{
    public int id;
    public string thumbnailPath;
    public string name;
    public int status;
    public int duration;
}
