// Called on the actor that owns a touch when the touch ends.
using UnityEngine;

public delegate void EndScreenTouchCallback( Vector2 screenPosition );
