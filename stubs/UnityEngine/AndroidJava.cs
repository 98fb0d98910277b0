// Stand-in for the Unity engine: AndroidJavaClass and AndroidJavaObject.
// THIS IS A DEVICE STAND-IN: there is no Java VM. A small made-up phone answers the calls that the
// game's Android code makes (LanvoRix.NativeAndroidBindings, CIG.AndroidConsentRequester), from this
// machine where it has the same fact (locale language and country, OS version) and from fixed device
// values where it has none (a 6.1-inch phone's display metrics, a fixed android_id, no other apps
// installed). A call the stand-in does not know returns default(T).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            // The constructor arguments are ignored and no Java object is made, while Unity's
            // constructor creates one and throws AndroidJavaException when the class cannot be
            // found.
            _className = className;
        }

        internal string ClassName
        {
            get { return _className; }
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidDevice.Call(this, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return To<T>(AndroidDevice.Call(this, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidDevice.CallStatic(_className, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return To<T>(AndroidDevice.CallStatic(_className, methodName, args));
        }

        public T Get<T>(string fieldName)
        {
            object value;
            // Only values stored by Set are read, and an unset field gives default(T), while Unity
            // reads the Java field and throws AndroidJavaException when it does not exist.
            return _fields.TryGetValue(fieldName, out value) ? To<T>(value) : default(T);
        }

        public void Set<T>(string fieldName, T val)
        {
            _fields[fieldName] = val;
        }

        public T GetStatic<T>(string fieldName)
        {
            return To<T>(AndroidDevice.GetStatic(_className, fieldName));
        }

        /// <summary>
        /// Does nothing, while Unity's Dispose releases the object's JNI reference.
        /// </summary>
        public void Dispose()
        {
        }

        private static T To<T>(object value)
        {
            if (value is T) return (T)value;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>A Java exception thrown by a call, as Unity reports it.</summary>
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    /// <summary>The made-up phone that answers the Java calls.</summary>
    internal static class AndroidDevice
    {
        private const string AndroidId = "9774d56d682e549c";
        private const float ScreenInches = 6.1f;
        private const float Density = 3f;
        private const string ConsentClass = "net.obnevex.consentrequester.ConsentRequester";

        private static readonly HashSet<string> ConsentCountries = new HashSet<string>
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT",
            "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB"
        };

        private static readonly Dictionary<string, string> _currencySymbols = new Dictionary<string, string>();
        private static bool _consentRequested;

        public static object GetStatic(string className, string fieldName)
        {
            switch (className + "." + fieldName)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return new AndroidJavaObject("android.app.Activity");
                case "android.os.Build$VERSION.RELEASE":
                    return Environment.OSVersion.Version.ToString();
                default:
                    // An unknown static field gives null, while Unity throws AndroidJavaException
                    // for a field Java does not have.
                    return null;
            }
        }

        public static object CallStatic(string className, string methodName, object[] args)
        {
            switch (className + "." + methodName)
            {
                case "android.webkit.URLUtil.isValidUrl":
                    Uri uri;
                    // Any absolute URI passes, such as a mailto: or ftp: address, while Android's
                    // URLUtil.isValidUrl accepts only its own schemes, such as http, https, file
                    // and content.
                    return Arg(args, 0) is string && Uri.TryCreate((string)Arg(args, 0), UriKind.Absolute, out uri);
                case "java.util.Locale.getDefault":
                    return new AndroidJavaObject("java.util.Locale");
                case "java.util.Currency.getInstance":
                    return CurrencyInstance(Arg(args, 0) as string);
                case "android.provider.Settings$Secure.getString":
                    return "android_id".Equals(Arg(args, 1)) ? AndroidId : null;
                case ConsentClass + ".isLocatedInEU":
                    string country = Country();
                    return country == null || ConsentCountries.Contains(country);
                case ConsentClass + ".hasRequestedConsent":
                    return _consentRequested;
                case ConsentClass + ".showConsentDialog":
                    // Nobody answers the dialog, so consent is asked for but never given.
                    _consentRequested = true;
                    return null;
                case ConsentClass + ".resetConsent":
                    _consentRequested = false;
                    return null;
                case ConsentClass + ".hasConsent":
                case ConsentClass + ".isShowingConsentDialog":
                    return false;
                default:
                    // An unlisted method returns null here, while Unity throws
                    // AndroidJavaException when the Java method does not exist.
                    return null;
            }
        }

        public static object Call(AndroidJavaObject target, string methodName, object[] args)
        {
            switch (target.ClassName + "." + methodName)
            {
                case "android.app.Activity.getWindowManager":
                    return new AndroidJavaObject("android.view.WindowManager");
                case "android.app.Activity.getPackageManager":
                    return new AndroidJavaObject("android.content.pm.PackageManager");
                case "android.app.Activity.getContentResolver":
                    return new AndroidJavaObject("android.content.ContentResolver");
                case "android.view.WindowManager.getDefaultDisplay":
                    return new AndroidJavaObject("android.view.Display");
                case "android.view.Display.getMetrics":
                    FillDisplayMetrics(Arg(args, 0) as AndroidJavaObject);
                    return null;
                case "android.content.pm.PackageManager.getPackageInfo":
                    // No other app is installed on the stand-in phone.
                    throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + Arg(args, 0));
                case "java.util.Locale.getLanguage":
                    CultureInfo culture = Culture();
                    return culture == null ? "en" : culture.TwoLetterISOLanguageName;
                case "java.util.Locale.getCountry":
                    return Country() ?? "US";
                case "java.util.Currency.getSymbol":
                    return CurrencySymbol(target.Get<string>("currencyCode"));
                case "java.util.Currency.getCurrencyCode":
                    return target.Get<string>("currencyCode");
                default:
                    return null;
            }
        }

        private static object Arg(object[] args, int index)
        {
            return args != null && index < args.Length ? args[index] : null;
        }

        /// <summary>A 6.1-inch phone showing Screen.width by Screen.height pixels at density 3 (480 dpi bucket).</summary>
        private static void FillDisplayMetrics(AndroidJavaObject metrics)
        {
            if (metrics == null) return;
            float dpi = (float)Math.Sqrt((double)Screen.width * Screen.width + (double)Screen.height * Screen.height) / ScreenInches;
            metrics.Set("widthPixels", Screen.width);
            metrics.Set("heightPixels", Screen.height);
            metrics.Set("density", Density);
            metrics.Set("scaledDensity", Density);
            metrics.Set("densityDpi", (int)(Density * 160f));
            metrics.Set("xdpi", dpi);
            metrics.Set("ydpi", dpi);
        }

        /// <summary>This machine's culture, made specific; null when it has none (the invariant culture).</summary>
        private static CultureInfo Culture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (string.IsNullOrEmpty(culture.Name)) return null;
            if (culture.IsNeutralCulture)
            {
                try
                {
                    culture = CultureInfo.CreateSpecificCulture(culture.Name);
                }
                catch (CultureNotFoundException)
                {
                    return culture;
                }
            }
            return culture;
        }

        /// <summary>This machine's two-letter country; null when its culture names none.</summary>
        private static string Country()
        {
            CultureInfo culture = Culture();
            if (culture == null || culture.IsNeutralCulture) return null;
            try
            {
                return new RegionInfo(culture.Name).TwoLetterISORegionName;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static AndroidJavaObject CurrencyInstance(string code)
        {
            // A null code throws IllegalArgumentException here, while Java's Currency.getInstance
            // throws NullPointerException for null.
            if (code == null || CurrencySymbol(code) == null)
            {
                throw new AndroidJavaException("java.lang.IllegalArgumentException: " + code);
            }
            AndroidJavaObject currency = new AndroidJavaObject("java.util.Currency");
            currency.Set("currencyCode", code);
            return currency;
        }

        /// <summary>
        /// The symbol of an ISO 4217 code as a region of this machine's language writes it (else as
        /// the first region using it writes it); null for a code no region uses.
        /// </summary>
        private static string CurrencySymbol(string code)
        {
            string symbol;
            if (_currencySymbols.TryGetValue(code, out symbol)) return symbol;
            CultureInfo own = Culture();
            string language = own == null ? "en" : own.TwoLetterISOLanguageName;
            string ownMatch = null, languageMatch = null, anyMatch = null;
            foreach (CultureInfo c in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                RegionInfo region;
                try
                {
                    region = new RegionInfo(c.Name);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                if (region.ISOCurrencySymbol != code) continue;
                if (own != null && c.Name == own.Name) ownMatch = region.CurrencySymbol;
                if (languageMatch == null && c.TwoLetterISOLanguageName == language) languageMatch = region.CurrencySymbol;
                if (anyMatch == null) anyMatch = region.CurrencySymbol;
            }
            symbol = ownMatch ?? languageMatch ?? anyMatch;
            _currencySymbols[code] = symbol;
            return symbol;
        }
    }
}
