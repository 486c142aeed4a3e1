/*
 * Drives a slime boss as a frame-by-frame state machine held in iMeriGoRoundLogic: start a hop
 * (0), aim it (1), fly (2), decide after landing (3), spin (4) and superjump (5). OnUpdate runs on
 * every role, but only the server or single player takes decisions and reserves
 * dynamic-environment IDs. Outcomes reach clients as numbered SendClientInstruction calls that
 * InstructionsFromServer replays, and OnClientUpdate runs extra updates to catch up with network
 * delay. Events raised by the boss's own animations start slime rain, toggle guard and place
 * slow-slime clouds and splash particles. The green and red variants differ in spawned object
 * types, hop counts and wait times.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Behaviours
{
    /// <summary>
    /// Boss behaviour bound to one SoG.Enemy. The owner is cast to SoG.Boss and SoG.SlimeBoss in
    /// places, so it must be of those types. All timers count update frames.
    /// </summary>
    public class PapaSlime : EnemyBehaviour
    {
        /// <summary>
        /// Frames since the behaviour started updating; every cooldown below is measured against
        /// it.
        /// </summary>
        int iCounter = 0;
        /// <summary>
        /// Countdown to the next decision pass in OnUpdate. A pass runs only when it is zero or
        /// below, so setting it delays the state machine.
        /// </summary>
        int iNextHardUpdate = 0;
        /// <summary>
        /// Set on the first active update so the battle-start steps run once.
        /// </summary>
        bool bInited = false;
        bool bInCombat = false;
        public enum Color
        { 
            Green,
            Red
        };
        /// <summary>
        /// Variant of the boss. Red swaps in red object and effect types and uses more chained hops
        /// and shorter waits.
        /// </summary>
        public Color enSlimeColor = Color.Green;
        /// <summary>
        /// Set in the constructor for the mimic encounters. It makes spin thresholds drop faster,
        /// keeps the green game-over hints from being set, and selects the short death sequence in
        /// Kill.
        /// </summary>
        bool bSpawnedByMimic = false;
        /// <summary>
        /// When set, the decision pass never spins, spawns slimes or superjumps, and the hammer
        /// ignores its cooldown. Kill also uses the short death sequence.
        /// </summary>
        public bool bHammerOnly = false;
        /// <summary>
        /// Current state: 0 start a hop, 1 aim the hop, 2 airborne, 3 decide after landing, 4
        /// spinning, 5 superjump.
        /// </summary>
        int iMeriGoRoundLogic = 0;
        /// <summary>
        /// Hops left before the next decision. State 0 decrements it, and state 3 chains another
        /// hop while it is above zero, so 1 means one hop and 3 means three.
        /// </summary>
        int iSubMeri = 0;
        /// <summary>
        /// Direction added to the position every frame, scaled by fMovementSpeed. Only the spin
        /// steers it; hop landing and the spin's end reset it to zero.
        /// </summary>
        Microsoft.Xna.Framework.Vector2 v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
        /// <summary>
        /// Last player whose attack hit the boss. Targeting treats that player as 40 units closer.
        /// </summary>
        SoG.PlayerEntity xLastHitBy = null;

        // hoppy!
        float fVerticalSpeedFactor = 1;
        /// <summary>
        /// Vertical speed of the render offset. Each frame the offset's Y moves by its negation, so
        /// positive values raise the sprite.
        /// </summary>
        float fCurrentVerticalSpeed = 1;
        /// <summary>
        /// Ground-plane start and end of the current hop, interpolated by MoveInJump.
        /// </summary>
        Microsoft.Xna.Framework.Vector2 v2JumpOrigin;
        Microsoft.Xna.Framework.Vector2 v2JumpTarget;

        /// <summary>
        /// Frame of the last spin. Spins must be more than 1400 frames apart, so starting at -900
        /// lets the first spin happen once iCounter passes 500.
        /// </summary>
        public int iCounterAtLastSaw = -900;
        /// <summary>
        /// Frame of the last hammer strike, used for its cooldown.
        /// </summary>
        int iCounterAtLastHammer = 0;
        /// <summary>
        /// ID reserved for the slow-slime cloud the hammer strike places; sent to clients in
        /// instruction 8.
        /// </summary>
        ushort iHammerSlimeDynamicID;

        /// <summary>
        /// ID reserved at each hop or superjump for the large slow-slime cloud placed by animation
        /// event 5. It is sent with instruction 0 or 3 so both sides create the cloud with the same
        /// ID.
        /// </summary>
        public ushort iJumpLandDynamicID;

        /// <summary>
        /// Length of the current hop in frames, set by SetJumpArc.
        /// </summary>
        int iFramesInTheAir = 0;
        /// <summary>
        /// Frames since the current hop or superjump began; both use this one counter.
        /// </summary>
        int iTimeSinceJump = 0;

        /// <summary>
        /// HP fraction below which the next spin may start; each spin lowers it.
        /// </summary>
        float fNextSpin = 0.75f;
        /// <summary>
        /// Frames since the spinning animation 9 became active; the spin runs to 400.
        /// </summary>
        int iSpinCounter = 0;
        /// <summary>
        /// Set to 120 when the spin hits something, then counted down. Spin speed is capped at 2 -
        /// iHitWithSpin / 120 * 1.8, so a fresh hit gives 0.2 and it recovers to 2 over 120 frames.
        /// </summary>
        int iHitWithSpin = 0;

        /// <summary>
        /// Frames of the last slime spawn and the last superjump, used by their distance-dependent
        /// cooldowns.
        /// </summary>
        public int iCounterAtLastSlimeSpawn = 0;
        public int iCounterAtLastSuperjump = 0;

        public int iCurrentAction = 0;

        /// <summary>
        /// Slime rain timer, set to 1 by animation event 0. While it is above zero, OnUpdate spawns
        /// rain at counts 60, 80 and 100 and resets the timer at 120.
        /// </summary>
        public int iSlimeRainInc = 0;
        /// <summary>
        /// Set by animation event 5 when the landing cloud is placed. State 3 waits for it before
        /// chaining the next hop.
        /// </summary>
        public bool bSlowSlimeSpawned = false;
        /// <summary>
        /// Count of rain spawns, used to cycle the rain target round-robin over players.
        /// </summary>
        int iNumberOfSlimesSpawned = 0;

        /// <summary>
        /// The home rectangle bounds where prison slime balls land outside rogue-like mode. bActive
        /// starts false, so OnUpdate does nothing until it is set.
        /// </summary>
        public PapaSlime(SoG.Enemy xEnemy) : base()
        {
            bRunClientUpdate = true;
            recHomeRectangle = new Rectangle(300, 300, 200, 200);
            xOwner = xEnemy; bActive = false;

            // In the mimic's cave, the mimic's arena refight and the rogue-like mimic room, the
            // first spin comes at 0.5 HP instead of 0.75.
            if (SoG.Program.game.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.TimeTown_Map03_MimicCave ||
                (SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel && (int)SoG.CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"] == (int)SoG.EnemyCodex.EnemyTypes.TimeTemple_MimicStage1) ||
                (SoG.CAS.GameMode == SoG.StateMaster.GameModes.RogueLike && (SoG.CAS.RogueLikeSession.bInRun || SoG.CAS.RogueLikeSession.bInArenaPractice) && SoG.CAS.CurrentRoom.enBossEncounter == SoG.RogueLikeMode.Room.BossEncounters.AncientMimic))
            {
                bSpawnedByMimic = true;
                fNextSpin = 0.5f;
                  
            }
        }

        /// <summary>
        /// Turns off the owner's automatic server sync of state, position and animation; clients
        /// instead reproduce the boss from the instructions this class sends. A red boss in
        /// rogue-like or mimic fights starts with a spin threshold 0.25 lower, e.g. 0.75 becomes
        /// 0.5.
        /// </summary>
        public override void OnCreation()
        {
            xOwner.bEnableNetworkSynch_Server = false;

            xOwner.bSyncNetworkPosition = xOwner.bSyncAnimationWithServer = false;

            if (enSlimeColor == Color.Red)
            {
                
                if(SoG.CAS.GameMode == SoG.StateMaster.GameModes.RogueLike || bSpawnedByMimic)
                {
                    fNextSpin = fNextSpin - 0.25f;
                }
            }
        }
        /// <summary>
        /// Per-frame step. The first active frame starts combat. Then the rain timer, the hop or
        /// spin motion and the drift along v2RandMoveDir run every frame. The state-machine pass
        /// runs only when its countdown has expired and the current animation can be cancelled by
        /// movement.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive) return;

            if (!bInited)
            {
                bInited = true;
                bInCombat = true;
                xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.RestartIfPlaying);
                // Battle entry is skipped in the RogueLike_NewArcadia zone.
                if( SoG.Program.game.xLevelMaster.xCurrentLevel.enZone != SoG.Level.ZoneEnum.RogueLike_NewArcadia)
                {
                    ((SoG.Boss)xOwner).EnterBattle();
                }
 
            }

            iCounter++;
            iNextHardUpdate--;

            // Rain spawning runs only off clients; clients get each spawn through instruction 5.
            if (iSlimeRainInc > 0 && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                // The counter is tested before it is incremented, so spawns happen at counts 60,
                // 80 and 100, three per rain.
                if (iSlimeRainInc > 40 && iSlimeRainInc % 20 == 0)
                {
                    Random knark = SoG.Program.GetTheGame().randomInLogic;

                    List<SoG.PlayerEntity> liePlayers = new List<SoG.PlayerEntity>();
                    foreach (SoG.PlayerView xPlayerView in SoG.Program.GetTheGame().dixPlayers.Values)
                    {
                        liePlayers.Add(xPlayerView.xEntity);
                    }
                    // Round-robin targeting: spawn n targets player n modulo the player count.
                    SoG.PlayerEntity xTarget = liePlayers[iNumberOfSlimesSpawned % liePlayers.Count];
                    Vector2 v2Randed = xTarget.xTransform.v2Pos;
                    // Up to 10 random offsets of -30 to 29 per axis are tried around the target.
                    // The first one _CollisionMaster_CheckVsStatic reports as free is taken;
                    // otherwise the player's own position is used.
                    for (int i = 0; i < 10; i++)
                    {
                        Vector2 v2NewRand = v2Randed + new Vector2(knark.Next(60) - 30, knark.Next(60) - 30);
                        if (!SoG.Program.GetTheGame()._CollisionMaster_CheckVsStatic(v2NewRand, 15, 1))
                        {
                            v2Randed = v2NewRand;
                            break;
                        }
                    }

                    SoG.DynamicEnvironment xDE = null;
                    if (enSlimeColor == Color.Green)
                        xDE = SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimeRain, v2Randed);
                    else if (enSlimeColor == Color.Red)
                        xDE = SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimeRain_Red, v2Randed);
                    // Sends the position and the spawned object's ID so clients create the same
                    // object.
                    SendClientInstruction(5, v2Randed.X, v2Randed.Y, xDE.iID);
                    iNumberOfSlimesSpawned++;
                }
                iSlimeRainInc++;

                if (iSlimeRainInc == 120)
                   iSlimeRainInc = 0;
            }

            // Hop motion runs every frame, outside the gated pass, so the arc stays smooth.
            if (iMeriGoRoundLogic == 2)
            {
                MoveInJump();
            }
            else if (iMeriGoRoundLogic == 4)
            {
                bool bReUpdate = false;
                // The target is re-picked whenever iSpinCounter is a multiple of 20. This includes
                // every frame before animation 9 starts, since the counter stays 0 until then.
                if (iSpinCounter % 20 == 0)
                {
                    List<SoG.PlayerEntity> liePlayers = new List<SoG.PlayerEntity>();
                    foreach (SoG.PlayerView xPlayerView in SoG.Program.GetTheGame().dixPlayers.Values)
                    {
                        liePlayers.Add(xPlayerView.xEntity);
                    }
                    float fShortestDir = 99999999;
                    SoG.PlayerEntity xTarget = null;
                    int iNearbies = 0;

                    // The nearest living player wins, with the last attacker counted 40 units
                    // closer. For example, a player at 100 loses to the last attacker at 130, who
                    // counts as 90.
                    for (int i = 0; i < liePlayers.Count; i++)
                    {
                        if (!liePlayers[i].Owner.xViewStats.bIsDead)
                        {
                            float fPlayerDir = Vector2.Distance(liePlayers[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);
                            if (fPlayerDir < 30)
                                iNearbies++;
                            if (xLastHitBy == liePlayers[i])
                                fPlayerDir = fPlayerDir - 40;
                            if (fPlayerDir < fShortestDir)
                            {
                                xTarget = liePlayers[i];
                                fShortestDir = fPlayerDir;
                            }
                        }

                    }

                    xPlayerLockedOnto = xTarget;
                    bReUpdate = true;
                }

                if (xPlayerLockedOnto != null)
                {
                    // Aims at the target's believed position rather than its current one.
                    Vector2 v2ShortestDir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);

                    // Blends 20% of the new direction into 80% of the old each frame, so turning
                    // is gradual. The result is not renormalised, so its length can drop below 1
                    // during a turn and the boss slows.
                    v2RandMoveDir = (v2ShortestDir + v2RandMoveDir * 4) / 5;

                    ((SoG.SlimeBoss)xOwner).xSpinnerAttackPhase.xStats.v2AttackDirectionOverride = v2RandMoveDir;

                    // Only on frames where the target was re-picked, the target player, position,
                    // spin frame and hit penalty are sent as instruction 7.
                    if (bReUpdate)
                        SendClientInstruction(7, ((SoG.PlayerEntity)xPlayerLockedOnto).byPlayerNumberOnServer, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iSpinCounter, iHitWithSpin);

                }
                UpdateSpinAnimation();
            }

            // Drift runs on every role and in every state while the direction is non-zero; during
            // the spin, fMovementSpeed sets the pace.
            if (v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
            }

            // Decisions wait until animations that cannot be cancelled by movement, such as
            // attacks, have finished.
            if (bInCombat && iNextHardUpdate <= 0)
            {
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    if (iMeriGoRoundLogic == 0) // new action.
                    {
                        // Clients never start a hop themselves; they stay in this state until
                        // instruction 0 arrives.
                        if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        {
                            
                            // Waits 30 frames of wind-up animation 1 before aiming the hop; this
                            // hop uses up one of iSubMeri.
                            iMeriGoRoundLogic = 1;
                            iNextHardUpdate = 30;

                            iSubMeri--;

                            xOwner.xRenderComponent.SwitchAnimation(1, SoG.Animation.CancelOptions.RestartIfPlaying);
                        }
                        return;
                    }
                    if (iMeriGoRoundLogic == 1) // jump.
                    {
                        if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        {
                            // Hops last 40 frames and reach at most 80 units. A target believed
                            // 200 units away gives a landing point 80 units along the line toward
                            // it.
                            int iFramesToLand = 40;
                            float fMaxHopDistance = 80;

                            // With no locked-on player, v2JumpTarget keeps its last value, and
                            // SetJumpArc turns a zero target into a hop in place.
                            if (xPlayerLockedOnto != null)
                            {
                                v2JumpTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);

                                float fLandsAt = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

                                if (fLandsAt > fMaxHopDistance) 
                                {
                                    v2JumpTarget = xOwner.xTransform.v2Pos + SoG.Utility.Normalize((xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos)) * fMaxHopDistance;
                                }
                            }
                            SetJumpArc(v2JumpTarget, 1, iFramesToLand);
                        }
                        return;
                    }
                    if (iMeriGoRoundLogic == 3) // after jump choose what happens next.
                    {
                        if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        {
                            // Chained hops remain: wait until the landing cloud event has set
                            // bSlowSlimeSpawned, then start the next hop at once.
                            if (iSubMeri > 0)
                            {
                                if (bSlowSlimeSpawned)
                                {
                                    iMeriGoRoundLogic = 0;
                                    iNextHardUpdate = 0;
                                    bSlowSlimeSpawned = false;
                                }
                                return;
                            }

                            // Spin test: HP fraction below fNextSpin and more than 1400 frames
                            // since the last spin. Each spin lowers the threshold by 0.25, or by
                            // 0.5 in mimic fights and for red rogue-like bosses. A plain green
                            // boss thus spins below 75%, 50% and 25% HP; a mimic boss starts at
                            // 0.5, drops to 0 and spins once.
                            if (!bHammerOnly && (xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP) < fNextSpin && iCounterAtLastSaw + 1400 < iCounter)
                            {
                                iCounterAtLastSaw = iCounter;
                                fNextSpin = fNextSpin - 0.25f;
                                if (bSpawnedByMimic || (enSlimeColor == Color.Red && SoG.CAS.GameMode == SoG.StateMaster.GameModes.RogueLike))
                                    fNextSpin = fNextSpin - 0.25f;

                                BeginSpin();
                            }
                            else
                            {
                                // If no action below returns early, this 10-frame wait holds until
                                // the common tail sets its own.
                                iNextHardUpdate = 10;

                                // Same target rule as during the spin: nearest living player, with
                                // the last attacker counted 40 units closer.
                                List<SoG.PlayerEntity> liePlayers = new List<SoG.PlayerEntity>();
                                foreach (SoG.PlayerView xPlayerView in SoG.Program.GetTheGame().dixPlayers.Values)
                                {
                                    liePlayers.Add(xPlayerView.xEntity);
                                }
                                float fShortestDir = 99999999;
                                SoG.PlayerEntity xTarget = null;
                                int iNearbies = 0;

                                for (int i = 0; i < liePlayers.Count; i++)
                                {
                                    if (!liePlayers[i].Owner.xViewStats.bIsDead)
                                    {
                                        float fPlayerDir = Vector2.Distance(liePlayers[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);
                                        if (fPlayerDir < 30)
                                            iNearbies++;
                                        if (xLastHitBy == liePlayers[i])
                                            fPlayerDir = fPlayerDir - 40;
                                        if (fPlayerDir < fShortestDir)
                                        {
                                            xTarget = liePlayers[i];
                                            fShortestDir = fPlayerDir;
                                        }
                                    }

                                }

                                xPlayerLockedOnto = xTarget;

                                if (xPlayerLockedOnto != null)
                                {
                                    float fTargetDistance = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
                                    // slimey time.
                                    if(!bHammerOnly && iCounterAtLastSlimeSpawn - fTargetDistance < iCounter - (700 - liePlayers.Count * 100))
                                    {
                                        iCounterAtLastSlimeSpawn = iCounter;
                                        // Animation 11 is played with a 100-frame wait; clients
                                        // mirror it through instruction 9.
                                        xOwner.xRenderComponent.SwitchAnimation(11, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                                        iNextHardUpdate = 100;
                                        SendClientInstruction(9);
                                        return;
                                    }
                                    else if (!bHammerOnly && iCounterAtLastSuperjump - fTargetDistance < iCounter - (800 - liePlayers.Count * 30) && SoG.Program.game._Enemy_GetEffectivePlayerNumber() >= 2)
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation(12, SoG.Animation.CancelOptions.RestartIfPlaying);

                                        // State 5 is advanced by the gated pass, starting after
                                        // the 10-frame wait set above.
                                        iMeriGoRoundLogic = 5;
                                        iTimeSinceJump = 0;
                                        fCurrentVerticalSpeed = 0;
                                        iCounterAtLastSuperjump = iCounter;
                                        // Only the server or single player reserves the landing
                                        // cloud ID; it travels in instruction 3.
                                        if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                                            iJumpLandDynamicID = SoG.DynamicEnvironment.iIDPool++;
                                        
                                        SendClientInstruction(3, iJumpLandDynamicID);
                                        return;
                                    }
                                    else if (fTargetDistance > 180)
                                    {
                                        // Far target: hop toward it again after waiting 230 minus
                                        // the shortest biased distance, e.g. 30 frames at 200.
                                        // Beyond 230 the wait is zero or negative, so the next hop
                                        // starts at once.
                                        iMeriGoRoundLogic = 0;
                                        iNextHardUpdate = (int)(230 - fShortestDir);

                                        if (enSlimeColor == Color.Red)
                                            iSubMeri = 3;
                                        else
                                            iSubMeri = 1;
                                        return;
                                    }
                                    else
                                    {
                                        Vector2 v2Rurp = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                        // Within 80 units, a hammer strike is tried once its
                                        // cooldown of 600 - 100 * difficulty modifier frames has
                                        // passed, or at any time for bHammerOnly.
                                        if (fTargetDistance <= 80)
                                        {
                                            if (bHammerOnly || iCounterAtLastHammer < iCounter - (600 - SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier() * 100))
                                            {
                                                // Direction code when the target is within 30 on X
                                                // and closer than 43: 0 if its Y is smaller, 2 if
                                                // larger. When it is within 20 on Y and more than 40
                                                // away on X: 3 if its X is smaller, 1 if larger.
                                                // Otherwise the code is 5, which makes no strike.
                                                byte byWhich = 5;
                                                if (SoG.Utility.IsWithinRange(xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X - 30, xOwner.xTransform.v2Pos.X + 30) && fTargetDistance < 43)
                                                {
                                                    if (xPlayerLockedOnto.GetBelievedPosition(0.4f).Y < xOwner.xTransform.v2Pos.Y)
                                                        byWhich = 0;
                                                    else
                                                        byWhich = 2;
                                                }
                                                else if (SoG.Utility.IsWithinRange(xPlayerLockedOnto.GetBelievedPosition(0.4f).Y, xOwner.xTransform.v2Pos.Y - 20, xOwner.xTransform.v2Pos.Y + 20) && MathHelper.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) > 40)
                                                {
                                                    if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X < xOwner.xTransform.v2Pos.X)
                                                        byWhich = 3;
                                                    else
                                                        byWhich = 1;
                                                }

                                                if (byWhich == 1 || byWhich == 3 || ((byWhich == 2 || byWhich == 0) && fTargetDistance <= 43))
                                                {
                                                    // Attack animations 4 to 7 match directions 0 to 3.
                                                    // The hammer cloud ID is reserved here and sent with
                                                    // the direction in instruction 8; HammeSlimeEffect
                                                    // uses it later.
                                                    SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(byWhich + 4));

                                                    iNextHardUpdate = 120;
                                                    iCounterAtLastHammer = iCounter;

                                                    iHammerSlimeDynamicID = SoG.DynamicEnvironment.iIDPool++;
                                                    SendClientInstruction(8, iHammerSlimeDynamicID, byWhich);
                                                    return;

                                                }
                                            }
                                            iMeriGoRoundLogic = 0;
                                            iNextHardUpdate = 10;
                                        }
                                    }
                                }

                                // Common tail when no action was taken, e.g. no target, a
                                // mid-range target, or no hammer available. Hop again: once for
                                // green, three times for red, five times for red above base
                                // difficulty 1 outside mimic fights.
                                iMeriGoRoundLogic = 0;
                                iNextHardUpdate = 10;
                                iSubMeri = 1;
                                bSlowSlimeSpawned = false;

                                if (enSlimeColor == Color.Red)
                                {
                                    iSubMeri = 3;


                                    if (SoG.GameSessionData.iBaseDifficulty > 1 && !bSpawnedByMimic) 
                                        iSubMeri = 5;
                                }
                                return;
                            }
                        }
                    }
                    // The spin is driven every frame above, so the pass has nothing to do.
                    if (iMeriGoRoundLogic == 4)
                    {
                        return;
                    }
                    // Superjump: 56 frames on the ground, then launch at speed 3 with flying
                    // collision. The rise decays by 0.9 per frame. At frame 90 the boss falls at
                    // 1.5 and speeds up by 1.1 per frame until the offset passes ground level.
                    // Clients run this too after instruction 3.
                    if (iMeriGoRoundLogic == 5)
                    {
                        iTimeSinceJump++;
                        if (iTimeSinceJump == 56)
                        {
                            fCurrentVerticalSpeed = 3;
                            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.Flying);
                        }
                        else if (iTimeSinceJump == 90)
                        {
                            fCurrentVerticalSpeed = -1.5f;
                        }
                        else if (iTimeSinceJump > 90)
                        {
                            fCurrentVerticalSpeed *= 1.1f;
                        }
                        else if (iTimeSinceJump > 56)
                        {
                            fCurrentVerticalSpeed *= 0.9f;
                        }
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y += -fCurrentVerticalSpeed;
                        // Landing: ground collision returns, slam attack 14 plays, and the next
                        // hop series starts after 90 frames, or 40 frames with three hops for red.
                        if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                        {
                            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.NonFlying);
                            xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                            SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 14);

                            iMeriGoRoundLogic = 0;
                            iSubMeri = 1;
                            iNextHardUpdate = 90;

                            if (enSlimeColor == Color.Red)
                            {
                                iSubMeri = 3;
                                iNextHardUpdate = 40;
                            }

                            SoG.Program.GetTheGame().xCamera.SetShake(50);
                            LandSlimeEffect();
                            // The server or single player drops prison slime balls. Five land at
                            // random points in the home rectangle, or within the rogue-like room
                            // bounds, and one lands on each player.
                            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                            {

                                for (int i = 0, iTarget = 5; i < iTarget; i++) // spawn steady trickling slimes.
                                {

                                    if (SoG.CAS.GameMode != SoG.StateMaster.GameModes.RogueLike)
                                    {
                                        Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(recHomeRectangle, SoG.CAS.RandomInLogic);
                                        ushort iDE = SoG.DynamicEnvironment.iIDPool++;
                                        CreatePrisonSlimeBall(v2Pos, iDE);
                                    }
                                    else
                                    {
                                        // Random point inside the current rogue-like room's
                                        // bounds.
                                        Vector2 v2NewTarget = new Vector2(SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Left + SoG.Program.GetTheGame().randomInLogic.Next(SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Width), SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Top + SoG.Program.GetTheGame().randomInLogic.Next(SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Height));
                                        ushort iDE = SoG.DynamicEnvironment.iIDPool++;
                                        CreatePrisonSlimeBall(v2NewTarget, iDE);
                                    }
                                }

                                foreach (SoG.PlayerView xPlayerView in SoG.Program.GetTheGame().dixPlayers.Values)
                                {
                                    Vector2 v2Pos = xPlayerView.xEntity.xTransform.v2Pos;
                                    ushort iDE = SoG.DynamicEnvironment.iIDPool++;
                                    CreatePrisonSlimeBall(v2Pos, iDE);
                                }
                            }
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the prison rain object at the boss with the given ID and sends it toward v2Pos.
        /// On the server, clients get instruction 6 and run this same method with the same ID. Off
        /// clients, the shared ID pool advances once more here, on top of the increment callers use
        /// to pick iID.
        /// </summary>
        public void CreatePrisonSlimeBall(Vector2 v2Pos, ushort iID)
        {
            SoG.DynamicEnvironmentCodex.ObjectTypes enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimePrisonRain;
            if (enSlimeColor == Color.Red)
                enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimePrisonRain_Red;
            SoG.PapaSlimePrisonRain xDE = (SoG.PapaSlimePrisonRain)SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(iID, enTargetType, xOwner.xTransform.v2Pos, 0, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
            xDE.SetTarget(v2Pos);
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                SoG.DynamicEnvironment.iIDPool++;
            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                SendClientInstruction(6, v2Pos.X, v2Pos.Y, iID);
            
        }

        /// <summary>
        /// One frame of a hop: the sprite's vertical offset follows fCurrentVerticalSpeed while the
        /// ground position moves linearly from origin to target. For a 40-frame hop, the rise
        /// decays for 16 frames and hangs until frame 22. It then falls from 0.2, growing 1.2 times
        /// per frame, and landing attack 3 starts at frame 32.
        /// </summary>
        public void MoveInJump()
        {
            //jumpety jump.

            if (iTimeSinceJump < 16)
            {
                fCurrentVerticalSpeed *= 0.95f;
            }
            if (iTimeSinceJump == 16)
            {
                fCurrentVerticalSpeed = 0;
            }
            if (iTimeSinceJump == iFramesInTheAir - 18)
            {
                fCurrentVerticalSpeed = -0.2f;
            }
            else if (iTimeSinceJump > iFramesInTheAir - 18)
            {
                fCurrentVerticalSpeed *= 1.2f;
                if (iTimeSinceJump == iFramesInTheAir - 8)
                {
                    // Clients only switch to animation 3; other roles enter it through
                    // _Enemy_EnterAttackAnimation.
                    if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                        xOwner.xRenderComponent.SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    else
                        SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 3);

                }
            }
            xOwner.xRenderComponent.v2OffsetRenderPos.Y += -fCurrentVerticalSpeed;
            if (iTimeSinceJump <= iFramesInTheAir)
            {
                // Frame 10 of a 40-frame hop puts the boss a quarter of the way along.
                float fJumpedProgress = iTimeSinceJump / (float)iFramesInTheAir;
                xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2JumpTarget, fJumpedProgress);
            }
            else // Should land next frame
            {

                // One frame past the hop length: stop drifting and go to state 3. Wait 60 frames,
                // or none while chained hops remain.
                v2RandMoveDir = Vector2.Zero;
                iMeriGoRoundLogic = 3;
                iNextHardUpdate = 60;
                if (iSubMeri > 0)
                    iNextHardUpdate = 0;

                xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.NonFlying);

                SoG.Program.GetTheGame().xCamera.SetShake(40);

                LandSlimeEffect();
            }

            // After frame 20 the sprite is clamped so it never sinks below ground level.
            if (iTimeSinceJump > 20)
            {
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                {
                    fCurrentVerticalSpeed = 0;
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                }
            }

            iTimeSinceJump++;
        }

        /// <summary>
        /// Starts a hop on any role. A zero target becomes a hop in place, and iNextHardUpdate is
        /// set to the hop length so no decision runs in the air. Off clients a landing cloud ID is
        /// reserved. The server then sends every parameter as instruction 0, which clients feed
        /// back into this method.
        /// </summary>
        public void SetJumpArc(Vector2 v2Target, float fVerticalSpeedFactor, int iFramesInAir)
        {
            // For the green boss outside mimic fights, the game-over hint list is replaced with
            // the boss's own hints.
            if (enSlimeColor == 0 && !bSpawnedByMimic)
            {
                SoG.Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                SoG.Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBGigaSlime01");
                SoG.Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBGigaSlime02");
                SoG.Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBGigaSlime03");
            }
            v2JumpTarget = v2Target;
            v2JumpOrigin = xOwner.xTransform.v2Pos;
            if (v2JumpTarget == Vector2.Zero)
                v2JumpTarget = v2JumpOrigin;

            this.fVerticalSpeedFactor = fVerticalSpeedFactor;
            iFramesInTheAir = iFramesInAir;
            iMeriGoRoundLogic = 2;
            iNextHardUpdate = iFramesInAir;
            iTimeSinceJump = 0;

            fCurrentVerticalSpeed = 3;

            xOwner.xRenderComponent.SwitchAnimation(2, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.Flying);

            if( SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                iJumpLandDynamicID = SoG.DynamicEnvironment.iIDPool++;

            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(0, fVerticalSpeedFactor, iFramesInAir, v2JumpOrigin.X, v2JumpOrigin.Y, v2JumpTarget.X, v2JumpTarget.Y, iJumpLandDynamicID);
            }

        }

        /// <summary>
        /// Enters the spin on any role; clients enter it through instruction 1. Movement speed is
        /// zeroed so UpdateSpinAnimation can ramp it up. iNextHardUpdate is pushed to 10000, and
        /// the spin's end sets it back.
        /// </summary>
        public void BeginSpin()
        {
            if (enSlimeColor == 0 && !bSpawnedByMimic)
            {
                SoG.Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                SoG.Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBGigaSlime04");
            }
            iMeriGoRoundLogic = 4;
            iSpinCounter = 0;
            iNextHardUpdate = 10000;

            xOwner.xRenderComponent.SwitchAnimation(8, SoG.Animation.CancelOptions.RestartIfPlaying);

            xOwner.xBaseStats.fMovementSpeed = 0;
            xOwner.bSyncAnimationWithServer = false;

            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(1);
            }

        }

        /// <summary>
        /// Advances the spin only while animation 9 is active, over 400 frames. Frames 1 to 59
        /// speed up the animation, and the attack is registered at frame 30. Movement then ramps to
        /// 2 by frame 160. The wind-down runs from frame 281, the attack is removed at 380, and the
        /// spin ends once frame 2 renders after 400.
        /// </summary>
        public void UpdateSpinAnimation()
        {
            if (xOwner.xRenderComponent.iActiveAnimation == 9)
            {
                float fTimeModulus = 2;
                int iTargetFrames = 400;
                iSpinCounter++;
                // Frames 61 to 339, off clients: every 30th frame clears the hit list so the same
                // player can be hit again, and every other 10th frame leaves a slow-slime trail
                // cloud.
                if (iSpinCounter > 60 && iSpinCounter < iTargetFrames - 60 && SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    if (iSpinCounter % 30 == 0)
                    {
                        ((SoG.SlimeBoss)xOwner).xSpinnerAttackPhase.lxHitEntities.Clear();
                    }
                    else if (iSpinCounter % 10 == 0)
                    {
                        SoG.DynamicEnvironmentCodex.ObjectTypes enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeSpintrail;


                        if (enSlimeColor == Color.Red)
                            enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeSpintrail_Red;

                        SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(enTargetType, xOwner.xTransform.v2Pos);
                    }
                }

                if (iSpinCounter < 60)
                {

                    xOwner.xBaseStats.fMovementSpeed = 0;
                    // Time warp rises from 0.5 to nearly 2.5; frame 30 gives 1.5.
                    xOwner.xRenderComponent.fAnimationTimeWarp = (iSpinCounter / 60f) * fTimeModulus + 0.5f;

                    // Damage is 25 plus the boss's attack stat.
                    if (iSpinCounter == 30 && SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        ((SoG.SlimeBoss)xOwner).xSpinnerAttackPhase.xStats.iBaseDamage = 25 + xOwner.xBaseStats.iATK;
                        ((SoG.SlimeBoss)xOwner).xSpinnerAttackPhase.RegisterCurrent();
                        ((SoG.SlimeBoss)xOwner).xSpinnerAttackPhase.lxHitEntities.Clear();
                    }
                }
                else if (iSpinCounter > iTargetFrames - 120) // deactivate, slow down movement.
                {
                    // Frame 380 removes the attack.
                    if (iSpinCounter == iTargetFrames - 20)
                        ((SoG.SlimeBoss)xOwner).xSpinnerAttackPhase.UnregisterCurrent();

                    if (iSpinCounter < iTargetFrames)
                    {
                        // Movement and animation taper over the last 120 frames, and the lower of
                        // the taper and the hit cap is used. Frame 340 gives movement 1 and time
                        // warp 1.5.
                        xOwner.xRenderComponent.fAnimationTimeWarp = (iTargetFrames - iSpinCounter) / 120F * fTimeModulus + 0.5f;
                        if (iHitWithSpin > 0 && (2 - (iHitWithSpin / (float)120F) * 1.8f) < ((iTargetFrames - iSpinCounter) / 120F * 2))
                            xOwner.xBaseStats.fMovementSpeed = 2 - (iHitWithSpin / (float)120F) * 1.8f;
                        else
                            xOwner.xBaseStats.fMovementSpeed = (iTargetFrames - iSpinCounter) / 120F * 2;
                    }
                    else
                    {
                        xOwner.xRenderComponent.fAnimationTimeWarp = 0.5f;
                        // Ends on rendered frame 2: hop again after 120 frames, or 70 frames with
                        // three hops for red. Drift and hit penalty are reset.
                        if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 2)
                        {


                            iMeriGoRoundLogic = 0;
                            iNextHardUpdate = 120;
                            iSubMeri = 1;

                            if (enSlimeColor == Color.Red)
                            {
                                iNextHardUpdate = 70;
                                iSubMeri = 3;
                            }
                            xOwner.xRenderComponent.SwitchAnimation(10, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                            xOwner.xBaseStats.fMovementSpeed = 2;
                            v2RandMoveDir = Vector2.Zero;
                            iHitWithSpin = 0;
                        }
                    }
                }
                else
                {
                    // Mid spin, speed ramps as (frame - 30) / 130 * 2, giving 1 at frame 95,
                    // capped by the hit penalty. Once the ramp ends or the cap binds, the capped
                    // value is used and the penalty counts down by one per frame.
                    if (iSpinCounter < 160 && ((iSpinCounter - 30) / 130F * 2) < 2 - (iHitWithSpin / (float)120F) * 1.8f)
                        xOwner.xBaseStats.fMovementSpeed = (iSpinCounter - 30) / 130F * 2;
                    else
                    {
                        xOwner.xBaseStats.fMovementSpeed = 2 - (iHitWithSpin / (float)120F) * 1.8f;

                        if (iHitWithSpin > 0)
                            iHitWithSpin--;
                    }
                }
            }
        }

        /// <summary>
        /// Remembers the attacking player for the targeting bias; it is null if the attacker is not
        /// a player. Shows a slime splash at the impact point and sends it to clients as
        /// instruction 4.
        /// </summary>
        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            xLastHitBy = xAtPhase.xOwner as SoG.PlayerEntity;

            Vector2 v2Loc = xAtColData.v2PointOfImpact;
            AddHitEffect(v2Loc);

            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(4, v2Loc.X, v2Loc.Y);
            }
        }

        /// <summary>
        /// A hit landed by the spin slows it through iHitWithSpin. Clients get instruction 2, which
        /// does the same only if they are spinning too.
        /// </summary>
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            base.OnAttackHit(xAtColData, xBaseStats);
            if (iMeriGoRoundLogic == 4)
            {
                iHitWithSpin = 120;
                SendClientInstruction(2);
            }
        }

        public override void OnMovementCollision(SoG.CollisionData xCollisionData)
        {
            base.OnMovementCollision(xCollisionData);
        }

        /// <summary>
        /// Reacts to events embedded in the boss's animations; the first event value picks the
        /// action.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0) // create throwable.
            {
                SoG.SortedAnimated.SortedAnimatedEffects enToUse = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeSpawnBall;
                if (enSlimeColor == Color.Red)
                    enToUse = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeSpawnBall_Red;
                // A ball effect rises from 70 units above the boss. Off clients the rain timer
                // starts, and the rain itself spawns later from OnUpdate.
                SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(2, -70), enToUse, new Vector2(0, -10), 100));

                if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    iSlimeRainInc = 1;
                }
            }
            else if(xIns.xEvent.afAlterableValues[0] == 1)
            {
                LandSlimeEffect();
            }
            else if(xIns.xEvent.afAlterableValues[0] == 2)
            {
                HammeSlimeEffect((byte)xIns.xEvent.afAlterableValues[1]);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Events 3 and 4 turn bUltimateGuard on and off around parts of an animation.
                xOwner.xBaseStats.bUltimateGuard = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                xOwner.xBaseStats.bUltimateGuard = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                SoG.DynamicEnvironmentCodex.ObjectTypes enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeLarge;


                if (enSlimeColor == Color.Red)
                    enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeLarge_Red;

                // The cloud uses iJumpLandDynamicID, reserved at the hop or superjump start and
                // shared through instruction 0 or 3. The codex's client creation flag is cleared
                // for this call only.
                SoG.DynamicEnvironmentCodex.bClientCreationEnabled = false;
                SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(iJumpLandDynamicID, enTargetType, xOwner.xTransform.v2Pos, 0, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                bSlowSlimeSpawned = true;
                SoG.DynamicEnvironmentCodex.bClientCreationEnabled = true;
            }
        }

        /// <summary>
        /// Client side of the numbered instructions: 0 hop, 1 spin, 2 spin hit, 3 superjump, 4 hit
        /// splash, 5 rain spawn, 6 prison ball, 7 spin sync, 8 hammer, 9 slime spawn animation.
        /// Parameter positions match the SendClientInstruction calls.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {

                // Snaps to the server's origin before SetJumpArc reads the current position as the
                // hop origin.
                v2JumpOrigin = new Vector2(afParams[2], afParams[3]);
                xOwner.xTransform.SetBoth(v2JumpOrigin);

                // On a client, SetJumpArc leaves this ID alone, so the server's value stands.
                iJumpLandDynamicID = (ushort)afParams[6];

                SetJumpArc(new Vector2(afParams[4], afParams[5]), afParams[0], (int)afParams[1]);


                // Catches up 90% of the network delay: 10 delay frames give 9 frames of doubled
                // updates in OnClientUpdate.
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.9f);
            }
            else if (byInstructionID == 1)
            {
                BeginSpin();
            }
            else if (byInstructionID == 2)
            {
                if (iMeriGoRoundLogic == 4)
                {
                    iHitWithSpin = 120;
                }
            }
            else if (byInstructionID == 3)
            {
                iMeriGoRoundLogic = 5;
                iTimeSinceJump = 0;
                fCurrentVerticalSpeed = 0;
                xOwner.xRenderComponent.SwitchAnimation(12, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                iJumpLandDynamicID = (ushort)afParams[0];

                // Same catch-up for the superjump.
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.9f);
            }
            else if (byInstructionID == 4)
            {
                AddHitEffect(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 5)
            {
                SoG.DynamicEnvironmentCodex.ObjectTypes enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimeRain;


                if (enSlimeColor == Color.Red)
                    enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimeRain_Red;

               ushort iID = (ushort)afParams[2];
                SoG.Program.game._EntityMaster_AddDynamicEnvironment(iID, enTargetType, new Vector2(afParams[0], afParams[1]), 0, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
            }
            else if (byInstructionID == 6)
            {
                CreatePrisonSlimeBall(new Vector2(afParams[0], afParams[1]), (ushort)afParams[2]);
            }
            else if (byInstructionID == 7)
            {
                // Spin sync applies only if the client is already spinning.
                if (iMeriGoRoundLogic == 4)
                {
                    Vector2 v2OriPos = xOwner.xTransform.v2Pos;
                    byte byWhat = (byte)afParams[0];
                    Vector2 v2Target = new Vector2(afParams[1], afParams[2]);
                    int iCount = (int)afParams[3];

                    iHitWithSpin = (int)afParams[4];
                    
                    SoG.PlayerView xView = SoG.Program.game._Player_GetPlayerViewByNumber(byWhat, true);
                    if (xView != null)
                    {

                        iSpinCounter = iCount;
                        xOwner.xTransform.SetBoth(v2Target);
                        xPlayerLockedOnto = xView.xEntity;
                        // Replays OnUpdate from the server's state for 80% of the delay frames, 8
                        // for a 10-frame delay. The boss is then placed halfway between the
                        // client's old spot and the simulated one to soften the correction.
                        for (int i = 0; i < (int)(SoG.CAS.ClientDelayInFrames * 0.8f); i++)
                            OnUpdate();
                        xOwner.xTransform.SetBoth(Vector2.Lerp(v2OriPos, xOwner.xTransform.v2Pos, 0.5f));
                    }

                }
            }
            else if (byInstructionID == 8)
            {
                iHammerSlimeDynamicID = (ushort)afParams[0];
                byte byWhich = (byte)afParams[1];


                iNextHardUpdate = 120;

                SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(byWhich + 4));
                // The hammer catches up the full delay.
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 1f);
            }
            else if (byInstructionID == 9)
            {
                xOwner.xRenderComponent.SwitchAnimation(11, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                iNextHardUpdate = 100;
            }
        }

        public override void OnClientUpdate()
        {
            // While catching up, the client runs two updates per frame. The bInCatchUpUpdate flag stops the
            // nested call from recursing further.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                OnClientUpdate();
                // Advances the animation one extra step so it keeps pace with the doubled logic.
                xOwner.xRenderComponent.Update();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
            OnUpdate();
        }

        /// <summary>
        /// Splash of slime particles around the boss's base. Each listed point is a spawn spot
        /// thrown outward from the centre (52, 75). Randomness comes from randomInVisual, leaving
        /// randomInLogic untouched.
        /// </summary>
        public void LandSlimeEffect()
        {
            Random knark = SoG.Program.GetTheGame().randomInVisual;
            Vector2 v2TrueMid = -new Vector2(52, 80);
            Vector2 v2RealOrigin = new Vector2(52, 75);

            // Point (11, 78) spawns at the boss plus (-41, -2) and moves along (-41, 3)
            // normalised, to the left.
            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(11, 78));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(20, 82));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(33, 83));
            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(33, 83));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(40, 84));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(49, 84));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(58, 85));
            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(64, 85));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(72, 83));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(77, 83));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(85, 81));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(90, 79));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(96, 77));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(91, 71));
            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(80, 67));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(13, 70));

            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(18, 68));
            _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(24, 68));
        }
        
        /// <summary>
        /// Splash and slow-slime cloud for a hammer strike in direction byDir. The cloud uses
        /// iHammerSlimeDynamicID so server and clients share its ID, and client creation is
        /// disabled around the calls. Cloud offsets from the boss: 0 gives (0, -4), 1 (65, 4), 2
        /// (1, 18), 3 (-61, 4).
        /// </summary>
        private void HammeSlimeEffect(byte byDir)
        {
            Random knark = SoG.Program.GetTheGame().randomInVisual;

            SoG.DynamicEnvironmentCodex.bClientCreationEnabled = false;

            // Direction 0 places only the cloud, with no particles.
            if (byDir == 0)
            {
                Vector2 v2TrueMid = -new Vector2(48, 87);
                Vector2 v2RealOrigin = new Vector2(48, 83);

                SoG.DynamicEnvironmentCodex.ObjectTypes enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium;


                if (enSlimeColor == Color.Red)
                    enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium_Red;

                SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(iHammerSlimeDynamicID, enTargetType, xOwner.xTransform.v2Pos + v2TrueMid + v2RealOrigin, 0, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
            }
            else if (byDir == 1)
            {
                Vector2 v2TrueMid = -new Vector2(85, 105);
                Vector2 v2RealOrigin = new Vector2(150, 109);

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(131, 109));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(135, 109));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(138, 110));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(141, 110));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(142, 111));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(144, 111));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(146, 111));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(148, 113));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(152, 112));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(156, 111));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(160, 110));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(163, 110));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(165, 109));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(165, 107));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(162, 106));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(134, 106));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(132, 107));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(130, 108));

                SoG.DynamicEnvironmentCodex.ObjectTypes enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium;


                if (enSlimeColor == Color.Red)
                    enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium_Red;

                SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(iHammerSlimeDynamicID, enTargetType, xOwner.xTransform.v2Pos + v2TrueMid + v2RealOrigin, 0, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
            }
            else if (byDir == 2)
            {
                Vector2 v2TrueMid = -new Vector2(49, 102);
                Vector2 v2RealOrigin = new Vector2(50, 120);

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(29, 120));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(28, 118));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(29, 117));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(31, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(35, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(38, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(42, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(47, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(51, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(55, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(59, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(63, 121));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(67, 121));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(70, 119));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(66, 116));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(33, 116));


                SoG.DynamicEnvironmentCodex.ObjectTypes enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium;


                if (enSlimeColor == Color.Red)
                    enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium_Red;

                SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(iHammerSlimeDynamicID, enTargetType, xOwner.xTransform.v2Pos + v2TrueMid + v2RealOrigin, 0, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
            }
            else if (byDir == 3)
            {
                Vector2 v2TrueMid = -new Vector2(86, 105);
                Vector2 v2RealOrigin = new Vector2(25, 109);

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(7, 109));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(9, 110));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(12,110));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(15, 110));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(18, 111));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(21, 111));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(24, 112));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(27, 113));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(30, 113));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(34, 112));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(37, 111));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(41, 110));

                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(42, 109));
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(8, 108));

 
                _LolSlimeEffe(knark, v2TrueMid, v2RealOrigin, new Vector2(7, 109));

                SoG.DynamicEnvironmentCodex.ObjectTypes enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium;


                if (enSlimeColor == Color.Red)
                    enTargetType = SoG.DynamicEnvironmentCodex.ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium_Red;

                SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(iHammerSlimeDynamicID, enTargetType, xOwner.xTransform.v2Pos + v2TrueMid + v2RealOrigin, 0, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
            }
            SoG.DynamicEnvironmentCodex.bClientCreationEnabled = true;
        }
        /// <summary>
        /// One particle, placed at the boss plus v2Of plus v2Mod and moving away from v2TruMid
        /// through v2Mod at speed 1 to 2. One random value sets both its lifetime of 35 to 59
        /// frames and its animation warp of 0.7 to 1.3.
        /// </summary>
        private void _LolSlimeEffe(Random knark, Microsoft.Xna.Framework.Vector2 v2Of, Microsoft.Xna.Framework.Vector2 v2TruMid, Microsoft.Xna.Framework.Vector2 v2Mod)
        {
            Vector2 v2BlatPos = v2Of + v2Mod;
            Vector2 dir = Vector2.Normalize(v2Mod - v2TruMid);
            float fRan = (float)knark.NextDouble();

            SoG.SortedAnimated.SortedAnimatedEffects enToUse = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle;
            if (enSlimeColor == Color.Red)
                enToUse = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle;

            SoG.SortedAnimated xVFX = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2BlatPos, enToUse, dir * (1 + (float)knark.NextDouble()), 35 + (int)(25 * fRan), 25, 0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
            // Adds the boss's virtual height so particles draw at the boss's height.
            xVFX.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            ((SoG.AnimatedRenderComponent)xVFX.xRenderComponent).fAnimationTimeWarp = 0.7f + (fRan * 0.6f);
        }

        /// <summary>
        /// Replaces the default death: Kill handles visuals and colliders, then loot drops if the
        /// owner allows it.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            Kill();

            if (xOwner.bDropsAnyLoot)
                SoG.Program.game._Enemy_DropLoot(xOwner);
        }

        /// <summary>
        /// Max HP scales by 0.25 + 0.75 per player: 1 player gives 1x, 2 players 1.75x, 4 players
        /// 3.25x. HP is then refilled.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.25f + 0.75f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        /// <summary>
        /// Cuts a running spin short. The attack is registered from frame 30 to 379, so it is
        /// removed only in that window. Jumping to frame 400 lets UpdateSpinAnimation finish the
        /// spin.
        /// </summary>
        public override void OnPlayerGameover()
        {
            if (iMeriGoRoundLogic == 4 && iSpinCounter < 400)
            {
                if (iSpinCounter >= 30 && iSpinCounter < 380)
                    ((SoG.SlimeBoss)xOwner).xSpinnerAttackPhase.UnregisterCurrent();
                iSpinCounter = 400;
            }
        }

        /// <summary>
        /// Two death paths. Mimic and hammer-only bosses vanish with a ghost image and explosions.
        /// Otherwise the boss plays death animation 15 raised by 1000 virtual height, and two named
        /// NPCs are moved to it. Both paths stop collisions, deactivate the behaviour and cancel
        /// any attack.
        /// </summary>
        public void Kill()
        {
            xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;

            if (bSpawnedByMimic || bHammerOnly)
            {
                SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.01f, 1, 0));

                xOwner.bToBeDestroyed = true;

                SoG.Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();


                // Explosions fill a 78 by 64 rectangle centred on the boss's X with its bottom
                // edge at the boss's Y.
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.CreateContinuousEffectsWithinArea(SoG.SortedAnimated.SortedAnimatedEffects.ExplosionGreen,
                    new Microsoft.Xna.Framework.Rectangle((int)xOwner.xTransform.v2Pos.X - 39, (int)xOwner.xTransform.v2Pos.Y - 64, 78, 64), 5, 95, 1, 120), true);
            }
            else
            {
                // The boss, every player and any wind cloud spell are each raised by 1000 virtual
                // height for the death scene.
                xOwner.xRenderComponent.fVirtualHeight += 1000;

                foreach (SoG.PlayerView xPlayerView in SoG.Program.GetTheGame().dixPlayers.Values)
                {
                    xPlayerView.xEntity.xRenderComponent.fVirtualHeight += 1000;
                }

                foreach (SoG.ISpellInstance xSpell in SoG.Program.GetTheGame().xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (xSpell.enType == SoG.SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                    {
                        xSpell.xRenderComponent.fVirtualHeight += 1000;
                    }
                }
                // The GuestOrSign03 entity is placed at the boss and GuestOrSign04 40 units above
                // it.
                SoG.Program.GetTheGame().xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign03].xTransform.v2Pos = xOwner.xTransform.v2Pos;
                SoG.Program.GetTheGame().xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign04].xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -40);


                xOwner.xRenderComponent.SwitchAnimation(15, SoG.Animation.CancelOptions.RestartIfPlaying);
            }
            ((SoG.SlimeBoss)xOwner).xShadowSlaveRenderComp.Unregister();
            SoG.Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(xOwner.xCollisionComponent.xMovementCollider);
            SoG.Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(xOwner.xCollisionComponent.xMovementCollider);
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            // Clearing bActive makes OnUpdate return at once from now on.
            bActive = false;
            xOwner.xAttackPhase.CancelPhase();
        }

        /// <summary>
        /// Six slime particles scattered in random directions from the impact point, skipped when
        /// effects are off. Speed is 0.5 to 2.5, lifetime 35 to 59 frames, and animation warp 0.7
        /// to 1.3.
        /// </summary>
        public void AddHitEffect(Vector2 v2MidPoint)
        {
            if (!SoG.Program.GetTheGame().bEffectsOn)
                return;

            Random knark = SoG.Program.GetTheGame().randomInVisual;

            Vector2 v2Loc = v2MidPoint;


            for (int i = 0; i < 6; i++)
            {
                Vector2 dir = new Vector2(-1 + (float)knark.NextDouble() * 2, -1 + (float)knark.NextDouble() * 2);
                // Keeps Normalize from receiving a zero vector.
                if (dir == Vector2.Zero)
                    dir = new Vector2(1, 0);
                dir.Normalize();

                float fRan = (float)knark.NextDouble();

                SoG.SortedAnimated.SortedAnimatedEffects enToUse = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle;
                if (enSlimeColor == Color.Red)
                    enToUse = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle;

                SoG.SortedAnimated xVFX = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Loc, enToUse, dir * (0.5f + (float)SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fRan), 25, 0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xVFX.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                ((SoG.AnimatedRenderComponent)xVFX.xRenderComponent).fAnimationTimeWarp = 0.7f + (fRan * 0.6f);
            }
        }
    }
}
