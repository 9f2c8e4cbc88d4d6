/*
 * Answers locale questions through JNI, calling java.util.Locale.getDefault and java.util.Currency
 * on Android. Off Android, or where Java returns null or an empty string, each getter falls back
 * to a .NET CultureInfo or RegionInfo. GetCulture and GetRegion use en-US when the host culture is
 * invariant or has no region that can be built. CallLocale and CallCurrency dispose their Java
 * class handles after each call, so every getter makes fresh JNI calls.
 */
using System;
using System.Globalization;
using UnityEngine;

// The device's locale: asks Android's java.util.Locale / java.util.Currency, and falls back to the host's culture
// (en-US when the host has none) where Java gives no answer.
public class LocaleAndroid
{
	// "en"
	public static string GetLanguage()
	{
		string language = CallLocale("getLanguage");
		return !string.IsNullOrEmpty(language) ? language : GetCulture().TwoLetterISOLanguageName;
	}

	// "English"
	public static string GetLanguageName()
	{
		// Passing an English Locale asks Java for the language's name written in English, not in
		// the language itself.
		string name = CallLocale("getDisplayLanguage", "en");
		if (!string.IsNullOrEmpty(name))
		{
			return name;
		}
		// A two-letter code gives the neutral culture, whose EnglishName is the plain language
		// name, such as English for en.
		return CultureInfo.GetCultureInfo(GetCulture().TwoLetterISOLanguageName).EnglishName;
	}

	// "US"
	public static string GetCountry()
	{
		string country = CallLocale("getCountry");
		return !string.IsNullOrEmpty(country) ? country : GetRegion().TwoLetterISORegionName;
	}

	// "USD"
	public static string GetCurrency()
	{
		string currency = CallCurrency("getCurrencyCode");
		return !string.IsNullOrEmpty(currency) ? currency : GetRegion().ISOCurrencySymbol;
	}

	// "$"
	public static string GetCurrencySymbol()
	{
		string symbol = CallCurrency("getSymbol");
		return !string.IsNullOrEmpty(symbol) ? symbol : GetRegion().CurrencySymbol;
	}

	private static AndroidJavaObject GetJavaLocale(AndroidJavaClass localeClass)
	{
		return localeClass.CallStatic<AndroidJavaObject>("getDefault");
	}

	private static string CallLocale(string method, string displayLanguage = null)
	{
		if (!JNIUtils.RunningOnAndroid())
		{
			return null;
		}
		using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
		{
			AndroidJavaObject locale = GetJavaLocale(localeClass);
			if (locale == null)
			{
				return null;
			}
			if (displayLanguage == null)
			{
				return locale.Call<string>(method);
			}
			using (AndroidJavaObject inLocale = new AndroidJavaObject("java.util.Locale", displayLanguage))
			{
				return locale.Call<string>(method, inLocale);
			}
		}
	}

	private static string CallCurrency(string method)
	{
		if (!JNIUtils.RunningOnAndroid())
		{
			return null;
		}
		using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
		{
			AndroidJavaObject locale = GetJavaLocale(localeClass);
			if (locale == null)
			{
				return null;
			}
			using (AndroidJavaClass currencyClass = new AndroidJavaClass("java.util.Currency"))
			{
				// Currency.getInstance looks up the currency used in the default locale's country.
				AndroidJavaObject currency = currencyClass.CallStatic<AndroidJavaObject>("getInstance", locale);
				return currency != null ? currency.Call<string>(method) : null;
			}
		}
	}

	private static CultureInfo GetCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		if (string.IsNullOrEmpty(culture.Name) || culture.TwoLetterISOLanguageName == "iv")
		{
			culture = CultureInfo.GetCultureInfo("en-US");
		}
		return culture;
	}

	private static RegionInfo GetRegion()
	{
		CultureInfo culture = GetCulture();
		try
		{
			// RegionInfo needs a specific culture, so a neutral one such as fr is first turned
			// into its default specific culture, such as fr-FR.
			return new RegionInfo(culture.IsNeutralCulture ? CultureInfo.CreateSpecificCulture(culture.Name).Name : culture.Name);
		}
		catch (ArgumentException)
		{
			// A culture that yields no region throws ArgumentException and falls back to the US
			// region.
			return new RegionInfo("en-US");
		}
	}
}
