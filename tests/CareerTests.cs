/*
 * Drives the career map of the main menu end to end: each test builds a save through Career, taps
 * buttons by name with Program.Tap, then reads back the active scene, the Blackboard race config,
 * the save and the menu's state machine. A load asked for by a tap only takes effect on a frame,
 * so Scene runs one before reading the scene name. Log captures what a tap prints, such as a
 * pop-up with its buttons in brackets. Every save carries tutorial state 7, and only the first
 * category of tier 1 gets a stage.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Joins the non-parallel "Engine" collection, so no other engine test runs alongside these.
/// </summary>
[Collection("Engine")]
public class CareerTests
{
    /// <summary>
    /// Tutorial state 7 is the one under which the tutorial tests find no tutorial step left in the
    /// menu.
    /// </summary>
    private const string PastTutorials = "\"tutorialInfo\":{\"mainTutorialState\":7}";

    /// <summary>
    /// Opens the career map of the main menu on that save (F1 stage reached given) and settings
    /// (name, value, ...), as a tap would.
    /// </summary>
    private static MenuState2 Career(int _f1Stage, string _more = "", params string[] _settings)
    {
        // Fresh clears GAME_DEBUG_BUILD and GAME_BUILD, so the settings must be set after it or
        // they would be wiped.
        string _data = EngineCollection.Fresh();
        // Settings come as name, value pairs; an odd count makes the last name read past the array
        // and throw.
        for (int i = 0; i < _settings.Length; i += 2)
        {
            Environment.SetEnvironmentVariable(_settings[i], _settings[i + 1]);
        }
        // Example: Career(0, ",\"gasMeter\":{\"units\":0}") gives tier 1 unlocked, F1 stage 0, two
        // empty categories and the gas meter at 0; _more is spliced inside the outer braces, so it
        // must start with a comma.
        File.WriteAllText(_data + "/saveGame.json", "{" + PastTutorials + ",\"careerProgression\":{\"tiers\":[{\"locked\":false,\"categories\":[{\"raceSeriesStage\":" + _f1Stage + "},{},{}]}]}" + _more + "}");
        SceneManager.LoadScene("main_menu");
        // The first frame applies the pending load; the second runs the new scene before the tap.
        Engine.Frames(2);
        Program.Tap("career");
        return UnityEngine.Object.FindObjectOfType<MenuState2>();
    }

    private static string Scene()
    {
        // Without this frame the name would still be the scene before the load a tap asked for.
        Engine.Frame();
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void GoOnAReachedStageSpendsFuelLoadsTheStageAndComesBackToTheMap()
    {
        // F1 stage 0: tier 1, the F1 series, and a car good enough that no speed warning shows.
        MenuState2 _menu = Career(0);
        Assert.Equal("TIER 1", _menu.stateCareer.tierText.GetText());
        Assert.Equal("F1 SERIES", _menu.stateCareer.raceTitleTxt.GetText());
        Assert.False(_menu.stateCareer.warningSpeed.activeInHierarchy);

        Program.Tap("Go");
        Blackboard.RaceConfig _config = Blackboard.Instance.raceConfig;
        Assert.Equal("track_F1_01", Scene());
        // The weaker-car test reads 5 units after a cancelled Go, so this Go spent one.
        Assert.Equal(4, Blackboard.Instance.gasMeter.GetNumUnits());
        Assert.Equal(3, _config.nLaps);
        Assert.Equal(6, _config.nCars);
        // Only the range 0 to 1 is fixed for the circuit index.
        Assert.InRange(_config.circuitIdx, 0, 1);
        Assert.Equal(0.3f, _config.cpuSettings.speed);
        Assert.False(_config.careerSettings.ignoreCareerSettings);

        // One frame applies the load so the new MenuState2 can be found; a second runs it before
        // checking it reopened on the career map.
        SceneManager.LoadScene("main_menu");
        Engine.Frame();
        _menu = UnityEngine.Object.FindObjectOfType<MenuState2>();
        Engine.Frame();
        Assert.Same(_menu.stateCareer, _menu.fsm.GetCurrentState());
    }

    [Fact]
    public void AWeakerCarIsWarnedAndAskedAndImproveOpensTheBestNextPart()
    {
        // F1 stage 1: stage 2 of 3 is selected, the car is weaker than that race, so the speed
        // warning shows and target CPU is 4.
        MenuState2 _menu = Career(1);
        Assert.Equal("STAGE 2/3", _menu.stateCareer.trackSelector.stageText.GetText());
        Assert.True(_menu.stateCareer.warningSpeed.activeInHierarchy);
        Assert.Equal(4, Blackboard.Instance.raceConfig.handicapSettings.targetCPU);

        // A career whose offroad series has a single race, as a downloaded one may, opens on it.
        CareerDef.TierRaces _offroad = Blackboard.Instance.careerDef.tier[0].tierRaces[1];
        // The stage count comes from the career definition: with one offroad race left the
        // selector reads 1/1.
        _offroad.ladderRaces.races = new[] { _offroad.ladderRaces.races[0] };
        Program.Tap("OffroadRace");
        Assert.Equal("STAGE 1/1", _menu.stateCareer.trackSelector.stageText.GetText());
        Program.Tap("F1Race");

        // Stage 3 is beyond the reached stage, so the tap leaves index 1 (stage 2) selected.
        Program.Tap("Stage3");
        Assert.Equal(1, _menu.stateCareer.trackSelector.selectedStage);
        // Stage 1, which the car matches: no warning, target CPU 0 and handicap offset -5.
        Program.Tap("Stage1");
        Assert.False(_menu.stateCareer.warningSpeed.activeInHierarchy);
        Assert.Equal(0, Blackboard.Instance.raceConfig.handicapSettings.targetCPU);
        Assert.Equal(-5f, Blackboard.Instance.raceConfig.handicapSettings.handicapOffset, 3);

        Program.Tap("Stage2");
        // Back on stage 2, Go asks before racing; Log catches the pop-up line with its three
        // buttons.
        Assert.Contains("[Improve] [Race] [Cancel]", Log(() => Program.Tap("Go")));
        // Cancel loads nothing and spends no fuel, which stays at 5.
        Program.Tap("Cancel");
        Assert.Equal("main_menu", Scene());
        Assert.Equal(5, Blackboard.Instance.gasMeter.GetNumUnits());
        Program.Tap("Go");
        // Improve opens the workshop parts on the engine, the second item.
        Program.Tap("Improve");
        Assert.Same(_menu.stateWorkshopParts, _menu.fsm.GetCurrentState());
        Assert.Equal("engine", _menu.stateWorkshopParts.items[1].area);
        Assert.Equal(1, _menu.stateWorkshopParts.selected);
        Program.Tap("Back");
        Program.Tap("Back");
        Assert.Same(_menu.stateMainMenu, _menu.fsm.GetCurrentState());
    }

    [Fact]
    public void WithoutFuelGoOnlyShowsTheFuelPopUp()
    {
        // The save holds an empty gas meter.
        Career(0, ",\"gasMeter\":{\"units\":0}");
        Assert.Contains("Units: 0", Log(() => Program.Tap("Go")));
        Assert.Equal("main_menu", Scene());
    }

    [Fact]
    public void BossGoRacesTheNamedBossWithTwoCars()
    {
        MenuState2 _menu = Career(0);
        // The boss race asks before racing, so Go is followed by Race; it loads the third F1 track
        // with two cars, the rival named Max.
        Program.Tap("F1Boss");
        Assert.Equal("F1 BOSS 1/2", _menu.stateCareer.raceTitleTxt.GetText());
        Program.Tap("Go");
        Program.Tap("Race");
        Assert.Equal("track_F1_03", Scene());
        Assert.Equal(2, Blackboard.Instance.raceConfig.nCars);
        Assert.Equal("Max", Blackboard.Instance.raceConfig.CPUCars[0].name);
    }

    [Fact]
    public void DailyGoCountsTheRaceAndLoadsARandomCircuitWithEightCars()
    {
        Career(0);
        Program.Tap("DailyRace");
        Program.Tap("Go");
        // Any of the three series may be drawn, so only the prefix is checked.
        Assert.Matches("^(track_F1|track_dirt|Water_Track)_", Scene());
        Assert.Equal(8, Blackboard.Instance.raceConfig.nCars);
        Assert.Equal(1, Blackboard.Instance.saveGame.careerProgression.dailyRacesInfo.GetRaceIndex());
    }

    [Fact]
    public void SimulatePaysAndAdvancesOnlyARaceTheCarMatches()
    {
        // The debug build setting is on for the Simulate button.
        MenuState2 _menu = Career(0, "", "GAME_DEBUG_BUILD", "1");
        // Simulating the reached stage 0 pays 300 money and 2 money2 and moves F1 to stage 1,
        // shown as STAGE 2/3.
        Program.Tap("Simulate");
        SaveGame _save = Blackboard.Instance.saveGame;
        Assert.Equal(300, _save.money);
        Assert.Equal(2, _save.money2);
        Assert.Equal(1, _save.careerProgression.GetTierProgression(0).Get(Blackboard.ScenarioType.F1).raceSeriesStage);
        Assert.Equal("STAGE 2/3", _menu.stateCareer.trackSelector.stageText.GetText());

        // Stage 2 is one the car does not match: no pay and no advance, yet fuel is 3, so from 5
        // each Simulate spent a unit.
        Program.Tap("Simulate");
        Assert.Equal(300, _save.money);
        Assert.Equal(1, _save.careerProgression.GetTierProgression(0).Get(Blackboard.ScenarioType.F1).raceSeriesStage);
        Assert.Equal(3, _save.gasMeter.GetNumUnits());
    }

    [Fact]
    public void OnDemandBuildsQuarterTheRivalsHandling()
    {
        // OnDemand build at F1 stage 1: speed warning on, handling warning off (activeSelf, each
        // object's own flag).
        MenuState2 _menu = Career(1, "", "GAME_BUILD", "OnDemand");
        Assert.True(_menu.stateCareer.warningSpeed.activeSelf);
        Assert.False(_menu.stateCareer.warningHandling.activeSelf);
    }

    /// <summary>
    /// Collects each line the engine logs while _action runs, one per line; the previous logger is
    /// put back only when _action returns normally.
    /// </summary>
    private static string Log(Action _action)
    {
        string _lines = string.Empty;
        Action<string> _log = Engine.log;
        Engine.log = (string _line) => { _lines += _line + "\n"; };
        _action();
        Engine.log = _log;
        return _lines;
    }
}
