/*
 * A single callback, which CCMelonSchrott answers with a random impulse.
 */
namespace FireFire
{
    public interface IInteractWithRampe
    {
        void DoReaktOnReaktiveRampe();
    }
}
