/*
 * Freezes one enemy in place for a set number of update ticks and later thaws it. Init finds the
 * enemy by id and calls Spawn, which draws glowing overlays over the enemy's sprite and attached
 * parts and locks their animations. Spawn also turns off the enemy's active attack colliders,
 * makes its movement collider very heavy, raises its crit vulnerability and pauses its sounds.
 * Update then runs each tick to shake the ice, scatter particles and count iExistTimer up to
 * WakeTime; hits weighed in OnHitByAttack can end the freeze sooner. Wake undoes Spawn's changes
 * to the enemy once, and the server passes wake and shake events to clients as instructions 0, 1
 * and 2.
 */
namespace SoG
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class _Spells_FreezeInstance : ISpellInstance
    {
        /// <summary>
        /// Shared select icon; it stays null until LoadTextures has run.
        /// </summary>
        public static Texture2D txPreIcon;

        /// <summary>
        /// The frozen enemy, resolved in Init; it stays null when Init could not find the id.
        /// </summary>
        public Enemy xEnemy;
        /// <summary>
        /// Update calls elapsed since Spawn, raised once per Update and compared against WakeTime;
        /// while it is 0, OnHitByAttack ignores hits.
        /// </summary>
        public int iExistTimer = 0;
        /// <summary>
        /// Freeze length in Update calls, truncated from the second init float.
        /// </summary>
        public int iDuration;

        public float fAccumulatedDamage = 0;

        public int iEnemyHPLastFrame;
        public int iDetonationCounter = 0;

        public float fDownDistancePerTick;
        public float fAddYOffset;
        /// <summary>
        /// Only touched in OnDestroy, which marks it for destruction when it is set.
        /// </summary>
        public SortedAnimated xBlade;

        public int iMaxAmount;
        public int iTimesHit;
        /// <summary>
        /// Attackbox colliders that Spawn switched off, so Wake switches back on exactly these and
        /// no others.
        /// </summary>
        public List<Collider> lcolDisabledColliders = new List<Collider>();
        /// <summary>
        /// Freeze overlays for the behaviour's attached render components, kept in step in Update
        /// and unregistered in Wake.
        /// </summary>
        public List<FreezeRenderComponent> lrcBonusFreezeComponents = new List<FreezeRenderComponent>();

        /// <summary>
        /// Weighted hit count from OnHitByAttack; the freeze breaks once it reaches 3.
        /// </summary>
        public float fHits;
        /// <summary>
        /// Countdown to a delayed Wake, set to 20 when the threshold is reached by an attack
        /// flagged bDoesNotBreakIce; 0 means nothing is pending.
        /// </summary>
        public int iBreakIn;

        /// <summary>
        /// Decremented on every Update by the shake test and never reset here, so from the first
        /// call that part of the test holds.
        /// </summary>
        public int iNextFlash = 0;
        public bool bSetToDisappear = false;

        /// <summary>
        /// Direction of the last shake nudge: 0 before the first, then alternating between 1 and
        /// -1.
        /// </summary>
        public int iWakeShake = 0;
        /// <summary>
        /// Ticks of shaking left after a hit; it is only decremented when the wake-flash part of
        /// the shake test is false, because || short-circuits.
        /// </summary>
        public int iHitShake = 0;

        /// <summary>
        /// Movement collider weight saved by Spawn; -1 means the enemy had no movement collider,
        /// and Wake then skips the restore.
        /// </summary>
        public float fTrueColliderWeight;

        public bool bTemporary = false; // Does not have the flash

        /// <summary>
        /// Overlay drawn over the enemy's own sprite; it shares the enemy's transform, so it moves
        /// with it.
        /// </summary>
        public FreezeRenderComponent rcFreezeEnemyOverlay;


        /// <summary>
        /// Must run before txPreIcon is used.
        /// </summary>
        public static void LoadTextures(ContentManager Content)
        {
            // Icon
            txPreIcon = Content.Load<Texture2D>(@"Sprites/Spells/Freeze/Select");

        }

        /// <summary>
        /// iDuration as a float, the tick at which Update ends the freeze.
        /// </summary>
        public float WakeTime
        {
            get { return iDuration; }
        }


        /// <summary>
        /// Wakes every freeze on the given enemy that is not already marked for destruction; with
        /// no match it does nothing.
        /// </summary>
        public static void BreakFreezeOnEnemy(Enemy xEnemy)
        {
            foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if(xInstance is _Spells_FreezeInstance && !xInstance.bToBeDestroyed)
                    if ((xInstance as _Spells_FreezeInstance).xEnemy == xEnemy)
                        (xInstance as _Spells_FreezeInstance).Wake();
            }

        }


        /// <summary>
        /// Wakes every freeze still active, whatever enemy it holds.
        /// </summary>
        public static void BreakFreezeIfAny()
        {
            foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance is _Spells_FreezeInstance && !xInstance.bToBeDestroyed)
                    (xInstance as _Spells_FreezeInstance).Wake();
            }

        }


        /// <summary>
        /// Returns the first freeze whose enemy matches, even one already marked for destruction,
        /// unlike the two helpers above; returns null when none matches.
        /// </summary>
        public static _Spells_FreezeInstance GetActiveInstanceOfEnemy(Enemy xEnemy)
        {
            foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance is _Spells_FreezeInstance)
                    if ((xInstance as _Spells_FreezeInstance).xEnemy == xEnemy)
                        return xInstance as _Spells_FreezeInstance; // Not null IF there is a freeze on the enemy
            }

            return null;
        }


        /// <summary>
        /// Expects the enemy id in float 0 and the duration in float 1; for {12, 300}, enemy 12 is
        /// frozen for 300 Update calls. msg is not read.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            ushort ushEnemyID = (ushort)p_afInitFloats[0];
            iDuration = (int) p_afInitFloats[1];

            // Without the enemy there is nothing to freeze, so the instance marks itself for
            // destruction and Spawn never runs.
            if (!Program.game.dixEnemyList.ContainsKey(ushEnemyID)) // Might not be loaded in time or just outside the zone.
            {
                bToBeDestroyed = true;
                return;
            }

            xEnemy = Program.game.dixEnemyList[ushEnemyID];

            Spawn();

            return;
        }

        public void Spawn()
        {
            // The overlay copies the frame currently rendered, which stays valid because the
            // enemy's animation switches are blocked further down.
            rcFreezeEnemyOverlay = new FreezeRenderComponent(xEnemy.xTransform.v2Pos, xEnemy.xRenderComponent, xEnemy.xRenderComponent.GetCurrentAnimation().iRenderedFrame);
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcFreezeEnemyOverlay);
            // Raised one step of virtual height so it sorts above the enemy sprite.
            rcFreezeEnemyOverlay.fVirtualHeight += 1;
            Rectangle recCurSourceRectangle = xEnemy.xRenderComponent.GetBounds();
            
            // The vector is the reciprocal of the current bounds; 32×48 bounds give (0.03125,
            // about 0.0208).
            rcFreezeEnemyOverlay.xGlowParams = new GlowParameters(Color.White, new Vector2(1f / recCurSourceRectangle.Width, 1f / recCurSourceRectangle.Height), 0, 2, 1f, 0.5f, 0.25f);
            rcFreezeEnemyOverlay.xGlowParams.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
            rcFreezeEnemyOverlay.xGlowParams.fIntensity = 1f;

            // Sharing the transform object, not a copy of the position, keeps the overlay on the
            // enemy as it moves.
            rcFreezeEnemyOverlay.xTransform = xEnemy.xRenderComponent.xTransform;


            if(xEnemy.xBehaviour is Behaviours.PapaSlime)
            {
                rcFreezeEnemyOverlay.fDiscardAlphaLessThan = 0.6f; // Unknown color issue.
            }

            // Wake subtracts the value read at that later time, so the stat only returns to where
            // it was if the variable is unchanged in between.
            xEnemy.xBaseStats.iCritVulnerabilityFlat += SpellVariable.GetInt(SpellVariable.Handle.Spells_Ice_FreezeCriticalHitIncreaseInPCT);

            // Deal with additional render components
            List<RenderComponent> lrcRendercomponents = xEnemy.xBehaviour.GetAttachedRendercomponents();
            // A null list means the behaviour has no attached parts.
            if (lrcRendercomponents != null)
            {
                foreach (RenderComponent xRC in lrcRendercomponents)
                {
                    FreezeRenderComponent frcFreeze;
                    // Animated parts are frozen at their current frame and static ones are
                    // wrapped; any other kind gets no overlay.
                    if (xRC is AnimatedRenderComponent)
                        frcFreeze = new FreezeRenderComponent(xRC.xTransform.v2Pos, xRC.AsAnimated(), xRC.AsAnimated().GetCurrentAnimation().iRenderedFrame);
                    else if (xRC is StaticRenderComponent)
                        frcFreeze = new FreezeRenderComponent(xRC.xTransform.v2Pos, xRC as StaticRenderComponent);
                    else
                        continue;

                    Program.game.xRenderMaster.RegisterSortedRenderComponent(frcFreeze);
                    frcFreeze.fVirtualHeight += 1;
                    recCurSourceRectangle = xRC.GetBounds();
                    frcFreeze.xGlowParams = new GlowParameters(Color.White, new Vector2(1f / recCurSourceRectangle.Width, 1f / recCurSourceRectangle.Height), 0, 2, 1f, 0.5f, 0.25f);
                    frcFreeze.xGlowParams.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                    frcFreeze.xGlowParams.fIntensity = 1f;
                    lrcBonusFreezeComponents.Add(frcFreeze);

                    // Blocking switches keeps the part on the frame its overlay copied; Wake lifts
                    // the block.
                    if(xRC is AnimatedRenderComponent)
                        (xRC as AnimatedRenderComponent).bBlockAnimationSwitches = true;
                }
            }


            IEffect ef;
            float fDuration;
            float fMaxScale;
            float fFade;
			int i;
			Vector2 v2Offset;
			Vector2 v2Speed;

            fDuration = 0.1f;
            fMaxScale = 1f;
            fFade = 0.02f;

            // A short white ghost image of the enemy, placed 5 below it in virtual height.
            ef = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xEnemy.xTransform.v2Pos, xEnemy.xRenderComponent, Color.White, fDuration, fMaxScale, fFade));
            ef.xRenderComponent.fVirtualHeight -= 5;
            xEnemy.xRenderComponent.bBlockAnimationSwitches = true;

            // Six smoke puffs at fixed fractions of the enemy's approximate size around its
            // middle; for i = 0 the X offset is -0.4 of the width.
            for (i = 0; i < 6; i++)
            {
                v2Offset = new Vector2();
                if (i == 0)
                    v2Offset = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid + new Vector2(-xEnemy.xEnemyDescription.v2ApproximateSize.X * 0.4f, 0); // To far back seems dumb
                else if (i == 1)
                    v2Offset = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid + new Vector2(-xEnemy.xEnemyDescription.v2ApproximateSize.X * 0.25f, xEnemy.xEnemyDescription.v2ApproximateSize.Y * 0.4f);
                else if (i == 2)
                    v2Offset = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid + new Vector2(-xEnemy.xEnemyDescription.v2ApproximateSize.X * 0.1f, xEnemy.xEnemyDescription.v2ApproximateSize.Y * 0.2f);
                else if (i == 3)
                    v2Offset = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid + new Vector2(xEnemy.xEnemyDescription.v2ApproximateSize.X * 0.1f, xEnemy.xEnemyDescription.v2ApproximateSize.Y * 0.1f);
                else if (i == 4)
                    v2Offset = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid + new Vector2(xEnemy.xEnemyDescription.v2ApproximateSize.X * 0.25f, xEnemy.xEnemyDescription.v2ApproximateSize.Y * 0.4f);
                else
                    v2Offset = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid + new Vector2(xEnemy.xEnemyDescription.v2ApproximateSize.X * 0.4f, xEnemy.xEnemyDescription.v2ApproximateSize.Y * 0.1f);


                // Horizontal speed is the X offset over half the width; width 40, middle X 0 and i
                // = 0 give -16 / 20 = -0.8, which the random factor turns into something from -0.4
                // to -1.2.
                v2Speed = new Vector2(v2Offset.X / (xEnemy.xEnemyDescription.v2ApproximateSize.X / 2), 0);
                v2Speed *= (0.5f + 1f * (float)CAS.RandomInVisual.NextDouble());

                _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xEnemy.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._StatusEffects_Freeze_StartSmoke, v2Speed, 100, 0, 0.94f, RenderMaster.SubRenderLayer.Unregistered));
                xEffect.xRenderComponent.v2OffsetRenderPos = v2Offset;
                xEffect.xRenderComponent.fVirtualHeight = xEnemy.xRenderComponent.fVirtualHeight + 2;
                // The effect moves its render offset while its position stays at the enemy.
                xEffect.bMoveOffsetNotPosition = true;

                // Picks smoke animation 0 or 1 at random.
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort) CAS.RandomInVisual.Next(2));
            }

            Program.game.xSoundSystem.PlayCue("PerfectGuard", xEnemy.xTransform.v2Pos);
            // The enemy's sounds stay paused until Wake resumes them.
            Program.game.xSoundSystem.PauseCuesOfEntity(xEnemy);


            // OnDestroy clears this list as a whole, not just this delegate.
            xEnemy.lxOnHitByAttackDelegates.Add(OnHitByAttack);

            // The weight is saved and then set to 100000 for the length of the freeze.
            if (xEnemy.xCollisionComponent.xMovementCollider != null)
            {
                fTrueColliderWeight = xEnemy.xCollisionComponent.xMovementCollider.fWeight;
                xEnemy.xCollisionComponent.xMovementCollider.fWeight = 100000;
            }
            else
            {
                fTrueColliderWeight = -1;
            }


            // If the enemy is currently in an attack phase, their Collider Components may still be active. Deactivate them
            if (xEnemy.xAttackPhase != null && xEnemy.xAttackPhase.bInAttackPhase)
                xEnemy.xAttackPhase.UnregisterCurrent();

            // Only colliders that are active and owned by this enemy are switched off and
            // remembered.
            foreach (Collider x in Program.game.xCollisionMaster.lxAttackboxColliders)
            {
                if (x.bIsActive && x.xOwnerObject == xEnemy)
                {
                    x.bIsActive = false;
                    lcolDisabledColliders.Add(x);
                }
            }

            xEnemy.xBehaviour.OnStasisEnter();

            // If anything else clears this flag, the next Update wakes the freeze.
            xEnemy.bFrozen = true;

        }


        /// <summary>
        /// Clients run the same Update as the server after the base update.
        /// </summary>
        public override void ClientUpdate()
        {
            base.ClientUpdate();

            Update();
        }

        /// <summary>
        /// Ignores the enemy's own attacks and any hit while iExistTimer is still 0.
        /// </summary>
        public void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xOwner == xEnemy)
                return;

            if (iExistTimer == 0) // It is wake up straight away and the same phase hits
                return;

            // Each hit adds 1, plus 1 at breaking power 2 or more and another at 4 or more; a
            // power-4 hit adds 3 and breaks the ice at once, while two power-2 hits reach 4.
            fHits += 1;

            if (xAtPhase.xStats.iBreakingPower >= 2) // Mild Moves
                fHits += 1;
            if (xAtPhase.xStats.iBreakingPower >= 4) // Strong Moves
                fHits += 1;




            // Shard count by body size: 2 by default, then 4, 5, 6 or 7 for Medium, Large, Huge or
            // Titan.
            int iAmount = 2;
            if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Medium)
            {
                iAmount = 4;
            }
            else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Large)
            {
                iAmount = 5;
            }
            else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Huge)
            {
                iAmount = 6;
            }
            else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Titan)
            {
                iAmount = 7;
            }

            HitShake(iAmount);

            // An attack flagged bDoesNotBreakIce only schedules the wake 20 ticks ahead, and every
            // further such hit restarts that count at 20.
            if (fHits >= 3)
            {
                if (!xAtPhase.xStats.bDoesNotBreakIce)
                {
                    Wake();
                }
                else
                {
                    iBreakIn = 20;
                }
            }
        }

        /// <summary>
        /// Any game state interruption thaws the enemy at once.
        /// </summary>
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            Wake();
        }


        /// <summary>
        /// The first half of the shards, rounded down, are large and the rest small; 5 gives 2
        /// large and 3 small. Instruction 2 carries the count so clients replay the same shake.
        /// </summary>
        public void HitShake(int iParticles)
        {
            for (int i = 0; i < iParticles; i++)
            {
                if (i < iParticles / 2)
                    CreateParticle();
                else
                    CreateSmallParticle();
            }
            Program.game.xSoundSystem.PlayCue("HitGlass", xEnemy.xTransform);
            iHitShake = 6;
            SendClientInstruction(2, iParticles);
        }

        /// <summary>
        /// Moves the timer forward so at most 30 ticks remain, never backward. A client takes off
        /// half its delay, at most 10; with a delay of 12, WakeTime 300 and timer 100, the timer
        /// jumps to 300 - 24 = 276.
        /// </summary>
        public void WakeSoon()
        {
            int iWakeSoon = 30;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                iWakeSoon -= Math.Min(CAS.ClientDelayInFrames / 2, 10);

            if (iExistTimer < WakeTime - iWakeSoon)
                iExistTimer = (int)WakeTime - iWakeSoon;

            bSetToDisappear = true;

            SendClientInstruction(1);
        }
        #region Wake()
        public void Wake()
        {
            // This guard makes Wake run once, however many paths call it: Update, hits, the static
            // helpers, interruptions or server instructions.
            if (bToBeDestroyed) // Already scheduled to be destoryed
                return;

            Program.game.xSoundSystem.ResumeCuesOfEntity(xEnemy);
            

            // The release cooldown is tripled and then extended by the spell variable in seconds
            // times 60; 10 with 2 seconds becomes 30 + 120 = 150.
            xEnemy.iFreezeReleaseCooldown *= 3;
            xEnemy.iFreezeReleaseCooldown += (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Ice_FreezeReducedProbabilityAfterEnemyReleaseInSeconds) * 60);


            xEnemy.bFrozen = false;

            xEnemy.xBaseStats.iCritVulnerabilityFlat -= SpellVariable.GetInt(SpellVariable.Handle.Spells_Ice_FreezeCriticalHitIncreaseInPCT);
            



            xEnemy.xRenderComponent.bBlockAnimationSwitches = false;

            // Deal with additional render components
            List<RenderComponent> lrcRendercomponents = xEnemy.xBehaviour.GetAttachedRendercomponents();
            if (lrcRendercomponents != null)
            {
                foreach (RenderComponent xRC in lrcRendercomponents)
                {
                    if (xRC is AnimatedRenderComponent)
                        (xRC as AnimatedRenderComponent).bBlockAnimationSwitches = false;
                }
            }

            // Marked before anything is reactivated, so further Wake calls and later Update calls
            // return at once.
            bToBeDestroyed = true;

            // Only an attack phase still in progress gets its colliders registered again.
            if (xEnemy.xAttackPhase != null && xEnemy.xAttackPhase.bInAttackPhase)
                xEnemy.xAttackPhase.RegisterCurrent();

            foreach (Collider x in lcolDisabledColliders)
                x.bIsActive = true;

            if(fTrueColliderWeight >= 0)
                xEnemy.xCollisionComponent.xMovementCollider.fWeight = fTrueColliderWeight;

            Program.game.xSoundSystem.PlayCue("CrystalDestroyed", xEnemy.xTransform);

            // Same counts by size as in OnHitByAttack, but the split uses <=, so 5 gives 3 large
            // and 2 small, and 2 gives 2 large.
            int iAmount = 2;
            if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Medium)
            {
                iAmount = 4;
            }
            else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Large)
            {
                iAmount = 5;
            }
            else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Huge)
            {
                iAmount = 6;
            }
            else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Titan)
            {
                iAmount = 7;
            }

            for (int i = 0; i < iAmount; i++)
            {
                if (i <= iAmount / 2)
                    CreateParticle();
                else
                    CreateSmallParticle();
            }


            // Both overlay kinds are cleaned up and taken out of rendering.
            rcFreezeEnemyOverlay.CleanUp();
            rcFreezeEnemyOverlay.Unregister();

            foreach (FreezeRenderComponent frcDestroy in lrcBonusFreezeComponents)
            {
                frcDestroy.CleanUp();
                frcDestroy.Unregister();
            }

            // Instruction 0 tells clients to wake their copy.
            SendClientInstruction(0);

            xEnemy.xBehaviour.OnStasisExit();

        }
        #endregion

        /// <summary>
        /// 0 wakes, 1 calls WakeSoon, and 2 shakes with afParams[0] as the shard count; any other
        /// id is ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) // WAKE
                Wake();
            else if (byInstructionID == 1) // WAKE SLOW
                WakeSoon();
            else if (byInstructionID == 2)
                HitShake((int) afParams[0]);
        }


        public void CreateParticle()
        {
            // Starts from a random point on the enemy's approximate size.
            CreateParticle(xEnemy.xEnemyDescription.RandomPositionOnSize(CAS.RandomInVisual));
        }

        /// <summary>
        /// The launch direction comes from the point's direction away from the enemy's middle, with
        /// Y replaced by 1 - |X|; an offset of (3, 4) normalizes to (0.6, 0.8) and becomes (0.6,
        /// 0.4), then is scaled by 0.3 to 0.9.
        /// </summary>
        public void CreateParticle(Vector2 v2Pos)
        {
            float fSavedPosY = v2Pos.Y;
            Vector2 v2NormPos = Utility.Normalize(v2Pos - xEnemy.xEnemyDescription.v2ApproximateOffsetToMid);
            v2NormPos.Y = 1 - Math.Abs(v2NormPos.X);
            // It spawns at the enemy's ground Y, and the point's own Y is carried in the render
            // offset set further down.
            _Effect_MovingAnimated eChunk = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(xEnemy.xTransform.v2Pos.X + v2Pos.X, xEnemy.xTransform.v2Pos.Y),
                    SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle, v2NormPos * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble()), 100));
            // Height comes from this spell instance's own render component, not the enemy's.
            eChunk.xRenderComponent.fVirtualHeight = (xRenderComponent.fVirtualHeight + 1);
            // Shards heading left are drawn mirrored.
            if (v2NormPos.X < 0)
                eChunk.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

            eChunk.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();

            if (v2NormPos.Y < 0)
                eChunk.xTransform.v2Pos.Y -= 1;

            // The render offset keeps the shard at the height of the point it came from, while its
            // position stays on the enemy's ground line.
            eChunk.xRenderComponent.v2OffsetRenderPos.Y = fSavedPosY;

            // A knock-up watcher with a random first value from -1 down to -2 and a shard shadow
            // sprite moves the shard; on landing it switches to animation 1.
            Watchers.ArbitraryRenderComponentKnockup xWatcher = new Watchers.ArbitraryRenderComponentKnockup(eChunk.xRenderComponent,
                 -1f - (float)CAS.RandomInVisual.NextDouble() * 1f, 0.1f, 0, 0, "Effects/Freeze/Particles/ShardCShadow");
            xWatcher.iAnimationOnLanding = 1;
            xWatcher.bSpawnTrails = false;
            Program.game._EntityMaster_AddWatcher(xWatcher, true);
        }

        public void CreateSmallParticle()
        {
            CreateSmallParticle(xEnemy.xEnemyDescription.RandomPositionOnSize(CAS.RandomInVisual));
        }

        /// <summary>
        /// Same as CreateParticle but with the small shard effect, and half the time Y is negated
        /// so the shard can head upward.
        /// </summary>
        public void CreateSmallParticle(Vector2 v2Pos)
        {
            float fSavedPosY = v2Pos.Y;

            Vector2 v2NormPos = Utility.Normalize(v2Pos - xEnemy.xEnemyDescription.v2ApproximateOffsetToMid);
            v2NormPos.Y = 1 - Math.Abs(v2NormPos.X);

            // The other one is capped
            if (CAS.RandomInVisual.Next(2) == 0)
                v2NormPos.Y *= -1;


            _Effect_MovingAnimated eChunk = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(xEnemy.xTransform.v2Pos.X + v2Pos.X, xEnemy.xTransform.v2Pos.Y),
                    SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle_Small, v2NormPos * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble()), 100));
            eChunk.xRenderComponent.fVirtualHeight = (xRenderComponent.fVirtualHeight + 1);
            if (v2NormPos.X < 0)
                eChunk.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

            eChunk.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();

            // A shard heading upward starts one unit higher.
            if (v2NormPos.Y < 0)
                eChunk.xTransform.v2Pos.Y -= 1;

            eChunk.xRenderComponent.v2OffsetRenderPos.Y = fSavedPosY;

            Watchers.ArbitraryRenderComponentKnockup xWatcher = new Watchers.ArbitraryRenderComponentKnockup(eChunk.xRenderComponent,
                 -1f - (float)CAS.RandomInVisual.NextDouble() * 1f, 0.1f, 0, 0, "Effects/Freeze/Particles/ShardCShadow");
            xWatcher.iAnimationOnLanding = 1;
            xWatcher.bSpawnTrails = false;
            Program.game._EntityMaster_AddWatcher(xWatcher, true);
        }

        /// <summary>
        /// Order per tick: exit checks, delayed break, overlay sync, glitter, shake, then the timer
        /// and the timeout checks.
        /// </summary>
        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            // A cutscene, or the enemy being unfrozen elsewhere, ends the freeze at once.
            if (Program.game.xCutsceneMaster.bInCutscene || !xEnemy.bFrozen)
            {
                Wake();
                return;
            }


            if (iBreakIn > 0)
            {
                // Wakes on the tick the countdown goes from 1 to 0.
                if (--iBreakIn == 0)
                {
                    Wake();
                    return;
                }
            }


            rcFreezeEnemyOverlay.xGlowParams.Update();
            rcFreezeEnemyOverlay.iGleamCounter++;


            // The overlay redraws only when the source animation or its frame rectangle no longer
            // matches what it prerendered.
            if (rcFreezeEnemyOverlay.xARC.iActiveAnimation != rcFreezeEnemyOverlay.iPrerenderedAnimation || rcFreezeEnemyOverlay.recPrerenderedFrame != rcFreezeEnemyOverlay.xARC.GetCurrentAnimation().recCurrentFrame) // New animation has been switched to, update
                rcFreezeEnemyOverlay.AnimationChanged();

            // Copying the enemy's offset each tick also clears the previous tick's shake from the
            // main overlay.
            rcFreezeEnemyOverlay.v2OffsetRenderPos = xEnemy.xRenderComponent.v2OffsetRenderPos;


            foreach (FreezeRenderComponent frcUpdate in lrcBonusFreezeComponents)
            {
                frcUpdate.xGlowParams.Update();
                frcUpdate.iGleamCounter++;

                AnimatedRenderComponent xARC = frcUpdate.GetSourceRendercomponent() as AnimatedRenderComponent;
                if (xARC != null)
                {
                    if (xARC.iActiveAnimation != frcUpdate.iPrerenderedAnimation || frcUpdate.recPrerenderedFrame != xARC.GetCurrentAnimation().recCurrentFrame) // New animation has been switched to, update
                        frcUpdate.AnimationChanged();
                }
            }


			// Every 30 ticks, while the enemy is visible and has a real texture, one glitter
			// appears at a random point in its approximate box; size 40×30 with middle (0, -15)
			// gives a corner at (-20, -30) plus 0 to 39 and 0 to 29.
			if (iExistTimer % 30 == 0 && xEnemy.xRenderComponent.fAlpha > 0 && xEnemy.xRenderComponent.GetCurrentAnimation().txTexture != RenderMaster.txNullTex)
            {
                Vector2 v2Pos = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid - xEnemy.xEnemyDescription.v2ApproximateSize / 2;
                v2Pos.X += CAS.RandomInVisual.Next((int) xEnemy.xEnemyDescription.v2ApproximateSize.X);
                v2Pos.Y += CAS.RandomInVisual.Next((int)xEnemy.xEnemyDescription.v2ApproximateSize.Y);


                v2Pos += xEnemy.xRenderComponent.v2OffsetRenderPos + xEnemy.xTransform.v2Pos + xEnemy.v2AnimationSpecificDamageNumberPosOffset;

				_Effect_MovingAnimated seffect = Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Glitter_Frozen, new Vector2(0, 0), 20, 4, 1, RenderMaster.SubRenderLayer.Unregistered));
                seffect.bMoveOffsetNotPosition = true;
                // Points higher on the enemy get a larger virtual height, by their distance above
                // the enemy's ground position.
                seffect.xRenderComponent.fVirtualHeight = xEnemy.xRenderComponent.fVirtualHeight + 3 + (xEnemy.xTransform.v2Pos.Y - v2Pos.Y);
            }


            // Ticks left until WakeTime; with 300 and a timer of 240 this is 60, which is under
            // 65, so the warning shake runs every tick.
            int iWakeTime = (int)(WakeTime - iExistTimer);
			if (((iNextFlash-- <= 0 && iWakeTime < 65) && !bTemporary) || (iHitShake-- > 0))
            {
                // Because the main overlay is reset each tick, it lands 1 right on the first shake
                // and then alternates 2 left and 2 right; bonus overlays are not reset and swing
                // between +1 and -1 from where they began.
                if (iWakeShake > 0)
                {
                    rcFreezeEnemyOverlay.v2OffsetRenderPos.X -= iWakeShake + 1;
                    foreach(RenderComponent xRC in lrcBonusFreezeComponents)
                        xRC.v2OffsetRenderPos.X -= iWakeShake + 1;
                    iWakeShake = -1;
                }
                else
                {
                    rcFreezeEnemyOverlay.v2OffsetRenderPos.X += (iWakeShake * -1) + 1;
                    foreach (RenderComponent xRC in lrcBonusFreezeComponents)
                        xRC.v2OffsetRenderPos.X += (iWakeShake * -1) + 1;
                    iWakeShake = 1;
                }

                // During the wake shake but not a hit shake, every 9th tick drops 1 to 4 small
                // shards by body size, with Huge and Titan both at 4.
                if (iWakeTime % 9 == 0 && iHitShake <= 0)
                {
                    int iAmount = 1;
                    if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Medium)
                    {
                        iAmount = 2;
                    }
                    else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Large)
                    {
                        iAmount = 3;
                    }
                    else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Huge)
                    {
                        iAmount = 4;
                    }
                    else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Titan)
                    {
                        iAmount = 4;
                    }


                    for (int i = 0; i < iAmount; i++)
                    {
                        CreateSmallParticle();
                    }
                }

            }

            iExistTimer++;

            // Only the server or a non-networked game wakes at WakeTime; clients wait for
            // instruction 0.
            if (iExistTimer >= WakeTime && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Wake();
                return;
            }

            // A client that gets no instruction wakes by itself 15 ticks late, at 315 for a
            // WakeTime of 300.
            if (iExistTimer >= WakeTime + 15) // Orders not received
                Wake();

        }


        /// <summary>
        /// Nothing to move, since the overlay shares the enemy's transform.
        /// </summary>
        public override void UpdatePosition()
        {
        }







        public override void OnDestroy()
        {
            // Clears every on-hit delegate of the enemy, including any that other code added.
            xEnemy.lxOnHitByAttackDelegates.Clear();
            if(xBlade != null)
                xBlade.bToBeDestroyed = true;
            base.OnDestroy();
        }
    }
}
