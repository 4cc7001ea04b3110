/*
 * Plays four fire effects from fixed paths under sounds/fire through GameSound.PlayEffect, without
 * the throttling that bangs and coins get.
 */
namespace FireFire
{
    /// <summary>
    /// Geraeusche des Feuers.
    /// </summary>
    public static class FireSound
    {
        public static void PlayExplosion()
        {
            GameSound.PlayEffect("sounds/fire/explosion");
        }

        public static void PlayEncreaseFire()
        {
            GameSound.PlayEffect("sounds/fire/encrease");
        }

        public static void PlayDecreaseFire()
        {
            GameSound.PlayEffect("sounds/fire/decrease");
        }

        public static void PlayFireFunken()
        {
            GameSound.PlayEffect("sounds/fire/funken");
        }
    }
}
