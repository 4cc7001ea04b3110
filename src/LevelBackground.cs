/*
 * Builds the level backdrop. An untextured 1200 by 1800 sprite, scaled by the stage's reference
 * scale, holds a batch of street, garden and tree sprites and a green fill below them. Once the
 * sprite is in the scene, a sky gradient is added. A timed chain then sways the garden sprite like
 * wind.
 */
using CocosSharp;

namespace FireFire
{
	public class LevelBackground : CCSprite
	{
		int animationCount = 10;
		readonly CCSprite garten;

		public LevelBackground(StageLayerBase parent)
			: base(null, new CCRect(0f, 0f, 1200f, 1800f), false)
		{
			float layerHeight = parent.VisibleBoundsWorldspace.Size.Height;
			float layerWidth = parent.VisibleBoundsWorldspace.Size.Width;
			float referenzScale = parent.ReferenzScale;

			AnchorPoint = CCPoint.AnchorMiddle;
			Position = parent.VisibleBoundsWorldspace.Center;
			Scale = referenzScale;

			CCSpriteBatchNode back = new CCSpriteBatchNode("Objects/World/WorldPack", 29);
			back.AnchorPoint = CCPoint.AnchorLowerLeft;
			back.BlendFunc = CCBlendFunc.NonPremultiplied;
			// Inside the batch, the tree (z 1) is behind the garden (z 4), which is behind the
			// street (z 5).
			AddChild(back, 2); //Hintergrund

			var pack = GameAssets.GetWorldPack();

			// Strasse
			var strasse = new CCSprite(GameAssets.GetFrom(pack, "Asphalt1"));
			strasse.AnchorPoint = CCPoint.AnchorLowerLeft;
			strasse.Position = new CCPoint(-1f, 0);
			back.AddChild(strasse, 5);

			garten = new CCSprite(GameAssets.GetFrom(pack, "Garten1"));
			garten.AnchorPoint = CCPoint.AnchorLowerLeft;
			garten.Position = new CCPoint(-11f, 225f);
			garten.ScaleX += 0.02f;
			back.AddChild(garten, 4);

			var baum = new CCSprite(GameAssets.GetFrom(pack, "Baum1"));
			baum.AnchorPoint = CCPoint.AnchorLowerLeft;
			baum.Position = new CCPoint(-26f, 300f);
			back.AddChild(baum, 1);

			var color = new CCColor4B(20,120, 38,255);
			// blackHeight is the visible space left below the scaled background; a visible height
			// of 2000 and a scaled height of 1800 give 100. The rect is drawn downward by that
			// amount divided by the scale, plus 5, so it fills the gap in local units.
			float blackHeight = (layerHeight - BoundingBoxTransformedToWorld.Size.Height) / 2f;
			CCDrawNode fuellungUnten = new CCDrawNode();
			fuellungUnten.DrawRect (new CCRect (0,0,ContentSize.Width,-5-blackHeight/referenzScale), color, 3, color);
			AddChild(fuellungUnten, 0);

			ScheduleOnce (SimuliereWindImGarten, 1f);
		}

		protected override void AddedToScene()
		{
			CCLayerGradient layer = new CCLayerGradient();
			layer.Position = new CCPoint(0f, (LM.I.Level.Layer.LeerAbstand() + 100f) * StageLayerBase.ReferenzScaleGlobal);
			layer.AnchorPoint = CCPoint.AnchorLowerLeft;
			layer.ContentSize = new CCSize(1200f, 1800f);
			layer.ScaleX = 3f - StageLayerBase.ReferenzScaleGlobal;
			layer.ScaleY = 1.6f;
			layer.StartColor = new CCColor3B(10,152,255);
			layer.EndColor = new CCColor3B(238,249,255);
			AddChild(layer); //Himmel

			Color = layer.StartColor;
			LM.I.Level.Layer.Color = layer.StartColor;
		}

		void SimuliereWindImGarten (float dt = 0)
		{
			int richtung = CCRandom.GetRandomInt(0, 1) == 0 ? -1 : 1;
			float interZeit = CCRandom.GetRandomInt(4, 10) / 10f;
			float winkel = CCRandom.GetRandomInt (1, 60) / 10f;
			CCSkewTo sk = new CCSkewTo(interZeit, winkel * richtung, 0);
			garten.RunAction(sk);
			// After interZeit the garden skews back over the same time, and the next gust waits a
			// random fraction of interZeit.
			ScheduleOnce (
				(t) =>
			{
					sk = new CCSkewTo(interZeit, 0, 0);
					garten.RunAction(sk);
					float zufallszahl = CCRandom.GetRandomInt(6, 9) / 10f;
					float zeit = interZeit * zufallszahl;
					ScheduleOnce((tt)=>
							{
								if(animationCount > 0)
									SimuliereWindImGarten();
							},
						zeit);
			},
				interZeit);
			// animationCount starts at 10 and drops on each gust, and the next gust is scheduled
			// only while it is above zero, so the garden sways ten times.
			animationCount--;
		}
	}
}
