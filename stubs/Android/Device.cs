// Stand-in for Xamarin.Android (Android.Locations, Android.Net, Android.Media, Android.Telephony, Android.Webkit) and MonoGame's Microsoft.Xna.Framework.AndroidGameActivity: a device without location, geocoder or sound. Host hooks: AndroidGameActivity.Paused, AndroidGameActivity.Resumed.
using System;
using System.Collections.Generic;

namespace Android.Locations
{
    // No location provider on this device.
    public class LocationManager
    {
        /// <summary>
        /// Always empty in this stub, unlike Android, which lists the device's location providers.
        /// </summary>
        public IList<string> GetProviders(Criteria criteria, bool enabledOnly)
        {
            return new List<string>();
        }

        public Location GetLastKnownLocation(string provider)
        {
            return null;
        }
    }

    public class Criteria
    {
        public Accuracy Accuracy { get; set; }
    }

    public enum Accuracy
    {
        NoRequirement,
    }

    public class Location
    {
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Geocoder
    {
        public Geocoder(Android.Content.Context context)
        {
        }

        /// <summary>
        /// Always empty here; Android's geocoder returns addresses found near the coordinates.
        /// </summary>
        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults)
        {
            return new List<Address>();
        }
    }

    public class Address
    {
        public string Locality { get; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Media
{
    // Plays nothing; keeps the state a player would have. Completion is never raised.
    public class MediaPlayer
    {
        float leftVolume = 1, rightVolume = 1;

        /// <summary>
        /// Any resource id gives a player here; Android's Create gives null when it can't make one.
        /// </summary>
        public static MediaPlayer Create(Android.Content.Context context, int resId)
        {
            return new MediaPlayer();
        }

        public bool Looping { get; set; }
        public bool IsPlaying { get; private set; }

        public event EventHandler Completion;

        public void Start()
        {
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        public void PrepareAsync()
        {
        }

        public void Release()
        {
            IsPlaying = false;
        }

        public void SetVolume(float left, float right)
        {
            leftVolume = left;
            rightVolume = right;
        }
    }
}

namespace Android.Telephony
{
    static class NamespaceMarker
    {
    }
}

namespace Android.Webkit
{
    static class NamespaceMarker
    {
    }
}

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
        public static event Action Paused;
        public static event Action Resumed;

        protected override void OnPause()
        {
            base.OnPause();
            Paused?.Invoke();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Resumed?.Invoke();
        }
    }
}
