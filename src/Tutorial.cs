using UnityEngine;

/// <summary>
/// The overlay all tutorials share: it frames one target, blocks the rest of the screen and shows
/// the mechanic's popups.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public Collider blocker;
    public GameObject tutorialUIControl;
    public Camera tutorialCamera;
    public RectangleMarker marker;

    /// <summary>
    /// Frames the object on screen (a box around it), or clears the frame with nulls.
    /// </summary>
    public void SetTarget(Camera _camera, Component _target, GameObject _object)
    {
        marker.gameObject.SetActive(_object != null);
        if (_object != null)
        {
            Collider _collider = _object.GetComponent<Collider>();
            marker.SetBounds(_collider != null ? _collider.bounds : new Bounds(_object.transform.position, Vector3.one));
            Debug.Log("Tutorial: pointing at " + _object.name);
        }
    }

    public static void Enable(Transform _root)
    {
        foreach (BoundingBoxButton _button in _root.GetComponentsInChildren<BoundingBoxButton>(true))
        {
            _button.touchEnabled = true;
        }
    }

    public static void Disable(Transform _root)
    {
        foreach (BoundingBoxButton _button in _root.GetComponentsInChildren<BoundingBoxButton>(true))
        {
            _button.touchEnabled = false;
        }
    }

    public static void Disable(MenuBottomBar _bar, GameObject _except)
    {
        Disable(_bar.transform);
        Enable(_except.transform);
    }

    public void SetMenuCamera(MenuCameraController _controller, Transform _parent, string _layer)
    {
        _controller.transform.parent = _parent;
        _controller.transform.localRotation = Quaternion.identity;
        _controller.transform.localPosition = Vector3.forward * 300;
        _controller.gameObject.layer = LayerMask.NameToLayer(_layer);
    }

    public void ShowCharacterPopUp(CharacterPopUp.Character _character, string _text, TRN2PopUp.OnPopUpDismissed _onDismissed)
    {
        SetTarget(null, null, null);
        CharacterPopUp.ShowCharacterPopUp(_character, _text, _onDismissed, 10);
    }
}
