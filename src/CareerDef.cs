/*
 * Serializable data with no behaviour. Each Tier holds an array of TierRaces, and each TierRaces
 * pairs a RaceSeries of ladder races with a BossSeries of boss races, alongside the tier's
 * multiplayer and daily race rewards.
 */
using System;

/// <summary>
/// The career: tiers, each with ladder races and bosses for the three categories.
/// </summary>
[Serializable]
public class CareerDef
{
    [Serializable]
    public class Circuit
    {
        public int stage;
        public bool mirrored;
    }

    [Serializable]
    public class Race
    {
        public int reward;
        public int reward2;
        /// <summary>
        /// This is the same CPUSettings type whose speed, accel and stiffness the spec popup
        /// compares.
        /// </summary>
        public Blackboard.RaceConfig.CPUSettings cpuSettings;
        /// <summary>
        /// A ladder race holds an array of circuits, while a boss race holds exactly one Circuit.
        /// </summary>
        public Circuit[] circuits;
    }

    [Serializable]
    public class BossRace
    {
        public int reward;
        public int reward2;
        public Blackboard.RaceConfig.CPUSettings cpuSettings;
        public Circuit circuit;
    }

    [Serializable]
    public class RaceSeries
    {
        public Race[] races;
    }

    [Serializable]
    public class BossSeries
    {
        public BossRace[] races;
    }

    [Serializable]
    public class TierRaces
    {
        public RaceSeries ladderRaces;
        public BossSeries bossRaces;
    }

    [Serializable]
    public class Tier
    {
        public TierRaces[] tierRaces;
        public int multiplayerReward;
        public int dailyRacesReward;
    }

    public Tier[] tier;
}
