using System;
using UnityEngine;

/// <summary>
/// Builds each scene's objects in code, as Unity would load them from the scene files.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The game mode of a race scene started directly (given on the command line).
    /// </summary>
    public static Blackboard.GameMode? gameMode;

    public static void Build(string _scene)
    {
        Blackboard();
        if (_scene == "splash")
        {
            Splash();
        }
        else if (_scene == "main_menu")
        {
            MainMenu();
        }
        else if (_scene == "point_converter")
        {
            PointConverterScene();
        }
        else
        {
            Race(_scene);
        }
    }

    /// <summary>
    /// Every scene holds a Blackboard; the first one keeps the place across scenes.
    /// </summary>
    private static void Blackboard()
    {
        if (global::Blackboard.Instance != null)
        {
            return;
        }
        GameObject _go = Obj("Blackboard", null, false);
        global::Blackboard _bb = _go.AddComponent<global::Blackboard>();
        _bb.fader = Obj("Fader", _go.transform).AddComponent<Fader>();
        _go.SetActive(true);
        if (gameMode != null)
        {
            _bb.raceConfig.gameMode = gameMode.Value;
            if (gameMode == global::Blackboard.GameMode.TimeTrial)
            {
                // A time trial is the player against the clock and the ghost: no CPU cars, whose
                // finish would end it.
                _bb.raceConfig.nCars = 1;
            }
        }
    }

    private static void Splash()
    {
        GameObject _go = Obj("Splash", null, false);
        Splash _splash = _go.AddComponent<Splash>();
        _splash.fader = _go.AddComponent<Fader>();
        _splash.length = 2;
        _go.SetActive(true);
    }

    /// <summary>
    /// The overlay prefab every tutorial instantiates.
    /// </summary>
    public static GameObject TutorialPrefab()
    {
        GameObject _go = Engine.Prefab(new GameObject("Tutorial"));
        Tutorial _tutorial = _go.AddComponent<Tutorial>();
        _tutorial.blocker = Add<BoxCollider>("Blocker", _go.transform);
        _tutorial.tutorialUIControl = Add<BoxCollider>("TutorialUIControl", _go.transform).gameObject;
        _tutorial.tutorialCamera = Add<Camera>("TutorialCamera", _go.transform);
        _tutorial.marker = Add<RectangleMarker>("Marker", _go.transform);
        _tutorial.marker.topLeft = Obj("TopLeft", _tutorial.marker.transform).transform;
        _tutorial.marker.topRight = Obj("TopRight", _tutorial.marker.transform).transform;
        _tutorial.marker.bottomLeft = Obj("BottomLeft", _tutorial.marker.transform).transform;
        _tutorial.marker.bottomRight = Obj("BottomRight", _tutorial.marker.transform).transform;
        return _go;
    }

    public static GameObject Obj(string _name, Transform _parent, bool _active = true)
    {
        GameObject _go = new GameObject(_name);
        _go.SetActive(_active);
        if (_parent != null)
        {
            _go.transform.SetParent(_parent, false);
        }
        return _go;
    }

    public static BoundingBoxButton Button(string _name, Transform _parent)
    {
        return Obj(_name, _parent).AddComponent<BoundingBoxButton>();
    }

    public static T Add<T>(string _name, Transform _parent) where T : Component
    {
        return Obj(_name, _parent).AddComponent<T>();
    }
}
