// Stand-in for Unity's UnityEngine.Application, Screen and QualitySettings (no engine here): settings read from the environment.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Application
{
    public static bool isPlaying => true;
    public static string loadedLevelName => SceneManager.GetActiveScene().name;

    public static string persistentDataPath
    {
        get
        {
            var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "game_data");
            Directory.CreateDirectory(p);
            return p;
        }
    }
}

public static class Screen
{
    /// <summary>
    /// Fixed at 1280 by 720 here; Unity reports the actual screen or window size.
    /// </summary>
    public static int width => 1280;
    public static int height => 720;
}

public static class QualitySettings
{
    public static int level = 1;

    public static int GetQualityLevel() => level;
}
