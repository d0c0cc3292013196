using System;
using System.IO;
using Xunit;

/// <summary>
/// The engine, the Blackboard and the settings are shared: tests that use them run one at a time,
/// each on a fresh engine and data folder.
/// </summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
    public static string Fresh()
    {
        UnityEngine.Engine.Reset();
        UnityEngine.Engine.sceneBuilder = Scenes.Build;
        GameAnalyticsSDK.GameAnalytics.events.Clear();
        Scenes.gameMode = null;
        MenuState2.jumpToMap = false;
        string _path = Path.Combine(Path.GetTempPath(), "game_test_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_path);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", _path);
        Environment.SetEnvironmentVariable("GAME_SETTINGS_URL", null);
        Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", null);
        Environment.SetEnvironmentVariable("GAME_BUILD", null);
        Environment.SetEnvironmentVariable("GAME_SERVER_PATH", Path.Combine(_path, "server"));
        Environment.SetEnvironmentVariable("GAME_PLAYER", null);
        return _path;
    }
}
