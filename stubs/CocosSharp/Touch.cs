// Stand-in for CocosSharp (touch events and listeners; fed by CCGameView.TouchBegan/TouchMoved/TouchEnded). Host hooks: none here.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public partial class CCNode
    {
        List<CCEventListener> listeners;

        public void AddEventListener(CCEventListener listener) => AddEventListener(listener, this);

        // The listener belongs to node: it gets touches while node is running, in node's draw-order priority.
        public void AddEventListener(CCEventListener listener, CCNode node)
        {
            if (listener == null || node == null)
            {
                return;
            }
            lock (Sync)
            {
                node.listeners ??= new List<CCEventListener>();
                if (!node.listeners.Contains(listener))
                {
                    listener.Node = node;
                    node.listeners.Add(listener);
                }
            }
        }

        internal CCEventListener[] Listeners()
        {
            lock (Sync)
            {
                return listeners == null ? Array.Empty<CCEventListener>() : listeners.ToArray();
            }
        }
    }

    public class CCEvent
    {
    }

    public class CCTouch
    {
        internal CCTouch(CCPoint location)
        {
            Location = location;
        }

        // World coordinates, origin bottom left.
        public CCPoint Location { get; internal set; }

        // Movement since the previous touch event.
        public CCPoint Delta { get; internal set; }
    }

    public class CCEventListener
    {
        internal CCNode Node { get; set; }
    }

    public class CCEventListenerTouchOneByOne : CCEventListener
    {
        public Func<CCTouch, CCEvent, bool> OnTouchBegan { get; set; }
        public Action<CCTouch, CCEvent> OnTouchMoved { get; set; }
        public Action<CCTouch, CCEvent> OnTouchEnded { get; set; }
        public bool IsSwallowTouches { get; set; }
    }

    public class CCEventListenerTouchAllAtOnce : CCEventListener
    {
        public Action<List<CCTouch>, CCEvent> OnTouchesBegan { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesMoved { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesEnded { get; set; }
    }

    // One finger. Listeners of running nodes only, the top-most node (draw order) first.
    internal class TouchDispatcher
    {
        CCTouch touch;
        List<CCEventListenerTouchOneByOne> claimed = new List<CCEventListenerTouchOneByOne>();
        bool swallowed;

        static List<CCEventListener> ByPriority(CCScene scene)
        {
            var nodes = new List<CCNode>();
            var result = new List<CCEventListener>();
            if (scene == null)
            {
                return result;
            }
            scene.CollectDrawOrder(nodes);
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                result.AddRange(nodes[i].Listeners());
            }
            return result;
        }

        public void Began(CCScene scene, CCPoint location)
        {
            touch = new CCTouch(location);
            claimed = new List<CCEventListenerTouchOneByOne>();
            swallowed = false;
            var touches = new List<CCTouch> { touch };
            // One draw-order pass serves both listener kinds here, so an all-at-once listener can
            // get a touch before a one-by-one listener drawn below it. CocosSharp, like cocos2d-x,
            // offers the touch to all one-by-one listeners first.
            foreach (var listener in ByPriority(scene))
            {
                if (!listener.Node.IsRunning)
                {
                    continue;
                }
                if (listener is CCEventListenerTouchOneByOne one)
                {
                    if (one.OnTouchBegan != null && one.OnTouchBegan(touch, new CCEvent()))
                    {
                        claimed.Add(one);
                        if (one.IsSwallowTouches)
                        {
                            swallowed = true;
                            return;
                        }
                    }
                }
                else if (listener is CCEventListenerTouchAllAtOnce all)
                {
                    all.OnTouchesBegan?.Invoke(touches, new CCEvent());
                }
            }
        }

        // Moved or ended.
        public void Follow(CCScene scene, CCPoint location, bool ended)
        {
            if (touch == null)
            {
                return;
            }
            var current = touch;
            current.Delta = new CCPoint(location.X - current.Location.X, location.Y - current.Location.Y);
            current.Location = location;
            if (ended)
            {
                touch = null;
            }
            foreach (var one in claimed.ToArray())
            {
                if (one.Node.IsRunning)
                {
                    (ended ? one.OnTouchEnded : one.OnTouchMoved)?.Invoke(current, new CCEvent());
                }
            }
            if (swallowed)
            {
                return;
            }
            var touches = new List<CCTouch> { current };
            foreach (var listener in ByPriority(scene))
            {
                if (listener is CCEventListenerTouchAllAtOnce all && listener.Node.IsRunning)
                {
                    (ended ? all.OnTouchesEnded : all.OnTouchesMoved)?.Invoke(touches, new CCEvent());
                }
            }
        }
    }
}
