using System;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Physik-Sprite, das sich ausblenden kann und danach zum Entfernen bereit ist.
    /// </summary>
    public abstract class CCFadebleSprite : CCPhysicsSprite
    {
        protected const ushort Boden = (ushort)Category.Boden;
        protected const ushort Item = (ushort)Category.Item;
        protected const ushort Protagonist = (ushort)Category.Protagonist;
        protected const ushort Rampe = (ushort)Category.Rampe;

        /// <summary>
        /// Wahr, sobald das Ausblenden angeordnet wurde.
        /// </summary>
        protected bool timeToGo;

        private float fadeVerzoegerung;
        private float fadeDauer;
        private float fadeVergangen;
        private int fadeStartOpacity;

        protected CCFadebleSprite(CCSpriteFrame frame)
            : base(frame)
        {
        }

        /// <summary>
        /// Blendet das Sprite aus; bei Deckkraft 0 ist es ReadyForDestroy.
        /// Ein späterer Aufruf verkürzt ein laufendes Ausblenden, verlängert es aber nie.
        /// </summary>
        /// <param name="dauer">Sekunden, in denen die Deckkraft auf 0 sinkt.</param>
        /// <param name="verzoegerung">Sekunden bis das Ausblenden beginnt.</param>
        public void FadeOut(float dauer = 1.5f, float verzoegerung = 0)
        {
            // Remaining time is pending delay + duration - elapsed. For example, 3 s into
            // FadeOut(2, 5) it is 2 + 2 - 0 = 4; FadeOut(10) is then ignored, while FadeOut(1)
            // replaces it.
            var verbleibend = Math.Max(0, fadeVerzoegerung) + fadeDauer - fadeVergangen;
            if (timeToGo && verzoegerung + dauer >= verbleibend)
            {
                return;
            }

            timeToGo = true;
            fadeVerzoegerung = verzoegerung;
            fadeDauer = dauer;
            fadeVergangen = 0;
            // -1 means the start opacity is not taken yet. It is read on the first frame after the
            // delay.
            fadeStartOpacity = -1;
            Schedule(Ausblenden);
        }

        private void Ausblenden(float dt)
        {
            if (fadeVerzoegerung > 0)
            {
                fadeVerzoegerung -= dt;
                return;
            }

            if (fadeStartOpacity < 0)
            {
                fadeStartOpacity = Opacity;
            }

            fadeVergangen += dt;
            // Checked before the division, so a duration of 0 ends on the first frame without
            // dividing by zero.
            if (fadeVergangen >= fadeDauer)
            {
                Opacity = 0;
                ReadyForDestroy = true;
                Unschedule(Ausblenden);
            }
            else
            {
                // For example, a start of 255 with 1 of 2 s elapsed gives 127.
                Opacity = (byte)(fadeStartOpacity * (1 - fadeVergangen / fadeDauer));
            }
        }
    }
}
