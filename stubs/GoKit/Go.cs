// Stand-in for GoKit's Go and GoUpdateType (no tweens here): only the default update type the game sets.
using UnityEngine;

public enum GoUpdateType
{
    Update,
    LateUpdate,
    FixedUpdate,
    TimeScaleIndependentUpdate
}

public class Go : MonoBehaviour
{
    public static GoUpdateType defaultUpdateType;
}
