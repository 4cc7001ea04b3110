/*
 * Builds form-encoded POST bodies for a "save" and a "load" command and posts them to a score
 * script. The script URL comes from FIREFIRE_SCORE_URL when it is set and non-empty, otherwise
 * from a built-in default. Saving runs on a pool thread and returns nothing to the caller. Loading
 * blocks and returns the raw response text. Any failure in the request is logged and yields an
 * empty string. The shared static Location supplies coordinates for saves and, once a real
 * location has been set, a city name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;
using System.Reflection;

namespace FireFire
{
    public class HttpHelper
    {
        private static readonly string PhpScriptUrl = Environment.GetEnvironmentVariable("FIREFIRE_SCORE_URL") is string url && url.Length > 0 ? url : "http://www.game-scores.example/software/firefire/OnlineHighScore.php";

        /// <summary>
        /// Starts as a "no location" instance, so saves send 0 coordinates and no city until it is
        /// replaced.
        /// </summary>
        public static GeoLocation Location = new GeoLocation ();

        public async static void BeginSendScoreToServer(HighScoreObject score)
        {
            // Coordinates use the invariant culture so the decimal separator is always '.',
            // whatever the device locale.
            var data = "cmd=save&version=" + HttpUtility.UrlEncode (GetVersion ())
                        + "&token=" + GetToken (score)
                        + "&name=" + HttpUtility.UrlEncode (score.Name) 
                        + "&score=" + score.Score
                        + "&onlid=" + HttpUtility.UrlEncode(HighScore.GetOnlinePlayerID())
                        + "&lat=" + Location.Latitude.ToString(CultureInfo.InvariantCulture)
                        + "&lon=" + Location.Longitude.ToString(CultureInfo.InvariantCulture);
            
            await SendPostDataAsync (data);
        }

        public static string GetOnlineScoreListRaw()
        {
            var data = "cmd=load"
                + "&version=" + HttpUtility.UrlEncode(GetVersion());
            return SendPostData(data);
        }
            
        static Task SendPostDataAsync(string postData)
        {
			var sendAction = new System.Action(() => SendPostData (postData));
			return Task.Run (sendAction);
        }
            
        static string SendPostData(string postData)
        {
            try {
                // The city is added here, not in BeginSendScoreToServer, so the possibly slow City
                // lookup runs on the background task.
                if (postData.StartsWith("cmd=save") && !Location.IsInitial) 
                {
                	postData += "&city=" + HttpUtility.UrlEncode (Location.City);
                }

                WebRequest myWeb = WebRequest.Create (PhpScriptUrl);
                myWeb.Method = "POST";
                // Disables caching so every load fetches fresh lists.
                myWeb.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy (System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                byte[] bytes = Encoding.UTF8.GetBytes (postData);

                myWeb.ContentType = "application/x-www-form-urlencoded";
                // The length is the UTF-8 byte count, which differs from the string length for
                // non-ASCII names.
                myWeb.ContentLength = bytes.Length;

                Stream dataStream = myWeb.GetRequestStream ();
                dataStream.Write (bytes, 0, bytes.Length);
                dataStream.Close ();

                using WebResponse myWebResponse = myWeb.GetResponse ();

                dataStream = myWebResponse.GetResponseStream ();
                using StreamReader myStreamReader = new StreamReader (dataStream);
                string result = myStreamReader.ReadToEnd ();

                myStreamReader.Close ();
                dataStream.Close ();
                myWebResponse.Close ();

                return result;
            }
            catch (Exception ex) {
                System.Console.WriteLine ("Exception Http POST: " + ex.ToString ());
            }

            // An empty string means the request failed, so callers cannot tell a failure from an
            // empty server response.
            return String.Empty;
        }
            
        static string GetToken(HighScoreObject score)
        {
            // The token depends only on the fixed prefix, name and score, so the same name and
            // score always produce the same token.
            return GetHash ("TOKEN_SALT_PLACEHOLDER" + score.Name + score.Score);
        }
            
        static string GetVersion()
        {
            try {
                return Assembly.GetExecutingAssembly ().GetName ().Version.ToString ();
            } catch {
                return "X.X.X";
            }	
        }

        /// <summary>
        /// Returns the MD5 digest of the value's bytes in Encoding.Default as 32 upper-case hex
        /// characters, two per byte.
        /// </summary>
        public static string GetHash(string value) 
        {
            var md5 = new MD5CryptoServiceProvider ();
            byte[] hashBytes = md5.ComputeHash (Encoding.Default.GetBytes (value));

            StringBuilder builder = new StringBuilder ();
            for (int i = 0; i < hashBytes.Length; i++) {
                builder.Append (hashBytes [i].ToString ("x2"));
            }

            return builder.ToString ().ToUpper ();
        }
    }
}
