using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The stickers this device knows to be unlocked, kept in PlayerPrefs; the server's list replaces
/// it whenever the profile loads.
/// </summary>
public class LocalStickerProfile
{
    private const string KEY_STICKERS_UNLOCKED = "KEY_STICKERS_UNLOCKED";
    private static LocalStickerProfile _instance;

    public static LocalStickerProfile Instance
    {
        get { return _instance ?? (_instance = new LocalStickerProfile()); }
    }

    private HashSet<int> Unlocked()
    {
        string saved = PlayerPrefs.GetString(KEY_STICKERS_UNLOCKED, "");
        return new HashSet<int>(saved.Split(',').Where(x => x != "").Select(int.Parse));
    }

    public void OverideProfileFromServer(List<int> stickersUnlocked)
    {
        PlayerPrefs.SetString(KEY_STICKERS_UNLOCKED, string.Join(",", stickersUnlocked));
    }

    public bool IsStickerUnlocked(int stickerId)
    {
        return Unlocked().Contains(stickerId);
    }
}
