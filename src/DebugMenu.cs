using UnityEngine;

/// <summary>
/// The debug race menu: the player's and the CPUs' specs and the handicap values, then Go.
/// </summary>
public class DebugMenu : MonoBehaviour
{
    public BoundingBoxButton goButton;
    public DebugMenuValue speed;
    public DebugMenuValue acceleration;
    public DebugMenuValue handling;
    public DebugMenuValue CPUspeed;
    public DebugMenuValue CPUacceleration;
    public DebugMenuValue CPUhandling;
    public DebugMenuValue offset;
    public DebugMenuValue hardPathOffset;
    public DebugMenuValue minHandicap;
    public DebugMenuValue maxHandicap;
}
