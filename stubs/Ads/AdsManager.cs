// Stand-in for the game's ad service (AdsManager): shows no ads.
using UnityEngine;

public static class AdsManager
{
    public static void Initialize() => Debug.Log("Ads: initialized (stand-in)");
}
