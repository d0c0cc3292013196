using System;

/// <summary>
/// The build type comes from the GAME_BUILD setting (F1, Dirt, Boat or OnDemand), F1 by default.
/// </summary>
public class BuildManager
{
    private static BuildManager instance = new BuildManager();
    public static BuildManager Instance
    {
        get
        {
            return instance;
        }
    }

    public TypeBuild GetTypeBuild()
    {
        TypeBuild _type;
        Enum.TryParse(Environment.GetEnvironmentVariable("GAME_BUILD"), out _type);
        return _type;
    }

    /// <summary>
    /// The build's offset from the first menu tutorial state: F1 0, Dirt 1, Boat 2.
    /// </summary>
    public int GetIntBuild()
    {
        return (int)GetTypeBuild();
    }
}
