/*
 * Holds one high-score entry. The three-argument constructor makes a local entry; the
 * five-argument one chains to it with IsCurrent false and adds the online type, online id and
 * city.
 */
namespace FireFire
{
    public class HighScoreObject
    {
        public string Name { get; private set; }
        public int Score { get; private set; }

        public bool IsCurrent { get; set; }

        public HighScoreType Type { get; private set; }
        public string OnlineId { get; private set; }

        public string City { get; private set; }

        public HighScoreObject(string name, int score, bool isCurrent = false)
        {
            this.Name = name;
            this.Score = score;
            this.IsCurrent = isCurrent;
        }

        public HighScoreObject(string name, int score, HighScoreType type, string id, string city) : this(name, score)
        {
            this.Type = type;
            this.OnlineId = id;
            this.City = city;
        }

        /// <summary>
        /// Formats as name and score joined by '|', for example "Player|1200".
        /// </summary>
        public override string ToString()
        {
           return string.Format("{0}|{1}",this.Name,this.Score);
        }
    }
}
