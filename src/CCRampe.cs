/*
 * Runs the player-dragged platform as a kinematic Box2D box. Its mode, size and body-width offset
 * live in a static RampenSetup, so they carry from one instance and level to the next in the full
 * version. Horizontal touch drags move the sprite and body together and carry slow touching bodies
 * along. Beginning contacts collect items; ending contacts launch the protagonist with an impulse
 * that depends on where it left. Resizing animates ContentSize in 10-point steps, while the
 * fixture is rebuilt once after 0.5 s from BodySizeMultiplikator.
 */
namespace FireFire
{
  using System;
  using System.Threading;
  using Box2D.Collision.Shapes;
  using Box2D.Common;
  using Box2D.Dynamics;
  using Box2D.Dynamics.Contacts;
  using CocosSharp;

  public class CCRampe : CCPhysicsSprite
  {
    /// <summary>
    /// Static, so it outlives instances; ResetSettings replaces it with defaults.
    /// </summary>
    private static RampenSetup setup = new RampenSetup();

    private readonly CCSprite schatten;
    private readonly CCEventListenerTouchOneByOne touchListener;
    private Action<ICollectable> itemCollected;
    private CCSprite left;
    private CCSprite right;
    private float referenzBreite;
    private float nextWidth;

    /// <summary>
    /// In the full version a shortened body offset is not carried over: the offset goes to 0, so
    /// ChangeBodySize rebuilds the fixture at startWidth.
    /// </summary>
    public static CCRampe GetRampe(float referenzScale)
    {
      if (!GameController.IsFullVersion)
      {
        ResetSettings();
      }
      else if (setup.IsRampeShorterThenStandard)
      {
        setup.BodySizeMultiplikator = 0;
      }
      return new CCRampe { Scale = referenzScale };
    }

    public static void ResetSettings()
    {
      setup = new RampenSetup();
    }

    /// <summary>
    /// The compare-and-swap loop retries when another thread changed the delegate between the read
    /// and the swap, so no subscription is lost.
    /// </summary>
    public event Action<ICollectable> OnItemCollected
    {
      add
      {
        Action<ICollectable> handler = this.itemCollected;
        Action<ICollectable> original;
        do
        {
          original = handler;
          var desired = (Action<ICollectable>)Delegate.Combine(original, value);
          handler = Interlocked.CompareExchange(ref this.itemCollected, desired, original);
        }
        while (handler != original);
      }

      remove
      {
        Action<ICollectable> handler = this.itemCollected;
        Action<ICollectable> original;
        do
        {
          original = handler;
          var desired = (Action<ICollectable>)Delegate.Remove(original, value);
          handler = Interlocked.CompareExchange(ref this.itemCollected, desired, original);
        }
        while (handler != original);
      }
    }

    /// <summary>
    /// Half-extents in metres passed to SetAsBox; the half-width becomes startWidth plus
    /// BodySizeMultiplikator.
    /// </summary>
    private float startWidth = 2.6f;
    private float startHeight = 0.1f;
    private int direction = 1;

    /// <summary>
    /// referenzBreite keeps the first frame width as the standard width used by the resize methods.
    /// </summary>
    public CCRampe()
      : base(GameAssets.GetFrameFromMovables("Rampe-Normal.png"))
    {
      this.touchListener = new CCEventListenerTouchOneByOne();
      this.touchListener.OnTouchBegan = this.TouchStarted;
      this.touchListener.OnTouchMoved = this.TouchMove;
      this.touchListener.OnTouchEnded = this.TouchEnded;
      this.touchListener.IsSwallowTouches = true;
      this.AddEventListener(this.touchListener, this);
      this.AnchorPoint = CCPoint.AnchorMiddle;
      this.BlendFunc = CCBlendFunc.AlphaBlend;
      this.referenzBreite = this.ContentSize.Width;

      this.left = new CCSprite(GameAssets.GetItem("RampeLeft-Normal"));
      this.left.AnchorPoint = CCPoint.AnchorLowerRight;
      this.left.BlendFunc = CCBlendFunc.AlphaBlend;
      this.AddChild(this.left);
      this.right = new CCSprite(GameAssets.GetItem("RampeRight-Normal"));
      this.right.AnchorPoint = CCPoint.AnchorLowerLeft;
      this.right.BlendFunc = CCBlendFunc.AlphaBlend;
      this.AddChild(this.right);

      this.schatten = new CCSprite(GameAssets.GetFrameFromMovables("RampeSchatten.png"));
      this.schatten.AnchorPoint = CCPoint.AnchorMiddle;
      this.AdjustChildren();
      this.AddChild(this.schatten);
    }

    /// <summary>
    /// Must run after every ContentSize change: the shadow stays centred at 1.5 times the width,
    /// and the end caps stay 4 points inside each edge.
    /// </summary>
    private void AdjustChildren()
    {
      this.schatten.Position = new CCPoint(this.ContentSize.Center.X, -24f);
      this.schatten.ContentSize = new CCSize(this.ContentSize.Width * 1.5f, this.schatten.ContentSize.Height);
      this.left.Position = new CCPoint(4, 0);
      this.right.Position = new CCPoint(this.ContentSize.Width - 4, 0);
    }

    /// <summary>
    /// The kinematic body is not moved by gravity or collisions; SetPosition moves it. The fixture
    /// is added by LoadEigenschaftenFromLastLevel through ChangeBodySize.
    /// </summary>
    protected override void OnCreateBody(b2World world)
    {
      var bodyDef = new b2BodyDef();
      bodyDef.position = new b2Vec2(this.PtM(this.Position.X), this.PtM(this.Position.Y - 0));
      bodyDef.active = true;
      bodyDef.type = b2BodyType.b2_kinematicBody;
      this.Body = world.CreateBody(bodyDef);
      this.LoadEigenschaftenFromLastLevel();
    }

    /// <summary>
    /// Restitution 1 keeps bounces at full speed, and the mask lets the box touch every category.
    /// </summary>
    private b2FixtureDef CreateBodyFixture(float width, float height)
    {
      var sizeDef = new b2PolygonShape();

      sizeDef.SetAsBox(width, height);

      var fixture = new b2FixtureDef();
      fixture.shape = sizeDef;
      fixture.density = 0;
      fixture.restitution = 1;
      fixture.friction = 0.8f;
      fixture.filter.categoryBits = (ushort)Category.Rampe;
      fixture.filter.maskBits = (ushort)Category.Alles;
      return fixture;
    }

    /// <summary>
    /// The body created in OnCreateBody is kinematic, so nothing is copied back here; for it the
    /// sprite drives the body instead.
    /// </summary>
    public override void UpdateTransformByPhysics()
    {
      if (this.Body != null && this.Body.BodyType != b2BodyType.b2_kinematicBody)
      {
        var pos = this.Body.Position;
        var px = this.MtP(pos.x);
        var py = this.MtP(pos.y);
        this.Position = new CCPoint(px, py);
        this.Rotation = -CCMacros.CCRadiansToDegrees(this.Body.Angle);
      }
    }

    public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
    {
      var item = otherFixture.Body.UserData as ICollectable;
      if (item != null)
      {
        // Eisen mode rejects every item, even ones that allow collection.
        if (item.IsCollectAllowed && this.Mode != RampeMode.Eisen)
        {
          item.Collected();
          if (this.itemCollected != null)
          {
            this.itemCollected(item);
          }
        }
        else
        {
          item.NotCollected();
        }
      }

      if (LM.I.Level.Rampe.Mode == RampeMode.Reaktiv)
      {
        this.DoReaktOnSchrott(otherFixture);
      }
    }

    public override void OnEndContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
    {
      var hero = otherFixture.Body.UserData as CCProtagonist;
      if (hero != null)
      {
        // Example: a rampe 200 points wide gives breite 100. A hero 50 points right of centre
        // gives a ratio of 0.5, so the sideways impulse at gravity scale 1 is 1.5.
        var breite = this.BoundingBoxTransformedToWorld.Size.Width / 2;
        var seitlicheDiff = hero.PositionX - this.PositionX;
        var seitlicheDiffZwischen0und1 = seitlicheDiff / breite;
        var seitlicherAnschub = 3 * seitlicheDiffZwischen0und1 * otherFixture.Body.GravityScale;
        float vertikalerAnschub = 0;
        // The vertical impulse is mass × 2.25 × gravity scale, doubled when the upward speed is
        // under 10, and given only while the peak is below MaxJumpHeight or MaxJumpHeight is 0.
        if (hero.MaxErreichteHeight < hero.MaxJumpHeight || hero.MaxJumpHeight == 0)
        {
          vertikalerAnschub = hero.Body.Mass * 2.25f * hero.Body.GravityScale;
          if (hero.Body.LinearVelocity.y < 10)
          {
            vertikalerAnschub = vertikalerAnschub * 2;
          }
        }

        hero.MaxErreichteHeight = 0;
        hero.Body.ApplyLinearImpulse(new b2Vec2(seitlicherAnschub, vertikalerAnschub), hero.Body.WorldCenter);
        hero.SwitchWindowContact(true);
        hero.ContactInfo.Reset();
      }
      else
      {
        // CCMiniSchrott bodies leave without a sound.
        if (PhysExtensions.Is(otherFixture, Category.Schrott) && otherFixture.Body.UserData is CCMiniSchrott)
        {
          return;
        }
        this.PlayAbprallSound();

      }
    }

    /// <summary>
    /// Only Eisen mode plays a sound.
    /// </summary>
    private void PlayAbprallSound()
    {
      switch (this.Mode)
      {
        case RampeMode.Eisen:
          GameSound.PlayBang(7, false);
          break;
      }
    }

    /// <summary>
    /// Returning true claims the touch, and swallowing stops other listeners from getting it.
    /// </summary>
    private bool TouchStarted(CCTouch touch, CCEvent ccevent)
    {
      if (this.IsThisButtonTouched(touch.Location, ccevent))
      {
        return true;
      }

      return false;
    }

    private void TouchEnded(CCTouch touch, CCEvent ccevent)
    {
      return;
    }

    private void TouchMove(CCTouch touch, CCEvent ccevent)
    {
      // Dragging is horizontal only; y stays the same.
      if (this.Body != null && this.Body.BodyType == b2BodyType.b2_kinematicBody)
      {
        var x = this.Position.X + touch.Delta.X;
        var y = this.Position.Y;
        this.SetPosition(x, y);
        this.MoveContacts(touch.Delta.X);
      }
    }

    /// <summary>
    /// Clamps x to the range 0 to the parent's width and y to at least 0. The body gets the same
    /// point in metres with angle 0. Parent and Body must exist.
    /// </summary>
    public void SetPosition(float x, float y)
    {
      if (x <= 0)
      {
        x = 0;
      }
      if (y <= 0)
      {
        y = 0;
      }

      if (x >= this.Parent.BoundingBox.Size.Width)
      {
        x = this.Parent.BoundingBox.Size.Width;
      }

      this.Position = new CCPoint(x, y);
      this.Body.SetTransform(new b2Vec2(this.PtM(x), this.PtM(y - 0)), 0);
    }

    /// <summary>
    /// Touching bodies are shifted by the same delta when their velocity is below 1 on x and below
    /// 4 on y, so any negative x velocity also qualifies. The protagonist, coins and action items
    /// are never shifted.
    /// </summary>
    private void MoveContacts(float deltaX)
    {
      foreach (var contact in this.GetContactedBodies())
      {
        var contacted = contact.UserData as CCPhysicsSprite;
        if (contacted != null && !(contacted is CCProtagonist) && !(contacted is ItemCoin) && !(contacted is ItemAction))
        {
          var linerUnter10 = contact.LinearVelocity.x < 1 && contact.LinearVelocity.y < 4;
          if (linerUnter10)
          {
            contact.SetTransform(new b2Vec2(this.PtM(contacted.PositionX + deltaX), this.PtM(contacted.PositionY)), contact.Angle);
          }
        }
      }
    }

    /// <summary>
    /// The hit area extends WRS(100) past each side and starts WRS(200) below the bottom. Its
    /// height is the box height plus WRS(300), so it reaches WRS(100) above the top.
    /// </summary>
    protected bool IsThisButtonTouched(CCPoint touch, CCEvent ccevent)
    {
      var zusätzlichTop = StageLayerBase.WRS(200);
      var zusätzlichSeite = StageLayerBase.WRS(100);
      var x = this.BoundingBoxTransformedToWorld.Origin.X - zusätzlichSeite;
      var y = this.BoundingBoxTransformedToWorld.Origin.Y - zusätzlichTop;
      var breite = this.BoundingBoxTransformedToWorld.Size.Width + 2 * zusätzlichSeite;
      var höhe = this.BoundingBoxTransformedToWorld.Size.Height + zusätzlichTop * 1.5f;
      var touchArea = new CCRect(x, y, breite, höhe);

      return touchArea.ContainsPoint(touch);
    }

    /// <summary>
    /// Reads the static setup, so every instance sees the same mode.
    /// </summary>
    public RampeMode Mode
    {
      get
      {
        return setup.Mode;
      }
      set
      {
        setup.Mode = value;
        // A new sprite frame would reset ContentSize to the frame's size, so the current width is
        // restored. Reaktiv reuses the Normal end caps.
        var oldSize = this.ContentSize;
        this.SpriteFrame = GameAssets.GetItem("Rampe-" + value);
        this.ContentSize = oldSize;
        var eigenSchaft = value == RampeMode.Reaktiv ? RampeMode.Normal : value;
        this.left.SpriteFrame = GameAssets.GetItem("RampeLeft-" + eigenSchaft);
        this.right.SpriteFrame = GameAssets.GetItem("RampeRight-" + eigenSchaft);
        if (value == RampeMode.Reaktiv)
        {
          this.DoReaktiv();
        }
      }
    }

    /// <summary>
    /// Saves the current mode and restores it after the given duration.
    /// </summary>
    public void SetAusEisen(float duration)
    {
      setup.ModeSave = setup.Mode;
      this.Mode = RampeMode.Eisen;
      this.ScheduleOnce((t) =>
      {
        this.Mode = setup.ModeSave;
      }, duration);
    }

    /// <summary>
    /// Asks each touching body's first fixture to react; any exception is discarded.
    /// </summary>
    public void DoReaktiv()
    {
      try
      {
        foreach (var contact in this.GetContactedBodies())
        {
          this.DoReaktOnSchrott(contact.FixtureList);
        }
      }
      catch { }
    }

    private void DoReaktOnSchrott(b2Fixture fixture)
    {
      var schrott = fixture.Body.UserData as IInteractWithRampe;
      if (schrott != null)
      {
        schrott.DoReaktOnReaktiveRampe();
      }
    }

    /// <summary>
    /// Each step adds 30% of the standard width, but only while the result stays under 650. With a
    /// standard width of 200, 560 becomes 620, and the next call from 620 is refused because 680 is
    /// too wide.
    /// </summary>
    public void MakeLonger()
    {
      this.nextWidth = this.ContentSize.Width + this.referenzBreite * 0.3f;
      if (this.nextWidth < 650)
      {
        setup.BodySizeMultiplikator = setup.BodySizeMultiplikator + 0.6f;

        this.direction = 1;
        this.ChangeSizeByAnimation();
      }
    }

    /// <summary>
    /// True exactly when the next MakeLonger would be refused.
    /// </summary>
    public bool IsFullSize()
    {
      return this.ContentSize.Width + this.referenzBreite * 0.3f >= 650;
    }

    /// <summary>
    /// Refused when the result would be 50 or less; each step takes 0.6 off the body half-width.
    /// </summary>
    public void MakeShorter()
    {
      this.nextWidth = this.ContentSize.Width - this.referenzBreite * 0.3f;
      if (this.nextWidth > 50)
      {
        setup.BodySizeMultiplikator = setup.BodySizeMultiplikator - 0.6f;
        this.direction = -1;
        this.ChangeSizeByAnimation();
      }
    }

    public void MakeStandard()
    {
      this.nextWidth = this.referenzBreite;
      if (this.referenzBreite != this.ContentSize.Width)
      {
        setup.BodySizeMultiplikator = 0;
        this.direction = this.referenzBreite > this.ContentSize.Width ? 1 : -1;
        this.ChangeSizeByAnimation();
      }
    }

    /// <summary>
    /// Sets the half-width to 2.6 − 1.2 = 1.4 and the sprite width to 70.
    /// </summary>
    public void MakeSmallest()
    {
      this.nextWidth = 70;
      if (this.nextWidth != this.ContentSize.Width)
      {
        setup.BodySizeMultiplikator = -1.2f;
        this.direction = this.nextWidth > this.ContentSize.Width ? 1 : -1;
        this.ChangeSizeByAnimation();
      }
    }

    /// <summary>
    /// Cancelling both schedules first restarts the resize when a call arrives mid-animation.
    /// </summary>
    private void ChangeSizeByAnimation(float timeForBodyChange = 0.5f)
    {
      this.Unschedule(this.SizeAnimation);
      this.Unschedule(this.ChangeBodySize);

      this.Schedule(this.SizeAnimation, 0.1f);
      this.Schedule(this.ChangeBodySize, timeForBodyChange);
    }

    /// <summary>
    /// Moves 10 points per tick toward nextWidth and snaps exactly once it is reached. 200 → 260
    /// takes six steps, then stops. The size is saved for the next level.
    /// </summary>
    private void SizeAnimation(float dt)
    {
      var läuft = this.direction > 0 ? (this.ContentSize.Width < this.nextWidth) : this.ContentSize.Width > this.nextWidth;
      if (läuft)
      {
        this.ContentSize = new CCSize(this.ContentSize.Width + (10 * this.direction), this.ContentSize.Height);
      }
      else
      {
        this.ContentSize = new CCSize(this.nextWidth, this.ContentSize.Height);
        this.Unschedule(this.SizeAnimation);
      }
      setup.RampenSize =this.ContentSize;
      this.AdjustChildren();
    }

    /// <summary>
    /// Example: after two MakeLonger calls the half-width is 2.6 + 1.2 = 3.8. Unscheduling in
    /// finally makes this run once, even if rebuilding throws.
    /// </summary>
    private void ChangeBodySize(float dt)
    {
      try
      {
        if (this.Body.FixtureList != null)
        {
          this.Body.DestroyFixture(this.Body.FixtureList);
        }

        var fixture = this.CreateBodyFixture(this.startWidth + setup.BodySizeMultiplikator, this.startHeight);
        this.Body.CreateFixture(fixture);
      }
      finally
      {
        this.Unschedule(this.ChangeBodySize);
      }
    }

    public void LoadEigenschaftenFromLastLevel()
    {
      if (GameController.IsFullVersion)
      {
        // An Eisen timer does not survive into a new level, so the saved mode is restored.
        var mode = setup.Mode == RampeMode.Eisen ? setup.ModeSave : setup.Mode;
        this.Mode = mode;
        this.ContentSize = setup.RampenSize;
        this.ChangeBodySize(0);
        this.AdjustChildren();
      }
      else
      {
        this.Mode = RampeMode.Normal;
        setup.BodySizeMultiplikator = 0;
        this.ChangeBodySize(0);
        this.AdjustChildren();
      }
    }

    /// <summary>
    /// In the non-full version a shortened rampe stays short. In Eisen mode the mode is kept, but
    /// the restore target becomes Normal, so the pending timer switches to Normal.
    /// </summary>
    public void LoadDeathProperties()
    {
      if (!GameController.IsFullVersion)
      {
        if (!setup.IsRampeShorterThenStandard)
        {
          this.MakeStandard();
        }
        if (this.Mode != RampeMode.Eisen)
        {
          this.Mode = RampeMode.Normal;
        }
        else
        {
          setup.ModeSave = RampeMode.Normal;
        }
        return;
      }
      this.MakeStandard();
      if (this.Mode != RampeMode.Eisen)
      {

        this.Mode = RampeMode.Normal;
      }
      else
      {
        setup.ModeSave = RampeMode.Normal;
      }
    }
  }

  public class RampenSetup
  {
    public RampeMode Mode { get; set; }

    public RampeMode ModeSave { get; set; }

    public float BodySizeMultiplikator { get; set; }

    public CCSize RampenSize { get; set; }

    public RampenSetup()
    {
      // The start size is the standard frame's size, matching the default Normal mode.
      this.RampenSize = GameAssets.GetItem("Rampe-Normal").ContentSize;
    }

    /// <summary>
    /// True after a net shortening, such as one MakeShorter or MakeSmallest.
    /// </summary>
    public bool IsRampeShorterThenStandard
    {
      get
      {
        return this.BodySizeMultiplikator < 0;
      }
    }
  }
}
