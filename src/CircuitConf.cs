using UnityEngine;

/// <summary>
/// One circuit of a race scene: its racing line and the AI lines, as points in driving order.
/// </summary>
public class CircuitConf : MonoBehaviour
{
    public Vector3[] circuit;
    public Vector3[][] iaPaths = new Vector3[0][];
}
