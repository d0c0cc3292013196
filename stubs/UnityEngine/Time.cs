// Stand-in for Unity's UnityEngine.Time (no engine here): a fixed 1/30 s frame step scaled by timeScale.
namespace UnityEngine;

public static class Time
{
    public static float timeScale { get; set; } = 1f;
    public static float unscaledDeltaTime => 1f / 30f;
    public static float deltaTime => unscaledDeltaTime * timeScale;
    public static float time { get; internal set; }
    public static int frameCount { get; internal set; }
}
