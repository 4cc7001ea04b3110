/*
 * Declares a settable IsCollectAllowed flag, a read-only Punkte value, and the Collected and
 * NotCollected callbacks.
 */
namespace FireFire
{
    public interface ICollectable
    {
        bool IsCollectAllowed
        {
            get;
            set;
        }

        int Punkte
        {
            get;
        }

        void Collected();

        void NotCollected();
    }
}
