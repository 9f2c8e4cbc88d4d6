/*
 * Tracks the player's research points, zomberries, credits, score points, health packs, timed
 * boosts and timed bonus grenades behind the static Instance accessor set in Awake. Award and
 * spend methods update both the balance and running totals split by source, which IsGoldFoulPlay
 * and IsResearchPointsFoulPlay compare. The Adjust methods change balances only, clamped at zero.
 * Credits won in a scenario sit in a stage pool until OnScenarioComplete banks them or
 * OnQuitScenario drops them. Boosts and grenades are stored as expiry times in days and pruned
 * when queried. Saving and loading use matching keys.
 */
using System.Collections.Generic;
using UnityEngine;
//v15

public class PlayerData15 : MonoBehaviour
{
	/// <summary>
	/// Selects which active boosts GetBoostAmount sums. SCORE scales AwardPoints and
	/// RESEARCH_POINTS scales AwardResearchPoints.
	/// </summary>
	public enum eBoostType
	{
		XP,
		SCORE,
		RESEARCH_POINTS
	}

	// Holds info about a single active boost (type and expiry date)
	class Boost
	{
		/// <summary>
		/// expiryDate is an absolute time in days from CurrentTime.GetCurrentTimeInDays. A boost
		/// stops counting once the current time passes it.
		/// </summary>
		public eBoostType boostType;
		public SecureFloat amount = new SecureFloat( 0f );
		public float expiryDate;
	}

	/// <summary>
	/// Lifetime research point totals by source. IsResearchPointsFoulPlay checks that neither
	/// spent, nor the balance, nor spent plus the balance exceeds earned plus boost plus paid-for.
	/// </summary>
	private int m_totalNumResearchPointsSpent;
	private int m_totalNumResearchPointsEarned;
	private int m_totalNumResearchPointsPaidFor;
	private int m_totalNumResearchPointsFromBoost;
	/// <summary>
	/// Holds the fractional research points owed by boosts. After each AwardResearchPoints call the
	/// whole part has been paid out, so less than 1 remains, and it is saved so the fraction
	/// carries across sessions.
	/// </summary>
	private float m_bonusResearchPointsDelta;

	/// <summary>
	/// Zomberry totals by source. IsGoldFoulPlay flags the case where spent exceeds paid-for plus
	/// collected.
	/// </summary>
	int m_numZomberriesPaidFor;
	int m_numZomberriesCollected;
	int m_numZomberriesSpent;

	/// <summary>
	/// High-water mark of m_points, advanced only by GetPointsDirty.
	/// </summary>
	int m_maxPoints;

	/// <summary>
	/// Being public, Unity serialises it per instance. OnResetProfile uses it both as the starting
	/// balance and as the starting earned total.
	/// </summary>
	public int m_startNumResearchPoints = 5;

	static PlayerData15 g_instance = null;
	public static PlayerData15 Instance()
	{
		return g_instance;
	}

	SecureInt m_numResearchPoints = (SecureInt)0;
	SecureInt m_numZomberries = (SecureInt)0;
	SecureInt m_numCredits = (SecureInt)0;
	/// <summary>
	/// Credits awarded during the current scenario, kept apart from m_numCredits until the scenario
	/// completes or is quit. GetNumCredits reports the sum of the two.
	/// </summary>
	SecureInt m_creditsFromStage = (SecureInt)0;
	SecureInt m_points = (SecureInt)0;
	SecureInt m_healthPacks = (SecureInt)0;

	List<Boost> m_boosts = new List<Boost>( 3 );
	/// <summary>
	/// Each entry is the expiry time, in days, of one bonus grenade.
	/// </summary>
	List<float> m_bonusGrenades = new List<float>( 2 );

	//

	private void Awake()
	{
		g_instance = this;
	}

	//

	void OnResetProfile()
	{
		m_numCredits = (SecureInt)0;
		m_creditsFromStage = (SecureInt)0;
		m_points = (SecureInt)0;
		m_maxPoints = 0;

		// A fresh profile starts with one health pack, not zero.
		m_healthPacks = (SecureInt)1;

		m_numZomberries = (SecureInt)0;
		m_numZomberriesPaidFor = 0;
		m_numZomberriesCollected = 0;
		m_numZomberriesSpent = 0;

		// The balance and the earned total start equal so the research check balances from the
		// start. With the default of 5, expected is 5 and balance plus spent is 5.
		m_numResearchPoints = (SecureInt)m_startNumResearchPoints;
		m_totalNumResearchPointsEarned = m_startNumResearchPoints;
		m_totalNumResearchPointsSpent = 0;
		m_totalNumResearchPointsPaidFor = 0;
		m_totalNumResearchPointsFromBoost = 0;
		m_bonusResearchPointsDelta = 0;
		m_boosts.Clear();
		m_bonusGrenades.Clear();
	}

	// Auto-called save/load using SerializableSecureVariables

	void OnSaveProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_points", ref m_points ); // sv
		profile.SerialiseValue( "m_maxPoints", ref m_maxPoints );

		profile.SerialiseValue( "m_numCredits", ref m_numCredits );
		profile.SerialiseValue( "m_creditsFromStage", ref m_creditsFromStage );

		profile.SerialiseValue( "m_numResearchPoints", ref m_numResearchPoints ); // sv
		profile.SerialiseValue( "m_totalNumResearchPointsSpent", ref m_totalNumResearchPointsSpent );
		profile.SerialiseValue( "m_totalNumResearchPointsEarned", ref m_totalNumResearchPointsEarned );
		profile.SerialiseValue( "m_totalNumResearchPointsPaidFor", ref m_totalNumResearchPointsPaidFor );
		profile.SerialiseValue( "m_totalNumResearchPointsFromBoost", ref m_totalNumResearchPointsFromBoost );

		profile.SerialiseValue( "m_numZomberries", ref m_numZomberries ); // sv
		profile.SerialiseValue( "m_numZomberriesPaidFor", ref m_numZomberriesPaidFor );
		profile.SerialiseValue( "m_numZomberriesCollected", ref m_numZomberriesCollected );
		profile.SerialiseValue( "m_numZomberriesSpent", ref m_numZomberriesSpent );

		profile.SerialiseValue( "m_bonusResearchPointsDelta", ref m_bonusResearchPointsDelta ); // sv

		// Lists are written as a count followed by per-index keys (boostType0, amount0,
		// expiryDate0 and so on), which OnLoadProfile reads back in the same shape.
		int numBoosts = m_boosts.Count;
		profile.SerialiseValue( "numBoosts", ref numBoosts );
		for( int i=0; i<numBoosts; ++i )
		{
			Boost boost = m_boosts[i];

			profile.SerialiseValue( "boostType" + i, ref boost.boostType );
			profile.SerialiseValue( "amount" + i, ref boost.amount ); // sv
			profile.SerialiseValue( "expiryDate" + i, ref boost.expiryDate );
		}

		int numGrenades = m_bonusGrenades.Count;
		profile.SerialiseValue( "numGrenades", ref numGrenades );
		for( int i=0; i<numGrenades; ++i )
		{
			// A list element cannot be passed by ref, so each expiry is copied to a local first.
			float grenade = m_bonusGrenades[i];

			profile.SerialiseValue( "grenadeExpiry" + i, ref grenade );
		}

		profile.SerialiseValue( "m_healthPacks", ref m_healthPacks );
	}

	void OnLoadProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_points", ref m_points ); // sv
		profile.SerialiseValue( "m_maxPoints", ref m_maxPoints );

		profile.SerialiseValue( "m_numCredits", ref m_numCredits );
		profile.SerialiseValue( "m_creditsFromStage", ref m_creditsFromStage );

		profile.SerialiseValue( "m_numResearchPoints", ref m_numResearchPoints ); // sv
		profile.SerialiseValue( "m_totalNumResearchPointsSpent", ref m_totalNumResearchPointsSpent );
		profile.SerialiseValue( "m_totalNumResearchPointsEarned", ref m_totalNumResearchPointsEarned );
		profile.SerialiseValue( "m_totalNumResearchPointsPaidFor", ref m_totalNumResearchPointsPaidFor );
		profile.SerialiseValue( "m_totalNumResearchPointsFromBoost", ref m_totalNumResearchPointsFromBoost );

		profile.SerialiseValue( "m_numZomberries", ref m_numZomberries ); // sv
		profile.SerialiseValue( "m_numZomberriesPaidFor", ref m_numZomberriesPaidFor );
		profile.SerialiseValue( "m_numZomberriesCollected", ref m_numZomberriesCollected );
		profile.SerialiseValue( "m_numZomberriesSpent", ref m_numZomberriesSpent );

		profile.SerialiseValue( "m_bonusResearchPointsDelta", ref m_bonusResearchPointsDelta ); // sv

		int numBoosts = 0;
		profile.SerialiseValue( "numBoosts", ref numBoosts );
		// Replaces the list rather than appending to it, so any boosts held before loading are
		// discarded. The count read first decides how many indexed keys are read.
		m_boosts = new List<Boost>( numBoosts );
		for( int i=0; i<numBoosts; ++i )
		{
			Boost boost = new Boost();

			profile.SerialiseValue( "boostType" + i, ref boost.boostType );
			profile.SerialiseValue( "amount" + i, ref boost.amount ); // sv
			profile.SerialiseValue( "expiryDate" + i, ref boost.expiryDate );

			m_boosts.Add( boost );
		}

		int numGrenades = 0;
		profile.SerialiseValue( "numGrenades", ref numGrenades );
		m_bonusGrenades = new List<float>( numGrenades );
		for( int i=0; i<numGrenades; ++i )
		{
			float grenade = 0;

			profile.SerialiseValue( "grenadeExpiry" + i, ref grenade );

			m_bonusGrenades.Add( grenade );
		}

		profile.SerialiseValue( "m_healthPacks", ref m_healthPacks );

		DetectFoulPlay( "Loading Profile");
	}

	//

	void OnStartScenario()
	{
	}

	/// <summary>
	/// Banks the stage pool into m_numCredits and empties it, making scenario earnings permanent.
	/// OnQuitScenario empties the pool without banking, so credits from an abandoned scenario are
	/// lost.
	/// </summary>
	void OnScenarioComplete()
	{
		// Get the credits earned in the scenario
		m_numCredits += m_creditsFromStage.GetValue();
		
		m_creditsFromStage = (SecureInt)0;
	}

	void OnQuitScenario()
	{
		m_creditsFromStage = (SecureInt)0;
	}

	public bool IsGoldFoulPlay()
	{
		// Example: 10 paid for plus 5 collected allows up to 15 spent, and 16 spent returns true.
		// AdjustZomberries changes none of these totals.
		return m_numZomberriesSpent > (m_numZomberriesPaidFor + m_numZomberriesCollected);
	}

	public bool IsResearchPointsFoulPlay()
	{
		// Example after a reset with 5 starting points: earned 5, spent 3 and balance 2 give 2 + 3
		// = 5, which is not above 5, so the result is false. Raising the balance through
		// AdjustResearchPoints, which skips the totals, pushes the sum above expected.
		int expectedRP = m_totalNumResearchPointsEarned + m_totalNumResearchPointsFromBoost + m_totalNumResearchPointsPaidFor;
		return (m_totalNumResearchPointsSpent > expectedRP
				|| (int)m_numResearchPoints > expectedRP
				|| ((int)m_numResearchPoints + m_totalNumResearchPointsSpent) > expectedRP);
	}

	public int GetNumResearchPoints()
	{
		return m_numResearchPoints;
	}

	public int GetNumPlays( eMode mode )
	{
		return 5;
	}

	public float GetXPMultiplier()
	{
		return 1f;
	}

	/// <summary>
	/// Counted in the paid-for total so that IsResearchPointsFoulPlay allows for purchased points.
	/// </summary>
	public void AwardIAPResearchPoints( int num, Purchases.eProduct product )
	{
		m_numResearchPoints += num;	// sv
		m_totalNumResearchPointsPaidFor += num;
		
		// Analytics
		Dictionary<string, string> dataDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		dataDictionary.Add( "CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString() );
		dataDictionary.Add( "TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed() );
		dataDictionary.Add( "Amount", "" + num );
		AnalyticsTracker.Instance().LogEvent( "RP_IAP", dataDictionary );

		if (PlayerInventory.Instance() != null)
		{
			PlayerInventory.Instance().ItemPurchased("ResearchPoints", num, product);
		}
	}

	public void AwardResearchPoints( int num )
	{
		m_totalNumResearchPointsEarned += num;
		m_numResearchPoints += num; // sv
		SigslotController.SendSignal( "OnResearchPointsRewarded", num );

		// research point limit boost
		m_bonusResearchPointsDelta += num * Instance().GetBoostAmount( eBoostType.RESEARCH_POINTS );

		int numBonus = 0;
		while( m_bonusResearchPointsDelta >= 1f )
		{
			++numBonus;
			--m_bonusResearchPointsDelta;
		}

		if( numBonus > 0 )
		{
			m_totalNumResearchPointsFromBoost += numBonus;
			m_numResearchPoints += numBonus; // sv
			
			SigslotController.SendSignal( "OnResearchPointsBoostAwarded", numBonus );
		}

		if (PlayerInventory.Instance() != null)
		{
			// The inventory is told about base and bonus points together. NUM_PRODUCTS is passed
			// here and by the other non-purchase awards, while the IAP awards pass the real
			// product.
			PlayerInventory.Instance().ItemPurchased("ResearchPoints", num + numBonus, Purchases.eProduct.NUM_PRODUCTS);
		}
	}

	/// <summary>
	/// No balance check happens here. The cost comes from researchable.m_researchPoints and is also
	/// added to the spent total that the foul-play check reads.
	/// </summary>
	public void SpendResearchPoints(Researchable researchable)
	{
		int num = researchable.m_researchPoints;
		m_numResearchPoints -= num;	// sv
		m_totalNumResearchPointsSpent += num;
		SigslotController.SendSignal( "OnResearchPointsSpent", num );
		
		if (PlayerInventory.Instance() != null)
		{
			PlayerInventory.Instance().ItemConsumed("ResearchPoints", num);
		}
		
		// Analytics
		Dictionary<string, string> dataDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		dataDictionary.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
		dataDictionary.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
		dataDictionary.Add("Currency", "Research Points");
		dataDictionary.Add("Amount", num.ToString());
		dataDictionary.Add("Item", researchable.GetItemName());
		dataDictionary.Add("UnlockNumber", researchable.GetResearchableNumber().ToString());
		AnalyticsTracker.Instance().LogEvent("GameCurrencySpent", dataDictionary);
	}

	public void AdjustResearchPoints( int amount )
	{
		// Changes only the balance, clamped at zero. The earned and spent totals stay as they are.
		m_numResearchPoints = (SecureInt)Mathf.Max( m_numResearchPoints + amount, 0 ); // sv
	}

	public int GetTotalNumResearchPointsSpent()
	{
		return m_totalNumResearchPointsSpent;
	}

	public int GetTotalNumResearchPointsEarned()
	{
		return m_totalNumResearchPointsEarned;
	}

	public int GetNumZomberries()
	{
		return m_numZomberries;
	}

	void DetectFoulPlay( string actionDescription )
	{
	}

	/// <summary>
	/// Unlike AdjustZomberries, this records the amount in the spent total that IsGoldFoulPlay
	/// checks, and it does not clamp the balance.
	/// </summary>
	public void SpendZomberries( int num, string itemDescription )
	{
		m_numZomberries -= num; // sv
		m_numZomberriesSpent += num;
		DetectFoulPlay("Spending");

		// Analytics
		Dictionary<string, string> dataDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		dataDictionary.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
		dataDictionary.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
		dataDictionary.Add("Currency", "Gold");
		dataDictionary.Add("Amount", num.ToString());
		dataDictionary.Add("Item", itemDescription);
		AnalyticsTracker.Instance().LogEvent("GameCurrencySpent", dataDictionary);
	
		if (PlayerInventory.Instance() != null)
		{
			PlayerInventory.Instance().ItemConsumed("Gold", num);
		}
	}

	/// <summary>
	/// Collected zomberries and purchased ones (from AwardIAPZomberries) feed separate totals, and
	/// both count as allowance in IsGoldFoulPlay.
	/// </summary>
	public void AwardZomberries( int num, string description )
	{
		m_numZomberries += num; // sv
		m_numZomberriesCollected += num;
		SigslotController.SendSignal( "OnZomberriesRewarded", num );

		// Analytics
		Dictionary<string, string> dataDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		dataDictionary.Add( "CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString() );
		dataDictionary.Add( "TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed() );
		dataDictionary.Add( "Amount", "" + num );
		dataDictionary.Add("From", "" + description);
		AnalyticsTracker.Instance().LogEvent( "GoldAwarded", dataDictionary );

		if (PlayerInventory.Instance() != null)
		{
			PlayerInventory.Instance().ItemPurchased("Gold", num, Purchases.eProduct.NUM_PRODUCTS);
		}
	}

	public void AwardIAPZomberries( int num, Purchases.eProduct product = Purchases.eProduct.NUM_PRODUCTS )
	{
		m_numZomberries += num;	// sv
		m_numZomberriesPaidFor += num;

		// Analytics
		Dictionary<string, string> dataDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		dataDictionary.Add( "CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString() );
		dataDictionary.Add( "TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed() );
		dataDictionary.Add( "Amount", "" + num );
		AnalyticsTracker.Instance().LogEvent( "Gold_IAP", dataDictionary );

		if (PlayerInventory.Instance() != null)
		{
			PlayerInventory.Instance().ItemPurchased("Gold", num, product);
		}
	}

	public void AdjustZomberries( int amount )
	{
		m_numZomberries = (SecureInt)Mathf.Max( m_numZomberries + amount, 0 ); // sv
	}

	public int GetNumCredits()
	{
		// Includes stage credits not yet banked, so this total drops if the scenario is quit.
		return m_numCredits.GetValue() + m_creditsFromStage.GetValue();
	}

	public void SpendCredits( int num, string description )
	{
		if (PlayerInventory.Instance() != null)
		{
			PlayerInventory.Instance().ItemConsumed("Credits", num);
		}

		// Example: with 30 stage and 100 banked credits, spending 50 takes 30 from the stage pool
		// and 20 from banked, leaving 0 and 80. The inventory was told the full 50 above, but the
		// analytics Amount below logs only the 20 taken from banked credits.
		if( m_creditsFromStage > 0 )
		{
			// Take the stage credits first
			int numFromStage = Mathf.Min( m_creditsFromStage, num );

			m_creditsFromStage -= numFromStage; // sv
			num -= numFromStage;
		}

		m_numCredits -= num; // sv

		// Analytics
		Dictionary<string, string> dataDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		dataDictionary.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
		dataDictionary.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
		dataDictionary.Add("Currency", "Credits");
		dataDictionary.Add("Amount", num.ToString());
		dataDictionary.Add("Item", description);
		AnalyticsTracker.Instance().LogEvent("GameCurrencySpent", dataDictionary);
	}

	public void AdjustCredits( int amount )
	{
		if( amount < 0 )
		{
			// This is designed to remove credits which return the player to a previous state (i.e. at stage start)
			// Thus it's important that if the player has credits from the stage we deduct stage credits before player credits
			int numToRemove = -amount;

			if( m_creditsFromStage > 0 )
			{
				// Take the stage credits first
				int numFromStage = Mathf.Min( m_creditsFromStage, numToRemove );

				m_creditsFromStage -= numFromStage; // sv
				numToRemove -= numFromStage;
			}

			// Example: with 20 stage and 50 banked credits, an amount of -30 leaves 0 and 40. An
			// amount of -100 removes the 20 stage credits and clamps banked at 0.
			m_numCredits = (SecureInt)Mathf.Max( m_numCredits - numToRemove, 0 ); // sv
		}
		else
		{
			// Positive amounts go straight to banked credits, not to the stage pool.
			m_numCredits = (SecureInt)Mathf.Max( m_numCredits + amount, 0 ); // sv
		}
	}

	public void AwardCredits( int num )
	{
		// These go to the stage pool, so they are kept only once OnScenarioComplete banks them.
		// AwardIAPCredits adds to banked credits directly instead.
		m_creditsFromStage += num; // sv
		
		if (PlayerInventory.Instance() != null)
		{
			PlayerInventory.Instance().ItemPurchased("Credits", num, Purchases.eProduct.NUM_PRODUCTS);
		}
	}

	public void AwardIAPCredits( int num, Purchases.eProduct product )
	{
		m_numCredits += num; // sv

		if (PlayerInventory.Instance() != null)
		{
			PlayerInventory.Instance().ItemPurchased("Credits", num, product);
		}
	}

	public int GetPoints()
	{
		return m_points;
	}

	public void AwardPoints( int num )
	{
		m_points += num; // sv
		SigslotController.SendSignal( "OnPointsRewarded", num );

		// Is there a war points boost?
		int extraPoints = Mathf.FloorToInt( num * Instance().GetBoostAmount( eBoostType.SCORE ) );
		if( extraPoints > 0 )
		{
			m_points += extraPoints; // sv
			SigslotController.SendSignal( "OnWarPointsBoostAwarded", extraPoints );
		}
	}

	public void PointsSyncedFromServer( int serverPoints )
	{
		// The server value can only raise local points. A server value of 200 against a local 150
		// sets 200, while 100 leaves 150.
		if( serverPoints > m_points )
		{
			m_points = serverPoints;
		}
	}

	/// <summary>
	/// Has a side effect: a true result moves m_maxPoints up to m_points, so a second call with no
	/// new points returns false.
	/// </summary>
	public bool GetPointsDirty()
	{
		if( m_points > m_maxPoints )
		{
			m_maxPoints = m_points;
			return true;
		}

		return false;
	}

	public void AwardBoost( eBoostType type, float amount, float durationInDays )
	{
		Boost boost = new Boost();
		boost.boostType = type;
		boost.amount = amount; // sv
		// Expiry is stored in days, while the notification gets the same duration converted to
		// seconds. Boosts of one type stack, because GetBoostAmount sums every unexpired one.
		boost.expiryDate = CurrentTime.GetCurrentTimeInDays() + durationInDays;
		
		m_boosts.Add( boost );

		NotificationManager.Instance().SetBoostExpireTime( type, MathUtils.DaysToSeconds( durationInDays ) );
	}

	public float GetBoostAmount( eBoostType type )
	{
		float amount = 0;
		float now = CurrentTime.GetCurrentTimeInDays();
		// Walks backwards so that RemoveAt does not shift entries not yet visited. Expired boosts
		// of every type are pruned, not only the requested type, and a boost expiring exactly now
		// still counts.
		for( int i=m_boosts.Count-1; i>=0; --i )
		{
			if( m_boosts[i].expiryDate < now )
			{
				m_boosts.RemoveAt( i );
				continue;
			}
			
			if( m_boosts[i].boostType == type )
			{
				amount += m_boosts[i].amount;
			}
		}

		return amount;
	}

	public void AddBonusGrenade( float durationInDays )
	{
		m_bonusGrenades.Add( CurrentTime.GetCurrentTimeInDays() + durationInDays );
	}

	public int GetNumBonusGrenades()
	{
		// Destroy any expired grenades
		int numGrenades = 0;
		float now = CurrentTime.GetCurrentTimeInDays();
		// Uses the same backward pruning as GetBoostAmount, and a grenade expiring exactly now
		// still counts.
		for( int i=m_bonusGrenades.Count-1; i>=0; --i )
		{
			if( m_bonusGrenades[i] < now )
			{
				m_bonusGrenades.RemoveAt( i );
				continue;
			}

			++numGrenades;
		}

		return numGrenades;
	}

	public int GetNumHealthPacks()
	{
		return m_healthPacks;
	}

	public void AddHealthPacks( int num )
	{
		m_healthPacks += num; // sv
	}

	public void SpendHealthPack()
	{
		// Decrements and then clamps, so spending with none left keeps the count at 0.
		m_healthPacks--; // sv
		m_healthPacks = (SecureInt)Mathf.Max( 0, m_healthPacks ); 
	}
}
