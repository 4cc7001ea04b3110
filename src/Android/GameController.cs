/*
 * Static bridge from the game code to the Android host activity. Every method goes through
 * MainActivity, which MainActivity.OnCreate assigns, so it must be set before any call. It opens
 * the store page, launches the name-entry activity for a score, reads the last known location,
 * looks up a city name and ends the process. The location and city lookups swallow exceptions and
 * return (0,0) or an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Telephony;
using Android.Locations;
using Android.Net;
using System.Linq;

namespace FireFire
{
    public static class GameController
    {
        public static Activity MainActivity { get; set; }
        /// <summary>
        /// Returns true unconditionally, so every full-version check passes.
        /// </summary>
        public static bool IsFullVersion
        {
            get
            {
                return true;
            }
        }

        public static void OpenAppStoreForFullVersion()
        {
            // First tries the Play Store app through an explicit component.
            // GetLaunchIntentForPackage returns null when the package is missing, and the
            // exception that follows sends control to the browser fallback in the catch.
            try
            {                
                // Open Google Play App
                Intent intent = MainActivity.PackageManager.GetLaunchIntentForPackage("com.android.vending");
                ComponentName comp = new ComponentName("com.android.vending", "com.google.android.finsky.activities.LaunchUrlHandlerActivity");
                intent.SetComponent(comp);
                intent.SetData(Android.Net.Uri.Parse("market://details?id=de.tellatix.firefire"));
                MainActivity.StartActivity(intent);
            }
            catch{
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=de.tellatix.firefire&hl=en"); 
                Intent intent = new Intent(Intent.ActionView, uri); 
                MainActivity.StartActivity(intent);               
            }
        }

        public static void ShowNameInputDialog(int score)
        {
            // The score travels in a Bundle under the "scoreBundle" extra.
            // HighScoreInputActivity.OnResume reads it back from there.
            Bundle b = new Bundle();
            b.PutInt("score", score);
            Intent result = new Intent(MainActivity, typeof(HighScoreInputActivity));
            result.PutExtra("scoreBundle",b);
            MainActivity.StartActivityForResult(result, HighScoreInputActivity.RequestCode, b);
        }

        public static GeoLocation GetLocation()
        {
            try 
            { 
                LocationManager locationManager = (LocationManager)MainActivity.GetSystemService(Android.Content.Context.LocationService); 
                Criteria crit = new Criteria() 
                    { 
                        Accuracy = Accuracy.NoRequirement 
                    }; 

                // Only enabled providers are returned, and the first one is used. If the list is
                // empty, the empty provider name is passed on, and any exception from that lands
                // in the catch.
                IList<string> possibles = locationManager.GetProviders(crit, true); 
                string LocationProvider = string.Empty; 
  
                if (possibles.Any()) 
                { 
                    LocationProvider = possibles.First(); 
                } 
                Location location = locationManager.GetLastKnownLocation(LocationProvider); 
                if(location != null) 
                { 
                    return new GeoLocation(location.Latitude, location.Longitude); 
                } 
            }
            catch{}
            // This fallback covers both an unknown location and a failed call.
            return new GeoLocation(0,0);
        }

        public static string GetCity(double lat, double lon)
        {
            string city = string.Empty;
            try
            {
                Geocoder geo = new Geocoder(MainActivity);
                // Up to 10 addresses are requested, but only the first is used. Its Locality may
                // be null, which the return maps to an empty string.
                IList<Address> adresses = geo.GetFromLocation(lat, lon, 10);
                if (adresses != null)
                {
                    var address = adresses.FirstOrDefault();
                    if(address != null)
                    {
                        city = address.Locality;
                    }
                }
            }
            catch{}
            return city ?? string.Empty;
        }

        public static void CloseApp()
        {
            // Kills the app's own process directly, without going through activity finishing.
            int pid = Android.OS.Process.MyPid();
            Android.OS.Process.KillProcess(pid); 
        }
    }
}
