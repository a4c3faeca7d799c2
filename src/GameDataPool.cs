using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The downloaded media of each game step, by step id: sprites, audio clips and video files in
/// named groups, and the path of the step's asset bundle when it has one.
/// </summary>
public static class GameDataPool
{
    public static Dictionary<string, GameResources> resources = new Dictionary<string, GameResources>();
}

public class GameResources
{
    public Dictionary<string, List<Sprite_Details>> allSprite = new Dictionary<string, List<Sprite_Details>>();
    public Dictionary<string, List<Audio_Details>> allAudio = new Dictionary<string, List<Audio_Details>>();
    public Dictionary<string, List<Video_Details>> allVideo = new Dictionary<string, List<Video_Details>>();
    public string mBundleDataPath = "";
}

public class Sprite_Details
{
    public string resourceName;
    public Sprite sprite;
}

public class Audio_Details
{
    public string resourceName;
    public AudioClip audio;
}

public class Video_Details
{
    public string resourceName;
    public string url_Video;
}
