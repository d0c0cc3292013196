// Stand-in for Unity's UnityEngine.UI.Image (no engine here, no drawing): its color and RectTransform.
namespace UnityEngine.UI;

public class Image : Behaviour
{
    public Color color { get; set; } = Color.white;
    public RectTransform rectTransform => transform as RectTransform;
}
