/*
 * Serializable data holders for chapter missions and battle rows; battleData is the row type
 * handed to CSVMap when a mission is confirmed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class ChapterMission
{
    public int chapterId;
    public int missionId;
    public bool isComplete;
    public bool isAvailable;
}

[Serializable]
public class battleData
{
    /// <summary>
    /// The string arrays are parsed later: TypeStrongWeak into two gem types, bossID's first entry
    /// into a unit ID, and levelRange's first two entries into a minimum and maximum level.
    /// </summary>
    public string[] battleFormat;
    public string battleName;
    public int ChapterID;
    public string ChapterName;
    public string ChapterBackgroundUI;

    public string[] TypeStrongWeak;
    public int StaminaCost;

    public string Background;
    public string Bgm;
    public string bossBgm;
    public string[] bossID;
    public string[] levelRange;
    public int missionID;
    public string[] difficultyMultiplier;
}
