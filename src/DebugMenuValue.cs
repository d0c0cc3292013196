using UnityEngine;

/// <summary>
/// One value of the debug menu.
/// </summary>
public class DebugMenuValue : MonoBehaviour
{
    public float val;
}
