/*
 * Wraps Android MediaPlayer for raw-resource sounds chosen by fixed names; unknown names fall back
 * to Donner_1. An instance adds itself to a static list when Play starts and leaves it on
 * completion or Stop. SetPausedAll walks that list so the app delegate can pause and resume them
 * together. PlaySound is a fire-and-forget helper with optional throttling.
 */
using System;
using Android.Content;
using Android.Media;
using System.Collections.Generic;
using System.Linq;

namespace FireFire
{
    public class OsSound
    {
        /// <summary>
        /// Shared by all PlaySound calls regardless of sound name, so throttling is global.
        /// </summary>
        static DateTime lastPlay;
        MediaPlayer player;
        static List<OsSound> players = new List<OsSound>();

        /// <summary>
        /// Plays a raw resource sound. 
        /// </summary>
        /// <param name="timed">in ms</param>
        public static void PlaySound(string name, int timed = 0)
        {
            // For example, with timed = 500 and the last sound 200 ms ago, the call is skipped.
            // With timed = 0 the check never skips. The default lastPlay is far in the past, so
            // the first call always passes.
            if (timed > 0 && DateTime.UtcNow - lastPlay < TimeSpan.FromMilliseconds(timed)) { 
                return; 
            }
            var player = new OsSound(name);
            player.Play();
            // The native player is released when playback ends, so this instance cannot be
            // replayed afterwards.
            player.player.Completion += (sender, e) => player.player.Release();
            lastPlay = DateTime.UtcNow;
        }

        public static void SetPausedAll(bool paused)
        {
            try
            {
                // Any exception, such as the list changing during the loop, ends the loop silently
                // and leaves later players untouched.
                foreach (var sound in players)
                {
                    sound.SetPaused(paused);
                }
            }
            catch { }
        }

        public OsSound(string resName)
        {
            int resID = NameToId(resName);
            // NameToId returns 0 for names it does not know.
            if (resID != 0)
            {
                player = MediaPlayer.Create(GameController.MainActivity, resID);
            }
            else
            {
                player = MediaPlayer.Create(GameController.MainActivity, NameToId("Donner_1"));
            }
        }

        public void Play(bool loop = false)
        {
            // A player that is already playing is left as is, including its Looping flag.
            if (IsPlaying) { return; }
            player.Looping = loop;
            player.Start();
            try 
            { 
                // The Contains check keeps the list free of duplicates. Each Play call still adds
                // another Completion handler.
                if (!players.Contains(this))
                {
                    players.Add(this); 
                } 
                player.Completion += (sender, e) =>
                {
                    if (players.Contains(this)) { players.Remove(this); }
                    Console.WriteLine("Sound removed: " + players.Count);
                };
            }
            catch{}
        }

        public void Stop()
        {
            player.Stop();
            if (players.Contains(this)){ players.Remove(this);}
        }

        public void SetPaused(bool paused)
        {
            // Start on a paused player continues from where it paused.
            if (paused)
                player.Pause();
            else
                player.Start();
        }

        public bool Looping
        {
            get { return player.Looping; }
            set { player.Looping = value; }
        }

        public bool IsPlaying 
        {
            get { return player.IsPlaying; }
        }

        public void Preload()
        {
            player.PrepareAsync();
        }

        public void SetVolume(float volume)
        {
            player.SetVolume(volume, volume);
        }

        /// <summary>
        /// Some keys differ from their resource names, for example "GameOver" maps to Game_over and
        /// "HintergrundMusik-1" to Hintergrund_01.
        /// </summary>
        int NameToId(string name)
        {
            switch (name)
            {
                case "Donner_1": return Resource.Raw.Donner_1;
                case "Donner_2": return Resource.Raw.Donner_2;
                case "Rain": return Resource.Raw.Rain;
                case "GameOver": return Resource.Raw.Game_over;
                case "TimDamTimDam": return Resource.Raw.TimDamTimDam;
                case "Guitar1": return Resource.Raw.Guitar1;
                case "Guitar2": return Resource.Raw.Guitar2;
                case "GuitarBreak": return Resource.Raw.GuitarBreak;
                case "ElvisRadio1": return Resource.Raw.ElvisRadio1;
                case "ElvisRadio2": return Resource.Raw.ElvisRadio2;
                case "ElvisRadio3": return Resource.Raw.ElvisRadio3;
                case "PlaneFly": return Resource.Raw.PlaneFly;
                case "HintergrundMusik-1": return Resource.Raw.Hintergrund_01;
                case "HintergrundMusik-2": return Resource.Raw.Hintergrund_02;
                case "HintergrundMusik-3": return Resource.Raw.Hintergrund_03;
                case "HintergrundMusik-4": return Resource.Raw.Hintergrund_04;
                case "HintergrundMusik-5": return Resource.Raw.Hintergrund_05;
                case "MelonTouch": return Resource.Raw.MelonTouch;
                case "MelonExplode": return Resource.Raw.MelonExplode;
                default: return 0;
            }
        }
    }
}
