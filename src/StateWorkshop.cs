using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The workshop: the bottom bar's options name the part areas of the category ("chassis", or
/// "chassisBoat" on a boat build), each opening the parts of that area; "customize" shows the looks
/// options ("decal") instead, and back from there returns to the areas.
/// </summary>
[Serializable]
public class StateWorkshop : MainMenuState
{
    public BoundingBoxButton nextCar;
    public BoundingBoxButton previousCar;
    public BoundingBoxButton screenshotButton;
    public Blackboard.ScenarioType category;
    public Transform options;
    public Transform customizeOptions;
    private bool customizing;

    public override void Enter()
    {
        base.Enter();
        owner.bottomBar.Show(customizing ? customizeOptions : options);
    }

    public override void OnOptionClicked(int _idx, Transform _option)
    {
        string _area = _option.name == "chassisBoat" ? "chassis" : _option.name;
        if (_area == "customize")
        {
            customizing = true;
            owner.bottomBar.Show(customizeOptions);
        }
        else if (Blackboard.Instance.vehicleSpecs.categories[(int)category].ContainsKey(_area))
        {
            owner.GoToShop(category, _area, Blackboard.Instance.saveGame.selectedPart.GetParts(category).GetValueOrDefault(_area));
        }
    }

    public override void OnBackClicked(BoundingBoxButton _button)
    {
        if (customizing)
        {
            customizing = false;
            owner.bottomBar.Show(options);
        }
        else
        {
            ChangeState(owner.stateMainMenu);
        }
    }
}
