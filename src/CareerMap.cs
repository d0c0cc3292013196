using System;
using UnityEngine;

/// <summary>
/// The career map: one TierNode per tier, one tier shown at a time.
/// </summary>
public class CareerMap : MonoBehaviour
{
    public event Action<int> onTierChanged;
    public event Action<int, Blackboard.ScenarioType, TierNode.ItemType, Transform> onItemClicked;
    public TierNode[] tierNodes;
    public BoundingBoxButton nextTierButton;
    public BoundingBoxButton previousTierButton;
    public int tier;

    public void SetTier(int _tier, bool _animated)
    {
        tier = _tier;
        if (onTierChanged != null)
        {
            onTierChanged(_tier);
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
