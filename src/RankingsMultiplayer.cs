using UnityEngine;

/// <summary>
/// The match score under the results.
/// </summary>
public class RankingsMultiplayer : MonoBehaviour
{
    public void Set(Match _match)
    {
        Debug.Log("Score: " + _match.GetPlayer(0).score + " - " + _match.GetPlayer(1).score);
    }
}
