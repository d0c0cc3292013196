/// <summary>
/// The prize machine shown over the results; closing it goes back to the main menu.
/// </summary>
public class Gacha2PopUp : TRN2PopUp
{
    public static void ShowGacha2PopUp()
    {
        Show<Gacha2PopUp>(LocalizationManager.getInstance().GetText("GACHA_TITLE") + " " + Blackboard.Instance.saveGame.gachaFreeRounds, "OK", new OnPopUpDismissed(() =>
        {
            SceneLoader.LoadScene("main_menu");
        }));
    }
}
