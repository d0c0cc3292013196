using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers the game's screens share: popups, timers, cars and specs.
/// </summary>
public static class TRN2Utils
{
    public static LoadingPopUp ShowMiniLoadingPopUp(string _text)
    {
        return TRN2PopUp.Show<LoadingPopUp>(LocalizationManager.getInstance().GetText(_text));
    }

    public static void ShowInfoPopUp(string _text, TRN2PopUp.OnPopUpDismissed _onDismissed)
    {
        TRN2PopUp.Show<TRN2PopUp>(LocalizationManager.getInstance().GetText(_text), "OK", _onDismissed);
    }

    public static void DoAfterSeconds(MonoBehaviour _host, float _seconds, Action _action)
    {
        _host.StartCoroutine(After(new WaitForSeconds(_seconds), _action));
    }

    public static void DoOnNextFrame(MonoBehaviour _host, Action _action)
    {
        _host.StartCoroutine(After(null, _action));
    }

    private static IEnumerator After(object _wait, Action _action)
    {
        yield return _wait;
        _action();
    }

    public static Blackboard.RaceConfig.CPUSettings GetCarSpecs(Blackboard.ScenarioType _category)
    {
        return GetCarSpecs(_category, Blackboard.Instance.saveGame.selectedPart.GetParts(_category));
    }

    /// <summary>
    /// The sums of the specs of the given parts, area by area.
    /// </summary>
    public static Blackboard.RaceConfig.CPUSettings GetCarSpecs(Blackboard.ScenarioType _category, Dictionary<string, int> _parts)
    {
        Blackboard.RaceConfig.CPUSettings _specs = new Blackboard.RaceConfig.CPUSettings(0, 0, 0);
        foreach (KeyValuePair<string, VehicleSpecs.PartSpec[]> _area in Blackboard.Instance.vehicleSpecs.categories[(int)_category])
        {
            VehicleSpecs.PartSpec _part = _area.Value[_parts.GetValueOrDefault(_area.Key)];
            _specs.speed += _part.speed;
            _specs.accel += _part.accel;
            _specs.stiffness += _part.stiffness;
        }
        return _specs;
    }

    /// <summary>
    /// The area and index of the part, next after a selected one, that adds most to the car's specs
    /// (speed + accel + stiffness), the first such area on a tie. With every area at its last part, the
    /// first area's selected part.
    /// </summary>
    public static void GetBestNextPiece(Blackboard.ScenarioType _category, out string _area, out int _partIdx)
    {
        Dictionary<string, int> _parts = Blackboard.Instance.saveGame.selectedPart.GetParts(_category);
        _area = null;
        _partIdx = 0;
        float _bestGain = 0;
        foreach (KeyValuePair<string, VehicleSpecs.PartSpec[]> _specs in Blackboard.Instance.vehicleSpecs.categories[(int)_category])
        {
            int _current = _parts.GetValueOrDefault(_specs.Key);
            if (_area == null)
            {
                _area = _specs.Key;
                _partIdx = _current;
            }
            if (_current + 1 < _specs.Value.Length)
            {
                float _gain = SpecSum(_specs.Value[_current + 1]) - SpecSum(_specs.Value[_current]);
                if (_gain > _bestGain && !Mathf.Approximately(_gain, _bestGain))
                {
                    _bestGain = _gain;
                    _area = _specs.Key;
                    _partIdx = _current + 1;
                }
            }
        }
    }

    private static float SpecSum(VehicleSpecs.PartSpec _part)
    {
        return _part.speed + _part.accel + _part.stiffness;
    }

    public static void ChangeLayerRecursively(GameObject _go, int _layer)
    {
        foreach (Transform _t in _go.GetComponentsInChildren<Transform>(true))
        {
            _t.gameObject.layer = _layer;
        }
    }

    /// <summary>
    /// A random stage of a random category: sets the race's circuit and loads its scene.
    /// </summary>
    public static void LoadRandomCircuit()
    {
        StageDef[][] _stages = Blackboard.Instance.stagesDef2.stages;
        Blackboard.ScenarioType _category = (Blackboard.ScenarioType)UnityEngine.Random.Range(0, _stages.Length);
        StageDef _stage = Blackboard.Instance.stagesDef2.GetStage(_category, UnityEngine.Random.Range(0, _stages[(int)_category].Length));
        Blackboard.Instance.raceConfig.circuitIdx = _stage.circuitIndex;
        SceneLoader.LoadScene(_stage.scene);
    }

    /// <summary>
    /// The boss's car: every area at the same part index, the lowest that matches the last boss of
    /// that tier and category on every spec (or the last part of each area).
    /// </summary>
    public static Dictionary<string, int> GetBossCar(int _tier, Blackboard.ScenarioType _category)
    {
        CareerDef.BossRace[] _bosses = Blackboard.Instance.careerDef.tier[_tier].tierRaces[(int)_category].bossRaces.races;
        Dictionary<string, int> _car = new Dictionary<string, int>();
        for (int _level = 0; ; _level++)
        {
            bool _last = true;
            foreach (KeyValuePair<string, VehicleSpecs.PartSpec[]> _specs in Blackboard.Instance.vehicleSpecs.categories[(int)_category])
            {
                _car[_specs.Key] = Mathf.Min(_level, _specs.Value.Length - 1);
                _last &= _level >= _specs.Value.Length - 1;
            }
            if (_last || _bosses[_bosses.Length - 1].cpuSettings.LessEqual(GetCarSpecs(_category, _car)))
            {
                return _car;
            }
        }
    }

    public static GameObject CreateCar(Blackboard.ScenarioType _scenario, int _chassis, int _decal, int _color)
    {
        return CreateCar(_scenario, new Dictionary<string, int> { { "chassis", _chassis }, { "decal", _decal } }, true);
    }

    public static GameObject CreateCar(Blackboard.ScenarioType _scenario, Dictionary<string, int> _specs, bool _cpu)
    {
        return UnityEngine.Object.Instantiate(Resources.Load("Cars/" + _scenario)) as GameObject;
    }

    public static GameObject CreateSavedCar(Blackboard.ScenarioType _scenario)
    {
        return CreateCar(_scenario, Blackboard.Instance.saveGame.selectedPart.GetParts(_scenario), false);
    }

    /// <summary>
    /// Turns 0..1 specs into the car's top speed (m/s), acceleration (m/s2) and turn rate (deg/s).
    /// </summary>
    public static void SetupCar(IVehicle _vehicle, Blackboard.ScenarioType _scenario, float _speed, float _accel, float _stiffness)
    {
        Debug.Log("Car " + ((Component)_vehicle).name + ": speed " + _speed.ToString("0.##") + " accel " + _accel.ToString("0.##") + " handling " + _stiffness.ToString("0.##"));
        _vehicle.Setup(10 + 30 * _speed, 4 + 16 * _accel, 40 + 120 * _stiffness);
    }

    public static void DisableComponent<T>(GameObject _go) where T : Behaviour
    {
        T _component = _go.GetComponent<T>();
        if (_component != null)
        {
            _component.enabled = false;
        }
    }

    public static string GetGhostPath()
    {
        return DataStore.persistentDataPath + "/ghost_" + Application.loadedLevelName + "_" + Blackboard.Instance.raceConfig.circuitIdx + ".json";
    }

    /// <summary>
    /// The signed-in user's slot in the current match.
    /// </summary>
    public static int GetAssynchPlayerIdx()
    {
        Blackboard.AssynchMatchInfo _info = Blackboard.Instance.assynchMatchInfo;
        return _info.match.GetPlayer(1).user.objectId == _info.user.objectId ? 1 : 0;
    }

    public static int GetAssynchOpponentIdx()
    {
        return 1 - GetAssynchPlayerIdx();
    }

    /// <summary>
    /// Stores the match on the server as the race left it, then goes back to the menu.
    /// </summary>
    public static void LoadNextAssynchMultiplayerScene()
    {
        Match _match = Blackboard.Instance.assynchMatchInfo.match;
        MatchServer.StoreMatch(_match.objectId, _match.Encode());
        SceneLoader.LoadScene("main_menu");
    }
}
