// Stand-in for CocosSharp (actions: CCAnimate, CCRepeat, CCScaleTo, CCSkewTo, CCSequence; run by CCGameView.Tick). Host hooks: none.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CocosSharp
{
    public partial class CCNode
    {
        List<CCActionState> actions;

        public CCActionState RunAction(CCAction action)
        {
            if (action == null)
            {
                return null;
            }
            var state = action.StartAction(this);
            state.Stamp = CurrentTick;
            lock (Sync)
            {
                (actions ??= new List<CCActionState>()).Add(state);
            }
            return state;
        }

        public void StopAction(CCActionState state)
        {
            if (state == null)
            {
                return;
            }
            lock (Sync)
            {
                state.Stopped = true;
                actions?.Remove(state);
            }
        }

        internal void StopAllActions()
        {
            lock (Sync)
            {
                if (actions == null)
                {
                    return;
                }
                foreach (var state in actions)
                {
                    state.Stopped = true;
                }
                actions.Clear();
            }
        }

        internal void RunActions(float dt)
        {
            CCActionState[] snapshot;
            lock (Sync)
            {
                if (actions == null || actions.Count == 0)
                {
                    return;
                }
                snapshot = actions.ToArray();
            }
            foreach (var state in snapshot)
            {
                if (!IsRunning)
                {
                    return;
                }
                if (state.Stopped || state.Stamp == CurrentTick)
                {
                    continue;
                }
                if (state.Step(dt))
                {
                    StopAction(state);
                }
            }
        }
    }

    public class CCAction
    {
        internal virtual CCActionState StartAction(CCNode target) => new CCActionState(target, 0, null);
    }

    public class CCFiniteTimeAction : CCAction
    {
        internal float Duration { get; set; }

        public virtual CCFiniteTimeAction Reverse() => this;
    }

    // One run of an action on a node (the per-run state; the action object itself is never changed).
    public class CCActionState
    {
        readonly Action<float> update;
        float elapsed;

        /// <summary>
        /// The target is not stored here, and the update closures are the only holders of the node.
        /// CocosSharp's CCActionState keeps it as its Target.
        /// </summary>
        internal CCActionState(CCNode target, float duration, Action<float> update)
        {
            Duration = duration;
            this.update = update;
        }

        internal float Duration { get; }
        internal long Stamp { get; set; }
        internal bool Stopped { get; set; }

        // Returns true when done.
        internal bool Step(float dt)
        {
            elapsed += dt;
            Update(Duration > 0 ? Math.Min(1f, elapsed / Duration) : 1f);
            return elapsed >= Duration;
        }

        // t runs from 0 to 1 over the duration.
        internal void Update(float t) => update?.Invoke(t);
    }

    public class CCAnimation
    {
        public CCAnimation(List<CCSpriteFrame> frames, float delayPerUnit)
        {
            Frames = new List<CCSpriteFrame>(frames ?? new List<CCSpriteFrame>());
            DelayPerUnit = delayPerUnit;
        }

        internal List<CCSpriteFrame> Frames { get; }
        internal float DelayPerUnit { get; }
    }

    public class CCAnimate : CCFiniteTimeAction
    {
        readonly CCAnimation animation;

        public CCAnimate(CCAnimation animation)
        {
            this.animation = animation;
            Duration = animation.Frames.Count * animation.DelayPerUnit;
        }

        internal override CCActionState StartAction(CCNode target)
        {
            var frames = animation.Frames;
            int shown = -1;
            return new CCActionState(target, Duration, t =>
            {
                int index = Math.Min(frames.Count - 1, (int)(t * frames.Count));
                if (index >= 0 && index != shown && target is CCSprite sprite)
                {
                    shown = index;
                    sprite.SpriteFrame = frames[index];
                }
            });
        }

        public override CCFiniteTimeAction Reverse()
        {
            var frames = new List<CCSpriteFrame>(animation.Frames);
            frames.Reverse();
            return new CCAnimate(new CCAnimation(frames, animation.DelayPerUnit));
        }
    }

    public class CCScaleTo : CCFiniteTimeAction
    {
        readonly float scaleX;
        readonly float scaleY;

        public CCScaleTo(float duration, float scale)
            : this(duration, scale, scale)
        {
        }

        public CCScaleTo(float duration, float scaleX, float scaleY)
        {
            Duration = duration;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
        }

        internal override CCActionState StartAction(CCNode target)
        {
            float x0 = target.ScaleX, y0 = target.ScaleY;
            return new CCActionState(target, Duration, t =>
            {
                target.ScaleX = x0 + (scaleX - x0) * t;
                target.ScaleY = y0 + (scaleY - y0) * t;
            });
        }
    }

    public class CCSkewTo : CCFiniteTimeAction
    {
        readonly float skewX;
        readonly float skewY;

        public CCSkewTo(float duration, float skewX, float skewY)
        {
            Duration = duration;
            this.skewX = skewX;
            this.skewY = skewY;
        }

        internal override CCActionState StartAction(CCNode target)
        {
            float x0 = target.SkewX, y0 = target.SkewY;
            return new CCActionState(target, Duration, t =>
            {
                target.SkewX = x0 + (skewX - x0) * t;
                target.SkewY = y0 + (skewY - y0) * t;
            });
        }
    }

    public class CCSequence : CCFiniteTimeAction
    {
        readonly CCFiniteTimeAction[] actions;

        public CCSequence(params CCFiniteTimeAction[] actions)
        {
            this.actions = actions.Where(a => a != null).ToArray();
            Duration = this.actions.Sum(a => a.Duration);
        }

        internal override CCActionState StartAction(CCNode target) => RunInTurn(target, actions, Duration);

        public override CCFiniteTimeAction Reverse() => new CCSequence(actions.Reverse().Select(a => a.Reverse()).ToArray());

        // Runs the actions one after the other; each one starts (reads the node) when its turn comes.
        internal static CCActionState RunInTurn(CCNode target, CCFiniteTimeAction[] list, float duration)
        {
            int index = -1;
            float start = 0;
            CCActionState current = null;
            return new CCActionState(target, duration, t =>
            {
                float time = t * duration;
                while (true)
                {
                    if (current == null)
                    {
                        if (index + 1 >= list.Length)
                        {
                            return;
                        }
                        current = list[++index].StartAction(target);
                    }
                    float d = list[index].Duration;
                    float local = time - start;
                    if ((local >= d || t >= 1) && index + 1 < list.Length)
                    {
                        current.Update(1);
                        start += d;
                        current = null;
                        continue;
                    }
                    current.Update(d > 0 ? Math.Clamp(local / d, 0f, 1f) : 1f);
                    return;
                }
            });
        }
    }

    public class CCRepeat : CCFiniteTimeAction
    {
        readonly CCFiniteTimeAction inner;
        readonly uint times;

        public CCRepeat(CCFiniteTimeAction action, uint times)
        {
            inner = action;
            this.times = times;
            Duration = action.Duration * times;
        }

        internal override CCActionState StartAction(CCNode target) =>
            CCSequence.RunInTurn(target, Enumerable.Repeat(inner, (int)times).ToArray(), Duration);

        public override CCFiniteTimeAction Reverse() => new CCRepeat(inner.Reverse(), times);
    }
}
