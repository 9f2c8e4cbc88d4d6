using UnityEngine;
using System.Collections;

public class KimTest : MonoBehaviour {
	// Use this for initialization
	IEnumerator Start () {
		R2TimeSync.Instance().SyncTimeWithServer();
		
		// Sometimes we might get stuck in here for a while if there's no internet
		while(R2TimeSync.Instance().IsBusy())
		{
			yield return 0;
		}
		
		OfferManager offers = this.gameObject.GetComponent<OfferManager>();
		offers.Refresh();
	}
}
