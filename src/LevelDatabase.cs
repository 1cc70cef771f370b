/*
 * A ScriptableObject registry of levels kept in two parallel lists, where _scenePaths[i] is the
 * scene path of _levels[i]. AddLevel and both RemoveLevel overloads change the two lists together,
 * so the indices stay aligned. The first instance to be enabled becomes the static instance, and
 * GetLevel and Contains look levels up by path or by reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// This file has been auto-generated DO NOT modify else your changes will be discarded the next time the file is automatically generated.
/// </summary>
[Serializable]
public class LevelDatabase : ScriptableObject
{
    [SerializeField]
    private List<string> _scenePaths = new List<string>();

    [SerializeField]
    private List<Level> _levels = new List<Level>();

    private static LevelDatabase _instance = null;

    public static LevelDatabase instance
    {
        get
        {
            return _instance;
        }
    }

    private void OnEnable()
    {
        if (_instance != null)
        {
            Debug.Log("Instance for LevelDatabase already exists, so ignoring this one");
            return;
        }

        _instance = this;
    }

    public void AddLevel(Level newLevel)
    {
        // Duplicates are detected by Level reference only. A different Level whose scene path is
        // already listed is still added, and GetLevel then returns the earlier one.
        if (Contains(newLevel))
        {
            return;
        }

        // The path is captured when the level is added, so a later change to newLevel.scenePath
        // does not update _scenePaths.
        _scenePaths.Add(newLevel.scenePath);
        _levels.Add(newLevel);
    }

    public void RemoveLevel(Level level)
    {
        if (!Contains(level))
        {
            return;
        }

        int idx = _levels.IndexOf(level);
        _levels.RemoveAt(idx);
        _scenePaths.RemoveAt(idx);
    }

    public void RemoveLevel(string scenePath)
    {
        if (!Contains(scenePath))
        {
            return;
        }

        // Only the first entry with this path is removed.
        int idx = _scenePaths.IndexOf(scenePath);
        _scenePaths.RemoveAt(idx);
        _levels.RemoveAt(idx);
    }

    public Level GetLevel(string scenePath)
    {
        int idx = _scenePaths.IndexOf(scenePath);
        if (idx >= 0)
        {
            return _levels[idx];
        }

        return null;
    }

    public bool Contains(string scenePath)
    {
        return (_scenePaths.Contains(scenePath));
    }

    public bool Contains(Level level)
    {
        return (_levels.Contains(level));
    }


    /// <summary>
    /// These properties return the live lists, so any edit made through them must keep both lists
    /// aligned.
    /// </summary>
    public List<string> scenePaths
    {
        get
        {
            return _scenePaths;
        }
    }

    public List<Level> levels
    {
        get
        {
            return _levels;
        }
    }
}
