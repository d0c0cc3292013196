using UnityEngine;

/// <summary>
/// The bar at the bottom of the menu screens.
/// </summary>
public class BarBottom : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
