// Marks an object (a soldier) that opens a PeekArea's eye when it walks into the area.
using UnityEngine;

public class CanPeek : MonoBehaviour
{
}
