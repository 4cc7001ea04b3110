using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// A new instance starts with every flag false and FunkenChance zero, so GetDefault is needed
    /// for the usual behaviour.
    /// </summary>
    public class WohnungSettings
    {
        /// <summary>
        /// Gibt an, ob aus der Wohnung Funken hervor gehen duerfen.
        /// </summary>
        public bool FunkenErlaubt { get; set; }

        /// <summary>
        /// Hoehe der Chance zu denen Funken generiert werden.
        /// </summary>
        public int FunkenChance { get; set; }

        /// <summary>
        /// Gibt an, ob von Funken aus dem Nachbarn angezuendet werden kann.
        /// </summary>
        public bool IsInflamebleByFunken { get; set; }

        /// <summary>
        /// Gibt an, ob der Raum von einem brennenden Nachbarn angezuendet werden kann.
        /// </summary>
        public bool IsInflamebleByNachbar { get; set; }

        /// <summary>
        /// Gibt an, ob dieser Raum brennen darf.
        /// </summary>
        public bool IsInflamebleByMyself { get; set; }

        /// <summary>
        /// Gibt die Anzahl an Sekunden an, nach der der Raum fremd angezuenden werden kann.
        /// </summary>
        public CCPoint EncreasePeriod { get; set; }

        /// <summary>
        /// Gibt an, ob der Raum brennt wird, wenn ein Fenster geoeffnet wird.
        /// </summary>
        public bool InflameOnOpen { get; set; }

        public static WohnungSettings GetDefault()
        {
            // EncreasePeriod holds the two values 15 and 22. InflameOnOpen is not set here and
            // stays false, so opening a window does not start a fire by default.
            var setting = new WohnungSettings()
            {
                FunkenErlaubt = true,
                FunkenChance = 16,
                IsInflamebleByFunken = true,
                IsInflamebleByNachbar = true,
                IsInflamebleByMyself = true,
                EncreasePeriod = new CCPoint(15f, 22f)
            };
            return setting;
        }
    }
}
