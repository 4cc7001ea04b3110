// Stand-in for CocosSharp (scene graph: CCNode, CCLayer*, CCScene, CCTransitionFade, batch and draw nodes). Host hooks: none here (CCDirector.RunningScene is in Application.cs).
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public partial class CCNode
    {
        // One lock for children, timers, actions and listeners: callbacks may come from thread-pool threads.
        internal static readonly object Sync = new object();
        static long arrivalCounter;

        readonly List<CCNode> children = new List<CCNode>();
        bool childrenSorted = true;
        long arrival;
        int zOrder;
        bool inScene;
        internal bool IgnoreAnchorForPosition;

        public CCNode()
        {
            Visible = true;
            Opacity = 255;
            Color = CCColor3B.White;
            ScaleX = 1;
            ScaleY = 1;
        }

        public CCPoint Position { get; set; }

        public float PositionX
        {
            get => Position.X;
            set => Position = new CCPoint(value, Position.Y);
        }

        public float PositionY
        {
            get => Position.Y;
            set => Position = new CCPoint(Position.X, value);
        }

        public CCPoint AnchorPoint { get; set; }
        public CCSize ContentSize { get; set; }
        public CCSize ScaledContentSize => new CCSize(ContentSize.Width * ScaleX, ContentSize.Height * ScaleY);
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }

        // Plain (not virtual): CCPhysicsSprite hides it with its own Scale.
        public float Scale
        {
            get => ScaleX;
            set
            {
                ScaleX = value;
                ScaleY = value;
            }
        }

        public float RotationX { get; set; }
        public float RotationY { get; set; }

        public float Rotation
        {
            get => RotationX;
            set
            {
                RotationX = value;
                RotationY = value;
            }
        }

        internal float SkewX { get; set; }
        internal float SkewY { get; set; }
        public bool Visible { get; set; }
        public byte Opacity { get; set; }
        public CCColor3B Color { get; set; }
        public CCNode Parent { get; private set; }
        public CCWindow Window => CCApplication.Current?.MainWindow;
        public CCDirector Director => Window?.DefaultDirector;

        public int ZOrder
        {
            get => zOrder;
            set
            {
                lock (Sync)
                {
                    zOrder = value;
                    arrival = ++arrivalCounter;
                    if (Parent != null)
                    {
                        Parent.childrenSorted = false;
                    }
                }
            }
        }

        internal CCNode Root
        {
            get
            {
                var node = this;
                while (node.Parent != null)
                {
                    node = node.Parent;
                }
                return node;
            }
        }

        // Running: the node's root is the director's running scene.
        public bool IsRunning
        {
            get
            {
                var scene = CCApplication.Current?.MainWindow.DefaultDirector.RunningScene;
                return scene != null && Root == scene;
            }
        }

        // A snapshot in draw order (ZOrder, then insertion order): removal during foreach is fine.
        public IEnumerable<CCNode> Children => SortedChildren();

        internal CCNode[] SortedChildren()
        {
            lock (Sync)
            {
                if (!childrenSorted)
                {
                    children.Sort((a, b) => a.zOrder != b.zOrder ? a.zOrder.CompareTo(b.zOrder) : a.arrival.CompareTo(b.arrival));
                    childrenSorted = true;
                }
                return children.ToArray();
            }
        }

        public void AddChild(CCNode child) => AddChild(child, child == null ? 0 : child.zOrder);

        public void AddChild(CCNode child, int zOrder)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }
            lock (Sync)
            {
                if (child.Parent != null)
                {
                    throw new InvalidOperationException("The child already has a parent.");
                }
                child.zOrder = zOrder;
                child.arrival = ++arrivalCounter;
                child.Parent = this;
                children.Add(child);
                childrenSorted = false;
            }
            if (inScene)
            {
                child.Attach();
            }
        }

        public void RemoveChild(CCNode child, bool cleanup = true)
        {
            if (child == null)
            {
                return;
            }
            lock (Sync)
            {
                if (child.Parent != this)
                {
                    return;
                }
                children.Remove(child);
                child.Parent = null;
            }
            child.Detach();
            if (cleanup)
            {
                child.Cleanup();
            }
        }

        public void RemoveAllChildren(bool cleanup = true)
        {
            foreach (var child in SortedChildren())
            {
                RemoveChild(child, cleanup);
            }
        }

        // Called once each time the node becomes part of a scene (synchronously inside AddChild).
        protected virtual void AddedToScene()
        {
        }

        void Attach()
        {
            if (inScene)
            {
                return;
            }
            inScene = true;
            AddedToScene();
            foreach (var child in SortedChildren())
            {
                child.Attach();
            }
        }

        void Detach()
        {
            inScene = false;
            foreach (var child in SortedChildren())
            {
                child.Detach();
            }
        }

        internal void MarkAsSceneRoot() => inScene = true;

        // Stops actions and timers of this node and its subtree.
        internal void Cleanup()
        {
            StopAllActions();
            UnscheduleAll();
            foreach (var child in SortedChildren())
            {
                child.Cleanup();
            }
        }

        public void Dispose() => Cleanup();

        /// <summary>
        /// Nothing is drawn here: Visit only walks the visible children. CocosSharp's Visit also
        /// transforms and draws each node, so colours, opacity, gradients and textures have no
        /// visible effect in this stub.
        /// </summary>
        public virtual void Visit()
        {
            if (!Visible)
            {
                return;
            }
            foreach (var child in SortedChildren())
            {
                child.Visit();
            }
        }

        // Draw order as the engine draws: children with ZOrder < 0, the node, the other children.
        internal void CollectDrawOrder(List<CCNode> list)
        {
            var sorted = SortedChildren();
            int i = 0;
            for (; i < sorted.Length && sorted[i].zOrder < 0; i++)
            {
                sorted[i].CollectDrawOrder(list);
            }
            list.Add(this);
            for (; i < sorted.Length; i++)
            {
                sorted[i].CollectDrawOrder(list);
            }
        }

        // Transforms: position, anchor * ContentSize and scale; rotation and skew are ignored.
        internal CCPoint ToParentSpace(CCPoint p)
        {
            float ax = IgnoreAnchorForPosition ? 0 : AnchorPoint.X * ContentSize.Width;
            float ay = IgnoreAnchorForPosition ? 0 : AnchorPoint.Y * ContentSize.Height;
            return new CCPoint(Position.X + (p.X - ax) * ScaleX, Position.Y + (p.Y - ay) * ScaleY);
        }

        internal CCPoint ToWorldSpace(CCPoint p)
        {
            for (var node = this; node != null; node = node.Parent)
            {
                p = node.ToParentSpace(p);
            }
            return p;
        }

        public CCRect BoundingBox =>
            CCRect.FromCorners(ToParentSpace(new CCPoint(0, 0)), ToParentSpace(new CCPoint(ContentSize.Width, ContentSize.Height)));

        public CCRect BoundingBoxTransformedToWorld =>
            CCRect.FromCorners(ToWorldSpace(new CCPoint(0, 0)), ToWorldSpace(new CCPoint(ContentSize.Width, ContentSize.Height)));
    }

    public class CCLayer : CCNode
    {
        public CCLayer()
        {
            IgnoreAnchorForPosition = true;
            AnchorPoint = CCPoint.AnchorMiddle;
            ContentSize = CCScene.DesignSize;
        }

        // Valid from the constructor on: (0, 0, design width, design height).
        public CCRect VisibleBoundsWorldspace => new CCRect(0, 0, CCScene.DesignSize.Width, CCScene.DesignSize.Height);
    }

    public class CCLayerColor : CCLayer
    {
        public CCLayerColor()
        {
            Color = CCColor3B.Black;
            Opacity = 0;
        }
    }

    public class CCLayerGradient : CCLayerColor
    {
        public CCLayerGradient()
        {
            StartOpacity = 255;
            EndOpacity = 255;
        }

        public CCColor3B StartColor { get; set; }
        public CCColor3B EndColor { get; set; }
        public byte StartOpacity { get; set; }
        public byte EndOpacity { get; set; }
    }

    public class CCScene : CCNode
    {
        static CCSize? designSize;

        public CCScene(CCWindow window)
        {
            SceneWindow = window;
            IgnoreAnchorForPosition = true;
            AnchorPoint = CCPoint.AnchorMiddle;
            ContentSize = DesignSize;
            MarkAsSceneRoot();
        }

        internal CCWindow SceneWindow { get; }

        /// <summary>
        /// The policy is ignored here. The scene simply takes the design size and is never scaled
        /// to the window, whereas CocosSharp uses the policy to fit the design resolution into the
        /// window.
        /// </summary>
        public static void SetDefaultDesignResolution(float width, float height, CCSceneResolutionPolicy policy)
        {
            designSize = new CCSize(width, height);
        }

        // The design resolution; until it is set, the main window size.
        internal static CCSize DesignSize => designSize ?? CCApplication.Current?.MainWindow.WindowSizeInPixels ?? CCApplication.DefaultWindowSize;

        internal static void ResetDesignResolution() => designSize = null;
    }

    // Runs (as the running scene) for its duration, then the director makes the inner scene the running scene.
    public class CCTransitionFade : CCScene
    {
        public CCTransitionFade(float duration, CCScene scene)
            : base(scene?.SceneWindow)
        {
            Duration = duration;
            InScene = scene;
        }

        internal float Duration { get; }
        internal CCScene InScene { get; }
        internal float Elapsed { get; set; }
    }

    public class CCSpriteBatchNode : CCNode
    {
        /// <summary>
        /// Capacity is ignored here; in CocosSharp it only sizes the initial buffer of sprite
        /// quads.
        /// </summary>
        public CCSpriteBatchNode(CCTexture2D texture, int capacity)
        {
            Texture = texture;
        }

        public CCSpriteBatchNode(string fileImage, int capacity)
            : this(CCTextureCache.SharedTextureCache.AddImage(fileImage), capacity)
        {
        }

        internal CCTexture2D Texture { get; }
        public CCBlendFunc BlendFunc { get; set; }
    }

    public class CCParticleBatchNode : CCNode
    {
        /// <summary>
        /// Both arguments are ignored here and no texture is kept. CocosSharp draws the child
        /// particle systems with this texture.
        /// </summary>
        public CCParticleBatchNode(CCTexture2D texture, int capacity)
        {
        }
    }

    public class CCDrawNode : CCNode
    {
        /// <summary>
        /// The body is empty here, so no rectangle is recorded or drawn. CocosSharp's DrawRect adds
        /// the filled rectangle and its border to the node's drawing.
        /// </summary>
        public void DrawRect(CCRect rect, CCColor4B fillColor, float borderWidth, CCColor4B borderColor)
        {
        }
    }
}
