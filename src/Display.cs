/*
 * Holds the race screen's parts and applies settings to them, keeping the chosen control type and
 * wheel layout in its own fields. SetTarget points both this screen and its race camera at the
 * followed car. Markers are created on demand, and the asynchronous multiplayer message is shown
 * or hidden on request.
 */
using UnityEngine;

/// <summary>
/// The race's screen: camera, HUD, countdown, results and top bar, following one car.
/// </summary>
public class Display : MonoBehaviour
{
    public Transform target;
    public RaceCamera raceCamera;
    public Camera camera2D;
    public Hud hud;
    public HudWatchRaceResults hudWatchRaceResults;
    public Countdown countdown;
    public Rankings rankings;
    public TopBar topBar;
    public CarMarker[] ghostMarkers = new CarMarker[2];
    public BravoText assynchMessage;
    public SaveGame.GameConfig.ControlType controlType;
    public SaveGame.GameConfig.WheelPosition wheelPosition;
    public SaveGame.GameConfig.WheelSize wheelSize;

    public void SetTarget(Transform _target)
    {
        target = _target;
        raceCamera.target = _target;
    }

    /// <summary>
    /// The steering wheel is on screen only for touch control.
    /// </summary>
    public void SetControl(SaveGame.GameConfig.ControlType _controlType)
    {
        controlType = _controlType;
        hud.wheel.gameObject.SetActive(_controlType == SaveGame.GameConfig.ControlType.TOUCH);
    }

    public void SetWheel(SaveGame.GameConfig.WheelPosition _position, SaveGame.GameConfig.WheelSize _size)
    {
        wheelPosition = _position;
        wheelSize = _size;
        // Left puts the wheel at x -1 and any other position at x 1, and y is -0.5 either way.
        hud.wheel.transform.localPosition = new Vector3(_position == SaveGame.GameConfig.WheelPosition.Left ? -1 : 1, -0.5f, 0);
        // Big scales the wheel by 1.5, and any other size keeps a scale of 1.
        hud.wheel.transform.localScale = Vector3.one * (_size == SaveGame.GameConfig.WheelSize.Big ? 1.5f : 1);
    }

    public CarMarker CreateCarMarker(Transform _target, string _label, Color _color)
    {
        // Each marker is a new GameObject with no parent, named "Marker " plus its label, and it
        // is returned to the caller.
        CarMarker _marker = new GameObject("Marker " + _label).AddComponent<CarMarker>();
        _marker.target = _target;
        _marker.label = _label;
        _marker.color = _color;
        return _marker;
    }

    public void ShowAssynchMultiplayerMessage(string _message)
    {
        // The text is set before the object is activated, so the message appears with its new
        // text.
        assynchMessage.SetText(_message);
        assynchMessage.gameObject.SetActive(true);
        Debug.Log("Message: " + _message);
    }

    public void HideAssynchMultiplayerMessage()
    {
        assynchMessage.gameObject.SetActive(false);
    }
}
