/*
 * Three values; on Reaktiv, melons burst Large and pieces drop no bits.
 */
namespace FireFire
{
    public enum RampeMode
    {
        Normal,
        Reaktiv,
        Eisen
    }
}
