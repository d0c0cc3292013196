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

    public static void GetBestNextPiece(Blackboard.ScenarioType _category, out string _area, out int _partIdx)
    {
        _area = "engine";
        _partIdx = 0;
    }

    public static void ChangeLayerRecursively(GameObject _go, int _layer)
    {
        foreach (Transform _t in _go.GetComponentsInChildren<Transform>(true))
        {
            _t.gameObject.layer = _layer;
        }
    }

    public static void LoadRandomCircuit()
    {
    }

    public static Dictionary<string, int> GetBossCar(int _tier, Blackboard.ScenarioType _category)
    {
        return new Dictionary<string, int>();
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

    public static void SetupCar(IVehicle _vehicle, Blackboard.ScenarioType _scenario, float _speed, float _accel, float _stiffness)
    {
        _vehicle.Setup(_speed, _accel, _stiffness);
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

    public static int GetAssynchPlayerIdx()
    {
        return 0;
    }

    public static int GetAssynchOpponentIdx()
    {
        return 1 - GetAssynchPlayerIdx();
    }

    public static void LoadNextAssynchMultiplayerScene()
    {
        SceneLoader.LoadScene("main_menu");
    }
}
