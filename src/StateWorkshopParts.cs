using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of parts to buy and equip, shown as the bottom bar's options (named area and index, as
/// "decal27"): tapping one selects it, buy pays its first level in money, buy2 in money2 (either
/// makes it owned, level 1), equip puts it on the car.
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
    public Transform options;
    public List<Item> items = new List<Item>();
    public int selected;

    public override void Enter()
    {
        base.Enter();
        owner.bottomBar.Show(options, items.ConvertAll((Item _item) => _item.area + _item.partIdx).ToArray());
        buyButton.onTouch += OnBuyClicked;
        buy2Button.onTouch += OnBuy2Clicked;
        equipButton.onTouch += OnEquipClicked;
        OnOptionClicked(selected, null);
    }

    public override void Exit()
    {
        base.Exit();
        buyButton.onTouch -= OnBuyClicked;
        buy2Button.onTouch -= OnBuy2Clicked;
        equipButton.onTouch -= OnEquipClicked;
    }

    public void Set(List<Item> _items)
    {
        items = _items;
        selected = 0;
    }

    /// <summary>
    /// Selects the item and shows its area and which of the area's parts it is, as "ENGINE 2/10".
    /// </summary>
    public override void OnOptionClicked(int _idx, Transform _option)
    {
        selected = _idx;
        Item _item = items[selected];
        partText.SetText(LocalizationManager.getInstance().GetText(_item.area.ToUpper()) + " " + (_item.partIdx + 1) + "/" + Blackboard.Instance.vehicleSpecs.GetSize(_item.scenario, _item.area));
    }

    private void OnBuyClicked(BoundingBoxButton _button)
    {
        Buy(ref Blackboard.Instance.saveGame.money, Cost().prize1);
    }

    private void OnBuy2Clicked(BoundingBoxButton _button)
    {
        Buy(ref Blackboard.Instance.saveGame.money2, Cost().prize2);
    }

    private VehicleSpecs.PartSpec.Cost Cost()
    {
        Item _item = items[selected];
        return Blackboard.Instance.vehicleSpecs.GetPartSpec(_item.scenario, _item.area, _item.partIdx).GetLevel(0).cost;
    }

    /// <summary>
    /// Pays the price from that money, if it is enough, and the selected part is owned.
    /// </summary>
    private void Buy(ref int _money, int _price)
    {
        if (_money >= _price)
        {
            _money -= _price;
            Item _item = items[selected];
            Blackboard.Instance.saveGame.vehiclePartsStatus.Get(_item.scenario, _item.area, _item.partIdx).level = 1;
            Blackboard.Instance.Save();
        }
    }

    private void OnEquipClicked(BoundingBoxButton _button)
    {
        Item _item = items[selected];
        Blackboard.Instance.saveGame.selectedPart.Set(_item.scenario, _item.area, _item.partIdx);
        Blackboard.Instance.Save();
    }

    public override void OnBackClicked(BoundingBoxButton _button)
    {
        ChangeState(owner.stateWorkshop);
    }
}
