using System.Collections.Generic;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Shows one headline and a fixed stack of 16 ScoreLine rows on a 1200×1800 sprite, which
    /// matches the reference size used to scale the high-score screen. Each row is drawn at three
    /// times its size and stacked downward from the top. UpdateList fills rows from a Tupel in
    /// order and pads the rest with placeholder rows.
    /// </summary>
    public class ScoresSprite : CCSprite
    {
        private const int lineCount = 16;
        private readonly List<ScoreLine> lines;
        private readonly CCLabelTtf labelHeadline;
        /// <summary>
        /// Distance from the top to the bottom of the last row: 24 + 16 × (24 × 3) = 1176 in sprite
        /// units, which HighScoreLayer uses to place its label below the list.
        /// </summary>
        public float Y_Offset;

        public ScoresSprite()
        {
            this.AnchorPoint = CCPoint.AnchorUpperLeft;
            this.Color = CCColor3B.Green;
            this.Opacity = 255;

            lines = new List<ScoreLine>(lineCount);

            this.ContentSize = new CCSize(1200f, 1800f);

            labelHeadline = new CCLabelTtf("", "berlin-sans", 18)
            {
                Position = new CCPoint(this.ContentSize.Center.X, this.ContentSize.Height),
                Color = CCColor3B.Black,
                HorizontalAlignment = CCTextAlignment.Left,
                VerticalAlignment = CCVerticalTextAlignment.Top,
                AnchorPoint = CCPoint.AnchorMiddleTop,
                Scale = 3f
            };

            this.AddChild(labelHeadline);

            float posY = 24;
            for (int i = 0; i < lineCount; i++)
            {
                var line = new ScoreLine(i+1)
                {
                    Position = new CCPoint(ContentSize.Center.X, ContentSize.Height - posY),
                    AnchorPoint = CCPoint.AnchorMiddleTop,
                    Scale = 3
                };
                this.AddChild(line);
                lines.Add(line);

                // ScaledContentSize includes the 3× scale, so each row steps down 72 units.
                posY += line.ScaledContentSize.Height;
            }

            Y_Offset = posY;
        }

        public void UpdateList(Tupel daten)
        {
            int counter = 0;
            labelHeadline.Text = daten.HeadLine;

            foreach (var data in daten.List)
            {
                // Entries past the 16th are not shown, but counting goes on, so the padding loop
                // below then has nothing to fill.
                if(lines.Count > counter)
					lines[counter].SetWerte(data);
                counter++;
            }

            // Unused rows get a dashed name and a score of 0, so a shorter list clears text left
            // over from the previous one.
            var dummy = new HighScoreObject("------------", 0);
            for (int i = counter; i < lines.Count; i++)
            {
                lines[i].SetWerte(dummy);
            }
        }

        private void Blink(CCNode node)
        {
        }
    }
}
