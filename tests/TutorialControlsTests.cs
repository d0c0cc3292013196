/*
 * Drives the engine frame by frame through the opening tutorial, with the Engine collection
 * keeping these tests off other engine tests in parallel. The first test loads the track, sets the
 * race config and, through Program.Run commands, walks the popup, the steering checks, the
 * countdown and the race. It then checks the logged popups, the analytics events, the saved
 * tutorial state and the return to the menu. The second test builds a bare car and checks the
 * marker and steer with one side blocked.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class TutorialControlsTests
{
    /// <summary>
    /// Engine.log appends here, so popup text can be asserted as logged lines.
    /// </summary>
    private List<string> log = new List<string>();

    /// <summary>
    /// The tutorial race as Splash sets it on a fresh save: circuit 4, 8 laps, 1 car, career
    /// settings applied.
    /// </summary>
    [Fact]
    public void FirstRaceTeachesSteeringRacesALapAndHandsOverToTheMenu()
    {
        // The returned folder is where saveGame.json is read back at the end.
        string _data = EngineCollection.Fresh();
        Engine.log = (string _line) => log.Add(_line);
        Input.SetAxis("Horizontal", 0);
        SceneManager.LoadScene("track_F1_03");
        Engine.Frame();
        Blackboard.Instance.raceConfig.Set(4, false, 8, 1, Blackboard.GameMode.Championship);
        Blackboard.Instance.raceConfig.careerSettings.ignoreCareerSettings = false;
        Engine.Frames(2);
        RaceState _race = Object.FindObjectOfType<RaceState>();
        FSM _fsm = _race.GetComponent<FSM>();
        Assert.Contains("PopUp: Mechanic: Welcome, driver! Steer right, then left. [OK]", log);
        // While the welcome popup is up, the FSM has no state yet.
        Assert.Null(_fsm.GetCurrentState());

        Program.Run("tap OK");
        Transform _marker = _race.carUser.GetComponent<TurnController>().directionMarkerProp.transform;
        Program.Run("key left");
        Engine.Frames(30);
        // Left comes first and must leave the yaw at zero, since right is the side asked for
        // first.
        Assert.Equal(0, _marker.localEulerAngles.y, 3);
        Program.Run("key right");
        Engine.Frames(60);
        Assert.Null(_fsm.GetCurrentState());
        Program.Run("key left");
        // The marker is eased back to the centre (a second) before the countdown.
        Engine.Frames(40);
        Assert.Same(_race.stateCountdown, _fsm.GetCurrentState());

        Program.Run("key none");
        // The 6000-frame cap keeps the loop from hanging if the closing popup never appears.
        for (int i = 0; i < 6000 && !log.Contains("PopUp: Mechanic: Well driven! Let's go to the garage. [OK]"); i++)
        {
            Engine.Frame();
        }
        // Substring(16) strips the 16 characters of "design Tutorial:", so "design
        // Tutorial:5:PushRight" becomes "5:PushRight".
        Assert.Equal(new[] { "3:ShowPopUp_1", "4:PushPopUp_1", "5:PushRight", "6:PushLeft", "7:CoutDown_Race_1", "8:StartRace_1", "9:ShowPupUp_2" },
            GameAnalyticsSDK.GameAnalytics.events.FindAll(e => e.StartsWith("design Tutorial:")).ConvertAll(e => e.Substring(16)));
        SaveGame _saved = JsonFx.Json.JsonReader.Deserialize<SaveGame>(File.ReadAllText(_data + "/saveGame.json"));
        // The save already holds the next tutorial stage before OK is tapped.
        Assert.Equal(SaveGame.TutorialInfo.MaintutorialState.RacingSeries, _saved.tutorialInfo.mainTutorialState);
        Program.Run("tap OK");
        Engine.Frame();
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The tutorial's check wants more than 70 degrees of the marker's yaw on the side it leaves
    /// open.
    /// </summary>
    [Fact]
    public void KeysTurnTheMarkerPast70DegreesOnlyOnTheOpenSide()
    {
        EngineCollection.Fresh();
        GameObject _car = new GameObject("Car");
        _car.AddComponent<Rigidbody>().isKinematic = true;
        SimpleCar _simple = _car.AddComponent<SimpleCar>();
        TurnController _turn = _car.AddComponent<TurnController>();
        _turn.directionMarkerProp = new GameObject("Marker");
        _turn.directionMarkerProp.transform.SetParent(_car.transform, false);
        // Unblocked wheel with the left side blocked leaves only right open.
        _turn.blockWheel = false;
        _turn.blockWheelLeft = true;
        Input.SetAxis("Horizontal", -1);
        Engine.Frames(10);
        Assert.Equal(0, _turn.directionMarkerProp.transform.localEulerAngles.y, 3);
        Input.SetAxis("Horizontal", 1);
        Engine.Frames(10);
        Assert.True(_turn.directionMarkerProp.transform.localEulerAngles.y > 70);
        Assert.Equal(1, _simple.steer);
        _turn.blockWheel = true;
        Input.SetAxis("Horizontal", 0);
        Engine.Frames(10);
        // With the wheel blocked, steer holds its last value of 1 though the axis is back at zero.
        Assert.Equal(1, _simple.steer);
    }
}
