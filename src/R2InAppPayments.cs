/*
 * Sends a purchase receipt to a payments server for validation and reports the result through a
 * callback. StartValidation builds a JSON body with the signed receipt, the in-game currency
 * amount and the product's local price. DoServerValidation posts that body and checks once per
 * frame until the request completes. Validation succeeds only when the server answers HTTP 200 and
 * its JSON verified field is boolean true.
 */
using UnityEngine;
using System.Collections;

public class R2InAppPayments : MonoBehaviour
{
	public delegate void ValidationCompleted( bool success );

	/// <summary>
	/// Holds a single callback. Each StartValidation call replaces it, and it is cleared after it
	/// is called.
	/// </summary>
	private ValidationCompleted m_callback;
	private bool m_isBusy;

	void Awake()
	{
	}

	public bool IsBusy()
	{
		return m_isBusy;
	}

	public void StartValidation( string signedData, string signature, Purchases.eProduct product, string currency, float amount, ValidationCompleted callback )
	{
		m_callback = callback;

		Hashtable receiptData = new Hashtable();
		receiptData.Add( "content", signedData );
		receiptData.Add( "signature", signature );

		Hashtable d = new Hashtable();
		d.Add( "type", "android_market" );
		d.Add( "data", receiptData );
		// If no in-game currency type is given, the body carries "R2".
		d.Add( "currency", currency != null ? currency : "R2" );
		d.Add("amount", amount );
		// The cost fields use the local currency and price from Purchases, so the catalogue must
		// be loaded before validation starts.
		d.Add( "cost_currency", Purchases.Instance().GetCurrencyCode() );
		d.Add( "cost", Purchases.Instance().GetProductPrice( product ) );
		string data = MiniJSON.JsonEncode( d );

		StartCoroutine( DoServerValidation( data ) );
	}

	private IEnumerator DoServerValidation( string postData )
	{
		// Reported by IsBusy while the request is in flight.
		m_isBusy = true;

        byte[] postDataBytes = null;
        if ( postData != null )
        {
            postDataBytes = HttpUtils.GetJsonBytes( postData );            
        }

		HTTP.Request request = new HTTP.Request( "POST", R2Settings.Instance().PaymentsURL(), postDataBytes );
		request.AddHeader( "X-R2-Developer", R2Settings.Instance().DevToken() );
		request.AddHeader( "Content-Type", "application/json" );
		request.AddHeader( "Accept", "*/*" );

		request.Send();
		while( request.isDone == false )
		{
			yield return 0;
		}

		m_isBusy = false;

		bool valid = false;
        if ( request.response != null && request.response.status == 200 )
        {
			if( string.IsNullOrEmpty( request.response.Text ) == false )
			{
				Hashtable response = MiniJSON.JsonDecode( request.response.Text ) as Hashtable;
                // Anything other than a decoded object whose verified field is boolean true counts
                // as failure.
                valid = response != null && response[ "verified" ] is bool && (bool) response[ "verified" ];
            }
        }

		if( m_callback != null )
		{
			m_callback( valid );
			m_callback = null;
		}
	}
}
