/*
 * Collectable gem whose type chooses its stone sprite, glint sprite and point value. The
 * constructor is private, so instances come from GetEdelStein; during physics updates the sprite
 * flickers between the stone and glint frames.
 */
using Box2D.Common;
using CocosSharp;

namespace FireFire
{
    public class ItemEdelstein : ItemAction
    {
        private readonly CCSpriteFrame stein;
        private readonly CCSpriteFrame glanz;
        private readonly EdelsteinTyp Typ;
        private int doGlanz;
        /// <summary>
        /// For Random, a type number is drawn with CCRandom.Next(1, 5); the sprite names are then
        /// built from that number.
        /// </summary>
        public static ItemEdelstein GetEdelStein(EdelsteinTyp typ = EdelsteinTyp.Random)
        {
            if (typ == EdelsteinTyp.Random)
                typ = (EdelsteinTyp)CCRandom.Next(1, 5);

            return new ItemEdelstein(typ);
        }

        private ItemEdelstein(EdelsteinTyp typ)
            : base(GameAssets.GetItem("ItemStein" + (int)typ))
        {
            Typ = typ;
            stein = SpriteFrame;
            glanz = GameAssets.GetItem("ItemSteinGlanz" + (int)typ);
            Punkte = GetPunkte();
        }

        private int GetPunkte()
        {
            switch (Typ)
            {
                case EdelsteinTyp.Green:
                    return 800;
                case EdelsteinTyp.Red:
                    return 900;
                case EdelsteinTyp.Blue:
                    return 1000;
                case EdelsteinTyp.Violet:
                    return 1200;
                case EdelsteinTyp.Yellow:
                    return 500;
                default:
                    return 500;
            }
        }
        /// <summary>
        /// Every 10th update, a CCRandom.Next(0, 5) draw of 0 shows the glint frame; any other draw
        /// shows the stone frame. The counter is reset once it passes 11000, so it stays bounded.
        /// </summary>
        public override void UpdateTransformByPhysics()
        {
            base.UpdateTransformByPhysics();
            if (doGlanz % 10 == 0)
            {
                if (CCRandom.Next(0, 5) == 0)
                {
                    SpriteFrame = glanz;
                }
                else
                {
                    SpriteFrame = stein;
                }

                if (doGlanz > 11000)
                    doGlanz = 0;
            }
            doGlanz++;
        }


        public override void DoAction()
        {

        }

        public override void PlaySammelSound()
        {
            GameSound.PlayBing(3);
        }
    }
}
