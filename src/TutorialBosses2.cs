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

    protected void WaitCareerClick(Action _onClicked)
    {
        menuState2.bottomBar.onOptionClicked += (int _idx, Transform _option) => { _onClicked(); };
    }

    protected void WaitAnyRaceClick()
    {
    }
}
