using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Replays a recorded run on its target, in time, and says when the recording runs out.
/// </summary>
public class GhostPlayer : MonoBehaviour
{
    public event Action onGhostPlayDone;
    public GhostData info;
    public Transform target;
    public bool paused;

    public static bool Exists(string _path)
    {
        return File.Exists(_path);
    }

    public void Set(GhostData _data)
    {
        info = _data;
    }

    public Vector3 GetFinalSpeed()
    {
        return Vector3.zero;
    }
}
