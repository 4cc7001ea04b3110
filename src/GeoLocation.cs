/*
 * Holds a latitude/longitude pair and looks up its city name through GameController.GetCity on
 * first use, caching it. An instance made with the parameterless constructor means "no location
 * yet" and reports an empty City.
 */
using Android.Locations;

namespace FireFire 
{
    public class GeoLocation
    {
        public readonly bool IsInitial;
        private string city;

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        public GeoLocation()
        {
            IsInitial = true;
        }

        public GeoLocation(double lat, double lon)
        {
            Latitude = lat;
            Longitude = lon;
        }

        public string City
        {
            get 
            {
                if (IsInitial)
                {
                    return string.Empty;
                }

                // Only a null or empty cached name triggers a lookup, so a lookup that returns
                // empty is retried on the next read.
                if (string.IsNullOrEmpty(city))
                {
                    city = GameController.GetCity(Latitude, Longitude);
                }

                return city;
            }
        }
    }
}
