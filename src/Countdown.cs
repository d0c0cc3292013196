using UnityEngine;

/// <summary>
/// Counts 3, 2, 1 from the moment its object is activated, shows GO for a second, then hides.
/// </summary>
public class Countdown : MonoBehaviour
{
    public float length = 3;
    private float time;

    void OnEnable()
    {
        time = length;
        Debug.Log("Countdown: " + Mathf.CeilToInt(time));
    }

    void Update()
    {
        int _shown = Mathf.CeilToInt(time);
        time -= Time.deltaTime;
        if (_shown > 0 && Mathf.CeilToInt(time) != _shown)
        {
            Debug.Log("Countdown: " + (time > 0 ? Mathf.CeilToInt(time).ToString() : "GO"));
        }
        if (time <= -1)
        {
            gameObject.SetActive(false);
        }
    }

    public bool Done()
    {
        return time <= 0;
    }
}
