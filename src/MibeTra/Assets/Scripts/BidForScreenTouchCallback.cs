// A screen touch actor's bid for a touch starting at a screen position (the highest bid above zero wins it).
using UnityEngine;

public delegate float BidForScreenTouchCallback( Vector2 screenPosition );
