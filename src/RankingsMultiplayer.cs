using UnityEngine;

/// <summary>
/// The match score under the results, with the players' names.
/// </summary>
public class RankingsMultiplayer : MonoBehaviour
{
    public void Set(Match _match)
    {
        string _score = "Score:";
        for (int i = 0; i < 2; i++)
        {
            Match.Player _player = _match.GetPlayer(i);
            _player.user.GetUserName(true, (string _name) => { _score += (i == 0 ? " " : " - ") + _name + " " + _player.score; });
        }
        Debug.Log(_score);
    }
}
