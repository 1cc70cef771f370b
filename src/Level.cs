/*
 * A ScriptableObject describing one level: its chapter, name, scene path and name, room and secret
 * counts, gauntlet flag and the GUIDs of its unique items. ToString puts the main fields on one
 * line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Level : ScriptableObject
{
    public LevelChapter chapter;

    public string levelName;

    public string scenePath = string.Empty;

    public string sceneName = string.Empty;

    public int roomCount;

    public int hiddenRoomCount;

    public int chestCount;

    public int otherSecretsCount;

    public bool isGauntlet;

    public List<string> uniqueItemGUIDs = new List<string>();

    public bool isActive = true;

    public override string ToString()
    {
        return string.Format(
        "sceneName: {0}, chapter: {1}, levelName: {2}, roomCount: {3}, hiddenRoomCount: {4}, chestCount: {5}, otherSecretsCount: {6}",
        sceneName, chapter.ToString(), levelName, roomCount, hiddenRoomCount, chestCount, otherSecretsCount);
    }

    public int totalChests
    {
        get
        {
            return chestCount;
        }
    }

    public int totalSecrets
    {
        get
        {
            // For example, 2 hidden rooms and 3 other secrets give a total of 5.
            return hiddenRoomCount + otherSecretsCount;
        }
    }
}
