using System;

/// <summary>
/// The turn-based multiplayer screen: signs the player in, takes their match whose turn it is, or
/// opens one against another known user, and loads its race (a new race is recorded on a random
/// stage). A turn costs a unit of the multiplayer fuel.
/// </summary>
[Serializable]
public class StateAssynchMultiplayer : MainMenuState
{
    public override void Enter()
    {
        GasMeter _gasMeter = Blackboard.Instance.multiplayerGasMeter;
        if (_gasMeter.GetNumUnits() == 0)
        {
            CharacterPopUp.ShowFuelPopUp(_gasMeter, () => { ChangeState(owner.stateCareer); });
            return;
        }

        User _user = new User();
        _user.userName = MatchServer.player;
        _user.objectId = MatchServer.SignIn(_user.userName);
        Match _match = null;
        foreach (string _data in MatchServer.GetMatches(_user.objectId))
        {
            Match _candidate = Match.Decode(_data);
            if (_match == null && _candidate.GetPlayer(_candidate.turn).user.objectId == _user.objectId)
            {
                _match = _candidate;
            }
        }
        if (_match == null)
        {
            string _opponent = MatchServer.FindOpponent(_user.objectId);
            if (_opponent == null)
            {
                TRN2Utils.ShowInfoPopUp("ASSYNCH_NO_OPPONENT", () => { ChangeState(owner.stateCareer); });
                return;
            }
            _match = new Match();
            _match.objectId = MatchServer.OpenMatch(_user.objectId, _opponent);
            _match.GetPlayer(0).user = _user;
            _match.GetPlayer(1).user.objectId = _opponent;
            MatchServer.StoreMatch(_match.objectId, _match.Encode());
        }

        _gasMeter.Consume();
        Blackboard.Instance.Save();
        Blackboard.Instance.assynchMatchInfo.match = _match;
        Blackboard.Instance.assynchMatchInfo.user = _user;
        Blackboard.Instance.raceConfig.Set(_match.solvedRace.circuitIdx, false, 3, 1, Blackboard.GameMode.VsAsynch);
        MenuState2.jumpToMap = true;
        if (_match.RaceState == Match.MatchState.RecordingRaceForOpponent)
        {
            TRN2Utils.LoadRandomCircuit();
        }
        else
        {
            SceneLoader.LoadScene(_match.solvedRace.scenario);
        }
    }
}
