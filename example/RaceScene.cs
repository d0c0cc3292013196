/*
 * Builds a race scene from its name. The name's prefix gives the category, and its number only
 * changes the curve radii of the six generated circuits. The RaceState root is created inactive
 * and gets its circuits, the AI paths, its prefabs and its state objects. Critical zones and the
 * controls tutorial are added before the root is activated. CriticalZones picks a circuit through
 * the blackboard's circuitIdx, so the circuits must already exist and that index must be between 0
 * and 5.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// A race scene (track_F1_NN, track_dirt_NN, Water_Track_N): the race with its six circuits,
    /// its prefabs and the critical zone manager; the category's car prefab goes to Resources.
    /// </summary>
    private static void Race(string _scene)
    {
        // "track_F1…" gives F1 and "track_dirt…" gives DIRT. Any other name, for example
        // Water_Track_2, gives WATER.
        global::Blackboard.ScenarioType _scenario = _scene.StartsWith("track_F1") ? global::Blackboard.ScenarioType.F1
            : _scene.StartsWith("track_dirt") ? global::Blackboard.ScenarioType.DIRT : global::Blackboard.ScenarioType.WATER;
        // The number after the last underscore, so "track_F1_03" gives 3. A name without a numeric
        // suffix makes int.Parse throw.
        int _n = int.Parse(_scene.Substring(_scene.LastIndexOf('_') + 1));
        // Registered under the enum's name, for example "Cars/WATER", before any race object
        // exists.
        Resources.Add("Cars/" + _scenario, CarPrefab(_scenario));

        GameObject _go = Obj("RaceState", null, false);
        RaceState _race = _go.AddComponent<RaceState>();
        _race.scenarioType = _scenario;
        _race.circuits = new CircuitConf[6];
        for (int i = 0; i < 6; i++)
        {
            // Loops of 280 to 540 m: two straights and two half circles, turning left.
            float _straight = 60 + 20 * i, _radius = 25 + 5 * ((i + _n) % 3);
            _race.circuits[i] = Add<CircuitConf>("Circuit_" + i, _go.transform);
            _race.circuits[i].circuit = Loop(_straight, _radius);
            // The single AI path is the same loop with a radius 3 smaller, so it runs 3 m inside
            // the racing line. Its straights use the same 20 m steps, so it has the same number of
            // points as the circuit, in the same order.
            _race.circuits[i].iaPaths = new Vector3[][] { Loop(_straight, _radius - 3) };
        }
        _race.goalPrefab = Engine.Prefab(new GameObject("Goal"));
        _race.DisplayPrefab = DisplayPrefab();
        // The race counts down on the Display's own countdown.
        _race.countdownPrefab = _race.DisplayPrefab.GetComponent<Display>().countdown.gameObject;
        _race.pauseMenuPrefab = PauseMenuPrefab();
        _race.music = new AudioClip { name = "race_" + _scenario };
        _race.cpuNames = new List<string> { "Ace", "Blaze", "Comet", "Dash", "Echo", "Flash", "Gale", "Hawk" };
        _race.stateCountdown = new RaceState.StateCountdown();
        _race.stateRace = new RaceState.StateRace();
        _race.statePause = new RaceState.StatePause();
        _race.stateRaceEnd = new RaceState.StateRaceEnd();
        _race.stateResetCar = new RaceState.StateResetCar();
        _race.stateDebugMenu = new RaceState.StateDebugMenu { debugMenuPrefab = DebugMenuPrefab() };

        Add<CriticalZoneManager>("CriticalZoneManager", null);
        // Relies on the Blackboard that Scenes.Build creates before calling Race, and on the
        // circuits set above.
        CriticalZones(_go.transform);
        TutorialControlsScene(_race);
        // Activated last, once the tutorial and the zones exist.
        _go.SetActive(true);
    }

    /// <summary>
    /// A closed loop starting mid-way along its right straight, driven counter-clockwise.
    /// </summary>
    private static Vector3[] Loop(float _straight, float _radius)
    {
        // Example: a straight of 60 and a radius of 25 give 2 + 8 + 3 + 8 + 2 = 23 points.
        List<Vector3> _points = new List<Vector3>();
        float _half = _straight / 2;
        // Adds 8 points around a circle of this radius centred at (0, _z), in steps of π/8 from
        // _from. It stops one step short of the half turn, since the next straight supplies that
        // point.
        Action<float, float> _arc = (float _z, float _from) =>
        {
            for (int i = 0; i < 8; i++)
            {
                float _angle = _from + Mathf.PI * i / 8;
                _points.Add(new Vector3(_radius * Mathf.Cos(_angle), 0, _z + _radius * Mathf.Sin(_angle)));
            }
        };
        // Right straight at x = +radius, from z = 0 up to just below the half length, one point
        // every 20 m.
        for (float d = 0; d < _half; d += 20)
        {
            _points.Add(new Vector3(_radius, 0, d));
        }
        // Top half circle, starting at angle 0, which is the end of the right straight.
        _arc(_half, 0);
        // Left straight at x = -radius, running down from +half towards -half.
        for (float d = 0; d < _straight; d += 20)
        {
            _points.Add(new Vector3(-_radius, 0, _half - d));
        }
        // Bottom half circle, starting at angle π on the left and ending back on the right side.
        _arc(-_half, Mathf.PI);
        // The last stretch, from -half up to just below 0, closes the loop back to the first
        // point.
        for (float d = 0; d < _half; d += 20)
        {
            _points.Add(new Vector3(_radius, 0, d - _half));
        }
        return _points.ToArray();
    }

    private static GameObject CarPrefab(global::Blackboard.ScenarioType _scenario)
    {
        // The direction marker is a child of the car and is handed to TurnController. The car's
        // collider is 2 × 1 × 4.
        GameObject _car = Engine.Prefab(new GameObject("Car_" + _scenario));
        GameObject _marker = Obj("DirectionMarker", _car.transform);
        _car.AddComponent<Rigidbody>();
        _car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        _car.AddComponent<SimpleCar>();
        _car.AddComponent<TurnController>().directionMarkerProp = _marker;
        _car.AddComponent<WheelController>();
        _car.AddComponent<FingerFollow>();
        return _car;
    }

    /// <summary>
    /// The race's screen: cameras, HUD, countdown, results and top bar (shown by the race).
    /// </summary>
    private static GameObject DisplayPrefab()
    {
        // The HUD, results, message, countdown, rankings and top bar all start inactive inside the
        // prefab; only the cameras start active.
        GameObject _go = Engine.Prefab(new GameObject("Display"));
        Display _display = _go.AddComponent<Display>();
        _go.AddComponent<Animator>();
        _display.raceCamera = Add<RaceCamera>("RaceCamera", _go.transform);
        _display.raceCamera.gameObject.AddComponent<Camera>();
        _display.camera2D = Add<Camera>("Camera2D", _go.transform);

        _display.hud = Add<Hud>("Hud", _go.transform);
        _display.hud.gameObject.SetActive(false);
        _display.hud.timeText = Add<BravoText>("TimePivot_anchor", _display.hud.transform);
        // The position and laps anchors are empty objects, and no reference to them is kept.
        Obj("positionPivot_anchor", _display.hud.transform);
        Obj("lapsPivot_anchor", _display.hud.transform);
        _display.hud.pauseButton = Button("Pause", _display.hud.transform);
        _display.hud.resetButton = Button("Reset", _display.hud.transform);
        _display.hud.wheel = Obj("Wheel", _display.hud.transform).transform;

        _display.hudWatchRaceResults = Add<HudWatchRaceResults>("HudWatchRaceResults", _go.transform);
        _display.hudWatchRaceResults.gameObject.SetActive(false);
        _display.hudWatchRaceResults.SkipButton = Button("Skip", _display.hudWatchRaceResults.transform);
        _display.assynchMessage = Add<BravoText>("AssynchMessage", _go.transform);
        _display.assynchMessage.gameObject.SetActive(false);
        _display.countdown = Add<Countdown>("Countdown", _go.transform);
        _display.countdown.gameObject.SetActive(false);

        _display.rankings = Add<Rankings>("Rankings", _go.transform);
        _display.rankings.gameObject.SetActive(false);
        _display.rankings.raceResults = Add<RaceResults>("RaceResults", _display.rankings.transform);
        _display.rankings.rankingsMultiplayer = Add<RankingsMultiplayer>("RankingsMultiplayer", _display.rankings.transform);
        _display.rankings.buttonMainMenu = Button("MainMenu", _display.rankings.transform);
        _display.rankings.buttonRetry = Button("Retry", _display.rankings.transform);
        _display.rankings.buttonNext = Button("Next", _display.rankings.transform);

        _display.topBar = Add<TopBar>("TopBar", _go.transform);
        _display.topBar.gameObject.SetActive(false);
        _display.topBar.moneyButton = Button("Money", _display.topBar.transform);
        _display.topBar.money2Button = Button("Money2", _display.topBar.transform);
        return _go;
    }

    private static GameObject PauseMenuPrefab()
    {
        // The three plain buttons come first. The four toggles each carry the name of the config
        // field they switch, and the language toggle's name is empty.
        GameObject _go = Engine.Prefab(new GameObject("PauseMenu"));
        PauseMenu _menu = _go.AddComponent<PauseMenu>();
        _menu.resumeButton = Button("Resume", _go.transform);
        _menu.exitButton = Button("Exit", _go.transform);
        _menu.retryButton = Button("RetryPause", _go.transform);
        _menu.toggleControlButton = Toggle("ControlType", "controlType", _go.transform);
        _menu.toggleWheelPosition = Toggle("WheelPosition", "wheelPosition", _go.transform);
        _menu.toggleWheelSize = Toggle("WheelSize", "wheelSize", _go.transform);
        _menu.toggleLanguageButton = Toggle("Language", string.Empty, _go.transform);
        // Each slider sits two levels under its row, which the tutorial hides as a whole.
        _menu.fxVolumeSlider = Obj("FxSlider", Obj("Bar", Obj("FxVolume", _go.transform).transform).transform).transform;
        _menu.musicVolumeSlider = Obj("MusicSlider", Obj("Bar", Obj("MusicVolume", _go.transform).transform).transform).transform;
        return _go;
    }

    private static ToggleBoundingboxButton Toggle(string _name, string _configField, Transform _parent)
    {
        // The toggle component goes on the same object as the BoundingBoxButton that Button
        // creates.
        ToggleBoundingboxButton _toggle = Button(_name, _parent).gameObject.AddComponent<ToggleBoundingboxButton>();
        _toggle.configField = _configField;
        return _toggle;
    }

    private static GameObject DebugMenuPrefab()
    {
        // Inactive, as the race opens it only for a debug race.
        GameObject _go = Engine.Prefab(Obj("DebugMenu", null, false));
        DebugMenu _menu = _go.AddComponent<DebugMenu>();
        _menu.goButton = Button("DebugGo", _go.transform);
        // Makes named DebugMenuValue children with a starting value. The "set" command on stdin
        // matches these names.
        Func<string, float, DebugMenuValue> _value = (string _name, float _val) =>
        {
            DebugMenuValue _v = Add<DebugMenuValue>(_name, _go.transform);
            _v.val = _val;
            return _v;
        };
        // The speed and CPU values start at 0.5, matching the CPUSettings defaults; the handicap
        // bounds start at -0.3 and 0.3, matching HandicapSettings.
        _menu.speed = _value("Speed", 0.5f);
        _menu.acceleration = _value("Acceleration", 0.5f);
        _menu.handling = _value("Handling", 0.5f);
        _menu.CPUspeed = _value("CPUSpeed", 0.5f);
        _menu.CPUacceleration = _value("CPUAcceleration", 0.5f);
        _menu.CPUhandling = _value("CPUHandling", 0.5f);
        _menu.offset = _value("Offset", 0);
        _menu.hardPathOffset = _value("HardPathOffset", 0);
        _menu.minHandicap = _value("MinHandicap", -0.3f);
        _menu.maxHandicap = _value("MaxHandicap", 0.3f);
        return _go;
    }
}
