/*
 * Drives a track scene with Engine frames and Program commands and checks the zone events
 * GameAnalytics records. In the first test the HalfLap stays send nothing mid-race, then one
 * CriticalZones and one DeadZones line; in the career championship test, which the AI finishes,
 * only a CriticalZones line is sent, under the replay state.
 */
using System.Collections.Generic;
using System.IO;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class CriticalZoneTests
{
    /// <summary>
    /// Every expected event has this between its state and the zone name.
    /// </summary>
    private const string zone = ":Category_00_:track_01_Circuit_0:";

    /// <summary>
    /// Keeps the player's car in HalfLap (the back straight, x -30) for that many seconds, moving it
    /// back every second, then takes it out to the second turn.
    /// </summary>
    private static void Stay(int _seconds)
    {
        Program.Run("move You 0 0 60");
        Engine.Frame();
        for (int i = 0; i < _seconds; i++)
        {
            Program.Run("move You -30 0 -8");
            // At the fixed 1/30 s frame step, 30 frames are one second; moving the car back each
            // second keeps it in HalfLap while it drives on.
            Engine.Frames(30);
        }
        Program.Run("move You 0 0 -60");
        Engine.Frame();
    }

    private static List<string> ZoneEvents()
    {
        return GameAnalytics.events.FindAll(x => x.Contains("Zones:"));
    }

    [Fact]
    public void StaysInAZoneAreSentAtTheRaceEndAsCriticalOrDead()
    {
        EngineCollection.Fresh();
        SceneManager.LoadScene("track_F1_01");
        Engine.Frames(2);
        // The countdown clears the replay flag.
        Blackboard.Instance.saveGame.replay = true;
        Program.Run("tap DebugGo");
        // After GO the car crosses Start (the line to 40 m past it) in under 2 s.
        Engine.Frames(180);
        Stay(3);
        Stay(8);
        // Nothing is sent while the race is still running.
        Assert.Empty(ZoneEvents());
        foreach (string _point in new[] { "30 0 -10", "0 0 60", "-30 0 -25", "0 0 -60", "30 0 -10", "0 0 60", "-30 0 -25", "0 0 -60", "30 0 -10", "0 0 60" })
        {
            Program.Run("move You " + _point);
            Engine.Frame();
        }
        Assert.Equal(new[] { "design CriticalZones:Race_State_first_Time" + zone + "HalfLap = 1", "design DeadZones:Race_State_first_Time" + zone + "HalfLap = 1" }, ZoneEvents());
    }

    [Fact]
    public void AfterACareerPodiumTheZonesAreSentAsReplay()
    {
        string _data = EngineCollection.Fresh();
        File.WriteAllText(_data + "/saveGame.json", "{\"tutorialInfo\":{\"mainTutorialState\":7}}");
        SceneManager.LoadScene("track_F1_01");
        Engine.Frame();
        Blackboard.Instance.raceConfig.careerSettings.Set(0, TierNode.ItemType.Race, 0);
        Blackboard.Instance.raceConfig.Set(0, false, 1, 4, Blackboard.GameMode.Championship);
        Engine.Frames(120);
        Stay(3);
        RaceState _race = Object.FindObjectOfType<RaceState>();
        _race.carUser.GetComponent<CarIA>().controEnabled = true;
        _race.carUser.GetComponent<SimpleCar>().topSpeed = 40;
        // Runs at most 900 frames, 30 s, and stops at the first zone event.
        for (int i = 0; i < 900 && ZoneEvents().Count == 0; i++)
        {
            Engine.Frame();
        }
        Assert.Equal(new[] { "design CriticalZones:Race_State_replay" + zone + "HalfLap = 1" }, ZoneEvents());
    }
}
