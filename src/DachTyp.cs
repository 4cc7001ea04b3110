/*
 * Zufall is 0, and HellBlau through DunkelRot take 1 to 4.
 */
namespace FireFire
{
    public enum DachTyp
    {
        Zufall,

        HellBlau,
        HellRot,
        
        DunkelBlau,
        DunkelRot,
    }
}
