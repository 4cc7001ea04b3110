/*
 * Keeps this player's high scores and the online lists. The constructor of the single Instance
 * reads the local list from CCUserDefault. AddScore inserts a score, keeps the best entries and
 * sends the new one to the server. SaveLocalList must be called to write the list back. The online
 * lists are parsed from the server's raw text and swapped in whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Die Highscores: die eigene Liste, in CCUserDefault als Zeilen "Name|Score" (HighScoreObject.ToString),
    /// und die Online-Listen des Score-Servers. Dessen Antwort auf cmd=load hat einen Eintrag je Zeile:
    ///     Type|OnlineId|Name|Score|City
    /// Type ist ein Name aus HighScoreType (LastHour, LastDay, LastWeek, WorldBest), Name und City sind URL-kodiert.
    /// </summary>
    public class HighScore
    {
        const int MaxScores = 16;
        const string SETTING_LOCALSCORES = "FireFire_LocalScores";
        const string SETTING_ONLINEID = "FireFire_OnlinePlayerID";

        public static readonly HighScore Instance = new HighScore();

        private List<HighScoreObject> localScores;
        private List<HighScoreObject> onlineScores = new List<HighScoreObject>();

        HighScore()
        {
            var gespeichert = CCUserDefault.SharedUserDefault.GetStringForKey(SETTING_LOCALSCORES, string.Empty) ?? string.Empty;
            localScores = new List<HighScoreObject>();
            foreach (var zeile in gespeichert.Split('\n'))
            {
                // LastIndexOf lets names contain '|': "A|B|120" gives name "A|B" and score 120.
                // Lines without a name before the bar, or without an integer score, are skipped,
                // including the empty line from an empty setting.
                int trenner = zeile.LastIndexOf('|');
                int score;
                if (trenner > 0 && int.TryParse(zeile.Substring(trenner + 1), out score))
                    localScores.Add(new HighScoreObject(zeile.Substring(0, trenner), score));
            }
        }

        public IEnumerable<HighScoreObject> LocalScores { get { return localScores; } }

        public bool HasOnlineScores { get { return onlineScores.Count > 0; } }

        public IEnumerable<HighScoreObject> OnlineScores(HighScoreType type)
        {
            // Returns a copy filtered by type.
            return onlineScores.Where(x => x.Type == type).ToList();
        }

        public void AddScore(string name, int score)
        {
            var neu = new HighScoreObject(name, score, true);
            // OrderByDescending is stable, so a new score that ties with older ones sorts after
            // them; with 16 entries and a tie at the bottom, the new score is the one dropped.
            localScores = localScores.Append(neu).OrderByDescending(x => x.Score).Take(MaxScores).ToList();
            // Sent even when the score does not make the local top 16.
            HttpHelper.BeginSendScoreToServer(neu);
        }

        public void SaveLocalList()
        {
            CCUserDefault.SharedUserDefault.SetStringForKey(SETTING_LOCALSCORES, string.Join("\n", localScores));
            // Flush writes the setting to storage instead of only holding it in memory.
            CCUserDefault.SharedUserDefault.Flush();
        }

        /// <summary>
        /// Laedt die Online-Listen (auf einem Worker-Thread): die neue Liste ersetzt die alte als Ganzes.
        /// </summary>
        public void LoadOnlineList()
        {
            // The whole list reference is replaced, so OnlineScores reads either the old list or
            // the new one, never a mix.
            onlineScores = ParseOnlineList(HttpHelper.GetOnlineScoreListRaw());
        }

        public void ClearOnlineList()
        {
            onlineScores = new List<HighScoreObject>();
        }

        public static List<HighScoreObject> ParseOnlineList(string raw)
        {
            var result = new List<HighScoreObject>();
            foreach (var zeile in raw.Split('\n'))
            {
                // Trim strips a trailing '\r' from CRLF responses. Lines without exactly five
                // fields, an unknown type or a non-integer score are skipped.
                var felder = zeile.Trim().Split('|');
                HighScoreType type;
                int score;
                if (felder.Length == 5 && Enum.TryParse(felder[0], out type) && int.TryParse(felder[3], out score))
                    result.Add(new HighScoreObject(WebUtility.UrlDecode(felder[2]), score, type, felder[1], WebUtility.UrlDecode(felder[4])));
            }
            return result;
        }

        /// <summary>
        /// Die zufaellige Online-ID dieses Spielers, einmal erzeugt und in CCUserDefault behalten.
        /// </summary>
        public static string GetOnlinePlayerID()
        {
            var id = CCUserDefault.SharedUserDefault.GetStringForKey(SETTING_ONLINEID, null);
            // An empty stored value also makes a new ID.
            if (string.IsNullOrEmpty(id))
            {
                // Format "N" gives 32 hex digits without hyphens.
                id = Guid.NewGuid().ToString("N");
                CCUserDefault.SharedUserDefault.SetStringForKey(SETTING_ONLINEID, id);
                CCUserDefault.SharedUserDefault.Flush();
            }
            return id;
        }
    }
}
