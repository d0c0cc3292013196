// Stand-in for Unity's UnityEngine.Resources (no engine here): reads the Resources folder beside the program;
// Add(path, asset) lets the host put an object (a prefab it built) under a path, as Unity's asset folders would.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Resources
{
    static Dictionary<string, Object> added = new Dictionary<string, Object>();

    public static void Add(string path, Object asset) => added[path] = asset;

    public static Object Load(string path)
    {
        if (added.TryGetValue(path, out var a) && a != null) return a;
        string b = Path.Combine(AppContext.BaseDirectory, "Resources", path), name = Path.GetFileName(path);
        foreach (var ext in new[] { ".json", ".txt" })
            if (File.Exists(b + ext)) return new TextAsset { text = File.ReadAllText(b + ext), name = name };
        return File.Exists(b + ".prefab") ? Engine.Prefab(new GameObject(name)) : null;
    }

    public static T Load<T>(string path) where T : Object => Load(path) as T;
}
