/*
 * Runs a thunderstorm on the level layer with two layers of dark clouds, a darkening sky gradient,
 * a rain particle system with a looping rain sound, and thunder. The constructor builds the rain
 * system, gradient and muted sound once. StartRaining schedules the cloud spawners and the delayed
 * rain start on the layer and fades the sky in; StopRaining unschedules them, stops the rain and
 * fades sky and sound out. Every scheduled storm action is kept in WolkenBildung, whose count also
 * serves as the started flag, so a second StartRaining is ignored until StopRaining has cleared
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using Box2D.Common;
using Box2D.Dynamics;

namespace FireFire
{
    // Gewitter: Dunklere Wolken, Regen, Donner, dunkler Himmel
    public class WetterManager : IDisposable
    {
        public bool IsRaining
        {
            // Reflects the particle system rather than the scheduled storm actions, so it can
            // differ from IsGewitterStarted.
            get { return Rain.IsRunning; }
        }

        public static bool IsRainingNow
        {
            get
            {
                // Static shortcut that reads false instead of failing when no level is loaded.
                return LM.I.Level != null && LM.I.Level.IsRaining;
            }
        }

        public bool IsGewitterStarted
        {
            get { return WolkenBildung.Count > 0; }
        }

        private CCParticleRain Rain;
        /// <summary>
        /// Holds the Actions scheduled by StartRaining so that StopRaining can unschedule exactly
        /// those delegates, including the one-shot rain start if it has not fired yet. A non-empty
        /// list means a storm is active.
        /// </summary>
        private List<Action<float>> WolkenBildung = new List<Action<float>>();
        private CCLayerGradient HimmelGewitter;
        private OsSound RainSound;

        public WetterManager()
        {
            // Regen Partikel system erstellen
            float WorldHeight = LM.I.Level.Layer.VisibleBoundsWorldspace.Size.Height;
            float WorldWidth = LM.I.Level.Layer.VisibleBoundsWorldspace.Size.Width;
            float RefScale = StageLayerBase.ReferenzScaleGlobal;
            // The rain emitter spans the visible width and sits 200 reference-scaled points below
            // the top of the visible area.
            float RainHeight = WorldHeight - (200 * RefScale);
            Rain = new CCParticleRain(new CCPoint(WorldWidth, RainHeight))
            {
                TotalParticles = 1000,
                EmissionRate = 120,
                StartSize = 1f,
                EndSize = 1.6f,
                Speed = 130,
                Life = 2.5f,
                BlendFunc = CCBlendFunc.AlphaBlend,
                StartColor = new CCColor4F(255f, 255f, 255f, 255f),
                EndColor = new CCColor4F(0, 255f, 255f, 255f),
                AutoRemoveOnFinish = true,
                ScaleY = 3
            };

            // Dunkler Hintergrund für Gewitter erstellen
            HimmelGewitter = new CCLayerGradient()
            {
                AnchorPoint = CCPoint.AnchorLowerLeft,
                ContentSize = new CCSize(1200, 1800),
                ScaleX = 1.6f,
                ScaleY = 1.14f,
                StartColor = CCColor3B.Black,
                StartOpacity = 0, // zunächst ausblenden
                EndColor = CCColor3B.DarkGray,
                EndOpacity = 0,
                Position = new CCPoint(0, (200 + LM.I.Level.Stage.LeerAbstand()) * StageLayerBase.ReferenzScaleGlobal)
                // Hintergrund ganz vom unten starten lassen, wobei der Rand vom vorherigen Stage beachtet werden muss
            };

            // Regen Sound
            RainSound = new OsSound("Rain");
            // The sound is created muted; BlendeRegenSound raises the volume from 0 when the rain
            // begins.
            RainSound.SetVolume(0);
        }

        // Gewitter läuft für gegebene Dauer
        public void StartRaining(int seconds = 120)
        {
            if (IsGewitterStarted) return;

            float worldHeight = LM.I.Level.Layer.VisibleBoundsWorldspace.Size.Height;
            // The extra 22 s equals the delay before the rain starts, so seconds counts rain time.
            // With the default 120, endOfRain is 142 s from now.
            DateTime endOfRain = DateTime.UtcNow + TimeSpan.FromSeconds(seconds + 22);
            // Wolken wandern nicht in alle Richtungen. Alle Schichten wandern in die gleiche Richtung
            CCWolkeRichtung richtung = CCRandom.GetRandomInt(0, 1) == 0
                ? CCWolkeRichtung.Links
                : CCWolkeRichtung.Rechts;
            // Captured by the second layer's lambda so the mid-storm thunder plays only once per
            // StartRaining.
            bool zwischenDonner = false;

            // Schicht 1 : Dunkle, langsame, hohe Wolken
            Action<float> wolkenBildung = t =>
                {
                    // With the default 120 s this threshold lies 126 s after the start. The first
                    // 18 s tick of the slow layer after it ends the whole storm through
                    // StopRaining.
                    if (DateTime.UtcNow > endOfRain - TimeSpan.FromSeconds(16))
                    {
                        StopRaining();
                        return;
                    }

                    float speed = CCRandom.GetRandomFloat(0.7f, 1f);
                    float y = worldHeight - (300 + CCRandom.GetRandomInt(-50, 40)) * LM.I.Level.Layer.ReferenzScale;
                    CCWolkeTyp typ = CCRandom.GetRandomInt(0, 1) == 0 ? CCWolkeTyp.Dunkel : CCWolkeTyp.MittelDunkel;
                    bool flip = CCRandom.GetRandomInt(0, 1) == 0 ? false : true;
                    var wolke = new CCWolke(y, speed, typ, richtung);
                    wolke.FlipX = flip;
                    wolke.Scale *= CCRandom.GetRandomFloat(1.5f, 1.8f);
                    wolke.Opacity = (byte)CCRandom.GetRandomInt(200, 255);
                    // Slow clouds go into the level's Movables with a z order of 800 or a little
                    // below, fast ones into the layer's Movables2. StopRaining(true) searches both
                    // collections.
                    LM.I.Level.Movables.Add(wolke, 800 + CCRandom.GetRandomInt(-50, 0));
                };

            // Schicht 2 : Dunkle, schnellere Wolken
            Action<float> wolkenBildung2 = t =>
                {
                    // donner, einmalig zur Hälfte der Dauer
                    if (!zwischenDonner && DateTime.UtcNow > endOfRain - TimeSpan.FromSeconds(seconds / 2))
                    {
                        zwischenDonner = true;
                        GameSound.PlayGewitterDonner();
                    }

                    // The fast layer only stops spawning here; ending the storm is left to the
                    // slow layer's check.
                    if (DateTime.UtcNow > endOfRain - TimeSpan.FromSeconds(16))
                        return;

                    float speed = CCRandom.GetRandomFloat(0.9f, 2.2f);
                    float y = worldHeight - (300 + CCRandom.GetRandomInt(-50, 50)) * LM.I.Level.Layer.ReferenzScale;
                    CCWolkeTyp typ = CCRandom.GetRandomInt(0, 1) == 0 ? CCWolkeTyp.Dunkel : CCWolkeTyp.MittelDunkel;
                    bool flip = CCRandom.GetRandomInt(0, 1) == 0 ? false : true;
                    var wolke = new CCWolke(y, speed, typ, richtung);
                    wolke.FlipX = flip;
                    wolke.Scale *= CCRandom.GetRandomFloat(0.9f, 2f);
                    LM.I.Level.Layer.Movables2.Add(wolke, 800 + CCRandom.GetRandomInt(-100, 100));
                };

            // Spawns the first slow cloud immediately instead of after the first 18 s interval.
            wolkenBildung(0);
            LM.I.Level.Layer.Schedule(wolkenBildung, 18);
            LM.I.Level.Layer.Schedule(wolkenBildung2, 6);

            // Regen starten
            Action<float> regenEin = t2 =>
                {
                    Rain.ResetSystem();
                    LM.I.Level.Layer.AddChild(Rain, 201);
                    BlendeRegenSound(true);
                };
            Action<float> regenStart = t =>
                {
                    // Rain begins 3 s after this thunder, about 25 s after StartRaining.
                    LM.I.Level.Layer.ScheduleOnce(regenEin, 3);

                    GameSound.PlayGewitterDonner();
                };
            LM.I.Level.Layer.ScheduleOnce(regenStart, 22);
            // The two rain actions are listed too, so a storm stopped early does not still start
            // rain afterwards.
            WolkenBildung.Add(wolkenBildung);
            WolkenBildung.Add(wolkenBildung2);
            WolkenBildung.Add(regenStart);
            WolkenBildung.Add(regenEin);

            BlendeGewitterHimmel(true);
        }

        public void StopRaining(bool removeClouds = false)
        {
            // Without an active storm nothing happens, so repeated calls do not fade the sky or
            // sound again.
            if (!IsGewitterStarted)
                return;

            foreach (var action in WolkenBildung)
                LM.I.Level.Layer.Unschedule(action);
            WolkenBildung.Clear();

            if (removeClouds)
            {
                try
                {
                    CCWolke wolk;
                    // Only sprites that are CCWolke fade out; other children of both collections
                    // are left alone. Any exception here is swallowed so the rain and sky are
                    // still stopped.
                    foreach (CCSprite cld in LM.I.Level.Movables.Children.Concat(LM.I.Level.Layer.Movables2.Children))
                    {
                        if ((wolk = cld as CCWolke) != null)
                            wolk.FadeOut();
                    }
                }
                catch { }
            }

            Rain.StopSystem();
            // The emitter stops emitting but stays attached while falling particles finish. It is
            // detached after 2 s when clouds are removed, otherwise after 20 s.
            LM.I.Level.Layer.ScheduleOnce(t =>
                {
                    LM.I.Level.Layer.RemoveChild(Rain);
                }, removeClouds ? 2 : 20);

            BlendeGewitterHimmel(false);
            BlendeRegenSound(false);
        }

        private void BlendeGewitterHimmel(bool ein)
        {
            // blende den dunklen Gewitter Himmel ein
            if (ein)
                LM.I.Level.Layer.AddChild(HimmelGewitter, 8);

            // Declared first so both fade lambdas can unschedule the delegate that is actually
            // scheduled, which is assigned afterwards.
            Action<float> himmelBlende = null;
            Action<float> himmelAusblenden = t =>
            {
                // Only StartOpacity changes, by 4 per tick every 0.3 s. Fading from 255 down takes
                // 64 ticks, about 19 s, after which the gradient is removed from the layer.
                if (HimmelGewitter.StartOpacity - 4 > 0)
                    HimmelGewitter.StartOpacity -= 4;
                else
                {
                    HimmelGewitter.StartOpacity = 0;
                    LM.I.Level.Layer.RemoveChild(HimmelGewitter);
                    LM.I.Level.Layer.Unschedule(himmelBlende);
                }
            };
            Action<float> himmelEinblenden = t =>
            {
                // Fading in from 0 climbs to 252 in 63 steps, then clamps to 255 and stops, also
                // about 19 s.
                if (HimmelGewitter.StartOpacity + 4 < 255)
                    HimmelGewitter.StartOpacity += 4;
                else
                {
                    HimmelGewitter.StartOpacity = 255;
                    LM.I.Level.Layer.Unschedule(himmelBlende);
                }
            };

            himmelBlende = ein ? himmelEinblenden : himmelAusblenden;
            LM.I.Level.Layer.Schedule(himmelBlende, 0.3f);
        }

        private void BlendeRegenSound(bool ein)
        {
            // Null-initialized so the lambda can refer to itself when unscheduling.
            Action<float> action = null;
            if (ein)
            {
                // lasse Lautstäke von 0 auf 1 hochschrauben...
                float volume = 0f;
                RainSound.Play(true);
                action = t =>
                {
                    // Rises by 0.05 every 0.25 s, taking about 20 ticks or 5 s to reach full
                    // volume. Each call captures its own volume variable, so each fade tracks its
                    // own level.
                    RainSound.SetVolume(volume += 0.05f);

                    if (volume >= 1)
                        LM.I.Level.Layer.Unschedule(action);
                };
            }
            else
            {
                // lasse Lautstärke herunterschrauben auf 0 
                float volume = 1f;
                action = t =>
                {
                    // Falls by 0.1 every 0.25 s from 1, about 10 ticks or 2.5 s, and then the
                    // sound stops. The level null check lets a fade that finishes after the level
                    // is gone still stop the sound.
                    RainSound.SetVolume(volume -= 0.1f);

                    if (volume <= 0)
                    {
                        if (LM.I.Level != null)
                            LM.I.Level.Layer.Unschedule(action);
                        RainSound.Stop();
                    }
                };
            }
            LM.I.Level.Layer.Schedule(action, 0.25f);
        }

        public void Dispose()
        {
            StopRaining();
            // StopRaining returns early when no storm is running and otherwise only starts a
            // scheduled fade, so the sound is stopped here at once.
            RainSound.Stop();
        }
    }
}
