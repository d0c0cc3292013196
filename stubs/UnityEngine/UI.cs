// Stand-in for Unity's UI parts UnityEngine.RectTransform, Canvas and CanvasRenderer (no engine here, no drawing).
// A RectTransform is anchored at its parent's centre: its anchored position is its local x, y.
namespace UnityEngine;

public sealed class RectTransform : Transform
{
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    public Vector2 sizeDelta { get; set; }
}

public sealed class Canvas : Behaviour
{
}

public sealed class CanvasRenderer : Component
{
}
