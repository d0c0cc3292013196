/*
 * Plain serializable settings with no logic. Each field keeps its type's default (0, false or
 * null) unless it is set, except inGameRewards, which starts as an empty object so its fields can
 * be read without a null check.
 */
using System;

/// <summary>
/// Parameters the remote settings may change; Splash saves them as gameParams.json.
/// </summary>
[Serializable]
public class GameParams
{
    [Serializable]
    public class InGameRewards
    {
        public float nitro;
        public float nitroChainMult;
        public float overtake;
        public float drift;
    }

    public float rechargingSpeed;
    public int fuelCells;
    public float multiplayerRechargingSpeed;
    public int multiplayerFuelCells;
    public bool refillCostByIAP;
    public int refillCostInDiamonds;
    public bool remotelyDisabledAds;
    public int sessionsPerAd;
    public int bestCoinsValue;
    public int bestDiamondsValue;
    /// <summary>
    /// There are five coin packs, 0 to 4, plus a second set coins2pack0 to coins2pack4, all stored
    /// as separate fields rather than arrays.
    /// </summary>
    public int coinspack0;
    public int coinspack1;
    public int coinspack2;
    public int coinspack3;
    public int coinspack4;
    public int coins2pack0;
    public int coins2pack1;
    public int coins2pack2;
    public int coins2pack3;
    public int coins2pack4;
    /// <summary>
    /// The daily races' start time is stored as separate hour and minute fields.
    /// </summary>
    public int dailyRacesStartTimeHour;
    public int dailyRacesStartTimeMinutes;
    public int gachaMachinePrice;
    public int[] gachaRewardSequence;
    public float[] gachaDefaultChances;
    public InGameRewards inGameRewards = new InGameRewards();
    public int numBossesToUnlockDailyRaces;
    public int numBossesToUnlockMultiplayer;
    public bool useNewMatchMakingMode;
}
