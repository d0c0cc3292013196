using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class MultiplayerTests
{
    private List<string> log = new List<string>();

    /// <summary>
    /// As that player, Go on the career map's multiplayer node and run the frame that starts the
    /// match's race (one lap).
    /// </summary>
    private RaceState Turn(string _player)
    {
        System.Environment.SetEnvironmentVariable("GAME_PLAYER", _player);
        log.Clear();
        Program.Tap("Multiplayer");
        Program.Tap("Go");
        Engine.Frame();
        Blackboard.Instance.raceConfig.nLaps = 1;
        Engine.Frame();
        return Object.FindObjectOfType<RaceState>();
    }

    private static void Next()
    {
        Program.Tap("Next");
        Engine.Frames(2);
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
    }

    private static Match Stored()
    {
        return Match.Decode(MatchServer.GetMatches(MatchServer.SignIn("A"))[0]);
    }

    [Fact]
    public void ATurnOfEachStateRecordsRacesAndWatchesTheGhosts()
    {
        string _data = EngineCollection.Fresh();
        File.WriteAllText(_data + "/saveGame.json", "{\"tutorialInfo\":{\"mainTutorialState\":7},\"money\":100}");
        Engine.log = (string _line) => log.Add(_line);
        MatchServer.SignIn("B");
        SceneManager.LoadScene("main_menu");
        Engine.Frames(2);
        Program.Tap("career");

        // A records a race for B, and the turn goes to B.
        RaceTests.DriveToTheEnd(Turn("A"), 20);
        Next();
        Assert.Contains("Message: Record a race for B", log);
        Assert.Contains("Results: FINISHED", log);
        Match _match = Stored();
        Assert.Equal(1, _match.turn);
        Assert.Equal(Match.MatchState.RaceAgainstOpponent, _match.RaceState);
        Assert.Equal(4, Blackboard.Instance.multiplayerGasMeter.GetNumUnits());

        // B beats A's ghost on A's circuit: a point and the multiplayer reward.
        RaceState _race = Turn("B");
        Assert.Equal(_match.solvedRace.scenario, SceneManager.GetActiveScene().name);
        Assert.Contains("Message: Race against A", log);
        Assert.Equal("A", _race.lapCounter.targets[0].target.name);
        RaceTests.DriveToTheEnd(_race, 40);
        Assert.Contains("Results: YOU WIN money 500 money2 0", log);
        Assert.Contains("Score: A 0 - B 1", log);
        Assert.Equal(600, JsonFx.Json.JsonReader.Deserialize<SaveGame>(File.ReadAllText(_data + "/saveGame.json")).money);
        // Off the track after the end, the car is not reset: the results stay.
        _race.carUser.transform.position += new Vector3(30, 0, 0);
        Engine.Frames(30);
        Assert.Same(_race.stateRaceEnd, _race.GetComponent<FSM>().GetCurrentState());
        Next();

        // B's turn goes on: B records the next race for A.
        RaceTests.DriveToTheEnd(Turn("B"), 40);
        Next();
        Assert.Contains("Message: Record a race for A", log);
        Assert.Equal(0, Stored().turn);

        // A watches both ghosts of the first race; Skip ends it with A's result.
        _race = Turn("A");
        Assert.Contains("Message: Watch how the match went", log);
        Assert.Null(_race.carUser);
        Assert.Equal(2, _race.lapCounter.targets.Count);
        Engine.Frames(100);
        Program.Tap("Skip");
        Assert.Contains("Results: YOU LOSE money 0 money2 0", log);
        Next();
        _match = Stored();
        Assert.Equal(Match.MatchState.RaceAgainstOpponent, _match.RaceState);
        Assert.Null(_match.solvedRace.GetGhost(0));
    }

    [Fact]
    public void TheStateFollowsTheGhostsOfTheTurnsPlayerAndSurvivesEncoding()
    {
        EngineCollection.Fresh();
        Match _match = new Match();
        Assert.Equal(Match.MatchState.RecordingRaceForOpponent, _match.RaceState);
        _match.solvedRace.SetGhost(0, "a");
        _match.turn = 1;
        Assert.Equal(Match.MatchState.RaceAgainstOpponent, _match.RaceState);
        _match.solvedRace.SetGhost(1, "b");
        Assert.Equal(Match.MatchState.RecordingRaceForOpponent, _match.RaceState);
        _match.onGoingRace = new Match.RaceData("track_dirt_02", 1, null, "c");
        _match.turn = 0;
        _match.GetPlayer(1).score = 2;
        _match.GetPlayer(1).user.objectId = "id1";

        Match _copy = Match.Decode(_match.Encode());
        Assert.Equal(Match.MatchState.WatchingResults, _copy.RaceState);
        Assert.Equal("b", _copy.solvedRace.ghost1URL);
        Assert.Equal("track_dirt_02", _copy.onGoingRace.scenario);
        Assert.Equal(1, _copy.onGoingRace.circuitIdx);
        Assert.Equal(2, _copy.GetPlayer(1).score);
        Assert.Equal("id1", _copy.GetPlayer(1).user.objectId);
    }
}
