using System;
using UnityEngine;

/// <summary>
/// State the category screens share: flags set by their buy-VIP popups, and the daily games a free
/// user gets back on a new day.
/// </summary>
public static class CategoriesData
{
    public const string KEY_NEW_DAY = "KEY_CATEGORIES_NEW_DAY";
    public const string KEY_POINT_DAY = "KEY_CATEGORIES_POINT_DAY";

    // Set when a popup leaves for the buy-VIP scene, so the category screen skips its back check once.
    public static bool isIgnoreCheckBack;
    public static bool isShowPopupFullSticker;

    /// <summary>Records today ("ddMMyyyy") as the day the new-day popup last showed.</summary>
    public static void SetNewDayValue()
    {
        PlayerPrefs.SetString(KEY_NEW_DAY, DateTime.Today.ToString("ddMMyyyy"));
    }

    /// <summary>A new day gives back the day's category games.</summary>
    public static void GetPointNewDay()
    {
        PlayerPrefs.SetInt(KEY_POINT_DAY, Define.MAX_GAME_PER_DAY_CATEGORY);
    }
}
