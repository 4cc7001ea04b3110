/*
 * Batch node for the movable physics sprites on the Movables texture; UpdateTransformByPhysics
 * syncs each child to its body and destroys those flagged ready.
 */
using CocosSharp;

namespace FireFire
{
	public class MovablesSpriteBatch : CCSpriteBatchNode
	{
		public MovablesSpriteBatch ()
			: base("Objects/Movable/Movables", 500)
		{
			AnchorPoint = CCPoint.AnchorLowerLeft;
			BlendFunc = CCBlendFunc.NonPremultiplied;
		}

		public void Add (CCPhysicsSprite movable, int zOrder = 0)
		{
			AddChild (movable, zOrder);
			// The body is added on the next scheduler tick, and only when a world exists at the
			// time of the call.
			if(LM.I.Level.Stage.World != null)
				ScheduleOnce ((t) => {
					movable.AddToWorld(LM.I.Level.Stage.World); 
				}, 0);
		}

		public void UpdateTransformByPhysics ()
		{
			CCPhysicsSprite sprite;
			foreach (var item in Children) 
			{
				sprite = item as CCPhysicsSprite;
				if(sprite != null)
				{
					sprite.UpdateTransformByPhysics ();

					if (sprite.ReadyForDestroy) 
					{
						sprite.Destroy ();
					}
				}
			}
		}
	}
}
