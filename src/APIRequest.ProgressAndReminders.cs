/*
 * Reads the cached profile and server responses held by APIRequest to work out learning progress:
 * the next level or lesson, whether lessons, parts or stickers are done, and whether a cached
 * response still matches a requested level. It also manages local reminders: CheckAndSetNotify
 * runs four scheduling routines, each scheduling or cancelling string keys through
 * NotifyScheduleTask and NotifyCancelTask, then a final pass cancels the first-lesson keys for VIP
 * users. GetUnfinishedLesson checks week/level and unit data first, then searches the current week
 * before all earlier weeks. Part-info getters read school_PartInfo with First, so callers are
 * expected to run the matching existence check before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using PathologicalGames;
using Newtonsoft.Json.Converters;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;


public partial class APIRequest : MonoBehaviour
{
    public Dictionary<string, Data> dicData = new Dictionary<string, Data>();

    /// <summary>
    /// Picks the English level to study next from profileUser.data.levelInfos, whose keys are level
    /// ids as strings. An unfinished entry wins if one exists. Otherwise, with fewer than 5
    /// entries, it returns the lowest of levels 1–4 not yet present, or level 5 if all four are
    /// present. With 5 or more entries, all finished, it returns level 5 marked finished. With no
    /// profile data, or when a key doesn't parse, it falls through to the level 1 default at the
    /// end.
    /// </summary>
    public IsFinishedLevel GetNextLvEnglishInfomation()
    {
        if (profileUser != null &&
            profileUser.data != null &&
            profileUser.data.levelInfos != null &&
            profileUser.data.levelInfos.Count > 0)
        {
            var levelInfos = profileUser.data.levelInfos;

            //INIT - 2023.06.28 CODE RULES 161
            //if has level info not isFinishedLevel
            if (levelInfos.Any(x => !x.Value.isFinishedLevel))
            {
                // First takes the first unfinished entry in the dictionary's enumeration order,
                // not the lowest level id.
                var dictChoice = levelInfos.First(y => !y.Value.isFinishedLevel);

                // A key that isn't an integer gives no early return, and control drops to the
                // default result at the bottom.
                if (int.TryParse(dictChoice.Key, out var levelId))
                {
                    var levelByLevelId = Define.getLevelByLevelId(levelId);
                    return new IsFinishedLevel()
                    {
                        level = levelByLevelId,
                        idLv = levelId,
                        isFinished = false
                    };
                }

            } else if (levelInfos.Count < 5)
            {
                //CASE 2: has unfinished level which not have data
                var levelIdKeyString = levelInfos.Keys.ToList();
                var levelListIds = new List<int>();

                //con nhung gia tri trong levelInfos
                foreach (var levelIdString in levelIdKeyString)
                {
                    // Keys that don't parse are skipped, so they count toward levelInfos.Count but
                    // not toward the levels found.
                    if (int.TryParse(levelIdString, out var parsedLevelId))
                    {
                        levelListIds.Add(parsedLevelId);
                    }
                }

                var listLevel = new List<int>();

                var currentLevelId = -1;

                if (levelListIds.Count > 0)
                {
                    foreach (var id in levelListIds)
                    {
                        // Converts level ids into level numbers, so the 1–4 comparison below works
                        // on level numbers; duplicates may appear here.
                        listLevel.Add(Define.getLevelByLevelId(id));
                    }

                    listLevel?.Distinct().OrderBy(z => z);

                    if (listLevel.Count > 0)
                    {
                        var maxTotalLevel = Enumerable.Range(1, 4).ToList();
                        // Except keeps the order of 1..4 and drops duplicates and values outside
                        // that range, so index 0 is the lowest missing level. Example: entries for
                        // levels 1 and 2 give [3, 4], so level 3 is returned with its id from
                        // Define.GetLevelIdByLevel(3).
                        var levelContainOnlyData = maxTotalLevel.Except(listLevel).ToList();
                        if (levelContainOnlyData.Count > 0)
                        {
                            currentLevelId = levelContainOnlyData[0];

                            var idLvCurent = Define.GetLevelIdByLevel(currentLevelId);
                            return new IsFinishedLevel()
                            {
                                level = currentLevelId,
                                idLv = idLvCurent,
                                isFinished = false
                            };
                        }
                        else
                        {
                            // Reached when levels 1–4 are all present and finished but there are
                            // fewer than 5 entries, so level 5 is offered as not finished.
                            currentLevelId = 5;
                            var lvIdCurrent = Define.GetLevelIdByLevel(currentLevelId);
                            return new IsFinishedLevel()
                            {
                                level = currentLevelId,
                                idLv = lvIdCurrent,
                                isFinished = false
                            };
                        }
                    }
                }
            }
            else
            {
                // Reached only when every entry is finished and there are 5 or more entries.
                var releaseMaxLevel = 5;
                var lvIdRelease = Define.GetLevelIdByLevel(releaseMaxLevel);
                return new IsFinishedLevel()
                {
                    level = releaseMaxLevel,
                    idLv = lvIdRelease,
                    isFinished = true
                };
            }
        }

        return new IsFinishedLevel()
        {
            level = 1,
            idLv = 31,
            isFinished = false
        };
    }

    /// <summary>
    /// Converts currentLevelAndWeek.data.currentLevel from a level id to a level number when the
    /// response succeeded (resultCode 1). Any other case returns level 1.
    /// </summary>
    public int GetCurrentLevelClassInfomation()
    {
        if (currentLevelAndWeek != null &&
            currentLevelAndWeek.resultCode == 1 &&
            currentLevelAndWeek.data != null)
        {
            var idLevel = currentLevelAndWeek?.data?.currentLevel;
            if (idLevel != null)
            {
                return Define.getLevelByLevelId((int)idLevel);
            }
        }

        return 1;
    }

    /// <summary>
    /// profileUser is dereferenced without a null check, so it must be loaded before this is
    /// called.
    /// </summary>
    public bool IsFreeUserMathNew()
    {
        return profileUser.is_flow_math_business;
    }

    /// <summary>
    /// Returns a fresh GUID string, or an empty string if generation throws.
    /// </summary>
    private string CreateNewGUID()
    {
        var identity = "";
        try
        {
            identity = System.Guid.NewGuid().ToString();
        }
        catch (Exception)
        {

        }

        return identity;
    }

    /// <summary>
    /// Reminder keys passed to NotifyScheduleTask and NotifyCancelTask. Each routine below
    /// schedules one key and cancels its alternatives, so the same key string must be used for both
    /// calls.
    /// </summary>
    private readonly string GENDER_PUSH_NOTI_L1NEW_VAL = "N1S";
    private readonly string PART1_PUSH_NOTI_L1NEW_VAL = "N1";
    private readonly string PART2_PUSH_NOTI_L1NEW_VAL = "N2";
    private readonly string PART3_PUSH_NOTI_L1NEW_VAL = "N3";
    private readonly string MHBL_PUSH_NOTI_L1NEW_VAL = "NBL";
    private readonly string LEARN_PUSH_NOTI_L1NEW_VAL = "NAll";
    private readonly string LEARN_PUSH_NOTI_L1NEW_VAL_2 = "NAll_L1";
    private readonly string MHBL_NORMAL_SUCCESS_VAL = "NBL_TC_Normal";
    private readonly string MHBL_FLASHSALE_SUCCESS_VAL = "NBL_TC_FlashSale";
    private readonly string MHBL_MATH_SUCCESS_VAL = "NBL_TC_Math";
    private readonly string MHBL_BABIPRO_SUCCESS_VAL = "NBL_TC_Babipro";
    private readonly string MHBL_PACKAGELV2_SUCCESS_VAL = "NBL_TC_Package_Level_2";
    private readonly string MHBL_REFERRAL_SUCCESS_VAL = "NBL_TC_ReferralBenefit";
    private readonly string CANCEL_ALL_NOTI_L1NEW_VAL = "ALL";

    /// <summary>
    /// Nothing is awaited. Each schedule or cancel task is started and released with Forget, so the
    /// calls are issued in this order but may finish in any order.
    /// </summary>
    private async UniTaskVoid CheckAndSetNotify()
    {
        ScheduleNotifyToUpdateGender();
        ScheduleNotifyToFinishPartL1New();
        ScheduleNotifyToRegisterMHBL();
        ScheduleNotifyToStudy();

        // The schedulers skip VIP users without cancelling, except the study reminder. This pass
        // clears the seven first-lesson keys for a VIP user who is still in the first lesson.
        CancelAllNotifyWhenIsVIP();
    }

    private void CancelAllNotifyWhenIsVIP()
    {
        // Only the first-lesson keys are cancelled here; the MHBL success keys scheduled by the
        // public methods below are never touched.
        if (IsInCurrentFirstLesson() && IsVIPUser())
        {
            NotifyCancelTask(GENDER_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(MHBL_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL_2).Forget();
        }
    }

    //Noti 1
    private void ScheduleNotifyToUpdateGender()
    {
        // Only users in the first lesson who have a phone and are not VIP get the gender reminder.
        // Once gender is updated, the key is cancelled instead of scheduled.
        if (IsInCurrentFirstLesson()
            && IsUserHasPhone()
            && !IsVIPUser())
        {
            if (IsUpdatedGender())
            {
                NotifyCancelTask(GENDER_PUSH_NOTI_L1NEW_VAL).Forget();
            }
            else
            {
                NotifyScheduleTask(GENDER_PUSH_NOTI_L1NEW_VAL).Forget();
            }
        }
    }

    //Noti 2
    private void ScheduleNotifyToFinishPartL1New()
    {
        // Requires the gender to be updated already, so the part reminders start only after the
        // gender reminder's condition is met.
        if (IsInCurrentFirstLesson()
            && IsUserHasPhone()
            && !IsVIPUser()
            && IsUpdatedGender())
        {
            // A count of 0, 1 or 2 selects which single part reminder stays scheduled. Example: 1
            // schedules PART2_PUSH_NOTI_L1NEW_VAL and cancels the part 1 and part 3 keys.
            var partCurrentPointNumber = PartNumbersHasPointInL1New();

            // Any count outside 0–2, negative or 3 and above, cancels all three part reminders.
            if (partCurrentPointNumber >= 0 && partCurrentPointNumber < 3)
            {
                if (partCurrentPointNumber == 0)
                {
                    NotifyScheduleTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();

                    NotifyCancelTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();

                }
                else if (partCurrentPointNumber == 1)
                {
                    NotifyScheduleTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();

                    NotifyCancelTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();
                }
                else if (partCurrentPointNumber == 2)
                {
                    NotifyScheduleTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();

                    NotifyCancelTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
                }
            }
            else
            {
                NotifyCancelTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
                NotifyCancelTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
                NotifyCancelTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();
            }
        }
    }

    //Noti 3
    private void ScheduleNotifyToRegisterMHBL()
    {
        // Unlike the gender and part reminders, this one does not require the user to be in the
        // first lesson.
        if (IsUserHasPhone()
            && !IsVIPUser())
        {
            if (IsRegisteredMHBL())
            {
                NotifyCancelTask(MHBL_PUSH_NOTI_L1NEW_VAL).Forget();
            }
            else
            {
                // A user who is not registered and has not completed the first lesson gets no
                // schedule and no cancel, so any earlier state of the key stays as it was.
                if (IsCompletedFirstLesson())
                {
                    if (IsRegisteredMHBL())
                    {
                        NotifyCancelTask(MHBL_PUSH_NOTI_L1NEW_VAL).Forget();
                    }
                    else
                    {
                        NotifyScheduleTask(MHBL_PUSH_NOTI_L1NEW_VAL).Forget();
                    }
                }
            }
        }
    }

    //Noti 4
    private void ScheduleNotifyToStudy()
    {
        // Exactly one of the two study keys is scheduled for a non-VIP user with a phone: the
        // L1-completed variant or the general one. Both are cancelled for everyone else.
        if (!IsVIPUser()
            && IsUserHasPhone())
        {
            if (IsCompletedL1())
            {
                NotifyScheduleTask(LEARN_PUSH_NOTI_L1NEW_VAL_2).Forget();

                NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL).Forget();
            }
            else
            {
                NotifyScheduleTask(LEARN_PUSH_NOTI_L1NEW_VAL).Forget();

                NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL_2).Forget();
            }
        }
        else
        {
            NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL).Forget();

            NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL_2).Forget();
        }
    }

    /// <summary>
    /// The success reminders below schedule unconditionally; the caller decides when a registration
    /// has succeeded.
    /// </summary>
    public void ScheduleNotifySuccessMHBLNormal()
    {
        NotifyScheduleTask(MHBL_NORMAL_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLFlashSale()
    {
        NotifyScheduleTask(MHBL_FLASHSALE_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLMath()
    {
        NotifyScheduleTask(MHBL_MATH_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLLorrorixPro()
    {
        NotifyScheduleTask(MHBL_BABIPRO_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLPackageLv2()
    {
        NotifyScheduleTask(MHBL_PACKAGELV2_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLReferreal()
    {
        NotifyScheduleTask(MHBL_REFERRAL_SUCCESS_VAL).Forget();
    }

    /*
     * = 28. First HomeScreen of user show a popup suggestions let the user learns free more lessons to discovers more the power of course
     */
    public bool IsFollowerSuggestLearnNotify()
    {
        // True only for a non-VIP user with a phone who is in the first lesson and has not
        // completed it.
        if (IsInCurrentFirstLesson()
            && IsUserHasPhone()
            && !IsVIPUser()
            && !IsCompletedFirstLesson()
            )
        {
            return true;
        }

        return false;
    }

    /*
     * = 29. After user complete at least 1 Special lesson their recognition will be updated.
     */
    public bool IsFollowerSuggestToMHBL()
    {
        // True for a non-VIP user with a phone once the first lesson is completed, whatever lesson
        // they are in now.
        if (IsUserHasPhone() &&
            !IsVIPUser()
            && IsCompletedFirstLesson()
            )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false as soon as either the English or the math first lesson is completed, and true
    /// only when neither is.
    /// </summary>
    public bool HaveNotCompletedAllL1LessonYet()
    {
        if (IsCompletedFirstLesson() || IsCompletedFirstMathLesson())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// unlockedStickers holds ids as strings, so the int is converted before comparing. The result
    /// is false when profile data or the list is missing.
    /// </summary>
    public bool IsReceivedSticker(int stickerId)
    {
        if (profileUser != null &&
            profileUser.data != null &&
            profileUser.data.unlockedStickers != null
            )
        {
            string stickerIdString = stickerId.ToString();
            if (profileUser.data.unlockedStickers.Exists(x => x.Equals(stickerIdString)))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks only in the level 1 entry, whose id comes from Define.GetLevelIdByLevel(1). lessonId
    /// must be non-null because Equals is called on it.
    /// </summary>
    public bool IsCompleteLessonFromId(string lessonId)
    {
        if (IsNewProfile())
        {
            return false;
        }

        var levelId = Define.GetLevelIdByLevel(1);

        if (levelId > 0)
        {
            var lvId = levelId.ToString();

            if (profileUser.data.levelInfos.ContainsKey(lvId))
            {
                return profileUser.data.levelInfos[lvId].lessonFinished.Exists(x => lessonId.Equals(x));
            }
        }

        return false;
    }

    /// <summary>
    /// Merges a video-call result kept in VideoCallData into the profile, but only for a perfect
    /// score of 100 with a lesson key, level id and lesson id all set.
    /// </summary>
    void UsingVideoCallLocalCache()
    {
        if (!IsNewProfile()
            && !string.IsNullOrEmpty(VideoCallData.keyLesson)
            && VideoCallData.tempScore == 100
            && !string.IsNullOrEmpty(VideoCallData.levelId)
            && !string.IsNullOrEmpty(VideoCallData.lessonId)
            )
        {
            // Copies are taken first, so clearing VideoCallData.lessonId after the finished-list
            // update does not stop the points update from using the same lesson id.
            string levelId = VideoCallData.levelId;
            string lessonId = VideoCallData.lessonId;
            float temprScore = VideoCallData.tempScore;

            if (profileUser.data.levelInfos.ContainsKey(levelId))
            {
                if (!profileUser.data.levelInfos[levelId].lessonFinished.Exists(x => x.Equals(lessonId)))
                {
                    profileUser.data.levelInfos[levelId].lessonFinished.Add(lessonId);
                    VideoCallData.lessonId = null;
                }

                // Points are added even when the lesson was already in lessonFinished. tempScore
                // is reset to -1 only when points are added, which also stops this merge from
                // running again.
                if (!profileUser.data.levelInfos[levelId].lessonPoints.ContainsKey(lessonId))
                {
                    profileUser.data.levelInfos[levelId].lessonPoints.Add(lessonId, temprScore);
                    VideoCallData.lessonId = null;
                    VideoCallData.tempScore = -1f;
                }
            }
        }
    }

    /// <summary>
    /// True when a successful category response contains any entry whose categoryType equals
    /// typeNumber.
    /// </summary>
    public bool IsCategoryTypeExist(int typeNumber)
    {
        if (
            dataCategories != null
            && dataCategories.resultCode == 1
            && dataCategories.data != null
            && dataCategories.data.Count > 0
            )
        {
            if (dataCategories.data.Exists(x => x.categoryType == typeNumber))
            {
                return true;
            }
        }

        return false;
    }

    private bool CanUseProfileInfoCache()
    {
        // resultCode 1 marks a successful response here and in the other validity checks in this
        // class.
        if (
            profileUser != null &&
            profileUser.resultCode == 1
            )
        {
            return true;
        }

        return false;
    }

    private void SetProfileInfoCache()
    {
        // Creates an empty profile only when none exists, so an existing cached profile is never
        // replaced.
        if (profileUser == null)
        {
            profileUser = new ProfileUser();
        }
    }

    private void SetProductInfoCache()
    {
        // Like the profile cache, an existing dataHome is kept and only a null one is replaced.
        if (dataHome == null)
        {
            dataHome = new DataHome();
        }
    }

    private void SetMathProductInfoCache()
    {
        // Like the profile cache, an existing dataLevelMath is kept and only a null one is
        // replaced.
        if (dataLevelMath == null)
        {
            dataLevelMath = new DataLevelMath();
        }
    }

    //2021-10-21 CR 57 - Start
    private bool CanUseLevelInfoCache(int currentLevelId = -1)
    {
        // The cache is reusable only when the first unit in dataUnit belongs to the requested
        // level. A level id of 0 or below, the default, always means no cache.
        if (currentLevelId > 0)
        {
            if (dataUnit?.data?.Count > 0)
            {
                var info = dataUnit.data[0].info;
                if (currentLevelId == info.levelId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same check as CanUseLevelInfoCache against dataUnitMath, but the level id comes as a string.
    /// An empty or non-numeric string returns false.
    /// </summary>
    private bool CanUseLevelInfoMathCache(string currentLevelIdString = "")
    {
        int currentLevelId = -1;
        if (int.TryParse(currentLevelIdString, out currentLevelId) && currentLevelId > 0)
        {
            if (dataUnitMath?.data?.Count > 0)
            {
                var info = dataUnitMath.data[0].info;
                if (currentLevelId == info.levelId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same check as CanUseLevelInfoCache, applied to the whole-course data in allUnit.
    /// </summary>
    private bool CanUseCourseInfoCache(int currentLevelId = -1)
    {
        if (currentLevelId > 0)
        {
            if (allUnit?.data?.Count > 0)
            {
                var info = allUnit.data[0].info;
                if (currentLevelId == info.levelId)
                {
                    return true;
                }
            }
        }

        return false;
    }
    //2021-10-21 CR 57 - End

    //2021-10-21 CR 57 - Start

    private bool IsCurrentLevelAndWeekValid()
    {
        // Valid only when the response succeeded and both levelId and weekIndex are present, since
        // the lesson searches use both.
        if (weekIndexByLevel != null &&
            weekIndexByLevel.resultCode == 1 &&
            weekIndexByLevel.data != null)
        {
            var levelId = weekIndexByLevel?.data?.levelId;
            var weekIndex = weekIndexByLevel?.data?.weekIndex;

            if (levelId != null && weekIndex !=null)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsAllUnitValid()
    {
        // True when allUnit has at least one unit.
        if (allUnit != null &&
            allUnit.data != null &&
            allUnit.data.Count > 0)
        {
            return true;
        }

        return false;
    }

    private bool IsAllUnitBelongToCurrentLevel()
    {
        // Dereferences weekIndexByLevel.data and allUnit.data[0] without checks;
        // GetUnfinishedLesson calls the two validity checks first, which guarantees both exist.
        if (weekIndexByLevel.data.levelId == allUnit.data[0].info.levelId)
        {
            return true;
        }

        return false;
    }

    private bool IsNewClassProfile()
    {
        // profileUser itself must be non-null. Missing data or an empty levelInfosClass both count
        // as a new class profile.
        if (profileUser.data == null)
        {
            return true;
        }

        if (profileUser.data.levelInfosClass == null || profileUser.data.levelInfosClass.Count == 0)
        {
            return true;
        }

        return false;
    }

    private bool IsLevelExistInProfile(string levelId)
    {
        // Returns false for a new class profile, so callers can index levelInfosClass safely after
        // a true result.
        if (IsNewClassProfile())
        {
            return false;
        }

        if (profileUser.data.levelInfosClass.ContainsKey(levelId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Finds the first unfinished lesson in the unit for the current week. If the level has no
    /// profile entry yet, the unit's first lesson is returned. Returns null when the unit is
    /// missing, has no lessons, or everything is finished.
    /// </summary>
    private Lesson IsCurrentWeekHasUnfinishedLesson()
    {
        //Case B - user has finished lessons which are different from current course
        if (IsAllUnitBelongToCurrentLevel())
        {
            var currentUnit = allUnit.data.FirstOrDefault(x => weekIndexByLevel.data.weekIndex == x.info.weekIndex);
            if (currentUnit != null)
            {
                string levelIdString = currentUnit.info.levelId.ToString();
                if (currentUnit?.lessons != null &&
                    currentUnit?.lessons.Count > 0)
                {
                    if (!IsLevelExistInProfile(levelIdString))
                    {
                        return currentUnit.lessons[0];
                    }

                    // lessonFinished holds lesson ids as strings, so each lesson id is converted
                    // with ToString before lookup.
                    var lessonFinished = profileUser.data.levelInfosClass[levelIdString].lessonFinished;

                    if (currentUnit.lessons.Any(n => !lessonFinished.Contains(n.id.ToString())))
                    {
                        {
                            // For a non-VIP class user on level 124, week 0, lessons listed in
                            // listPartLock are skipped. If every unfinished lesson is locked this
                            // returns null, and GetUnfinishedLesson moves on to the wider search.
                            if (!IsVIPClass() && currentUnit.info.levelId == 124 && currentUnit.info.weekIndex == 0)
                            {
                                var listPartLock = DataManager.Instance.ixtaNixConfig.listPartLock;
                                return currentUnit.lessons.FirstOrDefault(m => !lessonFinished.Contains(m.id.ToString()) && !listPartLock.Contains(m.id.ToString()));
                            }
                        }

                        return currentUnit.lessons.FirstOrDefault(m => !lessonFinished.Contains(m.id.ToString()));

                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Walks units in allUnit order and returns the first unfinished lesson in any unit whose week
    /// is not after the current week. The same level 124, week 0 lock rule applies, and a unit
    /// whose unfinished lessons are all locked is skipped.
    /// </summary>
    private Lesson IsAllUnitHasUnfinishedLesson()
    {
        if (IsAllUnitBelongToCurrentLevel())
        {
            //Case C - All unfinished lessons are from allUnits
            string levelIdString = allUnit.data[0].info.levelId.ToString();
            if (!IsLevelExistInProfile(levelIdString))
            {
                // The first unit is assumed to have at least one lesson when the level is not yet
                // in the profile.
                return allUnit.data[0].lessons[0];
            }

            var lessonFinished = profileUser.data.levelInfosClass[levelIdString].lessonFinished;

            foreach (var unit in allUnit.data)
            {
                // Example: with current week 2, units with weekIndex 0, 1 and 2 are considered in
                // list order and later weeks are ignored.
                if (unit.info.weekIndex <= weekIndexByLevel.data.weekIndex
                    && unit?.lessons != null
                    && unit?.lessons.Count > 0
                    )
                {
                    if (unit.lessons.Any(n => !lessonFinished.Contains(n.id.ToString())))
                    {
                        {
                            if (!IsVIPClass() && unit.info.levelId == 124 && unit.info.weekIndex == 0)
                            {
                                var listPartLock = DataManager.Instance.ixtaNixConfig.listPartLock;
                                var unlockedLesson = unit.lessons.FirstOrDefault(m => !lessonFinished.Contains(m.id.ToString()) && !listPartLock.Contains(m.id.ToString()));
                                if (unlockedLesson != null)
                                {
                                    return unlockedLesson;
                                }
                                // Moves to the next unit, so locked lessons never end the search.
                                continue;
                            }
                        }

                        return unit.lessons.FirstOrDefault(m => !lessonFinished.Contains(m.id.ToString()));
                    }
                }
            }
        }

        return null;
    }

	/// <summary>
	/// Returns null when the week/level response or the unit list is invalid, or when no unfinished
	/// lesson is found by either search.
	/// </summary>
	public Lesson GetUnfinishedLesson()
    {
        bool IsWeekLevelValid = IsCurrentLevelAndWeekValid();
        bool IsUnitValid = IsAllUnitValid();

        Lesson unfinishedLesson = null;

        if (IsWeekLevelValid == true
            && IsUnitValid == true)
        {
            //Case A - unfinished lesson is not from allUnit
            unfinishedLesson = IsCurrentWeekHasUnfinishedLesson();

            if (unfinishedLesson == null)
			{
                unfinishedLesson = IsAllUnitHasUnfinishedLesson();
            }
        }

        return unfinishedLesson;
    }

    /// <summary>
    /// Reads the lesson score for the level from DataManager.getIdLevel and rounds it.
    /// Mathf.RoundToInt rounds halves to even, so 79.5 gives 80 and 78.5 gives 78. Returns 0 when
    /// the profile, level or lesson entry is missing.
    /// </summary>
    public int GetLessonPointClass(string lessonIdString)
    {
        int point = 0;

        if (!IsNewClassProfile())
        {
            var levelId = DataManager.Instance.getIdLevel().ToString();
            if (profileUser.data.levelInfosClass.ContainsKey(levelId) && profileUser.data.levelInfosClass[levelId].lessonPoints.ContainsKey(lessonIdString))
            {
                point = Mathf.RoundToInt(profileUser.data.levelInfosClass[levelId].lessonPoints[lessonIdString]);
            }
        }

        return point;
    }

    /// <summary>
    /// Same lookup and rounding as GetLessonPointClass, but reads partPoints.
    /// </summary>
    public int GetPartPointClass(string partIdString)
    {
        int point = 0;

        if (!IsNewClassProfile())
        {
            var levelId = DataManager.Instance.getIdLevel().ToString();
            if (profileUser.data.levelInfosClass.ContainsKey(levelId) && profileUser.data.levelInfosClass[levelId].partPoints.ContainsKey(partIdString))
            {
                point = Mathf.RoundToInt(profileUser.data.levelInfosClass[levelId].partPoints[partIdString]);
            }
        }

        return point;
    }

    /// <summary>
    /// Checks presence only, so a part stored with a score of 0 still counts as having a point.
    /// </summary>
    public bool HasPartPointClass(string partIdString)
    {
        if (!IsNewClassProfile())
        {
            var levelId = DataManager.Instance.getIdLevel().ToString();
            if (profileUser.data.levelInfosClass.ContainsKey(levelId) && profileUser.data.levelInfosClass[levelId].partPoints.ContainsKey(partIdString))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when the current home lesson matches the loaded dataPart and at least one part, at an
    /// index that IxtaNix.DEFINE.isJalnenixCall accepts, has no recorded point yet.
    /// </summary>
    public bool CanOpenLessonWithUnfinishedLorrorixCall()
    {
        if (DataManager.Instance._homeLessonCurrent != null
            && DataManager.Instance._homeLessonCurrent.IsInformationValid()
            && dataPart != null && dataPart.parts != null && dataPart.parts.Count > 0
            && DataManager.Instance._homeLessonCurrent._id == dataPart.info.id)
        {
            for (int i = 0; i < dataPart.parts.Count; i++)
            {
                // The test is on the part's position in dataPart.parts, not on its id.
                if (IxtaNix.DEFINE.isJalnenixCall(i))
                {
                    if (HasPartPointClass(dataPart.parts[i].id.ToString()) == false)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private bool IsTablet()
    {
        return false;
    }

    public bool IsIpadAndTabletDevice()
    {
        return isIpadAndTablet;
    }

    public bool IsCompleteLessonClass(string lessonIdString = "")
    {
        // An empty or null lesson id returns false, and so does a level that is missing from the
        // profile.
        if (!string.IsNullOrEmpty(lessonIdString))
        {
            var levelIdString = DataManager.Instance.getIdLevel().ToString();
            if (IsLevelExistInProfile(levelIdString))
            {
                var currentLevel = profileUser.data.levelInfosClass[levelIdString];
                if (currentLevel.lessonFinished.Contains(lessonIdString))
                {
                    return true;
                }
            }
        }

        return false;
    }
    //2021-10-21 CR 57 - End


    //2021-11-10 API Change 157 - Courses - Start

    public bool IsValidPartInfo(int mPartId)
    {
        // The cached part info matches only a successful response for this exact part id.
        if (school_PartInfo != null
            && school_PartInfo.resultCode == 1
            && school_PartInfo.data != null
            && school_PartInfo.data.partId == mPartId)
        {
            return true;
        }

        return false;
    }

    public bool IsExistsStepIdInPart(int mStepId)
    {
        if (school_PartInfo != null
            && school_PartInfo.resultCode == 1
            && school_PartInfo.data != null
            && school_PartInfo.data.lstGame != null
            && school_PartInfo.data.lstGame.Count > 0
            )
        {
            // Steps are matched on gameId.
            var hasStep = school_PartInfo.data.lstGame.Any(x => x.gameId == mStepId);
            if (hasStep)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsExistsStepAudioVnInPart(int mStepId)
    {
        // The && operator short-circuits, so GetIntroStepAudioVn runs only after the step is known
        // to exist and its First call cannot fail on a missing step.
        if (IsExistsStepIdInPart(mStepId) && !string.IsNullOrEmpty(GetIntroStepAudioVn(mStepId)))
        {
            return true;
        }

        return false;
    }

    public string GetIntroStepAudioVn(int mStepId)
    {
        //Không lấy ra first or default để phát hiện sai sớm
        return school_PartInfo.data.lstGame.First(x => x.gameId == mStepId).audioUrlVn;
    }


    /// <summary>
    /// Rounds are matched by roundPosition against mRoundIndex. A step without rounds returns
    /// false.
    /// </summary>
    public bool IsExistsStepAndRound(int mStepId, int mRoundIndex)
    {

        if (IsExistsStepIdInPart(mStepId))
        {
            var step = school_PartInfo.data.lstGame.FirstOrDefault(x => x.gameId == mStepId);
            if (step != null && step.roundList != null && step.roundList.Count > 0)
            {
                var hasRound = step.roundList.Any(y => y.roundPosition == mRoundIndex);
                if (hasRound)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsExistsStickerInStepAndRound(int mStepId, int mRoundIndex)
    {
        // Calling IsExistsStepAndRound first means GetRoundStickerURL's chained First calls only
        // run when both the step and the round exist.
        if (IsExistsStepAndRound(mStepId, mRoundIndex) && !string.IsNullOrEmpty(GetRoundStickerURL(mStepId, mRoundIndex)))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// This getter and the four below use First on the step and then the round, so they throw
    /// InvalidOperationException unless IsExistsStepAndRound holds for the same arguments.
    /// </summary>
    public string GetRoundStickerURL(int mStepId, int mRoundIndex)
    {
        return school_PartInfo.data.lstGame.First(x => x.gameId == mStepId).roundList.First(y => y.roundPosition == mRoundIndex).stickerUrl;
    }

    public string GetRoundAudioVnURL(int mStepId, int mRoundIndex)
    {
        return school_PartInfo.data.lstGame.First(x => x.gameId == mStepId).roundList.First(y => y.roundPosition == mRoundIndex).questionUrlVn;
    }

    public string getRoundSubEn(int mStepId, int mRoundIndex)
    {
        return school_PartInfo.data.lstGame.First(x => x.gameId == mStepId).roundList.First(y => y.roundPosition == mRoundIndex).subEn;
    }

    public string getRoundSubVn(int mStepId, int mRoundIndex)
    {
        return school_PartInfo.data.lstGame.First(x => x.gameId == mStepId).roundList.First(y => y.roundPosition == mRoundIndex).subVn;
    }

    public string GetRoundAudioEnURL(int mStepId, int mRoundIndex)
    {
        return school_PartInfo.data.lstGame.First(x => x.gameId == mStepId).roundList.First(y => y.roundPosition == mRoundIndex).questionUrlEn;
    }



    //API M.215 school_tutorial + API M.214. school_part_info

    public bool IsValidLessonOverview(int mLessonId)
    {
        // The tutorial data matches only a successful response for this exact lesson id.
        if (dataTutorialSchool != null
            && dataTutorialSchool.resultCode == 1
            && dataTutorialSchool.data != null
            && dataTutorialSchool.data.lessonId == mLessonId)
        {
            return true;
        }

        return false;
    }

    //2021-11-10 API Change 157 - Courses - End
}
