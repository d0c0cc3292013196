using System;
using UnityEngine;

/// <summary>
/// A menu tutorial step that plays only when ShouldPlay says so; otherwise it removes itself.
/// </summary>
public abstract class TutorialBosses2 : MonoBehaviour
{
    public MenuState2 menuState2;

    void Start()
    {
        if (ShouldPlay())
        {
            Begin();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual bool ShouldPlay()
    {
        return false;
    }

    protected virtual void Begin()
    {
    }

    /// <summary>
    /// Calls back once, on the first tap on the bottom bar's career option.
    /// </summary>
    protected void WaitCareerClick(Action _onClicked)
    {
        Action<int, Transform> _handler = null;
        _handler = (int _idx, Transform _option) =>
        {
            if (_option.name == "career")
            {
                menuState2.bottomBar.onOptionClicked -= _handler;
                _onClicked();
            }
        };
        menuState2.bottomBar.onOptionClicked += _handler;
    }

    /// <summary>
    /// The step ends (the object is removed) on the first tap on any item of the career map.
    /// </summary>
    protected void WaitAnyRaceClick()
    {
        menuState2.stateCareer.careerMap.onItemClicked += (int _tier, Blackboard.ScenarioType _category, TierNode.ItemType _item, Transform _transform) =>
        {
            Destroy(gameObject);
        };
    }
}
