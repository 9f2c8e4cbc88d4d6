// Called when a shot bullet hits an object, with the object and the point hit.
using UnityEngine;

public delegate void BulletHitCallback( GameObject hitObject, Vector3 hitPoint );
