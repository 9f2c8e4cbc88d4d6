/*
 * Holds one player's Crystal account flags, friend data, gifts and alias as public fields, with no
 * behavior of its own.
 */
using System.Collections;
using System.Collections.Generic;

public class CrystalPlayer{
	public bool isCrystaluser;
	public bool isFacebookUser;
	public bool isTwitterUser;
	
	public int numCrystalFriends;
	public int numCrystalFriendsWithGame;
	public IList <string> gifts;	
    /// <summary>
    /// Maps each string key to a count, and nothing here bounds or initializes it.
    /// </summary>
    public IDictionary <string,int> giftsLeftToSend;

	public string alias;
	public int badgeNumber;
	
	public IList <string> crystalfriendIds;
	public string crystalPlayerId;
}
