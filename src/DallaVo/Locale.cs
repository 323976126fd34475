/*
 * Reads the device's default java.util.Locale through Unity's Android Java interop and exposes its
 * country, language and script in lower case. Identifier and LanguageCode join those parts. The EU
 * and GDPR checks classify a two-letter country code. CultureInfo turns LanguageCode into a .NET
 * culture, falling back to en-US.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace DallaVo {
	public static class Locale {
		/// <summary>
		/// Cached on first use, so every property reads the locale that was the default at that
		/// moment.
		/// </summary>
		private static AndroidJavaObject androidLocaleObject;
		private static AndroidJavaObject AndroidLocale {
			get {
				if(androidLocaleObject == null) {
					androidLocaleObject = new AndroidJavaClass("java.util.Locale").CallStatic<AndroidJavaObject>("getDefault");
				}
				return androidLocaleObject;
			}
		}

		private static string LocaleGetRegion() {
			return AndroidLocale.Call<string>("getCountry");
		}

		private static string LocaleGetLanguage() {
			return AndroidLocale.Call<string>("getLanguage");
		}

		private static string LocaleGetScript() {
			return AndroidLocale.Call<string>("getScript");
		}

		public static string Region {
			get {
				return LocaleGetRegion().ToLower();
			}
		}

		public static string Language {
			get {
				return LocaleGetLanguage().ToLower();
			}
		}

		public static string ScriptCode {
			get {
				return LocaleGetScript().ToLower();
			}
		}
		
		/// <summary>
		/// Puts an underscore before the region: zh, hant and tw give zh-hant_tw, and en with no
		/// script plus us gives en_us.
		/// </summary>
		public static string Identifier {
			get {
				StringBuilder stringBuilder = new StringBuilder(Language);
				string scriptCode = ScriptCode;
				if(!string.IsNullOrEmpty(scriptCode)) {
					stringBuilder.Append("-" + scriptCode);
				}
				stringBuilder.Append("_" + Region);
				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// Joins the parts with hyphens only, for example en-us or zh-hant-tw, which is the form
		/// CultureInfo below parses.
		/// </summary>
		public static string LanguageCode {
			get {
				StringBuilder stringBuilder = new StringBuilder(Language);
				string scriptCode = ScriptCode;
				if(!string.IsNullOrEmpty(scriptCode)) {
					stringBuilder.Append("-" + scriptCode);
				}
				stringBuilder.Append("-" + Region);
				return stringBuilder.ToString();
			}
		}

		public static bool EuRegion {
			get {
				return IsEuRegion(Region);
			}
		}

		public static bool GdprRegion {
			get {
				return IsGdprRegion(Region);
			}
		}
		
		/// <summary>
		/// Upper-cases the code before matching, so gb and GB both count; other codes fall through
		/// to IsEuRegion. A null region throws on ToUpper.
		/// </summary>
		public static bool IsGdprRegion(string region) {
			string regionUpper = region.ToUpper();
			switch(regionUpper) {
				// UK is under GDPR regulation as well
				case "GB":
					return true;
			}
			return IsEuRegion(region);
		}

		public static bool IsEuRegion(string region) {
			string regionUpper = region.ToUpper();
			switch(regionUpper) {
				case "AT":
				case "BE":
				case "BG":
				case "HR":
				case "CY":
				case "CZ":
				case "DK":
				case "EE":
				case "FI":
				case "FR":
				case "DE":
				case "GR":
				case "HU":
				case "IE":
				case "IT":
				case "LV":
				case "LT":
				case "LU":
				case "MT":
				case "NL":
				case "PL":
				case "PT":
				case "RO":
				case "SK":
				case "SI":
				case "ES":
				case "SE":
					return true;
			}
			return false;
		}

		public static string DefaultLanguageCode {
			get {
				return "en-US";
			}
		}

		private static CultureInfo cultureInfo;
		/// <summary>
		/// Built once and cached; if the constructor rejects LanguageCode it throws, and en-US is
		/// used instead.
		/// </summary>
		public static CultureInfo CultureInfo {
			get {
				if(cultureInfo == null) { 
					try {
						cultureInfo = new CultureInfo(LanguageCode); 
					} catch {
						cultureInfo = new CultureInfo(DefaultLanguageCode);
					}
				}
				return cultureInfo;
			}
		}
	}
}
