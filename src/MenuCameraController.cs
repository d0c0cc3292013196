using UnityEngine;

/// <summary>
/// The menu camera's controller, which the tutorials move under their own camera.
/// </summary>
public class MenuCameraController : MonoBehaviour
{
}
