/// <summary>
/// The popup that compares one spec of the player's car with the CPU's.
/// </summary>
public class CharacterPopUpSpec : TRN2PopUp
{
    public enum Spec
    {
        Speed,
        Acceleration,
        Handling
    }
}
