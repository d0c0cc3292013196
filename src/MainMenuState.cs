using System;
using UnityEngine;

/// <summary>
/// A screen of the main menu, run by MenuState2's FSM.
/// </summary>
[Serializable]
public class MainMenuState : FSM.State
{
    protected MenuState2 owner;

    public virtual void Init(MenuState2 _owner)
    {
        owner = _owner;
    }

    public virtual void OnOptionClicked(int _idx, Transform _option)
    {
    }

    public virtual void OnBackClicked(BoundingBoxButton _button)
    {
    }
}
