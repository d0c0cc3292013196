// Stand-in for Unity's UnityEngine.Debug (no engine here): lines go to Engine.log; isDebugBuild reads GAME_DEBUG_BUILD.
using System;

namespace UnityEngine;

public static class Debug
{
    public static bool isDebugBuild => Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1";

    public static void Log(object message) => Engine.log?.Invoke((message ?? "Null").ToString());

    public static void LogWarning(object message) => Log("WARNING: " + message);

    public static void LogError(object message) => Log("ERROR: " + message);
}
