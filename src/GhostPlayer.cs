using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Replays a recorded run on its target in time, between samples, holding the target's Rigidbody
/// kinematic; when the samples run out it stops and raises onGhostPlayDone.
/// </summary>
public class GhostPlayer : MonoBehaviour
{
    public event Action onGhostPlayDone;
    public GhostData info;
    public Transform target;
    public bool paused;
    private float time;

    public static bool Exists(string _path)
    {
        return File.Exists(_path);
    }

    public void Set(GhostData _data)
    {
        info = _data;
        time = 0;
    }

    void Update()
    {
        if (paused)
        {
            return;
        }
        float _at = time / info.sampleTime;
        int _i = (int)_at;
        if (_i + 1 >= info.positions.Count)
        {
            enabled = false;
            if (onGhostPlayDone != null)
            {
                onGhostPlayDone();
            }
            return;
        }
        target.GetComponent<Rigidbody>().isKinematic = true;
        target.position = Vector3.Lerp(info.positions[_i], info.positions[_i + 1], _at - _i);
        target.rotation = Quaternion.Slerp(info.rotations[_i], info.rotations[_i + 1], _at - _i);
        time += Time.deltaTime;
    }

    /// <summary>
    /// The velocity between the last two samples.
    /// </summary>
    public Vector3 GetFinalSpeed()
    {
        int _n = info.positions.Count;
        return (info.positions[_n - 1] - info.positions[_n - 2]) / info.sampleTime;
    }
}
