/*
 * One character of a floating score display that rises as a physics body touching nothing.
 */
using Box2D.Common;
using Box2D.Collision.Shapes;
using Box2D.Dynamics.Contacts;
using CocosSharp;
using Box2D.Dynamics;

namespace FireFire
{
	public class CCPointDigit : CCFadebleSprite
	{
		public CCPointDigit(char sign, string font = "gold") : base(GameAssets.GetFontChar(sign, font))
		{
			// Middle-left anchoring lets digits placed side by side line up from their left edges.
			AnchorPoint = CCPoint.AnchorMiddleLeft;
			Scale = WRS(1.1f);
		}

		protected override void OnCreateBody(b2World world)
		{ 
			var bodyDef = new b2BodyDef();
			bodyDef.type = b2BodyType.b2_dynamicBody;
			bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
			bodyDef.linearVelocity = new b2Vec2(0, 1);
			Body = world.CreateBody(bodyDef);

			var shape = new b2PolygonShape();
			shape.SetAsBox(0.2f, 0.2f);

			var fixtureDef = new b2FixtureDef();
			fixtureDef.shape = shape;
			fixtureDef.density = 0.5f;
			fixtureDef.friction = 0.8f;

			fixtureDef.filter.categoryBits = 0;
			// Zero category and mask bits keep the digit out of every collision.
			fixtureDef.filter.maskBits = 0;

			if (Body != null)
			{
				Body.CreateFixture(fixtureDef);
				// A negative gravity scale makes world gravity push the digit up, speeding its
				// initial upward drift of 1.
				Body.GravityScale = -1.2f;
			}
			else Parent.RemoveChild(this, true);
		}
	}
}
