using UnityEngine;

/// <summary>
/// Counts 3, 2, 1 from the moment its object is activated.
/// </summary>
public class Countdown : MonoBehaviour
{
    public float length = 3;
    private float time;

    void OnEnable()
    {
        time = length;
    }

    void Update()
    {
        time -= Time.deltaTime;
    }

    public bool Done()
    {
        return time <= 0;
    }
}
