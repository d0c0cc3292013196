using System;
using UnityEngine;

/// <summary>
/// The main menu's first screen: its bottom bar options open the screens they name.
/// </summary>
[Serializable]
public class StateMainMenu : MainMenuState
{
    public Transform options;

    public override void Enter()
    {
        base.Enter();
        owner.bottomBar.Show(options);
    }

    public override void OnOptionClicked(int _idx, Transform _option)
    {
        if (_option.name == "career")
        {
            ChangeState(owner.stateCareer);
        }
        else if (_option.name == "workshop")
        {
            ChangeState(owner.stateWorkshop);
        }
    }
}
