/*
 * Keeps the game's lasting state on one component that survives scene loads. On waking, the first
 * instance marks its object to survive loads, reads the save file (or starts a new save), loads
 * four definitions and takes the gas meters from the save; a later instance destroys its own
 * object instead. RaceConfig describes the next race and can be serialized. Save writes saveGame
 * to the same path Awake reads from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's state kept across scenes: the save game, the loaded definitions and the next race.
/// The first Blackboard to wake keeps the place; any later copy removes itself.
/// </summary>
public class Blackboard : MonoBehaviour
{
    /// <summary>
    /// The integer values index vehicleSpecs.categories, so these numbers must keep matching that
    /// list's order.
    /// </summary>
    public enum ScenarioType
    {
        F1 = 0,
        DIRT = 1,
        WATER = 2
    }

    public enum GameMode
    {
        Championship,
        TimeTrial,
        VsAsynch
    }

    [Serializable]
    public class AssynchMatchInfo
    {
        public Match match;
        public User user;
    }

    [Serializable]
    public class RaceConfig
    {
        [Serializable]
        public class CPUSettings
        {
            public float speed = 0.5f;
            public float accel = 0.5f;
            public float stiffness = 0.5f;

            public CPUSettings()
            {
            }

            public CPUSettings(float _speed, float _accel, float _stiffness)
            {
                speed = _speed;
                accel = _accel;
                stiffness = _stiffness;
            }

            public bool LessEqual(CPUSettings _other)
            {
                return LessEqual(_other, stiffness);
            }

            /// <summary>
            /// True only if all three values are at most the other's, with _stiffness standing in
            /// for this object's own stiffness. For example, (0.4, 0.5, 0.9) against (0.5, 0.5,
            /// 0.6) is false, but true with _stiffness 0.6.
            /// </summary>
            public bool LessEqual(CPUSettings _other, float _stiffness)
            {
                return speed <= _other.speed && accel <= _other.accel && _stiffness <= _other.stiffness;
            }
        }

        [Serializable]
        public class HandicapSettings
        {
            public int targetCPU;
            public float handicapOffset;
            public float hardPathOffset;
            public float minHandicap = -0.3f;
            public float maxHandicap = 0.3f;
        }

        [Serializable]
        public class CareerSettings
        {
            /// <summary>
            /// Stays true until Set is called, so a race configured without a career slot ignores
            /// career settings.
            /// </summary>
            public bool ignoreCareerSettings = true;
            public int tier;
            public TierNode.ItemType tierItem;
            public int raceIdx;

            public void Set(int _tier, TierNode.ItemType _tierItem, int _raceIdx)
            {
                tier = _tier;
                tierItem = _tierItem;
                raceIdx = _raceIdx;
                ignoreCareerSettings = false;
            }
        }

        [Serializable]
        public class CPUCar
        {
            public string name;
            public Dictionary<string, int> carConfig;
        }

        public int circuitIdx;
        public bool mirrored;
        public int nLaps = 3;
        public GameMode gameMode = GameMode.Championship;
        public CPUSettings cpuSettings = new CPUSettings();
        public HandicapSettings handicapSettings = new HandicapSettings();
        public CareerSettings careerSettings = new CareerSettings();
        /// <summary>
        /// This empty array is replaced right away by the constructor, which sets nCars to 4 and so
        /// creates 3 CPU slots.
        /// </summary>
        public CPUCar[] CPUCars = new CPUCar[0];

        /// <summary>
        /// Counts the player's car too: CPUCars holds one slot less.
        /// </summary>
        public int nCars
        {
            get
            {
                return CPUCars.Length + 1;
            }
            set
            {
                // Setting this always replaces the whole array with fresh CPUCar objects, dropping
                // any names or configs set earlier. A value of 1 gives no CPU cars; a value of 0
                // gives a negative length, which throws.
                CPUCars = new CPUCar[value - 1];
                for (int i = 0; i < CPUCars.Length; i++)
                {
                    CPUCars[i] = new CPUCar();
                }
            }
        }

        public RaceConfig()
        {
            nCars = 4;
        }

        public void Set(int _circuitIdx, bool _mirrored, int _nLaps, int _nCars, GameMode _gameMode)
        {
            circuitIdx = _circuitIdx;
            mirrored = _mirrored;
            nLaps = _nLaps;
            // Set assigns nCars, which rebuilds CPUCars. Fill the CPU cars' names and configs only
            // after calling Set.
            nCars = _nCars;
            gameMode = _gameMode;
        }
    }

    private static Blackboard instance;
    public static Blackboard Instance
    {
        get
        {
            return instance;
        }
    }

    public Fader fader;
    public SaveGame saveGame;
    public RaceConfig raceConfig = new RaceConfig();
    public CareerDef careerDef;
    public VehicleSpecs vehicleSpecs;
    public StagesDef2 stagesDef2;
    public GameParams gameParams;
    public GasMeter gasMeter;
    public GasMeter multiplayerGasMeter;
    public AssynchMatchInfo assynchMatchInfo = new AssynchMatchInfo();

    void Awake()
    {
        // A second copy destroys its own object and returns before it loads anything, so the first
        // instance's data is left untouched.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        // If Load returns null, for example when there is no save yet, the game starts with a new
        // SaveGame.
        saveGame = DataStore.Load<SaveGame>(SavePath()) ?? new SaveGame();
        careerDef = LoadDef<CareerDef>("careerDef");
        vehicleSpecs = LoadDef<VehicleSpecs>("vehicleSpecs");
        gameParams = LoadDef<GameParams>("gameParams");
        stagesDef2 = LoadDef<StagesDef2>("stagesDef2");
        gasMeter = saveGame.gasMeter;
        multiplayerGasMeter = saveGame.multiplayerGasMeter;
    }

    void OnDestroy()
    {
        // Only the registered instance clears the static reference, so a duplicate that destroys
        // itself leaves the original in place.
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// A downloaded definition in persistentDataPath wins over the one shipped in Resources.
    /// </summary>
    private static T LoadDef<T>(string _name)
    {
        // For example, "careerDef" is first looked for at persistentDataPath/careerDef.json.
        string _path = DataStore.persistentDataPath + "/" + _name + ".json";
        if (File.Exists(_path))
        {
            return DataStore.Load<T>(_path);
        }
        // Otherwise the definition is read from the Resources text asset of the same name.
        return JsonFx.Json.JsonReader.Deserialize<T>(Resources.Load<TextAsset>(_name).text);
    }

    private static string SavePath()
    {
        return DataStore.persistentDataPath + "/saveGame.json";
    }

    public void Save()
    {
        // Writes to the same path Awake reads from, so the next start loads this save.
        DataStore.Save<SaveGame>(saveGame, SavePath());
    }
}
