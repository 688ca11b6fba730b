// Stand-in for Plugin.Geolocator: the phone's GPS, whose position is the PHONE_GPS setting ("lat,lon"), read at each call.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        static string Setting => Environment.GetEnvironmentVariable("PHONE_GPS");

        public bool IsGeolocationAvailable => !string.IsNullOrWhiteSpace(Setting);

        public bool IsGeolocationEnabled => IsGeolocationAvailable;

        /// <summary>
        /// The real method takes an optional timeout and cancellation token; this one takes neither
        /// and answers at once from PHONE_GPS.
        /// </summary>
        public Task<Position> GetPositionAsync()
        {
            if (!IsGeolocationAvailable)
            {
                throw new InvalidOperationException("The GPS has no position.");
            }
            string[] parts = Setting.Split(',');
            return Task.FromResult(new Position(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
