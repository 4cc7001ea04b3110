/*
 * Handles an action symbol that leaves the window with a random upward velocity and a fixed
 * rotation. Collected runs once: it plays the sound, runs the subclass's DoAction, adds Punkte and
 * marks the item for removal. NotCollected pushes the item sideways away from the ramp. On the
 * first street contact the filter drops the ramp and the item fades out.
 */
using System.Collections.Generic;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
	/// <summary>
	/// Ein Symbol, das aus dem Fenster fällt. Auf der Rampe gefangen löst es seine Aktion aus,
	/// eine Eisenrampe weist es ab, auf der Straße verblasst es.
	/// </summary>
	public abstract class ItemAction : ItemBase
	{
		/// <summary>
		/// Guards Collected so sound, action and points happen only once.
		/// </summary>
		private bool gesammelt;

		protected ItemAction(CCSpriteFrame frame)
			: base(frame)
		{
			IsCollectAllowed = true;
			Scale = WRS(1);
		}

		public abstract void DoAction();

		public virtual void PlaySammelSound()
		{
			GameSound.PlayBing();
		}

		protected IEnumerable<CCProtagonist> GetProtagonisten()
		{
			return LM.I.Level.Protagonisten;
		}

		protected override void OnCreateBody(b2World world)
		{
			var bodyDef = new b2BodyDef();
			bodyDef.type = b2BodyType.b2_dynamicBody;
			bodyDef.fixedRotation = true;
			bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
			// Launched 2–8 m/s upward and up to 3 m/s to either side.
			bodyDef.linearVelocity = new b2Vec2(CCRandom.GetRandomFloat(-3f, 3f), CCRandom.GetRandomFloat(2f, 8f));
			Body = world.CreateBody(bodyDef);

			var shape = new b2CircleShape();
			shape.Radius = PtM(WMS(ContentSize.Width / 2));

			var fd = new b2FixtureDef();
			fd.shape = shape;
			fd.density = 0.2f;
			fd.friction = 0.5f;
			fd.restitution = 0.4f;
			fd.filter.categoryBits = Item;
			fd.filter.maskBits = Boden + Rampe + (ushort)Category.Grenze;
			Body.CreateFixture(fd);
		}

		public override void Collected()
		{
			if (gesammelt)
				return;

			// Set before the side effects, so a repeated call during or after DoAction returns at
			// once.
			gesammelt = true;
			PlaySammelSound();
			DoAction();
			LM.I.AddPunkte(Punkte, this, true);
			ReadyForDestroy = true;
		}

		public override void NotCollected()
		{
			if (gesammelt || Body == null)
				return;

			// Von der Rampe seitlich wegspringen
			float richtung = PositionX < LM.I.Level.Rampe.PositionX ? -1 : 1;
			// Impulse is mass times velocity change, so every item gets a 2–4 m/s sideways push,
			// whatever its size.
			var schub = richtung * Body.Mass * CCRandom.GetRandomFloat(2f, 4f);
			Body.ApplyLinearImpulse(new b2Vec2(schub, 0), Body.WorldCenter);
		}

		public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
		{
			// timeToGo is set by the first FadeOut, so only the first street contact changes the
			// filter.
			if (IsGroundContact(otherFixture) && !timeToGo)
			{
				// Auf der Straße nicht mehr sammelbar
				Body.FixtureList.SetFilterData(new b2Filter(Item, Boden + (ushort)Category.Grenze, 0));
				FadeOut(1, 1);
			}
		}
	}
}
