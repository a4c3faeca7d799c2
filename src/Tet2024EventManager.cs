using System;
using UnityEngine;

/// <summary>
/// The Tết lì xì (lucky money) event of the English home, switched on by the remote config. The
/// event scene (Define.SCENE_TET_2024) keeps the learner's envelopes in PlayerPrefs; the home reads
/// here how many are ready to open, how many were earned today and whether all are open.
/// </summary>
public static class Tet2024EventManager
{
    public const string KEY_OPEN_NEW_DAY = "KEY_TET2024_OPEN_NEW_DAY";
    public const string KEY_COMPLETED_A_PART = "KEY_TET2024_COMPLETED_A_PART";
    public const string KEY_AVAILABLE_OPEN = "KEY_TET2024_AVAILABLE_OPEN";
    // Followed by the day, "ddMMyyyy".
    public const string KEY_VALUE_PER_DAY = "KEY_TET2024_VALUE_";
    public const string KEY_UNLOCKED_ALL = "KEY_TET2024_UNLOCKED_ALL";

    private static int _availableOpen;
    private static int _valuePerDay;
    private static bool _isUnlockedAll;

    public static bool MIsEventAvalable { get; private set; }

    public static void FetchTet2024EventData()
    {
        _availableOpen = PlayerPrefs.GetInt(KEY_AVAILABLE_OPEN, 0);
        _valuePerDay = PlayerPrefs.GetInt(KEY_VALUE_PER_DAY + DateTime.Today.ToString("ddMMyyyy"), 0);
        _isUnlockedAll = PlayerPrefs.GetString(KEY_UNLOCKED_ALL, DataInfo.NO).Equals(DataInfo.YES);
    }

    /// <summary>The event shows while the remote config has it on and some envelope is still closed.</summary>
    public static void CheckAndEnableEvent()
    {
        MIsEventAvalable = APIRequest.instance.IsShowLiXiTetEvent() && !_isUnlockedAll;
    }

    public static int GetAvailableOpen()
    {
        return _availableOpen;
    }

    public static int GetValuePerDay()
    {
        return _valuePerDay;
    }

    public static bool IsUnlockedAll()
    {
        return _isUnlockedAll;
    }
}
