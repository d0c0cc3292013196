/*
 * Runs career races end to end and checks their countdown, pause, car reset, rewards, saved
 * progression, tutorial steps, boss dialog, fuel cost and daily race rules. Race starts each test
 * from a fresh data folder holding the given save, loads the scene, and on the first frame
 * overwrites the Blackboard's race config so the second frame starts the race with it.
 * DriveToTheEnd hands the player's car to the CPU driver and steps frames until the FSM reaches
 * stateRaceEnd, and Saved reads the save file back. The lines the game writes to Engine.log are
 * gathered in log and compared as exact strings.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class RaceTests
{
    /// <summary>
    /// A save past the tutorials with 100 money; the money checks add each race's rewards to this
    /// 100.
    /// </summary>
    private const string pastTutorials = "{\"tutorialInfo\":{\"mainTutorialState\":7},\"money\":100}";
    private List<string> log = new List<string>();

    /// <summary>
    /// Loads the race scene with the race config StateCareer's Go sets (one lap, tier 0) and runs
    /// the frame that starts the race.
    /// </summary>
    private RaceState Race(string _scene, TierNode.ItemType _item, int _raceIdx, int _nCars, string _save = pastTutorials)
    {
        string _data = EngineCollection.Fresh();
        // The save is written into the fresh folder before the scene loads.
        File.WriteAllText(_data + "/saveGame.json", _save);
        Engine.log = (string _line) => log.Add(_line);
        // Zeroes the Horizontal axis, so the race starts with no steering input.
        Input.SetAxis("Horizontal", 0);
        SceneManager.LoadScene(_scene);
        Engine.Frame();
        Blackboard.RaceConfig _config = Blackboard.Instance.raceConfig;
        // The race config is changed after the first frame and before the second, the frame that
        // starts the race.
        _config.cpuSettings = new Blackboard.RaceConfig.CPUSettings(0.3f, 0.3f, 0.3f);
        _config.careerSettings.Set(0, _item, _raceIdx);
        _config.Set(0, false, 1, _nCars, Blackboard.GameMode.Championship);
        Engine.Frame();
        return Object.FindObjectOfType<RaceState>();
    }

    /// <summary>
    /// Lets the CPU driver steer the player's car at that top speed, and runs to the results.
    /// </summary>
    public static void DriveToTheEnd(RaceState _race, float _topSpeed)
    {
        // The TurnController is turned off so that the CPU driver alone steers the player's car.
        _race.carUser.GetComponent<TurnController>().enabled = false;
        _race.carUser.GetComponent<CarIA>().controEnabled = true;
        _race.carUser.GetComponent<SimpleCar>().topSpeed = _topSpeed;
        FSM _fsm = _race.GetComponent<FSM>();
        // At most 3000 frames; if the race has not ended by then, the assertion below fails
        // instead of the loop running on.
        for (int i = 0; i < 3000 && _fsm.GetCurrentState() != _race.stateRaceEnd; i++)
        {
            Engine.Frame();
        }
        Assert.Same(_race.stateRaceEnd, _fsm.GetCurrentState());
    }

    private static SaveGame Saved()
    {
        return JsonFx.Json.JsonReader.Deserialize<SaveGame>(File.ReadAllText(Application.persistentDataPath + "/saveGame.json"));
    }

    [Fact]
    public void LadderRaceRunsFromCountdownToThePaidResult()
    {
        RaceState _race = Race("track_F1_01", TierNode.ItemType.Race, 0, 4);
        // The targets are the player plus the CPU cars, so four cars give three CPUs.
        Assert.Equal(3, _race.lapCounter.targets.Count - 1);
        Assert.Contains("Countdown: 3", log);
        Engine.Frames(120);
        Assert.Contains("Countdown: GO", log);
        Assert.True(_race.carUser.GetComponent<Rigidbody>().velocity.magnitude > 5);

        // Pause stops the race time; resume goes on.
        Program.Run("tap Pause");
        float _time = _race.display.hud.time;
        Engine.Frames(30);
        Assert.Equal(_time, _race.display.hud.time);
        Program.Run("tap Resume");
        Engine.Frames(30);
        // Thirty frames after Resume, the race time has grown by more than 0.9.
        Assert.True(_race.display.hud.time > _time + 0.9f);

        // Off the track, the car is put back on the line after the fade.
        _race.carUser.transform.position += new Vector3(30, 0, 0);
        Engine.Frames(2);
        // Two frames after leaving the track, the FSM is already in the reset state.
        Assert.Same(_race.stateResetCar, _race.GetComponent<FSM>().GetCurrentState());
        Engine.Frames(20);
        // Project gives the car's distance from the circuit; under 1 means the car is back on the
        // line.
        Assert.True(_race.lapCounter.circuit.Project(_race.carUser.transform.position, out _, out _) < 1);

        DriveToTheEnd(_race, 40);
        LapCounter.TargetData _you = _race.lapCounter.GetTargetData(_race.carUser.transform);
        VehicleFeedback _coins = _race.carUser.GetComponent<VehicleFeedback>();
        Assert.Equal(0, _you.position);
        Assert.Contains("Results: 1st money 300 money2 2", log);
        SaveGame _save = Saved();
        // For a win: 100 saved, plus the 300 prize, plus every coin the car earned on the way.
        Assert.Equal(100 + 300 + _coins.nitroCoins + _coins.driftCoins + _coins.overtakeCoins, _save.money);
        Assert.True(_coins.overtakeCoins >= 3);
        Assert.Equal(2, _save.money2);
        Assert.Equal(1, _save.careerProgression.GetTierProgression(0).Get(Blackboard.ScenarioType.F1).raceSeriesStage);
        // Off the track on the results, the race stays ended.
        _race.carUser.transform.position += new Vector3(30, 0, 0);
        Engine.Frames(30);
        Assert.Same(_race.stateRaceEnd, _race.GetComponent<FSM>().GetCurrentState());

        // Past the tutorials, Next opens the prize machine over the results; closing it goes to the menu.
        Program.Run("tap Next");
        Assert.Contains(log, x => x.StartsWith("PopUp: PRIZE MACHINE"));
        Program.Run("tap OK");
        Engine.Frame();
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OffThePodiumTheLadderPaysOnlyCoinsAndRetryCostsFuel()
    {
        RaceState _race = Race("track_dirt_02", TierNode.ItemType.Race, 0, 4, "{\"tutorialInfo\":{\"mainTutorialState\":7},\"money\":100,\"gameConfig\":{\"controlType\":0}}");
        // At top speed 6 the player comes last of four, position 3 counted from 0, which pays no
        // prize and leaves raceSeriesStage at 0.
        DriveToTheEnd(_race, 6);
        VehicleFeedback _coins = _race.carUser.GetComponent<VehicleFeedback>();
        Assert.Equal(3, _race.lapCounter.GetTargetData(_race.carUser.transform).position);
        Assert.Contains("Results: 4th money 0 money2 0", log);
        SaveGame _save = Saved();
        Assert.Equal(100 + _coins.nitroCoins + _coins.driftCoins + _coins.overtakeCoins, _save.money);
        Assert.Equal(0, _save.careerProgression.GetTierProgression(0).Get(Blackboard.ScenarioType.DIRT).raceSeriesStage);
        // A race with no tutorial keeps the player's touch controls.
        Assert.Equal(SaveGame.GameConfig.ControlType.TOUCH, _save.gameConfig.controlType);
        Assert.Contains("design Lose_race:other_time:Category_00_:track_dirt_02_circuit0:Position = 3", GameAnalyticsSDK.GameAnalytics.events);

        // With no fuel, Retry only shows the out-of-fuel popup.
        Blackboard.Instance.gasMeter.units = 0;
        Program.Run("tap Retry");
        Assert.Contains("PopUp: You are out of fuel. Units: 0 [OK]", log);
        Program.Run("tap OK");
        // One unit lets Retry through; it spends that unit and loads the scene again, hence two
        // Scene lines in the log, the first from Race.
        Blackboard.Instance.gasMeter.units = 1;
        Program.Run("tap Retry");
        Engine.Frames(2);
        Assert.Equal(0, Blackboard.Instance.gasMeter.GetNumUnits());
        Assert.Equal(2, log.FindAll(x => x == "Scene: track_dirt_02").Count);
        Assert.NotSame(_race, Object.FindObjectOfType<RaceState>());
    }

    [Fact]
    public void BossSpeaksBeforeTheCountdownAndOnlyAWinRaisesBossStage()
    {
        // The win runs first, then the loss; each call to Race starts from a fresh folder, and log
        // is cleared at the end of each pass.
        foreach (bool _win in new[] { true, false })
        {
            RaceState _race = Race("Water_Track_1", TierNode.ItemType.Boss, 0, 2);
            Assert.Contains("PopUp: Zed: Think you can beat me? [OK]", log);
            // The boss popup holds the countdown until OK is tapped.
            Engine.Frames(5);
            Assert.DoesNotContain("Countdown: 3", log);
            Program.Run("tap OK");
            Assert.Contains("Countdown: 3", log);
            DriveToTheEnd(_race, _win ? 40 : 6);
            VehicleFeedback _coins = _race.carUser.GetComponent<VehicleFeedback>();
            SaveGame _save = Saved();
            // A win adds 1000 money and 10 money2 and raises bossStage to 1; a loss pays only the
            // coins.
            Assert.Equal(100 + (_win ? 1000 : 0) + _coins.nitroCoins + _coins.driftCoins + _coins.overtakeCoins, _save.money);
            Assert.Equal(_win ? 10 : 0, _save.money2);
            Assert.Equal(_win ? 1 : 0, _save.careerProgression.GetTierProgression(0).Get(Blackboard.ScenarioType.WATER).bossStage);
            // The Retry button shows only after a loss.
            Assert.Equal(!_win, _race.display.rankings.buttonRetry.gameObject.activeSelf);

            Program.Run("tap Next");
            Assert.Contains("PopUp: Zed: " + (_win ? "You beat me this time." : "Too slow!") + " [OK]", log);
            Assert.Equal(_win ? 1 : 0, Blackboard.Instance.saveGame.gachaFreeRounds);
            Program.Run("tap OK");
            Engine.Frame();
            Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
            log.Clear();
        }
    }

    [Theory]
    [InlineData(1, TierNode.ItemType.Race, "Tutorial:27:ShowResults_1", 4)]
    [InlineData(5, TierNode.ItemType.Boss, "Tutorial:95:ShowResults_3", 6)]
    public void ATutorialRacesResultsMoveTheSaveToTheNextStep(int _state, TierNode.ItemType _item, string _shown, int _next)
    {
        RaceState _race = Race("track_F1_01", _item, 0, 2, "{\"tutorialInfo\":{\"mainTutorialState\":" + _state + "}}");
        if (_item == TierNode.ItemType.Boss)
        {
            Program.Run("tap OK");
        }
        DriveToTheEnd(_race, 6);
        Assert.Contains("design " + _shown, GameAnalyticsSDK.GameAnalytics.events);
        Assert.Equal((SaveGame.TutorialInfo.MaintutorialState)_next, Saved().tutorialInfo.mainTutorialState);
    }

    [Fact]
    public void DailyRaceGivesARandomCarAndPaysTheHighestTiersReward()
    {
        RaceState _race = Race("track_F1_02", TierNode.ItemType.DailyRace, 0, 8,
            "{\"tutorialInfo\":{\"mainTutorialState\":7},\"money\":100,\"careerProgression\":{\"tiers\":[{\"locked\":false},{\"locked\":false}],\"dailyRacesInfo\":{\"dailyRaceIndex\":3}}}");
        // Each of engine, tires and aero is one of parts 7 to 9, far above the saved car's part 0.
        float _topSpeed = _race.carUser.GetComponent<SimpleCar>().topSpeed;
        // With top speed 10 + 30 × the part's share, the bounds come to 31.6 and 35.2, plus 0.01
        // each way.
        Assert.InRange(_topSpeed, 10 + 30 * 0.72f - 0.01f, 10 + 30 * 0.84f + 0.01f);
        DriveToTheEnd(_race, _topSpeed);
        int _place = _race.lapCounter.GetTargetData(_race.carUser.transform).position;
        VehicleFeedback _coins = _race.carUser.GetComponent<VehicleFeedback>();
        Assert.InRange(_place, 0, 2);
        // The reward is 800 divided by place + 1 in integers: 800 for first, 400 for second, 266
        // for third.
        Assert.Equal(100 + 800 / (_place + 1) + _coins.nitroCoins + _coins.driftCoins + _coins.overtakeCoins, Saved().money);
        Assert.Equal(1, Saved().gachaFreeRounds);

        Program.Run("tap Next");
        // After the day's daily race, Next says none are left.
        Assert.Contains("PopUp: Mechanic: No daily races left today. Come back tomorrow! [OK]", log);
    }
}
