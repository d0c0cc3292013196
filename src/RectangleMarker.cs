/*
 * Stretches four corner markers over a bounds box in x and y, using its min and max for the
 * bottom-left and top-right corners.
 */
using UnityEngine;

public class RectangleMarker : MonoBehaviour {

    public Transform topLeft;
    public Transform topRight;
    public Transform bottomLeft;
    public Transform bottomRight;

    public void SetBounds(Bounds _bounds) {
        bottomLeft.position = _bounds.min;
        topRight.position = _bounds.max;
        // The other two corners take x and y from the corners just set but keep their own z.
        bottomRight.position = new Vector3(topRight.position.x, bottomLeft.position.y, bottomRight.position.z);
        topLeft.position = new Vector3(bottomLeft.position.x, topRight.position.y, topLeft.position.z);
    }
}
