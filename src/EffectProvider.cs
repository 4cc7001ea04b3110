/*
 * Process-wide pool of flower particle effects. GetAntiBurnEffect hands out a pooled effect that
 * has no parent node and restarts it. It creates and stores a new effect only when every pooled
 * one is in use.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace FireFire
{
	public class EffectProvider
	{
		static EffectProvider provider;
		public static EffectProvider Instance { get { return provider ?? (provider = new EffectProvider()); } }

		readonly List<CCParticleFlower> antiBurnEffectCache = new List<CCParticleFlower>();
		readonly List<CCParticleFire> fireEffectCache = new List<CCParticleFire>();

		EffectProvider()
		{
			
		}

		public CCParticleFlower GetAntiBurnEffect()
		{
			// The lock makes the search and the add one step, so two callers cannot take the same
			// free effect.
			lock (antiBurnEffectCache)
			{
				foreach (CCParticleFlower item in antiBurnEffectCache)
				{
					// A null Parent marks an effect no longer in the scene, which can be reused.
					if (item.Parent == null)
					{
						item.ResetSystem();
						return item;
					}
				}

				Console.WriteLine("----      CACHE   ---------------------------------- " + antiBurnEffectCache.Count);

				var effect = CreateNewAntiBurnEffect();
				antiBurnEffectCache.Add(effect);
				return effect;
			}
		}

		CCParticleFlower CreateNewAntiBurnEffect()
		{
			var effect = new CCParticleFlower(new CCPoint(60, 30));
			effect.TotalParticles = 12;
			effect.Life = 0.07f;
			effect.Speed = 180;
			effect.StartColor = new CCColor4F(0f, 168f, 255f, 100f);
			effect.EndColor = new CCColor4F(196f, 235f, 255f, 200f);
			effect.EmissionRate = 100;
			effect.Duration = 0.5f;
			effect.Scale = .55f;
			return effect;
		}
	}
}
