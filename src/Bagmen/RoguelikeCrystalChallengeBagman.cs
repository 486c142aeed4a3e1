/*
 * Runs a trapped-room crystal challenge. Init creates glass and crystal crack overlays that share
 * the master crystal's transform, AddFencePart collects laser fence segments, and the Set
 * instruction starts the fence lighting. Each Update lights the fence two segments at a time and
 * then starts the crystal's battle. On non-client roles it also spawns enemies in cycles. It
 * advances a damage stage from the crystal's HP fraction, which swaps overlay animations and
 * raises spawn pressure. Once the crystal is dead and every spawned enemy is gone, it opens the
 * fence, fires the completion flag and frees the players. Network instructions mirror spawn
 * effects, the release and a full state snapshot between server and clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class RoguelikeCrystalChallengeBagman : Bagman
    {
        /// <summary>
        /// This is the boss whose HP drives the damage stages and whose render transform both crack
        /// overlays follow.
        /// </summary>
        SoG.Boss xMasterCrystal;
        /// <summary>
        /// This is true while the players are trapped, and the release block at the end of Update
        /// only runs while it holds.
        /// </summary>
        bool bInTrap;
        public OpenGatesAtEnemyClear xOpenGatesBag;

        /// <summary>
        /// The value is 1 while fence segments are being lit and 0 otherwise; Update sets it back
        /// to 0 once every pair is lit.
        /// </summary>
        public int iLaserState;
        /// <summary>
        /// This counts frames since fence lighting began; on every fifth frame the next pair of
        /// segments is lit.
        /// </summary>
        int iLaserCounter;
        /// <summary>
        /// A value of 0 stops spawning. Values 1 to 4 are raised by the damage stages and add
        /// directly to the living-enemy cap.
        /// </summary>
        int iSpawnState;
        /// <summary>
        /// Starting at -100 means the first spawn portal opens 100 spawning frames after spawning
        /// begins, when the counter first reaches 0.
        /// </summary>
        int iSpawnCounter = -100;
        /// <summary>
        /// This holds enemies spawned by the trap. Its count caps further spawns, and every entry
        /// must be destroyed before the challenge completes.
        /// </summary>
        List<SoG.Enemy> lxSpawnedEnemies = new List<SoG.Enemy>();
        /// <summary>
        /// This counts frames since the first Update. Below 600, the spawn cycle is cut short at
        /// 120 frames.
        /// </summary>
        int iCounter;
        
        
        /// <summary>
        /// This is the position of the pending spawn portal; Vector2.Zero means no portal is
        /// pending.
        /// </summary>
        Vector2 v2CurrentSpawn = Vector2.Zero;
        /// <summary>
        /// The value rotates through 0, 1 and 2, which select BrawlerBot, Wisp and Guardian in
        /// turn.
        /// </summary>
        int iSpawnCycle;
        List<SoG.SortedAnimated> lxLaserFence = new List<SoG.SortedAnimated>();
        SoG.SortedAnimated xGlassEffect;
        SoG.SortedAnimated xCrystalEffect;
        /// <summary>
        /// The stage runs from 0 to 8 as HP falls and becomes 10 once the crystal is dead.
        /// </summary>
        int iDamageState;

        /// <summary>
        /// While this is set, every Update sends a FreeUs request. Receiving SynchCrystalState
        /// clears it.
        /// </summary>
        public bool bDoClientSynch;

        public RoguelikeCrystalChallengeBagman(SoG.Boss xMasterCrystal, OpenGatesAtEnemyClear xOpenGatesBag)
        {
            this.xMasterCrystal = xMasterCrystal;
            this.xOpenGatesBag = xOpenGatesBag;
        }

        /// <summary>
        /// Picks an x from 160 to 476 and, on an even coin flip, a y from either 114 to 173 or 237
        /// to 301. These are two horizontal bands, drawn from the logic random source.
        /// </summary>
        private Vector2 GetRandomSpawn()
        {
            Random r = SoG.Program.game.randomInLogic;
            if (r.Next(2) == 0)
            {
                return new Vector2(160 + r.Next(317), 114 + r.Next(60));
            }
            else
            {
                return new Vector2(160 + r.Next(317), 237 + r.Next(65));
            }
        }

        /// <summary>
        /// Plays the teleport effect locally. On the server it also forwards the position, so
        /// clients play the same effect through the Effect instruction; on a client the role check
        /// keeps it from sending again.
        /// </summary>
        private void AddSpawnEffect(Vector2 v2EffectPos)
        {
            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2EffectPos,
            SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, SoG.RenderMaster.SubRenderLayer.Unregistered, 
            SoG.Level.WorldRegion.NotLoaded));

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction((byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_Effect,
                    v2EffectPos.X, v2EffectPos.Y);
            }
        }

        public override void Update()
        {
            if (bDoClientSynch)
            {
                SendNetworkInstruction((byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_FreeUs);
            }

            iCounter++;

            // Segments are lit in pairs by index. Counter 0 lights 0 and 1, counter 5 lights 2 and
            // 3, and so on. With 6 segments, counter 15 gives index 6, which ends the lighting and
            // starts the battle. With no segments, the battle starts on the first lit frame.
            if (iLaserState == 1)
            {
                if (iLaserCounter % 5 == 0)
                {
                    int iIndex = (iLaserCounter / 5) * 2;
                    if (iIndex + 1 < lxLaserFence.Count)
                    {
                        ((lxLaserFence[iIndex].xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(1);
                        ((lxLaserFence[iIndex + 1].xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(1);
                    }
                    else
                    {
                        this.iLaserState = 0;
                        xMasterCrystal.EnterBattle();
                    }
                }
                iLaserCounter++;
            }

            // Clients never spawn; they only see the portal effects the server forwards.
            if (iSpawnState > 0 && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                // This is the living-enemy cap. For example, a difficulty modifier of 4 with
                // iSpawnState 1 allows 4/2 + 1 + 2 = 5 tracked enemies.
                if (lxSpawnedEnemies.Count < (SoG.Program.game._Enemy_GetDifficultyModifier() / 2) + iSpawnState + 2)
                {
                    // At counter 0 a portal opens, and 40 frames later an enemy appears at the
                    // same spot.
                    if (iSpawnCounter == 0)
                    {
                        v2CurrentSpawn = GetRandomSpawn();
                        AddSpawnEffect(v2CurrentSpawn);
                    }
                    // The zero check skips the spawn when no portal was opened this cycle, for
                    // example because the cap was full at counter 0.
                    if (iSpawnCounter == 40 && v2CurrentSpawn != Vector2.Zero)
                    {
                        SoG.EnemyCodex.EnemyTypes enType = SoG.EnemyCodex.EnemyTypes.BrawlerBot;
                        if (iSpawnCycle == 1)
                        {
                            enType = SoG.EnemyCodex.EnemyTypes.Wisp;
                        }
                        else if (iSpawnCycle == 2)
                        {
                            enType = SoG.EnemyCodex.EnemyTypes.Guardian;
                        }

                        SoG.Enemy e = SoG.Program.game._EntityMaster_AddEnemy_NoLoot(enType, 
                            v2CurrentSpawn, 1, 0,
                            false, SoG.Enemy.SpawnEffectType.Instant);

                        lxSpawnedEnemies.Add(e);
                        // Clearing the position keeps a later frame at counter 40 from spawning
                        // twice at the same portal.
                        v2CurrentSpawn = Vector2.Zero;
                        iSpawnCycle++;
                        iSpawnCycle %= 3;
                    }
                }
            
                // The counter advances even while the cap blocks spawning, so the cycle keeps its
                // timing.
                iSpawnCounter++;

                // The cycle is 120 frames during the first 600 frames. After that its length is
                // 360 - baseDifficulty*20 - damageState*30. For example, base difficulty 2 at
                // damage stage 3 gives 360 - 40 - 90 = 230 frames.
                if ((iCounter < 600 && iSpawnCounter == 120)
                    || (iSpawnCounter >= (360 - (SoG.GameSessionData.iBaseDifficulty * 20) - (iDamageState * 30))))
                {
                    iSpawnCounter = 0;
                }
            }

            // While the crystal shows a hit, the overlays are tinted and all three sprites jitter
            // by -1, 0 or +1 pixels horizontally. The jitter uses the visual random source, not
            // randomInLogic.
            if (xMasterCrystal.iHitEffect > 0)
            {
                xGlassEffect.xRenderComponent.cColor = Color.Red;
                xCrystalEffect.xRenderComponent.cColor = Color.Pink;
                Vector2 v2Offset = new Vector2(-1 + SoG.Program.game.randomInVisual.Next(3), 0);
                xGlassEffect.xRenderComponent.v2OffsetRenderPos = v2Offset;
                xCrystalEffect.xRenderComponent.v2OffsetRenderPos = v2Offset;
                xMasterCrystal.xRenderComponent.v2OffsetRenderPos = v2Offset;
                
            }
            else
            {
                xGlassEffect.xRenderComponent.cColor = Color.White;
                xCrystalEffect.xRenderComponent.cColor = Color.White;
                xGlassEffect.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                xCrystalEffect.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                xMasterCrystal.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
            }

            // Because this is an else-if chain, at most one stage advances per frame. A crystal
            // dropping from full HP to 40% walks through stages 1 to 5 on five successive frames.
            // At 0 HP from stage 0, it takes nine frames to reach the death branch.
            float fHPFrac = xMasterCrystal.xBaseStats.iHP / (float)xMasterCrystal.xBaseStats.iMaxHP;
            if (iDamageState <= 0 && fHPFrac < 0.9f)
            {
                ((xGlassEffect.xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(1);
                iDamageState = 1;
            }
            else if (iDamageState <= 1 && fHPFrac < 0.8f)
            {
                ((xGlassEffect.xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(2);
                iDamageState = 2;
            }
            else if (iDamageState <= 2 && fHPFrac < 0.7f)
            {
                ((xGlassEffect.xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(3);
                // Below 70%, spawn pressure rises to 2.
                iDamageState = 3;
                iSpawnState = 2;
            }
            else if (iDamageState <= 3 && fHPFrac < 0.6f)
            {
                ((xGlassEffect.xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(4);
                iDamageState = 4;
            }
            else if (iDamageState <= 4 && fHPFrac < 0.5f)
            {
                // Below 50%, the glass overlay is destroyed with a shatter sound and two effects,
                // and spawn pressure rises to 3.
                xGlassEffect.bToBeDestroyed = true;
                iDamageState = 5;
                

                SoG.Program.game.xSoundSystem.PlayCue("crystal_sentry_glass_break", xMasterCrystal.xTransform.v2Pos);
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xMasterCrystal.xRenderComponent.xTransform.v2Pos,
                    SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_CrystalChallenge_GlassDestroy,
                    SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xMasterCrystal.xRenderComponent.xTransform.v2Pos,
                    SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_CrystalChallenge_Lid,
                    SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

                iSpawnState = 3;
            }
            else if (iDamageState <= 5 && fHPFrac < 0.35f)
            {
                // The crystal crack overlay, hidden since Init, becomes visible below 35%.
                xCrystalEffect.xRenderComponent.fAlpha = 1;
                ((xCrystalEffect.xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(0, SoG.Animation.CancelOptions.RestartIfPlaying);
                iDamageState = 6;
            }
            else if (iDamageState <= 6 && fHPFrac < 0.25f)
            {
                ((xCrystalEffect.xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(1, SoG.Animation.CancelOptions.RestartIfPlaying);
                iDamageState = 7;
                // Below 25%, spawn pressure reaches its top value of 4.
                iSpawnState = 4;
            }
            else if (iDamageState <= 7 && fHPFrac < 0.15f)
            {
                ((xCrystalEffect.xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(2, SoG.Animation.CancelOptions.RestartIfPlaying);
                iDamageState = 8;
            }
            else if (xMasterCrystal.xBaseStats.iHP <= 0 && iDamageState < 10)
            {
                // Spawning stops, and every tracked enemy is dealt 999 damage attributed to the
                // crystal.
                iSpawnState = 0;
                xCrystalEffect.xRenderComponent.fAlpha = 0;

                for (int i = 0; i < lxSpawnedEnemies.Count; i++)
                {
                    SoG.Program.game._Enemy_TakeDamage(lxSpawnedEnemies[i], 999, 0,
                        new SoG.AttackPhase(xMasterCrystal));
                }

                iDamageState = 10;
            }

            // Destroyed enemies are pruned. The i-- keeps the next element from being skipped
            // after a removal.
            for (int i = 0; i < lxSpawnedEnemies.Count; i++)
            {
                if (lxSpawnedEnemies[i].bToBeDestroyed)
                {
                    lxSpawnedEnemies.RemoveAt(i--);
                }
            }

            // Release only happens on a non-client while still trapped and after spawning has
            // stopped, which means after the death branch.
            if (iSpawnState != 0 || !bInTrap || SoG.Program.game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            // Any enemy not yet destroyed defers the release to a later frame.
            for (int i = 0; i < lxSpawnedEnemies.Count; i++)
            {
                if (!lxSpawnedEnemies[i].bToBeDestroyed)
                {
                    return;
                }
            }

            if (bInTrap)
            {
                (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign01] as SoG._Effect_GlowTrailAfterglow).Reverse();
            }

            // All fence segments switch to animation 3. The same animation is used in the
            // client-side Free handling.
            for (int i = 0; i < lxLaserFence.Count; i++)
            {
                ((lxLaserFence[i].xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(3);
            }
            SoG.Program.game._Trigger_HandleTriggerEvent(SoG.FlagCodex.FlagID._MainStory_FlyingTemple_CrystalChallengeCompleted);

            if (bInTrap)
            {
                // Clients receive Free and mirror this release in OnInstruction.
                this.SendNetworkInstruction((byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_Free);
            }

            SoG.Program.game.xSoundSystem.QueueSong("FlyingFortress");
            // Clearing bInTrap makes the release block run only once.
            bInTrap = false;
            
            UnregisterColliders();
        }

        public void UnregisterColliders()
        {
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Set starts both the fence lighting and the first spawn level.
            if (byInstructionID == (byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_Set)
            {
                bInTrap = true;
                iLaserState = 1;
                iSpawnState = 1;
            }
            else if (byInstructionID == (byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_Free)
            {
                // This is the client mirror of the release done at the end of Update on the
                // server.
                bInTrap = false;
                SoG.Program.game.xSoundSystem.QueueSong("FlyingFortress");
                (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign01] as SoG._Effect_GlowTrailAfterglow).Reverse();
                for (int i = 0; i < lxLaserFence.Count; i++)
                {
                    ((lxLaserFence[i].xRenderComponent as SoG.AnimatedRenderComponent)).SwitchAnimation(3);
                }
            }
            else if (byInstructionID == (byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_Effect)
            {
                // The server sends the position as two floats, x then y.
                AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == (byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_SynchCrystalState)
            {
                // The snapshot holds, in order: the crystal animation, the glass animation, the
                // HP, and a 1 or 0 flag for whether the trap is active.
                bDoClientSynch = false;
                xCrystalEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)afParams[0]);
                xGlassEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)afParams[1]);
                xMasterCrystal.xBaseStats.iHP = (int)afParams[2];

                if (afParams[3] == 1)
                {
                    // An active trap is resumed through the Set handling. Otherwise the glow
                    // effect is reversed, as in the release.
                    OnInstruction((byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_Set);
                }
                else
                {
                    (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign01] as SoG._Effect_GlowTrailAfterglow).Reverse();
                }
            }
            else if (byInstructionID == (byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_FreeUs)
            {
                // This answers a client's FreeUs request with the four snapshot values in the
                // order SynchCrystalState reads them.
                SendNetworkInstruction((byte)SoG.EnemyCodex.EnemyInstructionTypes.RoguelikeCrystalTrap_SynchCrystalState,
                    xCrystalEffect.xRenderComponent.AsAnimated().iActiveAnimation,
                    xGlassEffect.xRenderComponent.AsAnimated().iActiveAnimation,
                    xMasterCrystal.xBaseStats.iHP,
                    bInTrap ? 1 : 0);
            }
            
        }

        public override void OnAdd()
        {
            
        }

        public void InitFenceParts()
        {
            
        }

        /// <summary>
        /// Update reads xGlassEffect and xCrystalEffect on every frame, so Init must run before the
        /// first Update. It starts spawning and the trap directly but leaves iLaserState at 0.
        /// </summary>
        public void Init()
        {
            InitFenceParts();
            
            iSpawnState = 1;
            bInTrap = true;

            xGlassEffect = new SoG.SortedAnimated(new Vector2(200, 200),
                SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_CrystalChallenge_GlassCrack,
                SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
            SoG.Program.game._EffectMaster_AddEffect(xGlassEffect);
            // Sharing the crystal's transform makes the overlay follow the crystal, which replaces
            // the 200,200 construction position.
            xGlassEffect.xRenderComponent.xTransform = xMasterCrystal.xRenderComponent.xTransform;
            xGlassEffect.xTransform = xMasterCrystal.xRenderComponent.xTransform;
            xGlassEffect.xRenderComponent.fVirtualHeight = 1;
            

            xCrystalEffect = new SoG.SortedAnimated(new Vector2(200, 200),
SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_CrystalChallenge_CrystalCrack,
SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
            SoG.Program.game._EffectMaster_AddEffect(xCrystalEffect);
            xCrystalEffect.xRenderComponent.xTransform = xMasterCrystal.xRenderComponent.xTransform;
            xCrystalEffect.xTransform = xMasterCrystal.xRenderComponent.xTransform;
            // The crystal overlay stays hidden until the HP fraction drops below 35%.
            xCrystalEffect.xRenderComponent.fAlpha = 0;
            
        }

        /// <summary>
        /// The order of calls decides which segments light together: parts 0 and 1, then 2 and 3,
        /// and so on.
        /// </summary>
        public void AddFencePart(Vector2 v2Pos)
        {
            SoG.SortedAnimated xPart = new SoG.SortedAnimated(v2Pos,
                SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_LaserFenceBlue,
                SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
            this.lxLaserFence.Add(xPart);
            SoG.Program.game._EffectMaster_AddEffect(xPart);
        }
    }
}
