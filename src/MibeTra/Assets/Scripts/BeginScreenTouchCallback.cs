// Called on the actor that won a touch when the touch begins.
using UnityEngine;

public delegate void BeginScreenTouchCallback( Vector2 screenPosition );
