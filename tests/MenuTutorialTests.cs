/*
 * Runs the main-menu tutorial from saves at tutorial states 1 to 7, tapping buttons by name and
 * checking the logged pop-up lines, the menu's state machine, the save and the numbers of the
 * analytics events. Menu starts each test and captures every log line into log. xUnit makes a new
 * instance for each test, so log and data never carry over between tests.
 */
using System;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class MenuTutorialTests
{
    private string log;
    private string data;

    /// <summary>
    /// Opens the main menu on a save at that tutorial state, on that build, and runs the frame the
    /// tutorials set the menu up in.
    /// </summary>
    private MenuState2 Menu(int _state, string _build = null)
    {
        data = EngineCollection.Fresh();
        // Set after Fresh, which clears GAME_BUILD; null leaves it unset, the F1 row of the
        // theory.
        Environment.SetEnvironmentVariable("GAME_BUILD", _build);
        File.WriteAllText(data + "/saveGame.json", "{\"tutorialInfo\":{\"mainTutorialState\":" + _state + "}}");
        log = string.Empty;
        Engine.log = (string _line) => { log += _line + "\n"; };
        SceneManager.LoadScene("main_menu");
        Engine.Frames(3);
        return UnityEngine.Object.FindObjectOfType<MenuState2>();
    }

    private static void Taps(params string[] _names)
    {
        foreach (string _name in _names)
        {
            // "frame" runs a frame instead of a tap, so a button of that name cannot be tapped
            // here.
            if (_name == "frame")
            {
                Engine.Frame();
            }
            else
            {
                Program.Tap(_name);
            }
        }
    }

    private static void AssertEvents(int _first, int _last)
    {
        // Takes the number after the first ':' of each event, keeps those in range, and needs
        // exactly the run in order: (12, 19) needs 12, 13 up to 19 once each, while events outside
        // are ignored; an event without ':' or a number there throws.
        Assert.Equal(Enumerable.Range(_first, _last - _first + 1), GameAnalytics.events.Select((string _event) => int.Parse(_event.Split(':')[1])).Where((int _n) => _n >= _first && _n <= _last));
    }

    [Theory]
    [InlineData(null, 1, "F1Race", "Try the F1 series.", "track_F1_")]
    [InlineData("Dirt", 2, "OffroadRace", "Your off-road car is ready.", "track_dirt_")]
    [InlineData("Boat", 3, "BoatRace", "Your boat is ready.", "Water_Track_")]
    public void SeriesStepLeadsFromCareerToTheBuildsOneRaceAndGo(string _build, int _state, string _race, string _text, string _scene)
    {
        MenuState2 _menu = Menu(_state, _build);
        Assert.Contains("PopUp: Mechanic: Time for a real event. Open the career map. [OK]", log);
        // Tapping workshop during this step leaves the main menu current.
        Taps("OK", "workshop");
        Assert.Same(_menu.stateMainMenu, _menu.fsm.GetCurrentState());
        Taps("career", "OK", "frame");
        Assert.Contains("PopUp: Mechanic: " + _text, log);
        // The first tier node holds only the build's own series race button.
        Assert.Equal(new[] { _race }, _menu.stateCareer.careerMap.tierNodes[0].GetComponentsInChildren<BoundingBoxButton>().Select((BoundingBoxButton _b) => _b.name));
        Taps(_race, "Go", "frame");
        Assert.Contains("Tutorial: pointing at Go", log);
        Assert.StartsWith(_scene, SceneManager.GetActiveScene().name);
        AssertEvents(12, 19);
    }

    [Fact]
    public void ShopStepBuysAChassisAndADecalThenRacesTheBossEasier()
    {
        MenuState2 _menu = Menu(5);
        SaveGame _save = Blackboard.Instance.saveGame;
        Taps("OK", "career", "workshop");
        Assert.Same(_menu.stateWorkshop, _menu.fsm.GetCurrentState());
        // Money reads 1000 before Buy and 0 after, so the chassis takes all of it.
        Taps("frame", "chassis", "frame", "chassis1", "OK");
        Assert.Equal(1000, _save.money);
        Taps("Buy", "OK", "Back", "OK", "customize", "frame", "decal", "frame", "OK");
        Assert.Equal(0, _save.money);
        Assert.Equal(1, _save.vehiclePartsStatus.Get(Blackboard.ScenarioType.F1, "chassis", 1).level);
        Assert.Equal(0, _save.selectedPart.GetParts(Blackboard.ScenarioType.F1)["chassis"]);
        Assert.Equal(10, _save.money2);
        // Three decals are offered: 1, 2 and 27.
        Assert.Equal(new[] { "decal1", "decal2", "decal27" }, _menu.stateWorkshopParts.options.GetComponentsInChildren<BoundingBoxButton>().Select((BoundingBoxButton _b) => _b.name));
        // Buy2 pays decal 2 with all 10 money2.
        Taps("decal2", "Buy2", "OK", "Back", "Back", "Back", "frame");
        Assert.Equal(0, _save.money2);
        Assert.Equal(1, _save.vehiclePartsStatus.Get(Blackboard.ScenarioType.F1, "decal", 2).level);
        Assert.Same(_menu.stateMainMenu, _menu.fsm.GetCurrentState());
        // After the shop steps the boss race has offset and hard path offset -6, with two cars.
        Taps("career", "frame", "F1Boss", "Go");
        Assert.Equal(-6f, Blackboard.Instance.raceConfig.handicapSettings.handicapOffset);
        Assert.Equal(-6f, Blackboard.Instance.raceConfig.handicapSettings.hardPathOffset);
        Assert.Equal(2, Blackboard.Instance.raceConfig.nCars);
        AssertEvents(56, 87);
    }

    [Fact]
    public void EndStepShowsTwoPopUpsAndSavesTheNextState()
    {
        Menu(6);
        Taps("OK", "frame", "OK");
        Assert.Contains("You know everything now. [OK]", log);
        Assert.Contains("Win races, beat bosses and unlock the next tiers! [OK]", log);
        AssertEvents(100, 103);
        // Reads the file rather than the Blackboard, so the Done state must have been written to
        // disk.
        SaveGame _saved = JsonFx.Json.JsonReader.Deserialize<SaveGame>(File.ReadAllText(data + "/saveGame.json"));
        Assert.Equal(SaveGame.TutorialInfo.MaintutorialState.Done, _saved.tutorialInfo.mainTutorialState);
    }

    [Fact]
    public void PastTheTutorialsEveryStepRemovesItselfAndTheEarnMoneyStepNeverPlays()
    {
        // State 7: no tutorial component is left after setup, career opens directly, and no
        // analytics event is sent.
        MenuState2 _menu = Menu(7);
        Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialEarnMoney>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialShop>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<Tutorial>());
        Taps("career");
        Assert.Same(_menu.stateCareer, _menu.fsm.GetCurrentState());
        Assert.Empty(GameAnalytics.events);
    }
}
