using UnityEngine;

/// <summary>
/// Makes a car blink for a while after it was reset.
/// </summary>
public class Flickering : MonoBehaviour
{
    public GameObject target;
    public float time;
    public float interval;

    public void Set(GameObject _target, float _duration, float _interval)
    {
        target = _target;
        time = _duration;
        interval = _interval;
    }
}
