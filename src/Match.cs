using System;

/// <summary>
/// A turn-based match between two players: each race holds a ghost per player.
/// </summary>
[Serializable]
public class Match
{
    public enum MatchState
    {
        RecordingRaceForOpponent,
        RaceAgainstOpponent,
        WatchingResults
    }

    [Serializable]
    public class Player
    {
        public User user = new User();
        public int score;
    }

    [Serializable]
    public class RaceData
    {
        public string scenario;
        public int circuitIdx;
        public string ghost0URL;
        public string ghost1URL;

        public RaceData()
        {
        }

        public RaceData(string _scenario, int _circuitIdx, string _ghost0, string _ghost1)
        {
            scenario = _scenario;
            circuitIdx = _circuitIdx;
            ghost0URL = _ghost0;
            ghost1URL = _ghost1;
        }

        public string GetGhost(int _playerIdx)
        {
            return _playerIdx == 0 ? ghost0URL : ghost1URL;
        }

        public void SetGhost(int _playerIdx, string _ghost)
        {
            if (_playerIdx == 0)
            {
                ghost0URL = _ghost;
            }
            else
            {
                ghost1URL = _ghost;
            }
        }
    }

    public string objectId;
    public Player[] players = { new Player(), new Player() };
    public int turn;
    public RaceData solvedRace = new RaceData();
    public RaceData onGoingRace = new RaceData();

    /// <summary>
    /// The turn of the player whose turn it is: racing the opponent's ghost when solvedRace holds
    /// only theirs; watching solvedRace's two ghosts once the opponent has also recorded the next
    /// race (onGoingRace); else recording a race for the opponent.
    /// </summary>
    public MatchState RaceState
    {
        get
        {
            bool _mine = !string.IsNullOrEmpty(solvedRace.GetGhost(turn));
            bool _theirs = !string.IsNullOrEmpty(solvedRace.GetGhost(1 - turn));
            if (_theirs && !_mine)
            {
                return MatchState.RaceAgainstOpponent;
            }
            if (_theirs && !string.IsNullOrEmpty(onGoingRace.GetGhost(1 - turn)))
            {
                return MatchState.WatchingResults;
            }
            return MatchState.RecordingRaceForOpponent;
        }
    }

    public Player GetPlayer(int _idx)
    {
        return players[_idx];
    }

    public string Encode()
    {
        return JsonFx.Json.JsonWriter.Serialize(this);
    }

    public static Match Decode(string _data)
    {
        return JsonFx.Json.JsonReader.Deserialize<Match>(_data);
    }
}
