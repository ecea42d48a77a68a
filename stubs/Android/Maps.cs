// Stand-in for Xamarin.GooglePlayServices.Maps (Android.Gms.Maps and .Model): a map that records its
// camera, markers, circles and long-click listener; the phone's `maplongclick` calls that listener.
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Widget;

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public sealed class GoogleMap : Java.Lang.Object
	{
		internal CameraUpdate Camera;
		internal readonly List<MarkerOptions> Markers = new List<MarkerOptions>();
		internal readonly List<CircleOptions> Circles = new List<CircleOptions>();
		internal IOnMapLongClickListener LongClickListener;

		/// <summary>
		/// Setting this never throws here; on Android it throws a SecurityException when location
		/// permission is missing.
		/// </summary>
		public bool MyLocationEnabled { get; set; }

		public void Clear()
		{
			Markers.Clear();
			Circles.Clear();
		}

		public void MoveCamera(CameraUpdate update) => Camera = update;
		public Marker AddMarker(MarkerOptions options) { Markers.Add(options); return new Marker(); }
		public Circle AddCircle(CircleOptions options) { Circles.Add(options); return new Circle(); }
		public void SetOnMapLongClickListener(IOnMapLongClickListener listener) => LongClickListener = listener;

		public interface IOnMapLongClickListener
		{
			void OnMapLongClick(LatLng point);
		}
	}

	// The view of a MapFragment: the map drawn on screen.
	class MapFrame : FrameLayout
	{
		internal readonly GoogleMap Map = new GoogleMap();
		internal MapFrame(Context context) : base(context) { }
	}

	public class MapFragment : Android.App.Fragment
	{
		public static MapFragment NewInstance() => new MapFragment();

		internal override Android.Views.View CreateView(Context context) => new MapFrame(context);

		public void GetMapAsync(IOnMapReadyCallback callback) => Device.Current.Post(() => callback.OnMapReady(((MapFrame)View).Map));
	}

	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal LatLng Target;
		internal float Zoom;
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng, Zoom = zoom };
	}
}

namespace Android.Gms.Maps.Model
{
	public sealed class LatLng : Java.Lang.Object
	{
		/// <summary>
		/// Values are stored as given; the real LatLng clamps latitude to -90..90 and wraps
		/// longitude into -180..180.
		/// </summary>
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; }
		public double Longitude { get; }
		public override string ToString() => Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public sealed class Marker : Java.Lang.Object { }

	public sealed class Circle : Java.Lang.Object { }

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position;
		internal string Title, Snippet;

		public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
		public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
	}

	public sealed class CircleOptions : Java.Lang.Object
	{
		internal LatLng Center;
		internal double Radius;

		public CircleOptions InvokeCenter(LatLng center) { Center = center; return this; }
		public CircleOptions InvokeRadius(double radius) { Radius = radius; return this; }
		/// <summary>
		/// Stroke width and fill color are ignored here, while the real CircleOptions keeps both.
		/// </summary>
		public CircleOptions InvokeStrokeWidth(float width) => this;
		public CircleOptions InvokeFillColor(int color) => this;
	}
}
