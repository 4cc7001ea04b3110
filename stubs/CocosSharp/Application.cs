// Stand-in for CocosSharp (application, window, director, game view). Host hooks: CCApplication.AndroidContentView (CCGameView: Application, Tick, TouchBegan/TouchMoved/TouchEnded), CCApplication.MainWindow, CCWindow.DefaultDirector, CCDirector.RunningScene.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CocosSharp
{
    public class CCApplicationDelegate
    {
        public virtual void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow)
        {
        }

        public virtual void ApplicationDidEnterBackground(CCApplication application)
        {
        }

        public virtual void ApplicationWillEnterForeground(CCApplication application)
        {
        }
    }

    public class CCApplication
    {
        /// <summary>
        /// A fixed window size is used here, whereas CocosSharp takes the window size from the
        /// device display.
        /// </summary>
        internal static readonly CCSize DefaultWindowSize = new CCSize(1080, 1920);
        static string contentRoot = "Content";
        bool launched;
        bool wentToBackground;

        // The newest application is the current one (Node.Window, IsRunning); it replaces the previous one.
        internal static CCApplication Current { get; private set; }

        internal static string ContentRoot => contentRoot;

        public CCApplication(bool isFullScreen, CCSize? mainWindowSizeInPixels)
        {
            if (Current != null)
            {
                AndroidGameActivity.Paused -= Current.OnPaused;
                AndroidGameActivity.Resumed -= Current.OnResumed;
            }
            Current = this;
            CCScene.ResetDesignResolution();
            MainWindow = new CCWindow(mainWindowSizeInPixels ?? DefaultWindowSize);
            AndroidContentView = new CCGameView(this);
            AndroidGameActivity.Paused += OnPaused;
            AndroidGameActivity.Resumed += OnResumed;
        }

        public CCApplicationDelegate ApplicationDelegate { get; set; }
        public CCGameView AndroidContentView { get; }
        public CCWindow MainWindow { get; }
        public bool Paused { get; set; }
        /// <summary>
        /// This value is stored but never read in this stub, whereas CocosSharp uses it to request
        /// a multisampled back buffer.
        /// </summary>
        public bool PreferMultiSampling { get; set; }

        // Relative to AppContext.BaseDirectory.
        public string ContentRootDirectory
        {
            get => contentRoot;
            set => contentRoot = value;
        }

        public void StartGame()
        {
            if (launched)
            {
                return;
            }
            launched = true;
            ApplicationDelegate?.ApplicationDidFinishLaunching(this, MainWindow);
        }

        void OnPaused()
        {
            wentToBackground = true;
            ApplicationDelegate?.ApplicationDidEnterBackground(this);
        }

        void OnResumed()
        {
            if (wentToBackground)
            {
                wentToBackground = false;
                ApplicationDelegate?.ApplicationWillEnterForeground(this);
            }
        }
    }

    public class CCWindow
    {
        internal CCWindow(CCSize size)
        {
            WindowSizeInPixels = size;
            DefaultDirector = new CCDirector();
        }

        public CCSize WindowSizeInPixels { get; }
        public CCDirector DefaultDirector { get; }

        public void RunWithScene(CCScene scene) => DefaultDirector.ReplaceScene(scene);
    }

    public class CCDirector
    {
        public CCScene RunningScene { get; private set; }

        // At once; a CCTransitionFade runs for its duration, then its inner scene becomes the running scene.
        public void ReplaceScene(CCScene scene)
        {
            if (scene is CCTransitionFade fade)
            {
                fade.Elapsed = 0;
            }
            RunningScene = scene;
        }

        internal void AdvanceTransition(float dt)
        {
            if (RunningScene is CCTransitionFade fade)
            {
                fade.Elapsed += dt;
                if (fade.Elapsed >= fade.Duration)
                {
                    RunningScene = fade.InScene;
                }
            }
        }
    }

    // The view the activity shows: the host drives frames and touches through it.
    public class CCGameView : Android.Views.View
    {
        readonly TouchDispatcher touches = new TouchDispatcher();

        internal CCGameView(CCApplication application)
        {
            Application = application;
        }

        public CCApplication Application { get; }

        CCDirector Director => Application.MainWindow.DefaultDirector;

        // One frame: unless paused, advance the transition, timers, actions and particle systems by seconds, then Visit().
        public void Tick(float seconds)
        {
            if (Application.Paused)
            {
                return;
            }
            lock (CCNode.Sync)
            {
                CCNode.CurrentTick++;
            }
            Director.AdvanceTransition(seconds);
            var scene = Director.RunningScene;
            if (scene == null)
            {
                return;
            }
            var nodes = new List<CCNode>();
            scene.CollectDrawOrder(nodes);
            foreach (var node in nodes)
            {
                node.RunTimers(seconds);
            }
            foreach (var node in nodes)
            {
                node.RunActions(seconds);
            }
            foreach (var node in nodes)
            {
                if (node is CCParticleSystem particles && particles.IsRunning)
                {
                    particles.Advance(seconds);
                }
            }
            Director.RunningScene?.Visit();
        }

        // One finger, world coordinates (origin bottom left). Ignored while paused.
        public void TouchBegan(float x, float y) => Touch(0, x, y);

        public void TouchMoved(float x, float y) => Touch(1, x, y);

        public void TouchEnded(float x, float y) => Touch(2, x, y);

        void Touch(int phase, float x, float y)
        {
            if (Application.Paused)
            {
                return;
            }
            var scene = Director.RunningScene;
            var location = new CCPoint(x, y);
            if (phase == 0)
            {
                touches.Began(scene, location);
            }
            else
            {
                touches.Follow(scene, location, phase == 2);
            }
        }
    }
}
