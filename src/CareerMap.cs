using System;
using UnityEngine;

/// <summary>
/// The career map: one TierNode per tier, one tier shown at a time. The arrows move to the next or
/// previous tier; a tap on a tier node's item is reported through onItemClicked.
/// </summary>
public class CareerMap : MonoBehaviour
{
    public event Action<int> onTierChanged;
    public event Action<int, Blackboard.ScenarioType, TierNode.ItemType, Transform> onItemClicked;
    public TierNode[] tierNodes;
    public BoundingBoxButton nextTierButton;
    public BoundingBoxButton previousTierButton;
    public int tier;

    void Awake()
    {
        for (int i = 0; i < tierNodes.Length; i++)
        {
            tierNodes[i].careerMap = this;
            tierNodes[i].tier = i;
        }
        nextTierButton.onTouch += (BoundingBoxButton _button) => { ScrollTo(tier + 1); };
        previousTierButton.onTouch += (BoundingBoxButton _button) => { ScrollTo(tier - 1); };
    }

    private void ScrollTo(int _tier)
    {
        if (_tier >= 0 && _tier < tierNodes.Length)
        {
            SetTier(_tier, true);
        }
    }

    /// <summary>
    /// Shows that tier's node. A jump (not animated, as on opening the map) lets the node select its
    /// item by itself; scrolling leaves the panel closed until an item is tapped.
    /// </summary>
    public void SetTier(int _tier, bool _animated)
    {
        tier = _tier;
        for (int i = 0; i < tierNodes.Length; i++)
        {
            tierNodes[i].gameObject.SetActive(i == _tier);
        }
        tierNodes[_tier].Refresh();
        if (onTierChanged != null)
        {
            onTierChanged(_tier);
        }
        if (!_animated)
        {
            tierNodes[_tier].AutoSelect();
        }
    }

    public void ItemClicked(int _tier, Blackboard.ScenarioType _category, TierNode.ItemType _item, Transform _transform)
    {
        if (onItemClicked != null)
        {
            onItemClicked(_tier, _category, _item, _transform);
        }
    }
}
