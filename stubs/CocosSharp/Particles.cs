// Stand-in for CocosSharp (particle emitters: settings and emitting state, no simulation). Host hooks: CCParticleSystem.IsActive.
namespace CocosSharp
{
    public class CCParticleSystem : CCNode
    {
        float elapsed;
        float stoppedFor;

        // duration -1: emits until StopSystem.
        internal CCParticleSystem(CCPoint position, int totalParticles, float life, float duration)
        {
            Position = position;
            TotalParticles = totalParticles;
            Life = life;
            Duration = duration;
            EmissionRate = totalParticles / life;
            StartColor = new CCColor4F(1, 1, 1, 1);
            EndColor = new CCColor4F(1, 1, 1, 0);
            BlendFunc = CCBlendFunc.Additive;
            IsActive = true;
        }

        public int TotalParticles { get; set; }
        public float EmissionRate { get; set; }
        public float Duration { get; set; }
        public float Life { get; set; }
        public float Speed { get; set; }
        public float StartSize { get; set; }
        public float EndSize { get; set; }
        public float StartSpin { get; set; }
        public float EndSpin { get; set; }
        public CCColor4F StartColor { get; set; }
        public CCColor4F EndColor { get; set; }
        public CCBlendFunc BlendFunc { get; set; }
        public bool AutoRemoveOnFinish { get; set; }
        public CCTexture2D Texture { get; set; }
        public CCRect TextureRect { get; set; }

        // Host hook: true while emitting.
        public bool IsActive { get; private set; }

        public void StopSystem()
        {
            if (IsActive)
            {
                IsActive = false;
                stoppedFor = 0;
            }
        }

        public void ResetSystem()
        {
            IsActive = true;
            elapsed = 0;
            stoppedFor = 0;
        }

        // Emits for Duration (unless infinite); with AutoRemoveOnFinish it leaves its parent Life seconds after it stopped.
        internal void Advance(float dt)
        {
            // Only the timers advance here and no particle is spawned, moved or aged, unlike
            // CocosSharp, whose update emits and ages particles and, with AutoRemoveOnFinish,
            // removes the system once its last particle is gone.
            if (IsActive)
            {
                elapsed += dt;
                if (Duration >= 0 && elapsed >= Duration)
                {
                    StopSystem();
                }
                return;
            }
            stoppedFor += dt;
            if (AutoRemoveOnFinish && stoppedFor >= Life && Parent != null)
            {
                Parent.RemoveChild(this, true);
            }
        }
    }

    public class CCParticleExplosion : CCParticleSystem
    {
        public CCParticleExplosion(CCPoint position)
            : base(position, 700, 5, 0.1f)
        {
        }
    }

    public class CCParticleFire : CCParticleSystem
    {
        public CCParticleFire(CCPoint position)
            : base(position, 250, 3, -1)
        {
        }
    }

    public class CCParticleFlower : CCParticleSystem
    {
        public CCParticleFlower(CCPoint position)
            : base(position, 250, 4, -1)
        {
        }
    }

    public class CCParticleSmoke : CCParticleSystem
    {
        public CCParticleSmoke(CCPoint position)
            : base(position, 200, 4, -1)
        {
        }
    }

    public class CCParticleRain : CCParticleSystem
    {
        public CCParticleRain(CCPoint position)
            : base(position, 1000, 4.5f, -1)
        {
        }
    }

    public class CCParticleSun : CCParticleSystem
    {
        public CCParticleSun(CCPoint position)
            : base(position, 350, 1, -1)
        {
        }
    }
}
