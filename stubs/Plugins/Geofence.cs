// Stand-in for Xam.Plugins.Geofence (Geofence.Plugin, Geofence.Plugin.Abstractions): the monitored regions
// are compared with the stand-in phone's GPS position; crossing a radius calls the listener on the UI thread.
using System.Collections.Generic;
using System.Linq;
using Android;
using Geofence.Plugin.Abstractions;

namespace Geofence.Plugin.Abstractions
{
	public enum GeofenceTransition { Entered, Exited, Stayed, Unknown }

	public class GeofenceLocation { }

	public class GeofenceResult
	{
		public string RegionId { get; set; }
		public GeofenceTransition Transition { get; set; }
	}

	public class GeofenceCircularRegion
	{
		public GeofenceCircularRegion(string id, double centerLatitude, double centerLongitude, double radius, bool notifyOnEntry = true,
			bool notifyOnExit = true, bool notifyOnStay = false, bool showNotification = true, bool persistent = true,
			bool showEntryNotification = true, bool showExitNotification = true, bool showStayNotification = true)
		{
			(Id, Latitude, Longitude, Radius) = (id, centerLatitude, centerLongitude, radius);
			(NotifyOnEntry, NotifyOnExit, NotifyOnStay, ShowNotification, Persistent) = (notifyOnEntry, notifyOnExit, notifyOnStay, showNotification, persistent);
		}

		public string Id { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Radius { get; set; }
		public bool NotifyOnEntry { get; set; }
		public bool NotifyOnExit { get; set; }
		public bool NotifyOnStay { get; set; }
		public bool ShowNotification { get; set; }
		public bool Persistent { get; set; }
		public string NotificationEntryMessage { get; set; }
		public string NotificationExitMessage { get; set; }
	}

	public interface IGeofence
	{
		void StartMonitoring(IList<GeofenceCircularRegion> regions);
		void StopMonitoringAllRegions();
	}

	public interface IGeofenceListener
	{
		void OnMonitoringStarted(string identifier);
		void OnMonitoringStopped();
		void OnMonitoringStopped(string identifier);
		void OnRegionStateChanged(GeofenceResult result);
		void OnError(string error);
		void OnAppStarted();
		void OnLocationChanged(GeofenceLocation location);
	}
}

namespace Geofence.Plugin
{
	public static class CrossGeofence
	{
		static IGeofenceListener listener;
		static GeofenceImplementation current;

		public static void Initialize<T>() where T : IGeofenceListener, new()
		{
			listener = new T();
		}

		public static IGeofence Current => current ??= new GeofenceImplementation();

		class GeofenceImplementation : IGeofence
		{
			readonly Dictionary<string, (GeofenceCircularRegion region, bool inside)> regions = new Dictionary<string, (GeofenceCircularRegion, bool)>();
			Device device;

			/// <summary>
			/// Tells the listener nothing here; the plugin reports OnMonitoringStarted for each
			/// region it begins to watch.
			/// </summary>
			public void StartMonitoring(IList<GeofenceCircularRegion> list)
			{
				if (device != Device.Current)
				{
					device = Device.Current;
					device.LocationChanged += Check;
				}
				lock (regions)
					foreach (var region in list)
						regions[region.Id] = (region, Inside(region));
			}

			/// <summary>
			/// Tells the listener nothing here; the plugin reports OnMonitoringStopped.
			/// </summary>
			public void StopMonitoringAllRegions()
			{
				lock (regions)
					regions.Clear();
			}

			bool Inside(GeofenceCircularRegion region) =>
				Distance(region.Latitude, region.Longitude, device.Latitude, device.Longitude) <= region.Radius;

			void Check()
			{
				if (!device.Gps)
					return;
				List<(GeofenceCircularRegion region, bool inside)> changed;
				lock (regions)
				{
					changed = regions.Values.Where(r => Inside(r.region) != r.inside).Select(r => (r.region, !r.inside)).ToList();
					foreach (var r in changed)
						regions[r.region.Id] = r;
				}
				// Only Entered and Exited are raised and no notification is posted here, whatever
				// NotifyOnStay or ShowNotification say; the plugin also raises Stayed and can post
				// notifications.
				foreach (var (region, inside) in changed)
					if (inside ? region.NotifyOnEntry : region.NotifyOnExit)
						listener?.OnRegionStateChanged(new GeofenceResult { RegionId = region.Id, Transition = inside ? GeofenceTransition.Entered : GeofenceTransition.Exited });
			}

			// Great-circle distance in meters.
			static double Distance(double lat1, double lon1, double lat2, double lon2)
			{
				double R(double d) => d * System.Math.PI / 180;
				var a = System.Math.Pow(System.Math.Sin(R(lat2 - lat1) / 2), 2)
					+ System.Math.Cos(R(lat1)) * System.Math.Cos(R(lat2)) * System.Math.Pow(System.Math.Sin(R(lon2 - lon1) / 2), 2);
				return 6371000 * 2 * System.Math.Atan2(System.Math.Sqrt(a), System.Math.Sqrt(1 - a));
			}
		}
	}
}
