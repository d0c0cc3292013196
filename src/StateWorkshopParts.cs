using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of parts to buy and equip: tapping an item selects it, buy pays its first level in money,
/// buy2 in money2, equip puts it on the car.
/// </summary>
[Serializable]
public class StateWorkshopParts : MainMenuState
{
    public class Item
    {
        public Blackboard.ScenarioType scenario;
        public string area;
        public int partIdx;

        public Item(Blackboard.ScenarioType _scenario, string _area, int _partIdx)
        {
            scenario = _scenario;
            area = _area;
            partIdx = _partIdx;
        }
    }

    public BoundingBoxButton buyButton;
    public BoundingBoxButton buy2Button;
    public BoundingBoxButton equipButton;
    public BravoText partText;
    public List<Item> items = new List<Item>();
    public int selected;

    /// <summary>
    /// Shows the selected item: its area and which of the area's parts it is, as "ENGINE 2/10".
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        Item _item = items[selected];
        partText.SetText(LocalizationManager.getInstance().GetText(_item.area.ToUpper()) + " " + (_item.partIdx + 1) + "/" + Blackboard.Instance.vehicleSpecs.GetSize(_item.scenario, _item.area));
    }

    public void Set(List<Item> _items)
    {
        items = _items;
        selected = 0;
    }

    public override void OnBackClicked(BoundingBoxButton _button)
    {
        ChangeState(owner.stateWorkshop);
    }
}
