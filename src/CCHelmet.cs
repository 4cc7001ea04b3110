/*
 * A helmet launched as a spinning dynamic physics body with the hero's velocity. It scores points
 * each time it hits a ramp and fades out once it lands or runs out of points. OnCreateBody builds
 * the body, OnBeginContact reacts to hits, and DoReaktOnReaktiveRampe kicks it when a reactive
 * ramp fires.
 */
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
	public class CCHelmet : CCFadebleSprite, IInteractWithRampe, ISupportFlyingPoints
	{
		private readonly b2Vec2 heroSpeed;

		/// <summary>
		/// Point budget drained by ramp hits at 15 per hit: hits one to ten each award 15, and the
		/// eleventh drives it to -15 and fades the helmet.
		/// </summary>
		int Points = 150;

		public CCHelmet(b2Vec2 heroSpeed) : base(GameAssets.GetItem("Helmet"))
		{
			this.heroSpeed = heroSpeed;
			Scale = WRS(1f);
		}

		protected override void OnCreateBody(b2World world)
		{
			var bodyDef = new b2BodyDef();
			bodyDef.type = b2BodyType.b2_dynamicBody;
			bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
			bodyDef.linearVelocity = heroSpeed;
			bodyDef.angularVelocity = CCRandom.Next(3, 15);
			Body = world.CreateBody(bodyDef);

			var shape = new b2PolygonShape();

			// Six vertices in meters outline the helmet for the polygon shape.
			b2Vec2[] verts = new b2Vec2[6];
			verts[0].Set(-0.88f, +0.08f);
			verts[1].Set(-0.18f, -0.30f);
			verts[2].Set(+0.28f, -0.28f);
			verts[3].Set(+0.78f, 0.08f);
			verts[4].Set(+0.54f, 0.28f);
			verts[5].Set(-0.22f, 0.26f);

			shape.Set(verts, 6);

			var fixtureDef = new b2FixtureDef();
			fixtureDef.shape = shape;
			fixtureDef.density = 0.1f;
			fixtureDef.friction = 0.3f;
			fixtureDef.restitution = 0.3f;
			fixtureDef.filter.categoryBits = (ushort)Category.Schrott;
			fixtureDef.filter.maskBits = (ushort)Category.Grenze + Boden + Protagonist + Rampe + Item;

			Body.CreateFixture(fixtureDef);
		}

		#region ISupportFlyingPoints Member

		public virtual CCPoint PointsPosition
		{
			get { return Position; }
		}

		#endregion

		public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
		{
			if (otherFixture.Is(Category.Boden) && !timeToGo)
			{
				FadeOut(2, 5);
				// Once grounded, the filter is narrowed to the ground only, so the fading helmet
				// stops colliding with the hero, ramps and items.
				Body.FixtureList.SetFilterData(new b2Filter((ushort)Category.Schrott, Boden, 0));
			}
			else if (otherFixture.Is(Category.Rampe))
			{
				Points -= 15;
				if (Points >= 0) LM.I.AddPunkte(15, this);
				else FadeOut(5);
			}

			GameSound.PlayBang(10);
		}

		public void DoReaktOnReaktiveRampe()
		{
			try
			{
				// The random impulse may tilt either way but always points upward, with y between
				// 1 and 2.5.
				float x = CCRandom.GetRandomFloat(-2.2f, 2.5f);
				float y = CCRandom.GetRandomFloat(1, 2.5f);
				// Any exception from applying the impulse is swallowed, leaving the helmet
				// unchanged.
				Body.ApplyLinearImpulse(new b2Vec2(x, y), Body.WorldCenter);
			}
			catch { }
		}
	}
}
