using System;
using System.Collections.Generic;

/// <summary>The part clicked on the home screen (HomePartSchool / IxtaNix.HomePart, DataManager._homePartData).</summary>
[Serializable]
public class HomePartData
{
    public string _name;
    public string _partCode;
    public int _idPart;
    public int _idLesson;
    public int _idUnit;
    public int _idPartInList;
    public int _scorePart;
    public bool _isCurrentActive;
    public bool _isPartFinal;
    public bool _isCompletePart;
    public bool _isPartRepot;
    public bool _isPartJalnenixCall;
}

/// <summary>Download state of one lesson part.</summary>
[Serializable]
public class PartResourcesStatus
{
    public int partIdentity;
    public bool statusDoneDataPart;
    public bool statusDoneResources;
    public bool isPartFinal;
    public bool isJalnenixCall;
    public List<int> listStepsId = new List<int>();
    public string currentPartCode;
    // Keys of DataGameMapper (gender and flow headers of the part request).
    public string currentGender;
    public string currentFlow;
}

/// <summary>Parts of the current lesson and of the lesson prefetched in the background.</summary>
public static class LessonAndPartIdentity
{
    public static List<PartResourcesStatus> partIdentity = new List<PartResourcesStatus>();
    public static List<PartResourcesStatus> partIdentityNgam = new List<PartResourcesStatus>();
    // Step id -> downloaded.
    public static Dictionary<int, bool> statusDownloadStep = new Dictionary<int, bool>();
}
