/*
 * Counters for one level or a whole game. Overtake adds up jumps, failed jumps and kills and keeps
 * the larger serial-jump record; Points and Coins are not merged because LevelManager adds them to
 * both statistics directly.
 */
namespace FireFire
{
    public class LevelStatistic
    {
        /// <summary>
        /// Punkte, inklusive der Punkte von (Kisten Oeffnen.)
        /// </summary>
        public int Points { get; set; }
        public int Coins { get; set; }
        public int Jumps { get; set; }
        public int FailedJumps { get; set; }
        public int KilledFire { get; set; }

        public int MaxSerialJumps { get; set; }

        public void Overtake(LevelStatistic other)
        {
            Jumps += other.Jumps;
            FailedJumps += other.FailedJumps;
            KilledFire += other.KilledFire;
            MaxSerialJumps = other.MaxSerialJumps > MaxSerialJumps ? other.MaxSerialJumps : MaxSerialJumps;
        }
    }
}
