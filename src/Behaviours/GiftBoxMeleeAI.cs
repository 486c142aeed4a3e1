/*
 * Drives a melee enemy that walks in four directions, attacks along an axis and pops into confetti
 * on death. OnUpdate runs once per tick. On its first active tick it sets aggro and the chase
 * range. While a special spawn is running, SpecialSpawnUpdate plays a slide, hop and landing arc
 * and skips the normal AI. Otherwise the iNextHardUpdate countdown limits how often it decides to
 * chase, attack, return to the level bounds, wander or idle, and v2RandMoveDir is applied only
 * during certain walk-animation frames. Hits and deaths play their effects locally, and the server
 * or host sends instruction 0 or 2 so clients replay the same effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Behaviours
{
	public class GiftBoxMeleeAI : EnemyBehaviour
	{
        /// <summary>
        /// Targets farther than this are ignored. MakeAgressive raises it to 1000, the first active
        /// update sets it to 400 when base difficulty is above 0, and being hit raises it to at
        /// least 500.
        /// </summary>
        public float fFurthestAllowedDistance = 180f;
        /// <summary>
        /// An attack is considered only when the target's believed position is within 1.6 times
        /// this, which is 64 units.
        /// </summary>
        float fAttackDistance = 40f;

        /// <summary>
        /// Tick clock advanced by both update paths; during a special spawn it is the timeline that
        /// iSpecialSpawnTimer is compared against.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Ticks left until the next decision in OnUpdate, which decrements it and decides only at
        /// zero or below. Kill sets 20000 so no further decision is reached, and the animation
        /// callback sets -1 to allow one on the next tick.
        /// </summary>
        int iNextHardUpdate = 0;

        private Item xItemLockedOnto = null;

        bool bInited = false;
        bool bTotallyMad = false;

        /// <summary>
        /// -1 means no special spawn, 0 means the slide and airborne arc, and 1 means the landing
        /// animation.
        /// </summary>
        private int iSpecialSpawnState = -1;
        /// <summary>
        /// Number of ticks the box slides along its start direction before it jumps.
        /// </summary>
        private int iSpecialSpawnTimer;
        /// <summary>
        /// Per-tick drift applied during the jump and the landing, scaled down over time in
        /// SpecialSpawnUpdate.
        /// </summary>
        private Vector2 v2SpecialSpawnMoveDir;
        private byte bySpecialSpawnStartDir;
        /// <summary>
        /// Multiplies the upward push of the jump; spawn mode 1 sets it to 3.
        /// </summary>
        private float fJumpPower = 1f;

        /// <summary>
        /// Shadow under the airborne box, created when the jump starts and scaled by height. It is
        /// unregistered on landing or in Kill.
        /// </summary>
        private StaticRenderComponent xShadowRC;

        /// <summary>
        /// Per-tick walk vector, usually unit length and shorter near a catch target; zero means
        /// stand still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Only stores the owner; the rest of the setup waits for the first active OnUpdate.
        /// </summary>
        public GiftBoxMeleeAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }
        public override void MakeAgressive()
        {
            fFurthestAllowedDistance = 1000;
        }

        /// <summary>
        /// Locks on at once; OnUpdate's decision step also prefers xTauntSource whenever it is
        /// within range.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);

            xPlayerLockedOnto = xTauntSource;
        }

		/// <summary>
		/// Moves only while animation 1 is playing and its rendered frame lies in the range 2 to 6,
		/// so the step matches the stepping frames.
		/// </summary>
		public void Move(Vector2 v2MoveDir)
		{
			if (xOwner.xRenderComponent.GetCurrentAnimation().iID != 1)
			{
				return;
			}

			int iAnimFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

			if (Utility.IsWithinRange(iAnimFrame, 2, 6))
			{
				xOwner.xTransform.v2Pos += (v2MoveDir * xOwner.xBaseStats.fMovementSpeed);
			}
		}

        /// <summary>
        /// Stores the direction and holds off new decisions for 56 ticks. OnUpdate applies the
        /// vector only while a walk animation (4 to 7) is active, because this method does not
        /// switch animations.
        /// </summary>
        public void TryMove(Vector2 v2MoveDir)
		{
			iNextHardUpdate = 56;
			v2RandMoveDir = v2MoveDir;
		}

		/// <summary>
		/// The exclamation emote takes the owner's transform, so it follows the box, and is drawn
		/// 20 units above it.
		/// </summary>
		public override void ToBeCaught()
		{
			IEffect xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			xEff.xRenderComponent.xTransform = xOwner.xTransform;
			xEff.xRenderComponent.v2OffsetRenderPos.Y = -20;
		}

		public override void EndCatch()
		{
		}

        /// <summary>
        /// afValues layout: [0] spawn mode, [1] starting height, [2] slide ticks, [3] and [4] jump
        /// drift, [5] start animation direction. Modes 0 and 1 both begin the spawn arc, while any
        /// other mode leaves the state at -1 for a normal spawn.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if (afValues[0] == 0)
            {
                iSpecialSpawnState = 0;
                float fHeightInMemory = afValues[1];
                float fTimerInMemory = afValues[2];
                Vector2 v2MoveDirInMemory = new Vector2(afValues[3], afValues[4]);
                byte byStartDir = (byte)afValues[5];

                // Height is stored as a negative Y render offset, so 0 is the ground and more
                // negative values are higher.
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -fHeightInMemory;
                iSpecialSpawnTimer = (int)fTimerInMemory;
                v2SpecialSpawnMoveDir = v2MoveDirInMemory;
                bySpecialSpawnStartDir = byStartDir;
                xOwner.xRenderComponent.SwitchAnimation(bySpecialSpawnStartDir);

                // All colliders stay off while airborne; SpecialSpawnUpdate turns them back on
                // when the box lands.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }
            else if (afValues[0] == 1)
            {
                iSpecialSpawnState = 0;
                float fHeightInMemory = afValues[1];
                float fTimerInMemory = afValues[2];
                Vector2 v2MoveDirInMemory = new Vector2(afValues[3], afValues[4]);
                byte byStartDir = (byte)afValues[5];

                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -fHeightInMemory;
                iSpecialSpawnTimer = (int)fTimerInMemory;
                v2SpecialSpawnMoveDir = v2MoveDirInMemory;
                bySpecialSpawnStartDir = byStartDir;
                xOwner.xRenderComponent.SwitchAnimation(bySpecialSpawnStartDir);

                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                // Triple push: the rise totals 43.2 units instead of 14.4.
                fJumpPower = 3f;

                // Mode 1 also scales the sprite in over 20 ticks.
                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xOwner.xRenderComponent, 20, 0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both), false);
            }
        }
		
		/// <summary>
		/// When this box's unshielded hit lands, a pang effect is attached to the struck actor's
		/// transform, lifted by this box's virtual height.
		/// </summary>
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEff.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEff.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10f);
            }
		}

		/// <summary>
		/// Spawns three confetti particles 3 units above the box's feet. Next(5) yields 0 to 4;
		/// values 0 to 3 pick blue, green, pink or yellow, and 4 keeps red.
		/// </summary>
		public void AddHitEffect()
		{
            if (!Program.game.bEffectsOn)
            {
                return;
            }

			Random r = Program.game.randomInVisual;
			Vector2 v2Source = xOwner.xTransform.v2Pos + new Vector2(0, -3);

            for (int i = 0; i < 3; ++i)
			{
				Vector2 v2Dir = new Vector2(-1.0f + (float)r.NextDouble() * 2.0f, -1.0f + (float)r.NextDouble() * 2.0f);
				// A zero vector would give NaN from Normalize, so it is replaced with a rightward
				// vector.
				if (v2Dir == Vector2.Zero)
				{
					v2Dir = new Vector2(1, 0);
				}
				v2Dir.Normalize();

				SortedAnimated.SortedAnimatedEffects enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Red;
				int iRand = CAS.RandomInVisual.Next(5);
				if (iRand == 0)
					enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Blue;
				if (iRand == 1)
					enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Green;
				if (iRand == 2)
					enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Pink;
				if (iRand == 3)
					enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Yellow;

				// One draw ties lifetime to animation speed. For example, 0.5 gives a lifetime of
				// 35 + 12 = 47 and a time warp of 1.0; the range is 35 to 59 and 0.7 to 1.3.
				float fRand0To1 = (float)(r.NextDouble());

				SortedAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Source, enParticleType, v2Dir * (0.5f + (float)Program.game.randomInVisual.NextDouble() * 2f), 35 + (int)(25f * fRand0To1), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				xParticle.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
				((xParticle.xRenderComponent as AnimatedRenderComponent)).fAnimationTimeWarp = 0.7f + (float)(fRand0To1 * 0.6f);
				xParticle.xRenderComponent.v2OffsetRenderPos.Y = -5f;
			}
		}

		/// <summary>
		/// Skipped on clients. The fly direction points from the killer to the box, scaled by the
		/// killer's damage modifier capped at 1.5 (a modifier of 2.0 becomes 1.5). Instruction 2
		/// carries that vector so clients run the same Kill.
		/// </summary>
		public override void OnDeathOverride(AttackPhase xKillingAP)
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
			{
				Vector2 v2Dir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
				float fDamageMod = xKillingAP.xStats.fDamageModifier;
                if (fDamageMod > 1.5f)
                {
                    fDamageMod = 1.5f;
                }

				v2Dir *= fDamageMod;
				Kill(v2Dir);

				SendClientInstruction(2, v2Dir.X, v2Dir.Y);
			}
		}

		/// <summary>
		/// Tears the box down in place: shadow and sound first, then 20 confetti particles at
		/// speeds from 0.5 to 5.5. Next it blocks further decisions, drops its combat colliders,
		/// turns its movement colliders into ghosts, cancels any attack and stops syncing animation
		/// and position. Last come the death sprite in the current facing and a lid drifting at
		/// half the fly vector for 300, and the box is marked for destruction.
		/// </summary>
		public void Kill(Vector2 v2FlyDir)
		{
            if (xShadowRC != null)
            {
                xShadowRC.Unregister();
            }
            
            Program.GetTheGame().xSoundSystem.PlayCue("Present_Death", xOwner, true, false);

			xOwner.ComboEnd(20);

			Random r = CAS.RandomInVisual;
			for (int i = 0; i < 20; ++i)
			{
				Vector2 v2Dir = new Vector2(-1.0f + (float)r.NextDouble() * 2.0f, -1.0f + (float)r.NextDouble() * 2.0f);
				if (v2Dir == Vector2.Zero)
				{
					v2Dir = new Vector2(1, 0);
				}
				v2Dir.Normalize();

				SortedAnimated.SortedAnimatedEffects enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Red;
				int iRand = CAS.RandomInVisual.Next(5);
				if (iRand == 0)
					enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Blue;
				if (iRand == 1)
					enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Green;
				if (iRand == 2)
					enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Pink;
				if (iRand == 3)
					enParticleType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Yellow;

				float fRand0To1 = (float)(r.NextDouble());

				SortedAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, enParticleType, v2Dir * (0.5f + (float)Program.game.randomInVisual.NextDouble() * 5f), 35 + (int)(25f * fRand0To1), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				xParticle.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
				((xParticle.xRenderComponent as AnimatedRenderComponent)).fAnimationTimeWarp = 0.7f + (float)(fRand0To1 * 0.6f);
				xParticle.xRenderComponent.v2OffsetRenderPos.Y = -10f;
			}

			// Large enough that the decision step in OnUpdate is not reached again before
			// destruction.
			iNextHardUpdate = 20000;
			xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
			xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
			xOwner.xAttackPhase.CancelPhase();
			xOwner.bSyncAnimationWithServer = false;
			xOwner.bSyncNetworkPosition = false;

			Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.GiftBoxMeleeDeath, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated().SwitchAnimation(xOwner.byAnimationDirection);
			Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.GiftBoxMeleeDeath_Lid, v2FlyDir / 2f, 300, 0, 0.99f, RenderMaster.SubRenderLayer.Unregistered));

			xOwner.bToBeDestroyed = true;
		}

		/// <summary>
		/// Instruction 0 replays the hit confetti and instruction 2 replays Kill with the server's
		/// fly vector; other IDs are ignored.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				AddHitEffect();
			}
			else if (byInstructionID == 2)
			{
				Kill(new Vector2(afParams[0], afParams[1]));
				bRunClientUpdate = true;
			}
		}

		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

			// Max keeps a larger range such as 1000 from MakeAgressive.
			fFurthestAllowedDistance = Math.Max(fFurthestAllowedDistance, 500f);

			AddHitEffect();

			// Only the server relays the hit, so each client shows the same confetti once.
			if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
                SendClientInstruction(0);
			}
		}

		/// <summary>
		/// Animation events use value 0 to spawn a phase-burst trigger at the box and value 1 to
		/// restart animation 1. The -1 countdown lets the next OnUpdate decide, provided the
		/// animation can be cancelled.
		/// </summary>
		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			if (xIns.xEvent.afAlterableValues[0] == 0)
			{
				Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Trigger_PhaseBurst, xOwner.xTransform.v2Pos);
			}
			else if (xIns.xEvent.afAlterableValues[0] == 1)
			{
				xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				iNextHardUpdate = -1;
			}
		}

        /// <summary>
        /// Ticks before the timer slide the box along the start direction. On the timer tick it
        /// plays jump animation 100 (facing 1) or 101 and creates the shadow once. After that, i
        /// counts ticks since the jump.
        /// </summary>
        private void SpecialSpawnUpdate()
        {
            if (iSpecialSpawnState == 0)
            {
                if (iCounter < iSpecialSpawnTimer)
                {
                    Vector2 v2MoveDir = Utility.AnimationDirectionToVector2(bySpecialSpawnStartDir);
                    xOwner.xTransform.v2Pos += v2MoveDir;
                }
                else if (iCounter == iSpecialSpawnTimer)
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(100);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(101);
                    }

                    if (xShadowRC == null)
                    {
                        xShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Winterland/Present Melee/Jump/Shadow"), xOwner.xTransform);
                        xShadowRC.v2Offset = new Vector2(12, 27);
                        Program.game.xRenderMaster.RegisterShadowLayer(xShadowRC, 60);
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xShadowRC, 20, 1.0f, 0.0f), true);
                    }
                }
                else
                {
                    int i = this.iCounter - this.iSpecialSpawnTimer;

                    // Drift fades with time: i = 150 gives 0.5, and from i = 270 on it is held at
                    // 0.1.
                    float fSpeedMod = 1 - i / 300f;
                    if (fSpeedMod < 0.1f)
                    {
                        fSpeedMod = 0.1f;
                    }
                    xOwner.xTransform.v2Pos += v2SpecialSpawnMoveDir * fSpeedMod;

                    // Rises for 15 ticks by a shrinking push, 1.8 at i = 0 down to 0.12 at i = 14.
                    // That is 14.4 units in total at a jump power of 1.
                    if (i < 15)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 1.8f * (((15 - i) / 15f)) * fJumpPower;
                    }
                    else
                    {
                        // The fall speeds up by 0.25 per tick, starting from 0. Reaching the
                        // ground clamps the offset to 0, plays landing animation 104 or 105,
                        // enters state 1 and restores the colliders.
                        i -= 15;
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y += 1.0f * (i / 4f);
                        if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                        {
                            xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                            if (xOwner.byAnimationDirection == 1)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(104);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(105);
                            }
                            this.iSpecialSpawnState = 1;
                            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                        }
                    }
                }

                if (xShadowRC != null)
                {
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y <= -200f)
                    {
                        xShadowRC.fScale = 0f;
                    }
                    else
                    {
                        // Shadow scale comes from height h = -Y as (200 - h) / 200 * 0.9. It is
                        // 0.9 on the ground, 0.45 at 100 and hidden at 200 or above.
                        xShadowRC.fScale = ((200f - -xOwner.xRenderComponent.v2OffsetRenderPos.Y) / 200f) * 0.9f;
                    }
                }

                ++this.iCounter;
            }
            else if (iSpecialSpawnState == 1)
            {
                // Keeps drifting while the landing animation is on its first rendered frame, using
                // the same fade as the air phase.
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 1)
                {
                    int i = this.iCounter - this.iSpecialSpawnTimer;

                    float fSpeedMod = 1 - i / 300f;
                    if (fSpeedMod < 0.1f)
                    {
                        fSpeedMod = 0.1f;
                    }
                    xOwner.xTransform.v2Pos += v2SpecialSpawnMoveDir * fSpeedMod;
                }

                // Once the active animation ID drops below 5, meaning 104 or 105 has handed over
                // to an ordinary animation, the spawn ends and the shadow is removed.
                if (xOwner.xRenderComponent.iActiveAnimation < 5)
                {
                    iSpecialSpawnState = -1;
                    if (xShadowRC != null)
                    {
                        xShadowRC.Unregister();
                        xShadowRC = null;
                    }
                }
            }

            // Mirrors the moved position into v2ServerPos, as the other update paths also do.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// On the client side only the spawn arc is simulated here.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (iSpecialSpawnState >= 0)
            {
                SpecialSpawnUpdate();
            }
        }

		public override void OnUpdate()
		{
            // While inactive nothing advances, including the counters.
            if (!bActive)
                return;

			if (!bInited)
			{
				// Random idle facing from 0 to 3, unless a special spawn has already set its own
				// animation.
				if (iSpecialSpawnState == -1)
				{
					xOwner.xRenderComponent.SwitchAnimation((ushort)Program.GetTheGame().randomInLogic.Next(4), Animation.CancelOptions.UseAnimationDefault);
				}

				bAggro = true;
				bInited = true;

                if (GameSessionData.iBaseDifficulty > 0)
                {
                    this.fFurthestAllowedDistance = 400f;
                }
			}

            // The spawn arc replaces all other AI until it ends.
            if (iSpecialSpawnState >= 0)
            {
                SpecialSpawnUpdate();
                return;
            }

			// Walk animations 4 to 7 (facing plus 4) move the box only on rendered frames 3 to 7,
			// by movement speed times v2RandMoveDir.
			if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7) && v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 3 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 7)
			{
				xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * (v2RandMoveDir);
			}

			++iCounter;
            --iNextHardUpdate;

			// While a catch waits for this enemy, the box heads for a spot 30 units to the side of
			// the catching entity that faces it. It ignores normal targeting and attacks.
			if (xCatchMode != null)
			{
				if (xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy)
				{
					float fClosestDistance = 50000f;
					WorldActor xClosestPlayer = xCatchMode.xView.xEntity;

					#region Find new target close to the gift box
					Vector2 v2MoveTarget;
					if (xClosestPlayer.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
					{
						v2MoveTarget = xClosestPlayer.xTransform.v2Pos - new Vector2(30, 0);
					}
					else
					{
						v2MoveTarget = xClosestPlayer.xTransform.v2Pos + new Vector2(30, 0);
					}

					fClosestDistance = Vector2.Distance(v2MoveTarget, xOwner.xTransform.v2Pos);
					#endregion

					if (xClosestPlayer != null && iNextHardUpdate <= 0)
					{
						// Within 5 units it enters the mini game facing the entity: animation 1 if
						// the entity is level or to the right, otherwise 3.
						if (fClosestDistance < 5)
						{
							xCatchMode.EnterMiniGame();

							if (xClosestPlayer.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
							{
								xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
							}
							else
							{
								xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.UseAnimationDefault);
							}

							v2RandMoveDir = Vector2.Zero;
						}
						else
						{
							// Re-aims every 44 ticks.
							iNextHardUpdate = 11 * 4;

							v2RandMoveDir = v2MoveTarget - xOwner.xTransform.v2Pos;
							if (v2RandMoveDir == Vector2.Zero)
							{
								v2RandMoveDir = new Vector2(1, 0);
							}
							v2RandMoveDir.Normalize();

							// Slows down near the spot; at 18 units away it steps at half speed.
							if (fClosestDistance < 36)
							{
								v2RandMoveDir *= (fClosestDistance / 36);
							}

							byte byAnimDir = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
							if (byAnimDir != xOwner.xRenderComponent.iActiveAnimation)
							{
								// When changing direction between walk animations, the elapsed
								// ticks are carried over so the walk cycle does not restart.
								// Coming from an idle animation (below 4) starts the cycle at 0.
								float fPassedTicks = xOwner.xRenderComponent.fPassedTicks;
								if (xOwner.xRenderComponent.iActiveAnimation < 4)
								{
									fPassedTicks = 0;
								}

								xOwner.xRenderComponent.SwitchAnimation(byAnimDir, Animation.CancelOptions.UseAnimationDefault);
								xOwner.xRenderComponent.fPassedTicks = fPassedTicks;
							}
						}
					}
				}

				xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
				return;
			}

			// Decisions need a cancellable animation and an expired countdown. The default retry
			// comes 10 ticks later.
			if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable &&
                iNextHardUpdate <= 0)
			{
                iNextHardUpdate = 5 * 2;

				Game1 xGame = Program.GetTheGame();
				Random r = Program.GetTheGame().randomInLogic;
				Rectangle recArea = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

				float fClosestDistance = 50000f;
                WorldActor xClosestPlayer = null;
                // Picks the nearest target inside fFurthestAllowedDistance.
                if (bAggro)
				{
					List<WorldActor> these = xGame._Enemy_GetTargetList(this, true);

                    float fDistance;
					foreach (WorldActor player in these)
					{
						fDistance = Vector2.Distance(player.xTransform.v2Pos, xOwner.xTransform.v2Pos);
						if (fDistance < fFurthestAllowedDistance && fDistance < fClosestDistance)
						{
							xClosestPlayer = player;
							fClosestDistance = fDistance;
						}
					}
				}

				// A taunter within range overrides the nearest target.
				if (xTauntSource != null && 
					Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
				{
					xClosestPlayer = xTauntSource;
				}

				if (xClosestPlayer == null)
				{
					xPlayerLockedOnto = null;
				}

				if (xClosestPlayer != null)
				{
					xPlayerLockedOnto = xClosestPlayer;

					bool bAttacking = false;
					// All distance and alignment tests use GetBelievedPosition(0.4f) rather than
					// the current position.
					float fDistToPlayerLockedOnto = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

					// Within 64 units, an X gap under 9 gives a vertical attack (10 when the
					// target has the larger Y, else 8). Otherwise a Y gap under 9 gives a
					// horizontal attack (9 when the target is to the right, else 11). In range but
					// not aligned, the box keeps walking toward the target.
					if (fDistToPlayerLockedOnto <= (fAttackDistance * 1.6f))
					{
						if (Microsoft.Xna.Framework.MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 9)
						{
							if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition(0.4f).Y)
							{
								Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 10);
							}
							else
							{
								Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 8);
							}
							bAttacking = true;
						}
						else if (Microsoft.Xna.Framework.MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 9)
						{
							if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
							{
								Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 9);
							}
							else
							{
								Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 11);
							}
							bAttacking = true;
						}

						v2RandMoveDir = Vector2.Zero;
						iNextHardUpdate = 0;
					}

					if (!bAttacking)
					{
						// A chase step keeps its direction for 44 ticks.
						iNextHardUpdate = 44;

						v2RandMoveDir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
						v2RandMoveDir.Normalize();

						byte byAnimDir = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
						xOwner.xRenderComponent.SwitchAnimation(byAnimDir, Animation.CancelOptions.UseAnimationDefault);
					}
					else
					{
						// Post-attack delay shrinks with difficulty: 105, 90, 75 and 60 ticks for
						// settings 0 to 3.
						iNextHardUpdate = 120 - (SoG.CAS.DifficultySetting + 1) * 15;
					}
				}
				else if (!recArea.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
				{
					iNextHardUpdate = 70 + (r.Next(40));

					v2RandMoveDir = new Vector2(recArea.Center.X, recArea.Center.Y) - xOwner.xTransform.v2Pos;
					v2RandMoveDir.Normalize();
					byte byAnimDir = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
					xOwner.xRenderComponent.SwitchAnimation(byAnimDir, Animation.CancelOptions.UseAnimationDefault);
				}
				else if (r.Next(10) == 1)
				{
					iNextHardUpdate = 132;
					v2RandMoveDir = new Vector2(-1.0f + (float)r.NextDouble() * 2.0f, -1.0f + (float)r.NextDouble() * 2.0f);
					v2RandMoveDir.Normalize();
					byte byAnimDir = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
					xOwner.xRenderComponent.SwitchAnimation(byAnimDir, Animation.CancelOptions.UseAnimationDefault);
				}
				else if (r.Next(20) != 1)
				{
					iNextHardUpdate = 5 * 2;
					v2RandMoveDir = Vector2.Zero;
					xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, Animation.CancelOptions.UseAnimationDefault);
				}
			}

			xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
		}
	}
}
