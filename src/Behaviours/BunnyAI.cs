/*
 * Runs one enemy's behaviour each tick. It hops along v2RandMoveDir only while its animation shows
 * frames 4 to 8, and it re-plans whenever the iNextHardUpdate countdown runs out. A plan can be to
 * chase and attack the nearest target, to wander, or, in catch mode, to walk to a bait spot beside
 * the player. MakeAggro raises speed and range and tells clients to match once, while hits, shield
 * blocks and catching shorten or lengthen the countdown. On death the non-client side works out a
 * fling vector, runs Kill locally and sends instruction 2 so clients run Kill with the same
 * vector. From then on OnUpdate only calls MoveInDeath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

namespace Behaviours
{
    public class BunnyAI : EnemyBehaviour
    {
        /// <summary>
        /// Only targets strictly closer than this are picked. It starts at 125 and becomes 1000 in
        /// RogueLike or via MakeAgressive, 600 via MakeAggro, and 200 on first update when
        /// difficulty or mode calls for aggression (MakeAggro's 600 is then overwritten).
        /// </summary>
        public float fFurthestAllowedDistance = 125;
        /// <summary>
        /// The attack check in OnUpdate uses 1.6 times this value, so a target within 48 units can
        /// be attacked.
        /// </summary>
        float fAttackDistance = 30;
        int iCounter;
        /// <summary>
        /// Ticks left before the next re-plan; OnUpdate lowers it by one per call and re-plans only
        /// at zero or below. Kill sets it to 20000 so no re-plan comes while the death plays.
        /// </summary>
        int iNextHardUpdate;
        /// <summary>
        /// Per-tick direction shared by all branches: a unit vector while chasing or wandering, a
        /// shortened one near a catch spot, zero when standing, and the capped fling vector after
        /// Kill.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Unit vector from the last attacker to this enemy, written by OnHitByAttack.
        /// </summary>
        Vector2 v2LastHitDir = new Vector2(0, -1);
        /// <summary>
        /// Shared by OnUpdate and OnClientUpdate so whichever runs first does the one-time setup.
        /// </summary>
        bool bInited = false;
        /// <summary>
        /// Makes MakeAggro send instruction 0 to clients only the first time.
        /// </summary>
        bool bSpeedBoost = false;

        /// <summary>
        /// Scales the death slide: it stays 1 until rendered frame 8, drops to 0.5 for frames 8 to
        /// 11 and to 0 after, and nothing here raises it again.
        /// </summary>
        public float fDeathSpeed = 1.0f;

        /// <summary>
        /// Set by Kill. While set, OnUpdate only slides the body, OnHitByAttack returns at once and
        /// Kill ignores repeat calls.
        /// </summary>
        public bool bGonnaDie = false; 
        public BunnyAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // RogueLike enemies get a wide range and wait 20 ticks before their first re-plan.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 1000;
                iNextHardUpdate = 20;
            }
        }

        /// <summary>
        /// MakeAggro sets the range to 600, so the range is set to 1000 after the call to win.
        /// </summary>
        public override void MakeAgressive()
        {
            
                MakeAggro();
                fFurthestAllowedDistance = 1000;
            
        }
        /// <summary>
        /// Client-side tick. It does the same aggression setup as OnUpdate, but without the random
        /// start animation or the RogueLike check. It then applies the death slide, which moves
        /// nothing while v2RandMoveDir is zero and does its work once instruction 2 has run Kill.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (!bInited)
            {
                    bInited = true;

                    if (GameSessionData.iBaseDifficulty > 0)
                    {  MakeAggro();
                        fFurthestAllowedDistance = 200;
                    }
            }

            MoveInDeath();
        }

        /// <summary>
        /// Reads the rendered frame of the playing animation (the death animation after Kill) to
        /// slow and then stop the slide. Example: a fling of (1.5, 0) moves 1.5 units per call
        /// until frame 8, then 0.75 through frame 11, then stops.
        /// </summary>
        public void MoveInDeath()
        {
            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iFrame, 8, 11))
            {
                fDeathSpeed = 0.5f;
            }
            else if( iFrame > 11)
            {
                fDeathSpeed = 0;
        }

            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;

        }
        /// <summary>
        /// Makes the enemy aggressive, then brings the countdown down in steps of 11 until it is at
        /// most 11, so the next re-plan comes soon. For example 44 becomes 33, 22, then 11 and
        /// stops, while values already at or below 11 are kept.
        /// </summary>
        public override void ToBeCaught()
        {
            MakeAggro(); 
            while (iNextHardUpdate > 11)
            { iNextHardUpdate -= 11; }

            IEffect xE = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered));

            // Giving the emote the enemy's own transform object makes it follow the enemy; the
            // offset lifts it 20 units.
            xE.xRenderComponent.xTransform = xOwner.xTransform;

            xE.xRenderComponent.v2OffsetRenderPos.Y = -20;
        }
        public override void EndCatch()
        {
        }

        /// <summary>
        /// Widening the range to 1000 lets the taunter pass the distance test that makes it the
        /// chosen target in OnUpdate.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            MakeAgressive();
            xPlayerLockedOnto = xTauntSource;
        }

    

        /// <summary>
        /// Order per tick: one-time setup, death short-circuit, hop movement, counters, then either
        /// the catch-mode branch (which returns early) or the normal re-plan, and finally the
        /// server position is mirrored.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bInited)
            {
                // Next(4) gives 0 to 3, so the enemy starts in one of the four lowest animation
                // ids; the move animations sit at direction + 4.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(Program.GetTheGame().randomInLogic.Next(4)));
                bInited = true;

                if (GameSessionData.iBaseDifficulty > 0 || CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    MakeAggro();
                    fFurthestAllowedDistance = 200;
                }
            }
          

            // Once dying, no AI runs and v2ServerPos is no longer copied from v2Pos.
            if (bGonnaDie)
            {
                MoveInDeath();


                return;
            }
            // Movement is applied only on rendered frames 4 to 8 of the playing animation, which
            // gives a hop. Each such tick adds fMovementSpeed times the direction, for example 1.8
            // units per tick once aggro with a unit direction.
            if (v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 4 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 8)
            {
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir; 
            }

            iCounter++;
            iNextHardUpdate--;


            // While a catch mode is attached, normal targeting is skipped and the enemy walks to a
            // spot beside the catching player.
            if (xCatchMode != null)
            {
                if (xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy)
                {
                    float fDist = 50000;

                    WorldActor xPlayer = xCatchMode.xView.xEntity;

                    Microsoft.Xna.Framework.Vector2 v2Target;

                    // The target spot is 30 units to the side of the player that faces the enemy:
                    // left of the player when the player is at or right of the enemy, otherwise
                    // right of the player.
                    if (xPlayer.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                    {
                        v2Target = xPlayer.xTransform.v2Pos - new Vector2(30,0);
                    }
                    else
                    {
                        v2Target = xPlayer.xTransform.v2Pos + new Vector2(30, 0);
                    }
                    fDist =  Vector2.Distance(v2Target, xOwner.xTransform.v2Pos); 

                    // Steering is only recomputed when the countdown has run out.
                    if (xPlayer != null && iNextHardUpdate <= 0)
                    {
                        
                        // Within 5 units of the spot the minigame starts. The enemy switches to
                        // animation 1 when the player is at or to its right, else animation 3, and
                        // stops moving.
                        if (fDist < 5)
                        {
                            xCatchMode.EnterMiniGame();

                            if (xPlayer.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                            { 
                                xOwner.xRenderComponent.SwitchAnimation(1);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(3);
                            }

                            v2RandMoveDir = Vector2.Zero;
                        }
                        else
                        {
                            // Heads for the spot for up to 44 ticks. A zero difference is replaced
                            // by (1, 0) because normalizing a zero vector would give NaN
                            // components.
                            iNextHardUpdate = 44;
                            v2RandMoveDir = v2Target - xOwner.xTransform.v2Pos;
                            if (v2RandMoveDir == Vector2.Zero)
                            {
                                v2RandMoveDir = new Vector2(1, 0);
                            }
                            v2RandMoveDir.Normalize();

                            // Slows down inside 36 units: at a distance of 18 the unit direction
                            // is scaled to length 0.5, so it eases onto the spot.
                            if (fDist < 36)
                            {
                                v2RandMoveDir *= fDist / 36;
                            }

                            // Keeps the elapsed ticks when changing from one move animation (id 4
                            // or more) to another so the hop cycle does not restart. It starts
                            // from 0 when coming from a lower animation id.
                            byte iAnimation = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
                            if (iAnimation != xOwner.xRenderComponent.iActiveAnimation)
                            {
                                float fP = xOwner.xRenderComponent.fPassedTicks;
                                if (xOwner.xRenderComponent.iActiveAnimation < 4)
                                { fP = 0; }
                                xOwner.xRenderComponent.SwitchAnimation(iAnimation);
                                xOwner.xRenderComponent.fPassedTicks = fP;
                            }
                           
                           
                        }
                    }
                }

                // In catch mode the server position is mirrored here because this branch returns
                // before the end of the method.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }

            // The normal re-plan waits both for the countdown and for an animation that allows
            // move cancel, so an attack animation plays out first. The default wait until the next
            // re-plan is 10 ticks.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 10;
                Game1 game = Program.GetTheGame();
                Random randomInLogic = Program.GetTheGame().randomInLogic;
                Rectangle recLevelBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
                float fDist = 50000;
                WorldActor xPlayer = null;

                // Only aggressive enemies search. They pick the nearest candidate strictly inside
                // fFurthestAllowedDistance, with 50000 meaning none yet. Example with range 200
                // and candidates at 150 and 90: the one at 90 wins.
                if (bAggro)
                {

                List<WorldActor> xlCandidates = game._Enemy_GetTargetList(this, true);
                foreach (WorldActor xCand in xlCandidates)
                {
                    float fCandDist = Vector2.Distance(xCand.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                    if (fCandDist < fFurthestAllowedDistance && fCandDist < fDist)
                    {
                        xPlayer = xCand;
                        fDist = fCandDist;
                    }
                }
            }
                
                // A taunt source within range replaces the nearest candidate, even for a
                // non-aggressive enemy.
                if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
                { xPlayer = xTauntSource; }

                // Clearing the lock when nobody qualifies lets the enemy fall through to
                // wandering.
                if (xPlayer == null)
                { xPlayerLockedOnto = null; }
                if (xPlayer != null)
                {
                    xPlayerLockedOnto = xPlayer;
                    bool bAttacking = false;
                    // Distance is measured to the target's believed position from
                    // GetBelievedPosition(0.4f). Inside 48 units the enemy attacks only if it
                    // lines up within 9 units on X (attack 10 when it is above the target, 8 when
                    // below) or on Y (9 when the target is to its right, 11 when to its left).
                    float fD = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
                    if (fD <= fAttackDistance * 1.6f)
                    {
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 9)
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
                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 9)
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
                       
                        // When in range but not lined up, no attack starts and the chase branch
                        // below overwrites these values.
                        v2RandMoveDir = Vector2.Zero;
                        // After an attack the countdown is already due, so the enemy re-plans as
                        // soon as the attack animation allows move cancel.
                        iNextHardUpdate = 0;
                    }


                    if (!bAttacking)
                    {
                        // Chases toward the believed position for 44 ticks, using the move
                        // animation for the closest direction.
                        iNextHardUpdate = 44;

                        v2RandMoveDir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();

                        byte iAnimation = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
                        xOwner.xRenderComponent.SwitchAnimation(iAnimation);

                    }
                }
                else
                {
                    // Wandering with no target. Outside the level bounds the enemy heads for their
                    // center for 70 to 109 ticks (Next(40) gives 0 to 39).
                    if (!recLevelBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                    {
                        iNextHardUpdate = 70 + randomInLogic.Next(40);
                        v2RandMoveDir = new Vector2(recLevelBounds.Center.X, recLevelBounds.Center.Y) - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                    }
                    else if (randomInLogic.Next(10) == 1)
                    {
                        iNextHardUpdate = 132;
                        v2RandMoveDir = new Vector2(-1 + (float)randomInLogic.NextDouble() * 2, -1 + (float)randomInLogic.NextDouble() * 2);
                        v2RandMoveDir.Normalize();
                      
                        byte iAnimation = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
                        xOwner.xRenderComponent.SwitchAnimation(iAnimation);

                    }
                    else if (randomInLogic.Next(20) != 1)
                    {
                        iNextHardUpdate = 10;
                        v2RandMoveDir = Vector2.Zero;

                        // Switches to the animation whose id equals the playing animation's
                        // direction byte, which drops from a move animation (direction + 4) back
                        // to the matching lower id.
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
                    }
                }
            }

            
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }


        /// <summary>
        /// Only non-clients compute the fling. Its direction is the unit vector from the killer's
        /// owner to this enemy, times the damage modifier capped at 1.5. For example, a modifier of
        /// 2.0 turns (0, 1) into (0, 1.5), while 0.8 gives (0, 0.8).
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fPow = xKillingAP.xStats.fDamageModifier;

                if (fPow > 1.5f)
                {
                    fPow = 1.5f;
                }
                v2Dir *= fPow;

                Kill(v2Dir);

                // Clients receive the same vector as the two parameters of instruction 2 and run
                // Kill with it.
                SendClientInstruction(2, v2Dir.X, v2Dir.Y);
            }
        }
        /// <summary>
        /// Runs once per enemy. It picks death animation 10002 when flung to the left (negative X)
        /// and 10003 otherwise, makes the body a combat-free ghost, stops its attack and turns off
        /// animation and position sync so each side plays the slide itself.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (!bGonnaDie)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("Rabby_Death", xOwner);

                iNextHardUpdate = 20000;
                if (v2FlyDir.X < 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);
                }
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                v2RandMoveDir = v2FlyDir; 

                xOwner.xAttackPhase.CancelPhase();

                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;

                bGonnaDie = true;
            }
        }

        /// <summary>
        /// Sends instruction 0 only on the first call, so clients switch to speed 1.8 once. Callers
        /// that want a range other than 600 set it after this call.
        /// </summary>
        public void MakeAggro()
        {
            bAggro = true;
            if (!bSpeedBoost)
            {
                SendClientInstruction(0);
            }
            bSpeedBoost = true;
            xOwner.xBaseStats.fMovementSpeed = 1.8f;

            fFurthestAllowedDistance = 600;
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // A dying enemy ignores hits entirely, including the base handling.
            if (bGonnaDie)
            {
                return;
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
            

            // A hit with non-negative breaking power stops the current movement. On difficulty
            // settings of 1 or lower it also delays the next re-plan by 30 ticks, or 10 for
            // elites.
            if (xAtPhase.xStats.iBreakingPower >= 0)
            {
                v2RandMoveDir = Vector2.Zero;
            }

            if (CAS.DifficultySetting <= 1 && xAtPhase.xStats.iBreakingPower >= 0)
            {
                iNextHardUpdate = 30;

                if (bIsElite)
                {
                    iNextHardUpdate = 10;
                }
            }

            
            if (xAtPhase.xOwner != null)
            {
                // Only hits whose true owner is a player or an NPC make the enemy aggressive.
                if (xAtPhase.xOwner.GetTrueOwner() is PlayerEntity || xAtPhase.xOwner.GetTrueOwner() is NPC)
                {
                    MakeAggro();
                }
            }

            if (xAtPhase.xOwner != null)
            {
                v2LastHitDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos );
            }
        }

        /// <summary>
        /// Called when this enemy's attack connects. An unshielded hit spawns a bite effect at the
        /// impact point, raised by this enemy's virtual height and attached to the transform of
        /// xBaseStats.xOwner, if effects are on.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Bite3, RenderMaster.SubRenderLayer.Unregistered));

                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }

            // Being blocked by a shield (not a barrier) stalls the next re-plan for 40 ticks, or
            // 60 against a perfect stance.
            if (xAtColData.bShielded && !xAtColData.bByBarrier)
            {
                iNextHardUpdate = 40;
                if (xBaseStats.bPerfectStance)
                {
                    iNextHardUpdate = 60;
                }
            }
        }
        /// <summary>
        /// Client side of the instructions: 0 matches MakeAggro's speed, 1 sets 1.4, and 2 expects
        /// at least two parameters (fling X and Y) and runs Kill with them.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0 )
            {
                xOwner.xBaseStats.fMovementSpeed = 1.8f;
            }
            else if (byInstructionID == 1)
            {
                xOwner.xBaseStats.fMovementSpeed = 1.4f;
            }
            else if (byInstructionID == 2)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
                bRunClientUpdate = true;
            }
        }
        public override void OnGenericOutsideInstruction(int iID)
        {
        }

    }
}
