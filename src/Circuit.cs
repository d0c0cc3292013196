using UnityEngine;

/// <summary>
/// A closed racing line: point 0 is the start and finish line.
/// </summary>
public class Circuit
{
    public Vector3[] points;

    public void Set(Vector3[] _path)
    {
        points = _path;
    }

    public void SetFromProjection(Vector3[] _path, Vector3[] _circuitLine)
    {
        points = _path;
    }

    public Vector3 GetPoint(int _idx)
    {
        return points[_idx % points.Length];
    }

    public float GetLength(int _idx)
    {
        return Vector3.Distance(GetPoint(_idx), GetPoint(_idx + 1));
    }

    public void SetTransformOnGoalPos(Transform _t, int _gridPos)
    {
    }
}
