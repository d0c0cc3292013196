// Stand-in for Unity's UnityEngine.Resources (no engine here): reads the Resources folder beside the program.
using System;
using System.IO;

namespace UnityEngine;

public static class Resources
{
    public static Object Load(string path)
    {
        string b = Path.Combine(AppContext.BaseDirectory, "Resources", path), name = Path.GetFileName(path);
        foreach (var ext in new[] { ".json", ".txt" })
            if (File.Exists(b + ext)) return new TextAsset { text = File.ReadAllText(b + ext), name = name };
        return File.Exists(b + ".prefab") ? Engine.Prefab(new GameObject(name)) : null;
    }

    public static T Load<T>(string path) where T : Object => Load(path) as T;
}
