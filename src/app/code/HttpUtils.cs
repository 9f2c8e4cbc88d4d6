using System;
using System.Collections;
using System.Text;

// Helpers for the R2 server requests: query URLs, JSON bodies and reading entries of JSON replies.
public class HttpUtils
{
	// The host URL with the parameters as a query string (keys sorted); a secure URL also carries the parameters' R2 signature.
	public static string MakeURL(string host, Hashtable parameters, bool secure)
	{
		Hashtable query = parameters != null ? new Hashtable(parameters) : new Hashtable();
		if (secure && !query.ContainsKey("sig"))
		{
			query.Add("sig", R2Signature.GetSig(query));
		}

		string[] keys = new string[query.Count];
		query.Keys.CopyTo(keys, 0);
		Array.Sort(keys, StringComparer.Ordinal);

		StringBuilder url = new StringBuilder(host);
		char separator = host.Contains("?") ? '&' : '?';
		foreach (string key in keys)
		{
			object value = query[key];
			string text = value is bool ? value.ToString().ToLower() : (value != null ? value.ToString() : string.Empty);
			url.Append(separator).Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(text));
			separator = '&';
		}
		return url.ToString();
	}

	public static byte[] GetJsonBytes(string json)
	{
		return Encoding.UTF8.GetBytes(json);
	}

	public static byte[] GetJsonBytes(Hashtable table)
	{
		return GetJsonBytes(MiniJSON.JsonEncode(table));
	}

	// The named top level entry of a JSON reply, or null when the reply is not JSON or holds no such entry of that type.
	public static T GetEntryFromResponse<T>(string entry, string responseText) where T : class
	{
		Hashtable response = MiniJSON.JsonDecode(responseText) as Hashtable;
		if (response == null)
		{
			return null;
		}
		return response[entry] as T;
	}
}
