/*
 * Drives an animated effect that leaps through a queue of landing points, firing eight shockwaves
 * on each landing, and explodes on its last landing or once the room's gates are open. The host or
 * server draws 16 random points plus a fixed final point from a seeded Random and reserves a block
 * of spell IDs. It sends both to clients as instruction 3, so every side replays the same jumps
 * with matching spell IDs. Update advances a shared frame counter per phase: Chillin starts the
 * sequence, SuperAttackPrepare shows the first marker, and SuperAttackFlying interpolates the
 * position and enters the bash. Animation events forwarded to OnAnimationCallback start each
 * flight, trigger the landing and pop the reached target, while clients run extra updates to catch
 * up with the server.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class SurvivalChallenge_UltraJumpFiestaBagman : Bagman
    {
        public bool bActive;
        public OpenGatesAtRoomClear xRoomBag;
        /// <summary>
        /// The 16 random landing points are drawn from this area: x from 113 to 533, y from 144 to
        /// 282.
        /// </summary>
        private Rectangle recHomeRectangle = new Rectangle(113, 144, 420, 138);
        /// <summary>
        /// Frame counter shared by every phase; each phase change resets it to zero.
        /// </summary>
        public int iCounter;
        public Random rand;
        public SoG.SortedAnimated xOwner;
        /// <summary>
        /// Frames of server lead a client still has to make up. Each frame buys one extra Update,
        /// and OnInstruction caps the value at 12.
        /// </summary>
        public int iClientDelayToCover;
        /// <summary>
        /// Guards the nested catch-up Update so that at most one extra step runs per frame.
        /// </summary>
        bool bInExtraUpdate;

        /// <summary>
        /// Start point of the current flight; the Flying phase lerps from here to the front of
        /// lv2SuperJumpTargets.
        /// </summary>
        public Vector2 v2ThisSuperJumpOrigin;

        /// <summary>
        /// Queue of landing points. Index 0 is the current or next target, and animation event 3
        /// removes it once reached.
        /// </summary>
        public List<Vector2> lv2SuperJumpTargets = new List<Vector2>();

        public SoG.StaticRenderComponent xShadow;

        /// <summary>
        /// Next spell ID for a shockwave wave; each wave uses 8 consecutive IDs starting here.
        /// </summary>
        public ushort iShockwaveSpellID;

        public Action enCurrentAction = Action.Chillin;
        public int iState = 0;

        public int iSpawnStuffInterval = 480;

        public SurvivalChallenge_UltraJumpFiestaBagman( OpenGatesAtRoomClear xRoomBag, int iRandSeed )
            : base()
        {
            this.xRoomBag = xRoomBag;
            // Seeded so the host's random targets follow from iRandSeed. Clients take the targets
            // from instruction 3 instead of drawing their own.
            this.rand = new Random( iRandSeed );
            this.bActive = true;

            SoG.RogueLikeMode.Room xCurRoom = SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            Vector2 v2Pos = new Vector2( 320, 150 );

            xOwner = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(
                v2Pos,
                SoG.SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Arcade_FakeMiniMimic_SuperJumpFiestaVersion,
                SoG.RenderMaster.SubRenderLayer.Unregistered,
                SoG.Level.WorldRegion.NotLoaded
                ));
            // Routes the effect's animation events to OnAnimationCallback, which moves the jump
            // through its phases.
            xOwner.xForwardAnimationEventsTo = this;
            xOwner.xRenderComponent.AsAnimated().SwitchAnimation( 0 );

            xShadow = new SoG.StaticRenderComponent(
                SoG.CAS.RegionContent.Load<Texture2D>( "Sprites/Monster/Bosses/Ancient Mimic/Stage 1/SuperJump/Shadow" ),
                xOwner.xTransform );
            SoG.Program.game.xRenderMaster.RegisterShadowLayer( xShadow, 60 );
            // The shadow starts hidden; event 1 shows it for the flight and event 2 hides it on
            // landing.
            xShadow.fAlpha = 0;
        }

        public void FillJumpTargets()
        {
            this.lv2SuperJumpTargets.Clear();
            for( int i = 0; i < 16; ++i )
            {
                Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(recHomeRectangle, rand);
                this.lv2SuperJumpTargets.Add( v2Pos );
            }

            // The fixed final point equals the spawn position, so the sequence ends where it
            // began. With 16 random points, the queue holds 17 entries.
            this.lv2SuperJumpTargets.Add( new Vector2( 320, 150 ) );
        }

        public void PrepareUltraJumpFiesta()
        {
            // Only the host or server picks targets. A client reaches this method through
            // instruction 3 with the list already filled.
            if( SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client )
            {
                FillJumpTargets();
            }
            // Direction 3 is used when the first target lies left of the effect, otherwise 1. The
            // animation index is 12 plus that, so 13 or 15.
            byte byDirection = 1;
            if( lv2SuperJumpTargets[0].X < xOwner.xTransform.v2Pos.X )
            {
                byDirection = 3;
            }
            this.xOwner.xRenderComponent.AsAnimated().SwitchAnimation( (ushort)(12 + byDirection) );
            this.enCurrentAction = Action.SuperAttackPrepare;
            this.iCounter = 0;

            if( SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client )
            {
                // Reserves 8 IDs per queued target from the global pool; for example, 17 targets
                // take 136 IDs. Every wave's shockwaves therefore have IDs that match on host and
                // clients.
                this.iShockwaveSpellID = SoG.ISpellInstance.iIDPool;
                SoG.ISpellInstance.iIDPool += (ushort)(8 * this.lv2SuperJumpTargets.Count);
            }

            if( SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server )
            {
                // Payload layout: [0] first spell ID, [1] target count, then x and y per target.
                // With 17 targets this is 36 floats, and OnInstruction reads them back in the same
                // order.
                float[] afParams = new float[this.lv2SuperJumpTargets.Count * 2 + 2];
                afParams[0] = this.iShockwaveSpellID;
                afParams[1] = this.lv2SuperJumpTargets.Count;
                for( int i = 0; i < this.lv2SuperJumpTargets.Count; ++i )
                {
                    afParams[2 + i * 2] = this.lv2SuperJumpTargets[i].X;
                    afParams[3 + i * 2] = this.lv2SuperJumpTargets[i].Y;
                }
                this.SendNetworkInstruction( bThroughCutscene: true, byInstructionID: 3, afParams: afParams );
            }
        }

        public void CreateShockwaves( ushort iSpellIDStart, int iAmountMos, bool bUseClientDelay = true)
        {
            SoG.Program.game.xSoundSystem.PlayCue( "MimicMini_Shockwave", this.xOwner.xTransform.v2Pos );

            for( int i = 0; i < iAmountMos; ++i )
            {
                // Speed is 3, raised to 4 when DifficultySetting is above 1.
                float fVel = 3 + (SoG.CAS.DifficultySetting > 1 ? 1 : 0);
                Vector2 v2Dir = new Vector2( -1, 0 );
                // Indices 0 to 3 give the four axis directions and 4 to 7 the four normalized
                // diagonals. Any index above 7 reuses the last diagonal.
                if( i == 0 ) v2Dir = new Vector2( 0, -1 );
                else if( i == 1 ) v2Dir = new Vector2( 1, 0 );
                else if( i == 2 ) v2Dir = new Vector2( 0, 1 );
                else if( i == 3 ) v2Dir = new Vector2( -1, 0 );
                else if( i == 4 ) v2Dir = SoG.Utility.Normalize( new Vector2( 0.5f, 0.5f ) );
                else if( i == 5 ) v2Dir = SoG.Utility.Normalize( new Vector2( -0.5f, 0.5f ) );
                else if( i == 6 ) v2Dir = SoG.Utility.Normalize( new Vector2( 0.5f, -0.5f ) );
                else v2Dir = SoG.Utility.Normalize( new Vector2( -0.5f, -0.5f ) );

                SoG._EnemySpells_LinearShockwave xSW;
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    xSW = (SoG._EnemySpells_LinearShockwave)SoG.Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + i), SoG.SpellCodex.SpellTypes._EnemySpells_LinearShockwave, this.xOwner, this.xOwner.xTransform.v2Pos, false, fVel, v2Dir.X, v2Dir.Y);
                else
                    xSW = (SoG._EnemySpells_LinearShockwave)SoG.Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + i), SoG.SpellCodex.SpellTypes._EnemySpells_LinearShockwave, this.xOwner, this.xOwner.xTransform.v2Pos, false, fVel, v2Dir.X, v2Dir.Y);
                if( SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client )
                {
                    if( bUseClientDelay )
                    {
                        // Clients move each shockwave ahead by 80 percent of their delay; for
                        // example, a 10-frame delay gives 8 compensation frames. Landings pass
                        // false, so they skip this step.
                        xSW.iClientCompensationFrames = (int)(SoG.CAS.ClientDelayInFrames * 0.8f);
                    }
                }
                // Network updates are off, so each side runs its own copy built from the same ID,
                // position and direction.
                xSW.bSendNetworkUpdates = false;
                xSW.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                // Hits the Players and Neutrals layers for base damage 18 with a 1.5 modifier and
                // knockback 30.
                xSW.xAttackPhasePlayer.lenLayers.Add( SoG.Collider.ColliderLayers.Players );
                xSW.xAttackPhasePlayer.lenLayers.Add( SoG.Collider.ColliderLayers.Neutrals );
                xSW.xAttackPhasePlayer.xStats.iBaseDamage = 18;
                xSW.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xSW.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xSW.v2Direction = v2Dir;
                xSW.fVelocity = fVel;
            }
        }

        public void SpawnIndicatorAt( Vector2 v2Pos, int iTiming )
        {
            SoG.SortedAnimated.SortedAnimatedEffects sae = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLargeTargetFade;

            SoG.IEffect effIndicator = SoG.Program.game._EffectMaster_AddEffect( new SoG.SortedAnimated(
                v2Pos,
                sae,
                SoG.RenderMaster.SubRenderLayer.Unregistered,
                SoG.Level.WorldRegion.NotLoaded ) );
            (effIndicator as SoG.SortedAnimated).xRenderComponent.cColor = Color.Yellow;
            // A watcher scales the yellow marker out over iTiming frames, so the marker's lifetime
            // is set by the caller.
            SoG.Program.game._EntityMaster_AddWatcher(
                new Watchers.ScaleOutRenderComponent( (effIndicator as SoG.SortedAnimated).xRenderComponent, iTiming, 1f, false ),
                false
                );
        }

        public override void OnAnimationCallback( SoG.AnimationInstruction xIns )
        {
            // Event 1 is take-off: Update now interpolates the position each frame, counting from
            // zero.
            if( xIns.xEvent.afAlterableValues[0] == 1 ) //Super Jump Initiate Fly!
            {
                this.enCurrentAction = Action.SuperAttackFlying;
                this.iCounter = 0;
                this.xShadow.fAlpha = 1;
            }
            else if( xIns.xEvent.afAlterableValues[0] == 2 ) //Bash the earth.
            {
                SoG.IEffect xEffect = SoG.Program.game._EffectMaster_AddEffect( new SoG.SortedAnimated(
                    this.xOwner.xTransform.v2Pos,
                    SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicA_SuperJumpCrash,
                    SoG.RenderMaster.SubRenderLayer.Unregistered,
                    SoG.Level.WorldRegion.NotLoaded
                    ) );
                xEffect.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight - 1;
                this.xShadow.fAlpha = 0;

                // More than one queued target means the landing point is not the last one, so a
                // wave of 8 shockwaves fires and the ID cursor moves past that wave. The final
                // landing, or an opened room, ends the sequence instead.
                if( this.lv2SuperJumpTargets.Count > 1 && !this.xRoomBag.bOpened ) //Spawn the next wave!
                {
                    this.CreateShockwaves(this.iShockwaveSpellID, 8, false);
                    this.iShockwaveSpellID += 8;
                }
                else //The big death throes!
                {
                    this.xOwner.bToBeDestroyed = true;
                    SoG.Program.game._EffectMaster_AddEffect( new SoG.SortedAnimated(
                        this.xOwner.xTransform.v2Pos,
                        SoG.SortedAnimated.SortedAnimatedEffects.ExplosionBombA,
                        SoG.RenderMaster.SubRenderLayer.Unregistered,
                        SoG.Level.WorldRegion.NotLoaded
                        ) );
                    
                    // Update has no branch for TakingDamage, so the counter-driven phases stop
                    // here.
                    this.enCurrentAction = Action.TakingDamage;
                }

            }
            else if( xIns.xEvent.afAlterableValues[0] == 3 ) //About to strike. iCounter 0 OR client.
            {
                // Drops the target just reached, making the next one index 0. The current position
                // becomes the origin of the next flight.
                this.lv2SuperJumpTargets.RemoveAt( 0 );
                if( this.lv2SuperJumpTargets.Count > 0 )
                {
                    //Prepare indicator for next target.
                    Vector2 v2Target = this.lv2SuperJumpTargets[0];
                    byte byDirection = 1;
                    {
                        if (v2Target.X < this.xOwner.xTransform.v2Pos.X)
                        {
                            byDirection = 3;
                        }
                    }
                    this.v2ThisSuperJumpOrigin = this.xOwner.xTransform.v2Pos;
                    // Animation 24 plus the direction, that is, 25 or 27.
                    this.xOwner.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(24 + byDirection));
                }
            }
        }

        public override void OnInstruction( byte byInstructionID, params float[] afParams )
        {
            if( byInstructionID == 0 )
            {
                this.xOwner.xRenderComponent.AsAnimated().SwitchAnimation( 1 );
                iState = 10;
            }
            else if( byInstructionID == 1 )
            {
            }
            else if( byInstructionID == 3 ) //Ultra Jump Fiesta!
            {
                // Rebuilds the host's queue and starting spell ID from the payload, then runs the
                // same preparation locally.
                this.iShockwaveSpellID = (ushort)afParams[0];
                int iAmountInstructionTargets = (int)afParams[1];
                this.lv2SuperJumpTargets.Clear();
                for( int i = 0; i < iAmountInstructionTargets; ++i )
                {
                    this.lv2SuperJumpTargets.Add( new Vector2( afParams[i * 2 + 2], afParams[i * 2 + 3] ) );
                }

                // Catch-up is capped at 12 frames, however large the client delay is.
                this.iClientDelayToCover = Math.Min(12, SoG.CAS.ClientDelayInFrames);
                this.PrepareUltraJumpFiesta();
            }
        }

        public enum Action
        {
            Chillin = 0,
            Walkin = 1,
            NormalAttack = 2,
            TakingDamage = 3,
            GettingEnraged = 4,
            SuperAttackPrepare = 5,
            SuperAttackFlying = 6,
            SuperAttackBash = 7,
            WaitingFinalBash = 8,
            Finish = 9,
        }

        public override void Update()
        {
            // Nothing advances during a cutscene, including client catch-up.
            if( SoG.Program.game.xCutsceneMaster.bInCutscene )
            {
                return;
            }

            if( this.enCurrentAction == Action.Chillin )
            {
                this.iCounter++;
                // The host starts the sequence 10 frames after creation. Clients stay in Chillin
                // until instruction 3 arrives, because only the host calls PrepareUltraJumpFiesta
                // here.
                if( this.iCounter == 10 )
                {
                    if( SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client )
                        this.PrepareUltraJumpFiesta();
                }
                return;
            }
            if( iClientDelayToCover > 0 && !this.bInExtraUpdate )
            {
                //Give it one extra update to catch up to server!
                bInExtraUpdate = true;
                // Runs one extra render and logic step per frame until the recorded delay is used
                // up. The nested call also increments iCounter, so the phase timing advances twice
                // that frame.
                this.xOwner.xRenderComponent.Update();
                this.Update();
                iClientDelayToCover--;
                bInExtraUpdate = false;
            }

            this.iCounter++;
            if( this.enCurrentAction == Action.SuperAttackPrepare )
            {
                // After 100 frames of wind-up, the take-off animation starts (20 plus the current
                // facing), the origin is recorded and a 30-frame marker appears on the first
                // target.
                if( this.iCounter == 100 )
                {
                    this.xOwner.xRenderComponent.AsAnimated().SwitchAnimation(
                        (ushort)(20 + this.xOwner.xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection) );
                    //Fire!
                    this.v2ThisSuperJumpOrigin = this.xOwner.xTransform.v2Pos;
                    this.SpawnIndicatorAt( this.lv2SuperJumpTargets[0], 30 );
                }
            }
            else if( this.enCurrentAction == Action.SuperAttackFlying )
            {
                // A flight lasts 20 frames minus 2 per difficulty level, never under 15.
                // Difficulty 0 gives 20, 2 gives 16, and 3 gives 15.
                int iFlyTime = 20 - (SoG.CAS.DifficultySetting * 2);
                if( iFlyTime < 15 )
                {
                    iFlyTime = 15;
                }
                int iBashTime = 1;
                if( iCounter <= iFlyTime )
                {
                    // The counter was incremented before this check, so fPos runs from 1/iFlyTime
                    // up to exactly 1. The effect lands on the target on frame iFlyTime.
                    float fPos = this.iCounter / (float)iFlyTime;
                    this.xOwner.xTransform.v2Pos = Vector2.Lerp( this.v2ThisSuperJumpOrigin, this.lv2SuperJumpTargets[0], fPos );
                }
                else if( iCounter == iFlyTime + iBashTime )
                {
                    // One frame after arrival the bash begins: the counter resets and the bash
                    // animation 28 plus the facing plays.
                    this.enCurrentAction = Action.SuperAttackBash;
                    this.iCounter = 0;

                    this.xOwner.xRenderComponent.AsAnimated().SwitchAnimation(
                        (ushort)(28 + this.xOwner.xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection) );

                    if( this.lv2SuperJumpTargets.Count > 1 )
                    {
                        // The next target's marker lasts iFlyTime + 13 frames, for example 33 at
                        // difficulty 0.
                        this.SpawnIndicatorAt( this.lv2SuperJumpTargets[1], iFlyTime + iBashTime + 12 );
                    }
                }
            }
        }
    }
}
