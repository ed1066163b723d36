/*
 * Forwards every check, read, write and delete straight to Unity's PlayerPrefs with the same key
 * and value. It adds no checks, encoding or saving of its own, so the rules of PlayerPrefs are its
 * rules.
 */
using UnityEngine;

/// <summary>
/// The saved progress and choices, kept through PlayerPrefs.
/// </summary>
public static class PlayerSafePrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// With no default given, PlayerPrefs returns 0 for a missing key.
    /// </summary>
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
