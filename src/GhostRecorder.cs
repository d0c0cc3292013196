using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Records its target's run: its position and rotation every frameSkip frames of game time while
/// not paused, until the samples are full (then onGhostRecordFull).
/// </summary>
public class GhostRecorder : MonoBehaviour
{
    public event Action onGhostRecordFull;
    public bool paused;
    private GhostData data = new GhostData();
    private Transform target;
    private int maxSamples;
    private float time;

    public void SetTarget(Transform _target, Blackboard.RaceConfig.CPUSettings _specs, Dictionary<string, int> _parts)
    {
        target = _target;
        data.carData = new Dictionary<string, int>(_parts);
    }

    public void SetFrameSkip(int _frameSkip, int _maxSamples)
    {
        data.sampleTime = _frameSkip * Time.unscaledDeltaTime;
        maxSamples = _maxSamples;
    }

    void Update()
    {
        if (paused || data.positions.Count >= maxSamples)
        {
            return;
        }
        // The game time, not the frames, counts: a paused game (time scale 0) adds no samples.
        if (time >= data.positions.Count * data.sampleTime - 0.001f)
        {
            data.positions.Add(target.position);
            data.rotations.Add(target.rotation);
            if (data.positions.Count == maxSamples && onGhostRecordFull != null)
            {
                onGhostRecordFull();
            }
        }
        time += Time.deltaTime;
    }

    public byte[] Save(float _raceTime)
    {
        data.raceTime = _raceTime;
        return System.Text.Encoding.UTF8.GetBytes(JsonFx.Json.JsonWriter.Serialize(data));
    }

    public void Save(string _path, float _raceTime)
    {
        File.WriteAllBytes(_path, Save(_raceTime));
    }
}
