// Called on the actor that owns a touch while the touch moves.
using UnityEngine;

public delegate void UpdateScreenTouchCallback( Vector2 screenPosition );
