/*
 * Drives a mushroom enemy through a mode machine kept in iMeriGoRound. The modes are: pick a
 * target, wander, jump-attack a locked player, hop after being hit, and a cycling blown-up mode.
 * OnUpdate runs one step whenever iNextHardUpdate has run out and the current animation can be
 * cancelled. OnAnimationCallback clears that timer or spawns a ring of mushroom growth. Speed and
 * death changes are sent to clients as byte instructions, and InstructionsFromServer replays them
 * there. A separate catch-mode branch walks the shroom beside a bait actor and skips the normal AI
 * for that tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace Behaviours
{
    public class ShroomAI_OLD : EnemyBehaviour
    {
        /// <summary>
        /// Byte IDs passed to SendClientInstruction and dispatched in InstructionsFromServer.
        /// </summary>
        public enum InstCatalogue : byte
        {
            Shroom_HitEffect,
            Shroom_SwitchToDeath,
            Shroom_SwitchToQuick,
            Shroom_SwitchToSlow,
            Shroom_UpdateServerPositions
        }

        /// <summary>
        /// Tick count used only to resend the current speed state to clients every 30 updates.
        /// </summary>
        int iCounter = 0;
        /// <summary>
        /// Gates the next AI decision: Move only runs while it is positive, and a new mode step
        /// only happens once it is zero or below. Outside catch mode it is not decremented here; an
        /// animation event with value 0 clears it.
        /// </summary>
        int iNextHardUpdate = 0;
        /// <summary>
        /// Current AI mode: 0 picks a target, 1 wanders, 2 chases with attack jumps, 3 hops after a
        /// hit, 100 cycles blown-up animations.
        /// </summary>
        int iMeriGoRound = 0;
        /// <summary>
        /// Steps left in modes 1 and 3; when it reaches zero or below, the mode returns to 0.
        /// </summary>
        int iSubMeri = 0;
        /// <summary>
        /// Targets farther than this are ignored in mode 0 and dropped in mode 2.
        /// </summary>
        public float fFurthestAllowedDistance = 140.0f;
        float fAttackDistance = 30;
        Item xItemLockedOnto = null;
        bool bInited = false;
        public int iMaxAggroJumps = 5;
        public int iCurrentAggroJumps = 0;

        bool bTotallyMad = false;
        public bool bIsFast;
        /// <summary>
        /// Unit direction (or a shorter vector in catch mode) applied each tick by Move; zero means
        /// standing still.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        public ShroomAI_OLD(Enemy xEnemy) : base()
        {
            xOwner = xEnemy;
            // In roguelike mode the shroom notices and keeps chasing players up to 1000 units away
            // instead of 140.
            if(Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 1000;
            }
        }

        public override void MakeAgressive()
        {
            fFurthestAllowedDistance = 1000;
        }

        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
            // Resetting the mode to 0 keeps modes 2 and 3 from reading the removed actor on the
            // next decision.
            if(xPlayerLockedOnto == xActor)
            {
                xPlayerLockedOnto = null;
                iMeriGoRound = 0;
            }
        }

        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if(afValues.Length >= 1)
            {
                // A first spawn value of exactly 1 starts the shroom in its death animation.
                if(afValues[0] == 1) //Spawned as dead
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(Enemy.AnimationCatalogue.Shroom_SwitchToDeathAnim));
                }
            }
        }

        public override void ToBeCaught()
        {
            // Shows an exclamation emote that follows the shroom's transform, 20 units above it,
            // then switches to the fast speed.
            IEffect xEff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xEff.xRenderComponent.xTransform = xOwner.xTransform;
            xEff.xRenderComponent.v2OffsetRenderPos.Y = -20;
            BeQuick();
        }
        public override void EndCatch()
        { }

        public void Move(Vector2 v2MoveDir)
        {
            // Displacement happens only during animations with ID 7 or lower and while the
            // rendered frame is between 1 and 5, so the shroom moves in hops rather than gliding.
            // Each hop frame moves it by direction times fMovementSpeed.
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID <= 7
                && Utility.IsWithinRange(xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 1, 5))
            xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // An unshielded hit spawns a spark at the impact point that follows the hit actor and
            // is lifted by the shroom's virtual height.
            if (!xAtColData.bShielded)
            {
                if(Program.GetTheGame().bEffectsOn)
                {
                    IEffect xEff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEff.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEff.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                    return;
                }
            }
            else
            {
                // A perfect guard throws the shroom into mode 3 for two hops, cancels its attack
                // and plays the blown-up walk in its current facing.
                if (xBaseStats.iPerfectGuardBonus > 0)
                {
                    iSubMeri = 2;
                    iMeriGoRound = 3;
                    v2RandMoveDir = Vector2.Zero;
                    iNextHardUpdate = 28;
                    xOwner.xAttackPhase.CancelPhase();
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(Enemy.AnimationCatalogue.Shroom_WalkDown_BlownUp + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                }
            }
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Clients are told first, so every side runs the same Kill sequence.
            SendClientInstruction((byte)InstCatalogue.Shroom_SwitchToDeath);
            Kill();
        }

        public void Kill()
        {
            Program.GetTheGame().xSoundSystem.PlayCue("Shroom_Death", xOwner, true);
            // Turning off all collider groups stops the corpse from hitting or being hit while the
            // death animation plays.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            xOwner.xRenderComponent.SwitchAnimation((ushort)(Enemy.AnimationCatalogue.Shroom_SwitchToDeathAnim));
        }

        public void AddHitEffect()
        {
            if (!Program.GetTheGame().bEffectsOn)
                return;
            // Uses the visual random source, so these particles do not consume the logic random
            // stream.
            Random rgen = Program.GetTheGame().randomInVisual;
            Vector2 v2Start = xOwner.xTransform.v2Pos + new Vector2(0, -3);
            // Emits six slime particles.
            for (int i = 0; i < 5 + 1; ++i)
            {
                // Each axis is drawn in [-1, 1) and the vector is normalized; an exact zero is
                // replaced with (1,0) so Normalize has a length to divide by.
                Vector2 v2Dir = new Vector2((-1.0f + (float)(rgen.NextDouble() * 2.0f)), -1.0f + (float)(rgen.NextDouble() * 2.0f));
                if (v2Dir == Vector2.Zero)
                {
                    v2Dir = new Vector2(1, 0);
                }
                v2Dir.Normalize();
                float fRand = (float)rgen.NextDouble();
                // Speed is 0.5 to 2.5 along the direction, and lifetime is 35 + (int)(25 * fRand),
                // for example 47 when fRand is 0.5.
                SortedAnimated xEff = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Start, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2.0f), 35 + (int)(25 * fRand), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                xEff.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (xEff.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (fRand * 0.6f);
            }

        }

        /// <summary>
        /// Client-side handler: each instruction ID replays the matching local routine.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)InstCatalogue.Shroom_HitEffect)
            {
                AddHitEffect();
            }
            else if (byInstructionID == (byte)InstCatalogue.Shroom_SwitchToSlow)
            {
                BeSlow();
            }
            else if (byInstructionID == (byte)InstCatalogue.Shroom_SwitchToQuick)
            {
                BeQuick();
            }
            else if (byInstructionID == (byte)InstCatalogue.Shroom_UpdateServerPositions)
            {
                // Snaps the client to the last position the server copied into v2ServerPos at the
                // end of its update.
                xOwner.xTransform.v2Pos = xOwner.xTransform.v2ServerPos;
            }
            else if (byInstructionID == (byte)InstCatalogue.Shroom_SwitchToDeath)
            {
                Kill();
            }
        }

        private void BeSlow()
        {
            // Clients are notified only on an actual fast-to-slow change; OnUpdate's periodic
            // resend covers any missed message.
            if (bIsFast)
            {
                SendClientInstruction((byte)InstCatalogue.Shroom_SwitchToSlow);
            }
            bIsFast = false;
            xOwner.xBaseStats.fMovementSpeed = 0.5f;
        }

        private void BeQuick()
        {
            if (!bIsFast)
            {
                SendClientInstruction((byte)InstCatalogue.Shroom_SwitchToQuick);
            }
            bIsFast = true;
            // For example, with a difficulty modifier of 2 a normal shroom moves 1.25 + 0.5 = 1.75
            // per hop frame, and an elite moves 2.75.
            xOwner.xBaseStats.fMovementSpeed = 1.25f + (0.25f * Program.GetTheGame()._Enemy_GetDifficultyModifier()) + ((bIsElite) ? 1f : 0);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Any hit with non-negative breaking power interrupts the shroom. Normal shrooms get
            // two mode 3 hops; elites start at 0, so their first mode 3 step drops to -1 and they
            // return to mode 0 at once.
            if(xAtPhase.xStats.iBreakingPower >= 0)
            {
                iSubMeri = 2 - ((bIsElite) ? 2 : 0);
                iMeriGoRound = 3;
                v2RandMoveDir = Vector2.Zero;
                // The 28-tick delay holds the next decision until the animation event clears the
                // timer or it runs out.
                iNextHardUpdate = 28;
                xOwner.xAttackPhase.CancelPhase();
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Animation events carry a value: 0 ends the current hop so the next AI step can run,
            // and 1 triggers the spore burst.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                iNextHardUpdate = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Only the non-client side picks spawn spots and adds the growth watcher, so the
                // logic random stream stays on that side.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;
                Random rgen = CAS.RandomInLogic;
                float fRnd = (float)rgen.NextDouble();
                Vector2 v2Spawn = Vector2.Zero;
                int iWorldColLayer = 0;
                Game1 _parent = Program.game;
                _parent.xSoundSystem.PlayCue("Hydra_SporeCloudExplodes", xOwner.xTransform.v2Pos);
                List<Vector2> lv2AlreadyUsed = new List<Vector2>();
                iWorldColLayer = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                // Up to six spots are chosen. Each gets up to eight random tries at 5 to 20 units
                // from the shroom, rejecting tries within 12 units of an accepted spot or
                // overlapping static collision at radius 5.
                for (int i = 0; i < 6; i++)
                {
                    v2Spawn = Vector2.Zero;
                    for (int j = 0; j < 8; ++j)
                    {
                        bool bAlreadyUsed = false;
                        Vector2 v2SpawnRnd = xOwner.xTransform.v2Pos + new Vector2(0, 0)
                            + Utility.RandomizeVector2Direction(rgen) * (5f + (float)rgen.NextDouble() * 15f);
                        foreach (Vector2 v2Spawn2 in lv2AlreadyUsed)
                        {
                            bAlreadyUsed |= (Vector2.Distance(v2Spawn2, v2SpawnRnd) < 12);
                        }
                        if (!bAlreadyUsed && !Program.game._CollisionMaster_CheckVsStatic(v2SpawnRnd, 5, iWorldColLayer))
                        {
                            v2Spawn = v2SpawnRnd;
                            break;
                        }
                    }

                    // A slot whose eight tries all failed leaves v2Spawn at zero and adds nothing,
                    // so fewer than six spots can reach the watcher.
                    if (v2Spawn != Vector2.Zero)
                    {
                        lv2AlreadyUsed.Add(v2Spawn);
                    }
                }
                _parent._EntityMaster_AddWatcher(new GrowSomeDamnMushrooms_MtBloom(xOwner.xTransform.v2Pos, lv2AlreadyUsed, xOwner.xCollisionComponent.ibitCurrentColliderLayer, xOwner.xRenderComponent.fVirtualHeight, 400, 20), true);
            }
        }

        public override void OnUpdate()
        {
            // On the first update the shroom starts wandering for 5 minus the player count steps,
            // for example 3 steps with two players, before it first looks for a target.
            if(!bInited)
            {
                bInited = true;
                iMeriGoRound = 1;
                iSubMeri = 5 - Program.GetTheGame().dixPlayers.Count;
            }
            ++iCounter;
            // Rebroadcasts the speed state every 30 ticks, even without a change.
            if(iCounter % 30 == 0)
            {
                if (bIsFast)
                {
                    SendClientInstruction((byte)InstCatalogue.Shroom_SwitchToQuick);
                }
                else
                {
                    SendClientInstruction((byte)InstCatalogue.Shroom_SwitchToSlow);
                }
            }

            if (v2RandMoveDir != Vector2.Zero)
            {
                // Continuous movement only runs while the decision timer is still positive and the
                // animation allows move cancelling.
                if (iNextHardUpdate > 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    Move(v2RandMoveDir);
                }
            }

            if(xCatchMode != null)
            {
                // Only in catch mode is the timer decremented here, one per update.
                iNextHardUpdate--;
                switch(xCatchMode.enPhase)
                {
                    case CatchMode.Phase.WaitingForBaitedEnemy:
                        {
                            float fDistance = 50000;
                            WorldActor xBait = xCatchMode.xView.xEntity;
                            Vector2 v2PosToGoFor;
                            // The goal is a point 30 units from the bait, on the side facing the
                            // shroom, so it ends up beside the bait rather than on top of it.
                            if (xBait.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                            {
                                v2PosToGoFor = xBait.xTransform.v2Pos - new Vector2(30, 0);
                            }
                            else
                            {
                                v2PosToGoFor = xBait.xTransform.v2Pos + new Vector2(30, 0);
                            }
                            fDistance = Vector2.Distance(v2PosToGoFor, xOwner.xTransform.v2Pos);
                            if (xBait != null && iNextHardUpdate <= 0)
                            {
                                // Within 5 units of the goal the minigame starts, and the shroom
                                // faces the bait and stops.
                                if (fDistance < 5)
                                {
                                    xCatchMode.EnterMiniGame();
                                    if (xBait.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation((ushort)(Enemy.AnimationCatalogue.Shroom_WalkRight), Animation.CancelOptions.UseAnimationDefault);
                                    }
                                    else
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation((ushort)(Enemy.AnimationCatalogue.Shroom_WalkLeft), Animation.CancelOptions.UseAnimationDefault);
                                    }
                                    v2RandMoveDir = Vector2.Zero;
                                }
                                else
                                {
                                    iNextHardUpdate = 40;
                                    v2RandMoveDir = v2PosToGoFor - xOwner.xTransform.v2Pos;
                                    if (v2RandMoveDir == Vector2.Zero)
                                    {
                                        v2RandMoveDir = new Vector2(1, 0);
                                    }
                                    v2RandMoveDir.Normalize();
                                    // Inside 36 units the step shrinks with distance, for example
                                    // 18 units away gives a 0.5 multiplier, so the shroom slows
                                    // down as it arrives.
                                    if (fDistance < 36f)
                                    {
                                        v2RandMoveDir *= fDistance / 36f;
                                    }
                                    byte iDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                                    xOwner.xRenderComponent.SwitchAnimation(iDir, Animation.CancelOptions.RestartIfPlaying);
                                }
                            }
                        }
                        break;
                }
                // The server position is stored before leaving so clients have a fresh value for
                // Shroom_UpdateServerPositions.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }

            if (v2RandMoveDir == Vector2.Zero || iNextHardUpdate <= 0 || !xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                // A new mode step needs both a cancellable animation and an expired timer;
                // otherwise the shroom waits.
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
                {
                    Game1 _parent = Program.GetTheGame();
                    Random rgen = Program.GetTheGame().randomInLogic;
                    float fLockOnCandidateDistance = 50000;
                    WorldActor xLockOnCandidateTemp = null;
                    if (iMeriGoRound == 0)
                    {
                        // collect all players being a possible 
                        List<WorldActor> lAllPossiblePlayers = _parent._Enemy_GetTargetList(this, true);
                        float fCurrentPlayerDistance; 
                        // Keeps the nearest target that is also inside fFurthestAllowedDistance;
                        // with none in range the lock becomes null.
                        foreach (WorldActor xPossibleCandidate in lAllPossiblePlayers)
                        {
                            fCurrentPlayerDistance = Vector2.Distance(xPossibleCandidate.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
                            if (fCurrentPlayerDistance < fFurthestAllowedDistance && fCurrentPlayerDistance < fLockOnCandidateDistance)
                            {
                                xLockOnCandidateTemp = xPossibleCandidate;
                                fLockOnCandidateDistance = fCurrentPlayerDistance;


                            }
                        }

                        xPlayerLockedOnto = xLockOnCandidateTemp;

                        if (xPlayerLockedOnto != null)
                        {
                            BeQuick();
                            iNextHardUpdate = 32;
                            Vector2 v2Dir = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                            v2Dir.Normalize();
                            v2RandMoveDir = v2Dir;
                            iMeriGoRound = 2;
                            iCurrentAggroJumps = 1;
                            // The attack animation ID is the nearest animation direction added to
                            // Shroom_SwitchToAttack.
                            _parent._Enemy_EnterAttackAnimation(xOwner, (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + Enemy.AnimationCatalogue.Shroom_SwitchToAttack));
                        }
                        else
                        {
                            BeSlow();
                            // Next(10) values 0 to 3 give a 40 percent chance to wander for 1 to 4
                            // steps in a random direction. Otherwise the shroom idles for 40, 80
                            // or 120 ticks.
                            if (rgen.Next(10) <= 3)
                            {
                                v2RandMoveDir = new Vector2((float)rgen.NextDouble() * 2 - 1, (float)rgen.NextDouble() * 2 - 1);
                                v2RandMoveDir.Normalize();
                                iMeriGoRound = 1;
                                iSubMeri = 1 + rgen.Next(4);
                                iNextHardUpdate = 40;
                                xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir),
                                        Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            else
                            {
                                v2RandMoveDir = Vector2.Zero;
                                iNextHardUpdate = 40 * (rgen.Next(3) + 1);
                            }
                        }
                    }
                    else if (iMeriGoRound == 1)
                    {
                        // Each wander step uses up one of iSubMeri; at zero the shroom stops and
                        // the next step looks for targets again.
                        iSubMeri--;
                        iNextHardUpdate = 40;
                        if (iSubMeri <= 0)
                        {
                            iMeriGoRound = 0;
                            xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir),
                                        Animation.CancelOptions.IgnoreIfPlaying);
                            v2RandMoveDir = Vector2.Zero;
                        }
                    }
                    else if (iMeriGoRound == 2)
                    {
                        // If the target is out of range, the timer is set to 0 so the next
                        // eligible update rescans at once instead of waiting.
                        if(Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) > fFurthestAllowedDistance)
                        {
                            v2RandMoveDir = Vector2.Zero;
                            iNextHardUpdate = 0;
                            iMeriGoRound = 0;
                        }
                        else
                        {
                        v2RandMoveDir = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                        iNextHardUpdate = 32;
                        iCurrentAggroJumps++;
                        _parent._Enemy_EnterAttackAnimation(xOwner, (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + Enemy.AnimationCatalogue.Shroom_SwitchToAttack));
                        // Every follow-up jump also snaps clients to the server position, which
                        // limits drift during the chase.
                        SendClientInstruction((byte)InstCatalogue.Shroom_UpdateServerPositions);
                        }
                    }
                    else if (iMeriGoRound == 3)
                    {
                        // Mode 3 never sets v2RandMoveDir, and both ways into it clear it, so
                        // these hops play in place and only face the locked player when there is
                        // one.
                        iNextHardUpdate = 32;
                        iSubMeri--;
                        if (xPlayerLockedOnto != null)
                        {

                            Vector2 v2Dir = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                            v2Dir.Normalize();
                            iNextHardUpdate = 32;
                            iCurrentAggroJumps++;
                            xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir), Animation.CancelOptions.RestartIfPlaying);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
                        }
                        if (iSubMeri <= 0)
                        {
                            iMeriGoRound = 0;
                        }
                    }
                    else if (iMeriGoRound == 100)
                    {
                        // Steps the mode from 100 to 101 and picks the blown-up walk animation
                        // offset by the mode minus 100. A value above 103 wraps back to 100.
                        ++iMeriGoRound;
                        if (iMeriGoRound > 103)
                        {
                            iMeriGoRound = 100;
                        }
                        iNextHardUpdate = 122;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(iMeriGoRound - 100 + (ushort)Enemy.AnimationCatalogue.Shroom_WalkDown_BlownUp), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }
            // Copies the final position into the server position on every normal update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
