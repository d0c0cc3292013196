using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The workshop: the bottom bar's options name part areas ("chassis", "decal", ...); each opens the
/// parts of that area for the current category.
/// </summary>
[Serializable]
public class StateWorkshop : MainMenuState
{
    public BoundingBoxButton nextCar;
    public BoundingBoxButton previousCar;
    public BoundingBoxButton screenshotButton;
    public Blackboard.ScenarioType category;

    public override void OnOptionClicked(int _idx, Transform _option)
    {
        if (Blackboard.Instance.vehicleSpecs.categories[(int)category].ContainsKey(_option.name))
        {
            owner.GoToShop(category, _option.name, Blackboard.Instance.saveGame.selectedPart.GetParts(category).GetValueOrDefault(_option.name));
        }
    }

    public override void OnBackClicked(BoundingBoxButton _button)
    {
        ChangeState(owner.stateMainMenu);
    }
}
