/// <summary>
/// Which flavour of the game this build is: its tutorial race and first menu tutorial follow it.
/// </summary>
public enum TypeBuild
{
    F1 = 0,
    Dirt = 1,
    Boat = 2,
    OnDemand = 3
}
