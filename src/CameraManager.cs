using UnityEngine;

/// <summary>
/// The menu camera rig: it moves to a target camera's pose.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public Camera target;

    public void MoveToTarget(Camera _target, float _time)
    {
        target = _target;
        transform.position = _target.transform.position;
        transform.rotation = _target.transform.rotation;
    }
}
