// Stand-in for Unity's UI parts UnityEngine.RectTransform, Canvas and CanvasRenderer (no engine here, no drawing).
namespace UnityEngine;

public sealed class RectTransform : Transform
{
    public Vector2 anchoredPosition { get; set; }
    public Vector2 sizeDelta { get; set; }
}

public sealed class Canvas : Behaviour
{
}

public sealed class CanvasRenderer : Component
{
}
