using System;

/// <summary>
/// The turn-based multiplayer screen: it takes the player's match whose turn it is, or opens one,
/// and loads its race.
/// </summary>
[Serializable]
public class StateAssynchMultiplayer : MainMenuState
{
}
