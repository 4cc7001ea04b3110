/*
 * Plays short effects by path through CocosSharp's shared audio engine. PlayBang and PlayCoin
 * first ask IsThrottled, which keeps a separate static timestamp per kind, so bangs and coins are
 * limited independently. Thunder goes to OsSound instead.
 */
using System;
using CocosDenshion;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Kurze Spielgeraeusche ueber CocosDenshion (Content/sounds/...).
    /// </summary>
    public static class GameSound
    {
        static DateTime lastBang;
        static DateTime lastCoin;

        /// <param name="timed">true: GameSound drosselt selbst (hoechstens ein Knall alle 100 ms)</param>
        public static void PlayBang(int nr = 0, bool timed = true)
        {
            if (IsThrottled(ref lastBang, timed))
                return;
            PlayEffect("sounds/bang/bang" + nr);
        }

        public static void PlayBing(int nr = 0)
        {
            PlayEffect("sounds/bing/bing" + nr);
        }

        public static void PlayCoin(int nr, bool timed = true)
        {
            if (IsThrottled(ref lastCoin, timed))
                return;
            PlayEffect("sounds/coins/coin" + nr);
        }

        public static void PlayEffect(string path)
        {
            CCSimpleAudioEngine.SharedEngine.PlayEffect(path);
        }

        public static void WindowOpen(bool opened)
        {
            PlayEffect(opened ? "sounds/window-open" : "sounds/window-close");
        }

        public static void Klatsch()
        {
            PlayEffect("sounds/klatsch");
        }

        public static void PlayGewitterDonner()
        {
            OsSound.PlaySound("Donner_" + CCRandom.GetRandomInt(1, 2));
        }

        /// <summary>
        /// Refuses a call within 100 ms of the last accepted one without moving the clock: calls at
        /// 0, 60 and 120 ms play at 0 and 120. With timed false a call always plays but still
        /// restarts the window.
        /// </summary>
        static bool IsThrottled(ref DateTime last, bool timed)
        {
            if (timed && DateTime.UtcNow - last < TimeSpan.FromMilliseconds(100))
                return true;
            last = DateTime.UtcNow;
            return false;
        }
    }
}
