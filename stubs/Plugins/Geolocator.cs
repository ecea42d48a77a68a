// Stand-in for Xam.Plugin.Geolocator 3.x (Plugin.Geolocator, Plugin.Geolocator.Abstractions): the position
// is the stand-in phone's GPS position; with GPS off no fix comes and the call fails.
using System.Threading;
using System.Threading.Tasks;
using Android;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public interface IGeolocator
	{
		Task<Position> GetPositionAsync(int timeoutMilliseconds = Timeout.Infinite);
	}
}

namespace Plugin.Geolocator
{
	public static class CrossGeolocator
	{
		public static IGeolocator Current { get; } = new Geolocator();

		class Geolocator : IGeolocator
		{
			public Task<Position> GetPositionAsync(int timeoutMilliseconds = Timeout.Infinite)
			{
				var device = Device.Current;
				return device.Gps
					? Task.FromResult(new Position { Latitude = device.Latitude, Longitude = device.Longitude })
					: Task.FromCanceled<Position>(new CancellationToken(true));
			}
		}
	}
}
