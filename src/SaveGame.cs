/*
 * Keeps the player's persistent state in nested serializable classes: tutorial step, control
 * settings, career tiers, chosen and upgraded vehicle parts, two fuel meters, both currencies and
 * one-time flags. Several lookups create what they lack when read (GetTierProgression adds tiers,
 * VehiclePartsStatus.Get adds a level-0 status), so reading the save can also grow it. The
 * per-category array and list are indexed by (int)Blackboard.ScenarioType and are built with three
 * entries.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's save game, written as JSON by Blackboard.Save.
/// </summary>
[Serializable]
public class SaveGame
{
    [Serializable]
    public class TutorialInfo
    {
        /// <summary>
        /// In play order: the controls tutorial adds 1 plus the build's offset, the end step adds 1.
        /// </summary>
        public enum MaintutorialState
        {
            NOT_STARTED = 0,
            RacingSeries,
            Offroad,
            Boats,
            Bosses,
            Shop,
            End,
            Done
        }

        /// <summary>
        /// A new save starts at NOT_STARTED, the enum's zero value.
        /// </summary>
        public MaintutorialState mainTutorialState;
    }

    [Serializable]
    public class GameConfig
    {
        public enum ControlType
        {
            TOUCH,
            KEYBOARD
        }

        public enum WheelPosition
        {
            Left,
            Right
        }

        public enum WheelSize
        {
            Small,
            Big
        }

        /// <summary>
        /// A new save uses keyboard controls with the wheel on the right; wheelSize starts at
        /// Small, its zero value.
        /// </summary>
        public ControlType controlType = ControlType.KEYBOARD;
        public WheelPosition wheelPosition = WheelPosition.Right;
        public WheelSize wheelSize;
    }

    [Serializable]
    public class CareerProgression
    {
        [Serializable]
        public class TierProgression
        {
            [Serializable]
            public class CategoryProgression
            {
                public int raceSeriesStage;
                public int bossStage;
            }

            public bool locked = true;
            /// <summary>
            /// One entry per category, indexed by (int)ScenarioType; a category value of 3 or more
            /// is out of range and throws.
            /// </summary>
            public CategoryProgression[] categories = { new CategoryProgression(), new CategoryProgression(), new CategoryProgression() };

            /// <summary>
            /// Gives the whole F1 CategoryProgression, the same object as Get(ScenarioType.F1), not
            /// only its bossStage.
            /// </summary>
            public CategoryProgression f1BossStage
            {
                get
                {
                    return categories[(int)Blackboard.ScenarioType.F1];
                }
            }

            public CategoryProgression Get(Blackboard.ScenarioType _category)
            {
                return categories[(int)_category];
            }
        }

        [Serializable]
        public class DailyRacesInfo
        {
            public int dailyRaceIndex;

            public void Increase()
            {
                dailyRaceIndex++;
            }

            public int GetRaceIndex()
            {
                return dailyRaceIndex;
            }
        }

        public List<TierProgression> tiers = new List<TierProgression>();
        public DailyRacesInfo dailyRacesInfo = new DailyRacesInfo();

        /// <summary>
        /// The first tier is always open; the highest tier is the last one not locked.
        /// </summary>
        public TierProgression GetTierProgression(int _tier)
        {
            // Grows the list up to _tier so any non-negative index is valid. Asking for tier 2 on
            // an empty list adds tier 0 unlocked (Count is 0 at that point), then tiers 1 and 2
            // locked.
            while (tiers.Count <= _tier)
            {
                tiers.Add(new TierProgression { locked = tiers.Count > 0 });
            }
            return tiers[_tier];
        }

        public int GetHighestTier()
        {
            int _highest = 0;
            // The loop starts at 1, so tier 0 is the answer when the list is empty or nothing
            // above it is open. The last unlocked tier wins: locked flags false, true, false, true
            // give 2.
            for (int i = 1; i < tiers.Count; i++)
            {
                if (!tiers[i].locked)
                {
                    _highest = i;
                }
            }
            return _highest;
        }
    }

    [Serializable]
    public class SelectedPart
    {
        public List<Dictionary<string, int>> parts = new List<Dictionary<string, int>> { new Dictionary<string, int>(), new Dictionary<string, int>(), new Dictionary<string, int>() };

        public Dictionary<string, int> GetParts(Blackboard.ScenarioType _category)
        {
            return parts[(int)_category];
        }

        public void Set(Blackboard.ScenarioType _scenario, string _area, int _partIdx)
        {
            // The indexer adds the area or overwrites it, so each category keeps one chosen part
            // per area.
            parts[(int)_scenario][_area] = _partIdx;
        }
    }

    [Serializable]
    public class VehiclePartsStatus
    {
        [Serializable]
        public class PartStatus
        {
            public int level;
        }

        public Dictionary<string, PartStatus> parts = new Dictionary<string, PartStatus>();

        public PartStatus Get(Blackboard.ScenarioType _scenario, string _area, int _partIdx)
        {
            // An enum concatenates as its name, so F1, area "x" and part 2 give the key "F1/x/2".
            string _key = _scenario + "/" + _area + "/" + _partIdx;
            // A missing part is created at level 0 and stored, so its first Get also records it in
            // the save.
            if (!parts.ContainsKey(_key))
            {
                parts[_key] = new PartStatus();
            }
            return parts[_key];
        }
    }

    public TutorialInfo tutorialInfo = new TutorialInfo();
    public GameConfig gameConfig = new GameConfig();
    public CareerProgression careerProgression = new CareerProgression();
    public SelectedPart selectedPart = new SelectedPart();
    public VehiclePartsStatus vehiclePartsStatus = new VehiclePartsStatus();
    public GasMeter gasMeter = new GasMeter();
    public GasMeter multiplayerGasMeter = new GasMeter();

    public int money;
    public int money2;
    public int runCount;
    public string careerURL;
    public string vehicleSpecsURL;
    public string lastRace = string.Empty;
    public string lastRaceReal = string.Empty;
    public int lastRaceVal;
    public int currentRaceVal;
    public int brakesPressedval;
    public int gachaFreeRounds;
    public bool firstLose;
    public bool firstBossRace = true;
    public bool firstWinDaily = true;
    public bool firstLoseDaily = true;
    public bool firstPause = true;
    public bool firstExit = true;
    public bool firstTime = true;
    public bool replay;
}
