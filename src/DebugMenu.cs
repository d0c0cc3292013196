using UnityEngine;

/// <summary>
/// The debug race menu: the player's and the CPUs' specs and the handicap values, then Go. It shows
/// its values when it opens.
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

    void OnEnable()
    {
        string _text = "Debug menu:";
        foreach (DebugMenuValue _value in GetComponentsInChildren<DebugMenuValue>())
        {
            _text += " " + _value.name + " " + _value.val;
        }
        Debug.Log(_text + " [" + goButton.name + "]");
    }
}
