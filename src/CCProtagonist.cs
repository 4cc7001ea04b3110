/*
 * Runs the player figure as a physics sprite. OnCreateBody builds a dynamic Box2D circle, and each
 * physics update copies the body position back to the sprite, records the peak height, flips the
 * sprite to face its horizontal travel and switches the frame animation when vertical direction
 * changes. Gravity scale, restitution and friction live in static fields, so every new instance
 * starts with the values the last one ended with; LoadItemProperties applies them and the
 * increase/decrease methods clamp and re-apply them. A ground contact calls Kill, which disables
 * collisions, spawns effects and fades the sprite out until ReadyForDestroy is set.
 */
namespace FireFire
{
  using System;
  using System.Collections.Generic;
  using Box2D.Collision.Shapes;
  using Box2D.Common;
  using Box2D.Dynamics;
  using Box2D.Dynamics.Contacts;
  using CocosSharp;

  public class CCProtagonist : CCPhysicsSprite, ISupportFlyingPoints
  {
    /// <summary>
    /// CCRampe gives a vertical push only while MaxErreichteHeight is below this value, or when
    /// this value is 0.
    /// </summary>
    public float MaxJumpHeight { get; set; }

    private const float InitialGravityScale = 1f;
    public const float MaxGravityScale = 2.5f;

    /// <summary>
    /// Shared by all instances and kept after one dies, so a new protagonist inherits them through
    /// LoadItemProperties.
    /// </summary>
    public static float LastGravityScale;
    public static float LastRestitution;
    public static float LastFriction;

    private readonly List<CCSpriteFrame> Frames;
    /// <summary>
    /// Plays the frames once, 0.05 s each; RunFlyAnimation runs it forward for falling and reversed
    /// for rising.
    /// </summary>
    private readonly CCRepeat protAnimation;
    private CCSprite blut;
    public Action<CCProtagonist> Killed;
    public Action<CCProtagonist> JumpFailed;
    private CCParticleExplosion blutSpritzer;
    /// <summary>
    /// Cleared on Kill and each time the protagonist leaves the rampe.
    /// </summary>
    public readonly HeroStatistics ContactInfo;

    static CCProtagonist()
    {
      LastGravityScale = InitialGravityScale;
      LastRestitution = 0.7f;
      LastFriction = 0.3f;
    }


    public CCProtagonist()
      : base(GameAssets.Protagonist)
    {
      this.AnchorPoint = CCPoint.AnchorMiddle;
      this.Frames = GameAssets.Protagonisten();
      var animation = new CCAnimation(this.Frames, 0.05f);
      this.protAnimation = new CCRepeat(new CCAnimate(animation), 1);

      this.ContactInfo = new HeroStatistics(this);
    }

    /// <summary>
    /// The fixture's restitution and friction are replaced at once by the static values in
    /// LoadItemProperties. That call must come after CreateFixture, because it reads MainFixture.
    /// The start velocity is random: CCRandom.Next(-9, 9) sideways and CCRandom.Next(-3, 15)
    /// upward.
    /// </summary>
    protected override void OnCreateBody(b2World world)
    {
      var bodyDef = new b2BodyDef();
      bodyDef.type = b2BodyType.b2_dynamicBody;
      bodyDef.fixedRotation = false;
      bodyDef.position = new b2Vec2(this.PtM(this.Position.X), this.PtM(this.Position.Y));
      bodyDef.linearVelocity = new b2Vec2(CCRandom.Next(-9, 9), CCRandom.Next(-3, 15));
      this.Body = world.CreateBody(bodyDef);

      var circle = new b2CircleShape();
      circle.Radius = 0.8f;

      var fixture = new b2FixtureDef();
      fixture.shape = circle;
      fixture.density = 0.1f;
      fixture.restitution = 0.7f;
      fixture.friction = 0.3f;
      fixture.filter.categoryBits = (ushort)Category.Protagonist;
      fixture.filter.maskBits = this.GetCollisionMask(true);
      this.Body.CreateFixture(fixture);
      var circle2 = new b2CircleShape();
      circle2.Radius = 1.2f; 


      this.LoadItemProperties();
    }

    /// <summary>
    /// Returns a point 16 scaled units to the right and a random 10–20 scaled units above, so each
    /// call can give a different point.
    /// </summary>
    public virtual CCPoint PointsPosition
    {
      get
      {
        var x = this.PositionX + WRS(16);
        var y = this.PositionY + WRS(CCRandom.GetRandomInt(10, 20));
        return new CCPoint(x, y);
      }
    }

    /// <summary>
    /// XOR toggles the Fenster bit of the base mask, so the false result differs from the true
    /// result only in that bit.
    /// </summary>
    private ushort GetCollisionMask(bool withWindow)
    {
      var mask = (Category)0xFFFB;
      if (!withWindow)
      {
        mask = mask ^ Category.Fenster;
      }
      return (ushort)mask;
    }

    /// <summary>
    /// OnCreateBody creates one fixture, so this is the circle.
    /// </summary>
    public b2Fixture MainFixture
    {
      get
      {
        return this.Body.FixtureList;
      }
    }

    /// <summary>
    /// Replaces the whole filter, keeping the protagonist category. CCRampe calls it with true
    /// whenever the protagonist leaves it.
    /// </summary>
    public void SwitchWindowContact(bool on)
    {
      var mask = this.GetCollisionMask(on);
      var filter = new b2Filter((ushort)Category.Protagonist, mask, 0);
      this.MainFixture.SetFilterData(filter);
    }

    /// <summary>
    /// Peak Y in points; CCRampe sets it back to 0 on each bounce.
    /// </summary>
    public float MaxErreichteHeight { get; set; }

    public override void UpdateTransformByPhysics()
    {
      if (this.Body != null)
      {

        if (this.Position.Y > this.MaxErreichteHeight)
        {
          this.MaxErreichteHeight = this.Position.Y;
        }

        //Allways show the front of the Protagonist
        this.FlipX = this.Body.Sweep.c.x - this.Body.Sweep.c0.x > 0;


        var pos = this.Body.Position;
        var px = this.MtP(pos.x);
        var py = this.MtP(pos.y);
        this.Position = new CCPoint(px, py);

        // A vertical velocity of exactly 0 counts as falling.
        var flugrichtung = this.Body.LinearVelocity.y > 0 ? 0 : 1;
        this.RunFlyAnimation(flugrichtung == 1);
      }
    }

    private bool lastFlugRichtung;
    private CCActionState state;
    /// <summary>
    /// Acts only when the direction changes and the blut sprite does not exist yet, so the death
    /// frame set in Kill is not overwritten. lastFlugRichtung starts false, so the first rising
    /// update starts no animation.
    /// </summary>
    private void RunFlyAnimation(bool flyDown)
    {
      if (this.lastFlugRichtung == flyDown || this.blut != null)
      {
        return;
      }
      this.lastFlugRichtung = flyDown;
      if (this.state != null)
      {
        this.StopAction(this.state);
      }

      if (flyDown)
      {
        this.state = this.RunAction(this.protAnimation);
      }
      else
      {
        var reverse = this.protAnimation.Reverse();
        this.state = this.RunAction(reverse);
      }
    }

    public void LoadItemProperties()
    {
      this.Body.GravityScale = LastGravityScale;
      this.MainFixture.Restitution = LastRestitution;
      this.MainFixture.Friction = LastFriction;
    }

    /// <summary>
    /// Adds 0.2, capped at 2.5; for example, 2.4 becomes 2.5, not 2.6.
    /// </summary>
    public void EncreaseGravity()
    {
      LastGravityScale = LastGravityScale + 0.2f;
      if (LastGravityScale > MaxGravityScale)
      {
        LastGravityScale = MaxGravityScale;
      }
      this.Body.GravityScale = LastGravityScale;
    }

    /// <summary>
    /// Steps are 0.2 above 1 and 0.1 at or below 1, with a floor of 0.7; 1.0 goes to 0.9, 0.8, 0.7,
    /// and then stays at 0.7.
    /// </summary>
    public void DecreaseGravity()
    {
      if (LastGravityScale > 1)
      {
        LastGravityScale = LastGravityScale - 0.2f;
      }
      else
      {
        LastGravityScale = LastGravityScale - 0.1f;
      }

      if (LastGravityScale < 0.7f)
      {
        LastGravityScale = 0.7f;
      }

      this.Body.GravityScale = LastGravityScale;
    }

    /// <summary>
    /// Changes only the statics; a live body keeps its values until LoadItemProperties runs.
    /// </summary>
    public static void ResetItemProperties()
    {
      LastGravityScale = InitialGravityScale;
      ResetRecoItemPropertiesOnly();
    }

    public static void ResetRecoItemPropertiesOnly()
    {
      LastRestitution = 0.7f;
      LastFriction = 0.3f;
    }

    /// <summary>
    /// Goes past EncreaseReco's limits of 0.8 and 0.2.
    /// </summary>
    public void EncreaseRecoStrong()
    {
      LastRestitution = 0.9f;
      LastFriction = 0.1f;
      this.LoadItemProperties();
    }

    /// <summary>
    /// From the defaults 0.7/0.3 one call gives 0.8/0.2. After EncreaseRecoStrong (0.9/0.1), the
    /// clamps bring the values back to 0.8/0.2.
    /// </summary>
    public void EncreaseReco()
    {
      LastRestitution = LastRestitution + 0.1f;
      LastFriction = LastFriction - 0.1f;
      LastRestitution = LastRestitution >= 0.8f ? 0.8f : LastRestitution;
      LastFriction = LastFriction <= 0.2f ? 0.2f : LastFriction;
      this.LoadItemProperties();
    }

    /// <summary>
    /// From 0.7/0.3 this gives 0.6/0.4; the limits are 0.4 and 0.6.
    /// </summary>
    public void DecreaseReco()
    {

      LastRestitution = LastRestitution - 0.1f;
      LastFriction = LastFriction + 0.1f;
      LastRestitution = LastRestitution <= 0.4f ? 0.4f : LastRestitution;
      LastFriction = LastFriction >= 0.6f ? 0.6f : LastFriction;
      this.LoadItemProperties();
    }

    public void Kill()
    {
      // Zero category and mask bits stop any further contacts with this fixture.
      this.MainFixture.SetFilterData(new b2Filter(0, 0, 0));
      GameSound.Klatsch();

      this.CreateBlutEffekt();
      this.CreateHelmet();

      this.ContactInfo.Reset();

      // Kill is reached from OnBeginContact, inside the world step, where Box2D does not allow
      // deactivating a body, so this is deferred to a scheduled callback.
      this.ScheduleOnce((float dt) =>
      {
        this.AddChild(this.blut, -1);
        this.Body.SetActive(false);
      }, 0);
      this.SpriteFrame = GameAssets.ProtagonistTot;
      this.Schedule(this.AnimateKill, 0.05f);

      if (this.Killed != null)
      {
        this.Killed(this);
      }
      this.ZOrder = 5;
      LM.I.AddPunkte(0, this, true);
    }

    /// <summary>
    /// The blut sprite sits in the protagonist's local coordinates and starts at scale 0.5;
    /// AnimateKill grows it to 1.
    /// </summary>
    private void CreateBlutEffekt()
    {
      this.blut = new CCSprite(GameAssets.BlutLache);
      this.blut.Position = new CCPoint(this.BoundingBox.Size.Width / 2, 15);
      this.blut.Scale = 0.5f;
      this.blutSpritzer = new CCParticleExplosion(this.blut.Position);
      this.blutSpritzer.TotalParticles = 30;
      this.blutSpritzer.StartColor = new CCColor4F(1, 0, 0, 1);
      this.blutSpritzer.EndColor = new CCColor4F(1, 0, 0, 1);
      this.blutSpritzer.Life = 0.5f;
      this.blutSpritzer.Speed = 190;
      this.blutSpritzer.StopSystem();
      this.blutSpritzer.BlendFunc = CCBlendFunc.NonPremultiplied;
      this.blutSpritzer.Scale = 0.75f;
      this.AddChild(this.blutSpritzer);
      this.blutSpritzer.ResetSystem();
    }

    private void CreateHelmet()
    {
      this.ScheduleOnce(t =>
      {
        // Reads the velocity 0.05 s after death, so the helmet follows the body's motion at that
        // moment.
        var hat = new CCHelmet(this.Body.LinearVelocity);
        hat.Position = this.Position;
        LM.I.Level.Movables.Add(hat, 0);
      }, 0.05f);
    }
    /// <summary>
    /// Every 0.05 s the scale grows by 0.05, so the blut sprite reaches 1 after about 10 ticks. The
    /// fade then starts after a 5 s delay at 0.12 s intervals, and the ghost appears 0.5 s after
    /// growth ends.
    /// </summary>
    private void AnimateKill(float dt)
    {
      if (this.blut.ScaleY < 1)
      {
        this.blut.ScaleY = this.blut.ScaleY + 0.05f;
        this.blut.ScaleX = this.blut.ScaleX + 0.05f;
        return;
      }
      this.ScheduleOnce((t) => this.ShowGeist(), 0.5f);
      this.Unschedule(this.AnimateKill);
      this.Schedule(this.Ausbleneden, 0.12f, 1000, 5);
    }

    /// <summary>
    /// From 255, twelve ticks reach 15; on the next tick 15 − 20 is below 0, so opacity is set to 0
    /// and the sprite is marked for removal.
    /// </summary>
    private void Ausbleneden(float dt)
    {
      if (this.Opacity - 20 >= 0)
      {
        this.Opacity -= 20;
        this.blut.Opacity -= 20;
      }
      else
      {
        this.Opacity = 0;
        this.Unschedule(this.Ausbleneden);
        this.ReadyForDestroy = true;
      }
    }

    private void ShowGeist()
    {
      var geist = new CCProtagonistGeist();
      geist.Scale = this.Scale;
      geist.Position = this.Position;
      LM.I.Level.Movables.Add(geist, 0);
    }

    public void OnJumpFailed()
    {
      if (this.JumpFailed != null)
      {
        this.JumpFailed(this);
      }
    }

    /// <summary>
    /// This path leads to Kill, which clears the filter, so later contacts do not call Kill again.
    /// </summary>
    public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
    {
      if (this.IsGroundContact(otherFixture))
      {
        this.Kill();
      }
    }

    public override void OnEndContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
    {
      var isGround = this.IsGroundContact(otherFixture);
    }

    private void ShowGeistDelayed(float t)
    {
      this.ShowGeist();
    }
  }
}
