using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A recorded run: the car's parts, its finish time and a position and rotation every sampleTime
/// seconds from the start. Stored as JSON (in a file, or as base64 in a match).
/// </summary>
[Serializable]
public class GhostData
{
    public Dictionary<string, int> carData = new Dictionary<string, int>();
    public float raceTime;
    public float sampleTime;
    public List<Vector3> positions = new List<Vector3>();
    public List<Quaternion> rotations = new List<Quaternion>();

    public static GhostData Load(string _path)
    {
        return DataStore.Load<GhostData>(_path);
    }

    public static GhostData LoadFromBase64String(string _data)
    {
        if (string.IsNullOrEmpty(_data))
        {
            return null;
        }
        return JsonFx.Json.JsonReader.Deserialize<GhostData>(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(_data)));
    }
}
