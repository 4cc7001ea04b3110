using System;
using CocosSharp;
using Box2D.Dynamics;
using Box2D.Common;
using Box2D.Collision.Shapes;

namespace FireFire
{
	public class CCProtagonistGeist
	: CCPhysicsSprite , ISupportFlyingPoints
	{
		int OpacitySchalter;
		int touchCount;

		public CCProtagonistGeist()
			: base(GameAssets.ProtagonistGeist)
		{
			Opacity = 255;
			BlendFunc = CCBlendFunc.Additive;

			// Number of updates before fading begins, random per ghost.
			OpacitySchalter = CCRandom.Next(1, 120);

			var touchEvent = new CCEventListenerTouchOneByOne();
			touchEvent.OnTouchBegan += ToucheStarted;
			AddEventListener (touchEvent, this);
		}

		protected override void OnCreateBody (b2World world)
		{
			//Create a Body Definition

			b2BodyDef bodyDefinition= new b2BodyDef (); //and set its properites like this
			bodyDefinition.type = b2BodyType.b2_dynamicBody; //for a dynamic body
			bodyDefinition.fixedRotation = false; //so that sprite tilts
			bodyDefinition.position = new b2Vec2 (PtM(Position.X), PtM(Position.Y)); //set its position
			bodyDefinition.linearVelocity = new b2Vec2 (CCRandom.Next(-4,4),3.0f); //set its linear speed
			Body = world.CreateBody (bodyDefinition);	

			//Create a Shape Definition
			b2CircleShape circleShape = new b2CircleShape (); //We can use CircleShape and PolygonShape
			circleShape.Radius = 0.8f; //set the radius

			//Create a Fixture Definition
			b2FixtureDef fixtureDefinition = new b2FixtureDef (); // and set its properties like this
			fixtureDefinition.shape = circleShape;
			fixtureDefinition.density = 0.005f; 
			// Collides with nothing, and the negative gravity scale makes it drift slowly upward.
			fixtureDefinition.filter.categoryBits = 0;
			fixtureDefinition.filter.maskBits = 0;

			//Add Shape to Body at last
			Body.CreateFixture (fixtureDefinition);	
			Body.GravityScale = -0.2f;
		}
			

		#region  ISupportFlyingPoints Members

		public virtual CCPoint PointsPosition 
		{ 
			get 
			{
				float x = PositionX + WRS(16.0f);
				float y = PositionY + WRS(CCRandom.GetRandomInt (10,20));

				return new CCPoint (x,y);
			}
		}

		#endregion

		public override void UpdateTransformByPhysics ()
		{
			if(Body != null)
			{
				// Flip Sprite depending on last movement
				FlipX = Body.Sweep.c.x - Body.Sweep.c0.x > 0;

				b2Vec2 pos = Body.Position;

				float x = MtP(pos.x);
				float y = MtP(pos.y);

				Position = new CCPoint(x, y); // Where magic happens

				// After the delay, opacity drops by 1 per update, so a full fade takes 255
				// updates.
				OpacitySchalter--;
				if(OpacitySchalter <= 0)
				{
					Opacity -= 1;
				}
				if(Opacity == 0)
				{
					ReadyForDestroy = true;
				}
			}
		}

		#region Touch

		DateTime wiedereintritt;

		bool ToucheStarted(CCTouch touch, CCEvent ccevent)
		{
			// 250 ms debounce across all touches, during which the touch is not claimed. Every
			// other touch is claimed, hit or not.
			if (DateTime.UtcNow - wiedereintritt < TimeSpan.FromMilliseconds (250))
				return false;

			wiedereintritt = DateTime.UtcNow;

			if (IsThisTouched (touch.Location, ccevent))
			{
				touchCount++;
					
				// Each hit scores 25 points. From the third hit on, every hit also drops a coin.
				LM.I.AddPunkte (25,this,true);

				if (touchCount > 2)
				{
					ItemCoin.Generate(this.Position);
				}
			}
			return true;
		}

		bool IsThisTouched (CCPoint touch, CCEvent ccevent)
		{
			float x = BoundingBox.Origin.X;
			float y = (BoundingBox.Origin.Y);
			float width = BoundingBox.Size.Width;
			float height = BoundingBox.Size.Height;

			CCRect bounds = new CCRect (x,y, width, height);

			return bounds.ContainsPoint(touch);
		}

		#endregion
	}
}
