// Stand-in for Unity's UnityEngine.Camera (no engine here, no rendering): keeps its settings; maps points by orthographicSize.
using System.Linq;

namespace UnityEngine;

public enum TransparencySortMode
{
    Default,
    Perspective,
    Orthographic
}

public sealed class Camera : Behaviour
{
    public TransparencySortMode transparencySortMode { get; set; }
    public bool orthographic { get; set; }
    public float orthographicSize { get; set; } = 5f;
    public float fieldOfView { get; set; } = 60f;
    public int cullingMask { get; set; } = -1;
    public float depth { get; set; }

    public static Camera main
    {
        get
        {
            var all = Engine.Found(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray();
            // With no enabled camera tagged MainCamera this returns any enabled camera; Unity
            // returns null.
            return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault();
        }
    }

    float Width => orthographicSize * 2f * Screen.width / Screen.height;

    public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);

    public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);

    /// <summary>
    /// Always maps orthographically and ignores the camera's rotation and orthographic flag, unlike
    /// Unity.
    /// </summary>
    public Vector3 WorldToViewportPoint(Vector3 p)
    {
        var d = p - transform.position;
        return new Vector3(0.5f + d.x / Width, 0.5f + d.y / (orthographicSize * 2f), d.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

    public Vector3 ScreenToWorldPoint(Vector3 p)
    {
        var v = ScreenToViewportPoint(p);
        return transform.position + new Vector3((v.x - 0.5f) * Width, (v.y - 0.5f) * orthographicSize * 2f, v.z);
    }
}
