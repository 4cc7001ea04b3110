/*
 * Seven values, Alle through Exploded, numbered 0 to 6.
 */
using CocosSharp    ;


namespace FireFire
{
    public enum WSelector
    {
        Alle,
        Opened,
        Burning,
        NotBurning,
        Closed,
        Broken,
        Exploded,
    }


}
