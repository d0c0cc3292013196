/*
 * Declares the two directions, left and right, a finger guide can point.
 */
using UnityEngine;

public class TutorialFingerGuide : MonoBehaviour
{
    public enum Direction
    {
        Left,
        Right
    }
}
