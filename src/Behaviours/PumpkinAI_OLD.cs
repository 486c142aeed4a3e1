/*
 * Drives a pumpkin enemy through a small state machine run from OnUpdate. iMeriGoRound picks the
 * phase: 0 looks for the nearest target, 1 wanders, 2 makes repeated attack jumps and 3 is
 * stunned. iNextHardUpdate counts down once per update, and it must reach zero while the animation
 * is move-cancellable before a new phase decision is made. Between decisions, Move pushes the
 * owner along v2RandMoveDir, but only on certain run frames. While a catch mode is attached, the
 * normal phases are skipped and the pumpkin lines up 30 units beside the other actor. On a server,
 * speed changes and jump positions are sent to clients as numbered instructions, which
 * InstructionsFromServer replays.
 */
namespace Behaviours
{
    using Microsoft.Xna.Framework;
    using SoG;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Old AI for the pumpkin.
    /// </summary>
    public class PumpkinAI_OLD : EnemyBehaviour
    {
        /// <summary>
        /// How long is this guy allowed to chase you when you run away?
        /// </summary>
        public float fFurthestAllowedDistance = 140;

        /// <summary>
        /// Increased by one at the start of every OnUpdate after the first-update setup.
        /// </summary>
        private int iCounter;

        /// <summary>
        /// Countdown in updates, lowered once per OnUpdate. A new phase decision is only made once
        /// it is zero or below, so values such as 28, 32 and 40 set how long the current direction
        /// or animation lasts.
        /// </summary>
        private int iNextHardUpdate;

        /// <summary>
        /// Phase selector read by OnUpdate: 0 chase search, 1 wandering, 2 attack jumping, 3
        /// stunned. Hit handlers and PlayerRemovedFromPlay also write to it.
        /// </summary>
        private int iMeriGoRound;

        /// <summary>
        /// Remaining decision ticks in the wandering or stunned phase. The phase ends when this
        /// drops to zero or below.
        /// </summary>
        private int iSubMeri;

        private Item xItemLockedOnto;

        /// <summary>
        /// Set on the first update, and always remembered after that.
        /// </summary>
        private bool bInited;

        private bool bTotallyMad;

        private float fAttackDistance = 30;

        public int iCurrentAggroJumps;

        public int iMaxAggroJumps = 5;

        private Vector2 v2RandMoveDir = Vector2.Zero;



        /// <summary>
        /// Constructor. Nothing special about his.
        /// </summary>
        public PumpkinAI_OLD(Enemy xEnemy)
        {

            // Every other member reads the enemy through xOwner, so it has to be set before any
            // callback runs.
            this.xOwner = xEnemy;

            // In roguelike mode the pumpkin starts with the same 1000 chase range that
            // MakeAgressive gives.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                this.fFurthestAllowedDistance = 1000;
            }
        }


        public override void MakeAgressive()
        {
            // Raises the chase limit used both for picking a target in phase 0 and for giving up a
            // chase in phase 2.
            this.fFurthestAllowedDistance = 1000;
        }


        /// <summary>
        /// Stops the current behaviour if the player we locked onto left play.
        /// </summary>
        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
            if (this.xPlayerLockedOnto == xActor)
            {
                // Dropping to phase 0 stops the jump phase. That phase reads the locked player's
                // position on each jump, so the next decision searches for a new target instead.
                this.iMeriGoRound = 0;
            }

            base.PlayerRemovedFromPlay(xActor);
        }


        /// <summary>
        /// Called if this enemy spawned with respawn parameters.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            // The length check guards against an empty parameter array before index 0 is read.
            if (afValues.Length >= 1)
            {
                // If values[0] is 1 (high possibility) we spawn as attacking.
                if (afValues[0] == 1)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(12);
                }
            }
        }


        /// <summary>
        /// Called when this guy is caught. Shows an exclamation and speeds him up.
        /// </summary>
        public override void ToBeCaught()
        {

            // The emote is created at the origin and then attached to the owner's transform below,
            // so it follows the pumpkin.
            IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered));

            xEffect.xRenderComponent.xTransform = this.xOwner.xTransform;
            // Drawn 20 units above the pumpkin's position.
            xEffect.xRenderComponent.v2OffsetRenderPos.Y = -20;

            // Being caught switches the pumpkin to its fast speed, and on a server the clients are
            // told as well.
            BeQuick();
        }


        /// <summary>
        /// Called upon the end of a catch mode begun by this enemy.
        /// </summary>
        public override void EndCatch()
        {
        }

        /// <summary>
        /// Make this guy move... somewhat smooth with animations. 
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            // Only animations with ID 7 or below move the pumpkin. The stun animation (8 plus the
            // facing direction) and spawn animation 12 keep it in place.
            if (this.xOwner.xRenderComponent.GetCurrentAnimation().iID > 7)
            {
                return;
            }

            int iCurFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            // Only move during run animation..
            if (Utility.IsWithinRange(iCurFrame, 1, 5))
            {
                // The step is direction times movement speed. In catch mode the direction may be
                // shorter than 1, which slows the approach further.
                this.xOwner.xTransform.v2Pos += v2MoveDir * this.xOwner.xBaseStats.fMovementSpeed;
            }
        }

        /// <summary>
        /// Called when our attack hits something. Shows a hit effect, or gets stunned by a perfect guard.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // An unshielded hit gets a visual effect; a shielded one may stun the pumpkin instead.
            if (!xAtColData.bShielded)
            {

                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                        new SortedAnimated(
                        xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                        RenderMaster.SubRenderLayer.Unregistered));

                    xEffect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    // The effect follows the struck target's transform and is lifted 10 units,
                    // with the pumpkin's virtual height added so it appears at attack height.
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else 
            {
                // Only a perfect guard stuns the pumpkin. It enters phase 3 with two stun ticks,
                // its direction and attack are cleared, and it waits 28 updates before the first
                // stun tick.
                if (xBaseStats.iPerfectGuardBonus > 0)
                {
                    iSubMeri = 2;
                    iMeriGoRound = 3;
                    v2RandMoveDir = Vector2.Zero;
                    iNextHardUpdate = 28;
                    xOwner.xAttackPhase.CancelPhase();
                    // Animation 8 plus the facing direction is above Move's ID limit, so the
                    // pumpkin stays still while it plays.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                }
            }
        }


        /// <summary>
        /// Creates some nice slime splashes.
        /// </summary>
        public void AddHitEffect()
        {
            if (!Program.GetTheGame().bEffectsOn)
            {
                return;
            }

            // Uses the visual random source, so these particles do not draw from the logic random
            // used for AI decisions.
            System.Random xRandom = Program.GetTheGame().randomInVisual;

            Vector2 v2Pos = (this.xOwner.xTransform.v2Pos + new Vector2(0, -3));

            for (int i = 0; i < 6; i++)
            {
                // Each component lies between -1 and 1. An exact zero vector is replaced by (1, 0)
                // so the normalisation below has a direction to work with.
                Vector2 v2Dir = new Vector2(-1f + (float)xRandom.NextDouble() * 2, -1f + (float)xRandom.NextDouble() * 2);

                if (v2Dir == Vector2.Zero)
                {
                    v2Dir = new Vector2(1, 0);
                }
                v2Dir.Normalize();

                // One random value sets both the lifetime, 35 to 60 updates, and the time warp
                // below. For example, 0.4 gives a lifetime of 35 + 10 = 45 and a warp of 0.7 + 0.4
                // × 0.6 = 0.94, so longer-lived particles animate faster.
                float fRandomTimeWarp = (float)xRandom.NextDouble();

                // The particle speed is the unit direction times a value from 0.5 to 2.5.
                SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(
                        v2Pos,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle,
                        v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f),
                        35 + (int)(25f * fRandomTimeWarp),
                        25,
                        0.9f,
                        RenderMaster.SubRenderLayer.Unregistered));

                xEffect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                ((xEffect.xRenderComponent as AnimatedRenderComponent)).fAnimationTimeWarp = (0.7f + fRandomTimeWarp * (1.3f - 0.7f));
            }
        }


        /// <summary>
        /// Handles special networking related to Pumpkin AI. Only called on the client.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction IDs: 0 is the slime splash, 1 and 2 copy the server's speed changes, and
            // 3 snaps to the position the server last reported at a jump.
            if (byInstructionID == 0)
            {
                this.AddHitEffect();
            }
            else if (byInstructionID == 1)
            {
                this.BeSlow();
            }
            else if (byInstructionID == 2)
            {
                this.BeQuick();
            }
            else if (byInstructionID == 3)
            {
                this.xOwner.xTransform.v2Pos = xOwner.xTransform.v2ServerPos;
            }
        }

        private void BeSlow()
        {
            // Fixed wandering speed, used while no target is in range.
            this.xOwner.xBaseStats.fMovementSpeed = 0.5f;

            // Only the server sends instruction 1, so clients apply the same speed without sending
            // it back.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendClientInstruction(1);
            }
        }

        private void BeQuick()
        {
            // Chase speed is 1.5 plus 0.25 for each difficulty step, plus 1 for an elite. For
            // example, difficulty 2 on an elite gives 1.5 + 0.5 + 1 = 3.0.
            this.xOwner.xBaseStats.fMovementSpeed = (1.5f + (0.25f * (CAS.DifficultySetting)) + (bIsElite ? 1 : 0));

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendClientInstruction(2);
            }
        }


        /// <summary>
        /// Hit by an attack? Stop and get hurt!
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Any attack with breaking power of zero or more interrupts the pumpkin and puts it in
            // phase 3. An elite gets zero stun ticks, so its first stun decision returns it to
            // phase 0, while a normal pumpkin gets two.
            if(xAtPhase.xStats.iBreakingPower >= 0)
            {
                this.iSubMeri = 2 - (bIsElite ? 2 : 0);
                this.iMeriGoRound = 3;                
                this.v2RandMoveDir = Vector2.Zero;
                this.iNextHardUpdate = 28;
                // Cancelling the attack phase stops a jump already in progress from going on after
                // the hit.
                xOwner.xAttackPhase.CancelPhase();
            }
        }


        /// <summary>
        /// Handles the animation callback.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {

            // A callback whose first value is 0 ends the current wait, so the next decision
            // happens as soon as the animation allows it.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                iNextHardUpdate = 0;
            }

        }


        /// <summary>
        /// Carries out pumpkin behaviour.
        /// </summary>
        public override void OnUpdate()
        {
            // Set this.
            if (bInited == false)
            {
                // On the first update the pumpkin starts in phase 1 with 5 minus the player count
                // as its wander ticks. With one player that is 4; with five or more it is zero or
                // below, so it searches for a target at its first decision.
                bInited = true;

                this.iMeriGoRound = 1;
                this.iSubMeri = 5 - Program.GetTheGame().dixPlayers.Count;
            }
            this.iCounter++;

            // If we have a target Direction..          
            if (v2RandMoveDir != Vector2.Zero && iNextHardUpdate > 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                // The pumpkin keeps moving toward the set direction until the countdown ends or
                // the animation stops allowing movement. This runs before the catch check, so
                // catch-mode approach also moves through here.
                Move(v2RandMoveDir);
            }            

            // Before moving on... if we are in catch mode...
            if (this.xCatchMode != null)
            {
                // In catch mode the countdown is lowered here instead of at the shared decrement
                // below, because this branch returns early.
                iNextHardUpdate--;
                if (this.xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy)
                {
                    float fDistance = 999999;
                    
                    // We are battling... recalculate some things...
                    WorldActor xOtherCatch = this.xCatchMode.xView.xEntity;

                    // The goal is a point 30 units to whichever side of the other actor faces the
                    // pumpkin.
                    Vector2 v2Goal = xOwner.xTransform.v2Pos;

                    if (xOtherCatch == null)
                    {
                        // No actor to line up with; the goal stays where we are.
                    }
                    else if (xOtherCatch.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                    {
                        // Player is on the right, we want to be to his left.
                        v2Goal = xOtherCatch.xTransform.v2Pos - new Vector2(30, 0); 
                    }
                    else
                    {
                        v2Goal = xOtherCatch.xTransform.v2Pos + new Vector2(30, 0); 
                    }

                    fDistance = Vector2.Distance(v2Goal, xOwner.xTransform.v2Pos);

                    // With no actor there is nothing to line up with, so no decision is made.
                    if (xOtherCatch != null && iNextHardUpdate <= 0)
                    {
                        // If we are nearby and we want to catch...
                        if (fDistance < 5)
                        {
                            // Within 5 units of the goal the mini game starts, and the pumpkin
                            // turns toward the other actor with animation 1 or 3.
                            this.xCatchMode.EnterMiniGame();

                            if (xOtherCatch.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.UseAnimationDefault);
                            }
                            v2RandMoveDir = Vector2.Zero;
                        }

                            // Else if someone was nearby...
                        else
                        {
                            // Otherwise the pumpkin heads for the goal for up to 40 updates.
                            // Within 36 units, the unit direction is scaled by distance over 36;
                            // at 18 units, for example, it moves at half speed, which eases it
                            // into place.
                            iNextHardUpdate = 40;
                            v2RandMoveDir = v2Goal - xOwner.xTransform.v2Pos;
                            // A zero offset is replaced by (1, 0) before normalising.
                            if (v2RandMoveDir == Vector2.Zero)
                            {
                                v2RandMoveDir = new Vector2(1, 0);
                            }
                            v2RandMoveDir.Normalize();

                            if (fDistance < 36)
                            {
                                v2RandMoveDir *= fDistance / 36;
                            }

           
                            Byte DDD = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);


                            xOwner.xRenderComponent.SwitchAnimation(DDD, Animation.CancelOptions.RestartIfPlaying);
                        }
                    }
                }

                // The server position is synced even on this early return, so catch-mode movement
                // is also what clients see.
                this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
                return;
            }
            
            iNextHardUpdate--;

            // If we are still following a direction and our animation isn't cancelled...
            if (!(v2RandMoveDir != Vector2.Zero && iNextHardUpdate > 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable))
            {
                // Else OK -- we just finished rotating to a direction or finished playing an animation, wuddaya wanna do?
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
                {
                    // Start grabbing lots of handy variables...
                    Game1 xGame = Program.GetTheGame();
                    // Uses the logic random source for AI decisions, separate from the visual one
                    // used by the hit effect.
                    Random random = Program.GetTheGame().randomInLogic;
                    float fDistance = 50000;
                    WorldActor Player = null;

                    // Looking for someone to chase...
                    if (this.iMeriGoRound == 0)
                    {
                        List<WorldActor> xPlayers = xGame._Enemy_GetTargetList(this, true);
                        foreach (WorldActor xPlayer in xPlayers)
                        {
                            float fPlayerDistance = Vector2.Distance(xPlayer.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
                            // Only targets strictly closer than fFurthestAllowedDistance count,
                            // and the nearest of them wins. If none qualify, the locked player
                            // becomes null.
                            if (fPlayerDistance < fFurthestAllowedDistance)
                            {
                                if (fPlayerDistance < fDistance)
                                {
                                    Player = xPlayer;
                                    fDistance = fPlayerDistance;
                                }
                            }
                        }
                        this.xPlayerLockedOnto = Player;

                        // Is there a suitable player to chase down?
                        if (this.xPlayerLockedOnto != null)
                        {
                            // ATTACK!!! great speed for your attack!
                            this.BeQuick();

                            // The first jump aims at the target, uses the attack animation for
                            // that direction (direction + 4), and moves to phase 2 with the aggro
                            // jump count at 1.
                            this.iNextHardUpdate = 32;
                            Vector2 v2MoveDir = (this.xPlayerLockedOnto.xTransform.v2Pos - this.xOwner.xTransform.v2Pos);
                            v2MoveDir.Normalize();
                            this.v2RandMoveDir = v2MoveDir;
                            this.iMeriGoRound = 2;
                            this.iCurrentAggroJumps = 1;
                            xGame._Enemy_EnterAttackAnimation(xOwner,
                                (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4));
                        }

                        // Else, just wander around okay.
                        else
                        {

                            this.BeSlow();

                            // random.Next(10) gives 0 to 9, so values 0 to 3 start a walk: a 4 in
                            // 10 chance.
                            if (random.Next(10) <= 3)
                            {
                                this.v2RandMoveDir = new Vector2((float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1);
                                this.v2RandMoveDir.Normalize();
                                this.iMeriGoRound = 1;
                                // Walks last 1 to 4 extra ticks of 40 updates after the first 40.
                                // With 3 extra ticks, for example, the pumpkin walks for 40 + 40 +
                                // 40 = 120 updates, because the third tick also ends the walk.
                                this.iSubMeri = 1 + random.Next(4);
                                this.iNextHardUpdate = 40;
                                Byte bDir2 = Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir);
                                xOwner.xRenderComponent.SwitchAnimation(bDir2, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            else
                            {
                                this.v2RandMoveDir = Vector2.Zero;
                                // Otherwise the pumpkin stands still for 40, 80 or 120 updates
                                // before searching again.
                                this.iNextHardUpdate = 40 * (random.Next(3) + 1);
                            }
                        }
                    }

                    // If we are exploring...
                    else if (this.iMeriGoRound == 1)
                    {
                        // Each wander tick uses up one tick and grants 40 more updates in the same
                        // direction, until the count reaches zero.
                        iSubMeri--;

                        this.iNextHardUpdate = 40;
                        if (iSubMeri <= 0)
                        {
                            this.iMeriGoRound = 0;
                            // At the end of a walk the pumpkin faces the way it was walking, and
                            // its direction is cleared so it stops.
                            this.xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir), Animation.CancelOptions.IgnoreIfPlaying);
                            this.v2RandMoveDir = Vector2.Zero;
                        }
                    }

                    // If we are jumping to attack...
                    else if (this.iMeriGoRound == 2)
                    {
                        // Check if we need to halt as chase was too long...
                        if (Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.xTransform.v2Pos) > fFurthestAllowedDistance)
                        {
                            // If the target is too far away, the chase ends. The countdown is set
                            // to 0 so a new search can run at the next eligible update, and the
                            // position is synced before the early return.
                            this.v2RandMoveDir = Vector2.Zero;
                            this.iNextHardUpdate = 0;
                            this.iMeriGoRound = 0;
                            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
                            return;
                        }

                        // Each further jump re-aims at the target's current position and waits 32
                        // updates.
                        Vector2 v2MoveDir = (this.xPlayerLockedOnto.xTransform.v2Pos - this.xOwner.xTransform.v2Pos);
                        v2MoveDir.Normalize();
                        this.v2RandMoveDir = v2MoveDir;
                        this.iNextHardUpdate = 32;
                        this.iCurrentAggroJumps++;
                        xGame._Enemy_EnterAttackAnimation(xOwner,
                            (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4));

                        // Tells clients to snap to the server position at each jump, which keeps
                        // them from drifting.
                        this.SendClientInstruction(3);

                        
                    }
                    // Got hit, stay stunned and face the player
                    else if (this.iMeriGoRound == 3)
                    {
                        // Each stun tick waits 32 updates and uses up one tick. If a player is
                        // locked, the pumpkin turns to face them; otherwise it replays its current
                        // facing.
                        this.iNextHardUpdate = 32;
                        this.iSubMeri--;

                        if (this.xPlayerLockedOnto != null)
                        {
                            Vector2 v2MoveDir = (this.xPlayerLockedOnto.xTransform.v2Pos - this.xOwner.xTransform.v2Pos);
                            v2MoveDir.Normalize();
                            this.iNextHardUpdate = 32;
                            this.iCurrentAggroJumps++;
                            this.xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2MoveDir), Animation.CancelOptions.RestartIfPlaying);
                        }
                        else
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
                        }

                        if (iSubMeri <= 0)
                        {
                            // Once the stun ticks run out, the pumpkin goes back to searching for
                            // a target.
                            this.iMeriGoRound = 0;
                        }
                    }

                    else if (this.iMeriGoRound == 100)
                    {
                        // Moves from 100 to 101, waits 122 updates and plays animation 9 (101 -
                        // 100 + 8).
                        this.iMeriGoRound++;
                        if (this.iMeriGoRound > 103)
                        {
                            iMeriGoRound = 100;
                        }
                        this.iNextHardUpdate = 122;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.iMeriGoRound - 100 + 8), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }


            // The server position mirrors the local one at the end of every normal update, and
            // instruction 3 reads it on clients.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }


    }
}
