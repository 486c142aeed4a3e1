/*
 * Drives one knight enemy as a per-frame state machine: while idle it looks for a target, and once
 * it has one it closes in and swings from a chosen side of that target. A separate shield mode
 * changes its movement, turning and animation sets. The host or server picks targets and actions
 * and sends them out: advanced messages 0 and 1 carry target and action, and client instructions
 * 0, 1 and 2 carry death, shield on and shield off. Clients apply these through
 * OnAdvancedNetworkMessage and InstructionsFromServer. The shared iCounter times everything, and a
 * negative value paired with the "Wait" sub-action pauses the machine until it climbs back to
 * zero. Through byEngageDir, knights locked onto the same target pick different sides to attack
 * from.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class SummerKnightAI : EnemyBehaviour
    {
        /// <summary>
        /// OnUpdate only acts on Chillin and ClosingIn; any other value that arrives in an action
        /// message leaves the update doing nothing for that action.
        /// </summary>
        public enum Action
        {
            Chillin, Walkin, NormalAttack, TakingDamage, SpecialAttack, ClosingIn 
        }
        /// <summary>
        /// Frame counter, raised by one in every OnUpdate. It is set negative to impose a wait
        /// measured in frames and is also used with modulo to space out periodic checks.
        /// </summary>
        private int iCounter;
        int iNextHardUpdate;
        /// <summary>
        /// Zero when idle; set to 1 on a shield break, then stepped up to 50 while OnUpdate pushes
        /// the knight backwards, and reset to zero there.
        /// </summary>
        private int iShieldBreakCounter;
        /// <summary>
        /// Targets farther than this are ignored by UpdateTarget, and a chase is abandoned beyond
        /// 1.6 times this value.
        /// </summary>
        public float fAggroDistance;
        Item xTargetItem;
        /// <summary>
        /// Set by Kill so that a second Kill call and all later OnUpdate logic do nothing.
        /// </summary>
        bool bGonnaDie;
        int iCurrentSpeed;

        /// <summary>
        /// Selects which of the two large branches of OnUpdate runs, and which animation
        /// OnAnimationCallback event 2 returns to.
        /// </summary>
        public bool bInShieldMode;
        public Action enCurrentAction;
        public bool bDojoVersion;
        /// <summary>
        /// Set when an unshielded hit lands and cleared on entering shield mode; re-entering shield
        /// mode requires it to be true.
        /// </summary>
        bool bHasBeenHitOutsideOfShield;
        /// <summary>
        /// Unit chase direction recomputed each ClosingIn frame; after Kill it instead holds the
        /// scaled fly direction, which is why OnHitByAttack leaves it alone once dying.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// The value 4 means no side has been chosen yet, and it is also what
        /// OtherSeasonKnightAttackDirection returns when no other knight is engaged.
        /// </summary>
        public byte byEngageDir = 4; // right = 1, left = 3, up = 2, down = 0
        /// <summary>
        /// Only "Wait", "Attacking" and "" are compared against in OnUpdate; ChangeAction clears it
        /// to "".
        /// </summary>
        public string sSubAction = "";

        
        /// <summary>
        /// Starts in a one-second wait so the knight does nothing on its first frames, and sets the
        /// aggro radius to 1000 instead of 400 in the RogueLike game mode.
        /// </summary>
        public SummerKnightAI(Enemy xEnemy):base()
        {
            xOwner = xEnemy;
            iCounter = -60; //First action is delayed after 1 sec.
            sSubAction = "Wait";
            // A starting value of 1.1 puts the first re-shield threshold at about 85% of max HP
            // (1.1 - 0.25), since the check in OnUpdate subtracts 0.25 from this fraction.
            fLastShieldAt = 1.1f;
            fAggroDistance = 400f;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000f;
        }
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;
        }
        /// <summary>
        /// Only non-clients compute the death here; clients get the same fly vector through
        /// instruction 0, which InstructionsFromServer passes to Kill.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Unit vector pointing from the killer to this knight, so the pieces fly away from
                // the killer.
                Vector2 v2KillerDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                // The damage modifier scales the fling and is capped at 2 but has no lower bound;
                // a modifier of 3.5 gives a vector of length 2, and 0.5 gives length 0.5.
                float fMod = xKillingAP.xStats.fDamageModifier;
                if (fMod > 2f)
                    fMod = 2f;
                v2KillerDir *= fMod;
                Kill(v2KillerDir);
                SendClientInstruction(0, v2KillerDir.X, v2KillerDir.Y);
            }
        }
        /// <summary>
        /// Plays the death on this machine: it shuts down combat and syncing, marks the owner for
        /// destruction, and spawns six debris effects whose velocities are random variations of
        /// v2FlyDir.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            // Guards against running the death twice, whether from repeated calls or from the
            // server instruction arriving after a local call.
            if (bGonnaDie)
                return;

            xOwner.ComboEnd(20);
            iNextHardUpdate = 20000;
            // The death animation is picked by the horizontal sign of the fly direction, with
            // 10002 used for leftward and 10003 otherwise.
            if (v2FlyDir.X < 0f)
                xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
            else
                xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);
            // Combat colliders are switched off and movement colliders made ghost so the dying
            // body neither takes hits nor blocks movement.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            v2RandMoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            // Network position and animation sync are turned off so server updates no longer
            // override the local death motion.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            xOwner.bToBeDestroyed = true;
            Program.GetTheGame().xSoundSystem.PlayCue("Knight_Death", xOwner);
            // Body piece: the fly direction is turned by a random amount in [-0.2, 0.2) and scaled
            // by a factor in [0.5, 1.5). For a fly vector of length 2 that gives a speed between 1
            // and 3.
            Vector2 v2PartMove = v2FlyDir;
            float fRot = -0.2f + (float)CAS.RandomInVisual.NextDouble() * 0.4f;
            v2PartMove = Utility.RotateDirectionVector(v2PartMove, fRot);
            v2PartMove *= 0.5f + (float)CAS.RandomInVisual.NextDouble();
            _Effect_MovingAnimatedWithCollision xGoreParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_SummerKnight_DeathBody, v2PartMove, 120, 0, 0.98f));
            xGoreParticle.xCollisionComponent.AddMovementCollider(new SphereCollider(3f, Vector2.Zero, xGoreParticle.xRenderComponent.xTransform, 0f, xGoreParticle));
            xGoreParticle.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            // The debris is put on the knight's own collider layer so it collides with the same
            // geometry the knight did.
            xGoreParticle.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
            
            // Head and both pads use a wider turn in [-0.5, 0.5) and a speed factor in [0.5, 2.0),
            // so they scatter more than the body does.
            v2PartMove = v2FlyDir;
            fRot = -0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f;
            v2PartMove = Utility.RotateDirectionVector(v2PartMove, fRot);
            v2PartMove *= 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1.5f;
            xGoreParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_SummerKnight_DeathHead, v2PartMove, 120, 0, 0.98f));
            xGoreParticle.xCollisionComponent.AddMovementCollider(new SphereCollider(5f, Vector2.Zero, xGoreParticle.xRenderComponent.xTransform, 0f, xGoreParticle));
            xGoreParticle.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xGoreParticle.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            v2PartMove = v2FlyDir;
            fRot = -0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f;
            v2PartMove = Utility.RotateDirectionVector(v2PartMove, fRot);
            v2PartMove *= 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1.5f;
            xGoreParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_SummerKnight_DeathLeftPad, v2PartMove, 120, 0, 0.98f));
            xGoreParticle.xCollisionComponent.AddMovementCollider(new SphereCollider(2f, Vector2.Zero, xGoreParticle.xRenderComponent.xTransform, 0f, xGoreParticle));
            xGoreParticle.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xGoreParticle.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            v2PartMove = v2FlyDir;
            fRot = -0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f;
            v2PartMove = Utility.RotateDirectionVector(v2PartMove, fRot);
            v2PartMove *= 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1.5f;
            xGoreParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_SummerKnight_DeathRightPad, v2PartMove, 120, 0, 0.98f));
            xGoreParticle.xCollisionComponent.AddMovementCollider(new SphereCollider(2f, Vector2.Zero, xGoreParticle.xRenderComponent.xTransform, 0f, xGoreParticle));
            xGoreParticle.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xGoreParticle.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            // Shield and weapon turn by up to ±1, use a factor in [0.3, 1.5), and pass 0.96
            // instead of 0.98 as the last effect argument.
            v2PartMove = v2FlyDir;
            fRot = -1f + (float)CAS.RandomInVisual.NextDouble() * 2f;
            v2PartMove = Utility.RotateDirectionVector(v2PartMove, fRot);
            v2PartMove *= 0.3f + (float)CAS.RandomInVisual.NextDouble() * 1.2f;
            xGoreParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_SummerKnight_DeathShield, v2PartMove, 120, 0, 0.96f));
            xGoreParticle.xCollisionComponent.AddMovementCollider(new SphereCollider(5f, Vector2.Zero, xGoreParticle.xRenderComponent.xTransform, 0f, xGoreParticle));
            xGoreParticle.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xGoreParticle.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            v2PartMove = v2FlyDir;
            fRot = -1f + (float)CAS.RandomInVisual.NextDouble() * 2f;
            v2PartMove = Utility.RotateDirectionVector(v2PartMove, fRot);
            v2PartMove *= 0.3f + (float)CAS.RandomInVisual.NextDouble() * 1.2f;
            xGoreParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_SummerKnight_DeathWeapon, v2PartMove, 120, 0, 0.96f));
            xGoreParticle.xCollisionComponent.AddMovementCollider(new SphereCollider(5f, Vector2.Zero, xGoreParticle.xRenderComponent.xTransform, 0f, xGoreParticle));
            xGoreParticle.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xGoreParticle.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
        }
        /// <summary>
        /// Clearing the sub-action drops any pending "Wait" or "Attacking", so callers that need a
        /// sub-action must set it after this call.
        /// </summary>
        void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
        /// <summary>
        /// Advanced message 1 is written as byte id, int action, string sub-action and bool reset
        /// flag. OnAdvancedNetworkMessage reads the fields in exactly this order, so the two must
        /// change together.
        /// </summary>
        void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }

        /// <summary>
        /// Runs when the knight's own attack lands. Unless the hit was blocked by a shield and if
        /// effects are on, it draws an impact flash attached to the transform of the owner of the
        /// struck stats, 10 units above it.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
                if (Program.game.bEffectsOn)
                {
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // Adds the knight's virtual height so the flash appears at the knight's height
                    // rather than at ground level.
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f); ;
                }
        }
        

        /// <summary>
        /// The instruction ids match the SendClientInstruction calls in OnDeathOverride (0, with X
        /// and Y of the fly vector), EnterShieldMode (1) and ExitShieldMode (2).
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) //died
                Kill(new Vector2(afParams[0], afParams[1]));
            else if (byInstructionID == 1) //Enter Shield mode
                EnterShieldMode();
            else if (byInstructionID == 2) //Exit Shield mode
                ExitShieldMode();
        }
        /// <summary>
        /// Message 0 replaces the target with an actor read from the stream; message 1 replaces
        /// action, sub-action and optionally the counter, in the layout written by SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg) 
        {
            byte byMessageID = msg.ReadByte();
            if (byMessageID == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                // A null target sends the knight back to idle with the counter at zero, mirroring
                // the server dropping its target.
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byMessageID == 1)
            {
                Action enNewAction = (Action)msg.ReadInt32();
                ChangeAction(enNewAction);
                // This is read after ChangeAction, because ChangeAction clears the sub-action and
                // would otherwise wipe the server's value.
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                    iCounter = 0;
            }
        }
        /// <summary>
        /// Fraction of max HP at the moment shield mode was last entered, which is the baseline for
        /// the next re-shield threshold.
        /// </summary>
        float fLastShieldAt;
        /// <summary>
        /// A hit only interrupts the knight when its breaking power is at least the knight's
        /// knockback resistance. Animation callback 0 sets that resistance to -1 and shield-mode
        /// attacks set it to 4.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (!bGonnaDie)
                v2RandMoveDir = Vector2.Zero;
            if (xAtPhase.xStats.iBreakingPower >= xOwner.xBaseStats.iKnockbackResistance)
            {
                if (!xAtColData.bShielded)
                { // initiate hit
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + xOwner.byAnimationDirection));
                    ExitShieldMode();
                    bHasBeenHitOutsideOfShield = true;
                    sSubAction = "Wait";
                    iCounter = -35;
                }
                else  // shield hit
                {
                    // Blocked hit with shield HP left: the knight plays the block set at offset 32
                    // and waits only 20 frames.
                    if (xOwner.xBaseStats.iShieldHP > 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + xOwner.byAnimationDirection));
                        sSubAction = "Wait";
                        iCounter = -20;
                    }
                    else
                    {
                        // Blocked hit with the shield at zero HP: the knight plays the break set
                        // at offset 40, drops the shield and waits 100 frames. Starting
                        // iShieldBreakCounter at 1 makes OnUpdate push it backwards for the first
                        // 49 of those frames.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(40 + xOwner.byAnimationDirection));
                        ExitShieldMode();
                        sSubAction = "Wait";
                        iCounter = -100;
                        iShieldBreakCounter = 1;
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 10f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_SeasonKnight_ShieldBreak, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                }
            }
            // The base handler runs for every hit, including ones too weak to stagger.
            base.OnHitByAttack(xAtColData, xAtPhase);
        }
        /// <summary>
        /// Any damaging crate the knight walks into is destroyed on contact.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (xCollisionData.xOtherEntity is DamagingCrateArchetype)
            {
                DamagingCrateArchetype xDamCrate = xCollisionData.xOtherEntity as DamagingCrateArchetype;
                xDamCrate.Destroy();
            }
        }

        /// <summary>
        /// Picks the closest actor within aggro range, lets a taunt source within range override
        /// it, and then drops the result if it shares no collider layer bit with the knight. If the
        /// target changed, the server sends message 0, which can carry null.
        /// </summary>
        public void UpdateTarget()
        {
            WorldActor xOldTarget = xPlayerLockedOnto;
            float fDistance;
            xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fAggroDistance, false, out fDistance);
            // The taunt source wins even if another actor is closer, but only while within
            // fAggroDistance.
            if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                xPlayerLockedOnto = xTauntSource;
            // This check runs after the taunt override, so a taunt source on another collider
            // layer is also rejected.
            if (xPlayerLockedOnto != null && (xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer & xOwner.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                xPlayerLockedOnto = null;
            if (xPlayerLockedOnto != xOldTarget)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage msg = CreateMessage(false);
                    msg.Write((byte)0);
                    Program.game._EntityMaster_WriteActor(msg, xPlayerLockedOnto);
                    SendMessage(msg);
                }
            }
        }
        /// <summary>
        /// The animation event's first value selects the action: 0 makes every hit with breaking
        /// power of -1 or more interrupt the knight, 1 raises the shield in the current facing, and
        /// 2 returns to the shield or plain idle set.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                xOwner.xBaseStats.iKnockbackResistance = -1;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                xOwner.xBaseStats.iInShield = xOwner.byAnimationDirection;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                if (bInShieldMode)
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + xOwner.byAnimationDirection));
                else
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(0 + xOwner.byAnimationDirection));
            }
        }
        /// <summary>
        /// Returns the engage side of the first other living Summer or Autumn knight locked onto
        /// the same target, in dictionary enumeration order, or 4 if there is none. Only that one
        /// knight is taken into account.
        /// </summary>
        public static byte OtherSeasonKnightAttackDirection(WorldActor xTarget, Enemy xSender)
        {
            foreach (Enemy xEnemy in Program.GetTheGame().dixEnemyList.Values)
            {
                if (xEnemy != xSender && !xEnemy.bToBeDestroyed && xEnemy.xBaseStats.iHP > 0)
                {
                    if (xEnemy.enType == EnemyCodex.EnemyTypes.SeasonKnight_Summer)
                    {
                        if (xEnemy.xBehaviour.xPlayerLockedOnto == xTarget)
                            return ((xEnemy.xBehaviour as SummerKnightAI).byEngageDir);
                    }
                    else if (xEnemy.enType == EnemyCodex.EnemyTypes.SeasonKnight_Autumn)
                    {
                        if (xEnemy.xBehaviour.xPlayerLockedOnto == xTarget)
                            return ((xEnemy.xBehaviour as AutumnKnightAI).byEngageDir);
                    }
                }
            }
            return 4;
        }
        /// <summary>
        /// Stores the current HP fraction as the next re-shield baseline; with 60 of 100 HP, the
        /// next re-shield needs HP below (int)(100 × 0.35) = 35.
        /// </summary>
        public void EnterShieldMode()
        {
            fLastShieldAt = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;
            bHasBeenHitOutsideOfShield = false;
            bInShieldMode = true;
            // The shield guards the current facing direction; OnUpdate updates this as the knight
            // turns while shielded.
            xOwner.xBaseStats.iInShield = xOwner.byAnimationDirection;
            xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + xOwner.byAnimationDirection));
            // Elite knights move at 80% speed while shielded; ExitShieldMode restores 1.0 for all
            // knights.
            if (bIsElite)
                xOwner.xBaseStats.fCurrentMoveSpeedMod = 0.8f;
            SendClientInstruction(1);
        }
        public void ExitShieldMode()
        {
            bInShieldMode = false;
            xOwner.xBaseStats.iInShield = -1;
            xOwner.xBaseStats.fCurrentMoveSpeedMod = 1f;
            SendClientInstruction(2);
        }
        public override void OnClientUpdate()
        {
        }
        /// <summary>
        /// Runs once per frame: counters first, then the wait and shield-break handling, then the
        /// normal-mode or shield-mode state machine.
        /// </summary>
        public override void OnUpdate()
        {
            iCounter++;
            iNextHardUpdate--;
            // A dying knight only keeps its counters ticking; Kill has already handed its motion
            // to the debris effects.
            if (bGonnaDie)
                return;
            if (sSubAction == "Wait")
            {
                if (iShieldBreakCounter > 0)
                {
                    iShieldBreakCounter++;
                    // Pushback strength is (50 - counter) / 40, capped at 1. At counter 2 to 10 it
                    // is 1, at 30 it is 0.5 and at 49 it is 0.025, so the slide of up to 2.5 units
                    // per frame eases out.
                    float backPart = ((50 - iShieldBreakCounter) / 40f);
                    if (backPart > 1f)
                        backPart = 1f;
                    // The knight is moved opposite its facing, away from whatever broke the
                    // shield.
                    xOwner.xTransform.v2Pos -= Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * backPart * 2.5f;
                    if (iShieldBreakCounter % 2 == 0)
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = -5f;
                    if (iShieldBreakCounter >= 50)
                        iShieldBreakCounter = 0;
                }
                // Once the wait has run out, the same frame carries on into the state machine;
                // until then nothing else runs.
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }
            if (!bInShieldMode)
            {
                // Animation ids are a base plus a direction from 0 to 3: walking starts at 4,
                // attacking at 8 (36 for elites), and 0 is idle.
                int iClosingAnimationStart_Normal = 4; //4
                int iAngles_Normal = 4; // no change
                int iAttackAnimationStart_Normal = 8; //8
                if (bIsElite)
                    iAttackAnimationStart_Normal = 36;
                // Only the server or a single-player game looks for targets; clients learn of them
                // through messages 0 and 1.
                if (enCurrentAction == Action.Chillin && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    UpdateTarget();

                    if (xPlayerLockedOnto != null)
                    {
                        ChangeAction(Action.ClosingIn);
                        SendAction(false);
                    }
                }
                if (enCurrentAction == Action.ClosingIn)
                {
                    if (xPlayerLockedOnto == null)
                    {
                        ChangeAction(Action.Chillin);
                        return;
                    }
                    else
                    {
                        if (sSubAction == "Attacking")
                        {
                            // The knight stays in "Attacking" while the active animation is within
                            // the four attack ids. Once the swing ends it waits 60 frames before
                            // chasing again.
                            if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, iAttackAnimationStart_Normal, iAttackAnimationStart_Normal + iAngles_Normal - 1))
                            {
                                sSubAction = "Wait";
                                iCounter = -60;
                            }
                        }
                        else
                        {
                            // GetBelievedPosition is passed 0.4, and every chase and attack
                            // calculation below uses that believed position rather than the live
                            // one.
                            float fReactionTime = 0.4f;
                            // The re-shield check runs only when iCounter is a multiple of 60. It
                            // needs an earlier unshielded hit, HP below the last shield fraction
                            // minus 0.25, and the shield above half its max HP.
                            if (iCounter % 60 == 0)
                                if (bHasBeenHitOutsideOfShield && xOwner.xBaseStats.iHP < (int)(xOwner.xBaseStats.iMaxHP * (fLastShieldAt - 0.25f)) && xOwner.xBaseStats.iShieldHP > xOwner.xBaseStats.iShieldMaxHP / 2)
                                {
                                    EnterShieldMode();
                                    sSubAction = "Wait";
                                    iCounter = -40;
                                    return;
                                }
                            Vector2 v2LockedOntoDir = Vector2.Zero;
                            // The chosen side is dropped when the sign of the direction to the
                            // target contradicts it, using the inverse of the tests that chose it.
                            // For example, side 1 is picked when X < 0 and dropped once X > 0.
                            if (byEngageDir != 4)
                            {
                                v2LockedOntoDir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(fReactionTime) - xOwner.xTransform.v2Pos);
                                if (((byEngageDir == 0) && (v2LockedOntoDir.Y < 0)) || ((byEngageDir == 1) && (v2LockedOntoDir.X > 0)) || ((byEngageDir == 2) && (v2LockedOntoDir.Y > 0)) || ((byEngageDir == 3) && (v2LockedOntoDir.X < 0)))
                                {
                                    byEngageDir = 4;
                                }
                            }
                            if (byEngageDir == 4)
                            {
                                // With no side chosen, a coin flip from the logic random source
                                // picks the axis. If another knight is already on the vertical
                                // sides (0 or 2), this one takes a horizontal side; if another is
                                // on 1 or 3, it takes a vertical side.
                                int irand = CAS.RandomInLogic.Next(2); // 0 we prefer hit first on y 1 hit first on x
                                v2LockedOntoDir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(fReactionTime) - xOwner.xTransform.v2Pos);
                                byte byOtherSeasonAttack = OtherSeasonKnightAttackDirection(xPlayerLockedOnto, xOwner);
                                if ((irand == 0 && byOtherSeasonAttack != 3 && byOtherSeasonAttack != 1) || (byOtherSeasonAttack == 0 || byOtherSeasonAttack == 2))
                                {
                                    // Within the horizontal axis, a target to the left (X < 0)
                                    // gives side 1 and otherwise side 3.
                                    if (v2LockedOntoDir.X < 0 || byOtherSeasonAttack == 3)
                                        byEngageDir = 1;
                                    else
                                        byEngageDir = 3;
                                }
                                else
                                {
                                    // Within the vertical axis, Y < 0 gives side 2 and otherwise
                                    // side 0.
                                    if (v2LockedOntoDir.Y < 0 || byOtherSeasonAttack == 0)
                                        byEngageDir = 2;
                                    else
                                        byEngageDir = 0;
                                }
                            }


                            // The knight aims at a point 20 units from the target on the chosen
                            // side, or 15 units once within 30. This makes it approach from that
                            // side rather than straight on.
                            Vector2 v2MoveDir = xPlayerLockedOnto.GetBelievedPosition(fReactionTime) + Utility.AnimationDirectionToVector2(byEngageDir) * 20f;
                            float fDistToTarget = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(fReactionTime));
                            if (fDistToTarget < 30)
                                v2MoveDir = xPlayerLockedOnto.GetBelievedPosition(fReactionTime) + Utility.AnimationDirectionToVector2(byEngageDir) * 15f;
                            v2RandMoveDir = Utility.Normalize(v2MoveDir - xOwner.xTransform.v2Pos);

                            // Under 20 units it swings. The attack direction comes from the
                            // straight line to the target, not from the side offset.
                            if (fDistToTarget < 20)
                            {
                                sSubAction = "Attacking";
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(fReactionTime) - xOwner.xTransform.v2Pos)) + iAttackAnimationStart_Normal));
                            }
                            else if (fDistToTarget < fAggroDistance * 1.6f)
                            {
                                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                                // The walk animation is reselected only every sixth frame, so the
                                // movement direction can change faster than the sprite does.
                                if (iCounter % 6 == 0)
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + iClosingAnimationStart_Normal));
                            }
                            else
                            {
                                ChangeAction(Action.Chillin);
                                xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                            }
                        }
                    }
                }
            }
            else
            {
                // Shielded animation bases: closing at 24, attack at 28 (36 for elites), and 20
                // for the alternate set. Facing changes are limited to once every 30 frames.
                int iClosingRate = 30;
                int iClopping = 20;
                int iClosingAnimationStart_Shield = 24; //24
                int iAttackAnimationStart_Shield = 28; //28
                if (bIsElite)
                    iAttackAnimationStart_Shield = 36;
                if (enCurrentAction == Action.Chillin && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    UpdateTarget();
                    if (xPlayerLockedOnto != null)
                    {
                        ChangeAction(Action.ClosingIn);
                        SendAction(false);
                    }
                }
                if (enCurrentAction == Action.ClosingIn)
                {
                    if (xPlayerLockedOnto == null)
                    {
                        ChangeAction(Action.Chillin);
                        return;
                    }
                    else
                    {
                        if (sSubAction == "Attacking")
                        {
                            // Same end-of-swing test as in normal mode, over the four shield
                            // attack ids.
                            if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, iAttackAnimationStart_Shield, iAttackAnimationStart_Shield + 3))
                            {
                                sSubAction = "Wait";
                                iCounter = -60;
                            }
                        }
                        else
                        {
                            float fReactionTime = 0.4f;
                            // After 300 frames in shield pursuit without a reset, the knight plays
                            // the lowering set at offset 50, leaves shield mode and pauses 12
                            // frames.
                            if (iCounter >= 300)
                            {
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(50 + xOwner.byAnimationDirection));
                                ExitShieldMode();
                                iCounter = -12;
                                sSubAction = "Wait";
                                return;
                            }
                            else
                            {
                                Vector2 v2LockedOntoDir = Vector2.Zero;
                                if (byEngageDir != 4)
                                {
                                    v2LockedOntoDir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(fReactionTime) - xOwner.xTransform.v2Pos);
                                    if (((byEngageDir == 0) && (v2LockedOntoDir.Y < 0)) || ((byEngageDir == 1) && (v2LockedOntoDir.X > 0)) || ((byEngageDir == 2) && (v2LockedOntoDir.Y > 0)) || ((byEngageDir == 3) && (v2LockedOntoDir.X < 0)))
                                    {
                                        byEngageDir = 4;
                                    }
                                }
                                if (byEngageDir == 4)
                                {
                                    int irand = CAS.RandomInLogic.Next(2); // 0 we prefer hit first on y 1 hit first on x
                                    v2LockedOntoDir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(fReactionTime) - xOwner.xTransform.v2Pos);
                                    byte byOtherSeasonAttack = OtherSeasonKnightAttackDirection(xPlayerLockedOnto, xOwner);
                                    if ((irand == 0 && byOtherSeasonAttack != 3 && byOtherSeasonAttack != 1) || (byOtherSeasonAttack == 0 || byOtherSeasonAttack == 2))
                                    {
                                        if (v2LockedOntoDir.X < 0 || byOtherSeasonAttack == 3)
                                            byEngageDir = 1;
                                        else
                                            byEngageDir = 3;
                                    }
                                    else
                                    {
                                        if (v2LockedOntoDir.Y < 0 || byOtherSeasonAttack == 0)
                                            byEngageDir = 2;
                                        else
                                            byEngageDir = 0;
                                    }
                                }

                                Vector2 v2MoveDir = xPlayerLockedOnto.GetBelievedPosition(fReactionTime) + Utility.AnimationDirectionToVector2(byEngageDir) * 20f;
                                float fDistToTarget = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(fReactionTime));
                                if (fDistToTarget < 30)
                                    v2MoveDir = xPlayerLockedOnto.GetBelievedPosition(fReactionTime) + Utility.AnimationDirectionToVector2(byEngageDir) * 15f;
                                v2RandMoveDir = Utility.Normalize(v2MoveDir - xOwner.xTransform.v2Pos);
                                if (fDistToTarget < 20)
                                {
                                    sSubAction = "Attacking";
                                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(fReactionTime) - xOwner.xTransform.v2Pos)) + iAttackAnimationStart_Shield));
                                    // During the shielded swing the shield is down and the
                                    // knockback resistance is 4, so weaker hits do not interrupt
                                    // the attack.
                                    xOwner.xBaseStats.iKnockbackResistance = 4;
                                    xOwner.xBaseStats.iInShield = -1;

                                }
                                else if (fDistToTarget < fAggroDistance * 1.6f)
                                {
                                    // Directions 0 to 3 differ by 2 only when they are opposite,
                                    // for example 0 and 2 or 1 and 3. A difference of 3 (0 and 3)
                                    // counts as adjacent.
                                    byte byMoveDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                                    byte byAnDir = xOwner.byAnimationDirection;
                                    int iAnimationDirectionDiff = Math.Abs(byMoveDir - byAnDir);

                                    // A knight facing away from where it must move does not move
                                    // at all until it has turned.
                                    if (iAnimationDirectionDiff != 2)
                                        xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                                    if (iCounter % iClosingRate == 0)
                                    {
                                        // When the knight must turn around, it steps one quarter
                                        // turn every 30 frames. For example, facing 0 and moving
                                        // toward 2, it first turns to 1, and on the next tick it
                                        // takes direction 2 directly.
                                        if (iAnimationDirectionDiff == 2)
                                            byAnDir++;
                                        else
                                            byAnDir = byMoveDir;
                                        byAnDir %= 4;
                                        iAnimationDirectionDiff = Math.Abs(byMoveDir - byAnDir);
                                        if (iAnimationDirectionDiff != 2)
                                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iClosingAnimationStart_Shield + byAnDir));
                                        else
                                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iClopping + byAnDir));
                                        // The guarded direction follows the new facing, but only
                                        // on the 30-frame ticks.
                                        xOwner.xBaseStats.iInShield = byAnDir;
                                    }
                                }
                                else
                                {
                                    ChangeAction(Action.Chillin);
                                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                                }
                            }
                        }
                    }
                }
            }

        }
    }
}
