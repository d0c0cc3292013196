using UnityEngine;

/// <summary>
/// The results panel: the table, the end message with the money won, and its buttons.
/// </summary>
public class Rankings : MonoBehaviour
{
    public RaceResults raceResults;
    public RankingsMultiplayer rankingsMultiplayer;
    public BoundingBoxButton buttonMainMenu;
    public BoundingBoxButton buttonRetry;
    public BoundingBoxButton buttonNext;

    public void SetButtons(bool _showMainMenu, bool _showRetry, bool _showNext)
    {
        buttonMainMenu.gameObject.SetActive(_showMainMenu);
        buttonRetry.gameObject.SetActive(_showRetry);
        buttonNext.gameObject.SetActive(_showNext);
    }

    public void StartMessageEndAnimation(int _place, Transform _target, int _money, int _money2, bool _showMoney)
    {
        StartMessageEndAnimation("PLACE_" + _place, _target, _money, _money2, _showMoney);
    }

    /// <summary>
    /// Shows the panel with the message (a text key or a text) and, when asked, the money won.
    /// </summary>
    public void StartMessageEndAnimation(string _message, Transform _target, int _money, int _money2, bool _showMoney)
    {
        gameObject.SetActive(true);
        Debug.Log("Results: " + LocalizationManager.getInstance().GetText(_message) + (_showMoney ? " money " + _money + " money2 " + _money2 : string.Empty));
    }
}
