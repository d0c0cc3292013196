// Stand-in for Unity Standard Assets' Water (global namespace): an empty marker component.
using UnityEngine;

public class Water : MonoBehaviour
{
}
