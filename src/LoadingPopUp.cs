/// <summary>
/// A popup with no buttons that stays until it is dismissed.
/// </summary>
public class LoadingPopUp : TRN2PopUp
{
    public void Dismiss(OnPopUpDismissed _onDismissed)
    {
        Destroy(gameObject);
        _onDismissed();
    }
}
