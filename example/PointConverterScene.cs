/*
 * Builds the point converter scene: a canvas sized to the screen, a Coins transform inside it, a
 * marker object with an Image, and a PointConverter wired to these plus a new camera.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// A canvas the size of the screen with a coin counter at its top right: the markers of a click
    /// fly there.
    /// </summary>
    private static void PointConverterScene()
    {
        GameObject _canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        ((RectTransform)_canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        GameObject _coins = new GameObject("Coins", typeof(RectTransform));
        // Passing false keeps the local layout, so the anchored position set next places the
        // counter relative to the canvas.
        _coins.transform.SetParent(_canvas.transform, false);
        ((RectTransform)_coins.transform).anchoredPosition = new Vector2(560, 300);
        GameObject _marker = Engine.Prefab(new GameObject("Marker", typeof(RectTransform)));
        _marker.AddComponent<Image>();
        _marker.AddComponent<CanvasRenderer>();
        // Created at the scene root with no parent; it reaches the canvas only through the fields
        // set below.
        PointConverter _converter = Add<PointConverter>("PointConverter", null);
        _converter.parent = _canvas.transform;
        _converter.canvas = _canvas.GetComponent<Canvas>();
        _converter.camera = Add<Camera>("Camera", null);
        _converter.pointer = new PointConverter.PointerData { instance = _marker, destinationPoint = _coins.transform, numberOfInstances = 3, animationSpeed = 150, distanceSiblings = new Vector2(20, 20) };
    }
}
