/*
 * Zufall, Ukw and Satellit take 0 to 2, while Keine is fixed at 99.
 */
namespace FireFire
{
    public enum AntenneTyp
    {
        Zufall,
        Ukw,
        Satellit,
        
        Keine = 99,
    }
}
