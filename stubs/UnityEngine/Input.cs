// Stand-in for Unity's UnityEngine.Input (no engine here): the host sets what the player does.
using System.Collections.Generic;

namespace UnityEngine;

public static class Input
{
    static Dictionary<string, float> axes = new Dictionary<string, float>();
    public static int touchCount { get; set; }
    public static Vector3 mousePosition { get; set; }

    public static void SetAxis(string name, float value) => axes[name] = value;

    public static float GetAxis(string name) => axes.GetValueOrDefault(name);
}
