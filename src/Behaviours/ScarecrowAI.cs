/*
 * Runs a scarecrow enemy as a small state machine driven from OnUpdate and keyed by iMeriGoRound:
 * 0 searches for a target, 1 closes in and picks an attack lane, 2 counts through an attack, and
 * 100 cycles animations 2, 3 and 15. iNextHardUpdate acts as a busy value; a new step is chosen
 * only when it is zero or less, and OnAnimationCallback clears it when an animation event carries
 * value 0. While it is positive, Move pushes the owner along v2RandMoveDir on certain walk frames.
 * Hit reactions spawn visual effects, either from OnAttackHit or when the server sends instruction
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SoG;
namespace Behaviours
{
        public class ScarecrowAI : EnemyBehaviour
        {
            /// <summary>
            /// Rogue-like mode starts the enemy at the same 1000 aggro range that MakeAgressive
            /// sets.
            /// </summary>
            public ScarecrowAI(Enemy xEnemy)
            {
                this.xOwner = xEnemy; if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) { this.fAggroDistance = 1000f; }
            }
            private int iCounter;
            /// <summary>
            /// Busy value for OnUpdate; it is set to 32, 11 or 10 when a step starts and reset to 0
            /// elsewhere, never counted down in this class.
            /// </summary>
            private int iNextHardUpdate;
            /// <summary>
            /// Current state: 0 search, 1 chase, 2 attack, 100 air cycle.
            /// </summary>
            private int iMeriGoRound;
            /// <summary>
            /// Sub-step counter for states 2 and 100.
            /// </summary>
            private int iSubMeri;
            public int iMoveLol;
            /// <summary>
            /// Targets farther than this are ignored, and a locked target past it is dropped in
            /// state 1.
            /// </summary>
            public float fAggroDistance = 140.0f;
            private Item xItemLockedOnto;
            private bool bInited;
            private bool bTotallyMad;
            private float fAttackDistance = 40.0f;
            /// <summary>
            /// Direction Move uses while busy; Vector2.Zero means no pending movement.
            /// </summary>
            private Vector2 v2RandMoveDir = Vector2.Zero;
            public int iMaxAggroJumps = 5;
            public int iCurrentAggroJumps = 0;
            /// <summary>
            /// Widens aggro to 1000, so every target found by the range checks in OnUpdate up to
            /// that distance counts.
            /// </summary>
            public override void MakeAgressive()
            {
                this.fAggroDistance = 1000.0f; 
            }
            public override void OnTaunted(WorldActor xTauntSource)
            {
                base.OnTaunted(xTauntSource);
                // Locks straight onto the taunter; state 0 also prefers xTauntSource over the
                // nearest target while it is within aggro range.
                this.xPlayerLockedOnto = xTauntSource; 
            }
            public override void PlayerRemovedFromPlay(WorldActor xActor)
            {

                // Dropping to state 0 makes the next free update search again instead of chasing
                // the removed actor.
                if (this.xPlayerLockedOnto == xActor)
                {
                    this.iMeriGoRound = 0;
                }
                base.PlayerRemovedFromPlay(xActor);
            }
            public void Move(Vector2 v2MoveDir)
            {
                // Walking animations are set as direction + 4 in state 1, so only those IDs move
                // the enemy.
                if (!Utility.IsWithinRange(xOwner.xRenderComponent.GetCurrentAnimation().iID, 4, 7)) { return; }
                int iFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame; 
                // Only frames 3 to 7 of the walk cycle move the body, so the step matches the
                // animation.
                if (Utility.IsWithinRange(iFrame, 3, 7))
                {
                    // Speed is per call with no time scaling, so movement depends on how often
                    // OnUpdate runs.
                    this.xOwner.xTransform.v2Pos += v2MoveDir * this.xOwner.xBaseStats.fMovementSpeed;
                }
            }

            public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
            {
                // Shielded hits and disabled effects spawn nothing.
                if (!xAtColData.bShielded&& Program.GetTheGame().bEffectsOn) { 
                    IEffect _Effect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // Raises the effect by the enemy's own virtual height so it draws at the same
                    // apparent height.
                    _Effect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    // Sharing the attacker's transform makes the effect follow that attacker, with
                    // the point of impact as start position.
                    _Effect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    _Effect.xRenderComponent.v2OffsetRenderPos = new Vector2(0,-10f);
                }
            }
            /// <summary>
            /// Bursts six slime particles from just above the enemy's feet; it uses the visual
            /// random source, so logic randomness is not consumed.
            /// </summary>
            public void AddHitEffect()
            {
                if (!Program.GetTheGame().bEffectsOn)
                {
                    return;
                }
                Random rand = Program.GetTheGame().randomInVisual;
                Vector2 pos = xOwner.xTransform.v2Pos + new Vector2(0, -3);
                for (int i = 0; i < 6; i++)
                {
                    // Each axis is drawn in [-1, 1), then the zero case falls back to (1, 0) so
                    // Normalize has a non-zero vector.
                    Vector2 dir = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                    if (dir == Vector2.Zero) {
                        dir = new Vector2(1, 0);
                    }
                    dir.Normalize();
                    float f = (float)rand.NextDouble();
                    
                    // Speed is 0.5 to under 2.5 along dir; with f = 0.5 the lifetime is 35 + 12 =
                    // 47 and the time warp 0.7 + 0.3 = 1.0.
                    var p = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, dir * (0.5f +(float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * f), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered)) as SortedAnimated;
                    p.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    (p.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = .7f + f * 0.6f;
                }
            }
            /// <summary>
            /// Instruction 0 replays the hit burst on clients; other IDs are ignored.
            /// </summary>
            public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
            {
                if (byInstructionID == 0)
                {
                    AddHitEffect();
                }
            }
            public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
            {
                base.OnHitByAttack(xAtColData, xAtPhase);
                // Being hit widens aggro to at least 600. A 1000 range set by
                // MakeAgressive or rogue-like mode stays.
                this.fAggroDistance = Math.Max(this.fAggroDistance, 600.0f);
                NetworkHelperInterface.NetworkRole role = Program.GetTheGame().xNetworkInfo.enCurrentRole;
            }
            public override void OnAnimationCallback(AnimationInstruction xIns)
            {
                // An animation event with first value 0 ends the busy period so the next OnUpdate
                // picks a new step.
                if (xIns.xEvent.afAlterableValues[0] == 0)
                {
                    this.iNextHardUpdate = 0;
                    // With no target, pending movement stops and the animation switches to the
                    // plain direction index.
                    if (this.xPlayerLockedOnto == null) {

                        this.v2RandMoveDir = Vector2.Zero;
                        this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection); 
                    }
                }
            }
            /// <summary>
            /// Either continues a busy movement or, when free and the animation allows cancelling,
            /// runs one step of the current state; it ends by copying v2Pos into v2ServerPos.
            /// </summary>
            public override void OnUpdate()
            {
                //Init
                if (!this.bInited)
                {
                    bInited = true;
                    iMeriGoRound = 0;
                    iSubMeri = 0;
                    // Runs once on the first update, resetting state and starting animation 2
                    // unless it already plays.
                    this.xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                iCounter++;
                iMoveLol++;
                // While busy with a direction set, the enemy keeps walking; when not busy, the
                // else branch makes a decision.
                if (this.v2RandMoveDir != Vector2.Zero && iNextHardUpdate > 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable) { this.Move(this.v2RandMoveDir); }
                else if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0) // adjusting when he's not attacking.
                { 
                    Game1 _Game = Program.GetTheGame();
                    Random r = _Game.randomInLogic;
                    Rectangle recBounds = _Game.xLevelMaster.xCurrentLevel.recCurrentBounds;
                    // Start value for the nearest-distance search; only candidates closer than
                    // both this and the relevant limit win.
                    float fLowestDistance = 50000.0f;
                    WorldActor xLockTarget = null;

                    if (this.iMeriGoRound == 0)
                    {
                        List<WorldActor> xTargetList = _Game._Enemy_GetTargetList(this, true);
                        for (int i = 0; i < xTargetList.Count; i++)
                        {
                            // Picks the nearest target strictly inside fAggroDistance.
                            float fDist = Vector2.Distance(xTargetList[i].xTransform.v2Pos, xOwner.xTransform.v2Pos); if (fDist < this.fAggroDistance && fDist < fLowestDistance)
                            {
                                xLockTarget = xTargetList[i];
                                fLowestDistance = fDist;
                            }
                        }

                        // A taunter within range overrides the nearest target.
                        if (this.xTauntSource != null && Vector2.Distance(this.xTauntSource.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < this.fAggroDistance)
                        {
                            xLockTarget = this.xTauntSource;
                        }

                        this.xPlayerLockedOnto = xLockTarget;

                        if (this.xPlayerLockedOnto != null)
                        {
                            // Aims at the target's believed position and enters state 1, busy for
                            // 32.
                            this.iNextHardUpdate = 32; Vector2 v2Randed = (this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos); v2Randed.Normalize(); this.v2RandMoveDir = v2Randed;  this.iMeriGoRound = 1; this.iCurrentAggroJumps = 1;
                        }
                    }
                    else if (this.iMeriGoRound == 1)
                    {
                        // A null lock counts as lost at once; otherwise distance is measured to
                        // the believed position.
                        float fDist = this.xPlayerLockedOnto == null ? 0f : Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(.4f), this.xOwner.xTransform.v2Pos);
                        if (this.xPlayerLockedOnto == null || fDist > fAggroDistance)
                        {
                            this.iMeriGoRound = 0;
                            this.iNextHardUpdate = 0;
                            // Returning skips the v2ServerPos copy at the end for this update.
                            this.xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir), Animation.CancelOptions.RestartIfPlaying); 
                        return;
                        }

                        List<WorldActor> xTargetList = _Game._Enemy_GetTargetList(this, true);
                        for (int i = 0; i < xTargetList.Count; i++)
                        {
                            if (xTargetList[i] != this.xPlayerLockedOnto)
                            {
                                float fCurDist = Vector2.Distance(xTargetList[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);
                                // Switches only to a target closer by more than fAttackDistance;
                                // with the lock at 100, one at 55 wins (55 < 60) but one at 65
                                // does not.
                                if (fCurDist < fDist - this.fAttackDistance && fCurDist < fLowestDistance)
                                {
                                    xLockTarget = xTargetList[i];
                                    fLowestDistance = fCurDist;
                                }
                            }
                        }

                        if (xLockTarget != null)
                        {
                            this.xPlayerLockedOnto = xLockTarget;
                        }

                        // Manhattan distance gates the attack check; at offset (30, 5) it is 35,
                        // under 40.
                        float fLaneDist = Utility.Vector2ManhattanLength( this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos);
                        if (fLaneDist < fAttackDistance)
                        {
                            // The offset from FindClosestStraightLine must be under 20 for an
                            // attack.
                            float dist = Utility.FindClosestStraightLine(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(.4f)).Length();
                            if (dist < 20.0f)
                            {
                                iMeriGoRound = 2;
                                iSubMeri = 0;
                                byte sbyDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos));
                                
                                // Attack animations are direction + 8, alongside the + 4 walk
                                // range.
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(sbyDir + 8));
                                // Jumps straight to the server position copy, skipping the walk
                                // setup below.
                                goto PositionUpdate; 
                            } 
                        }

                        Vector2 v2RayDir =  this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos;
                        v2RayDir.Normalize();

                        byte byRounded = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RayDir);
                        Vector2 v2RoundedDir = Utility.AnimationDirectionToVector2(byRounded);

                        // The goal lies fAttackDistance past the target along the snapped
                        // direction; with snapped vector (1, 0) and the target at (100, 10), the
                        // goal is (140, 10).
                        Vector2 v2MoveTarget = this.xPlayerLockedOnto.GetBelievedPosition(.4f) + v2RoundedDir * this.fAttackDistance;

                        this.iNextHardUpdate = 32;

                        this.v2RandMoveDir = Vector2.Normalize(v2MoveTarget - this.xOwner.xTransform.v2Pos);
                        // Walk animation is direction + 4, which is what Move accepts.
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir) + 4), Animation.CancelOptions.RestartIfPlaying);
 
                    }
                    else if (this.iMeriGoRound == 2) // attack.
                    {
                        // Difficulty shortens the attack: with modifier 0, iSubMeri steps 0, 1, 2
                        // take 10 each before state 0 returns at 3.
                        if (this.iSubMeri < 3 - Program.GetTheGame()._Enemy_GetDifficultyModifier())
                        {
                            this.iSubMeri++;
                            this.iNextHardUpdate = 10;
                        }
                        else
                        {
                            this.iMeriGoRound = 0;
                            this.iNextHardUpdate = 0;
                        }
                        
                    }
                    else if (this.iMeriGoRound == 100) // To air and back.
                    {
                        // First step plays animation 2; later steps alternate between 3 and 15.
                        if (this.iSubMeri == 0)
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            this.iSubMeri++; this.iNextHardUpdate = 10;
                        }
                        else
                        {
                            this.iSubMeri++;
                            this.iNextHardUpdate = 10;
                            
                            // Even sub-steps show animation 3 for 11, odd ones animation 15 for
                            // 10.
                            if (this.iSubMeri % 2 == 0)
                            {
                                this.xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                                this.iNextHardUpdate = 11;
                                // After 8 it resets to 1, so the next step is 2 and animation 3
                                // again.
                                if (this.iSubMeri > 6) { this.iSubMeri = 1; }
                            }
                            else
                            {
                                this.xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                        }
                    }
                }
            // Keeps the server copy of the position equal to the local one after any movement this
            // update.
            PositionUpdate:
                this.xOwner.xTransform.v2ServerPos= this.xOwner.xTransform.v2Pos;

            }
        }
}
