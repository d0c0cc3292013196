using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Two critical zones on the active circuit's line, 40 m boxes under its object: Start just past
    /// the line (path point 1) and HalfLap half-way round (the path's middle point).
    /// </summary>
    private static void CriticalZones(Transform _root)
    {
        CircuitConf _circuit = _root.GetComponent<RaceState>().circuits[global::Blackboard.Instance.raceConfig.circuitIdx];
        Vector3[] _path = _circuit.circuit;
        string[] _names = { "Start", "HalfLap" };
        int[] _points = { 1, _path.Length / 2 };
        for (int i = 0; i < _names.Length; i++)
        {
            CriticalZone _zone = Add<CriticalZone>(_names[i], _circuit.transform);
            _zone.transform.position = _path[_points[i]];
            _zone.GetComponent<BoxCollider>().size = new Vector3(40, 10, 40);
            _zone.criticalData = new CriticalZoneData();
        }
    }
}
