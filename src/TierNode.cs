using UnityEngine;

/// <summary>
/// The node of one tier on the career map: its items are buttons whose taps the map reports.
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

    public void Refresh()
    {
    }
}
