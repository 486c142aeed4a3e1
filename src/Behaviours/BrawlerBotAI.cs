/*
 * Drives a melee robot enemy as a tick-based state machine. OnUpdate runs the full decision logic:
 * wander or idle steps, locking onto a player, choosing a side to approach from, path steering,
 * dashing and attacking. OnClientUpdate only replays the jump-down and death motion. Decisions
 * reach clients through SendClientInstruction ids handled in InstructionsFromServer (0/1 fast
 * mode, 2 death, 3 collisions back, 4 start rush, 5 engage side, 6 locked player), and animation
 * callbacks end dashes and attacks and start the slowdown. The countdown iNextHardUpdate gates
 * each new decision, and v2RandMoveDir is the single movement vector shared by wandering, chasing,
 * jumping and the death slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
    public class BrawlerBotAI : EnemyBehaviour
    {
        /// <summary>
        /// Current state; OnUpdate and UpdateJumpDown branch on it first.
        /// </summary>
        public BrawlerBotAction enCurrentAction;

        /// <summary>
        /// True while the dash speed from SetFastMode is applied; OnUpdate switches it off once the
        /// active animation leaves the fast-dash range 20 to 23.
        /// </summary>
        bool bInFastMode;
        int iCounter;

        /// <summary>
        /// Tick countdown to the next decision, decremented once per OnUpdate and treated as
        /// expired at zero or below. Other code sets it as a cooldown, e.g. 40 after landing, 60
        /// after a cancelled dash, or 20000 on death so no decision comes again.
        /// </summary>
        int iNextHardUpdate;

        /// <summary>
        /// Distance to the believed target position within which the bot tries to line up an
        /// attack.
        /// </summary>
        float fMinAttackDistance = 35f;

        public int iLastOffensiveAction = -300;
        /// <summary>
        /// True from SetJumpInfo until landing or instruction 3, the span in which all colliders
        /// are off.
        /// </summary>
        public bool bNonColliding;

        /// <summary>
        /// Per-tick movement vector for every mode: random wander, chase or path steering, jump
        /// travel, and on death the scaled fly vector read by MoveInDeath.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Side of the locked player to approach from, 0 to 3, with 4 meaning no side. Render, the
        /// chase target point and OtherBrawlerBotAttackDirection all read it.
        /// </summary>
        byte byEngageDir = 4;

        /// <summary>
        /// Set once the spawn idle is left or a jump-down wait begins; until then OnUpdate does
        /// nothing past the spawn check.
        /// </summary>
        bool bInited;

        /// <summary>
        /// Death slide speed multiplier; MoveInDeath lowers it by animation frame and nothing in
        /// this class raises it again.
        /// </summary>
        public float fDeathSpeed = 1.4f;
        /// <summary>
        /// Stops Kill from running twice and switches OnUpdate to the death slide.
        /// </summary>
        bool bGonnaDie;

        /// <summary>
        /// Shadow drawn at the landing spot during the jump; UpdateJumpDown uses it without a null
        /// check, so it has to be assigned before a rush starts.
        /// </summary>
        public StaticRenderComponent xShadowRC;

        /// <summary>
        /// Values 0 to 4 are the normal combat states; 5 to 7 are the jump-down sequence entered
        /// through SetJumpInfo: waiting for a player, walking out, then the jump and fall.
        /// </summary>
        public enum BrawlerBotAction
        {
            Chillin = 0,
            Walkin = 1,
            Dashing = 2,
            NormalAttack = 3,
            TakingDamage = 4,

            JumpDownWait = 5,
            JumpDownRush = 6,
            JumpDownJAMP = 7,
        }

        /// <summary>
        /// Ticks left in the slowdown started by animation callback value 3; counts down from 24
        /// while speed falls linearly toward zero.
        /// </summary>
        int iSuperSlowDownProgress;


        public BrawlerBotAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000; // some brawlerbots appear really far away in the rougelike - from OffScreenSpawners.
            }
        }

        /// <summary>
        /// Registered in OnCreation and unregistered by Kill, so the engage markers vanish on
        /// death.
        /// </summary>
        DelegateRenderComponent delRender;
        /// <summary>
        /// Draws an approach hint for the local player only: a pulsing red circle on the engage
        /// point 30 units from the player along the engage side, plus five dots on the line from
        /// the bot to it. Nothing is drawn without a side, without a lock on the local player, or
        /// beyond 80 units.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            if (CAS.IsDebugFlagSet_Release("nobot")) return;

            if (byEngageDir != 4 && xPlayerLockedOnto != null && xPlayerLockedOnto == CAS.LocalPlayer.xEntity && Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) < 80)
            {
                // Direction from bot to player, snapped to 0 to 3.
                byte byGlobalI = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                // Drawing is skipped when the engage side equals that direction shifted by two,
                // and the counter does not advance on those frames.
                if ((byGlobalI + 2) % 4 == byEngageDir) return;
                iRenderCounter++;
                Vector2 v2EngagePos = xPlayerLockedOnto.xTransform.v2Pos + Utility.AnimationDirectionToVector2(byEngageDir) * 30;

                float fTimeMod = 1;
                // The circle shrinks over each 8 frames: 1 - (n % 8) / 8 runs 1, 0.875 down to
                // 0.125, so at counter 3 the drawn scale is 0.1 * 0.625 = 0.0625.
                fTimeMod = 1 - (iRenderCounter % 8) / 8f;

                spriteBatch.Draw(RenderMaster.txCircleRad25, Utility.Vector2_ToInts(v2EngagePos - CAS.Camera.v2TopLeft), null, Color.Red * 0.5f, 0, new Vector2(25), 0.1f * fTimeMod, SpriteEffects.None, 0);

                int iTotalAmount = 5;
                for (int i = 0; i < iTotalAmount; i++)
                {
                    // The highlighted dot moves one slot every 8 drawn frames and wraps at 5;
                    // counter 20 gives offset 2, so the third dot is red.
                    int iOffset = iRenderCounter / 8;
                    int iActiveSpotI = iOffset % iTotalAmount;
                    float fAlpha = 0.4f;
                    Color cLeColor = Color.Pink;

                    if (i == iActiveSpotI)
                    {
                        fAlpha = 0.7f;
                        cLeColor = Color.Red;
                    }


                    // Dots sit at 1/6 through 5/6 of the way, never on the bot or on the engage
                    // point itself.
                    float fLerp = (i + 1f) / (iTotalAmount + 1f);
                    spriteBatch.Draw(RenderMaster.txCircleRad25, Utility.Vector2_ToInts(Vector2.Lerp(xOwner.xTransform.v2Pos, v2EngagePos, fLerp) - CAS.Camera.v2TopLeft), null, cLeColor * fAlpha, 0, new Vector2(25), 0.05f, SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Advanced only on frames where the hint is drawn; it drives both the pulse and the moving
        /// dot.
        /// </summary>
        int iRenderCounter;

        public override void OnCreation()
        {
            // Shares the owner's transform so the hint follows the bot, drawn at virtual height
            // -500.
            delRender = new DelegateRenderComponent(Render);
            delRender.xTransform = xOwner.xTransform;
            delRender.fVirtualHeight = -500;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(delRender);
        }

        /// <summary>
        /// Only a real change is stored and broadcast as instruction 5, so repeated calls with the
        /// same side send nothing.
        /// </summary>
        public void ChangeEngageDirection(byte byNewDir)
        {
            if (byEngageDir == byNewDir) return;
            byEngageDir = byNewDir;
            SendClientInstruction(5, byNewDir);
        }

        public override void MakeAgressive()
        {
            // Same widened range the constructor uses in rogue-like mode.
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Locks onto the taunter and tells clients at once instead of waiting for the next
        /// decision.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;

            SendPlayerLock();
        }

        /// <summary>
        /// Broadcasts the lock as instruction 6: the player's server number, or 4 when the target
        /// is null or not a PlayerEntity, which clients read back as no lock.
        /// </summary>
        public void SendPlayerLock()
        {
            byte byId;
            if (xPlayerLockedOnto is PlayerEntity)
            {
                byId = (xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer;
            }
            else
            {
                byId = 4;
            }
            SendClientInstruction(6, byId);
        }

        /// <summary>
        /// Only JumpDownWait carries extra data, in the same field order ReadNetworkInstanceInfo
        /// reads. The height is written negated because SetJumpInfo stored it negated, so the
        /// reader's SetJumpInfo call stores the same value again; recDetectPlayers is not sent and
        /// the reader passes an empty rectangle.
        /// </summary>
        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            bool bIsJumpDownWaitAction = enCurrentAction == BrawlerBotAction.JumpDownWait;
            om.Write(bIsJumpDownWaitAction);
            if (bIsJumpDownWaitAction)
            {
                om.Write(fTravelBeforeJump);
                om.Write(v2TravelDirBeforeJump.X);
                om.Write(v2TravelDirBeforeJump.Y);
                om.Write(-fJumpDownHeight);
                om.Write(ibitCollisionLayerAtLanding);

                om.Write(fJumpTargetY);
            }
        }

        /// <summary>
        /// Rebuilds a waiting jump-down on the receiving side. v2ServerPos is copied from v2Pos
        /// first because SetJumpInfo derives the target Y from it; the sent fJumpTargetY then
        /// overwrites that result so both sides land on the same Y.
        /// </summary>
        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            bool bIsJumpDownWaitAction = msg.ReadBoolean();
            if (bIsJumpDownWaitAction)
            {
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;

                SetJumpInfo(msg.ReadSingle(), new Vector2(msg.ReadSingle(), msg.ReadSingle()), msg.ReadSingle(), msg.ReadInt32(), Rectangle.Empty);
                fJumpTargetY = msg.ReadSingle();
            }
        }

        /// <summary>
        /// Clients skip this and wait for instruction 2. The fly vector points away from the
        /// killer's owner with length equal to the damage modifier capped at 1.5, so a modifier of
        /// 3 gives length 1.5 and 0.8 gives 0.8.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2FlyDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDamageMod = xKillingAP.xStats.fDamageModifier;
                if (fDamageMod > 1.5f) fDamageMod = 1.5f; // Maximum push is like a hammer's counter, so that a bomb can't push it in like zero time to a wall.
                v2FlyDir *= fDamageMod;
                Kill(v2FlyDir);
                SendClientInstruction(2, v2FlyDir.X, v2FlyDir.Y);
            }
        }

        /// <summary>
        /// Starts the death slide: hides the engage hint, picks a left or right death animation
        /// from the fly vector's X, turns the body into a movement ghost with no combat colliders,
        /// cancels any attack and stops animation and position sync so each machine plays the slide
        /// itself.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie) return; // prevent multihit on client

            if (delRender != null)
            {
                delRender.Unregister();
                delRender = null;
            }

            iSuperSlowDownProgress = 0;

            Program.GetTheGame().xSoundSystem.PlayCue("BrawlerBot_Death", xOwner, true);
            iNextHardUpdate = 20000; // make sure we don't fuck up with pointless timers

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

            // MoveInDeath moves along this each tick, scaled by fDeathSpeed.
            v2RandMoveDir = v2FlyDir;

            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;

            StopDashSound();
        }

        /// <summary>
        /// Client tick: the rush and jump run locally from the shared state, then the slowdown and
        /// the death slide are replayed.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (enCurrentAction == BrawlerBotAction.JumpDownRush || enCurrentAction == BrawlerBotAction.JumpDownJAMP)
            {
                UpdateJumpDown();
                return;
            }
            if (iSuperSlowDownProgress > 0)
            {
                iSuperSlowDownProgress--;
                // Same ramp as in OnUpdate: with 12 ticks left the speed is 1.5 * 12 / 24 = 0.75.
                xOwner.xBaseStats.fMovementSpeed = 1.5f * (iSuperSlowDownProgress / 24f);
                if (iSuperSlowDownProgress == 0)
                {
                    SetFastMode(false);
                }
            }
            MoveInDeath();
        }

        /// <summary>
        /// Moves the body by fDeathSpeed times the fly vector: 1.4 until rendered frame 7, 0.85 for
        /// frames 7 to 10, 0 after frame 11, while frame 11 keeps the previous speed. A fly vector
        /// of length 1.5 moves 2.1 units per tick at first.
        /// </summary>
        public void MoveInDeath()
        {
            int iRenderedFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if(Utility.IsWithinRange(iRenderedFrame, 7, 10))
            {
                fDeathSpeed = 0.85f;
            }
            else if (iRenderedFrame > 11)
            {
                fDeathSpeed = 0;
            }
            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;
        }

        /// <summary>
        /// Runs when this bot's attack lands. An unshielded hit spawns an impact effect tied to the
        /// transform of the actor owning the passed stats, raised to this bot's render height; a
        /// shielded hit switches this bot to animation 12 plus its facing.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xAtColData.bShielded == false)
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation((UInt16)(12 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Receiving end of the instruction ids sent by this class; each branch repeats the state
        /// change made where the id was sent.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bInFastMode = true;
                SetFastMode(true);
            }
            else if (byInstructionID == 1)
            {
                bInFastMode = false;
                SetFastMode(false);
            }
            else if (byInstructionID == 2)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
                // Turns on bRunClientUpdate for the death slide driven by OnClientUpdate.
                bRunClientUpdate = true;
            }
            else if (byInstructionID == 3)
            {
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                bNonColliding = false;
            }
            else if (byInstructionID == 4)
            {
                enCurrentAction = BrawlerBotAction.JumpDownRush;
            }
            else if (byInstructionID == 5)
            {
                byEngageDir = (byte)afParams[0];
            }
            else if (byInstructionID == 6)
            {
                // 4 clears the lock; an unknown player number leaves the current lock as it is.
                byte byPlayerNum = (byte)afParams[0];
                if (byPlayerNum == 4)
                {
                    xPlayerLockedOnto = null;
                }
                else
                {
                    PlayerView xPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayerNum, true);
                    if (xPlayer != null)
                    {
                        xPlayerLockedOnto = xPlayer.xEntity;
                    }
                }
            }
        }

        /// <summary>
        /// A hit whose breaking power reaches the knockback resistance staggers the bot for 34 + 2
        /// * power ticks, e.g. power 3 gives 40, and drops its engage side. The move vector is
        /// cleared so the bot stops, except while dying, when it holds the fly vector.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xStats.iBreakingPower >= xOwner.xBaseStats.iKnockbackResistance)
            {
                iNextHardUpdate = 34 + xAtPhase.xStats.iBreakingPower * 2;
                enCurrentAction = BrawlerBotAction.TakingDamage;
                ChangeEngageDirection(4);
            }

            if (!bGonnaDie)
            {
                v2RandMoveDir = Vector2.Zero;
            }

            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        void StopDashSound()
        {
            if (xDashSoundWrapper != null)
            {
                xDashSoundWrapper.Stop();
                xDashSoundWrapper = null;
            }
        }

        /// <summary>
        /// Animation events steer the state by their first value: 0 ends a dash or attack,
        /// returning to Chillin with an immediate decision and the dash loop stopped; 1 does the
        /// same but keeps the sound; 2 starts the dash loop if none plays; 3 starts the 24-tick
        /// slowdown.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                enCurrentAction = BrawlerBotAction.Chillin;
                iNextHardUpdate = 0;

                StopDashSound();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                enCurrentAction = BrawlerBotAction.Chillin;
                iNextHardUpdate = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                if (xDashSoundWrapper == null)
                {
                    xDashSoundWrapper = Program.game.xSoundSystem.PlayCue("BrawlerBot_DashMid", xOwner, true);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                iSuperSlowDownProgress = 24;
            }
        }

        /// <summary>
        /// Handle of the looping dash sound; non-null means a loop is playing, and StopDashSound
        /// clears it.
        /// </summary>
        SoundSystem.CueWrapper xDashSoundWrapper;

        /// <summary>
        /// Sets movement speed from base difficulty and elite status and broadcasts the mode. Fast
        /// is 2.5 + 0.25 * difficulty, plus 1 for elites; slow is 1.2 + 0.2 * difficulty, plus 0.2
        /// for elites. At difficulty 2 a normal bot moves 3.0 fast and 1.6 slow.
        /// </summary>
        public void SetFastMode(bool bOn)
        {
            bInFastMode = bOn;
            if (bOn)
            {
                xOwner.xBaseStats.fMovementSpeed = 2.5f + 0.25f * GameSessionData.iBaseDifficulty + (bIsElite ? 1.0f : 0);

                SendClientInstruction(0);
            }
            else
            {
                xOwner.xBaseStats.fMovementSpeed = 1.2f + 0.2f * GameSessionData.iBaseDifficulty + (bIsElite ? 0.2f : 0);

                SendClientInstruction(1);
            }
        }


        /// <summary>
        /// Returns the engage side of the first other living brawler bot, in dictionary enumeration
        /// order, locked onto the same target, or 4 if there is none; the side returned can itself
        /// be 4.
        /// </summary>
        byte OtherBrawlerBotAttackDirection(WorldActor xTarget)
        {
            foreach (Enemy xEnemy in Program.GetTheGame().dixEnemyList.Values)
            {
                if (xEnemy != xOwner
                    && !xEnemy.bToBeDestroyed
                    && xEnemy.xBaseStats.iHP > 0
                    && xEnemy.enType == EnemyCodex.EnemyTypes.BrawlerBot
                    && xEnemy.xBehaviour.xPlayerLockedOnto == xTarget
                    )
                {
                    return (xEnemy.xBehaviour as BrawlerBotAI).byEngageDir;
                }
            }
            return 4;
        }

        /// <summary>
        /// Shared by both update paths. Moves along the stored travel direction while the animation
        /// allows movement, then advances the rush or the jump; landing restores collisions, height
        /// and the idle state.
        /// </summary>
        public void UpdateJumpDown()
        {
            v2RandMoveDir = v2TravelDirBeforeJump;
            if (v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
            }

            Random randy = Program.GetTheGame().randomInLogic;

            if (enCurrentAction == BrawlerBotAction.JumpDownRush)
            {
                byte byMoveDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                // Refreshed every rush tick, so the last value is the Y where the jump starts, the
                // base of the shadow fade.
                fYBeforeJump = xOwner.xTransform.v2Pos.Y;
                fTravelBeforeJump -= xOwner.xBaseStats.fMovementSpeed;

                // The lift-off animation starts when 12 ticks of travel remain so it is already
                // playing when travel runs out; animations below 28 are the idle loop.
                if (fTravelBeforeJump <= xOwner.xBaseStats.fMovementSpeed * 12f && xOwner.xRenderComponent.iActiveAnimation < 28)//chillin loop
                {
                    xOwner.xRenderComponent.SwitchAnimation((UInt16)(28 + byMoveDir), Animation.CancelOptions.IgnoreIfPlaying);//game start animation
                }

                // Travel used up: the next tick runs the jump.
                if(fTravelBeforeJump <= 0)
                {
                    if (xOwner.xRenderComponent.iActiveAnimation < 28)//chillin loop
                    {
                        xOwner.xRenderComponent.SwitchAnimation((UInt16)(28 + byMoveDir), Animation.CancelOptions.IgnoreIfPlaying);//game start animation
                    }
                    enCurrentAction = BrawlerBotAction.JumpDownJAMP;
                }
            }
            else if (enCurrentAction == BrawlerBotAction.JumpDownJAMP)
            {
                iJumpProgress++;
                // First jump tick: the shadow appears at the landing Y under the bot, fully
                // transparent until the fall phase fades it in.
                if (iJumpProgress == 1)
                {
                    Program.game.xRenderMaster.RegisterBelowSorted(xShadowRC);
                    xShadowRC.xTransform.v2Pos.Y = fJumpTargetY;
                    xShadowRC.xTransform.v2Pos.X = xOwner.xTransform.v2Pos.X;
                    xShadowRC.fAlpha = 0;
                }

                xShadowRC.xTransform.v2Pos.X = xOwner.xTransform.v2Pos.X;


                if (iJumpProgress < 1)
                {
                }
                else if (iJumpProgress < 16)
                {
                    // Ticks 1 to 15 lift the sprite by (15 - (p - 1)) / 6, from 2.5 down to 1/6,
                    // 20 units in all.
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y -= ((15 - (iJumpProgress - 1)) / 6f);
                }
                else if (iJumpProgress < 31)
                {
                    // Ticks 16 to 30 lower it by (p - 16) / 6, 17.5 units in all; tick 31 snaps
                    // the offset back to 0.
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += ((iJumpProgress - 16) / 6f);
                }
                else
                {
                    // From tick 31 the bot itself falls 4 units per tick. Shadow alpha is 0.2 +
                    // 0.6 times the fraction fallen, capped at 0.65; falling from Y 100 toward
                    // 200, at Y 150 it is 0.5.
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    xOwner.xTransform.v2Pos.Y += 4;
                    xShadowRC.fAlpha = 0.2f + 0.6f * (xOwner.xTransform.v2Pos.Y - fYBeforeJump) / (fJumpTargetY - fYBeforeJump);
                    if (xShadowRC.fAlpha > 0.65f) xShadowRC.fAlpha = 0.65f;
                    if (xOwner.xTransform.v2Pos.Y >= fJumpTargetY)
                    {
                        Program.game.xRenderMaster.UnregisterRenderComponenent(xShadowRC);
                        xOwner.xTransform.v2Pos.Y = fJumpTargetY;
                        // Virtual height changes only for falls that end before tick 50;
                        // fJumpDownHeight holds the negated height from SetJumpInfo.
                        if (iJumpProgress < 50)
                        {
                            xOwner.xRenderComponent.fVirtualHeight += fJumpDownHeight;
                        }
                        // Restores collisions on the landing layer and the idle state, then waits
                        // 40 ticks before the next decision.
                        xOwner.xCollisionComponent.ChangeColliderLayer(ibitCollisionLayerAtLanding);
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                        iJumpProgress = 0;
                        enCurrentAction = BrawlerBotAction.Chillin;
                        xOwner.xRenderComponent.SwitchAnimation((UInt16)(36 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying); //stand back up


                        v2RandMoveDir = Vector2.Zero;
                        iNextHardUpdate = 40;

                        bNonColliding = false;



                        //effects
                        for (int i = 0; i < 8; i++)
                        {
                            // Each of the 8 puffs takes its own 45-degree sector plus a random
                            // offset, a speed of 1 to 1.75, a life of 30 to 34 ticks and a
                            // rotation within plus or minus 0.25.
                            float fDir = MathHelper.PiOver4 * i + (float)randy.NextDouble() * MathHelper.PiOver4;
                            Vector2 v2LocalMod = Utility.RadiansToVector2(fDir);
                            float fLifeLengthMod = (float)randy.NextDouble();
                            _Effect_MovingAnimated xMove = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2LocalMod * (1f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.75f), 30 + (int)(5 * fLifeLengthMod), 10, 0.9f));
                            xMove.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                            (xMove.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                            xMove.fRotationMod = (float)randy.NextDouble() * 0.5f - 0.25f;
                        }

                        // A second ring uses the other dust sprite with the same spread.
                        for (int i = 0; i < 8; i++)
                        {
                            float fDir = MathHelper.PiOver4 * i + (float)randy.NextDouble() * MathHelper.PiOver4;
                            Vector2 v2LocalMod = Utility.RadiansToVector2(fDir);
                            float fLifeLengthMod = (float)randy.NextDouble();
                            _Effect_MovingAnimated xMove = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall02, v2LocalMod * (1f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.75f), 30 + (int)(5 * fLifeLengthMod), 10, 0.9f));
                            xMove.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                            (xMove.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                            xMove.fRotationMod = (float)randy.NextDouble() * 0.5f - 0.25f;
                        }
                        // Tells clients to restore collisions and clear bNonColliding.
                        if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            SendClientInstruction(3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Arms a jump-down: stores walk-out distance and direction, landing collider layer and
        /// player trigger area, switches all colliders off and enters JumpDownWait. The target Y is
        /// the server Y plus the given height, e.g. 100 + 60 = 160, while the height is stored as
        /// -60.
        /// </summary>
        public void SetJumpInfo(float fTravelBeforeJump, Vector2 v2TravelDirBeforeJump, float fJumpDownHeight, int ibitCollisionLayerAtLanding, Rectangle recDetectPlayers)
        {
            this.fTravelBeforeJump = fTravelBeforeJump;
            this.v2TravelDirBeforeJump = v2TravelDirBeforeJump;
            this.ibitCollisionLayerAtLanding = ibitCollisionLayerAtLanding;
            this.recDetectPlayers = recDetectPlayers;
            this.fJumpDownHeight = -fJumpDownHeight;
            fJumpTargetY = xOwner.xTransform.v2ServerPos.Y + fJumpDownHeight;

            bNonColliding = true;

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            enCurrentAction = BrawlerBotAction.JumpDownWait;
        }

        float fTravelBeforeJump;
        Vector2 v2TravelDirBeforeJump;
        float fJumpDownHeight;
        float fJumpTargetY;
        float fYBeforeJump;
        int ibitCollisionLayerAtLanding;
        int iJumpProgress;
        Rectangle recDetectPlayers;

        /// <summary>
        /// Full decision tick, OnClientUpdate being its client counterpart. Order matters:
        /// jump-down states return early, the spawn idle blocks everything, slowdown and death
        /// slide run before any decision, and the position is copied to v2ServerPos at the end
        /// except on early returns.
        /// </summary>
        public override void OnUpdate()
        {
            // Holds position and checks each tick for a target inside recDetectPlayers; the first
            // one found starts the rush here and on clients.
            if (enCurrentAction == BrawlerBotAction.JumpDownWait)
            {
                bInited = true;
                iNextHardUpdate = 30;
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;

                List<WorldActor> xTargetList = Program.game._Enemy_GetTargetList(this);
                foreach (WorldActor e in xTargetList)
                {
                    if (recDetectPlayers.Contains(Utility.Vector2ToPoint(e.xTransform.v2Pos)))
                    {
                        enCurrentAction = BrawlerBotAction.JumpDownRush;
                        SendClientInstruction(4);
                        break;
                    }
                }
                return;
            }
            if (enCurrentAction == BrawlerBotAction.JumpDownRush || enCurrentAction == BrawlerBotAction.JumpDownJAMP)
            {
                UpdateJumpDown();
                return;
            }

            Random randy = Program.GetTheGame().randomInLogic;
            if (!bInited)
            {
                // From the idle the bot leaves through animation 1 or 3 at random and waits 50
                // ticks; any animation from 40 up keeps it waiting.
                if (xOwner.xRenderComponent.iActiveAnimation < 40)//0 chillin, played when spawn 40 game start animation
                {
                    if (Program.GetTheGame().randomInLogic.Next(2) == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.UseAnimationDefault);
                    }
                    bInited = true;
                    iNextHardUpdate = 50;
                }
                else
                {
                    return;
                }
            }

            if (iSuperSlowDownProgress > 0)
            {
                iSuperSlowDownProgress--;
                xOwner.xBaseStats.fMovementSpeed = 1.5f * (iSuperSlowDownProgress / 24f);
                if (iSuperSlowDownProgress == 0)
                {
                    SetFastMode(false);
                }
            }
            if (bGonnaDie)
            {
                MoveInDeath();
                return;
            }

            if (v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
            }
            iCounter++;
            iNextHardUpdate--;

            // Animations 40000 to 40003 suspend decisions, after the counters have already
            // advanced.
            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 40000, 40003))
            {
                return;
            }

            // Fast speed ends once the animation leaves the fast-dash loop 20 to 23.
            if (bInFastMode)
            {
                if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 20, 23))
                {
                    SetFastMode(false);
                }
            }

            // The attack ends when the animation leaves 4 to 7; the lock is dropped so the next
            // decision searches afresh.
            if (enCurrentAction == BrawlerBotAction.NormalAttack)
            {
                if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7))
                {
                    enCurrentAction = BrawlerBotAction.Chillin;
                    xPlayerLockedOnto = null;
                    SendPlayerLock();
                }
            }
            else if (enCurrentAction == BrawlerBotAction.TakingDamage)
            {
                if (iNextHardUpdate <= 0)
                {
                    enCurrentAction = BrawlerBotAction.Chillin;
                }
            }
            else
            {
                // A new decision comes when the countdown expires, except mid-dash, where the
                // dash-end callback resets it. One decision in 20 wanders in a random direction
                // for 45 ticks; the rest stand still for 10.
                if (iNextHardUpdate <= 0 && enCurrentAction != BrawlerBotAction.Dashing)
                {

                    if (randy.Next(20) == 1)
                    {
                        iNextHardUpdate = 45;

                        v2RandMoveDir = new Vector2(-1 + (float)randy.NextDouble() * 2, -1 + (float)randy.NextDouble() * 2);
                        v2RandMoveDir.Normalize();
                        xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir), Animation.CancelOptions.UseAnimationDefault);
                    }
                    else
                    {
                        iNextHardUpdate = 10;
                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, Animation.CancelOptions.UseAnimationDefault);
                    }


                    float fDistance;
                    // The farthest target within twice the aggro range only provides fDistance for
                    // the choice below.
                    FindTarget(TargetSearchParameters.Farthest, fAggroDistance * 2, out fDistance);

                    bool bSearchForOtherTarget = true;

                    // If that target is within 120, or on a 3-in-4 roll, the bot walks toward the
                    // closest target within aggro range, a taunter in range taking priority.
                    // Otherwise it keeps its current lock and dashes at it.
                    if (fDistance < 120 || randy.Next(4) < 3)
                    {
                        WorldActor xPreviousTarget = xPlayerLockedOnto;
                        xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fDistance);
                        if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                        {
                            xPlayerLockedOnto = xTauntSource;
                        }

                        if (xPreviousTarget != xPlayerLockedOnto)
                        {
                            SendPlayerLock();
                        }

                        bSearchForOtherTarget = false;
                    }

                    if (xPlayerLockedOnto != null)
                    {
                        Vector2 v2Dir = Vector2.Zero;
                        // A side holds while the player stays where it was when the side was
                        // chosen: side 1 is chosen for a player at negative X from the bot and
                        // dropped once the player is at positive X, and likewise for the other
                        // sides.
                        if (byEngageDir != 4)
                        {
                            v2Dir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);

                            if (byEngageDir == 0 && v2Dir.Y < 0
                                || byEngageDir == 1 && v2Dir.X > 0
                                || byEngageDir == 2 && v2Dir.Y > 0
                                || byEngageDir == 3 && v2Dir.X < 0
                                )
                            {
                                ChangeEngageDirection(4);
                            }
                        }

                        // Picks a side alongside another bot on the same target: if that bot holds
                        // 0 or 2 this one takes 1 or 3, if it holds 1 or 3 this one takes 0 or 2,
                        // and with none the axis is random. The sign of the bot-to-player vector
                        // then picks the side, e.g. a player at negative X gives side 1.
                        if (byEngageDir == 4)
                        {
                            int iDir = randy.Next(2);
                            v2Dir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);

                            byte byOtherAttackDir = OtherBrawlerBotAttackDirection(xPlayerLockedOnto);

                            if (iDir == 0 && byOtherAttackDir != 3 && byOtherAttackDir != 1 || byOtherAttackDir == 0 || byOtherAttackDir == 2)
                            {
                                if (v2Dir.X < 0 || byOtherAttackDir == 3)
                                {
                                    ChangeEngageDirection(1);
                                }
                                else
                                {
                                    ChangeEngageDirection(3);
                                }
                            }
                            else
                            {
                                if (v2Dir.Y < 0 || byOtherAttackDir == 0)
                                {
                                    ChangeEngageDirection(2);
                                }
                                else
                                {
                                    ChangeEngageDirection(0);
                                }
                            }
                        }



                        iNextHardUpdate = 30;


                        // A dash plays wind-up animation 16 plus facing; walking only changes the
                        // state.
                        if (bSearchForOtherTarget)
                        {

                            enCurrentAction = BrawlerBotAction.Dashing;

                            xOwner.xRenderComponent.SwitchAnimation((UInt16)(xOwner.byAnimationDirection + 16), Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            enCurrentAction = BrawlerBotAction.Walkin;
                        }
                    }
                }
                if (xPlayerLockedOnto != null)
                {
                    // Within fMinAttackDistance and not dashing, the bot attacks when lined up
                    // within 9 units on one axis, X tested first: attack 6 if the bot has the
                    // smaller Y, else 4; on the Y line, 5 if the bot has the smaller X, else 7.
                    bool bInAttack = false;

                    float dist = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));

                    if (enCurrentAction != BrawlerBotAction.Dashing && dist <= fMinAttackDistance)
                    {
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 9)
                        {
                            if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition(0.4f).Y)
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 6);
                            }
                            else
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 4);
                            }
                            bInAttack = true;
                        }
                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 9)
                        {
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 5);
                            }
                            else
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 7);
                            }
                            bInAttack = true;
                        }

                        if (bInAttack)
                        {
                            ChangeEngageDirection(4);
                            v2RandMoveDir = Vector2.Zero;
                            // Cooldown shrinks by 18 per difficulty step: difficulty 2 gives 130 -
                            // 36 = 94 ticks.
                            iNextHardUpdate = 130 - CAS.DifficultySetting * 18;
                            enCurrentAction = BrawlerBotAction.NormalAttack;
                        }
                    }

                    if (!bInAttack)
                    {
                        bool bGoodSearch = true;
                        // Every 20th tick the line to the target is raycast against static layer
                        // 30; a reported hit requests a path and a null path marks the search as
                        // failed, while a clear line discards any path.
                        if (iCounter % 20 == 0)
                        {
                            if (Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f), 3, 3, Utility.CreateIntMask(new int[] { 30 })))
                            {
                                lxPath = Program.game.xLevelMaster.xPathFinding.FindPath(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                                if (lxPath == null)
                                {
                                    bGoodSearch = false;
                                }
                            }
                            else
                            {
                                lxPath = null;
                            }
                        }

                        if (lxPath == null)
                        {
                            // Straight chase aims at the believed position offset 30 units along
                            // the engage side's direction.
                            v2RandMoveDir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) + (Utility.AnimationDirectionToVector2(byEngageDir)) * 30 - xOwner.xTransform.v2Pos);
                        }
                        else
                        {
                            //here comes the pathfind
                            v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, Vector2.Normalize(lxPath[0].v2Position - xOwner.xTransform.v2Pos), 0.1f);
                            // Steering turns 10% toward the first node each tick; a node is
                            // consumed once within one tick of movement, and an empty path becomes
                            // null so the straight chase resumes.
                            if (Vector2.Distance(lxPath[0].v2Position, xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed)
                            {
                                lxPath.RemoveAt(0);
                                if (lxPath.Count == 0)
                                {
                                    lxPath = null;
                                }
                            }
                        }



                        byte byMoveDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                        if (enCurrentAction != BrawlerBotAction.Dashing)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(byMoveDir, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            // A dash gives up when the target is under 50 or over 400 away or the
                            // path search failed: brake animation 24 plus facing, 60 idle ticks,
                            // lock dropped; the return skips the position copy this tick.
                            if (dist < 50 || dist > 400 || !bGoodSearch)
                            {
                                if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 24, 27))
                                {
                                    xOwner.xRenderComponent.SwitchAnimation((UInt16)(24 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                                    enCurrentAction = BrawlerBotAction.Chillin;
                                    iNextHardUpdate = 60;
                                    xPlayerLockedOnto = null;
                                    SendPlayerLock();
                                    return;
                                }
                            }


                            // Turning during wind-up 16 to 19 or the fast loop 20 to 23 restores
                            // fPassedTicks so the animation continues in the new direction from
                            // the same point; the fast loop also leaves a ghost image every 6th
                            // tick.
                            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 19))
                            {
                                if (byMoveDir != xOwner.byAnimationDirection)
                                {
                                    float f = xOwner.xRenderComponent.fPassedTicks;
                                    xOwner.xRenderComponent.SwitchAnimation((UInt16)(byMoveDir + 16), Animation.CancelOptions.IgnoreIfPlaying);
                                    xOwner.xRenderComponent.fPassedTicks = f;
                                }
                            }
                            else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 20, 23))
                            {
                                if (!bInFastMode)
                                {
                                    SetFastMode(true);
                                }
                                if (iCounter % 6 == 0)
                                {
                                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                                }
                                if (byMoveDir != xOwner.byAnimationDirection)
                                {
                                    float f = xOwner.xRenderComponent.fPassedTicks;
                                    xOwner.xRenderComponent.SwitchAnimation((UInt16)(byMoveDir + 20), Animation.CancelOptions.IgnoreIfPlaying);
                                    xOwner.xRenderComponent.fPassedTicks = f;
                                }
                            }
                        }
                    }
                }
            }

            // Publishes the final position for network sync.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
