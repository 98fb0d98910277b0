/*
 * Android implementation of the native bindings, reading device facts through Unity's
 * AndroidJavaClass/AndroidJavaObject wrappers on the current activity and on platform classes.
 * Density, country code, device id and preferred languages are read once and cached in fields,
 * where -1, an empty string or an empty array means not read yet. DeviceFormFactor is computed
 * from Density, and CanOpenWebpage relies on IsAppInstalled for app URL schemes.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix
{
	public class NativeAndroidBindings : INativeBindings
	{
		/// <summary>
		/// -1 marks density as not yet fetched, and the Density getter replaces it on first access.
		/// </summary>
		private float density = -1;
		private string deviceuuid = string.Empty;
		private string countryCode = string.Empty;
		private string[] preferredLanguages = new string[0];
		
		private readonly string NotificationIdsKey = "AndroidLocalNotificationIds";

		public float Density
		{
			get 
			{
				if (Mathf.Approximately(density, -1))
				{
					// Follows currentActivity to its window manager, then to the default display,
					// which fills the metrics object. Each using block releases its Java
					// reference.
					using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						using (AndroidJavaClass displayMetricsClass = new AndroidJavaClass("android.util.DisplayMetrics"))
						{
							using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
							{
								using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
								{
									using (AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager"))
									{
										using (AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
										{
											display.Call("getMetrics", metrics);
											// Android's density is the scale factor relative to
											// 160 dpi, e.g. 3.0 on a 480 dpi screen.
											density = metrics.Get<float>("density");
										}
									}
								}
							}
						}
					}
				}
				
				return density;
			}
		}
			
		public DeviceFormFactor DeviceFormFactor
		{
			get
			{
				// Example: 1080x1920 at density 3 gives 480 pixels per inch, so 2.25 by 4 inches
				// with a diagonal of about 4.59, which is a Phone. 1600x2560 at density 2 gives 5
				// by 8 inches with a diagonal of about 9.43, which is a Tablet.
				float pixelsPerInch = 160 * Density;
				float horizontalInchesSquared = Mathf.Pow(Screen.width / pixelsPerInch, 2);
				float verticalInchesSquared = Mathf.Pow(Screen.height / pixelsPerInch, 2);

				// Note, we're not doing *Physical* inches (as in measuring the device display itself), but this is all relative.
				if (Mathf.Sqrt(horizontalInchesSquared + verticalInchesSquared) < 6.0f)
				{
					return DeviceFormFactor.Phone;
				}
				else
				{
					return DeviceFormFactor.Tablet;
				}

			}			
		}

		public void RateThisApp(string appId, string title, string body)
		{
			// Opens the store listing by package id; title and body are not used on Android.
			Application.OpenURL("market://details?id=" + appId);
		}
		
		public bool CanOpenWebpage(string url)
		{
			// App-specific schemes are answered by whether the app's package is installed. A null
			// url throws here.
			if (url.StartsWith("fb://"))
			{
				return IsAppInstalled("com.facebook.katana");
			}
			if (url.StartsWith("twitter://"))
			{
				return IsAppInstalled("com.twitter.android");
			}

			bool result = false;
			using (AndroidJavaClass webFilter = new AndroidJavaClass("android.webkit.URLUtil"))
			{
				// URLUtil.isValidUrl checks the form of the string, not whether the page can be
				// reached.
				result = webFilter.CallStatic<bool>("isValidUrl", url);
			}

			return result;
		}
		
		public bool IsAppInstalled(string app)
		{
			// Package names are compared case-insensitively; the lookup takes the name as given.
			string lowerApp = app.ToLowerInvariant();

			bool result = false;
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager"))
					{
						try
						{
							// getPackageInfo throws for an unknown package, and the catch below
							// turns that into false.
							AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", app, 0);
							string packageName = packageInfo.Get<string>("packageName").ToLowerInvariant();
							packageInfo.Dispose();
							
							result = (packageName == lowerApp);
						}
						catch
						{
							result = false;
						}
					}
				}
			}
			
			return result;
		}
		
		public void OpenWebpage(string url)
		{
		}

		public string FormatCurrency(decimal amount, string currencySymbol)
		{
			using (AndroidJavaClass currencyClass = new AndroidJavaClass("java.util.Currency"))
			{
				// Java's Currency.getInstance expects an ISO 4217 code such as "EUR" and throws
				// for anything else.
				AndroidJavaObject currency = currencyClass.CallStatic<AndroidJavaObject>("getInstance", currencySymbol);
				
				string result = currency.Call<string>("getSymbol");
				// The amount is appended with no separator, using C# decimal formatting under the
				// current culture, e.g. "$" and 4.99 give "$4.99".
				result = result + amount;
				
				currency.Dispose();
				return result;
			}
		}
	
		private List<object> NotificationIds
		{
			get
			{
				// Reads the list from the storage that lasts forever. A missing or wrongly typed
				// entry is replaced by a new empty list stored under the key, so later changes to
				// the returned list land in storage.
				Dictionary<string,object> storage = Storage.Get(StorageLifecycle.Forever).Root;
				
				if (storage.ContainsKey(NotificationIdsKey))
				{
					object list = storage[NotificationIdsKey];
					
					if (list is List<object>)
					{
						return list as List<object>;
					}
					else
					{
						Debug.LogWarning(string.Format("Storage[{0}] is not List<int>, but it is {1}", NotificationIdsKey, list.GetType().Name));
					}
				}
				
				List<object> emptyList = new List<object>();
				storage[NotificationIdsKey] = emptyList;
				
				return emptyList;
			}
		}
		
		public string[] GetPreferredLanguages()
		{
			if (preferredLanguages.Length == 0)
			{
				using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
				{
					AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
	                string language = locale.Call<string>("getLanguage");
					string country = locale.Call<string>("getCountry");
	                if (!string.IsNullOrEmpty(language) && !string.IsNullOrEmpty(country))
	                {
	                    // Builds a tag such as "en-GB" from Java's lowercase language and
	                    // uppercase country codes.
	                    preferredLanguages = new string[] { language + "-" + country };
	                }
	                else
	                {
						//In case of faults, default back to en-US
						preferredLanguages = new string[] { "en-US" };
	                }
					
					locale.Dispose();
				}
			}
			
			return preferredLanguages;
		}
		
		public string CountryCode
		{
			get
			{
				// An empty result from Locale is not cached, so it is queried again on each
				// access.
				if (String.IsNullOrEmpty(countryCode))
				{
					using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
					{
						AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
						countryCode = locale.Call<string>("getCountry");
						
						locale.Dispose();
					}
				}
				
				return countryCode;
			}
		}

		public string DeviceUUID 
		{
			get 
			{
				if (string.IsNullOrEmpty(deviceuuid))
				{
					using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
						{
							AndroidJavaObject context = activity.Call<AndroidJavaObject>("getContentResolver");
							AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
							// Reads ANDROID_ID through the content resolver. A null or empty value
							// leaves the cache unset, so it is fetched again next time.
							this.deviceuuid = secure.CallStatic<string>("getString", context, "android_id");
							
							secure.Dispose();
							context.Dispose();
						}
					}
				}
				
				return deviceuuid;
			}
		}

		public string UniqueID
		{
			get
			{
				
				// PlayerPrefs returns an empty string when the key was never set.
				return PlayerPrefs.GetString ("nativebindings_uniqueID");
			}
		}
		
		public string Referrer
		{
			get
			{
				return "";
			}
		}
	
		public string DeviceOSVersion
		{
			get
			{
				string result;
				try
				{	
					// Build.VERSION.RELEASE is the user-visible version string. Any failure is
					// logged, and the empty string is returned instead.
					using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
					{
						result = version.GetStatic<string>("RELEASE");
					}
				}
				catch (Exception e)
				{
					Debug.LogError ("[CIG] Got Exception " + e.Message);
					
					result = string.Empty;
				}
				
				return result;
			}
		}
		
		public void ShowSpinner()
		{
		}
		
		public void HideSpinner()
		{
		}
		
		public void AdWordsReportConversion(string conversionId, string label, string value, bool isRepeatable)
		{
		}
		
		public void OpenAppInStore(string appId, string appUrl, string referrer)
		{
			// Only appUrl is used, and appId and referrer are ignored.
			Application.OpenURL(appUrl);
		}
		
		public void GoogleAnalyticsInitialize(string trackingId)
		{
		}
		
		public void GoogleAnalyticsSendEvent(string category, string action, string label, long value)
		{
		}
		
		public void GoogleAnalyticsSendView(string screen)
		{
		}
		
		public void GoogleAnalyticsSendPurchase(string orderId, string productId, string name, string category, double euroPrice)
		{
		}
		
		public bool RepositionAdmobBanner(int bottomMargin)
		{
			return false;
		}
		
		public void ShowPopup(string title, string message)
		{
		}
		
		public void ShowPopup(string title, string message, string button)
		{
		}
	}
}
