using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class RaceModeTests
{
    private List<string> log = new List<string>();

    /// <summary>
    /// Opens a race scene directly, as the editor does (one lap), in the game mode the example's
    /// command line gives.
    /// </summary>
    private RaceState Open(Blackboard.GameMode? _mode)
    {
        Scenes.gameMode = _mode;
        Engine.log = log.Add;
        SceneManager.LoadScene("track_F1_01");
        Engine.Frame();
        Blackboard.Instance.raceConfig.nLaps = 1;
        Engine.Frame();
        return UnityEngine.Object.FindObjectOfType<RaceState>();
    }

    /// <summary>
    /// A time trial through the debug menu's Go, the CPU driver steering the player's car at that
    /// top speed; returns the saved ghost's time.
    /// </summary>
    private float TimeTrial(float _topSpeed, string _result)
    {
        log.Clear();
        RaceState _race = Open(Blackboard.GameMode.TimeTrial);
        Program.Run("tap DebugGo");
        RaceTests.DriveToTheEnd(_race, _topSpeed);
        Assert.Equal("Results: " + _result + " money 0 money2 0", log.Find(x => x.StartsWith("Results: ")));
        return GhostData.Load(TRN2Utils.GetGhostPath()).raceTime;
    }

    [Fact]
    public void DebugMenuGoSetsTheCarsAndTheHandicapThenCountsDown()
    {
        EngineCollection.Fresh();
        RaceState _race = Open(null);
        Assert.Contains(log, x => x.StartsWith("Debug menu: Speed 0.5 "));
        Engine.Frames(150);
        Assert.DoesNotContain("Countdown: 3", log);

        foreach (string _line in new[] { "set Speed 0.8", "set CPUSpeed 0.6", "set CPUHandling 0.2", "set Offset 4", "set MaxHandicap 0.1" })
        {
            Program.Run(_line);
        }
        Program.Run("tap DebugGo");
        Assert.Null(UnityEngine.Object.FindObjectOfType<DebugMenu>());
        Assert.Contains("Countdown: 3", log);
        Assert.Equal(10 + 30 * 0.8f, _race.carUser.GetComponent<SimpleCar>().topSpeed);
        int _cpus = 0;
        foreach (CarHandicap _cpu in UnityEngine.Object.FindObjectsOfType(typeof(CarHandicap)))
        {
            SimpleCar _car = _cpu.GetComponent<SimpleCar>();
            Assert.Equal(new[] { 10 + 30 * 0.6f, 4 + 16 * 0.5f, 40 + 120 * 0.2f }, new[] { _car.topSpeed, _car.acceleration, _car.turnRate });
            // The CPU racing the player keeps the offset and the handicap range given.
            if (_cpu.rival == _race.carUser.transform)
            {
                Assert.Equal(new[] { 4, 0, -0.3f, 0.1f }, new[] { _cpu.offset, _cpu.hardPathOffset, _cpu.minHandicap, _cpu.maxHandicap });
            }
            _cpus++;
        }
        Assert.Equal(3, _cpus);
        Engine.Frames(120);
        Assert.True(_race.carUser.GetComponent<Rigidbody>().velocity.magnitude > 5);
    }

    [Fact]
    public void TimeTrialRacesTheSavedGhostAndOnlyAFasterRunReplacesIt()
    {
        EngineCollection.Fresh();
        float _first = TimeTrial(20, "You win");
        Assert.Contains("Rank 1: You " + _first.ToString("0.00"), log);
        byte[] _file = File.ReadAllBytes(TRN2Utils.GetGhostPath());

        // A slower run: the ghost car replays the first run, with its time in the results, and its
        // finish ends the race before the player's; the file stays.
        Assert.Equal(_first, TimeTrial(15, "You Lose"));
        Assert.Equal("Rank 1: Ghost " + _first.ToString("0.00"), log.Find(x => x.StartsWith("Rank 1")));
        Assert.DoesNotContain(log, x => x.StartsWith("Rank 2"));
        Assert.Equal(_file, File.ReadAllBytes(TRN2Utils.GetGhostPath()));

        float _third = TimeTrial(30, "You win");
        Assert.True(_third < _first);
        Assert.Contains("Rank 2: You " + _third.ToString("0.00"), log);
    }

    [Fact]
    public void AGhostSavedAndLoadedReplaysTheRunInTime()
    {
        EngineCollection.Fresh();
        GameObject _car = new GameObject("You");
        _car.AddComponent<Rigidbody>().velocity = new Vector3(3, 0, 4);
        GhostRecorder _recorder = _car.AddComponent<GhostRecorder>();
        _recorder.SetTarget(_car.transform, new Blackboard.RaceConfig.CPUSettings(), new Dictionary<string, int> { { "engine", 2 } });
        _recorder.SetFrameSkip(14, 4);
        bool _full = false;
        _recorder.onGhostRecordFull += () => _full = true;
        Engine.Frames(3 * 14);
        Assert.False(_full);
        Engine.Frame();
        Assert.True(_full);

        string _path = Application.persistentDataPath + "/ghost.json";
        Assert.False(GhostPlayer.Exists(_path));
        _recorder.Save(_path, 12.5f);
        Assert.True(GhostPlayer.Exists(_path));
        GhostData _match = GhostData.LoadFromBase64String(Convert.ToBase64String(_recorder.Save(12.5f)));
        foreach (GhostData _data in new[] { GhostData.Load(_path), _match })
        {
            Assert.Equal(12.5f, _data.raceTime);
            Assert.Equal(2, _data.carData["engine"]);
        }

        // Replayed from the start, the ghost is where the car was at the same time, between samples.
        GameObject _ghost = new GameObject("Ghost");
        _ghost.AddComponent<Rigidbody>();
        GhostPlayer _player = _ghost.AddComponent<GhostPlayer>();
        _player.target = _ghost.transform;
        _player.Set(_match);
        bool _done = false;
        _player.onGhostPlayDone += () => _done = true;
        Engine.Frames(22);
        Assert.True((_ghost.transform.position - new Vector3(3, 0, 4) * 0.7f).magnitude < 0.01f);
        Assert.True(_ghost.GetComponent<Rigidbody>().isKinematic);
        Engine.Frames(20);
        Assert.False(_done);
        Engine.Frames(2);
        Assert.True(_done);
        Assert.True((_player.GetFinalSpeed() - new Vector3(3, 0, 4)).magnitude < 0.01f);
    }
}
