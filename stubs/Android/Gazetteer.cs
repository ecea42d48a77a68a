// Stand-in for Mono.Android's Android.Locations (Geocoder answering from the stand-in's gazetteer.txt while the
// phone's network is on, else throwing an IOException as Android's does;
// LocationManager reporting the phone's GPS switch), Android.Net (the phone's network), Android.Text
// and Android.Animation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;

namespace Android.Locations
{
	public class Address : Java.Lang.Object
	{
		public double Latitude { get; internal set; }
		public double Longitude { get; internal set; }
		public string FeatureName { get; internal set; }
		public string Thoroughfare { get; internal set; }
		public string Locality { get; internal set; }
		public string AdminArea { get; internal set; }
		public string PostalCode { get; internal set; }

		internal string Line => FeatureName + " " + Thoroughfare + ", " + Locality + ", " + AdminArea + ", " + PostalCode;
	}

	public sealed class Geocoder : Java.Lang.Object
	{
		// gazetteer.txt: one address a line, "latitude;longitude;number;street;city;state;postal code".
		static readonly Lazy<Address[]> gazetteer = new Lazy<Address[]>(() =>
			new StreamReader(typeof(Geocoder).Assembly.GetManifestResourceStream("gazetteer.txt")).ReadToEnd()
				.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
				.Select(line => line.Split(';'))
				.Select(f => new Address
				{
					Latitude = double.Parse(f[0], System.Globalization.CultureInfo.InvariantCulture),
					Longitude = double.Parse(f[1], System.Globalization.CultureInfo.InvariantCulture),
					FeatureName = f[2], Thoroughfare = f[3], Locality = f[4], AdminArea = f[5], PostalCode = f[6]
				}).ToArray());

		/// <summary>
		/// The context and locale are ignored here; Android's Geocoder uses the locale for the
		/// language of its results.
		/// </summary>
		public Geocoder(Context context, Java.Util.Locale locale) { }

		public IList<Address> GetFromLocationName(string locationName, int maxResults)
		{
			if (!Device.Current.Network) throw new Java.IO.IOException("Service not Available");
			var words = locationName.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			return gazetteer.Value.Where(a => words.All(w => a.Line.Contains(w, StringComparison.OrdinalIgnoreCase))).Take(maxResults).ToList();
		}

		/// <summary>
		/// No range check on the coordinates here, unlike Android, which throws
		/// IllegalArgumentException for a latitude outside ±90 or a longitude outside ±180.
		/// </summary>
		public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) =>
			!Device.Current.Network ? throw new Java.IO.IOException("Service not Available")
			: gazetteer.Value.OrderBy(a => Math.Pow(a.Latitude - latitude, 2) + Math.Pow((a.Longitude - longitude) * Math.Cos(latitude * Math.PI / 180), 2))
				.Take(maxResults).ToList();
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";

		/// <summary>
		/// Every provider but gps counts as enabled here, unlike Android, which reports each
		/// provider's own setting.
		/// </summary>
		public bool IsProviderEnabled(string provider) => provider != GpsProvider || Device.Current.Gps;
	}
}

namespace Android.Net
{
	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		public NetworkInfo ActiveNetworkInfo => Device.Current.Network ? new NetworkInfo() : null;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected => true;
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes { TextFlagNoSuggestions = 524288 }

	public class TextChangedEventArgs : EventArgs { }
}

namespace Android.Animation
{
	public enum LayoutTransitionType { Disappearing = 3 }

	public class LayoutTransition : Java.Lang.Object
	{
		public void EnableTransitionType(LayoutTransitionType transitionType) { }
	}
}
