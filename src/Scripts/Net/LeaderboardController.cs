/*
 * Sends JSON requests to a leaderboard server and turns the decoded replies into leaderboard and
 * region records. Init, Write, Read and RefreshPlayerRegions each build a URL and an optional
 * body, then pass them to MakeRequest, which starts the UpdateRequest coroutine and later calls a
 * success or failure callback. Init must succeed first, because its success handler stores the
 * player token that Write's URL is built from, then refreshes player regions and sets the state to
 * READY. Replies are walked as nested Hashtables: array items of kind "player" become
 * RegionLeaderboard objects handed to LeaderboardData, and items of kind "region" are registered
 * with WorldLocationData.
 */
using System.Collections;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Talks to the leaderboards api
/// </summary>
public class LeaderboardController : MonoBehaviour
{
	/// <summary>
	/// Progress of Init: InitSuccess sets READY and InitFailure sets FAILED_TO_INITIALISE.
	/// </summary>
	public enum eState
	{
		UNINITIALISED,
		INITIALISING,
		READY,
		FAILED_TO_INITIALISE
	}
	
	/// <summary>
	/// Body of the /identify request; both fields are sent as JSON keys of the same names.
	/// </summary>
	public struct InitData
	{
		public string identity;
		public string name;
	}
	
	/// <summary>
	/// Score event sent by Write. All values stay strings in the JSON: type and timeStamp go at the
	/// top level, experience and war_points under "data", and latitude and longitude under
	/// "location".
	/// </summary>
	public struct WriteData
	{
		public string type;
		public string timeStamp;
		public string experience;
		public string war_points;
		public string latitude;
		public string longitude;
	}
	
	/// <summary>
	/// Receives the response body of a request that returned status 200 or 204.
	/// </summary>
	public delegate void RequestSuccessfullCallback(string responseText);
	/// <summary>
	/// Called when a response arrives with any other status.
	/// </summary>
	public delegate void RequestFailedCallback();
	
	private eState m_state = eState.UNINITIALISED;
	/// <summary>
	/// Set to true when UpdateRequest starts and to false once its request is done.
	/// </summary>
	private bool m_isBusy = false;

	/// <summary>
	/// Keys whose values ProcessResponseData should capture from a reply. A request that needs them
	/// clears the table first, then adds each wanted key with a null value.
	/// </summary>
	private Hashtable m_valuesToFind = new Hashtable();
	
	public eState State{ get { return m_state; } }
	public bool IsBusy{ get { return m_isBusy; } }
	
	/// <summary>
	/// Posts the identity and name as JSON to /identify, and asks ProcessResponseData to capture
	/// the "token" key from the reply.
	/// </summary>
	public void Init(InitData initData)
	{
		Hashtable identity = new Hashtable();
		identity.Add("identity", initData.identity);
		identity.Add("name", initData.name);
		
		string postJson = MiniJSON.JsonEncode(identity);
		
		string url = R2Settings.Instance().LeaderboardURL() + "/identify";
		
		m_valuesToFind.Clear();
		// Added with a null value so that ContainsKey matches it while the value is still unset.
		m_valuesToFind.Add("token", null);
		MakeRequest(url, postJson, InitSuccess, InitFailure);
	}

	/// <summary>
	/// Stores the captured token in R2Settings before any URL that needs it is built. If the reply
	/// had no "token" key, the stored value stays null.
	/// </summary>
	private void InitSuccess(string responseText)
	{
		Hashtable ht = MiniJSON.JsonDecode(responseText) as Hashtable;
		ProcessResponseData(ht);

		string token = (string)m_valuesToFind["token"];
		R2Settings.Instance().SetPlayerToken(token);
		
		// The state becomes READY as soon as this region request has started, not when it
		// completes.
		RefreshPlayerRegions();
		
		m_state = eState.READY;
	}
	
	private void InitFailure()
	{
		m_state = eState.FAILED_TO_INITIALISE;
	}

	/// <summary>
	/// Builds the nested event body. Signing and sending are left to SyncTimeThenWrite, which runs
	/// after the time sync.
	/// </summary>
	public void Write(WriteData writeData)
	{
		Hashtable writeBody = new Hashtable();
		Hashtable locationBlock = new Hashtable();
		Hashtable dataBlock = new Hashtable();

		writeBody.Add("type", writeData.type);
		writeBody.Add("timestamp", writeData.timeStamp);
		dataBlock.Add("experience", writeData.experience);
		dataBlock.Add("war_points", writeData.war_points);
		locationBlock.Add("latitude", writeData.latitude);
		locationBlock.Add("longitude", writeData.longitude);
		
		writeBody.Add("location", locationBlock);
		writeBody.Add("data", dataBlock);
		
		m_valuesToFind.Clear();
		
		
		// For the signature we need a better time than time elapsed,
		// as that is a score we get when we read, not a time when we are sending
		// (if it takes the server 2 minutes to process a read, then retry fails)
		
		StartCoroutine(SyncTimeThenWrite(writeBody));
	}
	
	
	/// <summary>
	/// Checks once per frame until the server time sync finishes, then adds nonce, send time and
	/// signature and posts the event. The signature is computed over the table after nonce and
	/// ts_sent are added but before sig itself, so the three Add calls must keep this order.
	/// </summary>
	private IEnumerator SyncTimeThenWrite(Hashtable jsonTable)
	{
		R2TimeSync.Instance().SyncTimeWithServer();
		while(R2TimeSync.Instance().IsBusy())
		{
			yield return 0;
		}
		
		jsonTable.Add("nonce", Nonce.GetNonce());
		jsonTable.Add("ts_sent", R2TimeSync.Instance().GetServerTimeInSeconds());
		jsonTable.Add("sig", R2Signature.GetSig(jsonTable));
			
		
		// The event URL embeds the player token stored by InitSuccess.
		string url = R2Settings.Instance().LeaderboardURL() + "/players/" + R2Settings.Instance().PlayerToken() + "/events";
		
		string jsonString = MiniJSON.JsonEncode(jsonTable);
		MakeRequest(url, jsonString, WriteSuccess, WriteFailure);	
		
	}
	
	/// <summary>
	/// After a successful write, the player's region leaderboards are requested again.
	/// </summary>
	private void WriteSuccess(string responseText)
	{
		RefreshPlayerRegions();
	}
	
	private void WriteFailure()
	{
	}
	
	
	/// <summary>
	/// A GET request (null body) for war_points leaderboards. Its results go to the player cache in
	/// LeaderboardData, not the general one.
	/// </summary>
	public void RefreshPlayerRegions()
	{
		string url = R2Settings.Instance().LeaderboardPlayerURL() + "/local_leaderboards/?type=war_points";
		
		MakeRequest(url, null, ReadPlayerLeaderboardsSuccess, ReadFailure);
	}
	
	/// <summary>
	/// Same parsing as ReadLeaderboardSuccess, but results are stored with AddPlayerLeaderboard.
	/// Null slots are skipped because region items leave their array slot empty.
	/// </summary>
	private void ReadPlayerLeaderboardsSuccess(string responseText)
	{
		if( ! string.IsNullOrEmpty(responseText) )
		{
			Hashtable ht = MiniJSON.JsonDecode(responseText) as Hashtable;
			ArrayList responseData = FindResponseData(ht);
			LeaderboardData.RegionLeaderboard[] leaderboards = ReadLeaderboards(responseData);
			foreach(LeaderboardData.RegionLeaderboard l in leaderboards)
			{
				if( l != null )
				{
					LeaderboardData.Instance().AddPlayerLeaderboard(l);
				}
			}
		}
	}
	
	/// <summary>
	/// Requests the top 10 war_points leaderboard for a region, or the unscoped list when region is
	/// null. For example, a region with m_id 42 gives
	/// .../local_leaderboards/42/?type=war_points&amp;limit=10.
	/// </summary>
	public void Read(RegionData region)
	{
		m_valuesToFind.Clear();

		string url = string.Empty;
		
		if( region != null )
		{
			url = R2Settings.Instance().LeaderboardURL() + "/local_leaderboards/" + region.m_id + "/?type=war_points&limit=10";
		}
		else
		{
			url = R2Settings.Instance().LeaderboardURL() + "/local_leaderboards/?type=war_points&limit=10";
		}
		MakeRequest(url, null, ReadLeaderboardSuccess, ReadFailure);
	}

	/// <summary>
	/// Each player-kind leaderboard goes to AddLeaderboard, which also fires the pending read
	/// callback once for every leaderboard.
	/// </summary>
	private void ReadLeaderboardSuccess(string responseText)
	{
		if( ! string.IsNullOrEmpty(responseText) )
		{
			Hashtable ht = MiniJSON.JsonDecode(responseText) as Hashtable;
			ArrayList responseData = FindResponseData(ht);
			LeaderboardData.RegionLeaderboard[] leaderboards = ReadLeaderboards(responseData);
			foreach(LeaderboardData.RegionLeaderboard l in leaderboards)
			{
				if( l != null )
				{
					LeaderboardData.Instance().AddLeaderboard(l);
					
				}
			}
		}
	}
	
	private void ReadFailure()
	{
	}
	
	/// <summary>
	/// A null postData makes UpdateRequest send a GET; otherwise the JSON is converted to bytes and
	/// sent as a POST. Every request carries the developer token header and the JSON content
	/// headers.
	/// </summary>
	private void MakeRequest(string url, string postData, RequestSuccessfullCallback successCallback, RequestFailedCallback failedCallback)
	{
		byte[] postBytes = null;
		if( postData != null ) {
			postBytes = HttpUtils.GetJsonBytes(postData);
		}

		Hashtable header = new Hashtable();
		header.Add("X-R2-Developer", R2Settings.Instance().DevToken());
		header.Add("Content-Type", "application/json; charset=UTF-8");
		header.Add("Accept", "application/json");
		header.Add("Accept-Language", "en-gb,en;q=0.5");
		
		header.Add("Accept-Encoding", "gzip, deflate");
		header.Add("Connection", "keep-alive");
		header.Add("Pragma", "no-cache"); 
		header.Add("Cache-Control", "no-cache");
		header.Add("Referer", "http://leaderboards.example/dev/");
		header.Add("Origin", "http://leaderboards.example");
		
		StartCoroutine(UpdateRequest(url, postBytes, header, successCallback, failedCallback));
	}
	
	/// <summary>
	/// Checks once per frame until the request is done. Only status 200 or 204 counts as success,
	/// and any other status calls the failure callback. If no response object exists, neither
	/// callback runs.
	/// </summary>
	private IEnumerator UpdateRequest(string url, byte[] postData, Hashtable header, RequestSuccessfullCallback successCallback, RequestFailedCallback failedCallback)
	{
		m_isBusy = true;
				
		HTTP.Request request = null;
		
		// MakeRequest always passes a header table, so the choice of method depends on postData.
		if( header != null && postData != null ) {
			
			request = new HTTP.Request("POST", url, postData);
		}
		else {
			request = new HTTP.Request("GET", url);
		}
		
		foreach(string key in header.Keys) {
			request.AddHeader(key, header[key] as string);
		}
		
		request.Send();
		
		while(!request.isDone)
		{
			yield return 0;
		}
		
		m_isBusy = false;
		
		if( request.response != null ) {
			if(request.response.status == 200 || request.response.status == 204)
			{
				if( successCallback != null ) {
					successCallback(request.response.Text);
				}
			}
			else
			{
				if( failedCallback != null ) {
					failedCallback();
				}
			}
		}
	}
	
	// Looks for keys that are in 'm_valuesToFind' and stores their values.
	private void ProcessResponseData(Hashtable data)
	{
		// Recurses into nested objects, so a wanted key is captured at any depth; if it occurs
		// more than once, the last one visited wins. Arrays are not searched, and a wanted key
		// whose value is an object is recursed into rather than captured.
		foreach( object okey in data.Keys )
		{
			object val = data[okey];
			string key = okey as string;
			Hashtable htval = val as Hashtable;
			
			if( htval != null )
			{
				ProcessResponseData(htval);
			}
			else if( m_valuesToFind.ContainsKey(key) )
			{
				m_valuesToFind[key] = val;
			}
		}
	}
	
	// Response data is expected to be in the format 
	// {"response" : [ ]}
	// so we look for the "response" key, then the list that it appears in.
	private ArrayList FindResponseData(Hashtable data)
	{
		// Returns null when there is no "response" key or its value is not an array.
		foreach( object okey in data.Keys )
		{
			object val = data[okey];
			string key = okey as string;
			if( key == "response" )
			{
				ArrayList ar = val as ArrayList;
				if( ar != null )
				{
					return ar;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The result has one slot per array item. Only items of kind "player" fill their slot, so
	/// region items and unknown kinds leave null slots that callers skip. Region items are
	/// registered with WorldLocationData as a side effect.
	/// </summary>
	private LeaderboardData.RegionLeaderboard[] ReadLeaderboards(ArrayList al)
	{
		LeaderboardData.RegionLeaderboard[] result  = new LeaderboardData.RegionLeaderboard[al.Count];
		
		for(int i = 0 ; i < al.Count ; ++i )
		{
			Hashtable ht = al[i] as Hashtable;
			if( ht.ContainsKey("kind") )
			{
				string type = ht["kind"] as string;
				if( type == "player" )
				{
					result[i] = ReadLeaderboard(al[i] as Hashtable);
				}
				else if( type == "region" )
				{		
					ReadRegion(al[i] as Hashtable);
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// Unknown keys are ignored, and missing ones keep the RegionLeaderboard defaults. The "token"
	/// value becomes the integer id that LeaderboardData uses as its cache key.
	/// </summary>
	private LeaderboardData.RegionLeaderboard ReadLeaderboard(Hashtable ht)
	{
		LeaderboardData.RegionLeaderboard result = new LeaderboardData.RegionLeaderboard();
		foreach(object okey in ht.Keys)
		{
			object val = ht[okey];
			string key = okey as string;
			if( key == "name" )
			{
				result.m_name = val as string;
			}
			else if( key == "token" )
			{
				result.m_id = System.Convert.ToInt32(val);
			}
			else if( key == "description" )
			{
				result.m_desc = val as string;
			}
			else if( key == "units" )
			{
				/*
				 * HACK.
				 * Assumes learderboard readback units only return "war_points"
				 * Safer, not yet available: if server reads back what units it got: "total_war_points" 
				 * Issue: technically we might prefix all score readbacks with total_ or even global_,
				 * so in code its harder to know units. 
				 * Suggestion: we return a "total" no matter what units,
				 * ....... and ADD units_long_summary and units_long_detail
				 */
				if( (string)val == "war_points" )
				{
					result.m_scoreType = LeaderboardData.RegionLeaderboard.eScoreType.WAR_POINTS;
				}
				else
				{
					result.m_scoreType = LeaderboardData.RegionLeaderboard.eScoreType.UNKNOWN;
				}
			}
			else if(key == "entries")
			{
				ReadEntries(val as Hashtable, result);
			}
			else if( key == "player" )
			{
				// The player's own entry also pushes its score to PlayerData15 when that instance
				// exists.
				result.m_playerScore = ReadEntry(val as Hashtable);
				
				if (PlayerData15.Instance() != null)
				{
					PlayerData15.Instance().PointsSyncedFromServer(result.m_playerScore.GetScore());
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Keeps the first min(total, data.Count) entries in server order. For example, total 25 with
	/// 10 items in data gives 10 scores. JSON numbers arrive as double, hence the cast of total.
	/// </summary>
	private void ReadEntries(Hashtable ht, LeaderboardData.RegionLeaderboard lb)
	{
		double total = 0.0;
		ArrayList data = null;
		foreach(object okey in ht.Keys)
		{
			object val = ht[okey];
			string key = okey as string;
			if( key == "total" )
			{
				total = (double)val;
			}
			else if( key == "data" )
			{
				data = val as ArrayList;
			}
		}
		// When data is empty, m_scores keeps its preallocated empty list.
		if( data.Count > 0 )
		{
			int num = Mathf.Min(System.Convert.ToInt32(total), data.Count);
			lb.m_scores = new System.Collections.Generic.List<LeaderboardData.Score>(num);
			for( int i = 0 ; i < num ; ++i )
			{
				lb.m_scores.Add(ReadEntry(data[i] as Hashtable));
			}
		}
	}
	
	/// <summary>
	/// Missing keys keep the defaults: score and rank -1, token "0", name "unknown". The ordinal is
	/// 1-based and is stored 0-based, so ordinal 1 becomes rank 0. Coordinates arrive as strings
	/// and are parsed with the invariant culture; a null lon or lat marks the entry as having no
	/// position.
	/// </summary>
	private LeaderboardData.Score ReadEntry(Hashtable ht)
	{
		bool hasLongLat = true;
		
		int score = -1;
		int rank = -1;
		string playerToken = "0";
		string playerName = "unknown";
		float longC = 0.0f;
		float latC = 0.0f;
		foreach(object okey in ht.Keys)
		{
			object val = ht[okey];
			string key = okey as string;
			if( key == "score" )
			{
				score = (int)(double)val;
			}
			else if( key == "ordinal" )
			{
				rank = (int)(double)val - 1;
			}
			else if( key == "name" )
			{
				playerName = val as string;
			}
			else if(key == "token")
			{
				playerToken = val as string;
			}
			else if( key == "lon" )
			{
				if( val != null )
				{
					longC = float.Parse(val as string, CultureInfo.InvariantCulture);
				}
				else
				{
					hasLongLat = false;
				}
				
			}
			else if( key == "lat" )
			{
				if( val != null )
				{
					latC = float.Parse(val as string, CultureInfo.InvariantCulture);
				}
				else
				{
					hasLongLat = false;
				}
			}
		}
		
		return new LeaderboardData.Score(playerToken, playerName, rank, score, longC, latC, hasLongLat);
	}
	
	/// <summary>
	/// Registers the region only when both the lat and lon keys are present. Null coordinates
	/// register it with fixed fallback values. Parent id -1 is passed here, where sub-regions pass
	/// their parent's id.
	/// </summary>
	private void ReadRegion(Hashtable ht)
	{
		if( ht.ContainsKey("name") && ht.ContainsKey("token") )
		{
			string name = ht["name"] as string;
			int id = System.Convert.ToInt32(ht["token"]);
			
			
			if( ht.ContainsKey("lat") && ht.ContainsKey("lon") )
			{
				if(ht["lat"] == null || ht["lon"] == null)
				{
					WorldLocationData.Instance().AddRegion(id, name, 50, 0.0f, -1);
				}
				else
				{
					float lat = float.Parse(ht["lat"] as string, CultureInfo.InvariantCulture);
					float lon = float.Parse(ht["lon"] as string, CultureInfo.InvariantCulture);
					WorldLocationData.Instance().AddRegion(id, name, lat, lon, -1);
				}
			}
			
			// Sub-regions are read even when the region itself was not registered for lack of lat
			// and lon keys.
			if( ht.ContainsKey("entries") )
			{
				ReadSubRegions(id, ht["entries"] as Hashtable);
			}
		}
	}
	
	/// <summary>
	/// Reads at most min(total, list.Count) sub-regions, in list order.
	/// </summary>
	private void ReadSubRegions(int parentId, Hashtable ht)
	{
		int total = 0;
		ArrayList list = null;
		
		foreach(object okey in ht.Keys)
		{
			object val = ht[okey];
			string key = okey as string;
			if( key == "total" )
			{
				total = System.Convert.ToInt32((double)val);
			}
			else if( key == "data" )
			{
				list = val as ArrayList;
			}
		}
		for(int i = 0 ; i < total && i < list.Count ; ++i)
		{
			ReadSubRegion(parentId, list[i] as Hashtable);
		}
	}
	
	/// <summary>
	/// Here the token is parsed from a string with int.Parse, and a null coordinate leaves 0
	/// instead of marking the position as missing. Keys that are absent keep the defaults above.
	/// </summary>
	private void ReadSubRegion(int parentId, Hashtable ht)
	{
		string name = string.Empty;
		int token = -1;
		float lat = 0.0f;
		float lon = 0.0f;
		int score = 0;
		int rank = -1;
		
		foreach(object okey in ht.Keys)
		{
			object val = ht[okey];
			string key = okey as string;
			if( key == "name" )
			{
				name = val as string;
			}
			else if( key == "token" )
			{
				token = int.Parse(val as string);
			}
			else if( key == "score" )
			{
				score = System.Convert.ToInt32((double)val);
			}
			else if( key == "ordinal" )
			{
				rank = (int)(double)val - 1;
			}
			else if( key == "lon" )
			{
				if(val != null)
				{
					lon = float.Parse(val as string, CultureInfo.InvariantCulture);
				}
			}
			else if( key == "lat" )
			{
				if(val != null)
				{
					lat = float.Parse(val as string, CultureInfo.InvariantCulture);
				}
			}
		}
		WorldLocationData.Instance().AddRegion(token, name, lat, lon, parentId);
	}
}
