/*
 * Loads the product catalogue from a CSV text asset at Start and answers lookups by product enum.
 * Each data row gives a store id, a title and description, and currency-price pairs, and is stored
 * under the enum whose name matches the id. Price and currency queries use the device country from
 * LocaleAndroid and fall back to US prices, "$" and "USD" when the country has no entry. Static
 * helpers map ids to enums and sort products into pack groups and dialog purchase types.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;

public class Purchases : MonoBehaviour
{
	/// <summary>
	/// Enum names double as store ids, because GetProductEnum compares names case-insensitively.
	/// NUM_PRODUCTS marks an unknown product and sets the dictionary's initial capacity.
	/// </summary>
	public enum eProduct
	{
		GOLD_PACK_1,
		GOLD_PACK_2,
		GOLD_PACK_3,
		GOLD_PACK_4,
		GOLD_PACK_5,
		GOLD_PACK_6,
		CREDITS_PACK_1,
		CREDITS_PACK_2,
		CREDITS_PACK_3,
		CREDITS_PACK_4,
		CREDITS_PACK_5,
		CREDITS_PACK_6,
		RESEARCH_PACK_1,
		RESEARCH_PACK_2,
		RESEARCH_PACK_3,
		SOLDIER_1,
		SOLDIER_2,
		RAPIER_1,
		GRENADES_1,
		XP_BOOST_1,
		XP_BOOST_2,
		HEALTH_PACK_1,
		RESEARCH_PACK_4,
		OFFER_PACK_1,
		OFFER_PACK_2,
		OFFER_PACK_3,
		OFFER_PACK_4,
		SOLDIER_3,
		SOLDIER_4,
		NUM_PRODUCTS
	};

	/// <summary>
	/// Column positions in a CSV row: ID is column 0 and PRICE is column 6.
	/// </summary>
	private enum eProductField
	{
		ID,
		STATE,
		TYPE,
		AUTO_TRANS,
		LOCALE_TITLE_DESC,
		AUTO_FILL_PRICES,
		PRICE,
	};

	private class ProductData
	{
		public string							id = string.Empty;
		public string							title = string.Empty;
		public string							desc = string.Empty;
		/// <summary>
		/// Keys are the first token of each price pair, and GetProductPrice looks them up by
		/// country code.
		/// </summary>
		public Dictionary<string,float> 		prices = new Dictionary<string, float>();
	};

	private Dictionary<eProduct, ProductData>	m_products = new Dictionary<eProduct, ProductData>( (int) eProduct.NUM_PRODUCTS );

	private static Purchases g_instance = null;

	void Start()
	{
		TextAsset textAsset = (TextAsset) Resources.Load( "InAppPurchases/in_app_products_com_obrerel_globaloutbreak.csv", typeof( TextAsset ) );
		if( textAsset == null )
		{
			return;
		}

		using( StringReader reader = new StringReader( textAsset.text ) )
		{
			// parse header
			string line = reader.ReadLine();

			while( ( line = reader.ReadLine() ) != null )
			{
				string[] tokens = CsvSplit( line, ',' );

				// The title and description column is split on ';' and parts 1 and 2 are used, so
				// it needs at least three parts; part 0 is not read.
				string title_desc = tokens[ (int) eProductField.LOCALE_TITLE_DESC ];
				string[] title_desc_tokens = title_desc.Split( new char[] { ';' } );

				string priceString = tokens[ (int) eProductField.PRICE ];
				string[] priceTokens = priceString.Split( new char[] { ';' } );

				ProductData product = new ProductData();
				product.id = tokens[ (int) eProductField.ID ];
				product.title = title_desc_tokens[ 1 ].Trim();
				product.desc = title_desc_tokens[ 2 ].Trim();

				// can potentially support multiple currencies, though we probably want to auto convert and stick with one currency
				for( int i = 0; i < priceTokens.Length; i += 2 )
				{
					string currency = priceTokens[ i ].Trim();
					float price = float.Parse( priceTokens[ i + 1 ] ) / 1000000.0f;
					product.prices[ currency ] = price;
				}

				// Rows whose id matches no enum name are stored under NUM_PRODUCTS, and each such
				// row overwrites the previous one.
				eProduct productEnum = GetProductEnum( product.id );
				m_products[ productEnum ] = product;
			}
		}

		// Set only after parsing, so Instance stays null if the asset is missing.
		g_instance = this;
	}

	public string GetProductID( eProduct product )
	{
		// NUM_PRODUCTS returns a placeholder. Any other product must have a CSV row, because the
		// dictionary indexer throws for a missing key.
		return product != eProduct.NUM_PRODUCTS ?
			m_products[ product ].id :
			"UnknownID";
	}

	public string GetProductTitle( eProduct product )
	{
		return product != eProduct.NUM_PRODUCTS ?
			m_products[ product ].title :
			"UnknownTitle";
	}

	public string GetProductDescription( eProduct product )
	{
		return product != eProduct.NUM_PRODUCTS ?
			m_products[ product ].desc :
			"UnknownDesc";
	}

	public float GetProductPrice( eProduct product )
	{
		if( product == eProduct.NUM_PRODUCTS )
		{
			return 0.0f;
		}

		// An unknown country falls back to the row's US price, so every row needs a US entry.
		string country = LocaleAndroid.GetCountry();
		if( m_products[ product ].prices.ContainsKey( country ) == false )
		{
			country = "US";
		}

		return m_products[ product ].prices[ country ];
	}

	public string GetCurrencySymbol()
	{
		string country = LocaleAndroid.GetCountry();
		// CREDITS_PACK_1 is the sample product. If it has a price for this country, the device's
		// own symbol is used; otherwise "$" is returned, matching the US price fallback.
		if( m_products[ eProduct.CREDITS_PACK_1 ].prices.ContainsKey( country ) == true )
		{
			return LocaleAndroid.GetCurrencySymbol();
		}

		return "$";
	}

	public string GetCurrencyCode()
	{
		// Uses the same CREDITS_PACK_1 check as GetCurrencySymbol: the device currency if that
		// pack is priced for this country, otherwise "USD".
		string country = LocaleAndroid.GetCountry();
		if( m_products[ eProduct.CREDITS_PACK_1 ].prices.ContainsKey( country ) == true )
		{
			return LocaleAndroid.GetCurrency();
		}

		return "USD";
	}

	public static eProduct GetProductEnum( string id )
	{
		// Searches the enum names in order. An id that matches none is logged and returns
		// NUM_PRODUCTS.
		for( int i = 0; i < (int)eProduct.NUM_PRODUCTS; i++ )
		{	
			eProduct product = (eProduct)i;
			if( string.Compare( id, product.ToString(), true ) == 0 )
			{
				return product;
			}
		}

		Debug.Log( "ID: " + id + " = ?" );
		return eProduct.NUM_PRODUCTS;
	}

	public static bool IsABoost( eProduct product )
	{
		return product == eProduct.XP_BOOST_1 ||
			product == eProduct.XP_BOOST_2;
	}

	public static bool IsCreditPack( eProduct product )
	{
		return product == eProduct.CREDITS_PACK_1 ||
			product == eProduct.CREDITS_PACK_2 ||
			product == eProduct.CREDITS_PACK_3 ||
			product == eProduct.CREDITS_PACK_4 ||
			product == eProduct.CREDITS_PACK_5 ||
			product == eProduct.CREDITS_PACK_6;
	}

	public static bool IsGoldPack( eProduct product )
	{
		return product == eProduct.GOLD_PACK_1 ||
			product == eProduct.GOLD_PACK_2 ||
			product == eProduct.GOLD_PACK_3 ||
			product == eProduct.GOLD_PACK_4 ||
			product == eProduct.GOLD_PACK_5 ||
			product == eProduct.GOLD_PACK_6;
	}

	public static bool IsSoldier( eProduct product )
	{
		return product == eProduct.SOLDIER_1 ||
			product == eProduct.SOLDIER_2 ||
			product == eProduct.SOLDIER_3 ||
			product == eProduct.SOLDIER_4;
	}

	public static bool IsResearchPointsPack( eProduct product )
	{
		return product == eProduct.RESEARCH_PACK_1 ||
			product == eProduct.RESEARCH_PACK_2 ||
			product == eProduct.RESEARCH_PACK_3 ||
			product == eProduct.RESEARCH_PACK_4;
	}

	/// <summary>
	/// Splits on the separator outside double quotes and drops the quote characters. For example,
	/// a,"b,c",d gives a, b,c and d. Empty fields between separators are kept, but an empty last
	/// field is dropped, so a,b, gives two tokens.
	/// </summary>
	private string[] CsvSplit( string text, char seperator )
	{
		List<string> tokens = new List<string>();

		string str = string.Empty;
		bool inQuote = false;
		for( int i = 0; i < text.Length; i++ )
		{
			if( text[ i ] == '"' )
			{
				inQuote = !inQuote;
			}
			else if( text[ i ] == seperator && inQuote == false )
			{
				tokens.Add( str );
				str = string.Empty;
			}
			else
			{
				str += text[ i ];
			}
		}

		if( str.Length > 0 )
		{
			tokens.Add( str );
		}

		return tokens.ToArray();
	}

	/// <summary>
	/// Gold packs map to ZOMBERRIES. Every product outside the credit, gold and research packs,
	/// including NUM_PRODUCTS, maps to SPECIALS.
	/// </summary>
	public static global::IAPDialog.ePurchaseType GetPurchaseType( eProduct product )
	{
		switch( product )
		{
		case eProduct.CREDITS_PACK_1:
		case eProduct.CREDITS_PACK_2:
		case eProduct.CREDITS_PACK_3:
		case eProduct.CREDITS_PACK_4:
		case eProduct.CREDITS_PACK_5:
		case eProduct.CREDITS_PACK_6:
			return global::IAPDialog.ePurchaseType.CREDITS;
		case eProduct.GOLD_PACK_1:
		case eProduct.GOLD_PACK_2:
		case eProduct.GOLD_PACK_3:
		case eProduct.GOLD_PACK_4:
		case eProduct.GOLD_PACK_5:
		case eProduct.GOLD_PACK_6:
			return global::IAPDialog.ePurchaseType.ZOMBERRIES;
		case eProduct.RESEARCH_PACK_1:
		case eProduct.RESEARCH_PACK_2:
		case eProduct.RESEARCH_PACK_3:
		case eProduct.RESEARCH_PACK_4:
			return global::IAPDialog.ePurchaseType.RESEARCH_POINTS;
		default:
			return global::IAPDialog.ePurchaseType.SPECIALS;
		}
	}

	public static Purchases Instance()
	{
		return g_instance;
	}
}
