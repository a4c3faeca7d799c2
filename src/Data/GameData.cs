using System;
using System.Collections.Generic;
using UnityEngine;

// Game step data (API_JSON_GAME, APIRequest.dicData) and the scores sent at the end of a part.

/// <summary>API_JSON_GAME response.</summary>
[Serializable]
public class DataGame
{
    public Data data;
}

/// <summary>Content of one game step.</summary>
[Serializable]
public class Data
{
    // "N.M"; N is the game platform.
    public string platform_code;
    // Non-empty: use the loaded background sprite / video.
    public string image;
    public string video;
    public string sub_video;
    public string pack_file;
    public string pack_file_window;
    public List<Question> questions;
    public List<Answer> answers;
    public List<Character> characters;
    public List<AdditionalItems> selections;
}

[Serializable]
public class Question
{
    public int id;
    public string text;
    public Vector3 localPos;
    // URLs of the question's picture and audio (DataGameMapper).
    public string image;
    public string audio;
}

/// <summary>One round: its options.</summary>
[Serializable]
public class Answer
{
    public int? id;
    // Draw order (sibling index); may be null.
    public int? index;
    public List<Node> resource;
}

/// <summary>One option of a round.</summary>
[Serializable]
public class Node
{
    public string text;
    // True for the correct option.
    public bool value;
    // Seconds; may be null.
    public int? timeout;
    public List<Vector3> localPos;
    // URLs of the option's picture and feedback audio (DataGameMapper).
    public string image;
    public string audio;
}

/// <summary>A character shown in a round (matched by id to the round number).</summary>
[Serializable]
public class Character
{
    public int id;
    // A CharacterID.TypeChar name.
    public string code;
    public int? index;
    public List<Vector3> localPos;
    public List<AnimDescription> resource;
}

/// <summary>What a character does for a status ("idle", "true", "false", "waiting").</summary>
[Serializable]
public class AnimDescription
{
    public string status;
    // A Spine animation name, or "show" / "hide".
    public string action;
    public float scale;
    public float alpha;
    public List<Vector3> targetPos;
}

/// <summary>Decorations shown in a round (matched by id to the round number).</summary>
[Serializable]
public class AdditionalItems
{
    public int id;
    public int? index;
    public List<AdditionalItemResource> resource;
}

[Serializable]
public class AdditionalItemResource
{
    public Vector3 localPos;
    // URL of the item's picture (DataGameMapper).
    public string image;
}

/// <summary>Scores of the current part (APIRequest.upPoint), keyed by step id.</summary>
[Serializable]
public class UpPoint
{
    public Dictionary<string, StepInfo> steps;
}

[Serializable]
public class StepInfo
{
    public float point;
    // Round key -> result.
    public Dictionary<string, InfoPerRound> result;
}

[Serializable]
public class InfoPerRound
{
    public string content;
    public float point;
}
