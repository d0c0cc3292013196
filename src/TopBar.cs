using UnityEngine;

/// <summary>
/// The bar with the player's money.
/// </summary>
public class TopBar : MonoBehaviour
{
    public BoundingBoxButton moneyButton;
    public BoundingBoxButton money2Button;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
