using System;
using UnityEngine;

/// <summary>
/// The stage selector of a ladder race series: stages above the reached one are locked.
/// </summary>
public class TrackSelector : MonoBehaviour
{
    public event Action<int> onSelectionChanged;
    public int numStages;
    public int selectedStage;
    public int maxUnlockedStage;

    public void SetNumStages(int _numStages, int _selectedStage, int _maxUnlockedStage)
    {
        numStages = _numStages;
        selectedStage = _selectedStage;
        maxUnlockedStage = _maxUnlockedStage;
    }

    public void Select(int _stage)
    {
        selectedStage = _stage;
        if (onSelectionChanged != null)
        {
            onSelectionChanged(_stage);
        }
    }
}
