using UnityEngine;

/// <summary>
/// Makes a car blink for a while after it was reset: visible turns off and on every interval.
/// </summary>
public class Flickering : MonoBehaviour
{
    public GameObject target;
    public float time;
    public float interval;
    public bool visible = true;
    private float nextToggle;

    public void Set(GameObject _target, float _duration, float _interval)
    {
        target = _target;
        time = _duration;
        interval = _interval;
        nextToggle = _interval;
    }

    void Update()
    {
        if (time <= 0)
        {
            visible = true;
            return;
        }
        time -= Time.deltaTime;
        nextToggle -= Time.deltaTime;
        if (nextToggle <= 0)
        {
            visible = !visible;
            nextToggle += interval;
        }
    }
}
