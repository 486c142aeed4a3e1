/*
 * Drives one falling meteor of the Zhamla boss attack. Init waits a delay while a target indicator
 * shrinks, and Update then slides the meteor image in from above and to one side over 30 frames,
 * trailing smoke. At impact it shakes the camera, adds debris and dust, and keeps its player
 * attack phase active for 5 frames before being destroyed. The entity master's recall list leads
 * to Recall, which leaves burning ground and, except on clients, an unnetworked damaging cloud
 * that lasts as long as the flames. Dependencies lets another object collect that cloud and those
 * flames and run a callback once they exist.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SoG
{
	public class _EnemySpells_ZhamlaMeteorInstance : ISpellInstance
	{
		public Vector2 v2Direction = Vector2.Zero;

		/// <summary>
		/// Not read anywhere in this class.
		/// </summary>
		float fMaximumAllowedLocalDistance = 10;

		public float fVelocity = 3;

		public AttackPhase xAttackPhasePlayer;
        public SortedAnimated xMeteor;

		/// <summary>
		/// Overwritten in Setup with 600 + 80 per difficulty step; the remaining burn and cloud
		/// lifetime is this minus iParentRainCounter.
		/// </summary>
		public int iBurnExistTime = 120;

        public int iExistTimer;

        public int iBurnDamage = 300;

        /// <summary>
        /// Taken from Init's fourth parameter and subtracted from the burn lifetime, so later
        /// meteors burn for less.
        /// </summary>
        public int iParentRainCounter;

		public int iDelayBeforeGo = 0;
		/// <summary>
		/// Frames a client still has to catch up; ClientUpdate spends one per frame by running an
		/// extra Update.
		/// </summary>
		public int iDelayToCover = 0;

		public Dependencies xDependencyDeclaration;

		/// <summary>
		/// Ties a fire left by a meteor or fire spit to whoever tracks it: the damaging cloud (host
		/// only), the flame effects, and a method run once the fire has appeared, during which
		/// CurrentCaller is this declaration.
		/// </summary>
		public class Dependencies
		{
			public static Dependencies CurrentCaller;

			public _EnemySpells_GasCloud xCloud;

			public List<SortedAnimated> lxEffects = new List<SortedAnimated>();

			public Action delMethodToRun;

			public void Run()
			{
				CurrentCaller = this;
				if (delMethodToRun != null)
				{
					delMethodToRun();
				}
				CurrentCaller = null;
			}
		}

        /// <summary>
        /// Guards ClientUpdate's single nested call so the catch-up step can't recurse further.
        /// </summary>
        bool bInDelayUpdate = false;

		/// <summary>
		/// p_afInitFloats must hold at least four values: velocity, virtual height, delay and
		/// parent rain counter.
		/// </summary>
		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			fVelocity = p_afInitFloats[0];
			Program.GetTheGame().xSoundSystem.PlayCue("meteor_impact", this, false, false);

			xRenderComponent.fVirtualHeight = p_afInitFloats[1];
			// Delay is shortened by the client lag, capped at 8. For example, 20 with lag 5 gives
			// 15, and 20 with lag 12 gives 12. It never falls below 1.
			iDelayBeforeGo = (int)p_afInitFloats[2] - Math.Min(CAS.ClientDelayInFrames, 8);

			if (iDelayBeforeGo < 1)
			{
				iDelayBeforeGo = 1;
			}

			// Runs after the virtual height and delay are set, since Setup copies the height to
			// the indicator and times its fade from the delay.
			Setup();
			v2Direction = (CAS.RandomInVisual.Next(2) == 0)
				? new Vector2(1, 0)
				: new Vector2(-1, 0);
			iParentRainCounter = (int)p_afInitFloats[3];
		}

		public void Setup()
		{
			iBurnExistTime = 600 + 80 * CAS.DifficultySetting;

			SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLargeTargetFade;

			Vector2 v2Pos = xTransform.v2Pos;

			SortedAnimated indicator = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(v2Pos, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			indicator.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;


			// The indicator scales out over the delay plus 30 frames, the same span as the
			// countdown plus the meteor's fall.
			Program.game._EntityMaster_AddWatcher(
				new Watchers.ScaleOutRenderComponent(indicator.xRenderComponent, 
				iDelayBeforeGo + 30, 1.0f, false));
		}

		public override void Recall()
		{
			float fRange = 25f;
            // Only the host or a single player spawns the damaging cloud; clients get just the
            // burn visuals below.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                float fCloudVelocity = 0f;
                float fCloudVelocityMultiplier = 0f;
                // Example: difficulty 1 gives 680; with iParentRainCounter 100 the cloud lasts 580
                // frames.
                int iCloudDuration = iBurnExistTime - iParentRainCounter;

                _EnemySpells_GasCloud cloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Enemy_Cloud, xSpellOwner, xTransform.v2Pos, true, iCloudDuration);
                cloud.DisableNetwork();
                cloud.fVelocity = fCloudVelocity;
                cloud.fVelocityMultiplier = fCloudVelocityMultiplier;
                cloud.iDestroyAt = iCloudDuration;
                ((SphereCollider)cloud.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = fRange;
                // Integer division: 300 / 4 gives 75 for the first parameter.
                cloud.afCloudParameters = new float[] { iBurnDamage / 4, 120f };
                cloud.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                cloud.Setup();
                if (xDependencyDeclaration != null)
                {
                    xDependencyDeclaration.xCloud = cloud;
                }
            }

			CreateBurningGroundEffect(fRange);
            if (xDependencyDeclaration != null)
            {
                // Runs after the cloud and every burn effect are recorded, so the callback sees
                // them all.
                xDependencyDeclaration.Run();
            }
		}

		public void CreateBurningGroundEffect(float fRadius)
		{
			// Thirty patches, each picking variant A, C or B with equal odds from Next(3)
			// returning 0, 1 or 2.
			for (int i = 0; i < 30; i++)
			{
				SortedAnimated.SortedAnimatedEffects enEffect =
					SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnA;

				int iNum = CAS.RandomInVisual.Next(3);

				if (iNum == 2)
				{
					enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnB;
				}
				else if (iNum == 1)
				{
					enEffect =SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnC;
				}

				// Random direction scaled by a uniform fraction of fRadius keeps every patch
				// within the radius, packed more densely near the center.
				Vector2 v2Pos = xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fRadius;

				SortedAnimated burn = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(v2Pos, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


				// The fade time uses the same remaining lifetime as the cloud, so flames and cloud
				// run out together.
				Program.game._EntityMaster_AddWatcher(
					new Watchers.FadeOutRenderComponent(burn.xRenderComponent,
						15, iBurnExistTime - iParentRainCounter, burn, 1.0f, 0));

				burn.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
				if (xDependencyDeclaration != null)
				{
					xDependencyDeclaration.lxEffects.Add(burn);
				}
			}
		}


		public override void ClientUpdate()
		{
			// While frames are owed, one nested call runs an extra Update first, so each client
			// frame advances two steps. With iDelayToCover 4, the next four frames run double.
			if (iDelayToCover > 0 && !bInDelayUpdate)
			{
				bInDelayUpdate = true;
				iDelayToCover--;
				ClientUpdate();
				bInDelayUpdate = false;
			}

			Update();
		}

		int iDirection = 1;

		public override void Update()
		{
			// Nothing is drawn or moved until the delay has counted down to zero.
			if (iDelayBeforeGo > 0)
			{
				iDelayBeforeGo--;
				return;
			}

			Vector2 v2UpStart = new Vector2(400, 400);

			int iMoves = 30;
			// Each frame the meteor's render offset moves 400 / 30 ≈ 13.33 units on each axis,
			// starting 400 up and 400 to one side.
			Vector2 v2UpdateTargetUp = v2UpStart / iMoves;

			// The first frame after the delay creates the meteor, picks a random side and starts
			// it transparent.
			if (iExistTimer == 0)
			{
				Program.GetTheGame().xSoundSystem.PlayCue("meteor_impact", this, false, false);
				if (CAS.RandomInVisual.Next(2) == 0)
				{
					iDirection = -1;
				}
				else
				{
					iDirection = 1;
				}

				xMeteor = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLarge, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

				xMeteor.xRenderComponent.fAlpha = 0;
				xMeteor.xRenderComponent.v2OffsetRenderPos = -new Vector2(v2UpStart.X * iDirection, v2UpStart.Y);
				xMeteor.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;

				if (iDirection != 1)
				{
					xMeteor.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
					xMeteor.xRenderComponent.xTransform.v2Pos.X += 3;
				}
			}

			// Alpha rises by 0.1 over frames 0–9, reaching full opacity after ten frames.
			if (iExistTimer < 10)
			{
				xMeteor.xRenderComponent.fAlpha += 0.1f;
			}

			if (xMeteor != null)
			{
				// Thirty steps from frame 0 to 29 bring the offset from (−400·dir, −400) to zero,
				// exactly when the frame-30 branch removes the meteor.
				xMeteor.xRenderComponent.v2OffsetRenderPos += new Vector2(v2UpdateTargetUp.X * iDirection, v2UpdateTargetUp.Y);

				int iMax = 1;
				for (int i = 0; i < iMax; i++)
				{
					_Effect_MovingAnimated firey = Program.GetTheGame().
                        _EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, Vector2.Zero, 35, 35, 0.93f,
                            RenderMaster.SubRenderLayer.Unregistered));
					firey.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight - 10;
					firey.fScaleMod = 0.98f;

					firey.xRenderComponent.cColor = Color.OrangeRed;

					// Trail puffs sit within 6 units of the meteor, one step back along its path
					// and 4 units higher; the second puff trails 1.5 steps back.
					firey.xRenderComponent.v2OffsetRenderPos = xMeteor.xRenderComponent.v2OffsetRenderPos +
						Utility.RandomizeVector2Direction(Program.game.randomInVisual) * 6 * (float)Program.game.randomInVisual.NextDouble() -
						new Vector2(v2UpdateTargetUp.X *iDirection, v2UpdateTargetUp.Y) * 1;

					firey.xRenderComponent.v2OffsetRenderPos.Y -= 4;

					firey.xRenderComponent.fAlpha = xMeteor.xRenderComponent.fAlpha;
				}

				for (int i = 0; i < iMax; i++)
				{
					_Effect_MovingAnimated smoke = Program.GetTheGame().
                        _EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, Vector2.Zero, 35, 35, 0.93f,
                            RenderMaster.SubRenderLayer.Unregistered));
					smoke.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight - 10;
					smoke.fScaleMod = 0.98f;
					smoke.xRenderComponent.cColor = Color.OrangeRed;

					smoke.xRenderComponent.v2OffsetRenderPos = xMeteor.xRenderComponent.v2OffsetRenderPos +
						Utility.RandomizeVector2Direction(Program.game.randomInVisual) * 6 * (float)Program.game.randomInVisual.NextDouble() -
						new Vector2(v2UpdateTargetUp.X * iDirection, v2UpdateTargetUp.Y) * 1.5f;

					smoke.xRenderComponent.v2OffsetRenderPos.Y -= 4;

					smoke.xRenderComponent.fAlpha = xMeteor.xRenderComponent.fAlpha;
				}
			}

			xTransform.v2ServerPos = xTransform.v2Pos;
			iExistTimer++;

			// iExistTimer is incremented first, so impact happens in the same update as the
			// thirtieth offset step.
			if (iExistTimer == 30)
			{
                xMeteor.bToBeDestroyed = true;
				xMeteor = null;

				Program.game.xCamera.SetShake(20);

				// Queues this instance for recall, which is where the cloud and burning ground
				// come from.
				Program.game.xEntityMaster.lxToRecall.Add(this);

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                	// The hitbox opens here and closes at frame 35, so it is active for five
                	// updates.
                	xAttackPhasePlayer.RegisterCurrent();
                }

                SortedAnimated effect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLargeExplosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                SortedAnimated effect2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLargeImpact, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                effect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                effect2.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;

                Random rand = Program.GetTheGame().randomInVisual;

                for (int i = 0; i < 5; i++)
                {
                    Vector2 v2Direction = new Vector2((float)(-1 + (double)rand.NextDouble() * 2), (float)(-1 + (double)rand.NextDouble() * 2));
                    // Guards Normalize against a zero vector, which would otherwise produce NaN.
                    if (v2Direction == Vector2.Zero)
                    {
                        v2Direction = new Vector2(1, 0);
                    }

                    v2Direction.Normalize();
                    Vector2 v2Position = xTransform.v2Pos + v2Direction * 8;

                    float fSpeedMul = (float)rand.NextDouble();

                    _Effect_MovingAnimated ueber = Program.GetTheGame()._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01,
                            v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fSpeedMul), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
                    ueber.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    ((AnimatedRenderComponent)ueber.xRenderComponent).fAnimationTimeWarp = 0.7f + fSpeedMul * 0.6f;
                }

                int iAmountOfDustParticles = 16;

                for (int i = 0; i < iAmountOfDustParticles; i++)
                {
                    float fRadians = MathHelper.TwoPi * ((float)i / iAmountOfDustParticles);
                    Vector2 v2Dir = Utility.RadiansToVector2(fRadians);

                    float fSpeedMod = 1.0f;
                    float fTweak = 0.2f;
                    float fOpp = 1 - fTweak;

                    // Speed scales with angle: i = 0 and 8 (right, left) get 1.0, i = 4 and 12
                    // (down, up) get 0.8, and i = 2 gets 0.9. The ring spreads as an ellipse, at
                    // speeds from 1.28 to 1.6.
                    if (i < 4)
                    {
                        fSpeedMod = 1f - fTweak * (i / 4f);
                    }
                    else if (i < 8)
                    {
                        fSpeedMod = fOpp + fTweak * ((i - 4) / 4f);
                    }
                    else if (i < 12)
                    {
                        fSpeedMod = 1f - fTweak * ((i - 8) / 4f);
                    }
                    else if (i < 16)
                    {
                        fSpeedMod = fOpp + fTweak * ((i - 12) / 4f);
                    }

                    float fAdjustLife = (float)rand.NextDouble();

                    _Effect_MovingAnimated dust = Program.GetTheGame()._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01,
                            v2Dir * 1.6f * fSpeedMod, 40, 20, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
                    dust.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    ((AnimatedRenderComponent)dust.xRenderComponent).fAnimationTimeWarp = 1.3f;
                    dust.fRotationMod = (float)(rand.NextDouble() * 0.5f - 0.25f);
                    dust.xRenderComponent.cColor = Color.Brown;
                }
            }
            else if (iExistTimer == 35)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            else if (iExistTimer >= 40)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Direction follows the current animation facing and replaces the random one chosen in
        /// Init.
        /// </summary>
        public override void UpdatePosition()
        {
            v2Direction = Utility.AnimationDirectionToVector2(xRenderComponent.GetCurrentAnimation().byAnimationDirection);

            xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// The attack phase is unregistered again here, so destroying the meteor before or after
        /// frame 35 leaves no hitbox behind.
        /// </summary>
        public override void OnDestroy()
        {
            xAttackPhasePlayer.UnregisterCurrent();

			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				// A client whose meteor is removed between frames 26 and 29, before its local
				// impact, still gets the explosion visuals.
				if (xMeteor != null && !xMeteor.bToBeDestroyed && iExistTimer > 25)
				{
					SortedAnimated effect =
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                                SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLargeExplosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					SortedAnimated effect2 =
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLargeImpact, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					effect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
					effect2.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;

					Random rand = Program.game.randomInVisual;

					for (int i = 0; i < 5; i++)
					{
						Vector2 v2Direction = new Vector2((float)(-1 + (double)rand.NextDouble() * 2), (float)(-1 + (double)rand.NextDouble() * 2));
						if (v2Direction == Vector2.Zero)
						{
							v2Direction = new Vector2(1, 0);
						}

						v2Direction.Normalize();
						Vector2 v2Position = xTransform.v2Pos + v2Direction * 8;

						float fSpeedMul = (float)rand.NextDouble();

						_Effect_MovingAnimated ueber = Program.GetTheGame()._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01,
                                v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fSpeedMul), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
						ueber.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
						((AnimatedRenderComponent)ueber.xRenderComponent).fAnimationTimeWarp = 0.7f + fSpeedMul * 0.6f;
					}

					int iAmountOfDustParticles = 16;

					for (int i = 0; i < iAmountOfDustParticles; i++)
					{
						float fRadians = MathHelper.TwoPi * ((float)i / iAmountOfDustParticles);
						Vector2 v2Dir = Utility.RadiansToVector2(fRadians);

						float fSpeedMod = 1.0f;
						float fTweak = 0.2f;
						float fOpp = 1 - fTweak;

						if (i < 4)
						{
							fSpeedMod = 1f - fTweak * (i / 4f);
						}
						else if (i < 8)
						{
							fSpeedMod = fOpp + fTweak * ((i - 4) / 4f);
						}
						else if (i < 12)
						{
							fSpeedMod = 1f - fTweak * ((i - 8) / 4f);
						}
						else if (i < 16)
						{
							fSpeedMod = fOpp + fTweak * ((i - 12) / 4f);
						}

						float fAdjustLife = (float)rand.NextDouble();

						_Effect_MovingAnimated dust = Program.GetTheGame()._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01,
                                v2Dir * 1.6f * fSpeedMod, 40, 20, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
						dust.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
						((AnimatedRenderComponent)dust.xRenderComponent).fAnimationTimeWarp = 1.3f;
						dust.fRotationMod = (float)(rand.NextDouble() * 0.5f - 0.25f);
						dust.xRenderComponent.cColor = Color.Brown;
					}
				}
			}

			// Removes a meteor image still in flight so it does not outlive this instance.
			if (xMeteor != null)
			{
				xMeteor.bToBeDestroyed = true;
			}
			base.OnDestroy();
		}
	}
}
