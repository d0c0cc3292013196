using UnityEngine;

/// <summary>
/// The node of one tier on the career map: its items are buttons (ladder race and boss of each
/// category, daily races, multiplayer) whose taps the map reports. An open tier only: a locked
/// tier's items do nothing, nor does a boss item once every boss of its category is beaten.
/// </summary>
public class TierNode : MonoBehaviour
{
    public enum ItemType
    {
        Race,
        Boss,
        DailyRace,
        Multiplayer,
        TimeTrial
    }

    public int tier;
    /// <summary>
    /// Opening the map on this tier selects its first ladder race.
    /// </summary>
    public bool autoSelect = true;
    public CareerMap careerMap;
    public BoundingBoxButton F1Race;
    public BoundingBoxButton OffroadRace;
    public BoundingBoxButton BoatRace;
    public BoundingBoxButton F1Boss;
    public BoundingBoxButton OffroadBoss;
    public BoundingBoxButton BoatBoss;
    public BoundingBoxButton DailyRace;
    public BoundingBoxButton Multiplayer;
    /// <summary>
    /// The progress label of each category, by (int)ScenarioType.
    /// </summary>
    public BravoText[] progressTexts;

    void Awake()
    {
        Wire(F1Race, Blackboard.ScenarioType.F1, ItemType.Race);
        Wire(OffroadRace, Blackboard.ScenarioType.DIRT, ItemType.Race);
        Wire(BoatRace, Blackboard.ScenarioType.WATER, ItemType.Race);
        Wire(F1Boss, Blackboard.ScenarioType.F1, ItemType.Boss);
        Wire(OffroadBoss, Blackboard.ScenarioType.DIRT, ItemType.Boss);
        Wire(BoatBoss, Blackboard.ScenarioType.WATER, ItemType.Boss);
        Wire(DailyRace, Blackboard.ScenarioType.F1, ItemType.DailyRace);
        Wire(Multiplayer, Blackboard.ScenarioType.F1, ItemType.Multiplayer);
    }

    private void Wire(BoundingBoxButton _button, Blackboard.ScenarioType _category, ItemType _item)
    {
        _button.onTouch += (BoundingBoxButton _b) =>
        {
            SaveGame.CareerProgression.TierProgression _progression = Blackboard.Instance.saveGame.careerProgression.GetTierProgression(tier);
            if (_progression.locked || (_item == ItemType.Boss && _progression.Get(_category).bossStage >= Blackboard.Instance.careerDef.tier[tier].tierRaces[(int)_category].bossRaces.races.Length))
            {
                return;
            }
            careerMap.ItemClicked(tier, _category, _item, _b.transform);
        };
    }

    /// <summary>
    /// Taps the first ladder race shown, if autoSelect is on.
    /// </summary>
    public void AutoSelect()
    {
        if (!autoSelect)
        {
            return;
        }
        foreach (BoundingBoxButton _race in new[] { F1Race, OffroadRace, BoatRace })
        {
            if (_race.gameObject.activeInHierarchy && _race.touchEnabled)
            {
                _race.Touch();
                return;
            }
        }
    }

    /// <summary>
    /// Shows each category's progress: "stage n/N, boss b/B", or the locked text.
    /// </summary>
    public void Refresh()
    {
        SaveGame.CareerProgression.TierProgression _progression = Blackboard.Instance.saveGame.careerProgression.GetTierProgression(tier);
        CareerDef.TierRaces[] _races = Blackboard.Instance.careerDef.tier[tier].tierRaces;
        LocalizationManager _loc = LocalizationManager.getInstance();
        for (int i = 0; i < progressTexts.Length; i++)
        {
            SaveGame.CareerProgression.TierProgression.CategoryProgression _category = _progression.Get((Blackboard.ScenarioType)i);
            progressTexts[i].SetText(_progression.locked ? _loc.GetText("LOCKED") : _loc.GetText("STAGE") + " " + _category.raceSeriesStage + "/" + _races[i].ladderRaces.races.Length + ", " + _loc.GetText("BOSS") + " " + _category.bossStage + "/" + _races[i].bossRaces.races.Length);
        }
    }
}
