/*
 * Runs the zone's per-call scripted behaviour: the closing rift, the second worm's name banner and
 * delayed spawn, the ball-girl scene, door and dam interaction masks, visibility toggles driven by
 * the water flags, the worm battle, the sliced-worm finale, the sprinklers and sinking boxes. Most
 * sequences are driven by integer counter fields: zero means idle, some other code sets them
 * positive, and each call advances them until a final step resets them to zero. Several finishing
 * steps clear xCutsceneMaster.bBreak. Steps that change collision, spawn enemies or deal damage
 * are gated on the network role not being Client, while purely visual steps run everywhere.
 */
#region Using Statements
using System;

using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using SoG;
#endregion
namespace Bagmen
{

    public partial class TaiMing_Zone02 : Bagman
    {
        /// <summary>
        /// Every counter below moves by one per call, so all the tick counts in these comments are
        /// numbers of Update calls.
        /// </summary>
        public override void Update()
        {
            // UpdateGhostBranDi runs before any of the sequences below on every call.
            this.UpdateGhostBranDi();

            // iCloseRiftCounter is both the on switch and the clock: 0 skips the whole block, and
            // any positive value is advanced by one at once, so the first tick processed is one
            // past the value that started it.
            if (this.iCloseRiftCounter > 0)
            {
                this.iCloseRiftCounter++;

                // Ticks 1 to 140 fade and squeeze the exit rift. The finishing step at 120 resets
                // the counter to 0, so the sequence stops there in practice.
                if (this.iCloseRiftCounter <= 140)
                {
                    // Ground and light alpha is max(0, 1 - c/20). For example c = 10 gives 0.5,
                    // and from c = 20 on the glow stays fully transparent.
                    float fTarget = iCloseRiftCounter / 20f;
                    fTarget = 1f - fTarget;
                    if (fTarget < 0)
                        fTarget = 0;
                    this.xExitRift.xGroundEffect.xRenderComponent.fAlpha = fTarget;
                    this.xExitRift.xLightEffect.xRenderComponent.fAlpha = fTarget;

                    // Horizontal scale is max(0, 1 - c/80) plus a random jitter in [0, 0.35). At c
                    // = 40 the base is 0.5, so the scale flickers between 0.5 and 0.85. From c =
                    // 80 on, only the jitter remains.
                    fTarget = iCloseRiftCounter / 80f;
                    fTarget = 1f - fTarget;
                    if (fTarget < 0)
                        fTarget = 0;
                    fTarget += 0.35f * (float)CAS.RandomInVisual.NextDouble();
                    this.xExitRift.xRenderComponent.v2Scale.X = fTarget;
                        

                    // Tick 120 finishes the rift: a 30-particle burst, a camera shake, a counter
                    // reset that makes the outer check fail on the next call, unregistering the
                    // rift's render component, and clearing the cutscene break flag.
                    if (this.iCloseRiftCounter == 120)
                    {
                        // Rectangle.Center uses integer halves, so this 8x51 strip at (542, 459)
                        // has its centre at (546, 484). Particles fly away from that point.
                        Rectangle zone = new Rectangle(542, 459, 8, 51);
                        Vector2 v2Top = Utility.PointToVector2(zone.Center);

                        for (int k = 0; k < 30; k++)
                        {
                            SortedAnimated.SortedAnimatedEffects d;
                            d = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
                            // Next(3) yields 0, 1 or 2. 0 picks the medium particle, 1 the big
                            // one, and 2 keeps the small default, so each size has about a
                            // one-in-three chance.
                            int random = CAS.RandomInVisual.Next(3);
                            
                            if (random == 0)
                            {
                                d = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
                            }
                            else if (random == 1)
                            {
                                d = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
                            }
                            
                            Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(zone, CAS.RandomInVisual);
                            // The direction runs from the strip centre to the spawn point, with Y
                            // squashed to 20% so the burst spreads mostly sideways. After
                            // normalising, the speed is 0.4 plus up to 2.0.
                            Vector2 v2Dir = v2Pos - v2Top;
                            v2Dir *= new Vector2(1, 0.2f);
                            _Effect_MovingAnimated xDashPart = Program.game._EffectMaster_AddEffect(

                                new _Effect_MovingAnimated(v2Pos, d, Utility.Normalize(v2Dir) * (0.4f + 2f * (float)CAS.RandomInVisual.NextDouble()),
                                    80, 20, 0.95f, RenderMaster.SubRenderLayer.Unregistered)
                            );
                        }
                        Program.game.xCamera.SetShake(30);
                        this.iCloseRiftCounter = 0;
                        this.xExitRift.xRenderComponent.Unregister();
                        // Clearing bBreak is the same hand-back to the cutscene master that the
                        // worm-slice sequence below performs when it ends.
                        Program.game.xCutsceneMaster.bBreak = false;
                    }
                }
                else
                if (this.iCloseRiftCounter <= 150)
                {
                    // iInner shifts the counter back by 40. For iInner up to 30 the scale falls
                    // linearly from 1 to 0.7. Past that it falls from 0.7 toward 0 over 120 more
                    // ticks, floored at 0.07. For example, c = 150 gives iInner 110, so 0.7 - 0.7
                    // * 80/120 ≈ 0.233.
                    int iInner = this.iCloseRiftCounter - 40;
                    float fTarget = 1f;

                    if (iInner <= 30)
                    {
                        fTarget = iInner / 30f;
                        fTarget = 1f - fTarget * 0.3f;
                    }
                    else
                    {
                        int iAdditionalTime = 120;
                        fTarget = (iInner - 30) / (float)iAdditionalTime;
                        fTarget = 0.7f - fTarget * (0.7f);
                        if (fTarget < 0.07f)
                            fTarget = 0.07f;
                    }
                    this.xExitRift.xRenderComponent.v2Scale.X = fTarget;

                    // The camera is re-shaken on every tick with iInner from 71 to 89.
                    if (iInner > 70 && iInner < 90)
                    {
                        Program.game.xCamera.SetShake(Math.Max(30, 30));
                    }

                    if (this.iCloseRiftCounter == 150)
                    {
                        // This burst comes from a 2x53 strip. Each particle gets a random
                        // direction and a speed from 1 to 3.
                        Rectangle zone = new Rectangle(358, 152, 2, 53);

                        for (int k = 0; k < 30; k++)
                        {
                            SortedAnimated.SortedAnimatedEffects d;
                            d = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
                            int random = CAS.RandomInVisual.Next(3);
                            
                            if (random == 0)
                            {
                                d = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
                            }
                            else if (random == 1)
                            {
                                d = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
                            }

                            _Effect_MovingAnimated xDashPart = Program.game._EffectMaster_AddEffect(

                                new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(zone, CAS.RandomInVisual),
                                    d, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (1f + 2f * (float)CAS.RandomInVisual.NextDouble()),
                                    50, 20, 0.92f, RenderMaster.SubRenderLayer.Unregistered)
                            );
                        }
                        // Like the tick-120 ending, this unregisters the rift and releases the
                        // cutscene break, but it leaves the counter unchanged.
                        this.xExitRift.xRenderComponent.Unregister();
                        Program.game.xCutsceneMaster.bBreak = false;
                    }
                }
            }

            // The banner counter advances from any positive value. Reaching 35 runs the first
            // branch once and jumps the counter to 1000, so the next call sees 1001, which is
            // outside that branch's 35–1000 window. Sixty calls later, at 1060, the second branch
            // undoes the collision change and resets the counter to 0.
            if (this.iWormSecondBossNameCounter > 0)
            {
                this.iWormSecondBossNameCounter++;

                if (this.iWormSecondBossNameCounter >= 35
                 && this.iWormSecondBossNameCounter <= 1000)
                {
                    // Only non-client roles switch player combat colliders off, while every role
                    // shows the boss name.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        {
                            pv.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        }
                    }
                    this.iWormSecondBossNameCounter = 1000;
                    // Assigning xBossPresentation replaces whatever presentation the render master
                    // held before.
                    Program.GetTheGame().xRenderMaster.xBossPresentation = new BossNameAppears(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor, false);
                }
                else if (this.iWormSecondBossNameCounter > 1000 &&
                    this.iWormSecondBossNameCounter == 1000 + 60)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        {
                            // Dead players are skipped, so only living players get their combat
                            // collider group back.
                            if (pv.xViewStats.bIsDead)
                                continue;

                            pv.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                        }
                    }
                    this.iWormSecondBossNameCounter = 0;
                }
            }

            //Run on server:
            if (this.iWorm2SpawnCountDown > 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The countdown is decremented before the worm-battle code further down can set
                // it. A value of 20 set at tick t therefore reaches 0, and spawns the second worm
                // at (864, 10575) with iWormBEnemyID, on call t + 20.
                this.iWorm2SpawnCountDown--;
                if (this.iWorm2SpawnCountDown == 0)
                {
                    this.SpawnNumberTwo(new Vector2(864, 10575), this.iWormBEnemyID);
                }
            }

            if (this.bBuildGrannyBridgeOnCreate)
            {
                // The flag is cleared before BuildGrannyBridge is called, so the bridge is built
                // on a single call.
                this.bBuildGrannyBridgeOnCreate = false;
                
                this.BuildGrannyBridge();
            }

            // Sleeping BranDi: Z effects above the NPC
            if (!this.bBranDiAwake)
            if (Program.game.xStateMaster.iInGameFrameUpdates % 60 == 0)
            if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.TaiMing_BranDi))
            {
                // Every 60th in-game frame while BranDi is asleep and registered as a named
                // entity, a Z effect appears 24 units above the NPC. Next(20) gives a horizontal
                // offset from -10 to +9.
                SortedAnimated xGhostMist = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(
                        Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_BranDi].xTransform.v2Pos + new Vector2(-10 + CAS.RandomInVisual.Next(20), -24),
                        SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_BranDiZ,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                    );
                // A virtual height of 20 is applied to each Z effect right after it is created.
                xGhostMist.xRenderComponent.fVirtualHeight = 20;
            }

            // While the puzzle is not completed and the block sits below Y 10680,
            // EmbassyPuzzleSummoned is added to the session flags again on every call.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.EmbassyPuzzleCompleted) &&
                this.xEmbassyPuzzleBlock.xTransform.v2Pos.Y > 10680)
            {
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.EmbassyPuzzleSummoned);
            }

            // The door is opened when the mirror quest is unsolved, or when CrystalPieceQuestB is
            // set and either condition holds: Assassin is set without SpyFound, or Mage is set
            // without ArcanistFound; or Keeper is set without Strider. For example, QuestB plus
            // Assassin with no SpyFound opens it. QuestB with no Assassin, Mage or Keeper flag
            // closes it.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.QuestForCrystalMirrorSolved)
                || (CAS.Flags.Contains(FlagCodex.FlagID.TimeTempleCrystalPieceQuestB)
                    && (!((!CAS.Flags.Contains(FlagCodex.FlagID.TimeTempleQuestSecretAssassin) || CAS.Flags.Contains(FlagCodex.FlagID.TimeTempleQuestSecretSpyFound))
                            && (!CAS.Flags.Contains(FlagCodex.FlagID.TimeTempleQuestSecretMage) || CAS.Flags.Contains(FlagCodex.FlagID.TimeTempleQuestSecretArcanistFound)))
                        || (CAS.Flags.Contains(FlagCodex.FlagID.TimeTempleQuestSecretKeeper)
                            && !CAS.Flags.Contains(FlagCodex.FlagID.TimeTempleQuestSecretStrider)))))
            {
                // The trigger's collider layers switch between CreateIntMask(1) here and
                // CreateIntMask(0) in the else branch. The quest marker's alpha follows as 1 or 0.
                this.xDoorInteractionTrigger.colInteractCollider.ibitLayers = Utility.CreateIntMask(1);
                this.xDoorQuestUpdate.xRenderComponent.fAlpha = 1;

                if (CAS.Flags.Contains(FlagCodex.FlagID.QuestForCrystalMirrorSolved))
                {
                    // bySubFlag is set to 1 only when the door is open and the mirror quest is
                    // already solved. The next block can override it to 0.
                    this.xDoorInteractionTrigger.bySubFlag = 1;
                }
            }
            else
            {
                this.xDoorInteractionTrigger.colInteractCollider.ibitLayers = Utility.CreateIntMask(0);
                this.xDoorQuestUpdate.xRenderComponent.fAlpha = 0;
            }

            // This block must stay after the previous one because it overrides it. With the mirror
            // solved and QuestB unset, the block above takes its else path (mask 0, marker
            // hidden). This block then restores mask 1 with sub-flag 0, so the door is usable
            // without the marker.
            if (CAS.Flags.Contains(FlagCodex.FlagID.QuestForCrystalMirrorSolved)
                && !CAS.Flags.Contains(FlagCodex.FlagID.TimeTempleCrystalPieceQuestB))
            {
                this.xDoorInteractionTrigger.colInteractCollider.ibitLayers = Utility.CreateIntMask(1);
                this.xDoorInteractionTrigger.bySubFlag = 0;
                // bClientForwardOnly is true in every case except the mirror-solved, QuestB-unset
                // one.
                this.xDoorInteractionTrigger.bClientForwardOnly = false;
            }
            else
            {
                this.xDoorInteractionTrigger.bClientForwardOnly = true;
            }

            // The ball-bouncing loop runs only while the session has neither
            // EmbassyPuzzleCompleted nor BallGirlBallLost.
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.EmbassyPuzzleCompleted)
             && !Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.BallGirlBallLost))
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                if (Program.game.xStateMaster.iInGameFrameUpdates % (60 * 160 / 60) == 0)
                {
                    if (this.xBallGirlBambooPlant.iPieces > 0)
                    {
                        this.OnInstruction((byte)Instruction.TaiMing_Zone02.BallGirlStartAnimation, 0);
                    }
                    else
                    {
                        this.OnInstruction((byte)Instruction.TaiMing_Zone02.BallGirlStartAnimation, 1);
                    }
                }

                // Both cues key on animation 100: the bounce sound fires when fPassedTicks equals
                // exactly 18, and the plant shake of 8 fires at exactly 24.
                if (this.xBallGirl.xRenderComponent.iActiveAnimation == 100
                 && this.xBallGirl.xRenderComponent.fPassedTicks == 18)
                {
                    Program.game.xSoundSystem.PlayCue("GirlBouncingBall", this.xBallGirlBambooPlant.xTransform.v2Pos);
                }

                if (this.xBallGirl.xRenderComponent.iActiveAnimation == 100
                 && this.xBallGirl.xRenderComponent.fPassedTicks == 24)
                {
                    this.xBallGirlBambooPlant.iShakeCounter = 8;
                }
            }

            // The sadness sequence is a state machine in iBallGirlSadnessState. 0 is idle; 1 waits
            // 24 ticks; 2 bounces the ball away; 3 lets it drift; 4 places a trigger and makes the
            // girl cry. iBallGirlSadnessCounter is zeroed at each transition.
            if (this.iBallGirlSadnessState > 0)
            {
                if (this.iBallGirlSadnessState == 1)
                {
                    this.iBallGirlSadnessCounter++;

                    if (this.iBallGirlSadnessCounter == 24)
                    {
                        Program.game.xSoundSystem.PlayCue("GirlBouncingBallIntoWater", this.xBall.xTransform);
                        this.iBallGirlSadnessCounter = 0;
                        this.iBallGirlSadnessState = 2;

                        // The ball restarts at the girl's position plus (-19, 6), with a render
                        // offset of -6 and an upward speed of -2.5, which starts the first bounce
                        // of state 2.
                        this.xBall.xTransform.v2Pos = this.xBallGirl.xTransform.v2Pos + new Vector2(-19, 6);
                        this.xBall.xRenderComponent.v2OffsetRenderPos.Y = -6;
                        this.fBallBounceYVelocity = -2.5f;
                        
                        this.xBall.xRenderComponent.AsAnimated().SwitchAnimation(0);
                        this.xBall.xRenderComponent.fVirtualHeight = 0;
                    }
                }
                else
                if (this.iBallGirlSadnessState == 2)
                {
                    this.iBallGirlSadnessCounter++;
                    
                    if (this.iBallGirlSadnessCounter == 28)
                    {
                        this.xBallGirl.xRenderComponent.SwitchAnimation(0x66);
                    }
                    
                    // Each tick the ball moves 1.5 left, gravity adds 0.25 to the speed, and the
                    // speed is added to the render offset. Starting from offset 0 at -2.5, after n
                    // ticks the offset is -2.5n + 0.125n(n+1). That first goes above 0 at n = 20
                    // (2.5), so each bounce lasts 20 ticks and covers 30 units.
                    this.xBall.xTransform.v2Pos.X -= 1.5f;
                    this.fBallBounceYVelocity += 0.25f;
                    this.xBall.xRenderComponent.v2OffsetRenderPos.Y += this.fBallBounceYVelocity;

                    // While X is above 554, the ball bounces back up off the ground line. Once X
                    // is at or below 554 it falls through instead, and how far it falls depends on
                    // bWaterRaised.
                    if (this.xBall.xTransform.v2Pos.X > 554)
                    {
                        if (this.xBall.xRenderComponent.v2OffsetRenderPos.Y > 0)
                        {
                            this.xBall.xRenderComponent.v2OffsetRenderPos.Y = 0;
                            this.fBallBounceYVelocity = -2.5f;
                        }
                    }
                    else
                    if (bWaterRaised)
                    {
                        // With raised water the ball sinks 20 units. The offset is folded into the
                        // real Y position, and the ball gets virtual height -63 and animation 1
                        // before entering the drift state 3.
                        if (this.xBall.xRenderComponent.v2OffsetRenderPos.Y > 20)
                        {
                            this.xBall.xRenderComponent.v2OffsetRenderPos.Y = 0;
                            this.xBall.xTransform.v2Pos.Y += 20;
                            this.iBallGirlSadnessState = 3;
                            this.iBallGirlSadnessCounter = 0;
                            this.xBall.xRenderComponent.fVirtualHeight = -63;
                            this.xBall.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        }
                    }
                    else
                    {
                        // With low water the ball falls 40 units. Past 20 it also moves right 0.5
                        // per tick, for a net 1.0 left. It then skips the drift and goes straight
                        // to state 4.
                        if (this.xBall.xRenderComponent.v2OffsetRenderPos.Y > 20)
                        {
                            this.xBall.xTransform.v2Pos.X += 0.5f;
                        }
                        if (this.xBall.xRenderComponent.v2OffsetRenderPos.Y > 40)
                        {
                            this.xBall.xRenderComponent.v2OffsetRenderPos.Y = 0;
                            this.xBall.xTransform.v2Pos.Y += 40;
                            this.iBallGirlSadnessState = 4;
                            this.iBallGirlSadnessCounter = 0;
                            this.xBall.xRenderComponent.fVirtualHeight = -63;
                            this.xBall.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        }
                    }
                }
                else
                if (this.iBallGirlSadnessState == 3)
                {
                    this.iBallGirlSadnessCounter++;
                    // The drift speed is 0.5 * (1 - c/20): 0.475 at c = 1 and 0.25 at c = 10. At c
                    // = 20 it reaches 0 and the state moves to 4. The total leftward drift over
                    // ticks 1 to 19 is 4.75 units.
                    float fIs = 0.5f * ( 1 - (float)iBallGirlSadnessCounter / 20 ) ;
                    if (fIs > 0)
                    {
                        this.xBall.xTransform.v2Pos.X -= fIs;
                    }
                    else
                    {
                        this.iBallGirlSadnessCounter = 0;
                        this.iBallGirlSadnessState = 4;
                    }
                }
                else
                if (this.iBallGirlSadnessState == 4)
                {
                    this.iBallGirlSadnessCounter++;

                    // Nothing here leaves state 4, so its counter keeps rising and the tick-1 and
                    // tick-40 actions each fire once.
                    if (this.iBallGirlSadnessCounter == 1)
                    {
                        // The 4x4 box is centred on the ball, pushed 20 more units down when the
                        // water is raised.
                        int addY = 0;
                        if (this.bWaterRaised)
                        {
                            addY += 20;
                        }
                        // The trigger sets BallGirlSaid on behalf of the local player's server
                        // number. It is checked against players, runs on clients, forwards the
                        // flag as a client, and disables itself once fired.
                        GroundFlagTrigger xCrateTrigger = new GroundFlagTrigger(
                            FlagCodex.FlagID.BallGirlSaid,
                            CAS.LocalPlayer.xEntity.byPlayerNumberOnServer,
                            new BoxCollider(new Rectangle((int)this.xBall.xTransform.v2Pos.X - 2, (int)this.xBall.xTransform.v2Pos.Y - 2 + addY, 4, 4)),
                            null,
                            true);
                        xCrateTrigger.bForwardFlagAsClient = true;
                        xCrateTrigger.bCheckVsPlayers = true;
                        xCrateTrigger.bGatherFriends = false;
                        xCrateTrigger.bRunOnClients = true;
                        xCrateTrigger.bDisableOnTrigger = true;
                        xCrateTrigger.colHitbox.ibitLayers = Utility.CreateIntMask(1);

                        Program.game.xLevelMaster.lxSceneTriggers.Add(xCrateTrigger);
                    }

                    if (this.iBallGirlSadnessCounter == 40)
                    {
                        // At tick 40 the girl switches to animation 0x67 and plays the crying cue
                        // at her own position.
                        this.xBallGirl.xRenderComponent.SwitchAnimation(0x67);
                        Program.game.xSoundSystem.PlayCue("GirlBouncingBallIntoWater_Cry", this.xBallGirl.xTransform.v2Pos);
                    }
                }
            }

            // Each listed component is hidden (alpha 0) while TimeTempleWaterLowered is in the
            // session flags and shown (alpha 1) otherwise.
            for (int k = 0; k < this.lrcShowOnlyWhenWaterIsLow.Count; k++)
            {
                this.lrcShowOnlyWhenWaterIsLow[k].fAlpha = Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TimeTempleWaterLowered) ? 0 : 1;
            }

            ///////////////////////
            // HIDE GROUND IF BELOW WATER

            List<RenderComponent> lxVisibleComponents = Program.GetTheGame().xRenderMaster.lxSortedRenderComponents;
            
            // bShouldBeVisible stays false whenever the water is lowered, because the scan is
            // skipped. Otherwise it becomes true as soon as any sorted render component has
            // bReSortHeight set and a negative virtual height.
            bool bShouldBeVisible = false;
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TimeTempleWaterLowered))
            for (int k = 0; k < lxVisibleComponents.Count; k++)
            {
                if (lxVisibleComponents[k].bReSortHeight && lxVisibleComponents[k].fVirtualHeight < 0)
                {
                    bShouldBeVisible = true;
                    break;
                }
            }
            
            // All of lrcGroundToHide share the same alpha: 1 while such a component exists, 0
            // otherwise.
            for (int k = 0; k < this.lrcGroundToHide.Count; k++)
            {
                this.lrcGroundToHide[k].fAlpha = bShouldBeVisible ? 1 : 0;
            }

            if (bShouldBeVisible)
            {
                // sTag marks where the "plate" is registered: "hej" means it is in the sorted list
                // at height 40, and "" means it is below sorted. Checking the tag first means the
                // re-registration happens only on a change, not every call.
                if (Program.game.xLevelMaster.dsxNamedEntities["plate"].sTag == "")
                {
                    DynamicEnvironment de = (DynamicEnvironment)Program.game.xLevelMaster.dsxNamedEntities["plate"];
                    de.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(de.xRenderComponent);
                    de.xRenderComponent.fVirtualHeight = 40;
                    de.sTag = "hej";
                }
            }
            else
            {
                if (Program.game.xLevelMaster.dsxNamedEntities["plate"].sTag == "hej")
                {
                    DynamicEnvironment de = (DynamicEnvironment)Program.game.xLevelMaster.dsxNamedEntities["plate"];
                    de.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterBelowSorted(de.xRenderComponent);
                    de.sTag = "";
                }
            }

            // The lists are used in parallel: floating box k controls future box k and stone k -
            // 1, so lxFutureBoxes must be at least as long as lxFloatingBoxes. A floating box
            // within 10 units of (818, 11151), or of (818, 11181) when the water is not raised,
            // hides its partners; otherwise they are shown.
            for (int k = 0; k < this.lxFloatingBoxes.Count; k++)
            {
                Vector2 v2 = new Vector2();
                if (!this.bWaterRaised)
                    v2.Y = 30;

                if (Vector2.Distance(new Vector2 (818, 11151) + v2, this.lxFloatingBoxes[k].xTransform.v2Pos) < 10)
                {
                    this.lxFutureBoxes[k].xRenderComponent.fAlpha = 0;
                    if (k > 0)
                        this.lxStonesAttachedToFutureBoxes[k - 1].xRenderComponent.fAlpha = 0;
                }
                else
                {
                    this.lxFutureBoxes[k].xRenderComponent.fAlpha = 1;
                    if (k > 0)
                        this.lxStonesAttachedToFutureBoxes[k - 1].xRenderComponent.fAlpha = 1;
                }
            }

            if (!CAS.Flags.Contains(FlagCodex.FlagID.EmbassyPuzzleCompleted))
            {
                // Until the embassy puzzle is completed, the dam switch's examine hitbox gets mask
                // 0 while a water change is running or being prepared, and mask 1 otherwise.
                if (this.iInWaterChange != 0
                 || this.iPrepareWaterChange != 0)
                {
                    this.xDamSwitchExamineIcon.colHitbox.ibitLayers = Utility.CreateIntMask(0);
                }
                else
                {
                    this.xDamSwitchExamineIcon.colHitbox.ibitLayers = Utility.CreateIntMask(1);
                }
            }

            // UpdateWater runs after the dam icon's mask is chosen and before the worm battle
            // logic.
            this.UpdateWater();

            ////////////// WORM BATTLE
            if (this.bInWormBattle)
            {
                // Once one worm is flagged for destruction, the survivor's HP bar slides one unit
                // per tick toward offset 0. The second worm's bar moves up from a negative offset,
                // and the first worm's moves down from a positive one.
                if (this.xWORM1 != null && this.xWORM2 != null)
                {
                    if (this.xWORM1.bToBeDestroyed)
                    {
                        if (this.xWORM2.xHPRenderComponent.v2OffsetRenderPos.Y < 0)
                        {
                            this.xWORM2.xHPRenderComponent.v2OffsetRenderPos.Y += 1;
                        }
                    }
                    if (this.xWORM2.bToBeDestroyed)
                    {
                        if (this.xWORM1.xHPRenderComponent.v2OffsetRenderPos.Y > 0)
                        {
                            this.xWORM1.xHPRenderComponent.v2OffsetRenderPos.Y -= 1;
                        }
                    }
                }

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // A defeat counter of 0 means the battle is still running; a positive value
                    // counts the ticks since both worms died.
                    if (this.iWormDefeatCounter == 0)
                    {
                        int iCount = 1;
                        // A second worm is summoned only when no countdown is running, none exists
                        // yet, and the first worm's HP is below 60%. The countdown of 20 is
                        // consumed by the spawn block above, which is skipped on clients just as
                        // this block is.
                        if (this.iWorm2SpawnCountDown == 0)
                        if (iCount != 3)
                        if (this.xWORM2 == null)
                        if (this.xWORM1.xBaseStats.HPAsPercentage < 0.6f)
                        {
                            this.iWorm2SpawnCountDown = 20;
                            this.SecondWormRumbleSoundStart();
                        }

                        // When both worms are at 0 HP or below, the defeat counter starts, every
                        // player's combat colliders are switched off, and every other enemy below
                        // Y 10000 loses its ultimate guard and untargetable state. Each of those
                        // enemies then takes 9999 arbitrary damage credited to an AttackPhase of
                        // the first worm.
                        if (this.xWORM2 != null && this.xWORM2.xBaseStats.iHP <= 0 && this.xWORM1.xBaseStats.iHP <= 0)
                        {
                            this.iWormDefeatCounter = 1;
                            
                            foreach (PlayerView pv in Program.game.dixPlayers.Values)
                            {
                                pv.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                            }
                            foreach (Enemy en in Program.game.dixEnemyList.Values)
                            {
                                if (en != this.xWORM1 && en != this.xWORM2)
                                {
                                    if (en.xTransform.v2Pos.Y <= 10000)
                                        continue;

                                    en.xBaseStats.bUltimateGuard = false;
                                    en.xBaseStats.bUntargetable = false;
                                    Program.game._Enemy_TakeArbitraryDamage(en, 9999, 0, new AttackPhase(this.xWORM1));
                                }
                            }
                        }
                    }
                    else
                    {
                        this.iWormDefeatCounter++;

                        // From tick 240 on, each call looks for any active
                        // _EnemySpells_GiantWormTail. The battle ends, with
                        // TimeTempleWormBossEventState set to 1, only on the first call where none
                        // is left, so this phase can last longer than 240 ticks.
                        if (this.iWormDefeatCounter >= 240)
                        {
                            bool bStillExists = false;
                            foreach (ISpellInstance instance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                            {
                                if (instance is _EnemySpells_GiantWormTail)
                                {
                                    bStillExists = true;
                                    break;
                                }
                            }

                            if (!bStillExists)
                            {
                                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.TimeTempleWormBossEventState, 1);
                                this.iWormDefeatCounter = 0;
                                this.bInWormBattle = false;
                            }
                        }
                    }
                }
            }

            if (this.bWaitingForWormSliceFun)
            {
                // The slice sequence waits for the worm's current animation to render frame 0,
                // then sets iMegaWormSlice to 1.
                if (this.xMegaUltraWorm.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 0)
                {
                    this.iMegaWormSlice = 1;
                    this.bWaitingForWormSliceFun = false;
                }
            }

            if (this.iWormShake > 0)
            {
                // Next(3) - 1 gives -1, 0 or +1 on each axis, so the worm jitters by up to one
                // unit for iWormShake ticks. The offset is zeroed on the last tick.
                this.xMegaUltraWorm.xRenderComponent.v2OffsetRenderPos = new Vector2(-1 + CAS.RandomInVisual.Next(3), -1 + CAS.RandomInVisual.Next(3));

                this.iWormShake--;
                if (this.iWormShake == 0)
                {
                    this.xMegaUltraWorm.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                }
            }

            //////////////////////////////////////
            // WORM DEATH
            
            if (this.iMegaWormSlice > 0)
            {
                // The counter is advanced before any check, so the first tick a sequence sees is
                // 2, which is why both branches start at 2.
                this.iMegaWormSlice++;

                int iDissapearSpeed = 1;
                // The "Quick" debug flag raises the disappear speed passed to the smoke watchers
                // from 1 to 50.
                if (CAS.IsDebugFlagSet("Quick"))
                    iDissapearSpeed = 50;

                // iOffset adds 17 to the Y offsets used for the final slash and for Zhamla's
                // placement, giving 38 and 58 below the worm.
                int iOffset = 17;
                // Zhamla
                if (CAS.IsDebugFlagSet("Zhamla"))
                {
                    #region SHORT_SEQUENCE
                    int base5 = 30;
                    int iSlashAWaitTicks = 3;
                    int iSlashBToCWait = 35;
                    int  iEpilogueWait = 0;
                    bool bShake = false;
                    #endregion

                    // These assignments override the defaults above. The resulting timeline is:
                    // slash A at 2, top slice at 5, slash B at 45, mid slice at 48, Zhamla and
                    // slash C at 90, smoke watchers at 135, and the end at 195.
                    base5 = 45;
                    iSlashBToCWait = 45;
                    bShake = true;

                    //////////

                    if (this.iMegaWormSlice == 2)
                    {
                        Program.game.xSoundSystem.StopSong(false);
                        Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos + new Vector2(2, -82),
                                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSlashA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );

                        this.xMegaUltraWorm.xRenderComponent.AsAnimated().SwitchAnimation(2);

                        if (bShake)
                        {
                            Program.game.xCamera.SetShake(20);
                        }
                    }
                    if (this.iMegaWormSlice == 2 + iSlashAWaitTicks)
                    {
                        // The top slice moves at (5, 0) and the mid slice at (-5, 0), so the two
                        // halves separate in opposite directions. Each is raised 5 in virtual
                        // height to draw above the base worm.
                        this.xMegaUltraWormTopSlice = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(this.xMegaUltraWorm.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm, new Vector2(5, 0), 100000, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered)
                        );

                        this.xMegaUltraWormTopSlice.xRenderComponent.AsAnimated().SwitchAnimation(5);
                        this.xMegaUltraWormTopSlice.xRenderComponent.fVirtualHeight += 5;

                        this.xMegaUltraWorm.xRenderComponent.AsAnimated().SwitchAnimation(3);
                    }
                    if (this.iMegaWormSlice == base5)
                    {
                        Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos + new Vector2(0, -39),
                                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSlashB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );
                        if (bShake)
                        {
                            Program.game.xCamera.SetShake(20);
                        }
                    }
                    if (this.iMegaWormSlice == base5 + iSlashAWaitTicks)
                    {
                        this.xMegaUltraWormMidSlice = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(this.xMegaUltraWorm.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm, new Vector2(-5, 0), 100000, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered)
                        );
                        this.xMegaUltraWormMidSlice.xRenderComponent.AsAnimated().SwitchAnimation(6);
                        this.xMegaUltraWormMidSlice.xRenderComponent.fVirtualHeight += 5;

                        this.xMegaUltraWorm.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    }
                    if (this.iMegaWormSlice == base5 * 2 + iEpilogueWait)
                    {
                        NPC xZh = (NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaAdult];
                        xZh.xTransform.SetBoth(this.xMegaUltraWorm.xTransform.v2Pos + new Vector2( 0, 41 + iOffset));
                        xZh.xRenderComponent.SwitchAnimation(100);

                        ((NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Faita]).xRenderComponent.SwitchAnimation(3);

                        Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos + new Vector2(0, 21 + iOffset),
                                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSlashC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );
                    }
                    if (this.iMegaWormSlice == base5 * 2 + iEpilogueWait + iSlashBToCWait)
                    {
                        // The three watchers are built with 0, 30 and 60 as their second argument:
                        // top slice, then mid slice, then the worm itself.
                        Watchers.FadeAwayInPixelSmoke xGone = new Watchers.FadeAwayInPixelSmoke(this.xMegaUltraWormTopSlice, 0);
                        xGone.iDisappearSpeed = iDissapearSpeed;
                        Program.game._EntityMaster_AddWatcher(xGone);

                        xGone = new Watchers.FadeAwayInPixelSmoke(this.xMegaUltraWormMidSlice, 30);
                        xGone.iDisappearSpeed = iDissapearSpeed;
                        Program.game._EntityMaster_AddWatcher(xGone);

                        xGone = new Watchers.FadeAwayInPixelSmoke(this.xMegaUltraWorm, 60);
                        xGone.iDisappearSpeed = iDissapearSpeed;
                        Program.game._EntityMaster_AddWatcher(xGone);
                    }
                    if (this.iMegaWormSlice == base5 * 2 + iEpilogueWait + iSlashBToCWait + 60)
                    {
                        // Sixty ticks after the watchers start, the cutscene break is released and
                        // the counter returns to 0, which ends the sequence.
                        Program.game.xCutsceneMaster.bBreak = false;
                        this.iMegaWormSlice = 0;
                    }
                }
                else
                {
                    #region SHORT_SEQUENCE
                    int iSlashAWaitTicks = 20;
                    int iSlashBToCWait = 5;
                    int iSlashCToDWait = 30;
                    int  iEpilogueWait = 0;
                    bool bShake = false;
                    #endregion

                    iSlashAWaitTicks = 30;
                    iSlashBToCWait = 00;
                    iSlashCToDWait = 30;
                    bShake = true;

                    // Only this last set of values takes effect: A wait 35, B-to-C 0, C-to-D 30,
                    // epilogue 10. The timeline is: slash A at 2, slash B with a camera move at
                    // 35, then Zhamla's slash C and the physical slicing both at 80, smoke at 110,
                    // and the end at 170.
                    iSlashAWaitTicks = 35;
                    iSlashBToCWait = 00;
                    iSlashCToDWait = 30;
                    iEpilogueWait = 10;
                    bShake = true;

                    //////////

                    if (this.iMegaWormSlice == 2)
                    {
                        Program.game.xSoundSystem.StopSong(false);
                        // The idle sound is nulled after stopping, and the null check keeps this
                        // step from failing when no idle sound was ever set.
                        if (this.xMegaUltraWormIdleSound != null)
                        {
                            this.xMegaUltraWormIdleSound.Stop();
                            this.xMegaUltraWormIdleSound = null;
                        }

                        Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos + new Vector2(2, -82),
                                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSlashA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );

                        this.xMegaUltraWorm.xRenderComponent.AsAnimated().SwitchAnimation(2);
                        this.iWormShake = 8;

                        // A red-tinted copy (Red * 0.8) of the worm in animation 5, raised by 100
                        // in virtual height, is drawn over the worm and handed to a fade-out
                        // watcher. The slash B and slash C steps repeat this pattern with
                        // animations 6 and 4.
                        SortedAnimated xC = Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );
                        xC.xRenderComponent.AsAnimated().SwitchAnimation(5);
                        xC.xRenderComponent.fVirtualHeight += 100;
                        xC.xRenderComponent.cColor = Color.Red * 0.8f;

                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xC.xRenderComponent, 10, xC, 1, 0));
                        Program.game.xCamera.SetShake(30);
                        Program.game.xSoundSystem.PlayCue("Gund4m_Damage", this.xMegaUltraWorm.xTransform.v2Pos);
                        Program.game.xSoundSystem.PlayCue("MatriarchDeath", this.xMegaUltraWorm.xTransform.v2Pos);
                    }

                    #region Aigaea

                    if (this.iMegaWormSlice == iSlashAWaitTicks)
                    {
                        // The camera is sent to (969, 10552) at slash B and to (969, 10568) at
                        // slash C, both with a speed argument of 4.
                        Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPosition(new Vector2(969, 10552), 4f));

                        Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos + new Vector2(0, -39),
                                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSlashB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );

                        this.iWormShake = 8;

                        SortedAnimated xAigaea = Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );
                        xAigaea.xRenderComponent.AsAnimated().SwitchAnimation(6);
                        xAigaea.xRenderComponent.fVirtualHeight += 100;
                        xAigaea.xRenderComponent.cColor = Color.Red * 0.8f;

                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xAigaea.xRenderComponent, 10, xAigaea, 1, 0));
                        Program.game.xSoundSystem.PlayCue("Gund4m_Damage", this.xMegaUltraWorm.xTransform.v2Pos);
                    }

                    #endregion
                        
                    #region Zhamla

                    if (this.iMegaWormSlice == iSlashAWaitTicks * 2 + iEpilogueWait)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPosition(new Vector2(969, 10568), 4f));

                        Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos + new Vector2(0, 21 + iOffset),
                                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSlashC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );

                        // Zhamla is moved to the worm's position plus (0, 58), which is 41 plus
                        // iOffset. Faita, Krono, Saya and Shin switch animations at the same
                        // moment, so all five must be present in denxNamedEntities.
                        NPC xZhamla = (NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaAdult];
                        xZhamla.xTransform.SetBoth(this.xMegaUltraWorm.xTransform.v2Pos + new Vector2(0, 41 + iOffset));
                        xZhamla.xRenderComponent.SwitchAnimation(100);

                        ((NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Faita]).xRenderComponent.SwitchAnimation(3);
                        ((NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_CollectorCKrono]).xRenderComponent.SwitchAnimation(3);
                        ((NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_CollectorASaya]).xRenderComponent.SwitchAnimation(1);
                        ((NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_CollectorBShin]).xRenderComponent.SwitchAnimation(1);

                        SortedAnimated xZ = Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xMegaUltraWorm.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                        );
                        xZ.xRenderComponent.AsAnimated().SwitchAnimation(4);
                        xZ.xRenderComponent.fVirtualHeight += 100;
                        xZ.xRenderComponent.cColor = Color.Red * 0.8f;

                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xZ.xRenderComponent, 10, xZ, 1, 0));
                        Program.game.xSoundSystem.PlayCue("Gund4m_Damage", this.xMegaUltraWorm.xTransform.v2Pos);
                    }

                    #endregion

                    #region Final Fade Out!

                    // With B-to-C at 0, this tick equals the Zhamla tick (80). Both blocks run on
                    // the same call, Zhamla's first, and the slicing re-enters the shared top and
                    // mid slice fields.
                    if (this.iMegaWormSlice == iSlashAWaitTicks * 2 + iSlashBToCWait + iEpilogueWait)
                    {
                        if (bShake)
                        {
                            Program.game.xCamera.SetShake(30);
                        }

                        this.xMegaUltraWormTopSlice = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(this.xMegaUltraWorm.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm, new Vector2(5, 0), 100000, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered)
                        );

                        this.xMegaUltraWormTopSlice.xRenderComponent.AsAnimated().SwitchAnimation(5);
                        this.xMegaUltraWormTopSlice.xRenderComponent.fVirtualHeight += 5;

                        this.xMegaUltraWormMidSlice = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(this.xMegaUltraWorm.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm, new Vector2(-5, 0), 100000, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered)
                        );
                        this.xMegaUltraWormMidSlice.xRenderComponent.AsAnimated().SwitchAnimation(6);
                        this.xMegaUltraWormMidSlice.xRenderComponent.fVirtualHeight += 5;

                        this.xMegaUltraWorm.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    }

                    // The same staggered smoke watchers as in the debug branch, started 30 ticks
                    // after the slicing.
                    if (this.iMegaWormSlice == iSlashAWaitTicks * 2 + iSlashBToCWait + iSlashCToDWait + iEpilogueWait)
                    {
                        Watchers.FadeAwayInPixelSmoke wat = new Watchers.FadeAwayInPixelSmoke(this.xMegaUltraWormTopSlice, 0);
                        wat.iDisappearSpeed = iDissapearSpeed;
                        Program.game._EntityMaster_AddWatcher(wat);

                        wat = new Watchers.FadeAwayInPixelSmoke(this.xMegaUltraWormMidSlice, 30);
                        wat.iDisappearSpeed = iDissapearSpeed;
                        Program.game._EntityMaster_AddWatcher(wat);

                        wat = new Watchers.FadeAwayInPixelSmoke(this.xMegaUltraWorm, 60);
                        wat.iDisappearSpeed = iDissapearSpeed;
                        Program.game._EntityMaster_AddWatcher(wat);
                    }

                    if (this.iMegaWormSlice == iSlashAWaitTicks * 2 + iSlashBToCWait + iSlashCToDWait + 60 + iEpilogueWait)
                    {
                        Program.game.xCutsceneMaster.bBreak = false;
                        this.iMegaWormSlice = 0;
                    }

                    #endregion
                }
            }

            //////////////
            // Sprinkler
            ///////////////
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TimeTempleWaterLowered))
            if (Program.game.xStateMaster.iInGameFrameUpdates % (60 * 12 / 60) == 0)
            {
                // The modulus 60 * 12 / 60 evaluates to 12, so while the water is lowered each
                // sprinkler fires a droplet every 12th in-game frame. Each droplet aims at a
                // random point in a 37x13 area, and its speed is the distance divided by 24.
                Rectangle rectSourceArea = new Rectangle(224, 10632, 37, 13);
                Vector2 v2LeftTo = Utility.RandomizePositionInsideRectangle(rectSourceArea, CAS.RandomInVisual);
                float fDist = Vector2.Distance(v2LeftTo, this.xSprinklerLeft.xTransform.v2Pos);
                v2LeftTo = Utility.Normalize(v2LeftTo - this.xSprinklerLeft.xTransform.v2Pos);
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(this.xSprinklerLeft.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SprinklerWater, v2LeftTo * (fDist / 24), 100)
                );

                sa.xRenderComponent.fVirtualHeight = -1;
                // The left sprinkler picks even animations 0, 2 or 4, and the right one picks odd
                // animations 1, 3 or 5.
                sa.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(CAS.RandomInVisual.Next(3) * 2));

                rectSourceArea = new Rectangle(284, 10632, 37, 13);
                v2LeftTo = Utility.RandomizePositionInsideRectangle(rectSourceArea, CAS.RandomInVisual);
                fDist = Vector2.Distance(v2LeftTo, this.xSprinklerRight.xTransform.v2Pos);
                v2LeftTo = Utility.Normalize(v2LeftTo - this.xSprinklerRight.xTransform.v2Pos);
                sa = Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(this.xSprinklerRight.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SprinklerWater, v2LeftTo * (fDist / 24), 100)
                );

                sa.xRenderComponent.fVirtualHeight = -1;
                sa.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(CAS.RandomInVisual.Next(3) * 2 + 1));
            }

            if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TimeTempleWaterLowered))
            {
                // While the water is lowered, every stone is hidden on each call. This overrides
                // the alpha of 1 the floating-box loop above may have given it.
                for (int k = 0; k < this.lxStonesAttachedToFutureBoxes.Count; k++)
                {
                    this.lxStonesAttachedToFutureBoxes[k].xRenderComponent.fAlpha = 0;
                }

                for (int j = 0; j < 2; j++)
                {
                    // The loop runs twice, first over the floating boxes and then over the future
                    // boxes. Each box is treated as a DynamicEnvironment with a 29x26 footprint
                    // starting 14 left of and 12 above its position.
                    List<GenericPushableThing> lxToHide = this.lxFloatingBoxes;
                    if (j == 1)
                        lxToHide = this.lxFutureBoxes;
                        

                    foreach (DynamicEnvironment de in lxToHide)
                    {
                        Rectangle boxPos = new Rectangle((int)de.xTransform.v2Pos.X - 14,
                                                         (int)de.xTransform.v2Pos.Y - 12, 29, 26);

                        bool c = false;
                        foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        {
                            if (boxPos.Contains(Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos)))
                            {
                                c = true;
                                // For every player whose position lies inside a box, a watcher
                                // keyed "ost" plus the player's server number offsets their sprite
                                // by (0, 5). A watcher is added on every call the player stays
                                // inside.
                                Program.game._EntityMaster_AddWatcher(
                                    new Watchers.OffsetRenderComponent(
                                        "ost" + pv.xEntity.byPlayerNumberOnServer, pv.xEntity.xRenderComponent, new Vector2(0, 5), 1));
                            }
                        }

                        if (c)
                        {
                            // An occupied box switches to animation 4 unless it is already in 4 or
                            // 5. An empty box leaves 5 by switching to 6; every other animation is
                            // left alone.
                            if (de.xRenderComponent.iActiveAnimation != 5 && de.xRenderComponent.iActiveAnimation != 4)
                            {
                                de.xRenderComponent.SwitchAnimation(4);
                            }
                        }
                        else
                        {
                            if (de.xRenderComponent.iActiveAnimation == 5)
                            {
                                de.xRenderComponent.SwitchAnimation(6);
                            }
                        }
                    }
                }
            }
        }
    }
}
