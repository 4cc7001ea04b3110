/*
 * Draws one ranked score row as a 360×24 sprite with three labels: the rank at the left, the name
 * starting at x 34, and the score right-aligned to the right edge. SetWerte fills in an entry and
 * colours the whole row.
 */
using System;
using CocosSharp;

namespace FireFire
{
    public class ScoreLine : CCSprite
    {
        private readonly CCLabelTtf labelNummer;
        private readonly CCLabelTtf labelName;
        private readonly CCLabelTtf labelPunkte;

        /// <summary>
        /// The rank is fixed at construction; only the name and score change later.
        /// </summary>
        public ScoreLine(int nr)
        {
            this.ContentSize = new CCSize(360, 24);
            this.Color = CCColor3B.Blue;

            labelNummer = new CCLabelTtf("" + nr + ".", "berlin-sans", 18)
            {
                Position = new CCPoint(0f, 0f),
                HorizontalAlignment = CCTextAlignment.Left,
                AnchorPoint = CCPoint.AnchorUpperLeft,
                Color = CCColor3B.Black,
            };
            this.AddChild(labelNummer);

            labelName = new CCLabelTtf("------------", "berlin-sans", 18)
            {
                Position = new CCPoint(34f, 0f),
                HorizontalAlignment = CCTextAlignment.Left,
                AnchorPoint = CCPoint.AnchorUpperLeft,
                Color = CCColor3B.Black,
            };
            this.AddChild(labelName);

            labelPunkte = new CCLabelTtf("0", "berlin-sans", 18)
            {
                Position = new CCPoint(this.ContentSize.Width, 0f),
                HorizontalAlignment = CCTextAlignment.Right,
                AnchorPoint = CCPoint.AnchorUpperRight,
                Color = CCColor3B.Black,
            };
            this.AddChild(labelPunkte);
        }

        public void SetWerte(HighScoreObject score)
        {
            // The row counts as the player's own when it is flagged current or its online id
            // matches the player's online id, ignoring case. Such rows are drawn red, all others
            // black.
            bool isThisPlayer = score.IsCurrent || string.Compare(HighScore.GetOnlinePlayerID(), score.OnlineId, StringComparison.OrdinalIgnoreCase) == 0;

			var lineColor = isThisPlayer ? CCColor3B.Red : CCColor3B.Black;
            labelName.Text = score.Name;
            labelPunkte.Text = score.Score.ToString();

            SetColor(lineColor);
        }

        public void SetColor(CCColor3B lineColor)
        {
            labelNummer.Color = lineColor;
            labelName.Color = lineColor;
            labelPunkte.Color = lineColor;
        }
    }
}
