/*
 * Save writes an object as JsonFx JSON text, replacing any existing file at the given full path.
 * Load reads it back, and returns the type's default (null for classes) when no file exists at
 * that path.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Reads and writes the game's JSON files under Application.persistentDataPath.
/// </summary>
public static class DataStore
{
    public static string persistentDataPath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    public static void Save<T>(T _obj, string _path)
    {
        File.WriteAllText(_path, JsonFx.Json.JsonWriter.Serialize(_obj));
    }

    public static T Load<T>(string _path)
    {
        if (!File.Exists(_path))
        {
            return default(T);
        }
        return JsonFx.Json.JsonReader.Deserialize<T>(File.ReadAllText(_path));
    }
}
