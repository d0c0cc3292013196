using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The results table, one row per finisher.
/// </summary>
public class RaceResults : MonoBehaviour
{
    public List<string> rows = new List<string>();

    public void AddRank(string _name, float _raceTime)
    {
        rows.Add(_name + " " + _raceTime.ToString("0.00"));
        Debug.Log("Rank " + rows.Count + ": " + rows[rows.Count - 1]);
    }
}
