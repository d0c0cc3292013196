using System;
using UnityEngine;

/// <summary>
/// The stage selector of a ladder race series: one button per stage (the first numStages of
/// stageButtons are shown). Stages above the reached one are locked: their taps do nothing.
/// </summary>
public class TrackSelector : MonoBehaviour
{
    public event Action<int> onSelectionChanged;
    public BoundingBoxButton[] stageButtons;
    public BravoText stageText;
    public int numStages;
    public int selectedStage;
    public int maxUnlockedStage;

    void Awake()
    {
        for (int i = 0; i < stageButtons.Length; i++)
        {
            int _stage = i;
            stageButtons[i].onTouch += (BoundingBoxButton _button) =>
            {
                if (_stage <= maxUnlockedStage)
                {
                    Select(_stage);
                }
            };
        }
    }

    public void SetNumStages(int _numStages, int _selectedStage, int _maxUnlockedStage)
    {
        numStages = _numStages;
        maxUnlockedStage = _maxUnlockedStage;
        for (int i = 0; i < stageButtons.Length; i++)
        {
            stageButtons[i].gameObject.SetActive(i < _numStages);
        }
        Show(_selectedStage);
    }

    public void Select(int _stage)
    {
        Show(_stage);
        if (onSelectionChanged != null)
        {
            onSelectionChanged(_stage);
        }
    }

    private void Show(int _stage)
    {
        selectedStage = _stage;
        stageText.SetText(LocalizationManager.getInstance().GetText("STAGE") + " " + (_stage + 1) + "/" + numStages);
    }
}
