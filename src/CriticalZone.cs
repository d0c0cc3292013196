/*
 * Times how long an object named "You" stays inside this trigger box. When it leaves, the stay is
 * classed as critical or dead by two thresholds, the matching counter in criticalData goes up, and
 * the record goes to CriticalZoneManager. OnTriggerStay adds up the time and OnTriggerExit judges
 * the stay and resets the timer. The editor gizmo colour shows the last verdict.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CriticalZone : MonoBehaviour
{
    private static CriticalZone instance;
    public static CriticalZone Instance {
        get {
            return instance;
        }
    }

    public Color colorZone = Color.blue;
    public Color colorZoneDetected = Color.yellow;
    public Color colorMaxCriticalState = Color.red;
    public string tagZone = string.Empty;
    public bool drawGizmo = true;
    /// <summary>
    /// Bounds in seconds: a stay of at least this value and under maxcriticalTimeToSendEvent counts
    /// as critical, and from the max upward it counts as dead. With the defaults, 3 s is critical,
    /// 7.5 s is dead and 2 s is neither.
    /// </summary>
    public float criticalTimeToSendEvent = 2.5f;
    public float maxcriticalTimeToSendEvent = 7f;
    public CriticalZoneData criticalData;

    private BoxCollider _boxCollider;
    private Color _currentColor;
    private bool _isInsideCriticalZone;
    public float timeStaged = 0;
    public int countPasses = 0;
    public int countCriticalPasses = 0;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this.gameObject.GetComponent<CriticalZone>();
        }
    }

    private void Start()
    {
        // Forcing the collider to be a trigger makes the physics engine send OnTriggerStay and
        // OnTriggerExit instead of resolving collisions.
        this.GetComponent<BoxCollider>().isTrigger = true;
        this._currentColor = this.colorZone;
        // The GameObject's name becomes the key CriticalZoneManager uses to replace this zone's
        // earlier record.
        this.criticalData.name = gameObject.name;
    }

    private void OnDrawGizmos()
    {
        if (this.drawGizmo)
        {
            this.DrawCriticalZone();
        }
    }


    private void OnTriggerStay(Collider pl)
    {
        if (pl.name == "You")
        {
            _isInsideCriticalZone = true;
            // This runs from a physics callback, where Time.deltaTime is the fixed timestep, so
            // timeStaged sums to roughly the seconds spent inside.
            Chroronometer();
        }
    }

    private void OnTriggerExit(Collider pl)
    {
        if (pl.name == "You")
        {
            _isInsideCriticalZone = false;

            if (timeStaged >= criticalTimeToSendEvent && timeStaged < maxcriticalTimeToSendEvent)
            {
                criticalData.criticalCounter++;
                CriticalZoneManager.Instance.SaveCriticalData(criticalData);
                _currentColor = colorZoneDetected;
            }
            else if(timeStaged >= maxcriticalTimeToSendEvent)
            {
                criticalData.deadCounter++;
                CriticalZoneManager.Instance.SaveCriticalData(criticalData);
                _currentColor = colorMaxCriticalState;
            }
            else
            {
                _currentColor = colorZone;
            }
            // Resetting here measures each pass on its own instead of adding it to earlier visits.
            timeStaged = 0;
        }
    }

    protected void DrawCriticalZone()
    {
        if (this._boxCollider == null)
        {
            this._boxCollider = this.GetComponent<BoxCollider>();
        }

        // While the player is inside, the colour is overwritten on every draw and stays at
        // colorZoneDetected until OnTriggerExit picks a verdict colour.
        if (this._isInsideCriticalZone)
        {
            this._currentColor = this.colorZoneDetected;
        }

        Gizmos.color = this._currentColor;
        // Drawing through the local-to-world matrix makes the collider's local center and size
        // follow the transform's position, rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(_boxCollider.center, _boxCollider.size);
    }

    protected void Chroronometer()
    {
        timeStaged += Time.deltaTime;
    }
}
