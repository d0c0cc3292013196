using UnityEngine;

/// <summary>
/// A closed racing line: point 0 is the start and finish line, the last point joins point 0.
/// </summary>
public class Circuit
{
    public Vector3[] points;
    public float length;

    public void Set(Vector3[] _path)
    {
        points = _path;
        length = 0;
        for (int i = 0; i < points.Length; i++)
        {
            length += GetLength(i);
        }
    }

    /// <summary>
    /// Each point of the path moved to the nearest point of the circuit line.
    /// </summary>
    public void SetFromProjection(Vector3[] _path, Vector3[] _circuitLine)
    {
        Circuit _line = new Circuit();
        _line.Set(_circuitLine);
        Vector3[] _points = new Vector3[_path.Length];
        for (int i = 0; i < _path.Length; i++)
        {
            int _idx;
            float _percent;
            _line.Project(_path[i], out _idx, out _percent);
            _points[i] = _line.GetPoint(_idx, _percent);
        }
        Set(_points);
    }

    public Vector3 GetPoint(int _idx)
    {
        return points[_idx % points.Length];
    }

    public Vector3 GetPoint(int _idx, float _percent)
    {
        return Vector3.Lerp(GetPoint(_idx), GetPoint(_idx + 1), _percent);
    }

    public float GetLength(int _idx)
    {
        return Vector3.Distance(GetPoint(_idx), GetPoint(_idx + 1));
    }

    /// <summary>
    /// The segment nearest to _pos and how far along it _pos lies (0..1); gives the distance.
    /// </summary>
    public float Project(Vector3 _pos, out int _idx, out float _percent)
    {
        float _best = float.MaxValue;
        _idx = 0;
        _percent = 0;
        for (int i = 0; i < points.Length; i++)
        {
            Vector3 _a = GetPoint(i), _ab = GetPoint(i + 1) - _a;
            float _t = Mathf.Clamp01(Vector3.Dot(_pos - _a, _ab) / Mathf.Max(_ab.sqrMagnitude, 1e-6f));
            float _dist = Vector3.Distance(_pos, _a + _ab * _t);
            if (_dist < _best)
            {
                _best = _dist;
                _idx = i;
                _percent = _t;
            }
        }
        return _best;
    }

    /// <summary>
    /// Distance from the line along the circuit up to point _idx plus _percent of its segment.
    /// </summary>
    public float GetDistance(int _idx, float _percent)
    {
        float _dist = GetLength(_idx) * _percent;
        for (int i = 0; i < _idx; i++)
        {
            _dist += GetLength(i);
        }
        return _dist;
    }

    /// <summary>
    /// Grid slots behind the line, two abreast, facing along the first segment.
    /// </summary>
    public void SetTransformOnGoalPos(Transform _t, int _gridPos)
    {
        Vector3 _forward = (GetPoint(1) - GetPoint(0)).normalized;
        Vector3 _right = Vector3.Cross(Vector3.up, _forward);
        _t.position = GetPoint(0) - _forward * (6f * (_gridPos / 2 + 1)) + _right * (_gridPos % 2 == 0 ? -2.5f : 2.5f);
        _t.rotation = Quaternion.LookRotation(_forward);
    }
}
