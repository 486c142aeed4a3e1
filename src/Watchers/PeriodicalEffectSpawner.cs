/*
 * Spawns animated effects at random intervals, each picked at random from lenEffects and placed at
 * a random point inside recSpawnInside or, when that is empty, within fSpawnRadius of
 * xSpawnCenter. Update counts iCounter down and, at 0 or below, spawns one effect and draws the
 * next wait; iDestroyAfter optionally ends the spawner after a fixed number of Updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
	public class PeriodicalEffectSpawner : Watcher
	{
		public int iInterval;
		public int iRandomInterval;
		public List<SortedAnimated.SortedAnimatedEffects> lenEffects = new List<SortedAnimated.SortedAnimatedEffects>();
		/// <summary>
		/// Of the constructors, only the radius one sets xSpawnCenter; Update reads it only when
		/// recSpawnInside is empty.
		/// </summary>
		public Vector2 v2SpawnCenter { get { return xSpawnCenter.v2Pos; } }
		public TransformComponent xSpawnCenter;
		/// <summary>
		/// Counts down once per Update; -1 never reaches 0, so the spawner stays alive.
		/// </summary>
		public int iDestroyAfter = -1;
		public float fSpawnRadius;
		public Rectangle recSpawnInside = Rectangle.Empty;
		public float fVirtualHeight = 0f;
		/// <summary>
		/// Each effect gets a random animation speed in this range; at the defaults of 1 its speed
		/// is left untouched.
		/// </summary>
		public float fMinAnimationSpeed = 1f;
		public float fMaxAnimationSpeed = 1f;

		public int iCounter;

		public PeriodicalEffectSpawner( SortedAnimated.SortedAnimatedEffects enEffect, Vector2 v2SpawnCenter, float fSpawnRadius,
			int iInterval, int iRandomInterval, int iDestroyAfter = -1, float fVirtualHeight = 0f, bool bRandomizeCounterAtStart = true )
		{
			this.lenEffects.Add( enEffect );
			this.iInterval = iInterval;
			this.iRandomInterval = iRandomInterval;
			this.xSpawnCenter = new TransformComponent( v2SpawnCenter );
			this.fSpawnRadius = fSpawnRadius;
			this.fVirtualHeight = fVirtualHeight;
			this.iDestroyAfter = iDestroyAfter;
			// The first wait is the interval plus a random extra; bRandomizeCounterAtStart
			// replaces it with a value below iInterval + iRandomInterval, so spawners start out of
			// step and the first spawn can come on the first Update.
			this.iCounter = iInterval + CAS.RandomInVisual.Next( iRandomInterval );
			if ( bRandomizeCounterAtStart )
			{
				this.iCounter = CAS.RandomInVisual.Next( iInterval + iRandomInterval );
			}
		}

		public PeriodicalEffectSpawner( SortedAnimated.SortedAnimatedEffects enEffect, Rectangle recSpawnInside,
			int iInterval, int iRandomInterval, int iDestroyAfter = -1, float fVirtualHeight = 0f, bool bRandomizeCounterAtStart = true )
		{
			this.lenEffects.Add( enEffect );
			this.iInterval = iInterval;
			this.iRandomInterval = iRandomInterval;
			this.recSpawnInside = recSpawnInside;
			this.fVirtualHeight = fVirtualHeight;
			this.iDestroyAfter = iDestroyAfter;
			this.iCounter = iInterval + CAS.RandomInVisual.Next( iRandomInterval );
			if ( bRandomizeCounterAtStart )
			{
				this.iCounter = CAS.RandomInVisual.Next( iInterval + iRandomInterval );
			}
		}

		public PeriodicalEffectSpawner( List<SortedAnimated.SortedAnimatedEffects> lenEffects, Rectangle recSpawnInside,
			int iInterval, int iRandomInterval, int iDestroyAfter = -1, float fVirtualHeight = 0f, bool bRandomizeCounterAtStart = true )
		{
			this.lenEffects = lenEffects;
			this.iInterval = iInterval;
			this.iRandomInterval = iRandomInterval;
			this.recSpawnInside = recSpawnInside;
			this.fVirtualHeight = fVirtualHeight;
			this.iDestroyAfter = iDestroyAfter;
			this.iCounter = iInterval + CAS.RandomInVisual.Next( iRandomInterval );
			if ( bRandomizeCounterAtStart )
			{
				this.iCounter = CAS.RandomInVisual.Next( iInterval + iRandomInterval );
			}
		}

		public void AddEffect( SortedAnimated.SortedAnimatedEffects enType )
		{
			lenEffects.Add( enType );
		}

		public override void Update()
		{
			iCounter--;
			if ( iCounter <= 0 )
			{
				// The next wait is iInterval plus 0 to iRandomInterval - 1 frames; with
				// iRandomInterval 0 it is exactly iInterval.
				iCounter = iInterval + CAS.RandomInVisual.Next( iRandomInterval );

				SortedAnimated.SortedAnimatedEffects enUsedEffect = lenEffects[CAS.RandomInVisual.Next( lenEffects.Count )];
				Vector2 v2UsedPosition;
				if ( recSpawnInside != Rectangle.Empty )
				{
					v2UsedPosition = Utility.RandomizePositionInsideRectangle( recSpawnInside, CAS.RandomInVisual );
				}
				else
				{
					// Direction and distance are drawn independently, so points cluster toward the
					// center rather than spreading evenly over the disc.
					v2UsedPosition = v2SpawnCenter + Utility.RandomizeVector2Direction( CAS.RandomInVisual )
						* (float)(fSpawnRadius * CAS.RandomInVisual.NextDouble());
				}
				SortedAnimated addedEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2UsedPosition,
                    enUsedEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				addedEffect.xRenderComponent.fVirtualHeight = fVirtualHeight;

				if ( fMinAnimationSpeed != 1f || fMaxAnimationSpeed != 1f )
				{
					addedEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = (float)(fMinAnimationSpeed + 
						( fMaxAnimationSpeed - fMinAnimationSpeed ) * CAS.RandomInVisual.NextDouble() );
				}

			}

			// Compared before decrementing: iDestroyAfter 5 marks the spawner on its sixth Update.
			if ( iDestroyAfter-- == 0 )
			{
				bToBeDestroyed = true;
			}
		}
	}
}
