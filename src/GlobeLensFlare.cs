/*
 * On start, loads a halo prefab and parents an instance at this object's origin, unless the
 * DeviceTweaks model check returns true.
 */
using UnityEngine;

public class GlobeLensFlare : MonoBehaviour
{
	void Start()
	{
		if( !DeviceTweaks.IsSamsungS3Model() )
		{
			GameObject prefabHalo = Resources.Load( "Frontend15/SpecialCase/LensFlareHalo", typeof(GameObject) ) as GameObject;
			GameObject halo = Instantiate( prefabHalo ) as GameObject;
			halo.transform.parent = this.transform;
			// Reset after parenting so the halo sits exactly on this object with no offset.
			halo.transform.localPosition = Vector3.zero;
			halo.transform.localRotation = Quaternion.identity;
		}
	}
}
