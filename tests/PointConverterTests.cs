/*
 * Checks that a click spawns the pointer's marker instances just above and right of the click, and
 * that they then fly to the destination point and hide. Setting animationSpeed to 0 holds the
 * markers where the click put them, so Markers can check their place; restoring it lets them move.
 * Markers gathers the active children of the converter's parent that are named after the pointer's
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class PointConverterTests
{
    [Fact]
    public void ClickPlacesMarkersNearItThatFlyToTheDestinationAndHide()
    {
        EngineCollection.Fresh();
        SceneManager.LoadScene("point_converter");
        Engine.Frames(2);
        PointConverter _converter = Object.FindObjectOfType<PointConverter>();
        PointConverter.PointerData _pointer = _converter.pointer;
        float _speed = _pointer.animationSpeed;
        // Held still for a look at where the click puts them.
        _pointer.animationSpeed = 0;
        Input.mousePosition = new Vector3(300, 200, 0);
        _converter.ClickedPoint();

        // The click, measured from the canvas centre: the markers lie within two sibling
        // distances above and right of it.
        List<Transform> _markers = Markers(_converter, new Vector2(300 - Screen.width / 2, 200 - Screen.height / 2));

        _pointer.animationSpeed = _speed;
        Engine.Frames(2);
        Assert.True(_markers.TrueForAll(m => m.gameObject.activeSelf && m.position != _pointer.destinationPoint.position));
        // Two frames after the speed is restored the markers are still on their way; ten more
        // frames bring each one onto the destination, hidden.
        Engine.Frames(10);
        Assert.True(_markers.TrueForAll(m => !m.gameObject.activeSelf && m.position == _pointer.destinationPoint.position));

        // Around a world transform, the markers lie by its place on the screen.
        _pointer.animationSpeed = 0;
        Transform _birth = new GameObject("Birth").transform;
        _birth.position = _converter.camera.transform.position + new Vector3(2, 1, 0);
        _converter.ClickedPoint(_birth);
        Vector3 _screen = _converter.camera.WorldToScreenPoint(_birth.position);
        // WorldToScreenPoint counts pixels from the bottom-left corner, so subtracting half the
        // screen puts the point in the same centre-based frame as the click.
        Markers(_converter, new Vector2(_screen.x - Screen.width / 2, _screen.y - Screen.height / 2));
    }

    private static List<Transform> Markers(PointConverter _converter, Vector2 _at)
    {
        PointConverter.PointerData _pointer = _converter.pointer;
        List<Transform> _markers = new List<Transform>();
        foreach (Transform _child in _converter.parent)
        {
            if (_child.gameObject.activeSelf && _child.name == _pointer.instance.name)
            {
                _markers.Add(_child);
                Vector2 _off = (Vector2)_child.position - _at;
                // Each axis must lie from 0 to twice distanceSiblings: with distanceSiblings (10,
                // 10), a marker at _at + (15, 5) passes and one at _at + (-1, 0) fails.
                Assert.InRange(_off.x, 0, 2 * _pointer.distanceSiblings.x);
                Assert.InRange(_off.y, 0, 2 * _pointer.distanceSiblings.y);
            }
        }
        // Markers from the first click are hidden by the second click, so only the new ones are
        // counted.
        Assert.Equal(_pointer.numberOfInstances, _markers.Count);
        return _markers;
    }
}
