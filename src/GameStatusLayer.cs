/*
 * Heads-up display drawn over a stage. Three sprite batch nodes hold the coin count, the remaining
 * hearts and the points. Each Update method clears its batch and rebuilds it from the current
 * LevelManager values, so callers invoke the matching method after changing lives, coins or
 * points. Digits are CCPointDigit sprites in the "gold" font, placed left to right with a slight
 * overlap.
 */
using System.Collections.Generic;
using CocosSharp;

namespace FireFire
{
	public class GameStatusLayer : CCSprite
	{
		/// <summary>
		/// Each batch draws only sprites that share the texture of the frame it was built from; 29
		/// is its initial capacity.
		/// </summary>
		readonly CCSpriteBatchNode 
			coins = new CCSpriteBatchNode (GameAssets.GetItem ("AnzeigeCoin").Texture, 29),
			herzen = new CCSpriteBatchNode (GameAssets.GetItem ("LifeHeart").Texture, 29), 
			punkte = new CCSpriteBatchNode (GameAssets.GetItem ("gold-0").Texture, 29);
		readonly CCSpriteFrame herzFrame = GameAssets.GetItem ("LifeHeart");
		readonly CCSprite coin = new CCSprite (GameAssets.GetItem ("AnzeigeCoin"));

		public GameStatusLayer (StageLayerBase parent)
		{
			float layerWidth = parent.ContentSize.Width;
			float layerHeight = parent.ContentSize.Height;
			ContentSize = parent.ContentSize;

			AnchorPoint = CCPoint.AnchorLowerLeft;
			BlendFunc = CCBlendFunc.NonPremultiplied;

			coin.Scale = WRS (1f);

			coins.BlendFunc = CCBlendFunc.NonPremultiplied;
			coins.AnchorPoint = CCPoint.AnchorLowerLeft;
			coins.Position = new CCPoint (layerWidth / 2, layerHeight - WRS (36));
			AddChild (coins);
			UpdateCoinsAnzeige ();

			herzen.AnchorPoint = CCPoint.AnchorLowerLeft;
			herzen.BlendFunc = CCBlendFunc.NonPremultiplied;
			herzen.Position = new CCPoint (WRS (36), layerHeight - WRS (40));
			UpdateHerzenAnzeige ();
			AddChild (herzen);

			punkte.AnchorPoint = CCPoint.AnchorLowerLeft;
			punkte.BlendFunc = CCBlendFunc.NonPremultiplied;
			UpdatePunkteAnzeige ();
			AddChild (punkte);
		}

		float WRS (float absolut)
		{
			return StageLayerBase.WRS (absolut);
		}

		public void UpdateHerzenAnzeige ()
		{
			herzen.RemoveAllChildren (true);
			// One heart fewer than LiveCount is drawn, and the early return caps the row at six:
			// LiveCount 4 shows three hearts, and LiveCount 10 still shows six.
			for (int i = 0; i < LevelManager.Instance.LiveCount - 1; i++) 
			{
				if(i > 5)
					return;

				CCSprite herz = new CCSprite (herzFrame);
				herz.Scale = WRS (1.1f);
				herz.Position = new CCPoint (i * herz.ScaledContentSize.Width, 0);
				herzen.AddChild (herz);
			}
		}

		public void UpdatePunkteAnzeige ()
		{
			punkte.RemoveAllChildren (true);
			var text = LM.I.GlobalStatistics.Points.ToString();
			CCPoint pos;
			pos = new CCPoint ();
			float width = 0;
			var pd = new List<CCPointDigit> (text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				pd.Add (new CCPointDigit (text[i], "gold"));
				pd [i].Scale = WRS (1.3f);
				width += pd[i].ScaledContentSize.Width ;
				// Each digit starts where the previous one ended minus WRS(6), so neighbouring
				// digits overlap slightly.
				if (i > 0)
					pos = new CCPoint (pos.X + pd[i-1].ScaledContentSize.Width - WRS(6), pos.Y);

				pd[i].Position = pos;
				punkte.AddChild (pd[i]);
			}

			var windowSize = LM.I.MainWindow.WindowSizeInPixels;
			var layerWidth = windowSize.Width;
			var layerHeight = windowSize.Height;
			// width sums the full digit widths without the overlap, and the batch is placed that
			// far plus WRS(10) left of the window's right edge, which right-aligns the number near
			// the top.
			punkte.Position = new CCPoint (layerWidth - width - WRS(10), layerHeight - WRS(30));
		}

		public void UpdateCoinsAnzeige ()
		{
			coins.RemoveAllChildren (true);
			coins.AddChild (coin);
			float width =  coin.ScaledContentSize.Width;
			var text = "+" + LM.I.GlobalStatistics.Coins;
			// The coin icon sits at the batch origin, and the "+" with the digits starts WRS(22)
			// to its right.
			CCPoint pos = new CCPoint (WRS(22), 0);
			var pd = new List<CCPointDigit> (text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				pd.Add (new CCPointDigit (text[i], "gold"));
				pd[i].Scale = WRS (1.3f);
				width += pd[i].ScaledContentSize.Width;
				if (i > 0)
					pos = new CCPoint (pos.X + pd[i-1].ScaledContentSize.Width - WRS(6), pos.Y);

				pd[i].Position = pos;
				coins.AddChild (pd[i]);
			}
		}
	}
}
