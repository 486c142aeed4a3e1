/*
 * Drives a boss enemy as a tick-based state machine: on the authority it walks to and
 * melee-attacks a locked target, takes its money on hit and alternates two special attacks.
 * OnUpdate runs each tick, picks the target and path and starts states. Animation callbacks move
 * the attack sequences forward: a dash, a lobbed big-snowball barrage and a jump followed by a
 * burst of small snowballs. Dashes, jumps and death go to clients as numbered instructions, and
 * snowballs as typed messages that carry spell ids, so client projectiles get the same ids.
 * enCurrentAction, iCounter and iNextHardUpdate are shared by the update, hit and callback
 * handlers, so each state change resets the one its branch reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    /// <summary>
    /// Holds the boss's per-instance state; xOwner, xPlayerLockedOnto, xTauntSource, lxPath and
    /// bDojoVersion come from EnemyBehaviour and are read and written here as shared state.
    /// </summary>
    public class FrostlingBossAI : EnemyBehaviour
    {

        #region Variables
        /// <summary>
        /// Ticks since the last state start; OnUpdate and OnClientUpdate increment it, and dash,
        /// jump and path checks compare against it after it is reset to 0.
        /// </summary>
        int iCounter = 0;
        /// <summary>
        /// Countdown decremented every OnUpdate; it paces the target search (set to 20) and ends
        /// TakingDamage or NormalAttack when it reaches exactly 0.
        /// </summary>
        int iNextHardUpdate;
        /// <summary>
        /// Added to the owner's bonus money when the boss dies, so the death drop includes it.
        /// </summary>
        public int iStolenMoney;
        /// <summary>
        /// Set once by Kill; it stops AI updates and lets only the death drift run from then on.
        /// </summary>
        bool bGonnaDie = false;
        /// <summary>
        /// Scale on the death drift; MoveInDeath lowers it by rendered frame, 1 then 0.85 then 0.
        /// </summary>
        float fDeathSpeed = 1f;
        int iCurrentSpeed = 0;
        /// <summary>
        /// Records iExisted when the dash build-up starts; OnTaunted moves it back 60 ticks.
        /// </summary>
        int iCounterAtLastDashAttack;
        /// <summary>
        /// Ticks since spawn, never reset; the first 60 are idle, and the special-attack cooldown
        /// and HP threshold are measured against it.
        /// </summary>
        int iExisted;
        /// <summary>
        /// Small snowballs left in the jump burst; each animation event with value 2 in
        /// SnowMachineGun_Go throws one and decrements it.
        /// </summary>
        int iSnowBallsToThrow = 0;

        /// <summary>
        /// Search radius for a target; grows by 150 while a target is already locked, so a target
        /// stays locked at a greater range than the one at which it was first found.
        /// </summary>
        public float fAggroDistance = 200f;

        /// <summary>
        /// Current state; the update, the client update, hit handlers and animation callbacks all
        /// branch on it and overwrite it.
        /// </summary>
        public Action enCurrentAction;

        /// <summary>
        /// Per-tick movement direction, scaled by movement speed in OnUpdate; after Kill it holds
        /// the death fly vector instead, which is why OnHitByAttack leaves it alone once bGonnaDie
        /// is set.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Dash endpoints fixed when the dash starts; each dash tick adds one eighth of their
        /// difference to the position.
        /// </summary>
        Vector2 v2DashSource = Vector2.Zero;
        Vector2 v2DashTarget = Vector2.Zero;

        /// <summary>
        /// Jump endpoints; the target is chosen in OnUpdate or OnAttackHit, the source is taken
        /// when the jump animation event fires.
        /// </summary>
        Vector2 v2JumpSource = Vector2.Zero;
        Vector2 v2JumpTarget = Vector2.Zero;

        /// <summary>
        /// Tick of the last special-attack start, compared against iExisted for the cooldown; the
        /// start value 300 delays the first special, and close-range hits lower it by 10 each.
        /// </summary>
        int iCounterAtLastDashSnowball = 300;

        /// <summary>
        /// Remembers which special ran last so OnUpdate alternates; starting at SpecialAttack_Go
        /// makes the first special the jump and snowball burst.
        /// </summary>
        public Action enLastChosenSpecialAction = Action.SpecialAttack_Go;

        /// <summary>
        /// States of the boss; the lower group is plain movement and recovery, the SpecialAttack_
        /// and SnowMachineGun_ groups are the two multi-step specials entered from Walkin.
        /// </summary>
        public enum Action
        {
            Chillin = 0,
            Walkin,
            Dashing,
            NormalAttack,
            TakingDamage,

            SpecialAttack_PreSnowBarrage,
            SpecialAttack_BuildUp,
            SpecialAttack_Go,
            SnowMachineGun_JumpPrepare,
            SnowMachineGun_Jump,
            SnowMachineGun_Go,
        }

        #endregion
        public SoG.StaticRenderComponent xShadowRC;

        /// <summary>
        /// Attaches to the given enemy; in RogueLike mode the boss aggroes from 1000 units instead
        /// of 200.
        /// </summary>
        public FrostlingBossAI(SoG.Enemy xEnemy)
        {
            this.xOwner = xEnemy;

            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000f;
        }

        /// <summary>
        /// Raises the search radius to 1000 so the boss finds targets far away; the +150 lock bonus
        /// still applies on top.
        /// </summary>
        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000f;
        }
        /// <summary>
        /// Locks onto whoever taunted the boss, in addition to the base taunt handling.
        /// </summary>
        public override void OnTaunted(SoG.WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            this.xPlayerLockedOnto = xTauntSource;
            // Shifts the stored dash tick 60 back, as if the last dash build-up began 60 ticks
            // earlier.
            this.iCounterAtLastDashAttack -= 60;
        }

        #region Event Driven Stuff
        /// <summary>
        /// On any role but client, turns the killing blow into a fly vector, applies the death
        /// locally and sends it to clients as instruction 2, which InstructionsFromServer passes to
        /// Kill.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                // Unit vector pointing from the killer to the boss, so the body flies away from
                // the hit.
                Vector2 v2Fly = SoG.Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                // The killer's damage modifier scales the fly vector, capped at 1.5; a modifier of
                // 2.0 yields a vector of length 1.5, and one of 0.8 yields 0.8.
                float fMod = xKillingAP.xStats.fDamageModifier;
                if (fMod > 1.5f)
                    fMod = 1.5f;
                v2Fly *= fMod;
                

                Kill(v2Fly);
                // Clients receive the same vector so their death drift matches the server's.
                SendClientInstruction(2, new float[] { v2Fly.X, v2Fly.Y });
            }
        }
        /// <summary>
        /// Puts the boss into its death state once; later calls return at the guard, so a server
        /// kill and a server instruction arriving together do not repeat the effects.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
                return;

            // A large countdown so no timed state change based on iNextHardUpdate fires during the
            // death animation.
            iNextHardUpdate = 20000;

            // Picks one of two death animations by the horizontal sign of the fly direction; zero
            // X uses the second.
            if (v2FlyDir.X < 0)
                this.xOwner.xRenderComponent.SwitchAnimation(10002, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            else
                this.xOwner.xRenderComponent.SwitchAnimation(10003, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            // Removes combat colliders so the body can neither hit nor be hit, and turns movement
            // colliders to ghost so the drift passes through others.
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);

            // Reuses the movement direction as the fly vector that MoveInDeath applies every tick.
            v2RandMoveDir = v2FlyDir;

            this.xOwner.xAttackPhase.CancelPhase();

            // Stops taking animation and position from the server so each side plays its local
            // drift.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;

            this.bGonnaDie = true;
            // Adds iStolenMoney to the bonus money on the owner.
            xOwner.iBonusMoney += iStolenMoney;

            SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.FrostlingBossDeathMace, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual), 120));
        }

        /// <summary>
        /// Client-side tick: plays the dash and jump movement started by server instructions;
        /// decisions and snowballs come from the server.
        /// </summary>
        public override void OnClientUpdate()
        {
            // Runs before the death check, so the drift runs on every client tick; v2RandMoveDir
            // is whatever was last set on this client.
            MoveInDeath();

            if (bGonnaDie)
                return;

            // Counted only while alive, matching the server's dash and jump timing from
            // instruction receipt.
            iCounter++;

            // Mirrors the server dash: ticks 1 to 7 after the reset each add one eighth of
            // source-to-target and leave a ghost image, tick 8 restores movement collision, tick
            // 60 returns to Chillin.
            if (enCurrentAction == Action.SpecialAttack_Go)
            {
                if (iCounter < 8)
                {
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                    Vector2 v2Dash = v2DashTarget - v2DashSource;
                    v2Dash /= 8f;

                    xOwner.xTransform.v2Pos += v2Dash;
                }
                else if (iCounter == 8)
                {
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
                }
                else if (iCounter >= 60)
                {
                    // Resetting resistance to -1 makes any attack with breaking power of -1 or
                    // more able to stagger the boss again.
                    this.enCurrentAction = Action.Chillin;
                    this.xOwner.xBaseStats.iKnockbackResistance = -1;
                }
            }
            else if (enCurrentAction == Action.SnowMachineGun_Jump)
            {
                // Mirrors the jump like the dash; the client does not enter the snowball burst
                // itself, it only returns to the facing's idle animation at tick 20.
                if (iCounter < 8)
                {
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                    Vector2 v2Jump = v2JumpTarget - v2JumpSource;
                    v2Jump /= 8f;

                    xOwner.xTransform.v2Pos += v2Jump;
                }
                else if (iCounter == 8)
                {
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);

                }
                else if (iCounter == 20)
                {
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                }
            }
        }
        #endregion

        public void ChangeSpeed(int iDrive)
        {
        }

        /// <summary>
        /// Drifts the body along v2RandMoveDir with a speed that falls with the death animation's
        /// rendered frame: full speed early, 0.85 within range 6 to 8, still beyond 8.
        /// </summary>
        public void MoveInDeath()
        {
            // Reads the frame of whatever animation is playing, so this is frame-based rather than
            // tick-based.
            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (SoG.Utility.IsWithinRange(iFrame, 6, 8))
                fDeathSpeed = 0.85f;
            else if (iFrame > 8)
            {
                fDeathSpeed = 0f;
            }
            // While alive on the server this is not called; OnUpdate calls it only after Kill.
            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;
        }

        /// <summary>
        /// Scales max HP to 0.2 + 0.8 per player and refills HP; with base 1000, two players give
        /// 1800 and three give 2600, one player keeps 1000.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            // Truncates after scaling, so fractional HP is dropped.
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iBaseMaxHP * (.2f + .8f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iBaseMaxHP;
        }
        /// <summary>
        /// Runs when the boss's own attack lands; the dojo variant turns any hit into a jump,
        /// otherwise an unshielded hit on a player takes money and drops it as coins at the player.
        /// </summary>
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            // The dojo variant skips the money steal and starts the jump burst at once, setting up
            // the same state OnUpdate would.
            if (this.bDojoVersion && xPlayerLockedOnto != null)
            {
                this.enLastChosenSpecialAction = Action.SnowMachineGun_Go;
                this.xOwner.xBaseStats.iKnockbackResistance = 11;
                this.iCounter = 0;
                this.enCurrentAction = Action.SnowMachineGun_JumpPrepare;

                Vector2 v2JumpTargetTemp = Vector2.Zero;

                // Jump lands 120 units left of the target; the jump itself starts when the
                // animation event with value 1 fires.
                v2JumpTargetTemp = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(-120,0);
                v2JumpTarget = v2JumpTargetTemp;
                byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(v2JumpTarget - xOwner.xTransform.v2Pos));

                // Animation ids here are a base plus the facing byte; base 24 is the jump-prepare
                // set also used by OnUpdate.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(24 + byAnimDir));
                v2RandMoveDir = Vector2.Zero;
                return;
            }

            // Shielded hits neither show the impact effect nor take money.
            if (!xAtColData.bShielded)
            {
                if (SoG.Program.game.bEffectsOn)
                {
                    // The impact effect follows the hit actor's transform, drawn 10 units up and
                    // raised by the boss's virtual height.
                    var hitPang = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    hitPang.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    hitPang.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    hitPang.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }

                // Only player entities lose money; other actors hit here just get the effect.
                SoG.PlayerEntity xPEn = xBaseStats.xOwner as SoG.PlayerEntity;

                if (xPEn != null)
                {
                    int iStealFunds = xPEn.Owner.xInventory.GetMoney();

                    // Amount taken is the smaller of 5% of funds plus 5 to 24 and a cap of 50 to
                    // 69; with 400 gold that is 25 to 44, with 2000 gold the cap wins, 50 to 69.
                    int iMoneyToRemove = (int)Math.Min((iStealFunds / 20f) + SoG.CAS.RandomInLogic.Next(20) + 5f, (float)(SoG.CAS.RandomInLogic.Next(20)) + 50);
                    // Never takes more than the player holds, so a player with 12 loses 12 and one
                    // with 0 loses nothing.
                    if (iMoneyToRemove > iStealFunds)
                        iMoneyToRemove = iStealFunds;
                    if (iMoneyToRemove > 0)
                    {
                        xPEn.Owner.xInventory.AddMoney(-iMoneyToRemove);
                        xPEn.Owner.xGUIStuff.RefreshGoldTimer();

                        // Splits the amount into coin counts: above 30 takes 25 for a small gold
                        // coin, then above 10 takes 10 for a big silver, and the rest of 10 or
                        // less becomes small silver, one each.
                        int iSC = 0;
                        int iBC = 0;
                        int iBG = 0;
                        // Trace for 57: gold 1 leaves 32, big silver leaves 22, then 12, then 2,
                        // and the 2 becomes two small silver, so 1 gold, 3 big silver, 2 small
                        // silver.
                        while (iMoneyToRemove > 0)
                        {
                            if (iMoneyToRemove > 30)
                            {
                                iBG++;
                                iMoneyToRemove -= 25;
                            }
                            if (iMoneyToRemove > 10)
                            {
                                iBC++;
                                iMoneyToRemove -= 10;
                            }
                            else if (iMoneyToRemove <= 10)
                            {
                                iSC += iMoneyToRemove;
                                iMoneyToRemove = 0;
                            }
                        }
                        // Each coin spawns at the player on their collision layers with a random
                        // velocity between -2 and 2 on each axis.
                        for (int i = 0; i < iSC; i++)
                            SoG.Program.game._EntityMaster_AddItem(SoG.ItemCodex.ItemTypes._Coin_SmallSilver, xPEn.xTransform.v2Pos, xPEn.xRenderComponent.fVirtualHeight, xPEn.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)SoG.CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)SoG.CAS.RandomInLogic.NextDouble() * 4f - 2));
                        for (int i = 0; i < iBC; i++)
                            SoG.Program.game._EntityMaster_AddItem(SoG.ItemCodex.ItemTypes._Coin_BigSilver, xPEn.xTransform.v2Pos, xPEn.xRenderComponent.fVirtualHeight, xPEn.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)SoG.CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)SoG.CAS.RandomInLogic.NextDouble() * 4f - 2));
                        for (int i = 0; i < iBG; i++)
                            SoG.Program.game._EntityMaster_AddItem(SoG.ItemCodex.ItemTypes._Coin_SmallGold, xPEn.xTransform.v2Pos, xPEn.xRenderComponent.fVirtualHeight, xPEn.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)SoG.CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)SoG.CAS.RandomInLogic.NextDouble() * 4f - 2));
                    }
                }
            }
        }

        /// <summary>
        /// Client handler for snowball and target messages; the first byte picks the kind and the
        /// rest must be read in the order the server wrote it.
        /// </summary>
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            // Kind 0 is a target actor, 1 a small snowball, 2 one big snowball, 3 a batch of big
            // snowballs.
            byte byType = msg.ReadByte();
            switch (byType)
            {
                case 0: //Target
                    SoG.WorldActor xPot;
                    xPot = SoG.Program.game._EntityMaster_ReadActor(msg);

                    this.xPlayerLockedOnto = xPot;
                    CreateTargetEffect();
                    break;
                case 1: //SnowBall Shot
                    // Sets the shared id pool to the server's id; ThrowSnowBall takes iIDPool and
                    // then increments it, so the client projectile gets exactly this id.
                    SoG.ISpellInstance.iIDPool = msg.ReadUInt16();

                    Vector2 v2Dir;
                    v2Dir = new Vector2(msg.ReadSingle(), msg.ReadSingle());

                    ThrowSnowBall(v2Dir, false);
                    break;
                case 2: //Big SnowBall Shot
                    // Big snowball: same id handoff, then the landing point instead of a
                    // direction.
                    SoG.ISpellInstance.iIDPool = msg.ReadUInt16();

                    Vector2 v2Targ;
                    v2Targ = new Vector2(msg.ReadSingle(), msg.ReadSingle());

                    ThrowBigSnowBall(v2Targ, false);
                    break;
                case 3: //Big SnowBall Shots
                    // Batch: one starting id, a count byte, then that many X,Y pairs; each
                    // ThrowBigSnowBall increments the pool, so ids follow the server's consecutive
                    // ones.
                    SoG.ISpellInstance.iIDPool = msg.ReadUInt16();

                    byte byFUUUCK;
                    byFUUUCK = msg.ReadByte();
                    for (int h = 0; h < byFUUUCK; h++)
                    {
                        Vector2 v2Targs;
                        v2Targs = new Vector2(msg.ReadSingle(), msg.ReadSingle());

                        // Passing false stops the client from sending, which it never does anyway
                        // since sending requires the server role.
                        ThrowBigSnowBall(v2Targs, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// 0 starts a dash and 1 starts a jump, each to the target given in afParams[0..1]. 2 kills
        /// the boss with the fly vector in afParams[0..1], and 3 only calls ChangeSpeed.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Takes the dash start from the server: same state, counter reset, source and attack
            // animation as OnAnimationCallback, so OnClientUpdate can replay it.
            if (byInstructionID == 0)
            {

                this.enCurrentAction = Action.SpecialAttack_Go;

                this.iCounter = 0;

                v2DashSource = xOwner.xTransform.v2Pos;
                v2DashTarget = new Vector2(afParams[0], afParams[1]); ;
                byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(this.v2DashTarget - this.v2DashSource));
                SoG.Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(20 + byAnimDir));
                // Movement collision stays off during the dash and comes back on tick 8.
                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
            }
            // Jump start; unlike the dash there is no animation switch here.
            if (byInstructionID == 1)
            {
                this.enCurrentAction = Action.SnowMachineGun_Jump;

                this.iCounter = 0;

                v2JumpSource = xOwner.xTransform.v2Pos;
                v2JumpTarget = new Vector2(afParams[0], afParams[1]); ;
                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
            }
            // Instruction 3 has no effect beyond an empty ChangeSpeed call.
            if (byInstructionID == 2)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 3)
            {
                ChangeSpeed(1);
            }
        }
        /// <summary>
        /// Staggers the boss when an attack's breaking power reaches its knockback resistance, but
        /// only from Walkin, Chillin or NormalAttack, so specials continue through hits.
        /// </summary>
        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            // Resistance is 11 during specials and -1 otherwise, so in normal states any attack
            // with breaking power of -1 or more meets this.
            if (xAtPhase.xStats.iBreakingPower >= xOwner.xBaseStats.iKnockbackResistance)
            {
                if (enCurrentAction == Action.Walkin || enCurrentAction == Action.Chillin || enCurrentAction == Action.NormalAttack)
                {
                    // 34 ticks of TakingDamage; OnUpdate returns to Chillin when the countdown
                    // reaches 0.
                    this.iNextHardUpdate = 34;
                    this.enCurrentAction = Action.TakingDamage;
                }
            }
            // A hit from an attacker within 40 units brings the next special 10 ticks closer.
            if (xAtPhase.xOwner != null && Vector2.Distance(xAtPhase.xOwner.GetTrueOwner().xTransform.v2Pos, xOwner.xTransform.v2Pos) < 40)
                iCounterAtLastDashSnowball -= 10;

            // Stops walking on any hit unless dying, so the death fly vector is kept.
            if (!this.bGonnaDie)
                v2RandMoveDir = Vector2.Zero;

            base.OnHitByAttack(xAtColData, xAtPhase);

            SoG.NetworkHelperInterface.NetworkRole enCurRole = SoG.Program.game.xNetworkInfo.enCurrentRole;
        }
        
        #region Monster Movement
        /// <summary>
        /// Server-side animation event handler; the event's first value selects the step: 0 starts
        /// the dash, 1 starts the jump, 2 moves the barrage or snowball burst forward.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            // Clients get these steps through server instructions and messages instead.
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;
            // Dash start: aims at where the target is believed to be 0.2 ahead, or at the current
            // spot when there is no target, and sends the target point as instruction 0.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                this.enCurrentAction = Action.SpecialAttack_Go;
                this.iCounter = 0;

                if (xPlayerLockedOnto != null)
                    v2DashTarget = xPlayerLockedOnto.GetBelievedPosition(.2f);
                else
                    v2DashTarget = xOwner.xTransform.v2Pos;
                v2DashSource = xOwner.xTransform.v2Pos;
                byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(this.v2DashTarget - this.v2DashSource));
                // Attack animations start at base 20 plus the facing byte.
                SoG.Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(20 + byAnimDir));
                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);

                SendClientInstruction(0, new float[] { v2DashTarget.X, v2DashTarget.Y });
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Jump start: v2JumpTarget was chosen when the jump was prepared; only the source
                // is taken now.
                this.enCurrentAction = Action.SnowMachineGun_Jump;

                this.iCounter = 0;

                v2JumpSource = xOwner.xTransform.v2Pos;
                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);

                SendClientInstruction(1, new float[] { v2JumpTarget.X, v2JumpTarget.Y });
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Barrage step: lobs 14 big snowballs around the target, then enters BuildUp;
                // without a target the boss goes idle.
                if (this.enCurrentAction == Action.SpecialAttack_PreSnowBarrage)
                {
                    if (xPlayerLockedOnto != null)
                    {

                        this.enCurrentAction = Action.SpecialAttack_BuildUp;
                        byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) - xOwner.xTransform.v2Pos));
                        // Base 32 plus facing; RestartIfPlaying replays it even if it is already
                        // running.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + byAnimDir), SoG.Animation.CancelOptions.RestartIfPlaying);

                        SoG.OutMessage msg = null;

                        // Count of lobs; it is written to the batch message and loops the same
                        // number of times so the client reads every pair.
                        byte byGonnaLob = 14;
                        // Only the server builds the batch; it records the id pool before the loop
                        // so the client can replay the same ids.
                        if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                        {
                            msg = CreateMessage(false);
                            msg.Write((byte)3);
                            msg.Write(SoG.ISpellInstance.iIDPool);
                            msg.Write(byGonnaLob);
                        }
                       
                        for (int i = 0; i < byGonnaLob; i++)
                        {
                            // Each lob lands at a random direction and distance of 5 to 44 units
                            // around the target's believed position.
                            Vector2 v2Target = xPlayerLockedOnto.GetBelievedPosition(.2f) + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInLogic) * (SoG.CAS.RandomInLogic.Next(40) + 5);

                            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                            {
                                msg.Write(v2Target.X);
                                msg.Write(v2Target.Y);
                            }

                            // Sent as part of the batch, not one by one, hence false.
                            ThrowBigSnowBall(v2Target, false);
                        }

                        // One message carries every lob; msg is null on other roles, so this stays
                        // under the same role check.
                        if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                            SendMessage(msg);
                    }
                    else
                    {
                        this.enCurrentAction = Action.Chillin;
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    }
                }

                else if (this.enCurrentAction == Action.SpecialAttack_BuildUp)
                {
                    // BuildUp step: records the dash tick, turns toward the target, stops walking
                    // and shows the target marker; the dash itself begins at the following event
                    // with value 0.
                    if (xPlayerLockedOnto != null)
                    {
                        iCounterAtLastDashAttack = iExisted;

                        this.iCounter = 0;
                        this.enCurrentAction = Action.SpecialAttack_BuildUp;
                        byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) - xOwner.xTransform.v2Pos));
                        // Base 16 plus facing.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + byAnimDir));
                        v2RandMoveDir = Vector2.Zero;

                        // Also sends the target to clients as message kind 0 when this is the
                        // server.
                        CreateTargetEffect();
                    }
                    else
                    {
                        this.enCurrentAction = Action.Chillin;
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    }
                }

                else
                {
                    // Snowball burst step: while throws remain, each event throws one small
                    // snowball at the target and restarts the throw animation so the next event
                    // comes.
                    if (xPlayerLockedOnto != null && iSnowBallsToThrow > 0)
                    {
                        this.enCurrentAction = Action.SnowMachineGun_Go;
                        byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) - xOwner.xTransform.v2Pos));
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + byAnimDir), SoG.Animation.CancelOptions.RestartIfPlaying);
                        // Decremented before throwing; with 24 left this is the first of 24
                        // throws.
                        iSnowBallsToThrow--;

                        // ThrowSnowBall sends its own message on the server since bSend is true.
                        ThrowSnowBall(SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) -xOwner.xTransform.v2Pos), true);

                        // Elite bosses in RogueLike also lob 4 big snowballs to random points in a
                        // 360 by 180 box centred on the boss with every throw.
                        if (this.bIsElite && SoG.CAS.GameMode == SoG.StateMaster.GameModes.RogueLike)
                        {
                            Rectangle xRect = new Rectangle((int)xOwner.xTransform.v2Pos.X - 180, (int)xOwner.xTransform.v2Pos.Y - 100, 360, 180);

                            SoG.OutMessage msg = null;

                            // Four lobs per throw, batched like the barrage so clients get
                            // matching ids.
                            byte byGonnaLob = 4;
                            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                            {
                                msg = CreateMessage(false);
                                msg.Write((byte)3);
                                msg.Write(SoG.ISpellInstance.iIDPool);
                                msg.Write(byGonnaLob);
                            }
                            for (int i = 0; i < byGonnaLob; i++)
                            {
                                Vector2 v2Target = SoG.Utility.RandomizePositionInsideRectangle(xRect, SoG.CAS.RandomInLogic);

                                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                                {
                                    msg.Write(v2Target.X);
                                    msg.Write(v2Target.Y);
                                }

                                ThrowBigSnowBall(v2Target, false);
                            }
                            
                            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                                SendMessage(msg);

                        }

                    }
                    else
                    {
                        // Burst done or target lost: back to idle for 60 ticks before the next
                        // search, with stagger resistance reset.
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                        this.enCurrentAction = Action.Chillin;
                        iNextHardUpdate = 60;
                        this.xOwner.xBaseStats.iKnockbackResistance = -1;
                    }


                }
            }


        }
        /// <summary>
        /// Spawns a small straight-flying snowball from the boss's hand in direction v2Dir; on the
        /// server with bSend it also sends message kind 1 with its id and direction.
        /// </summary>
        public void ThrowSnowBall(Vector2 v2Dir, bool bSend = true)
        {
            // Speed is 3 per tick at the lowest difficulty and 5 above it.
            float fVelocity = 3f;
            if (SoG.CAS.DifficultySetting > 0) fVelocity = 5f;

            Vector2 v2Target = Vector2.Zero;

            // Start point offset by facing: direction 1 is 6 right, 2 is 4 down, 3 is 6 left, any
            // other is 8 up.
            Vector2 v2Offset = new Vector2(0, -8f);
            if (xOwner.byAnimationDirection == 1)
                v2Offset = new Vector2(6f, 0);
            if (xOwner.byAnimationDirection == 2)
                v2Offset = new Vector2(0f, 4);
            if (xOwner.byAnimationDirection == 3)
                v2Offset = new Vector2(-6, 0);

            // Takes the current pool id then increments, so clients that set iIDPool to this id
            // create the same one.
            ushort ID = SoG.ISpellInstance.iIDPool++;
            SoG._EnemySpells_SmallSnowBall xSpell = (SoG._EnemySpells_SmallSnowBall)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(
                ID, SoG.SpellCodex.SpellTypes.Enemy_ProjectileSmallSnowBall, xOwner, xOwner.xTransform.v2Pos + v2Offset + v2Target, false, fVelocity, v2Dir.X, v2Dir.Y);


            xSpell.xSpellOwner = xOwner;
            xSpell.fVelocity = fVelocity;
            xSpell.v2Direction = v2Dir;

            // Assumes the spell's first player-phase collider is a sphere; the cast fails
            // otherwise.
            SoG.SphereCollider xCollider = (SoG.SphereCollider)xSpell.xAttackPhasePlayer.lxCurrentColliders[0];
            xCollider.fRadius = 4f;
            // Hits only on the boss's own collision layers, against players and neutrals.
            xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xSpell.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            xSpell.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
            xSpell.xAttackPhasePlayer.xStats.fKnockBack = 10;
            // Damage equals the boss's attack; the dojo variant uses a fixed 75.
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 1;
            if (this.bDojoVersion)
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = 75;
            xSpell.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = xSpell.v2Direction;
            xSpell.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xSpell.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            xSpell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = xSpell.v2Direction;
            // Moves the hitbox back by two ticks of travel; at speed 5 heading (1,0) it sits 10
            // units behind the sprite.
            xSpell.xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos += -(v2Dir * fVelocity * 2);

            xSpell.xAttackPhaseEnvironment.lenLayers.Add(SoG.Collider.ColliderLayers.StaticEnvironment);
            xSpell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            xSpell.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            // The server broadcasts only when asked; batched callers pass false.
            if (bSend && SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage msg = CreateMessage(false);

                msg.Write((byte)1);
                msg.Write(ID);
                msg.Write(v2Dir.X);
                msg.Write(v2Dir.Y);

                SendMessage(msg);
            }
        }
        /// <summary>
        /// Lobs a big snowball to land on v2Target after 80 ticks and marks the spot with a timing
        /// circle; on the server with bSend it sends message kind 2 with id and target.
        /// </summary>
        public void ThrowBigSnowBall(Vector2 v2Target, bool bSend = true)
        {

            // Flight time in ticks, despite the name; it sets travel time, per-tick speed and the
            // marker's playback speed.
            float maxSpeed = 80;

            Vector2 v2Offset2 = Vector2.Zero;

            Vector2 v2Offset = new Vector2(0, -8);
            if (xOwner.byAnimationDirection == 1)
                v2Offset = new Vector2(6f, 0);
            if (xOwner.byAnimationDirection == 2)
                v2Offset = new Vector2(0f, 4);
            if (xOwner.byAnimationDirection == 3)
                v2Offset = new Vector2(-6, 0);


            // Per-tick speed so the distance is covered in 80 ticks: 160 units away gives 2 per
            // tick, 40 gives 0.5.
            float fDir = Vector2.Distance(v2Target, xOwner.xTransform.v2Pos + v2Offset) / maxSpeed;
            // A target on the start point gives zero distance and speed; the direction then
            // depends on Utility.Normalize.
            Vector2 v2Dir2 = SoG.Utility.Normalize(v2Target - (xOwner.xTransform.v2Pos + v2Offset));

            ushort ID = SoG.ISpellInstance.iIDPool++;
            SoG._EnemySpells_BigSnowBall xSpell = (SoG._EnemySpells_BigSnowBall)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(
                ID, SoG.SpellCodex.SpellTypes.Enemy_ProjectileBigSnowBall, xOwner, xOwner.xTransform.v2Pos + v2Offset + v2Offset2, false, fDir, v2Dir2.X, v2Dir2.Y, maxSpeed);


            xSpell.xSpellOwner = xOwner;
            xSpell.fVelocity = fDir;
            xSpell.v2Direction = v2Dir2;
            // Travel time matches the 80 used for speed, so the ball arrives as its time runs out.
            xSpell.SetTravelTime((int)maxSpeed);

            SoG.SphereCollider xCollider = (SoG.SphereCollider)xSpell.xAttackPhasePlayer.lxCurrentColliders[0];
            xCollider.fRadius = 4f;
            xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xSpell.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            xSpell.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
            xSpell.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xSpell.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = xSpell.v2Direction;
            xSpell.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xSpell.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;

            xSpell.xAttackPhaseEnvironment.lenLayers.Add(SoG.Collider.ColliderLayers.StaticEnvironment);
            xSpell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            xSpell.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            var ToesAppear = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Target, SoG.SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_Blue01, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            // Plays the marker at 72/80 = 0.9 speed.
            ToesAppear.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 72f / maxSpeed;

            // The barrage and elite lobs pass false and send one batch instead.
            if (bSend && SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage msg = CreateMessage(false);

                msg.Write((byte)2);
                msg.Write(ID);
                msg.Write(v2Target.X);
                msg.Write(v2Target.Y);

                SendMessage(msg);
            }
        }
        /// <summary>
        /// Shows a shrinking red marker on the locked target before a dash; on the server it first
        /// sends the target as message kind 0 so clients show it too.
        /// </summary>
        public void CreateTargetEffect()
        {
            if (xPlayerLockedOnto != null)
            {
                // Clients run this from the kind 0 message, so only the server sends.
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                {
                    SoG.OutMessage msg = CreateMessage(false);

                    msg.Write((byte)0);
                    SoG.Program.game._EntityMaster_WriteActor(msg, xPlayerLockedOnto);

                    SendMessage(msg);
                }
                // Marker time in ticks by difficulty byte d: (8 - 2d) * 2 + 36, plus 20; d = 0
                // gives 72, d = 1 gives 68, d = 2 gives 64.
                int iTargetDelay = (8 - 2 * (byte)SoG.CAS.DifficultySetting) * 2 + 36;

                iTargetDelay += 20;
                var SpawnThis = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xPlayerLockedOnto.GetBelievedPosition(.2f), SoG.SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_RedBig, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                // Attaches the marker to the target's transform so it follows them.
                SpawnThis.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
                // Playback speed 72 / delay, so at d = 0 it runs at 1.0 and at d = 2 at 1.125.
                SpawnThis.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 72f / iTargetDelay;
            }
        }


        
        #endregion

        /// <summary>
        /// Launched by a knock-up: 60 ticks of TakingDamage with stagger resistance reset,
        /// interrupting any special.
        /// </summary>
        public override void OnKnockupStart()
        {
            this.enCurrentAction = Action.TakingDamage;
            this.iNextHardUpdate = 60;
            this.xOwner.xBaseStats.iKnockbackResistance = -1;
        }

        #region Main Movement Method
        /// <summary>
        /// Main update funct
        /// </summary>
        public override void OnUpdate()
        {
            // All three counters tick before any early return, including during the 60-tick spawn
            // wait and death.
            iCounter++;
            iNextHardUpdate--;
            iExisted++;

            // Once dying, the boss only drifts.
            if (bGonnaDie)
            {
                MoveInDeath();
                return;
            }
            else if (iExisted < 60)
                return;

            // Stagger and melee recovery wait for the countdown; it is set positive when these
            // states start, so it reaches exactly 0.
            if (enCurrentAction == Action.TakingDamage || enCurrentAction == Action.NormalAttack)
            {
                if (iNextHardUpdate == 0)
                    this.enCurrentAction = Action.Chillin;
                return;
            }

            // Target search every 20 ticks while idle or walking, or every tick in the dojo
            // variant.
            if (bDojoVersion || ((this.enCurrentAction == Action.Chillin || this.enCurrentAction == Action.Walkin) && iNextHardUpdate <= 0))
            {
                SoG.WorldActor xPlayerNearby = null;
                float fBestRange = 100000f;
                // Closest target within aggro range plus 150 if already locked.
                xPlayerNearby = FindTarget(TargetSearchParameters.Closest, fAggroDistance + (this.xPlayerLockedOnto != null ? 150 : 0), true, out fBestRange);




                if (xPlayerNearby != null)
                {
                    if (enCurrentAction == Action.Chillin)
                        enCurrentAction = Action.Walkin;
                }
                else
                {
                    if (xPlayerLockedOnto != null)
                        v2RandMoveDir = Vector2.Zero;
                    this.enCurrentAction = Action.Chillin;
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                }
                // A taunting actor within aggro range takes priority over the closest target.
                if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                    xPlayerNearby = xTauntSource;
                // The lock may become null here, which sends OnUpdate to its final branch.
                xPlayerLockedOnto = xPlayerNearby;
                // Scans takeable coin items within 100 units, or 150 for small gold, keeping the
                // nearest distance with a clear ray.
                float fBestRangeItem = 10000f;
                foreach (var xItemPair in SoG.Program.game.dixItemList)
                {
                    SoG.Item xItem = xItemPair.Value;
                    if (xItem.bTakeAble && xItem.enType >= SoG.ItemCodex.ItemTypes._Coin_Copper && xItem.enType <= SoG.ItemCodex.ItemTypes._Coin_SmallGold)
                    {
                        int iMaxRange = 100;
                        if (xItem.enType == SoG.ItemCodex.ItemTypes._Coin_SmallGold)
                            iMaxRange = 150;
                        float fDist = Vector2.Distance(xItem.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fDist <= iMaxRange)
                        {
                            if (fDist <= fBestRangeItem)
                            {
                                if (!Raycast(xItem.xTransform.v2Pos))
                                    fBestRangeItem = fDist;
                            }
                        }
                    }
                }
                // Next search in 20 ticks.
                iNextHardUpdate = 20;
            }


            // Walks only when the current animation can be cancelled by movement, so attacks and
            // specials are not cut; animations below id 8 become walk animations, base 4 plus
            // facing.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                if (xOwner.xRenderComponent.iActiveAnimation < 8)
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
            }
            // With a target: walking chooses specials, pathing or melee; dash and jump states run
            // their movement here.
            if (xPlayerLockedOnto != null)
            {
                ChangeSpeed(0);

                if (enCurrentAction == Action.Walkin)
                {
                    // The dojo variant skips pathing and goes into BuildUp with the base 32
                    // animation; the animation event with value 2 then continues it.
                    if (bDojoVersion)
                    {
                        this.enCurrentAction = Action.SpecialAttack_BuildUp;
                        byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) - xOwner.xTransform.v2Pos));
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + byAnimDir), SoG.Animation.CancelOptions.RestartIfPlaying);
                        return;
                    }
                    // Within 30 units the boss stops pathing and tries to line up for a melee
                    // attack.
                    float distanceToTarget = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(.2f));
                    float snapRange = 30;

                    this.enCurrentAction = Action.Walkin;

                    // The HP threshold for specials falls as HP is lost: 300 minus missing HP, so
                    // after 100 damage specials may start at tick 201, and after 300 damage from
                    // tick 61.
                    int iHPMissing = xOwner.xBaseStats.iMaxHP - xOwner.xBaseStats.iHP;
                    int iDashAppearThreshold = 300 - iHPMissing;

                    int iSnowballbarrage_Cooldown = 400;
                    // Cooldown: the last special tick must be below iExisted - 400 + (d + 1) * 30;
                    // at d = 0 from the start value 300 this first holds past tick 670.
                    if ((iDashAppearThreshold < iExisted && iCounterAtLastDashSnowball < (iExisted - iSnowballbarrage_Cooldown + ((((byte)SoG.CAS.DifficultySetting + 1) * 30f)))))
                    {
                        iCounterAtLastDashSnowball = iExisted;

                        // Alternation: after a dash the jump and snowball burst runs, otherwise
                        // the barrage with a dash.
                        if (enLastChosenSpecialAction == Action.SpecialAttack_Go)
                        {
                            this.enLastChosenSpecialAction = Action.SnowMachineGun_Go;
                            this.xOwner.xBaseStats.iKnockbackResistance = 11;
                            this.iCounter = 0;
                            this.enCurrentAction = Action.SnowMachineGun_JumpPrepare;

                            float iSnowballbarrage_DesiredDistance = 150;
                            int iStopExploding = SoG.CAS.RandomInLogic.Next(16);
                            Vector2 v2JumpTargetTemp = Vector2.Zero;

                            // In game mode 0 the jump point is searched around the target; in
                            // other modes it is the fixed point (320, 180).
                            bool bLoot = (SoG.CAS.GameMode == 0);

                            if (bLoot)
                            {
                                // Tries 16 directions 22.5 degrees apart, starting at a random
                                // one, 150 units from the target's believed position.
                                for (int i = 0; i < 16; i++)
                                {
                                    // Example: random start 14, i = 3 gives index 1, 22.5 degrees.
                                    int iFor = (iStopExploding + i) % 16;
                                    float fRad = (((360f / 16) * iFor) / 180f) * (float)Math.PI;

                                    Vector2 v2Angle = SoG.Utility.RadiansToVector2(fRad);
                                    Vector2 v2Target = xPlayerLockedOnto.GetBelievedPosition(.2f) + (v2Angle * iSnowballbarrage_DesiredDistance);

                                    // Takes the first point with no static obstacle between it and
                                    // the target.
                                    if (!SoG.Program.game._CollisionMaster_RayCastVsStatic(v2Target, xPlayerLockedOnto.GetBelievedPosition(.2f), 10, 3, xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer))
                                    {
                                        v2JumpTargetTemp = v2Target;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                v2JumpTargetTemp = new Vector2(320, 180);
                            }

                            // If every direction was blocked the point stays zero and the boss
                            // gives up this time; the cooldown tick was already taken.
                            if (v2JumpTargetTemp == Vector2.Zero)
                            {
                                this.iCounter = 0;
                                this.enCurrentAction = Action.Chillin;
                                xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                                return;
                            }

                            // The jump itself begins when the jump-prepare animation, base 24,
                            // fires its value-1 event.
                            v2JumpTarget = v2JumpTargetTemp;
                            byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(v2JumpTarget - xOwner.xTransform.v2Pos));

                            xOwner.xRenderComponent.SwitchAnimation((ushort)(24 + byAnimDir));
                            v2RandMoveDir = Vector2.Zero;
                            return;
                        }
                        else
                        {
                            // Barrage path: stagger resistance 11 and base 28 animation; its
                            // value-2 event fires the lobs.
                            enLastChosenSpecialAction = Action.SpecialAttack_Go;
                            this.xOwner.xBaseStats.iKnockbackResistance = 11;
                            byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) - xOwner.xTransform.v2Pos));
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + byAnimDir));
                            this.enCurrentAction = Action.SpecialAttack_PreSnowBarrage;

                            return;
                        }

                    }
                    // Outside snap range: move by path or straight line; inside: try to line up.
                    if (distanceToTarget > snapRange)
                    {
                        Vector2 v2Distance = SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) - xOwner.xTransform.v2Pos);

                        byte iAnimation = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Distance);

                        // Re-plans every 20 counter ticks; a clear line of sight drops the path.
                        if (iCounter % 20 == 0)
                        {
                            // A blocked ray means an obstacle, so ask the level's pathfinder.
                            if (SoG.Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(.2f), 3, 3, SoG.Utility.CreateIntMask(new int[] { 30 })))
                            {
                                List<SoG.PathFindingSystem.PFNode> newPath = SoG.Program.game.xLevelMaster.xPathFinding.FindPath(
                                    xOwner.xTransform.v2Pos,
                                    xPlayerLockedOnto.GetBelievedPosition(.2f));

                                if (newPath != null)
                                {
                                    // Replaces the path when none is held, or when the new one
                                    // lacks the current next node and is shorter by squared
                                    // length.
                                    if (lxPath == null || !newPath.Contains(lxPath[0]) && SoG.PathFindingSystem.PathLengthSquared(lxPath) > SoG.PathFindingSystem.PathLengthSquared(newPath))
                                        lxPath = newPath;
                                }
                            }
                            else
                            {
                                lxPath = null;
                            }
                        }

                        // No path: head for a point 20 units past the target so the boss does not
                        // stop short of it.
                        if (lxPath == null)
                        {
                            v2RandMoveDir = SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) + v2Distance * 20f - xOwner.xTransform.v2Pos);
                            return;
                        }

                        // Steers 10% per tick toward the next node, which smooths turns.
                        v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, SoG.Utility.Normalize(lxPath[0].v2Position - xOwner.xTransform.v2Pos), 0.1f);
                        // A node counts as reached within one tick's movement; the last node
                        // clears the path.
                        if (Vector2.Distance(lxPath[0].v2Position, xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed)
                        {
                            lxPath.RemoveAt(0);
                            if (lxPath.Count == 0)
                            {
                                lxPath = null;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Melee only when lined up within 7 units on X or Y; otherwise
                        // v2RandMoveDir is left unchanged and the boss keeps drifting.
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(.2f).X) < 7f)
                        {
                            this.enCurrentAction = Action.NormalAttack;
                            // Recovery is 90 - 10(d + 1) ticks, at least 50: d = 0 gives 80, d = 2
                            // gives 60, d = 4 is raised to 50.
                            this.iNextHardUpdate = 90 - 10 * ((byte)SoG.CAS.DifficultySetting + 1);
                            if (this.iNextHardUpdate < 50)
                                this.iNextHardUpdate = 50;
                            // Vertical line: attack id 10 when the boss's Y is smaller than the
                            // target's, 8 otherwise.
                            if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition(.2f).Y)
                            {
                                SoG.Program.game._Enemy_EnterAttackAnimation(xOwner, 10);
                                v2RandMoveDir = Vector2.Zero;
                            }
                            else
                            {
                                SoG.Program.game._Enemy_EnterAttackAnimation(xOwner, 8);
                                v2RandMoveDir = Vector2.Zero;
                            }
                        }
                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(.2f).Y) < 7f)
                        {
                            // Horizontal line: attack id 9 when the boss is left of the target, 11
                            // otherwise, with the same recovery.
                            this.enCurrentAction = Action.NormalAttack;
                            this.iNextHardUpdate = 90 - 10 * ((byte)SoG.CAS.DifficultySetting + 1);
                            if (this.iNextHardUpdate < 50)
                                this.iNextHardUpdate = 50;
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(.2f).X)
                            {
                                SoG.Program.game._Enemy_EnterAttackAnimation(xOwner, 9);
                                v2RandMoveDir = Vector2.Zero;
                            }
                            else
                            {
                                SoG.Program.game._Enemy_EnterAttackAnimation(xOwner, 11);
                                v2RandMoveDir = Vector2.Zero;
                            }
                        }

                        // Returns in range whether or not an attack started.
                        return;
                    }

                }
                else if (enCurrentAction == Action.SpecialAttack_BuildUp)
                {
                    // BuildUp waits for its animation event with value 2.
                    return;
                }
                else if (enCurrentAction == Action.SpecialAttack_Go)
                {
                    // Server dash: ticks 1 to 7 after the reset each add one eighth of the vector,
                    // tick 8 restores movement collision, from tick 60 back to idle with
                    // resistance reset.
                    if (iCounter < 8)
                    {
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                        Vector2 v2Dash = v2DashTarget - v2DashSource;
                        v2Dash /= 8f;

                        xOwner.xTransform.v2Pos += v2Dash;
                    }
                    else if (iCounter == 8)
                    {
                        xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
                    }
                    else if (iCounter >= 60)
                    {
                        this.enCurrentAction = Action.Chillin;
                        this.xOwner.xBaseStats.iKnockbackResistance = -1;
                    }
                }
                else if (enCurrentAction == Action.SnowMachineGun_Jump)
                {
                    // Server jump moves like the dash; at tick 20 it starts the snowball burst or,
                    // without a target, goes idle.
                    if (iCounter < 8)
                    {
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                        Vector2 v2Jump = v2JumpTarget - v2JumpSource;
                        v2Jump /= 8f;

                        xOwner.xTransform.v2Pos += v2Jump;
                    }
                    else if (iCounter == 8)
                    {
                        xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);

                    }
                    else if (iCounter == 20)
                    {
                        if (xPlayerLockedOnto != null)
                        {

                            enCurrentAction = Action.SnowMachineGun_Go;
                            byte byAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(.2f) - xOwner.xTransform.v2Pos));
                            // Base 28 plus facing; its value-2 events then throw the snowballs.
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + byAnimDir));

                            // 24 throws at the lowest difficulty, 38 above it, 5 in the dojo
                            // variant.
                            iSnowBallsToThrow = 24;
                            if ((byte)SoG.CAS.DifficultySetting > 0)
                                iSnowBallsToThrow += 14;

                            if (this.bDojoVersion)
                            {
                                iSnowBallsToThrow = 5;
                            }
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                            this.enCurrentAction = Action.Chillin;
                            this.xOwner.xBaseStats.iKnockbackResistance = -1;
                        }

                    }
                }

            }
            else
            {
                // No target: stay idle with the countdown at 0 so the next tick searches again.
                this.enCurrentAction = Action.Chillin;

                iNextHardUpdate = 0;
            }
        }
        #endregion
    }
}
