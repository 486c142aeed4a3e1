/*
 * Runs a scripted crystal trap encounter. A begin-trap instruction starts a laser fence sweep and
 * enemy spawn waves. Each Update then tracks the master crystal's HP fraction through damage
 * stages that change the crack visuals, the spawn phase and the spawn rate. Once the crystal's HP
 * reaches zero and every spawned enemy is gone, the non-client side ends the trap and tells peers.
 * Outside the refight zone it also opens the fence, removes the colliders and sets up a keypad
 * gate. OnInstruction dispatches network instructions by ID, and Init must run before Update
 * because Update dereferences the effects Init creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using SoG;

namespace Bagmen
{
    public class CrystalChallengeBagman : Bagman
    {
        /// <summary>
        /// Created as static colliders by INSTR_RECREATE_COLLIDER and removed again when the trap
        /// ends.
        /// </summary>
        SoG.Collider colLeft;
        SoG.Collider colRight;
        SoG.Boss xMasterCrystal;
        /// <summary>
        /// Set by INSTR_BEGIN_TRAP and cleared when the trap ends; it is also sent to clients in
        /// the sync message as 1 or 0.
        /// </summary>
        bool bInTrap = false;

        /// <summary>
        /// While cutting, Update switches one mirrored pair of fence parts every 5 frames until the
        /// pairs run out.
        /// </summary>
        const int LAS_INACTIVE = 0;
        const int LAS_CUTTING = 1;
        public int iLaserState = LAS_INACTIVE;
        /// <summary>
        /// Frames spent cutting. With 10 fence parts, counters 0, 5, 10, 15 and 20 switch pairs
        /// 0..8; at 25 the pair index is 10, so cutting stops and the boss enters battle.
        /// </summary>
        int iLaserCounter = 0;
        /// <summary>
        /// Filled by InitFenceParts in right/left order, so each even index and the next odd index
        /// form a mirrored pair.
        /// </summary>
        List<SortedAnimated> lxLaserFence = new List<SortedAnimated>();

        /// <summary>
        /// The numeric value is added to the enemy cap in Update, so S_DONE (3) still allows spawns
        /// and S_PHASE3 (4) gives the highest cap.
        /// </summary>
        const int S_INACTIVE = 0;
        const int S_PHASE1 = 1;
        const int S_PHASE2 = 2;
        const int S_DONE = 3;
        const int S_PHASE3 = 4;

        int iSpawnState = S_INACTIVE;
        /// <summary>
        /// Starts at -100, so the first spawn telegraph at counter 0 comes 100 unfrozen frames
        /// after spawning begins.
        /// </summary>
        int iSpawnCounter = -100;
        /// <summary>
        /// Counts every non-disabled Update; it is only compared against 600 to shorten the first
        /// spawn cycles.
        /// </summary>
        int iCounter = 0;

        // 0: brawler, 1: wisp, 2: guardian, repeat
        int iSpawnCycle = 0;
        /// <summary>
        /// Vector2.Zero marks "no pending spawn". GetRandomSpawn never returns it, because x is at
        /// least 130.
        /// </summary>
        Vector2 v2CurrentSpawn = Vector2.Zero;

        /// <summary>
        /// Enemies created by this encounter. Entries flagged bToBeDestroyed are pruned each
        /// Update, and the trap ends when none remain.
        /// </summary>
        List<Enemy> lxSpawnedEnemies = new List<Enemy>();

        SortedAnimated xGlassEffect;
        SortedAnimated xCrystalEffect;
        /// <summary>
        /// Goes through 0..8 as HP falls, then jumps to 10 on death. Each stage also cuts 30 frames
        /// from the spawn interval.
        /// </summary>
        int iDamageState = 0;

        /// <summary>
        /// Only stores the boss; fence and crack effects are created later by Init.
        /// </summary>
        public CrystalChallengeBagman(SoG.Boss xMasterCrystal)
        {
            this.xMasterCrystal = xMasterCrystal;
        }

        /// <summary>
        /// Picks one of two bands with equal odds. Upper covers x 130..524 and y 136..187; lower
        /// covers the same x range and y 217..295, because Next(n) returns 0..n-1.
        /// </summary>
        Vector2 GetRandomSpawn()
        {
            Random r = Program.game.randomInLogic;

            if (r.Next(2) == 0)
            {
                return new Vector2(130 + r.Next(395), 136 + r.Next(52)); // upper
            }
            else
            {
                return new Vector2(130 + r.Next(395), 217 + r.Next(79)); // lower
            }
        }

        /// <summary>
        /// The server forwards the position to peers, whose OnInstruction calls back here. A
        /// non-server receiver does not rebroadcast.
        /// </summary>
        void AddSpawnEffect(Vector2 v2EffectPos)
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(INSTR_ADD_SPAWN_EFFECT, v2EffectPos.X, v2EffectPos.Y);
            }
        }

        public override void Update()
        {
            // When disabled, nothing runs, including network sync.
            if (bDisabled)
            {
                return;
            }

            // Sent every frame until the host's INSTR_SYNCH reply clears bDoClientSynch.
            if (bDoClientSynch)
            {
                SendNetworkInstruction(INSTR_SEND_SYNCH);
            }

            ++iCounter;

            if (iLaserState == LAS_CUTTING)
            {
                if ((iLaserCounter % 5) == 0)
                {
                    // Pair start index: counter 10 gives (10/5)*2 = 4, switching parts 4 and 5.
                    int iFenceID = (iLaserCounter / 5) * 2;

                    if (iFenceID + 1 < lxLaserFence.Count)
                    {
                        (lxLaserFence[iFenceID].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxLaserFence[iFenceID + 1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        iLaserState = LAS_INACTIVE;
                        xMasterCrystal.EnterBattle();
                    }
                }

                ++iLaserCounter;
            }
            
            // Spawning is decided only on the host or in single player; clients see spawn effects
            // through the network instruction.
            if (iSpawnState != S_INACTIVE && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Cap example: a difficulty modifier of 4 in phase 1 allows 4/2 + 1 = 3 live
                // enemies. At the cap, this block is skipped, but the counter below keeps running.
                if (lxSpawnedEnemies.Count < Program.game._Enemy_GetDifficultyModifier() / 2 + iSpawnState)
                {
                    if (iSpawnCounter == 0)
                    {
                        // Counter 0 shows the teleport effect; the enemy appears at 40, giving a
                        // 40-frame warning.
                        v2CurrentSpawn = GetRandomSpawn();

                        AddSpawnEffect(v2CurrentSpawn);
                    }
                    
                    // The Zero check skips spawning when no point was chosen at counter 0, for
                    // example because the cap was full then.
                    if (iSpawnCounter == 40 && v2CurrentSpawn != Vector2.Zero)
                    {
                        EnemyCodex.EnemyTypes eEnemyType = EnemyCodex.EnemyTypes.BrawlerBot;

                        if (iSpawnCycle == 1)
                        {
                            eEnemyType = EnemyCodex.EnemyTypes.Wisp;
                        }
                        else if (iSpawnCycle == 2)
                        {
                            eEnemyType = EnemyCodex.EnemyTypes.Guardian;
                        }

                        Enemy xEnemy = Program.game._EntityMaster_AddEnemy(eEnemyType, v2CurrentSpawn, 1, 0f, false, Enemy.SpawnEffectType.MysticEffect);

                        lxSpawnedEnemies.Add(xEnemy);

                        // In the boss refight zone, spawned enemies are rescaled and give no loot
                        // or XP.
                        if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                        {
                            BossRefightBagman.ScaleEnemy(xEnemy);

                            xEnemy.bDropsAnyLoot = false;
                            
                            // NO XP FOR UNDER-LVL BOSS REFIGHT
                            xEnemy.bExpAwarded = true;
                        }

                        // Clears the pending point so the next spawn waits for a new telegraph.
                        v2CurrentSpawn = Vector2.Zero;

                        // 0: brawler, 1: wisp, 2: guardian, repeat
                        ++iSpawnCycle;
                        iSpawnCycle %= 3;
                    }
                }

                // The spawn timer pauses while the boss is in stasis or frozen.
                if (!xMasterCrystal.bInStasis && !xMasterCrystal.bFrozen)
                {
                    ++iSpawnCounter;
                }
                
                // TO AVOID WEIRD SPAWNS INBETWEEN THINGS ON THE FIRST SPAWN
                if ((iCounter < 600 && iSpawnCounter == 120) ||
                    // plus damage state accel
                    iSpawnCounter >= 400 - GameSessionData.iBaseDifficulty * 20 - iDamageState * 30)
                {
                    // In the first 600 frames the cycle restarts at 120. After that the limit is
                    // 400 - difficulty*20 - damageState*30: difficulty 2 at stage 3 gives 400 - 40
                    // - 90 = 270 frames.
                    iSpawnCounter = 0;
                }
            }

            // On a hit, the glass and crystal overlays are tinted, and all three render components
            // jitter together by -1, 0 or +1 pixels horizontally.
            if (xMasterCrystal.iHitEffect > 0)
            {
                xGlassEffect.xRenderComponent.cColor = Color.Red;
                xCrystalEffect.xRenderComponent.cColor = Color.Pink;

                Vector2 v2EffectOffset = new Vector2(-1 + Program.game.randomInVisual.Next(3), 0.0f);

                xGlassEffect.xRenderComponent.v2OffsetRenderPos = v2EffectOffset;
                xCrystalEffect.xRenderComponent.v2OffsetRenderPos = v2EffectOffset;
                xMasterCrystal.xRenderComponent.v2OffsetRenderPos = v2EffectOffset;
            }
            else
            {
                xGlassEffect.xRenderComponent.cColor = Color.White;
                xCrystalEffect.xRenderComponent.cColor = Color.White;
                xGlassEffect.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                xCrystalEffect.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                xMasterCrystal.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
            }

            // Current HP as a fraction of max, checked against stage thresholds below.
            float fHPPercent = xMasterCrystal.xBaseStats.iHP / (float)xMasterCrystal.xBaseStats.iMaxHP;

            // Because this is an else-if chain with <= checks, at most one stage advances per
            // frame. A drop from 95% to 40% steps 0→1→2→… on consecutive frames.
            if (iDamageState <= 0 && fHPPercent < 0.9f)
            {
                (xGlassEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                iDamageState = 1;
            }
            else if (iDamageState <= 1 && fHPPercent < 0.80f)
            {
                (xGlassEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                iDamageState = 2;
            }
            else if (iDamageState <= 2 && fHPPercent < 0.70f)
            {
                (xGlassEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                iDamageState = 3;

                // Phase 2 raises the enemy cap by one.
                iSpawnState = S_PHASE2;
            }
            else if (iDamageState <= 3 && fHPPercent < 0.60f)
            {
                (xGlassEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                iDamageState = 4;
            }
            else if (iDamageState <= 4 && fHPPercent < 0.50f)
            {
                // At half HP the glass overlay is destroyed and break and lid effects play. Spawn
                // state 3 keeps spawning with a cap one higher than phase 2.
                xGlassEffect.bToBeDestroyed = true;
                iDamageState = 5;
                Program.game.xSoundSystem.PlayCue("crystal_sentry_glass_break", xMasterCrystal.xTransform.v2Pos);
                
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xMasterCrystal.xRenderComponent.xTransform.v2Pos,
                                                       SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_CrystalChallenge_GlassDestroy,
                                                       RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xMasterCrystal.xRenderComponent.xTransform.v2Pos,
                                                       SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_CrystalChallenge_Lid,
                                                       RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                iSpawnState = S_DONE;
            }
            else if (iDamageState <= 5 && fHPPercent < 0.35f)
            {
                // The crystal crack overlay was hidden by Init and becomes visible at 35%.
                xCrystalEffect.xRenderComponent.fAlpha = 1.0f;
                (xCrystalEffect.xRenderComponent  as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                iDamageState = 6;
            }
            else if (iDamageState <= 6 && fHPPercent < 0.25f)
            {
                (xCrystalEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                iDamageState = 7;

                // Phase 3 gives the largest enemy cap.
                iSpawnState = S_PHASE3;
            }
            else if (iDamageState <= 7 && fHPPercent < 0.15f)
            {
                (xCrystalEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                iDamageState = 8;
            }
            else if (xMasterCrystal.xBaseStats.iHP <= 0 && iDamageState < 10)
            {
                // On death, spawning stops and each listed enemy takes 999 damage (99999 in the
                // refight). Stage 10 keeps this branch from running again.
                iSpawnState = S_INACTIVE;

                xCrystalEffect.xRenderComponent.fAlpha = 0.0f;

                int iClearDmg = 999;

                if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    iClearDmg = 99999;
                }

                for (int i = 0; i < lxSpawnedEnemies.Count; ++i)
                {
                    Program.game._Enemy_TakeDamage(lxSpawnedEnemies[i], iClearDmg, 0, new AttackPhase(xMasterCrystal));
                }
                iDamageState = 10;
            }

            // Removes destroyed enemies; i-- revisits the index that the next entry shifts into.
            for (int i = 0; i < lxSpawnedEnemies.Count; ++i)
            {
                if (lxSpawnedEnemies[i].bToBeDestroyed)
                {
                    lxSpawnedEnemies.RemoveAt(i--);
                }
            }
            
            // The end-of-trap check only proceeds on a non-client while in the trap, once spawning
            // has gone inactive, which happens only on the crystal's death.
            if (iSpawnState != 0 ||
                !bInTrap ||
                Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            
            // Destroyed entries were pruned above, so any entry left keeps the trap running.
            for (int i = 0; i < lxSpawnedEnemies.Count; ++i)
            {
                if (!lxSpawnedEnemies[i].bToBeDestroyed)
                {
                    return;
                }
            }

            if (bInTrap)
            {
                // Peers receive INSTR_END_TRAP and run their own cleanup in OnInstruction; the
                // local side cleans up below.
                SendNetworkInstruction(INSTR_END_TRAP);
            }

            if (bInTrap)
            {
                (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as _Effect_GlowTrailAfterglow).Reverse();

                if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    InitKeyGate();
                }
            }

            // Outside the refight zone, all fence parts switch to animation 3, the flag trigger
            // fires, the music changes and the colliders are removed.
            if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                for (int i = 0; i < lxLaserFence.Count; ++i)
                {
                    (lxLaserFence[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                }

                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.FlyingTemple_ChallengeSpawnX);
                Program.game.xSoundSystem.QueueSong("FlyingFortress");

                UnregisterColliders();
            }
            
            // Clearing this stops the end-of-trap block from running on later frames.
            bInTrap = false;
        }

        /// <summary>
        /// Removes both trap colliders from the collision master.
        /// </summary>
        public void UnregisterColliders()
        {
            SoG.Program.game.xCollisionMaster.UnregisterCollider(colLeft);
            SoG.Program.game.xCollisionMaster.UnregisterCollider(colRight);
        }

        // 0: BEGIN TRAP
        // 1: END TRAP
        // 2: spawn effect
        // 3: synch
        // 4: code
        // 5: code fail
        // 10: send synch

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Sets the respawn override to the treasure room, spawn point 1. It then starts the
            // laser sweep and phase 1 spawning together.
            if (byInstructionID == INSTR_BEGIN_TRAP)
            {
                Program.game.xGameSessionData.enOverrideRespawn = Level.ZoneEnum.FlyingTemple_LeftHub_TreasureRoom;
                Program.game.xGameSessionData.byOverrideRespawnPoint = 1;

                bInTrap = true;

                iLaserState = LAS_CUTTING;
                iSpawnState = S_PHASE1;
            }
            else if (byInstructionID == INSTR_END_TRAP)
            {
                // Mirrors the host's end-of-trap cleanup on the receiving side, again skipping
                // gate, fence and collider work in the refight zone.
                bInTrap = false;

                if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    InitKeyGate();

                    Program.game.xSoundSystem.QueueSong("FlyingFortress");
                    Program.game.xCollisionMaster.UnregisterStaticCollider(colLeft);
                    Program.game.xCollisionMaster.UnregisterStaticCollider(colRight);

                    
                    (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as _Effect_GlowTrailAfterglow).Reverse();


                    for (int i = 0; i < lxLaserFence.Count; ++i)
                    {
                        (lxLaserFence[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }
            else if (byInstructionID == INSTR_ADD_SPAWN_EFFECT)
            {
                // Params are x then y, as sent by AddSpawnEffect.
                AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == INSTR_SYNCH)
            {
                // Param order matches INSTR_SEND_SYNCH: crystal animation, glass animation, HP,
                // in-trap flag. Clearing bDoClientSynch stops the repeated requests.
                bDoClientSynch = false;
                xCrystalEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)afParams[0], Animation.CancelOptions.IgnoreIfPlaying);
                xGlassEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)afParams[1], Animation.CancelOptions.IgnoreIfPlaying);
                xMasterCrystal.xBaseStats.iHP = (int)afParams[2];

                // An active trap is replayed locally through INSTR_BEGIN_TRAP; otherwise the glow
                // effect is reversed.
                if (afParams[3] == 1.0f)
                {
                    this.OnInstruction(INSTR_BEGIN_TRAP);
                }
                else
                {
                    (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as _Effect_GlowTrailAfterglow).Reverse();
                }
            }
            else if (byInstructionID == INSTR_CODE)
            {
                // Collects keypad digits; the fourth digit triggers a check of the sequence 4, 1,
                // 1, 3.
                liCode.Add((int)afParams[0]);

                if (liCode.Count == 4)
                {
                    if (liCode[0] == 4 &&
                        liCode[1] == 1 &&
                        liCode[2] == 1 &&
                        liCode[3] == 3)
                    {
                        // A non-client opens the gate directly; a client asks the host through the
                        // network.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            this.OnInstruction(INSTR_OPEN_KEY_GATE);
                        }
                        else
                        {
                            SendNetworkInstruction(INSTR_OPEN_KEY_GATE);
                        }
                    }
                    else if (xLockedGate.xRenderComponent.iActiveAnimation == 0)
                    {
                        // A wrong code rattles the gate, but only while it is on animation 0.
                        xLockedGate.xRenderComponent.SwitchAnimation((ushort)Gate.GateAnimation.Rattle);
                    }

                    // The entry resets after every fourth digit, right or wrong.
                    liCode.Clear();

                }
            }
            else if (byInstructionID == INSTR_CODE_FAIL)
            {
                // Drops a partial entry.
                liCode.Clear();
            }

            else if (byInstructionID == INSTR_SEND_SYNCH)
            {
                // Host reply to a client's sync request, with floats in the order INSTR_SYNCH
                // reads them.
                SendNetworkInstruction(INSTR_SYNCH,
                    xCrystalEffect.xRenderComponent.AsAnimated().iActiveAnimation,
                    xGlassEffect.xRenderComponent.AsAnimated().iActiveAnimation,
                    xMasterCrystal.xBaseStats.iHP,
                    bInTrap ? 1 : 0);
            }
            else if (byInstructionID == INSTR_RECREATE_COLLIDER)
            {
                // Two 79x200 boxes at x 168 and x 411, registered as static colliders.
                colLeft = new BoxCollider(new Rectangle(168, 315, 79, 200));
                colRight = new BoxCollider(new Rectangle(411, 315, 79, 200));
                Program.game.xCollisionMaster.RegisterStaticCollider(colLeft);
                Program.game.xCollisionMaster.RegisterStaticCollider(colRight);
            }

            else if (byInstructionID == INSTR_OPEN_KEY_GATE)
            {
                // Opens the gate locally and sends part 2 to peers, so every machine runs the same
                // opening steps.
                this.OnInstruction(INSTR_OPEN_KEY_GATE_PART2, new float[] { });
                SendNetworkInstruction(INSTR_OPEN_KEY_GATE_PART2);
            }
            else if (byInstructionID == INSTR_OPEN_KEY_GATE_PART2)
            {
                // Closes the keypad dialogue, opens the gate and sets the flag. It then replaces
                // the examine hitbox with a 1x1 box at the origin.
                Program.game.xDialogueSystem.EndDialogue();
                Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
                xLockedGate.Open();
                CAS.Flags.Add(FlagCodex.FlagID.FlyingTemple_WestTwoRoomKeyOpenedChestX);

                xExamineTrigger.colHitbox = new BoxCollider(0, 0, 1, 1);
            }
        }

        public override void OnAdd()
        {
        }

        /// <summary>
        /// Dereferenced when a wrong code arrives and when the gate opens, so it must be assigned
        /// first.
        /// </summary>
        public Gate xLockedGate;
        /// <summary>
        /// Assigned by InitKeyGate; its hitbox is shrunk once the gate opens.
        /// </summary>
        public ShowExamineIconTrigger xExamineTrigger;
        /// <summary>
        /// Keypad digits received so far; holds at most four before being cleared.
        /// </summary>
        public List<int> liCode = new List<int>();

        /// <summary>
        /// Places the keypad receiver at (597, 174) with the "Inspect_Keypad" dialogue, plus an
        /// examine icon over the keypad area.
        /// </summary>
        public void InitKeyGate()
        {
            DialogueInteractionTrigger xDiagTrigger = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Unique_FlyingTemple_KeyPuzzleRoomReceiver, new Vector2(597.0f, 174.0f));
            xDiagTrigger.SetInfo(new BoxCollider(304, 78, 41, 37), "Inspect_Keypad", 0, false, "");
            xExamineTrigger = Program.game._SpecialConditions_AddExamineIcon(new Vector2(325.0f, 74.0f), new Rectangle(239, 38, 169, 157), Utility.CreateIntMask(1));
        }

        /// <summary>
        /// Each pair is mirrored around x = 326 (424 + 228 = 652). Pairs run from the innermost
        /// outward, so the laser sweep switches the inner pair first.
        /// </summary>
        public void InitFenceParts()
        {
            AddFencePart(new Vector2(424, 321));
            AddFencePart(new Vector2(228, 321));
            AddFencePart(new Vector2(434, 318));
            AddFencePart(new Vector2(218, 318));
            AddFencePart(new Vector2(444, 317));
            AddFencePart(new Vector2(208, 317));
            AddFencePart(new Vector2(454, 318));
            AddFencePart(new Vector2(198, 318));
            AddFencePart(new Vector2(464, 321));
            AddFencePart(new Vector2(188, 321));
        }

        /// <summary>
        /// Both crack effects are given the master crystal's transform object, so they follow and
        /// jitter with it; the (200, 200) start position is replaced.
        /// </summary>
        public void Init()
        {
            InitFenceParts();

            xGlassEffect = new SortedAnimated(new Vector2(200, 200), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_CrystalChallenge_GlassCrack, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            Program.game._EffectMaster_AddEffect(xGlassEffect);
            xGlassEffect.xRenderComponent.xTransform = xMasterCrystal.xRenderComponent.xTransform;
            xGlassEffect.xTransform = xMasterCrystal.xRenderComponent.xTransform;
            xGlassEffect.xRenderComponent.fVirtualHeight = 1.0f;
            
            xCrystalEffect = new SortedAnimated(new Vector2(200, 200), 
                               SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_CrystalChallenge_CrystalCrack,
                               RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            Program.game._EffectMaster_AddEffect(xCrystalEffect);
            xCrystalEffect.xRenderComponent.xTransform = xMasterCrystal.xRenderComponent.xTransform;
            xCrystalEffect.xTransform = xMasterCrystal.xRenderComponent.xTransform;
            // Hidden until HP falls below 35%.
            xCrystalEffect.xRenderComponent.fAlpha = 0.0f;
            
        }

        /// <summary>
        /// Adds the part to the fence list and registers it as an effect; call order sets the
        /// pairing used by the laser sweep.
        /// </summary>
        public void AddFencePart(Vector2 v2Pos)
        {
            SortedAnimated xAdded = new SortedAnimated(v2Pos,
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_LaserFenceBlue,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);

            lxLaserFence.Add(xAdded);
            Program.game._EffectMaster_AddEffect(xAdded);
        }

        /// <summary>
        /// Instruction IDs sent between peers. Both sides must use the same values, since
        /// OnInstruction dispatches on them.
        /// </summary>
        const byte INSTR_BEGIN_TRAP = 0;
        const byte INSTR_END_TRAP = 1;
        const byte INSTR_ADD_SPAWN_EFFECT = 2;
        const byte INSTR_SYNCH = 3;
        const byte INSTR_CODE = 4;
        const byte INSTR_CODE_FAIL = 5;


        const byte INSTR_SEND_SYNCH = 10;

        const byte INSTR_RECREATE_COLLIDER = 11;
        const byte INSTR_OPEN_KEY_GATE = 12;

        const byte INSTR_OPEN_KEY_GATE_PART2 = 13;

        /// <summary>
        /// When set, Update keeps requesting a sync from the host until the reply arrives.
        /// </summary>
        public bool bDoClientSynch = false;

        /// <summary>
        /// When set, Update returns at once.
        /// </summary>
        public bool bDisabled = false;
    }
}
