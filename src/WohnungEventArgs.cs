/*
 * Event data for CCWohnung.FireStateChanged, holding the flat, the current fire duration and
 * whether the stage rose. Protagonist and BurnedDownByHero read the flat's ProtagonistInContact
 * when they are accessed, so handlers must read them during the event; the constructor does not
 * set the two counters.
 */
using System;

namespace FireFire
{
    public class WohnungEventArgs
    {
        /// <summary>
        /// Die Wohnung, die den Event ausloest.
        /// </summary>
        public CCWohnung Wohnung { get; private set; }

        /// <summary>
        /// Feuerdauer.
        /// </summary>
        public TimeSpan BurnDuration { get; private set; }

        /// <summary>
        /// Ist es gerade ein neues Brand.
        /// </summary>
        public bool Encreased { get; private set; }

        public WohnungEventArgs(CCWohnung sender, TimeSpan duration, bool encreased)
        {
            Wohnung = sender;
            BurnDuration = duration;
            Encreased = encreased;
        }

        public bool IsEverythingBurning { get; set; }
        public int BurningWindowsCount { get; set; }

        public bool IsNothingBurning { get { return BurningWindowsCount == 0; } }

        public bool BurnedDownByHero { get { return !Encreased && Wohnung.ProtagonistInContact != null; } }
        public CCProtagonist Protagonist { get { return Wohnung.ProtagonistInContact; } }
    }
}
