/*
 * Keeps the player's currency balances in step with a remote inventory service by queueing
 * purchase and consume transactions and sending them one at a time. Update posts the head of the
 * queue whenever R2Inventory is not busy. The UpdateBalances callback removes that head only on
 * success and compares the returned server balance with the local PlayerData15 balance. Mismatches
 * are corrected on whichever side the InventoryParams settings select. The queue is written to the
 * saved profile, and on load a head that was already posted is re-checked against the server
 * before it is sent again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class PlayerInventory : MonoBehaviour
{
	public const string TOKEN_GOLD = "Gold";
	public const string TOKEN_CREDITS = "Credits";
	public const string TOKEN_RESEARCH = "ResearchPoints";
	
	/// <summary>
	/// Created in Awake, so this component needs no separate setup, and every server request and
	/// callback goes through it.
	/// </summary>
	private R2Inventory m_r2Inventory = null;
	
	private bool m_hasSynced = false;
	
	/// <summary>
	/// One queued change to a single currency; amount is unsigned, and isPurchase decides whether
	/// it adds to or takes from the server balance.
	/// </summary>
	private class Transaction
	{
		public string item = string.Empty;
		public int amount = 0;
		/// <summary>
		/// NUM_PRODUCTS means "no store product", which makes Update send a price of 0.
		/// </summary>
		public Purchases.eProduct productID = Purchases.eProduct.NUM_PRODUCTS;
		public bool isPurchase = false;
		/// <summary>
		/// Set once the transaction has been sent; it is read only after a profile load, to tell
		/// whether the server may already have applied it.
		/// </summary>
		public bool posted = false;
	}
	/// <summary>
	/// Only index 0 is ever sent or removed, so transactions reach the server strictly in the order
	/// they were queued.
	/// </summary>
	private List<Transaction> m_tranactionQueue = new List<Transaction>(4);
	
	
	
	/// <summary>
	/// Set in Awake, so the most recently woken instance is the one returned by Instance.
	/// </summary>
	private static PlayerInventory g_instance = null;
	
	
	//-------------------------------------------------------------
	void Awake()
	{
		g_instance = this;
		
		m_r2Inventory = gameObject.AddComponent<R2Inventory>();
	}

	//-------------------------------------------------------------
	public void ReadFromServer()
	{
		// Zero-amount purchases change nothing on the server but still return its balances, so
		// each token goes through the mismatch check in UpdateBalances.
		ItemPurchased(TOKEN_GOLD, 0);
		ItemPurchased(TOKEN_CREDITS, 0);
		ItemPurchased(TOKEN_RESEARCH, 0);
	}
	
	//-------------------------------------------------------------
	public void ItemPurchased(string item, int amount, Purchases.eProduct productID = Purchases.eProduct.NUM_PRODUCTS)
	{
		Transaction transaction = new Transaction();
		
		transaction.item = item;
		transaction.amount = amount;
		transaction.productID = productID;
		transaction.isPurchase = true;
		
		m_tranactionQueue.Add(transaction);
	}
	
	//-------------------------------------------------------------
	public void ItemConsumed(string item, int amount)
	{
		Transaction transaction = new Transaction();
		
		transaction.item = item;
		transaction.amount = amount;
		transaction.isPurchase = false;
		
		m_tranactionQueue.Add(transaction);
	}
	
	//-------------------------------------------------------------
	public bool IsTransactionsWaiting()
	{
		return m_tranactionQueue.Count > 0;
	}
	
	//-------------------------------------------------------------
	void Update() 
	{
		// A failed head is not removed, so it is posted again on a later frame once IsBusy reports
		// false.
		if (!m_r2Inventory.IsBusy())
		{
			if (m_tranactionQueue.Count > 0)
			{
				Transaction transaction = m_tranactionQueue[0];
				
				if (transaction.isPurchase)
				{
					string currency = Purchases.Instance() == null ? "USD" : Purchases.Instance().GetCurrencyCode();
					float price = transaction.productID != Purchases.eProduct.NUM_PRODUCTS ? Purchases.Instance().GetProductPrice(transaction.productID) : 0f;
					
					m_r2Inventory.Purchase(transaction.item, transaction.amount, currency, price, 
							true, new R2Inventory.InventoryCallback(UpdateBalances));
				}
				else
				{
					m_r2Inventory.Consume(transaction.item, transaction.amount, new R2Inventory.InventoryCallback(UpdateBalances));
				}
				
				transaction.posted = true;
			}
		}
	}
	
	//-------------------------------------------------------------
	void UpdateBalances(bool success, Hashtable balances)
	{
		// On failure the queue is left untouched and m_hasSynced is not set.
		if (success && balances != null)
		{
			Transaction transaction = m_tranactionQueue[0];
			m_tranactionQueue.RemoveAt(0);
			
			if (transaction.item == TOKEN_GOLD)
			{
				// Balances arrive as doubles; Convert.ToInt32 rounds to the nearest integer, and
				// the returned diff is applied to the local currency (0 unless server values are
				// enforced).
				int diff = UpdateItem(TOKEN_GOLD, Convert.ToInt32((double)balances[TOKEN_GOLD]));
				PlayerData15.Instance().AdjustZomberries(diff);
			}
			else if (transaction.item == TOKEN_CREDITS)
			{
				int diff = UpdateItem(TOKEN_CREDITS, Convert.ToInt32((double)balances[TOKEN_CREDITS]));
				PlayerData15.Instance().AdjustCredits(diff);
			}
			else if (transaction.item == TOKEN_RESEARCH)
			{
				int diff = UpdateItem(TOKEN_RESEARCH, Convert.ToInt32((double)balances[TOKEN_RESEARCH]));
				PlayerData15.Instance().AdjustResearchPoints(diff);
			}
			

			// Sync counts as complete only when a successful reply empties the queue, and then the
			// profile is saved so the empty queue persists.
			if (m_tranactionQueue.Count == 0)
			{
				m_hasSynced = true;
				
				if (ProfileManager.Instance() != null)
				{
					ProfileManager.Instance().SaveSettings();
					ProfileManager.Instance().Save(true);
				}
			}
		}
	}
	
	
	//-------------------------------------------------------------
	private int UpdateItem(string item, int serverBalance)
	{
		// Returns the change the caller must apply to the local balance, or 0 when the client is
		// left alone.
		int clientChange = 0;
		
		// It's possible that the first transaction queued fails but a second one after it works, so account for items in the queue
		int itemsQueued = GetItemsInQueue(item);
		// Runs only when no other transaction for this item is still queued, because a later
		// queued one would make the server balance out of date. For example, with client 120 and
		// server 100, diff is 20: local enforcement queues a purchase of 20, and server
		// enforcement returns -20.
		if (itemsQueued == 0)
		{
			// Check balance and adjust if necessary
			int clientBalance = GetClientBalance(item);
			
			// Taken as an absolute value, so the sign is rebuilt from which balance is larger in
			// the branches below.
			int diff = Mathf.Abs(clientBalance - serverBalance);
			if (diff != 0)
			{
				Debug.LogWarning("Inventory mismatch: " + item + " on server = " + serverBalance + " / " + item + " on client = " + clientBalance);
				
				FlurryBinding.logEvent("INVENTORY MISMATCH " + item, false);
				Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
				
				// If neither enforcement setting is on, the mismatch is only logged and nothing is
				// corrected.
				if (InventoryParams.Instance().EnforceLocalValues())
				{
					Debug.LogWarning("Correcting inventory on server");
					
					if (clientBalance > serverBalance)
					{
						ItemPurchased(item, diff);
						eventParams.Add("Adding" + item + "ToServer", diff.ToString());
					}
					else
					{
						ItemConsumed(item, diff);
						eventParams.Add("Removing" + item + "FromServer", diff.ToString());
					}
					
					AnalyticsTracker.Instance().LogEvent("InventoryMismatch", eventParams);
				}
				else if (InventoryParams.Instance().EnforceServerValues())
				{
					Debug.LogWarning("Correcting inventory on client");
					
					if (clientBalance > serverBalance)
					{
						clientChange = -diff;
						eventParams.Add("Removing" + item + "FromClient", diff.ToString());
					}
					else
					{
						clientChange = diff;
						eventParams.Add("Adding" + item + "ToClient", diff.ToString());
					}

					AnalyticsTracker.Instance().LogEvent("InventoryMismatch", eventParams);
				}
			}
		}
		
		return clientChange;
	}
	
	//-------------------------------------------------------------
	private int GetClientBalance(string item)
	{
		if (item == TOKEN_GOLD)
		{
			return PlayerData15.Instance().GetNumZomberries();
		}
		else if (item == TOKEN_CREDITS)
		{
			return PlayerData15.Instance().GetNumCredits();
		}
		else if (item == TOKEN_RESEARCH)
		{
			return PlayerData15.Instance().GetNumResearchPoints();
		}
		
		// Unknown item names count as a balance of 0.
		return 0;
	}
	
	//-------------------------------------------------------------
	private void OnSaveProfile(SaveProfileUtil profile)
	{
		// Keys are indexed per slot (item0, amount0, …) under an Inventory path, and they must
		// match the keys read in OnLoadProfile.
		profile.PushPath("Inventory");
		
		int count = m_tranactionQueue.Count;
		profile.SerialiseValue<int>("queueCount", ref count);
		for (int i = 0; i < count; ++i)
		{
			Transaction transaction = m_tranactionQueue[i];
			if (transaction != null)
			{
				profile.SerialiseValue<string>("item" + i, ref transaction.item);
				profile.SerialiseValue<int>("amount" + i, ref transaction.amount);
				profile.SerialiseValue<Purchases.eProduct>("productID" + i, ref transaction.productID);
				profile.SerialiseValue<bool>("isPurchase" + i, ref transaction.isPurchase);
				profile.SerialiseValue<bool>("posted" + i, ref transaction.posted);
			}
		}
		
		profile.PopPath();
	}
	
	//-------------------------------------------------------------
	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.PushPath("Inventory");

		int count = 0;
		profile.SerialiseValue<int>("queueCount", ref count);
		
		// The loaded queue replaces whatever is in memory.
		m_tranactionQueue.Clear();
		for (int i = 0; i < count; ++i)
		{
			Transaction transaction = new Transaction();
			profile.SerialiseValue<string>("item" + i, ref transaction.item);
			profile.SerialiseValue<int>("amount" + i, ref transaction.amount);
			profile.SerialiseValue<Purchases.eProduct>("productID" + i, ref transaction.productID);
			profile.SerialiseValue<bool>("isPurchase" + i, ref transaction.isPurchase);
			profile.SerialiseValue<bool>("posted" + i, ref transaction.posted);
			m_tranactionQueue.Add(transaction);
		}
		
		profile.PopPath();
		
		// A head that was posted before saving may or may not have reached the server, so a
		// zero-amount request with false in place of the true flag Update passes fetches balances
		// to check it first.
		if (count > 0 && m_tranactionQueue[0].posted && m_r2Inventory != null)
		{
			// Re-issue the previous transaction to validate
			m_r2Inventory.Purchase(m_tranactionQueue[0].item, 0, Purchases.Instance().GetCurrencyCode(), 0, false, 
					new R2Inventory.InventoryCallback(ValidateTransactionQueue));
		}
	}
	
	//-------------------------------------------------------------
	private void ValidateTransactionQueue(bool success, Hashtable balances)
	{
		Transaction transaction = m_tranactionQueue[0];
		if (transaction == null)
		{
			return;
		}
		
		// A failed check is retried immediately with the same request, with no limit on retries.
		if (!success || balances == null)
		{
			m_r2Inventory.Purchase(transaction.item, 0, Purchases.Instance().GetCurrencyCode(), 0, false, 
					new R2Inventory.InventoryCallback(ValidateTransactionQueue));
		}
		else
		{
			int amountToVerify = 0;
			// Sums the signed amounts of every queued transaction for this item, the head
			// included.
			foreach (Transaction theTransaction in m_tranactionQueue)
			{
				if (theTransaction.item == transaction.item)
				{
					amountToVerify += theTransaction.isPurchase ? theTransaction.amount : -theTransaction.amount;
				}
			}
			
			int serverBalance = Convert.ToInt32((double)balances[transaction.item]);
			int clientBalance = GetClientBalance(transaction.item);
			
			int clientChange = serverBalance - clientBalance;
			int statedChanged = Mathf.Abs(clientChange) - Mathf.Abs(amountToVerify);
			
			// Example with only a Gold purchase of 5 queued: client 100 and server 100 give |0| -
			// |5| = -5, which matches 5, so the head is dropped; server 105 gives 0, so it stays
			// and Update sends it again.
			if (Mathf.Abs(statedChanged) == Mathf.Abs(transaction.amount))
			{
				m_tranactionQueue.RemoveAt(0);
			}
		}
	}
	
	//-------------------------------------------------------------
	private int GetItemsInQueue(string item)
	{
		int itemCount = 0;
		foreach (Transaction theTransaction in m_tranactionQueue)
		{
			if (theTransaction.item == item)
			{
				++itemCount;
			}
		}	
		
		return itemCount;
	}
	
	//-------------------------------------------------------------
	public bool HasSynced()
	{
		return m_hasSynced;
	}

	//-------------------------------------------------------------
	public static PlayerInventory Instance() 
	{
		return g_instance;
	}
}
