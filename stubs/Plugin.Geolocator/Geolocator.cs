// Stand-in for Xam.Plugin.Geolocator (the device's location service), which is not served for
// this machine: the position is the one the host last set; none set answers as a phone with
// location off.
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
    }

    public class GeolocationException : System.Exception
    {
        public GeolocationException(string message) : base(message) { }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(int timeout = System.Threading.Timeout.Infinite, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation : IGeolocator
    {
        /// <summary>The device's position as the host last set it; null while location is off.</summary>
        public Position LastPosition { get; set; }

        public double DesiredAccuracy { get; set; }

        public Task<Position> GetPositionAsync(int timeout = System.Threading.Timeout.Infinite, bool includeHeading = false)
        {
            Position position = LastPosition;
            if (position == null)
            {
                throw new GeolocationException("Location is not available.");
            }
            return Task.FromResult(position);
        }
    }

    public static class CrossGeolocator
    {
        static readonly GeolocatorImplementation current = new GeolocatorImplementation();

        public static IGeolocator Current => current;
    }
}
