/*
 * Runs one monkey enemy as a state machine held in enCurrentAction, which OnUpdate steps each tick
 * and OnAnimationCallback moves on at marked animation frames. An idle (Chillin) monkey picks at
 * random between going for a pile, a throw thing or a liftable enemy, closing in on a target to
 * attack, or hopping to a free spot in recHomeRectangle. Each such move is a chain of jumps that
 * PlotAndStartJump plans and JumpToNext steps through. A lifted thing is carried and then thrown
 * at the target, along a barrel lane or into open space, and a monkey holding a key scores the
 * other monkeys and throws the key to the best one, which waits, catches it and slides. Code that
 * does not run as Client makes the decisions and mirrors them through numbered client instructions
 * and a jump-plan message, while paired monkeys share state through xWannaThrowKeyToThisGuy and
 * xThisGuyWannaThrowAKeyToMe, and all monkeys share the static barrel lanes and the
 * MonkeyGoingForBarrel reservation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// The behaviour for monkey AI:
    /// Monkeys jump around inside their home rectangle. When idle they may:
    ///     - Go for a pile, a throwable dynamic environment object or an enemy that can be picked up, carry it and throw it.
    ///     - Go for a nearby target and attack it.
    ///     - Otherwise jump to a random spot inside the home rectangle.
    /// Monkeys carrying a key look for another monkey to throw the key to.
    /// </summary>
    public class MonkeyAI : EnemyBehaviour
    {
        #region Enum
        /// <summary>
        /// OnUpdate runs the block for the current value on every tick. Walkin,
        /// GoingForNormalAttack and the three GoingForLiftup_ values all mean the monkey is inside
        /// a jump chain: they share the jump-movement block, and each landing is handled by value 0
        /// in OnAnimationCallback. The value travels as an int in the jump-plan message.
        /// </summary>
        public enum Action
        {
            Chillin,                            //Either in place de bas or somewhere?
            Walkin,                             //Moving around doing necessary actions.
            GoingForNormalAttack,               // COnsidered as Walkin
            NormalAttack,                       // COnsidered as Chillin
            TakingDamage,                       // Hit by stuff.
            GoingForLiftup_DE,                  // Going to pick up DE
            GoingForLiftup_Pile,                // Going to pick up from pile
            GoingForLiftup_Enemy,               // Goign to pick up a thrownup thing
            GoingForLiftup_Lifting,             // Animation before is anything above.
            CarryingSomething,                  // Carrying and ready
            Throwing,                           // Throwing animation, can't do anything but get hit, and is not truly carrying anymore
            SpecialPileAI,                      // Special pile ElPuzzles
            WaitingForKeyThrow,                 // Monekey stopped and waiting for key thrown by another monkey
            JustCaughtKeyFromThrow,             // Monkey just caught a key thrown by another monkey and slides
        };
        #endregion

        #region Variables

        /// <summary>
        /// Per-state timer: OnUpdate adds one each tick and the states reset it when they switch.
        /// Chillin only acts at 30 or more, so a negative value buys extra waiting. For example,
        /// after a throw it is set to -20, so 50 ticks pass before the next decision.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// MoveInDeath reads this factor for the death slide: 1 until frame 6 of the death
        /// animation, 0.85 on frames 6 to 8, then 0. Once it reaches 0 it is never raised again.
        /// </summary>
        private float fDeathSpeed = 1f;
        /// <summary>
        /// Radius used when looking for targets and in Chillin's check for anyone in range. A hit
        /// raises it to at least 500, and MakeAgressive or RogueLike mode sets it to 1000. Nothing
        /// here lowers it again.
        /// </summary>
        public float fAggroDistance = 200f;

        /// <summary>
        /// Reused by several states: the per-tick step of the current jump (set by JumpToNext), the
        /// carry walking direction, the slide direction after catching a key, and the death fly
        /// vector set by Kill.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Position when the current jump began. A client that learns late of a hit during an
        /// earlier jump snaps back here (instruction 2).
        /// </summary>
        private Vector2 v2LastLandingSpot = Vector2.Zero;
        /// <summary>
        /// When not zero at the landing after a hit during a jump, the monkey jumps here with an
        /// upset emote instead of resting. Chillin clears it each time it makes a decision.
        /// </summary>
        private Vector2 v2FleeHere = Vector2.Zero;
        /// <summary>
        /// Landing points of the current chain, filled by PlotAndStartJump or by the jump-plan
        /// message. Each landing calls JumpToNext until iCurrentJump reaches Count.
        /// </summary>
        public List<Vector2> lv2JumpTargets = new List<Vector2>();

        /// <summary>
        /// Used to determine how usuable this enemy is as a taskmaster to pick MonkeyThrowThings, which are different than global dynamicenvironment CanBePickedUp things.
        /// </summary>
        public List<CanBePickedUp> lxDynamicEnvironmentAbleToBePickedUp = new List<CanBePickedUp>();
        private int iNextHardUpdate;            // used to skip update on certain stuff is there are too many monkeys.

        /// <summary>
        /// List of all piles that are available to this monkey. CAlculated on spawn. All must have a fixed location.
        /// </summary>
        public List<MonkeyThrowPile> lxPilesAvailable = new List<MonkeyThrowPile>();

        /// <summary>
        /// Free-form sub-state written by SendAction. ChangeAction clears it, and the end of
        /// OnUpdate clears "Wait" once iCounter is no longer negative.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Index of the next entry in lv2JumpTargets; JumpToNext reads it and then adds one, so
        /// during the k-th jump it equals k. Instruction 2 compares the server's value with this
        /// one.
        /// </summary>
        public int iCurrentJump;
        /// <summary>
        /// Vector2 instead of int to specify lane but all that matters is the integer, and whether it is X or Y.
        /// </summary>
        public Vector2 v2TargetBarrelLane = Vector2.Zero;
        /// <summary>
        /// Spot the carrying monkey walks toward. Vector2.Zero means none has been chosen yet, so
        /// each pickup step zeroes it before lifting, and the CarryingSomething block picks a new
        /// spot on its first tick.
        /// </summary>
        private Vector2 v2CarryingTargetPos = Vector2.Zero;
        /// <summary>
        /// Where the current throw goes. It is set when the throw animation starts and handed to
        /// Monkey_Throw when callback value 2 releases the throw.
        /// </summary>
        private Vector2 v2IntendedThrowTarget = Vector2.Zero;
        private DynamicEnvironmentCodex.ObjectTypes enObjectToPickFromPile = DynamicEnvironmentCodex.ObjectTypes.Null;
        private Vector2 v2PilePickupSpot = Vector2.Zero;
        /// <summary>
        /// Set when a hit lands during a jump while hit stun is off. The next landing releases the
        /// target and then flees or rests; in a throw-thing approach the landing only clears it.
        /// </summary>
        private bool bHitDuringJump;

        /// <summary>
        /// When set, a projectile whose attack handle is "Reflected" kills the monkey at once on
        /// the non-client side: bUltimateGuard is turned off and 9999 damage is dealt.
        /// </summary>
        public bool bPerfectGuardedProjectileOnly;

        /// <summary>
        /// If allowed, Monkeys are considered to be interruptable by stronger attacks and go in to TakingDamage mode.
        /// When false, hits only work when in a non CombatState.
        /// Should be true ALWAYS unless we're in CombatState and we want to disallow hit stun. In that case, we should set it to false while in combat state, and then back to true afterwards.
        /// </summary>
        public bool bAllowHitStun = true;
        /// <summary>
        /// Kill sets this once. From then on Kill returns early, OnUpdate only runs MoveInDeath,
        /// hits and animation callbacks are ignored, and FindTargetForKey never chooses this
        /// monkey.
        /// </summary>
        private bool bGonnaDie = false;

        private int iCurrentSpeed;
        /// <summary>
        /// Current state. Other monkeys also read and write it: a key thrower waits until its
        /// receiver's value is WaitingForKeyThrow, and Kill sets the receiver back to Chillin.
        /// </summary>
        public Action enCurrentAction;
        private byte byNextAttackDir;
        /// <summary>
        /// Counts the times Chillin chose to approach a locked target. At 7 + 2 × DifficultySetting
        /// the monkey rests: the count is divided by 3 and iCounter goes to -30. With difficulty 1
        /// the limit is 9 and the count drops to 3.
        /// </summary>
        private int iTiredCounter;
        private int iHitStunHelperCounter;
        private float fHPAtStartOfHitStunChain;

        /// <summary>
        /// Bonus chance to pick up shit. 0.2 is the regular for regular monkeys. There's more bonus for special monkeys.
        /// </summary>
        public float fExtraPickupChance;

        /// <summary>
        /// Ticks of invincibility left. While it is positive the sprite blinks and Chillin skips
        /// retargeting; when it runs out, the Combat collider group is switched back on.
        /// </summary>
        public int iInvincibility;
        /// <summary>
        /// Set when the defender perfect-guarded the normal attack. Callback value 3 then plays the
        /// rest animation (36 + direction) instead of the follow-up attack (32 + direction).
        /// Starting a new normal attack clears it.
        /// </summary>
        private bool bAttackPerfectGuarded;
        #endregion

        #region Special Pickups / Key Chasing Stuff
        

        /// <summary>
        /// Liftable enemy being approached or carried. ReleaseThrowTarget and Kill check this
        /// first, then xThrowThingToPickup, then xTargetPile, and act only on the first one that is
        /// set.
        /// </summary>
        public EnemyBehaviour xEnemyToPickup;
        /// <summary>
        /// Render component of the thing in hand. While it is not null, the end of OnUpdate pins it
        /// to the monkey's position and sets its height and offset for each frame of the lift,
        /// carry and throw animations.
        /// </summary>
        public RenderComponent rcPickedUpRC;
        /// <summary>
        /// Pile being approached. On arrival a new throw thing is made from it and this is cleared.
        /// </summary>
        public MonkeyThrowPile xTargetPile;
        /// <summary>
        /// Throw thing being approached or carried; a caught key is also stored here so that it is
        /// carried and thrown like any other thing.
        /// </summary>
        public MonkeyThrowThing xThrowThingToPickup;


        // To allow other monkeys to know that this monkey wants to be thrown a key.  Reset when no longer looking for a throw OR when the monekey that wanted the key picks up the key.
        public bool bGonnaGetTheKey;

        /// <summary>
        /// WHere this monkey wants to aim its key pickup.
        /// </summary>

        public MonkeyAI xWannaThrowKeyToThisGuy;

        /// <summary>
        /// Monkey that wants to throw a key to this monkey, notified when this monkey dies.
        /// resets only when a new monkey is assigned, by need. Does not reset on death.
        /// </summary>
        public MonkeyAI xThisGuyWannaThrowAKeyToMe;

        /// <summary>
        /// Key this monkey wants to pick up.
        /// </summary>
        public MonkeyThrowThing_Key xThisIsTheKey;
        #endregion

        #region Targeting


        #endregion

        #region Passive Monkeys
        // If set, pick things up more often and keep jumping around when nothing is found.
        public bool bPassiveMonkey;

        /// <summary>
        /// Monkey that last threw a key to this monkey.
        /// </summary>
        public MonkeyAI xLastThrowKeyFrom;

        /// <summary>
        /// Used to determine what monkey I should target.
        /// </summary>
        public bool bStupidKeyTargeting;
        #endregion

        #region InOrderToBeGracefulKnockuped
        // Is thrown up to receive a key.
        public int iMonkeyKeySpawn;
        public Vector2 v2KeySpawnSpot;

        
        #endregion

        #region AIMethods
        /// <summary>
        /// RogueLike mode starts with an aggro radius of 1000 instead of 200.
        /// </summary>
        public MonkeyAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        /// <summary>
        /// Sets the aggro radius to 1000. A later hit does not shrink it, because OnHitByAttack
        /// only raises the radius to at least 500.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// A monkey with a key link (xThisIsTheKey set) keeps its current target. Otherwise the
        /// taunter becomes the locked target at once, and Chillin also prefers xTauntSource while
        /// it is inside fAggroDistance.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            if (xThisIsTheKey == null)
                xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// afValues[0] selects a special spawn. With 1, all colliders go off and the next two
        /// Chillin ticks each start one 30-unit jump along +Y; combat colliders return after the
        /// first jump and all colliders after the second. With 2, the monkey makes one jump by
        /// (afValues[1], afValues[2]) × 40, at most 50 per jump, and all colliders return at the
        /// next Chillin. For example, (1, 0) gives one 40-unit jump along X.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if (afValues[0] == 1)
            {
                // is to pick up a key thrown up for him to throw.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                iMonkeyKeySpawn = 1;
                v2KeySpawnSpot = xOwner.xTransform.v2Pos;
            }
            else if (afValues[0] == 2) //special pile monkeys taiming and el puzzles
            {
                Vector2 v2JumpTo = new Vector2(afValues[1], afValues[2]);
                PlotAndStartJump(xOwner.xTransform.v2Pos + v2JumpTo * 40, 50, 1, Action.Walkin);
                iMonkeyKeySpawn = 3;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }
        }

        /// <summary>
        /// The key thrower's FindTargetForKey calls this on the receiver it chose. It links the
        /// receiver to the thrower and the key, makes the receiver very heavy and hard to knock
        /// back, and turns off its hit stun. It also records the thrower, so the receiver's own
        /// next key search scores that monkey 3 points lower. Instruction 16 repeats the link on
        /// clients, but not the weight.
        /// </summary>
        public void IWannaThrowAKeyToYou(MonkeyThrowThing_Key xTheKey, MonkeyAI xThrower)
        {
            xThisGuyWannaThrowAKeyToMe = xThrower;
            bGonnaGetTheKey = true;
            xThisIsTheKey = xTheKey;
            xOwner.xBaseStats.iKnockbackResistance = 10;
            xOwner.xCollisionComponent.xMovementCollider.fWeight = 10000;
            xLastThrowKeyFrom = xThrower;
            bAllowHitStun = false;

            SendClientInstruction(16, new float[]{
                xThisGuyWannaThrowAKeyToMe.xOwner.iID,
                xTheKey.iID
            });
        }

        /// <summary>
        /// Only non-clients decide the death; clients get the same Kill through instruction 0. The
        /// fly direction points from the attacker to the monkey and is scaled by the attack's
        /// damage modifier, capped at 1.5. A modifier of 2 therefore gives a slide of 1.5 units per
        /// tick.
        /// </summary>
        public override void  OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {

                Vector2 v2FlyDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fDamageMod = xKillingAP.xStats.fDamageModifier;
                if (fDamageMod > 1.5f)
                    fDamageMod = 1.5f;

                v2FlyDir *= fDamageMod;

                Kill(v2FlyDir);

                SendClientInstruction(0, new float[] { v2FlyDir.X, v2FlyDir.Y });
            }
        }

        /// <summary>
        /// Stasis ends any approach: the target is released, and the monkey is left in Walkin,
        /// which the jump block turns into Chillin once no jump animation is playing.
        /// </summary>
        public override void OnStasisEnter()
        {
            base.OnStasisEnter();
            if (enCurrentAction == Action.GoingForLiftup_DE || enCurrentAction == Action.GoingForLiftup_Enemy || enCurrentAction == Action.GoingForLiftup_Pile)
            {
                // Release what we wanted to pick up, since we can't anymore.
                ReleaseThrowTarget();
                enCurrentAction = Action.Walkin;
            }
        }

        /// <summary>
        /// Runs only once, guarded by bGonnaDie. It frees whatever was carried or targeted: a
        /// carried thing is dropped at the monkey's position, and a flagged enemy goes back to its
        /// own idle handling. It breaks the key link in both directions, picks death animation
        /// 10001 or 10003 by the sign of the fly vector's X, and turns off combat colliders so that
        /// MoveInDeath can slide the body along v2FlyDir.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
                return;

            if (enCurrentAction == Action.CarryingSomething)
            {
                DropCarriedEntity();
            }
            else if (xEnemyToPickup != null)
            {
                if (xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                {
                    (xEnemyToPickup as MossClumpAI).enCurrentAction = MossClumpAI.Action.Chillin;
                }
                else if (xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
                {
                    (xEnemyToPickup as BasicStatueAI).MonkeyToPickupDied();
                }
                else if (xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Worm)
                {
                    (xEnemyToPickup as BurroWormAI).enCurrentAction = BurroWormAI.Action.Chillin;
                }
            }
            else if (xThrowThingToPickup != null)
            {
                xThrowThingToPickup.Monkey_Release();
            }
            else if (xTargetPile != null)
            {
                xTargetPile.Monkey_Release();
            }

            Program.game.xSoundSystem.PlayCue("Monkey_Death", xOwner.xTransform);

            // Frees the shared barrel reservation, so another monkey can claim a barrel from a
            // pile.
            if (MonkeyThrowThing_BouncingBarrel.MonkeyGoingForBarrel == xOwner)
                MonkeyThrowThing_BouncingBarrel.MonkeyGoingForBarrel = null;

            // The receiver stops waiting for a key from this monkey.
            if (xWannaThrowKeyToThisGuy != null)
            {
                xWannaThrowKeyToThisGuy.enCurrentAction = MonkeyAI.Action.Chillin;
                xWannaThrowKeyToThisGuy.bGonnaGetTheKey = false;
            }
            // The thrower clears its receiver and, if it is carrying, restarts its carry timer, so
            // it searches for a new receiver when the timer reaches the key-search tick again.
            if (xThisGuyWannaThrowAKeyToMe != null)
            {
                xThisGuyWannaThrowAKeyToMe.KeyTargetDead();
            }

            xEnemyToPickup = null;
            rcPickedUpRC = null;
            xThrowThingToPickup = null;
            xTargetPile = null;

            iNextHardUpdate = 20000;

            if (v2FlyDir.X < 0)
                xOwner.xRenderComponent.SwitchAnimation(10001, Animation.CancelOptions.IgnoreIfPlaying);
            else
                xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            v2RandMoveDir = v2FlyDir;
            // The running attack phase is cancelled, so an attack started before death deals no
            // more hits.
            xOwner.xAttackPhase.CancelPhase();

            // ignore animation changes from the server, the death animation is moved in MoveInDeath
            xOwner.bSyncAnimationWithServer = false;

            // And stop syncing network tranasform in the meantime
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;
        }

        /// <summary>
        /// Moves the body by fDeathSpeed × v2RandMoveDir each tick. The speed drops on frames 6 to
        /// 8 and stops after frame 8 of the current animation. Because fDeathSpeed is never raised
        /// again, a restarting animation does not restart the slide.
        /// </summary>
        public void MoveInDeath()
        {
            int iActiveFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (iActiveFrame >= 6 && iActiveFrame <= 8)
                fDeathSpeed = 0.85f;
            else if (iActiveFrame > 8)
                fDeathSpeed = 0f;

            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;

        }

        /// <summary>
        /// Sets the state and clears sSubAction in a single step.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Runs only on the server. Layout: byte 1, the action as an int, the sub-action string,
        /// then the reset flag.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);

                msg.Write((byte)1);
                msg.Write((int)this.enCurrentAction);
                msg.Write(this.sSubAction);
                msg.Write(bResetCounter);

                SendMessage(msg);
            }
        }

        /// <summary>
        /// Called when this monkey's attack connects. An unshielded hit spawns a hit effect at the
        /// impact point, tied to the struck actor's transform and raised by the monkey's height. A
        /// shielded hit during animations 8 to 11, which the normal attack starts as 8 + direction,
        /// while the defender has perfect-guard deflection on, marks bAttackPerfectGuarded and
        /// sends instruction 7.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                // And finally add a basic collision effect. this works with any projectile so we should keep it in the code.
                if (Program.game.bEffectsOn)
                {
                    IEffect ToAdd;
                    ToAdd = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                    ToAdd.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    ToAdd.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    ToAdd.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }

            // if the attack was perfect guarded during the normal attack animation, flag it
            else if (xBaseStats.PerfectGuardDeflectionActive && Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
            {
                { bAttackPerfectGuarded = true; SendClientInstruction(7, new float[0]); }
            }
        }

        /// <summary>
        /// Lets go of a target that is being approached and not yet carried. Only the first one set
        /// is handled, in the order enemy, throw thing, pile. Each liftable enemy type is reset in
        /// its own way, and only the enemy references are cleared here, so callers clear
        /// xThrowThingToPickup or xTargetPile themselves where they need that.
        /// </summary>
        public void ReleaseThrowTarget()
        {
            if (xEnemyToPickup != null)
            {
                if (xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                {
                    (xEnemyToPickup as MossClumpAI).enCurrentAction = MossClumpAI.Action.Chillin;
                }
                else if (xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
                {
                    (xEnemyToPickup as BasicStatueAI).MonkeyToPickupDied();
                }
                else if (xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Worm)
                {
                    (xEnemyToPickup as BurroWormAI).enCurrentAction = BurroWormAI.Action.Chillin;
                }


                xEnemyToPickup = null;
                rcPickedUpRC = null;
            }
            else if (xThrowThingToPickup != null)
            {
                xThrowThingToPickup.Monkey_Release();
            }
            else if (xTargetPile != null)
            {
                xTargetPile.Monkey_Release();
            }

        }

        /// <summary>
        /// Set to carry mode without inbetween stuff.
        /// </summary>
        /// <param name="xThingToCarry"></param>
        public void SetAsCarrier(CanBePickedUp xThingToCarry)
        {
            // An enemy is stored in xEnemyToPickup; a dynamic environment object is stored as a
            // MonkeyThrowThing. Both cases take the carried render component from the object.
            if (xThingToCarry is EnemyBehaviour)
            {
                xEnemyToPickup = xThingToCarry as EnemyBehaviour;
                rcPickedUpRC = xEnemyToPickup.xOwner.xRenderComponent;
            }
            else if (xThingToCarry is DynamicEnvironment)
            {
                xThrowThingToPickup = xThingToCarry as MonkeyThrowThing;
                rcPickedUpRC = xThrowThingToPickup.xRenderComponent;
            }

            // Skips the approach and lift states. iCounter and v2CarryingTargetPos keep their
            // current values, and the thing is flagged and then picked up in one step.
            enCurrentAction = Action.CarryingSomething;
            xThingToCarry.Monkey_FlagForPickup(this);
            xThingToCarry.Monkey_Pickup();
        }

        /// <summary>
        /// Forces the drop of ANY entity that might be carried. And goes back to Walkin.
        /// DOES NOT CALL XTHROWTO PICKUP . MONKEY_RELEASE. DO WTF YOU WANT THERE AFTERWARDS, BU DON'T FORGET TO UNFLAG IT IF NEEDED.
        /// </summary>
        public void DropCarriedEntity()
        {
            // While carrying, the thing is thrown at the monkey's own position, which drops it in
            // place. Otherwise only the approach target is released. The state is left unchanged.
            if (enCurrentAction == Action.CarryingSomething)
            {
                if (xEnemyToPickup != null)
                    (xEnemyToPickup as CanBePickedUp).Monkey_Throw(xOwner.xTransform.v2Pos);
                else if (xThrowThingToPickup != null)
                    xThrowThingToPickup.Monkey_Throw(xOwner.xTransform.v2Pos);
                xEnemyToPickup = null;
                xThrowThingToPickup = null;
                rcPickedUpRC = null;
            }
            else
                ReleaseThrowTarget();
        }

        /// <summary>
        /// After the base handling, a dying monkey ignores the hit, and any other hit widens aggro
        /// to at least 500. An attack with breaking power 0 or more either stuns the monkey (10
        /// ticks of TakingDamage, with the target released) or, when hit stun is off and a jump
        /// animation (4 to 7) is playing, sets bHitDuringJump for the landing to handle.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            if (bGonnaDie)
                return;
            
            fAggroDistance = Math.Max(fAggroDistance, 500);

            if (xAtPhase.xStats.iBreakingPower >= 0)
            {
                if (bAllowHitStun)
                {

                    enCurrentAction = Action.TakingDamage;
                    iCounter = 0;
                    SendClientInstruction(1, new float[0]);

                    ReleaseThrowTarget();
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + xOwner.byAnimationDirection));
                }
                else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7))
                {
                    bHitDuringJump = true;
                    SendClientInstruction(2, new float[] { iCurrentJump });
                }
            }


            // Runs only on non-clients. It ends a monkey flagged with
            // bPerfectGuardedProjectileOnly when a reflected projectile hits it, dealing 9999
            // damage after removing the ultimate guard.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && bPerfectGuardedProjectileOnly && xAtPhase.xStats.sAttackHandle == "Reflected")
            {
                bPerfectGuardedProjectileOnly = false;
                xOwner.xBaseStats.bUltimateGuard = false;
                Program.game._Enemy_TakeArbitraryDamage(xOwner, 9999, 0, xAtPhase);
            }
        }
        #endregion

        #region InstructionsDEFGH

        /// <summary>
        /// Reads the jump plan that PlotAndStartJump writes: id byte 0, start position, a count
        /// byte, each landing point, then the action as an int. The client snaps to the start,
        /// rebuilds lv2JumpTargets and starts the first jump. The local state is always Walkin; a
        /// GoingForLiftup_Enemy plan only adds the collider setup.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInstructionID = msg.ReadByte();
            if (byInstructionID == 0)
            {
                xOwner.xTransform.v2Pos = msg.ReadVector2();

                lv2JumpTargets.Clear();
                iCurrentJump = 0;
                byte byCount = msg.ReadByte();
                for (int i = 0; i < byCount; i++)
                {
                    Vector2 v = msg.ReadVector2();
                    lv2JumpTargets.Add(v);
                }

                Action enActionToSwitch = (Action)msg.ReadInt32();
                if (enActionToSwitch == Action.GoingForLiftup_Enemy)
                {
                    // Limits movement collisions to special layers and adds the static outline
                    // layer, as the server does when it starts an enemy approach.
                    xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;
                    xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                }
                enCurrentAction = Action.Walkin;
                iCounter = 0;


                JumpToNext();

                // jump covering for one half of the delay amt
                iClientDelayToCover = Math.Min((int)(CAS.ClientDelayInFrames * 0.5f), 8);
            }
        }

        /// <summary>
        /// Client side of SendClientInstruction. Each id replays one server decision, and many
        /// carry the server's position so the client snaps into place before it changes state.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Id 0: death, using the server's fly vector.
                Kill(new Vector2(afParams[0], afParams[1]));
            }

            else if (byInstructionID == 1)
            {
                // Id 1: hit stun, the same steps as the stun branch in OnHitByAttack.
                enCurrentAction = Action.TakingDamage;
                iCounter = 0;
                ReleaseThrowTarget();
                xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + xOwner.byAnimationDirection));
            }

            else if (byInstructionID == 2)
            {
                bHitDuringJump = true;

                // if were in jump already, hit complete as hit.
                int iJumpNoToReadFrom = (int)afParams[0];
                // afParams[0] is the server's iCurrentJump when the hit landed. If the client has
                // already started a later jump, that jump is undone: the client returns to
                // v2LastLandingSpot and goes straight into hit stun. For example, if the server
                // sends 1 while the client is at 2, the client snaps back. Otherwise the flag
                // alone lets the landing handle the hit.
                if (iJumpNoToReadFrom < iCurrentJump)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + xOwner.byAnimationDirection));
                    enCurrentAction = Action.TakingDamage;
                    iCounter = 0;
                    xOwner.xTransform.v2Pos = v2LastLandingSpot;

                }
            }
            else if (byInstructionID == 3)
            {
                // Id 3: 90 ticks of blinking invincibility and an upset emote above the monkey.
                iInvincibility = 90;

                    SortedAnimated ToAdd = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset));
                    ToAdd.xRenderComponent.xTransform = xOwner.xTransform;
                    ToAdd.xRenderComponent.v2OffsetRenderPos = new Vector2(18, -23);
                
            }
            else if (byInstructionID == 4)
            {
                // Id 4: the server's landing position after a hit during a jump.
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                
            }
            else if (byInstructionID == 5)
            {
                // Id 5: the approach target is gone on the server.
                ThrowTargetDead();
            }

            else if (byInstructionID == 6)
            {
                // Id 6: the normal attack starts at the server's position, facing the direction in
                // afParams[2]. Up to 8 ticks of client delay are caught up afterwards.
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                enCurrentAction = Action.NormalAttack;
                byte byAttackDir = (byte)afParams[2];
                 Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(8 + byAttackDir));
                iTiredCounter = 0;
                bAllowHitStun = true;
                bAttackPerfectGuarded = false;
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames , 8);
            }
            else if (byInstructionID == 7)
            {
                // Id 7: the attack was perfect-guarded. A follow-up attack that is already playing
                // (32 to 35) is cut to the stun animation, and the monkey is pushed 10 units
                // against its facing.
                bAttackPerfectGuarded = true;
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 32, 35))
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + xOwner.byAnimationDirection));

                xOwner.xTransform.v2SmoothPush -= Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 10;
            }
            else if (byInstructionID == 8)
            {
                // Id 8: the server reached an enemy and began lifting it. The enemy is looked up
                // by ID, and the instruction is skipped if it is not found.
                ushort ID = (ushort)afParams[0];

                if (Program.game.dixEnemyList.ContainsKey(ID))
                {
                    xEnemyToPickup = Program.game.dixEnemyList[ID].xBehaviour;
                    xOwner.xTransform.v2Pos = new Vector2(afParams[1], afParams[2]);

                    byte byPickupDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xEnemyToPickup.xOwner.xTransform.v2Pos - xOwner.xTransform.v2Pos));

                    (xEnemyToPickup as CanBePickedUp).Monkey_Pickup();

                    enCurrentAction = Action.GoingForLiftup_Lifting;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + byPickupDir));

                    xOwner.xBaseStats.bDeathImmune = true;
                    xOwner.xBaseStats.bCanBeKnockedUp = false;
                    bAllowHitStun = false;
                }
            }
            else if (byInstructionID == 9)
            {
                // Id 9: shows the animation chosen on the server, which the carry block uses for
                // facing before a throw.
                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[0]);
            }
            else if (byInstructionID == 10)
            {
                // Id 10: the carry walk target. The client walks in the same direction the server
                // computed.
                v2CarryingTargetPos = new Vector2(afParams[0], afParams[1]);
                v2RandMoveDir = Utility.Normalize(v2CarryingTargetPos - xOwner.xTransform.v2Pos);
            }
            else if (byInstructionID == 11)
            {
                // Id 11: the throw starts. This local shadows the field of the same name; the
                // field is set from it just below.
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                Vector2 v2IntendedThrowTarget = new Vector2(afParams[2], afParams[3]);
                ushort byThrowAnim = (ushort)afParams[4];

                this.v2IntendedThrowTarget = v2IntendedThrowTarget;
                enCurrentAction = Action.Throwing;
                xOwner.xBaseStats.bDeathImmune = true;
                xOwner.xBaseStats.bCanBeKnockedUp = false;
                xOwner.xRenderComponent.SwitchAnimation(byThrowAnim);
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8) ;

                // As on the server, the key must fly at least the throw distance plus 10.
                if (xThisIsTheKey != null)
                    xThisIsTheKey.fMinimumTravelDistance = Vector2.Distance(xOwner.xTransform.v2Pos, v2IntendedThrowTarget) + 10f;
            }
            else if (byInstructionID == 12)
            {
                // Id 12: collider setup for an approach the server has just started.
                xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;
                xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            }
            else if (byInstructionID == 13)
            {
                // Id 13: lifting a throw thing that is looked up by ID; the instruction is skipped
                // if it is not found.
                ushort ID = (ushort)afParams[0];

                if (Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(ID))
                {
                    xThrowThingToPickup = Program.game.xEntityMaster.dixDynamicEnvironment[ID] as MonkeyThrowThing;
                    xOwner.xTransform.v2Pos = new Vector2(afParams[1], afParams[2]);

                    byte byPickupDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xThrowThingToPickup.xTransform.v2Pos - xOwner.xTransform.v2Pos));

                    (xThrowThingToPickup as CanBePickedUp).Monkey_Pickup();

                    enCurrentAction = Action.GoingForLiftup_Lifting;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + byPickupDir));

                    xOwner.xBaseStats.bDeathImmune = true;
                    bAllowHitStun = false;
                }
            }
            else if (byInstructionID == 14)
            {
                // Id 14: pile pickup. The client makes its own throw thing of the server's type,
                // tied to the pile's ID unless the pile creates non-referential things, and then
                // flags and lifts it as the server did.
                ushort ID = (ushort)afParams[0];

                if (Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(ID))
                {
                    xTargetPile = Program.game.xEntityMaster.dixDynamicEnvironment[ID] as MonkeyThrowPile;
                    byte byPickupDir = xTargetPile.byPickupDir;

                    DynamicEnvironmentCodex.ObjectTypes enToPickUp = (DynamicEnvironmentCodex.ObjectTypes)(ushort)afParams[1];

                    xOwner.xTransform.v2Pos = new Vector2(afParams[2], afParams[3]);


                    MonkeyThrowThing xNewThrowThing;
                    if (xTargetPile.bCreateNonReferential)
                        xNewThrowThing = (MonkeyThrowThing)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(enToPickUp, Vector2.Zero, 0f, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                    else
                        xNewThrowThing = (MonkeyThrowThing)Program.game._EntityMaster_AddDynamicEnvironment(xTargetPile.GetID(), enToPickUp, Vector2.Zero, 0f, xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                    xTargetPile = null;
                    xThrowThingToPickup = xNewThrowThing;

                    
                    xThrowThingToPickup.Monkey_FlagForPickup(this);
                    xThrowThingToPickup.Monkey_Pickup();

                    enCurrentAction = Action.GoingForLiftup_Lifting;
                    v2CarryingTargetPos = Vector2.Zero;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + byPickupDir));

                    xOwner.xBaseStats.bDeathImmune = true;
                    bAllowHitStun = false;
                }
            }

            else if (byInstructionID == 15)
            {
                // Id 15: the key was caught. The slide direction read from the message is replaced
                // below by the key's own v2FlyDir, which matches what the server uses.
                ushort ID = (ushort)afParams[0];

                MonkeyThrowThing_Key xMTTK = (MonkeyThrowThing_Key)Program.game.xEntityMaster.dixDynamicEnvironment[ID];

                v2RandMoveDir = new Vector2(afParams[1], afParams[2]);

                xThisIsTheKey = xMTTK;
                xThisIsTheKey.xMonkeyForThrow = this;
                xThisIsTheKey.enCurrentAction = MonkeyThrowThing.Action.MonkeyPickup_Idle;
                xThisIsTheKey.xRenderComponent.v2OffsetRenderPos.Y = -20;

                enCurrentAction = Action.JustCaughtKeyFromThrow;
                iCounter = 0;

                bGonnaGetTheKey = false;
                v2RandMoveDir = xThisIsTheKey.v2FlyDir;

                rcPickedUpRC = xThisIsTheKey.xRenderComponent;
                xThrowThingToPickup = xThisIsTheKey;


                xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));
            }

            else if (byInstructionID == 16)
            {
                // Id 16: key pairing. Both the monkey and the key must be found; otherwise a debug
                // message is shown.
                ushort IDEnemy = (ushort)afParams[0];
                ushort IDKey = (ushort)afParams[1];

                if (Program.game.dixEnemyList.ContainsKey(IDEnemy) && Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(IDKey))
                {
                    xThisGuyWannaThrowAKeyToMe = Program.game.dixEnemyList[IDEnemy].xBehaviour as MonkeyAI;
                    bGonnaGetTheKey = true;
                    xThisIsTheKey = Program.game.xEntityMaster.dixDynamicEnvironment[IDKey] as MonkeyThrowThing_Key;
                    xOwner.xBaseStats.iKnockbackResistance = 10;
                    bAllowHitStun = false;
                }
                else if (CAS.DebugAssert(true))
                    CAS.AddChatMessage("Did not find monkey or key?!");
            }

            else if (byInstructionID == 17)
            {
                // Id 17: the receiver stops at the server's position and faces the thrower. It
                // only starts waiting if it already has a key link.
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[2]);
                if (xThisIsTheKey != null)
                {
                    enCurrentAction = Action.WaitingForKeyThrow;
                    iCounter = 0;
                }
            }

            else if (byInstructionID == 18)
            {
                // Id 18: knockup start, run on the client as well.
                OnKnockupStart();
            }
        }

        /// <summary>
        /// Cancels everything for the knockup. It drops anything in hand, forgets the key receiver
        /// and rests with iCounter at -40, so 70 ticks pass before the next Chillin decision. It
        /// also restores normal movement collisions and clears death immunity.
        /// </summary>
        public override void OnKnockupStart()
        {
            DropCarriedEntity();
            xWannaThrowKeyToThisGuy = null;
            enCurrentAction = Action.Chillin;
            iCounter = -40;

            xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = false;
            if (xOwner.xCollisionComponent.xMovementCollider.hsSpecialLayers != null)
                xOwner.xCollisionComponent.xMovementCollider.hsSpecialLayers.Remove(Collider.SpecialLayer.StaticOutlineCollider);

            xOwner.xBaseStats.bDeathImmune = false;
        }

        /// <summary>
        /// Handles animation events by afAlterableValues[0]: 0 at a jump landing, 1 when a lift
        /// completes, 2 when the throw is released, 3 after the normal attack, and 4 to end death
        /// immunity. A dying monkey ignores all of them.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (bGonnaDie)
                return;

            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // A pending key catch takes priority over any landing logic. The monkey faces the
                // thrower (111 if the thrower's X is not less than its own, otherwise 113) and
                // waits.
                if (bGonnaGetTheKey)
                {
                    if (xThisGuyWannaThrowAKeyToMe != null)
                    {
                        Vector2 v2Delta = xThisGuyWannaThrowAKeyToMe.xOwner.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                        if (v2Delta.X >= 0)
                            xOwner.xRenderComponent.SwitchAnimation(111);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(113);
                    }
                    enCurrentAction = Action.WaitingForKeyThrow;
                    iCounter = 0;
                }
                else if (enCurrentAction == Action.GoingForLiftup_DE)
                {
                    // The throw thing was destroyed during the approach, so the monkey rests
                    // instead.
                    if (xThrowThingToPickup.bToBeDestroyed)
                    {
                        xThrowThingToPickup = null;
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                        return;
                    }
                    // A hit during a throw-thing approach jump only clears the flag; it does not
                    // interrupt the pickup.
                    bHitDuringJump = false;

                    // Y is divided by 0.56, so vertical gaps count about 1.8 times as much. The
                    // limit of 25 allows 25 units along X but only about 14 along Y.
                    Vector2 v2DistanceDelta = xOwner.xTransform.v2Pos - xThrowThingToPickup.xTransform.v2Pos;
                    v2DistanceDelta /= new Vector2(1, 0.56f);
                    float fDist = v2DistanceDelta.Length();


                    if (fDist <= 25)
                    {
                        // close enough

                        byte byPickupDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xThrowThingToPickup.xTransform.v2Pos - xOwner.xTransform.v2Pos));

                        (xThrowThingToPickup as CanBePickedUp).Monkey_Pickup();

                        enCurrentAction = Action.GoingForLiftup_Lifting;

                        if (xThrowThingToPickup is MonkeyThrowThing_Key)
                            xThisIsTheKey = xThrowThingToPickup as MonkeyThrowThing_Key;

                        v2CarryingTargetPos = Vector2.Zero;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + byPickupDir));

                        // Lifting makes the monkey death immune and stun-proof. Callback value 4
                        // or a knockup clears the immunity, and the throw release or Chillin turns
                        // hit stun back on.
                        xOwner.xBaseStats.bDeathImmune = true;
                        bAllowHitStun = false;

                        // Clients replay the lift through instruction 13 with the thing's ID and
                        // the server's position.
                        SendClientInstruction(13, new float[3]
                                {xThrowThingToPickup.iID, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y});

                    }
                    else
                    {
                        // Gotta do another jump.
                        if (iCurrentJump < lv2JumpTargets.Count)
                        {
                            // The planned chain has jumps left, so the next one starts.
                            JumpToNext();
                        }
                        else
                        {
                            Vector2 v2PickupSpot;
                            // All planned jumps are used but the monkey is still too far away. It
                            // plans a new chain of at most 3 jumps of 55 to a fresh pickup spot,
                            // or gives up and rests if no spot is free.
                            bool bValidSpot = FindPickupSpot(out v2PickupSpot);

                            if (bValidSpot)
                            {
                                (xThrowThingToPickup as CanBePickedUp).Monkey_FlagForPickup(this);
                                PlotAndStartJump(v2PickupSpot, 55f, 3, Action.GoingForLiftup_DE);
                                if (CAS.DebugAssert(true))
                                    CAS.AddChatMessage("New plot");
                            }
                            else
                            {
                                // Restablish some control.
                                ReleaseThrowTarget();
                                xThrowThingToPickup = null;
                                enCurrentAction = Action.Chillin;
                                iCounter = 0;
                            }
                        }
                    }
                }

                else
                {
                    // Landing after a hit during a jump in any state other than the throw-thing
                    // approach: the target is released before the monkey flees or rests.
                    if (bHitDuringJump)
                    {
                        bHitDuringJump = false;
                        ReleaseThrowTarget();

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // Clients snap to this landing position, which keeps them aligned
                            // before the flee jump plan arrives.
                            SendClientInstruction(4, new float[2] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y });

                            if (v2FleeHere != Vector2.Zero)
                            {
                                // This hit was a result of a failed attack. special case. This hit's origin was outside of agro range.
                                PlotAndStartJump(v2FleeHere, 55f, 3, Action.Walkin);

                                SortedAnimated ToAdd = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset));
                                ToAdd.xRenderComponent.xTransform = xOwner.xTransform;
                                ToAdd.xRenderComponent.v2OffsetRenderPos = new Vector2(18, -23);

                                v2FleeHere = Vector2.Zero;
                            }
                            else
                            {
                                // Rest animation, with iCounter at 0, so Chillin waits 30 ticks.
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                                enCurrentAction = Action.Chillin;
                                iCounter = 0;
                            }


                            return;
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                            enCurrentAction = Action.Chillin;
                            iCounter = 0;
                        }
                    }
                    else if (enCurrentAction == Action.GoingForLiftup_Enemy)
                    {
                        // The enemy died or entered stasis during the approach, so the pickup is
                        // abandoned.
                        if (xEnemyToPickup.xOwner.xBaseStats.iHP <= 0 || xEnemyToPickup.xOwner.bInStasis)
                        {
                            enCurrentAction = Action.Chillin;
                            iCounter = 0;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                            return;
                        }
                        

                        // The same scaled distance as for throw things, measured to the enemy.
                        Vector2 v2DistanceDelta = xOwner.xTransform.v2Pos - xEnemyToPickup.xOwner.xTransform.v2Pos;
                        v2DistanceDelta /= new Vector2(1, 0.56f);
                        float fDist = v2DistanceDelta.Length();


                        if (fDist <= 25)
                        {
                            // close enough

                            byte byPickupDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xEnemyToPickup.xOwner.xTransform.v2Pos - xOwner.xTransform.v2Pos));

                            (xEnemyToPickup as CanBePickedUp).Monkey_Pickup();

                            enCurrentAction = Action.GoingForLiftup_Lifting;
                            v2CarryingTargetPos = Vector2.Zero;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + byPickupDir));

                            xOwner.xBaseStats.bDeathImmune = true;
                            bAllowHitStun = false;
 
                            SendClientInstruction(8, new float[3] 
                                {xEnemyToPickup.xOwner.iID, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y});
                        }
                        else
                        {
                            // Gotta do another jump.
                            if (iCurrentJump < lv2JumpTargets.Count)
                            {
                                JumpToNext();
                            }
                            else
                            {
                                Vector2 v2PickupSpot;
                                bool bValidSpot = FindPickupSpot(out v2PickupSpot);

                                if (bValidSpot)
                                {
                                    enCurrentAction = Action.GoingForLiftup_Enemy;
                                    xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;
                                    xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);

                                    (xEnemyToPickup as CanBePickedUp).Monkey_FlagForPickup(this);
                                    PlotAndStartJump(v2PickupSpot, 55f, 3, Action.GoingForLiftup_Enemy);
                                    if (CAS.DebugAssert(true))
                                        CAS.AddChatMessage("New plot");
                                }
                                else
                                {
                                    // Restablish some control.
                                    xEnemyToPickup = null;
                                    ReleaseThrowTarget();
                                    enCurrentAction = Action.Chillin;
                                    iCounter = 0;
                                }
                            }
                        }
                    }
                    else if (enCurrentAction == Action.GoingForLiftup_Pile)
                    {
                        if (xTargetPile.bToBeDestroyed)
                        {
                            enCurrentAction = Action.Chillin;
                            iCounter = 0;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                            return;
                        }
                        Vector2 v2DistanceDelta = xOwner.xTransform.v2Pos - xTargetPile.v2PickupSpot;
                        v2DistanceDelta /= new Vector2(1, 0.56f);
                        float fDist = v2DistanceDelta.Length();


                        // A pile must be reached more closely: within 8 in the scaled distance to
                        // its v2PickupSpot.
                        if (fDist <= 8)
                        {
                            // close enough

                            byte byPickupDir = xTargetPile.byPickupDir;
                            
                            xTargetPile.MonkeyPickedUp();
                            
                            // create a new throwthing jesus

                            ushort UID = xTargetPile.iID;

                            // The pile picks a random type. A barrel needs a free lane, horizontal
                            // first, then vertical. If neither is free, the pile is asked again
                            // with false, and if it still returns a barrel the monkey gives up and
                            // rests.
                            DynamicEnvironmentCodex.ObjectTypes enToPickUp = xTargetPile.GetRandomThrowThing();

                            if (enToPickUp == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel)
                            {
                                float SpotHL = MonkeyThrowThing_BouncingBarrel.GetFreeLaneHorizontal();
                                if (SpotHL == -1)
                                {
                                    float SpotVL = MonkeyThrowThing_BouncingBarrel.GetFreeLaneVertical();
                                    if (SpotVL == -1)
                                    {
                                        enToPickUp = xTargetPile.GetRandomThrowThing(false);
                                        if (enToPickUp == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel)
                                        {
                                            // sad monkey, no barrels cause no free lanes.
                                            xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                                            enCurrentAction = Action.Chillin;
                                            iCounter = 0;
                                            return;
                                        }
                                    }
                                    // Lane encoding: (x, 0) is vertical lane x and (0, y) is
                                    // horizontal lane y. The carry and throw code treat X == 0 as
                                    // a horizontal lane.
                                    v2TargetBarrelLane = new Vector2(SpotVL, 0);
                                }
                                else
                                    v2TargetBarrelLane = new Vector2(0, SpotHL);
                                // The reservation that Chillin made when it chose this pile ends
                                // here, whether or not a barrel was taken.
                                MonkeyThrowThing_BouncingBarrel.MonkeyGoingForBarrel = null;
                            }

                            DynamicEnvironmentCodex.ObjectTypes enAddThis = enToPickUp;

                            if (enToPickUp == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel)
                            {
                                Level.ZoneEnum enZone = Program.game.xLevelMaster.xCurrentLevel.enZone;
                                // In this zone the barrel actually created is the metal kind.
                                // enToPickUp keeps the plain barrel type, so the lane logic below
                                // still applies.
                                if (enZone == Level.ZoneEnum.TimeTown_Map03_Shrine03)
                                {
                                    enAddThis = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal;
                                }
                            }

                            // new instance that is referenced by the pile so that we can handle flagging and stuff.
                            MonkeyThrowThing xNewThrowThing;
                            // The new thing is spawned at the origin; the carry code moves it onto
                            // the monkey every tick through rcPickedUpRC.
                            if (xTargetPile.bCreateNonReferential)
                                xNewThrowThing = (MonkeyThrowThing)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(enAddThis, Vector2.Zero, 0f, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                            else
                                xNewThrowThing = (MonkeyThrowThing)Program.game._EntityMaster_AddDynamicEnvironment(xTargetPile.GetID(), enAddThis, Vector2.Zero, 0f, xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                            xTargetPile = null;
                            xThrowThingToPickup = xNewThrowThing;


                            xThrowThingToPickup.Monkey_FlagForPickup(this);
                            xThrowThingToPickup.Monkey_Pickup();

                            // The carried barrel is recorded in the static lane table under its
                            // chosen lane.
                            if (enToPickUp == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel)
                            {
                                if (v2TargetBarrelLane.X == 0)
                                    MonkeyThrowThing_BouncingBarrel.dfxLanesHorizontal[v2TargetBarrelLane.Y] = xThrowThingToPickup as MonkeyThrowThing_BouncingBarrel;
                                else
                                    MonkeyThrowThing_BouncingBarrel.dfxLanesVertical[v2TargetBarrelLane.X] = xThrowThingToPickup as MonkeyThrowThing_BouncingBarrel;
                            }

                            enCurrentAction = Action.GoingForLiftup_Lifting;
                            v2CarryingTargetPos = Vector2.Zero;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + byPickupDir));

                            xOwner.xBaseStats.bDeathImmune = true;
                            bAllowHitStun = false;

                            // Clients rebuild the same pickup from the pile ID, the created type
                            // and the server's position (instruction 14).
                            SendClientInstruction(14, new float[4]
                                {UID, (ushort)enAddThis, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y});
                        }
                        else
                        {
                            // Gotta do another jump.
                            if (iCurrentJump < lv2JumpTargets.Count)
                            {
                                JumpToNext();
                            }
                            else
                            {
                                // For a pile, the spot is fixed and is only rechecked with a
                                // raycast before another chain is planned.
                                Vector2 v2PickupSpot = xTargetPile.v2PickupSpot;
                                bool bValidSpot = !Raycast(v2PickupSpot);

                                if (bValidSpot)
                                {
                                    xTargetPile.MonkeyGoForThis(this);
                                    PlotAndStartJump(v2PickupSpot, 55f, 3, Action.GoingForLiftup_Pile);
                                    if (CAS.DebugAssert(true))
                                        CAS.AddChatMessage("New plot for pile");
                                }
                                else
                                {
                                    // Restablish some control.
                                    xTargetPile = null;
                                    ReleaseThrowTarget();
                                    enCurrentAction = Action.Chillin;
                                    iCounter = 0;
                                }
                            }
                        }
                    }
                    else if (enCurrentAction == Action.GoingForNormalAttack)
                    {
                        // With no locked target, 9000 ensures the 30-unit attack check fails.
                        float targetDist = 9000f;
                        if (xPlayerLockedOnto != null)
                            targetDist = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                        if (targetDist <= 30f)
                        {
                            enCurrentAction = Action.NormalAttack;
                            byte byTargetDir = Utility.ConvertV2DirectionToClosestAnimationDirection
                                    (Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos));
                            Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(8 + byTargetDir));
                            iTiredCounter = 0;
                            bAllowHitStun = true;
                            bAttackPerfectGuarded = false;

                            SendClientInstruction(6, new float[3] 
                            {xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, byTargetDir});
                        }
                        else
                        {
                            enCurrentAction = Action.Chillin;
                            // Setting 29 means the next tick reaches 30, so Chillin decides again
                            // at once.
                            iCounter = 29;
                        }
                    }
                    else
                    {
                        // Plain landing: continue the chain, or rest when it is finished.
                        if (iCurrentJump < lv2JumpTargets.Count)
                        {
                            JumpToNext();
                        }
                        else
                        {
                            enCurrentAction = Action.Chillin;
                            iCounter = 0;
                            // With a target, or as a passive monkey, the next decision comes on
                            // the next tick. Otherwise the rest animation plays and Chillin waits
                            // 30 ticks.
                            if (xPlayerLockedOnto != null || bPassiveMonkey)
                                iCounter = 30;
                            else
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));

                            // Clients always show the rest animation here.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                            {
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                            }
                        }
                    }
                }
            }
            else
            {
                if (xIns.xEvent.afAlterableValues[0] == 1)
                {
                    // The lift is complete. Carrying starts with iCounter at 0, and the carried
                    // render component is chosen from the enemy or the throw thing.
                    enCurrentAction = Action.CarryingSomething;

                    if (xEnemyToPickup != null)
                        rcPickedUpRC = xEnemyToPickup.xOwner.xRenderComponent;
                    else if (xThrowThingToPickup != null)
                        rcPickedUpRC = xThrowThingToPickup.xRenderComponent;

                    iCounter = 0;
                    xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = false;
                    if (xOwner.xCollisionComponent.xMovementCollider.hsSpecialLayers != null)
                        xOwner.xCollisionComponent.xMovementCollider.hsSpecialLayers.Remove(Collider.SpecialLayer.StaticOutlineCollider);


                }
                else if (xIns.xEvent.afAlterableValues[0] == 2)
                {
                    // Throw release. The key links are dropped first, then the thing is thrown at
                    // v2IntendedThrowTarget, and every target and carry reference is cleared,
                    // including the locked target.
                    xThisIsTheKey = null;
                    xWannaThrowKeyToThisGuy = null;
                    xOwner.xBaseStats.bDeathImmune = false;
                    xOwner.xBaseStats.bCanBeKnockedUp = true;
                    if (xEnemyToPickup != null)
                        (xEnemyToPickup as CanBePickedUp).Monkey_Throw(v2IntendedThrowTarget);
                    else if (xThrowThingToPickup != null)
                        xThrowThingToPickup.Monkey_Throw(v2IntendedThrowTarget);
                    enCurrentAction = Action.Chillin;
                    // -20 gives 50 ticks of rest before Chillin decides again.
                    iCounter = -20;
                    bAllowHitStun = true;

                    xEnemyToPickup = null;
                    xThrowThingToPickup = null;
                    xTargetPile = null;
                    rcPickedUpRC = null;
                    xPlayerLockedOnto = null;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 3)
                {
                    // After the normal attack, the follow-up attack (32 + direction) plays unless
                    // the attack was perfect-guarded.
                    if (!bAttackPerfectGuarded)
                        Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(32 + xOwner.byAnimationDirection));
                    else
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                }
                else if (xIns.xEvent.afAlterableValues[0] == 4)
                {
                    // Ends the death immunity and knockup immunity set when the throw or lift
                    // started.
                    xOwner.xBaseStats.bDeathImmune = false;
                    xOwner.xBaseStats.bCanBeKnockedUp = true;
                }
            }
        }

        #endregion

        #region AIMethods
        /// <summary>
        /// Starts the next jump of the chain. The step is the remaining distance divided by 16 and
        /// then scaled by the render time warp; the jump block adds it on each tick while frames 2
        /// to 5 play. For example, a target 48 units away at time warp 1 gives a step of 3 units
        /// per tick.
        /// </summary>
        private void JumpToNext()
        {
            v2LastLandingSpot = xOwner.xTransform.v2Pos;
            
            v2RandMoveDir = Utility.Normalize(lv2JumpTargets[iCurrentJump] - xOwner.xTransform.v2Pos);
            float fDist = Vector2.Distance(xOwner.xTransform.v2Pos, lv2JumpTargets[iCurrentJump]) / 16; // total animation length

            v2RandMoveDir *= fDist;
            v2RandMoveDir *= xOwner.xRenderComponent.fPersistentTimeWarp;

            byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

            xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + byDir), Animation.CancelOptions.RestartIfPlaying);

            iCurrentJump++;
        }

        /// <summary>
        /// Builds a chain of at most iMaxJumps landing points toward v2TargetPosition and starts
        /// the first jump. Every caller uses 1 or 3 jumps, which fits within the byte count sent to
        /// clients.
        /// </summary>
        public void PlotAndStartJump(Vector2 v2TargetPosition, float fMaxDistancePerJump, int iMaxJumps, Action enAction = Action.Walkin)
        {
            lv2JumpTargets.Clear();
            iCurrentJump = 0;

            float fDist = Vector2.Distance(v2TargetPosition, xOwner.xTransform.v2Pos);
            Vector2 v2LastPos = xOwner.xTransform.v2Pos;
            // At least one jump is always planned. After that the loop continues while more than
            // 20 units remain for Walkin, or more than 10 for other actions. Ignoring the random
            // turn, 130 units with a maximum of 55 per jump gives 55, 55 and a final 20 for a
            // pickup approach, but stops after two jumps, 20 short, for Walkin.
            for (int i = 0; (i == 0 || fDist > 20 && enAction == Action.Walkin || fDist > 10 && enAction != Action.Walkin) && i < iMaxJumps; i++)
            {
                Vector2 v2Dir = Utility.Normalize(v2TargetPosition - v2LastPos);
                if (fDist > fMaxDistancePerJump)
                {
                    // Only full-length jumps are turned, by a random amount between -0.5 and 0.5,
                    // so long moves zigzag. A final short jump aims straight at the target.
                    v2Dir = Utility.RotateDirectionVector(v2Dir, -0.5f + (float)(CAS.RandomInLogic.NextDouble()) * 1f);
                    v2Dir *= fMaxDistancePerJump;
                }
                else
                    v2Dir *= fDist;
                v2LastPos += v2Dir;
                fDist = Vector2.Distance(v2LastPos, v2TargetPosition);

                lv2JumpTargets.Add(v2LastPos);
            }

            // The state only changes if there is a plan. Hit stun stays off during the chain, so a
            // hit only sets bHitDuringJump. The plan is then sent to clients in the same layout
            // that OnAdvancedNetworkMessage reads.
            if (lv2JumpTargets.Count > 0)
            {
                enCurrentAction = enAction;


                bAllowHitStun = false;
                iCounter = 0;

                JumpToNext();

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage msg = CreateMessage(false);
                    msg.Write((byte)0);
                    msg.Write(this.xOwner.xTransform.v2Pos);
                    msg.Write((byte)(lv2JumpTargets.Count));
                    for (int i = 0; i < lv2JumpTargets.Count; i++)
                        msg.Write(lv2JumpTargets[i]);
                    msg.Write((int)enCurrentAction);
                    SendMessage(msg);
                }
            }
        }

        /// <summary>
        /// The approach target disappeared. Any approach state becomes Walkin, all target
        /// references are cleared, movement collisions go back to normal, and clients get
        /// instruction 5.
        /// </summary>
        public void ThrowTargetDead()
        {
            if (enCurrentAction == Action.GoingForLiftup_Enemy || enCurrentAction == Action.GoingForLiftup_Pile || enCurrentAction == Action.GoingForLiftup_DE)
            {
                enCurrentAction = Action.Walkin;
            }

            xThrowThingToPickup = null;
            xTargetPile = null;
            xEnemyToPickup = null;
            rcPickedUpRC = null;

            xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = false;
            if (xOwner.xCollisionComponent.xMovementCollider.hsSpecialLayers != null)
                xOwner.xCollisionComponent.xMovementCollider.hsSpecialLayers.Remove(Collider.SpecialLayer.StaticOutlineCollider);

            SendClientInstruction(5, new float[0]);
        }

        /// <summary>
        /// Locates a target for the key this monkey has.
        /// </summary>
        public void FindTargetForKey()
        {
            // Chooses who receives this monkey's key: another live monkey that was not spawned in
            // a special key mode, by the highest score. If there are no other monkeys, a random
            // entry from the target list is used instead.
            xPlayerLockedOnto = null;

            // find monkey with key target.

            List<Enemy> lxMonkeys = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.TimeTemple_Monkey, true);
            List<MonkeyAI> lxMonkeysBehaviours = new List<MonkeyAI>();
            foreach (Enemy xEnemy in lxMonkeys)
            {
                if (xEnemy != this.xOwner)
                    lxMonkeysBehaviours.Add(xEnemy.xBehaviour as MonkeyAI);
            }

            if (lxMonkeysBehaviours.Count == 0) // randomly target.
            {

                List<WorldActor> lxNearbyEntities = Program.game._Enemy_GetTargetList(this , true);

                if (lxNearbyEntities.Count > 0)
                    xPlayerLockedOnto = lxNearbyEntities[CAS.RandomInLogic.Next(lxNearbyEntities.Count)];
                // In this fallback no monkey is paired, so the key is later thrown at the chosen
                // actor like any other thing.
                return;
            }


            // Score = min(distance / 40, 6) (integer division), minus 10 inside the fixed
            // rectangle, minus 2 if that monkey is moving in to attack. Unless bStupidKeyTargeting
            // is set, (int)(HPAsPercentage × 6) is added, with a further 4 taken off below 3. The
            // last thrower loses 3. For example, a monkey 300 units away with HPAsPercentage 1
            // scores 6 + 6 = 12, and one 80 units away at 0.4 scores 2 + 2 - 4 = 0.
            int MaxScore = -1000;
            foreach (MonkeyAI xMA in lxMonkeysBehaviours)
            {
                if (xMA.iMonkeyKeySpawn == 0 && !xMA.bGonnaDie)
                {
                    int iScore = 0;
                    iScore += (int)Vector2.Distance(xOwner.xTransform.v2Pos, xMA.xOwner.xTransform.v2Pos) / 40;
                    if (iScore > 6)
                        iScore = 6;

                    if (new Rectangle(265, 201, 109, 50).Contains(Utility.Vector2ToPoint(xMA.xOwner.xTransform.v2Pos)))
                        iScore -= 10;

                    if (xMA.enCurrentAction == Action.GoingForNormalAttack)
                        iScore -= 2;

                    int xMonkeyHPPercentage = (int)(xMA.xOwner.xBaseStats.HPAsPercentage * 6);
                    if (!bStupidKeyTargeting)
                    {
                        iScore += xMonkeyHPPercentage;
                        if (xMonkeyHPPercentage < 3)
                            iScore -= 4;
                    }

                    if (xMA == xLastThrowKeyFrom)
                        iScore -= 3;

                    // Ties keep the earlier monkey. Starting at -1000, any eligible monkey beats
                    // having no choice.
                    if (iScore > MaxScore)
                    {
                        xPlayerLockedOnto = xMA.xOwner;
                        MaxScore = iScore;
                    }
                }
            }

            // If every other monkey was ineligible, no link is made and the locked target stays
            // null.
            if (xPlayerLockedOnto != null && xPlayerLockedOnto is Enemy)
            {
                xWannaThrowKeyToThisGuy = (xPlayerLockedOnto as Enemy).xBehaviour as MonkeyAI;
                ((xPlayerLockedOnto as Enemy).xBehaviour as MonkeyAI).IWannaThrowAKeyToYou(xThisIsTheKey, this);
            }
        }

        /// <summary>
        /// Called when the receiver dies. Resetting iCounter restarts the carry timeline, so
        /// FindTargetForKey runs again at the key-search tick and the throw waits for the full
        /// throw time.
        /// </summary>
        public void KeyTargetDead()
        {
            xWannaThrowKeyToThisGuy = null;
            if (enCurrentAction == Action.CarryingSomething && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iCounter = 0;
            }
        }

        /// <summary>
        /// Calculates a spot where this monkey can go to be perfect for throwing, and stuff.
        /// </summary>
        /// <param name="v2Spot"></param>
        /// <returns></returns>
        public bool FindPickupSpot(out Vector2 v2Spot)
        {
            // Finds the spot to stand on when lifting the enemy or throw thing. It returns false
            // when there is neither.
            TransformComponent xTransform;
            if (xEnemyToPickup != null)
                xTransform = xEnemyToPickup.xOwner.xTransform;
            else if (xThrowThingToPickup != null)
                xTransform = xThrowThingToPickup.xTransform;
            else
            {
                v2Spot = Vector2.Zero;
                return false;
            }

            bool Success = true;
            Vector2 v2DesiredDir = Utility.Normalize(xTransform.v2Pos - xOwner.xTransform.v2Pos);
            byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2DesiredDir);

            Vector2 v2TestV2 = v2DesiredDir;
            v2TestV2 = Utility.AnimationDirectionToVector2(byDir);

            // The spot is 20 units from the object on the monkey's side along the nearest main
            // axis, with Y scaled by 0.56. For example, with the object at (100, 100) and the
            // monkey level with it on Y, the spot is 20 units away on X, while a vertical approach
            // lands 11.2 units away on Y.
            Vector2 v2Shot = xTransform.v2Pos - v2TestV2 * (20 * new Vector2(1,0.56f));

            // If that spot touches static geometry (radius 5), the perpendicular axis is tried, on
            // the side where the monkey stands. If both are blocked, the result is false.
            if (Program.game._CollisionMaster_CheckVsStatic(
                v2Shot, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
            {
                // Test another one.
                if (byDir == 0 || byDir == 2)
                {
                    if (xOwner.xTransform.v2Pos.X < xTransform.v2Pos.X)
                        byDir = 1;
                    else
                        byDir = 3;
                }
                else
                {
                    if (xOwner.xTransform.v2Pos.Y < xTransform.v2Pos.Y)
                        byDir = 2;
                    else
                        byDir = 0;
                }

                v2TestV2 = Utility.AnimationDirectionToVector2(byDir);
                v2Shot = xTransform.v2Pos - v2TestV2 * (20 * new Vector2(1, 0.56f));

                if (Program.game._CollisionMaster_CheckVsStatic(
                v2Shot, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                {
                    Success = false;
                }
            }
                // v2Spot always holds the last tried spot, even when the result is false.
                v2Spot = v2Shot;
            return Success;
        }


        #endregion

        /// <summary>
        /// Clients run the same OnUpdate. Each instruction that sets iClientDelayToCover adds extra
        /// ticks to catch up; for example, a client delay of 10 frames makes a jump plan run 5
        /// extra ticks.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
            // While there is client delay to cover, one extra update runs per tick to catch up.
            // The bInCatchUpUpdate flag stops the nested call from recursing further.
            if (!bInCatchUpUpdate && iClientDelayToCover > 0)
            {
                iClientDelayToCover--; // Render covering for the half a frame delay on the network.
                bInCatchUpUpdate = true;

                // We want to ensure at least that there's no "clipping" when we're going through this hurdle.
                Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xOwner.xCollisionComponent.xMovementCollider);
                // The render component is updated along with the behaviour, so both advance
                // together in each extra tick.
                xOwner.xRenderComponent.Update();
                OnClientUpdate();
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// Runs the state machine once per tick. The shared counters and invincibility run first,
        /// then a dying monkey only slides. After that the blocks for Chillin, carrying, jumping,
        /// attacking, key catching, sliding and stun run in that order, each checking the state, so
        /// a change made by one block can be acted on by a later block in the same tick. The
        /// carried object's placement comes last.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive)
                return;


            // A monkey with a key link is slowed least by stasis (0.25), one carrying an enemy
            // less so (0.6), and any other monkey fully (1).
            if (xThisIsTheKey != null)
                xOwner.xBaseStats.fStasisModifier = 0.25f;
            else if (xEnemyToPickup != null && enCurrentAction == Action.CarryingSomething)
                xOwner.xBaseStats.fStasisModifier = 0.6f;
            else
                xOwner.xBaseStats.fStasisModifier = 1;
            iCounter++;
            iNextHardUpdate--;

            iHitStunHelperCounter--;
            #region INVINCIBILITY DOESNT KILLL YOU
            // Blinks in 4-tick halves: hidden while the remaining count modulo 8 is 4 or more.
            if (iInvincibility-- > 0)
            {
                if (iInvincibility % 8 >= 4)
                    xOwner.xRenderComponent.fAlpha = 0;
                else
                    xOwner.xRenderComponent.fAlpha = 1;

                if (iInvincibility <= 0)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xOwner.xRenderComponent.fAlpha = 1;
                }
            }
            #endregion

            #region Hit2DIE

            // A dying monkey only moves along its death path; all state logic is skipped.
            if (bGonnaDie)
            {
                MoveInDeath();
                return;
            }

            #endregion

            // mechanism:
            #region ChillinRANDOMMOVE
            if (enCurrentAction == Action.Chillin)
            {
                // A receiver that drops into Chillin goes straight to waiting, facing the thrower.
                // The server repeats this to clients through instruction 17.
                if (bGonnaGetTheKey)
                {
                    if (xThisGuyWannaThrowAKeyToMe != null)
                    {
                        Vector2 v2Delta = xThisGuyWannaThrowAKeyToMe.xOwner.xTransform.v2Pos - xOwner.xTransform.v2Pos;

                        if (v2Delta.X >= 0)
                            xOwner.xRenderComponent.SwitchAnimation(111);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(113);

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            SendClientInstruction(17, new float[3]
                                {xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.xRenderComponent.iActiveAnimation});
                    }
                    enCurrentAction = Action.WaitingForKeyThrow;
                    iCounter = 0;
                    return;
                }

                // Any monkey that reaches Chillin can be stunned again.
                bAllowHitStun = true;

                #region SpawnInitialization

                // Special spawn sequence set by SpecialConditionsOnSpawn. It runs on clients too
                // and returns before any decision.
                if (iMonkeyKeySpawn == 3)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    iMonkeyKeySpawn = 0;
                }
                else if (iMonkeyKeySpawn > 0)
                {
                    PlotAndStartJump(xOwner.xTransform.v2Pos + new Vector2(0, 30f), 30f, 1, Action.Walkin);
                    iMonkeyKeySpawn++;
                    if (iMonkeyKeySpawn == 2)
                    {
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    }
                    return;
                }
                #endregion

                // From here on only non-clients decide; clients wait for jump plans and
                // instructions.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                #region etc
                // Nothing is decided for the first 30 ticks of Chillin.
                if (iCounter < 30)
                    return;

                float fDistFromTarget = 1000000f;

                // If a player takes us out of room, stop chasing him
                if (xPlayerLockedOnto != null && iCounter == 30)
                    if (Raycast(xPlayerLockedOnto.GetBelievedPosition(0.4f)))
                        xPlayerLockedOnto = null;

                // While not invincible, the monkey retargets when it has no target or the target
                // is more than 250 units away, picking randomly within the aggro radius. A taunter
                // within the radius overrides the pick.
                if (iInvincibility <= 0)
                {
                    if (xPlayerLockedOnto == null ||
                        Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos) > 250)
                    {
                        xPlayerLockedOnto = null;
                        xPlayerLockedOnto = FindTarget(TargetSearchParameters.Random, fAggroDistance, true, out fDistFromTarget);

                        // bro you got taunted
                        if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                        {
                            xPlayerLockedOnto = xTauntSource;
                        }
                    }
                }


                // With no target, the monkey idles until tick 60.
                if (iCounter < 60 && xPlayerLockedOnto == null && iInvincibility <= 0)
                    return;

                // Too many approaches in a row make the monkey rest for 60 ticks (from -30 up to
                // 30).
                if (iTiredCounter >= 7 + CAS.DifficultySetting * 2)
                {
                    iTiredCounter /= 3;
                    iCounter = -30;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection));
                        return;
                }

                v2FleeHere = Vector2.Zero;
                Vector2 v2TargetPos = Vector2.Zero;

                bool bNewActionIsAttack = false;
                // Chance to consider a pickup: 0.2, or 0.35 for a passive monkey, plus
                // fExtraPickupChance.
                float fChanceToCheck = 0.2f;
                if (bPassiveMonkey)
                    fChanceToCheck = 0.35f;

                fChanceToCheck += fExtraPickupChance;


                // Out of range means pacified, or no target within the aggro radius. In that case
                // no pickup is tried, and the monkey moves to a random home spot.
                bool bOutOfRange = false;
                if (bPacified)
                {
                    bOutOfRange = true;
                }
                else if (xPlayerLockedOnto == null)
                {
                    bool bFind = false;

                    List<WorldActor> lxEntities = Program.game._Enemy_GetTargetList(this , false);
                    foreach (WorldActor xEntity in lxEntities)
                    {
                        if (Vector2.Distance(xEntity.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                        {
                            bFind = true;
                            break;
                        }
                    }

                    if (bFind == false)
                        bOutOfRange = true;
                }



                // A pickup can only happen with an actor in range. Half the time it goes to the
                // monkey's own piles and objects if it has any; otherwise it goes to liftable
                // enemies.
                bool bGoForPickup = CAS.RandomInLogic.NextDouble() < fChanceToCheck;
                if (bGoForPickup && !bOutOfRange)
                {
                    bool bIHaveSomethingNearbyToPickup = (lxDynamicEnvironmentAbleToBePickedUp.Count > 0 || lxPilesAvailable.Count > 0);

                    if (bIHaveSomethingNearbyToPickup && CAS.RandomInLogic.NextDouble() < 0.5)
                    {
                        // Piles take priority over the object list whenever this monkey has any
                        // piles.
                        if (lxPilesAvailable.Count > 0)
                        {
                            xTargetPile = lxPilesAvailable[CAS.RandomInLogic.Next(lxPilesAvailable.Count)];

                            // A pile that only gives barrels is skipped when no lane is free. A
                            // pile is only used if it is active and its pickup spot passes the
                            // raycast check.
                            bool bFree = MonkeyThrowThing_BouncingBarrel.GetFreeLaneHorizontal() != -1 || MonkeyThrowThing_BouncingBarrel.GetFreeLaneVertical() != -1;
                            if (!bFree && xTargetPile.BarrelsOnly)
                                xTargetPile = null;
                            else if (xTargetPile.bActive && !Raycast(xTargetPile.v2PickupSpot))
                            {
                                // OK HERE WE BRING IN BACK THE RITUAL
                                enCurrentAction = Action.GoingForLiftup_Pile;

                                // Only one monkey at a time can reserve a barrel. The pile is then
                                // forced to give a barrel, and the reservation is freed at pickup
                                // or death.
                                if (bFree && MonkeyThrowThing_BouncingBarrel.MonkeyGoingForBarrel == null && xTargetPile.lenAvailableThrowThings.Contains(DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel))
                                {
                                    xTargetPile.enForceNextThing = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel;
                                    MonkeyThrowThing_BouncingBarrel.MonkeyGoingForBarrel = xOwner;
                                }

                                xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;
                                xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                                xTargetPile.MonkeyGoForThis(this);

                                v2TargetPos = xTargetPile.v2PickupSpot;
                                
                                SendClientInstruction(12, new float[0]);
                            }
                            else
                            {
                                xTargetPile = null;
                            }
                        }
                        else
                        {
                            // Takes the first object in list order that is within 180 units,
                            // inside the home rectangle and able to be picked up.
                            for (int i = 0; i < lxDynamicEnvironmentAbleToBePickedUp.Count; i++)
                            {
                                MonkeyThrowThing xTT = (lxDynamicEnvironmentAbleToBePickedUp[i] as MonkeyThrowThing);


                                if (Vector2.Distance(xOwner.xTransform.v2Pos, xTT.xTransform.v2Pos) < 180
                                    && recHomeRectangle.Contains(Utility.Vector2ToPoint(xTT.xTransform.v2Pos)) && xTT.CanBePickedUp())
                                {
                                    xThrowThingToPickup = xTT;
                                    break;
                                }
                            }

                            if (xThrowThingToPickup != null)
                            {
                                Vector2 v2PickupSpot;
                                bool bValidSpot = FindPickupSpot(out v2PickupSpot);

                                if (bValidSpot)
                                {
                                    enCurrentAction = Action.GoingForLiftup_DE;
                                    xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;
                                    xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                                    (xThrowThingToPickup as CanBePickedUp).Monkey_FlagForPickup(this);

                                    v2TargetPos = v2PickupSpot;
                                    SendClientInstruction(12, new float[0]);
                                }
                                else
                                {
                                    xThrowThingToPickup = null;
                                    // If no pickup spot is free, the monkey still makes a random
                                    // home jump.
                                    bOutOfRange = true; // still want to jump soemwhere.
                                }
                            }
                            else
                                bOutOfRange = true; // still want to jump soemwhere.
                        }

                        // for shitty er pile
                        if (xThrowThingToPickup == null && xTargetPile == null)
                            bGoForPickup = false;
                    }
                    else
                    {

                        // Liftable enemies are shuffled, so the first enemy within 180 units and
                        // inside the home rectangle that can be picked up is a random choice.
                        List<Enemy> lxPickables = Program.game.GetEnemiesOfBehaviorType<CanBePickedUp>(true);
                        lxPickables = Utility.RandomizeList<Enemy>(lxPickables, CAS.RandomInLogic);
                        for (int i = 0; i < lxPickables.Count; i++)
                        {
                            if (Vector2.Distance(xOwner.xTransform.v2Pos, lxPickables[i].xTransform.v2Pos) < 180
                                && recHomeRectangle.Contains(Utility.Vector2ToPoint(lxPickables[i].xTransform.v2Pos)) && 
                                (lxPickables[i].xBehaviour as CanBePickedUp).CanBePickedUp())
                            {
                                xEnemyToPickup = lxPickables[i].xBehaviour;
                                break;
                            }
                        }
                        if (xEnemyToPickup != null)
                        {
                            Vector2 v2PickupSpot;
                            bool bValidSpot = FindPickupSpot(out v2PickupSpot);

                            if (bValidSpot)
                            {
                                enCurrentAction = Action.GoingForLiftup_Enemy;
                                xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;
                                xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                                (xEnemyToPickup as CanBePickedUp).Monkey_FlagForPickup(this);

                                v2TargetPos = v2PickupSpot;
                                SendClientInstruction(12, new float[0]);
                            }
                            else
                            {
                                xEnemyToPickup = null;
                                bOutOfRange = true; // still want to jump soemwhere.
                            }
                        }
                        else if (bPassiveMonkey)
                        {
                            bOutOfRange = true; // still want to jump soemwhere.
                        }
                        else
                            bGoForPickup = false;
                    }
                }

                if (!bGoForPickup)
                {
                    // With a target: beyond 60 units the monkey approaches, otherwise it sets up
                    // an attack. Each time this counts toward tiredness.
                    if (xPlayerLockedOnto != null)
                    {
                        fDistFromTarget = Vector2.Distance(xOwner.xTransform.v2Pos, 
                            xPlayerLockedOnto.GetBelievedPosition(0.4f));

                        iTiredCounter++;
                      
                        if (fDistFromTarget > 60)
                        {
                            // move towards him:
                            Vector2 v2Dir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                            Vector2 v2Target;
                            int i = 0;
                            do
                            {
                                // Picks a random spot 45 units from the target on the monkey's
                                // half circle, rotating the reversed direction by up to a quarter
                                // turn either way. Up to 20 tries avoid static geometry.
                                Vector2 v2Rotated = Utility.RotateDirectionVector(-v2Dir, -(float)Math.PI * 0.5f + (float)(CAS.RandomInLogic.NextDouble()) * (float)Math.PI);

                                v2Target = xPlayerLockedOnto.GetBelievedPosition(0.4f) + v2Rotated * 45;
                            }
                            while (i++ < 20 && Program.game._CollisionMaster_CheckVsStatic(v2Target, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer));

                            // A value of i below 20 means a free spot was found; otherwise no jump
                            // is made this time.
                            if (i < 20)
                                v2TargetPos = v2Target;
                            else
                                v2TargetPos = Vector2.Zero;
                        }
                        else
                        {
                            // you got the boss in you.
                            
                            bNewActionIsAttack = true;

                            // The attack spot is 20 units from the target along the nearest main
                            // axis on the monkey's side, and it is planned with 100 units per
                            // jump, so usually a single jump.
                            Vector2 v2Dir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                            Vector2 v2Target;
                            int i = 0;
                            do
                            {
                                Vector2 v2Rotated = Utility.RotateDirectionVector(-v2Dir, -(float)Math.PI * 0.5f + (float)(CAS.RandomInLogic.NextDouble()) * (float)Math.PI);
                                v2Rotated = Utility.AnimationDirectionToVector2(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Rotated));
                                v2Target = xPlayerLockedOnto.GetBelievedPosition(0.4f) + v2Rotated * 20;
                                byNextAttackDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - v2Target));
                            }
                            while (i++ < 20 && Program.game._CollisionMaster_CheckVsStatic(v2Target, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer));

                            if (i < 20)
                                v2TargetPos = v2Target;
                            else
                            {
                                v2TargetPos = Vector2.Zero;
                                bNewActionIsAttack = false;
                            }
                        }
                    }
                    else
                        bOutOfRange = true;
                }

                // Picks a random home spot at least 55 units away that is free of static geometry.
                // After 50 failed tries the monkey stays put.
                if (bOutOfRange)
                {
                    // move towards random place in our recrngle

                    int iMaxLoop = 0;
                    do
                    {
                        v2TargetPos = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                        if (++iMaxLoop >= 50)
                            break;
                    }
                    while (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) < 55f || Program.game._CollisionMaster_CheckVsStatic(v2TargetPos, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer));

                    if (iMaxLoop >= 50)
                        v2TargetPos = Vector2.Zero;
                }
                // The approach state is chosen from whatever was set above: an attack, then enemy,
                // throw thing, pile, otherwise Walkin. Pickups and wandering use jumps of at most
                // 55.
                if (v2TargetPos != Vector2.Zero)
                {

                    float fCutDownLife = 55f;
                    if (bNewActionIsAttack)
                        fCutDownLife = 100;
                    Action enActionAfter = Action.Walkin;
                    if (bNewActionIsAttack)
                        enActionAfter = Action.GoingForNormalAttack;
                    else if (xEnemyToPickup != null)
                        enActionAfter = Action.GoingForLiftup_Enemy;
                    else if (xThrowThingToPickup != null)
                        enActionAfter = Action.GoingForLiftup_DE;
                    else if (xTargetPile != null)
                        enActionAfter = Action.GoingForLiftup_Pile;
                    PlotAndStartJump(v2TargetPos, fCutDownLife, 3, enActionAfter);
                }
                #endregion
            }
            #endregion
            #region CarryAndThrow
            if (enCurrentAction == Action.CarryingSomething)
            {
                // Carry timeline in ticks: the monkey walks from 20 until iThrowTime - 20, then
                // faces and throws at iThrowTime; a key holder chooses its receiver at iThrowTime
                // - 60, but not before tick 1. With difficulty 2, iThrowTime is 80, the receiver
                // search is at 20, walking runs from 20 to 60 and the throw comes at 80. With
                // difficulty 3 the search is at tick 1.
                int iThrowTime = 120 - CAS.DifficultySetting * 20;
                if (xThisIsTheKey != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iKeyTargetTime = iThrowTime - 60;
                    if (iKeyTargetTime <= 0)
                        iKeyTargetTime = 1;
                    if (iCounter == iKeyTargetTime)
                        FindTargetForKey();
                }

                bool bCarryingBarrel = xThrowThingToPickup != null && xThrowThingToPickup is MonkeyThrowThing_BouncingBarrel;
                if (v2CarryingTargetPos == Vector2.Zero && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Without a barrel, the walk direction leads away from the targets. With a
                    // barrel, the target list is emptied and the walk lines up with the lane
                    // instead.
                    List<WorldActor> lxTargets = Program.game._Enemy_GetTargetList(this, false);
                    if (bCarryingBarrel)
                        lxTargets.Clear();

                    Vector2 v2AwayDir = Vector2.Zero;
                    // Each target's away direction is blended in with weight 1/count. With two
                    // targets this gives the midpoint of both unit directions.
                    foreach (WorldActor xTarget in lxTargets)
                    {
                        if (v2AwayDir == Vector2.Zero)
                            v2AwayDir = Utility.Normalize(xOwner.xTransform.v2Pos - xTarget.xTransform.v2Pos);
                        else
                            v2AwayDir = Vector2.Lerp(v2AwayDir, Utility.Normalize(xOwner.xTransform.v2Pos - xTarget.xTransform.v2Pos), 1f / lxTargets.Count);
                    }

                    // With no targets, the monkey walks toward a random point in the home
                    // rectangle.
                    if (v2AwayDir == Vector2.Zero)
                        v2AwayDir = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic) - xOwner.xTransform.v2Pos;

                    // A barrel carrier keeps one coordinate and moves the other onto the lane: to
                    // the lane's Y for a horizontal lane, or its X for a vertical one.
                    if (bCarryingBarrel)
                    {
                        if (v2TargetBarrelLane.X == 0)
                            v2AwayDir = new Vector2(xOwner.xTransform.v2Pos.X, v2TargetBarrelLane.Y);
                        else
                            v2AwayDir = new Vector2(v2TargetBarrelLane.X, xOwner.xTransform.v2Pos.Y);
                    }
                    else
                        v2AwayDir += xOwner.xTransform.v2Pos;

                    v2CarryingTargetPos = v2AwayDir;
                    v2RandMoveDir = Utility.Normalize(v2CarryingTargetPos - xOwner.xTransform.v2Pos);
                    SendClientInstruction(10, new float[] { v2CarryingTargetPos.X, v2CarryingTargetPos.Y });
                }

                bool bThrowNow = false;
                // The first 20 ticks of carrying have no movement.
                if (iCounter >= 20)
                {
                    if (bCarryingBarrel)
                    {
                        float fLaneDist = 0f;
                        if (v2TargetBarrelLane.X == 0)
                            fLaneDist = MathHelper.Distance(v2CarryingTargetPos.Y, xOwner.xTransform.v2Pos.Y);
                        else
                            fLaneDist = MathHelper.Distance(v2CarryingTargetPos.X, xOwner.xTransform.v2Pos.X);

                        // The barrel carrier walks at movement speed until it is within one step
                        // of the lane, then throws at once, facing toward the far side of the home
                        // rectangle from its position.
                        if (fLaneDist > xOwner.xBaseStats.fMovementSpeed)
                        {
                            v2RandMoveDir = Utility.Normalize(v2CarryingTargetPos - xOwner.xTransform.v2Pos);
                            xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(24 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
                        }
                        else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            bThrowNow = true;
                            byte byFaceDir = 0;
                            if (v2TargetBarrelLane.X == 0)
                            {
                                if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                                    byFaceDir = 1;
                                else
                                    byFaceDir = 3;
                            }
                            else if (xOwner.xTransform.v2Pos.Y < recHomeRectangle.Center.Y)
                                byFaceDir = 2;
                            else
                                byFaceDir = 0;

                            xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + byFaceDir));
                            SendClientInstruction(9, new float[] { xOwner.xRenderComponent.iActiveAnimation });
                        }
                        else
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));
                    }
                    else if (iCounter < iThrowTime - 20)
                    {
                        // Walks at movement speed in the chosen direction.
                        xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(24 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
                    }
                    else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Faces the target before the throw, re-aiming every 20 ticks, except when
                        // there is no target or the monkey is carrying moss, which faces the home
                        // center instead. Clients get the facing once, at iThrowTime - 20.
                        bool bFaceTarget = true;
                        if (xPlayerLockedOnto == null || xEnemyToPickup != null && xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                            bFaceTarget = false;

                        if (bFaceTarget)
                        {
                            if (iCounter % 20 == 0 || !Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 20, 23))
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos))));
                        }
                        else
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(Utility.PointToVector2(recHomeRectangle.Center) - xOwner.xTransform.v2Pos))));

                        if (iCounter == iThrowTime - 20)
                            SendClientInstruction(9, new float[] { xOwner.xRenderComponent.iActiveAnimation });
                    }
                }

                // A barrel throw starts when lined up; anything else starts at iThrowTime.
                if (bThrowNow || iCounter >= iThrowTime && !bCarryingBarrel)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // A key throw waits each tick until the receiver is WaitingForKeyThrow.
                        // The return ends this OnUpdate early, before the carried-object
                        // placement.
                        if (xWannaThrowKeyToThisGuy != null && xWannaThrowKeyToThisGuy.enCurrentAction != Action.WaitingForKeyThrow)
                            return;

                        Vector2 v2ThrowTarget = Vector2.Zero;
                        bool bThrowAtTarget = true;
                        if (xPlayerLockedOnto == null || xEnemyToPickup != null && xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                            bThrowAtTarget = false;

                        if (bCarryingBarrel)
                        {
                            Rectangle recArea = recHomeRectangle;
                            byte byThrowDir = 0;
                            if (v2TargetBarrelLane.X == 0)
                            {
                                if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                                    byThrowDir = 1;
                                else
                                    byThrowDir = 3;
                            }
                            else if (xOwner.xTransform.v2Pos.Y < recHomeRectangle.Center.Y)
                                byThrowDir = 2;
                            else
                                byThrowDir = 0;

                            // Tries each distance in random order and keeps the last one in that
                            // order that is inside the home rectangle and free. If none fits, the
                            // barrel lands 2 units ahead.
                            List<int> liDistances = new List<int>() { 30, 45, 70, 80, 100, 120, 140, 160 };
                            liDistances = Utility.RandomizeList<int>(liDistances, CAS.RandomInLogic);
                            while (liDistances.Count > 0)
                            {
                                int iDist = liDistances[0];
                                Vector2 v2Candidate = xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(byThrowDir) * iDist;
                                if (recArea.Contains(Utility.Vector2ToPoint(v2Candidate)) && !Program.game._CollisionMaster_CheckVsStatic(v2Candidate, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                                    v2ThrowTarget = v2Candidate;
                                liDistances.RemoveAt(0);
                            }

                            if (v2ThrowTarget == Vector2.Zero)
                                v2ThrowTarget = xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(byThrowDir) * 2f;
                        }
                        else if (!bThrowAtTarget)
                        {
                            // Without a target, the throw goes into the part of the home rectangle
                            // ahead of the monkey's facing: 0 keeps the part above its Y, 1 the
                            // part right of its X, 2 below, 3 left.
                            Rectangle recArea = recHomeRectangle;
                            try
                            {
                                float fMinDist = 100f;
                                if (xOwner.byAnimationDirection == 0)
                                {
                                    recArea.Height = (int)xOwner.xTransform.v2Pos.Y - recArea.Y;
                                }
                                else if (xOwner.byAnimationDirection == 1)
                                {
                                    recArea.Width = recArea.Right - (int)xOwner.xTransform.v2Pos.X;
                                    recArea.X = (int)xOwner.xTransform.v2Pos.X;
                                }
                                else if (xOwner.byAnimationDirection == 2)
                                {
                                    recArea.Height = recArea.Bottom - (int)xOwner.xTransform.v2Pos.Y;
                                    recArea.Y = (int)xOwner.xTransform.v2Pos.Y;
                                }
                                else if (xOwner.byAnimationDirection == 3)
                                {
                                    recArea.Width = (int)xOwner.xTransform.v2Pos.X - recArea.X;
                                }

                                // Up to 50 samples look for one at least 100 units away and free
                                // of static geometry. If the loop runs out, the last sample is
                                // kept. Any exception falls back to the home rectangle's center.
                                int iTries = 0;
                                do
                                {
                                    v2ThrowTarget = Utility.RandomizePositionInsideRectangle(recArea, CAS.RandomInLogic);
                                }
                                while (iTries++ < 50 && (Vector2.Distance(v2ThrowTarget, xOwner.xTransform.v2Pos) < fMinDist || Program.game._CollisionMaster_CheckVsStatic(v2ThrowTarget, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer)));
                            }
                            catch
                            {
                                v2ThrowTarget = Utility.PointToVector2(recHomeRectangle.Center);
                            }
                        }
                        else
                        {
                            // A target closer than 35 units has the aim pushed 35 units further
                            // along the same line; a target 20 units away becomes an aim point 55
                            // units away.
                            v2ThrowTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                            if (Vector2.Distance(v2ThrowTarget, xOwner.xTransform.v2Pos) < 35f)
                                v2ThrowTarget += Utility.Normalize(v2ThrowTarget - xOwner.xTransform.v2Pos) * 35f;
                        }

                        // Starting the throw makes the monkey death immune and not knockup-able
                        // until callback value 2. Clients get the start through instruction 11.
                        if (v2ThrowTarget != Vector2.Zero)
                        {
                            v2IntendedThrowTarget = v2ThrowTarget;
                            enCurrentAction = Action.Throwing;
                            xOwner.xBaseStats.bDeathImmune = true;
                            xOwner.xBaseStats.bCanBeKnockedUp = false;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2IntendedThrowTarget - xOwner.xTransform.v2Pos)));

                            SendClientInstruction(11, new float[5]
                                {xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2IntendedThrowTarget.X, v2IntendedThrowTarget.Y, xOwner.xRenderComponent.iActiveAnimation});

                            if (xThisIsTheKey != null)
                                xThisIsTheKey.fMinimumTravelDistance = Vector2.Distance(xOwner.xTransform.v2Pos, v2IntendedThrowTarget) + 10f;
                        }
                    }
                }
            }
            #endregion
            #region JumpToRandMoveToNextJumpOrReturnToChillin
            // Valid only while a jump animation (4 to 7) plays. Anything else playing ends the
            // chain and Chillin decides 15 ticks later. Movement is applied only on frames 2 to 5.
            if (enCurrentAction == Action.Walkin || enCurrentAction == Action.GoingForNormalAttack || enCurrentAction == Action.GoingForLiftup_Enemy || enCurrentAction == Action.GoingForLiftup_DE || enCurrentAction == Action.GoingForLiftup_Pile)
            {
                // Validate our current animation is still the main animation. (This also validates that nothing else on the universe picked this role up)
                if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7))
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 15;
                }
                else if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 2 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 5)
                    xOwner.xTransform.v2Pos += v2RandMoveDir;
            }
            #endregion
            #region StopWalking2NORMALATTACK
            // The normal attack ends once an animation in 0 to 3 plays again.
            if (enCurrentAction == Action.NormalAttack && Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 0, 3))
            {
                enCurrentAction = Action.Chillin;
                iCounter = 0;
            }
            #endregion
            #region KeyCatchAndStuff
            if (enCurrentAction == Action.WaitingForKeyThrow)
            {
                // After 54 ticks with the key lying still, the catch has failed and the pairing is
                // dropped on this side.
                if (iCounter >= 54 && xThisIsTheKey.enCurrentAction == MonkeyThrowThing.Action.Chillin)
                {
                    // key out of range. failed catch attempt.

                    xOwner.xBaseStats.iKnockbackResistance = -1;
                    bAllowHitStun = true;
                    iCounter = 0;
                    enCurrentAction = Action.Chillin;
                    bGonnaGetTheKey = false;
                    xThisGuyWannaThrowAKeyToMe = null;
                    xPlayerLockedOnto = null;
                    return;
                }
                else if (xThisIsTheKey.enCurrentAction == MonkeyThrowThing.Action.MonkeyPickup_Thrown)
                {
                    // Catches the key in flight within 10 units. The server takes over the key,
                    // carries it, slides, and tells clients through instruction 15.
                    if (Vector2.Distance(xThisIsTheKey.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 10)
                    {
                        xOwner.xCollisionComponent.xMovementCollider.fWeight = 30;
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            bGonnaGetTheKey = false;
                            xThisGuyWannaThrowAKeyToMe = null;
                            xPlayerLockedOnto = null;

                            xOwner.xBaseStats.iKnockbackResistance = -1;

                            xThisIsTheKey.xAttackPhasePlayer.UnregisterCurrent();
                            xThisIsTheKey.xMonkeyForThrow = this;
                            xThisIsTheKey.enCurrentAction = MonkeyThrowThing.Action.MonkeyPickup_Idle;
                            xThisIsTheKey.xRenderComponent.v2OffsetRenderPos.Y = -20;

                            enCurrentAction = Action.JustCaughtKeyFromThrow;
                            iCounter = 0;

                            v2RandMoveDir = xThisIsTheKey.v2FlyDir;

                            rcPickedUpRC = xThisIsTheKey.xRenderComponent;
                            xThrowThingToPickup = xThisIsTheKey;


                            xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));

                            SendClientInstruction(15, new float[3]
                                {xThisIsTheKey.iID, v2RandMoveDir.X, v2RandMoveDir.Y});
                            
                        }
                        else
                        {
                            // The client holds the key still until the server confirms the catch.
                            xThisIsTheKey.fVelocity = 0;
                        }
                    }
                }



                // do nothing else
                
            }
            #endregion
            #region CatchASlideB4Hi5
            if (enCurrentAction == Action.JustCaughtKeyFromThrow)
            {
                #region Hi5

                // The slide speed falls from 3 to 0 over 10 ticks: 2.7 on the first tick (iCounter
                // 1), then 2.4, and so on, after which carrying starts from tick 0.
                float f = 3 * (1 - (iCounter / 10f));
                xOwner.xTransform.v2Pos += v2RandMoveDir * f;

                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos +
                    (Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 4 * (float)CAS.RandomInLogic.NextDouble()),
                   SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke));

                #endregion

                if (iCounter >= 10)
                {
                    enCurrentAction = Action.CarryingSomething;
                    iCounter = 0;
                }
            }
            #endregion
            #region STOPTAKINGDAMMEN
            // Hit stun lasts 10 ticks.
            if (enCurrentAction == Action.TakingDamage && iCounter >= 10)
            {
                iCounter = 0;
                enCurrentAction = Action.Chillin;
            }
            #endregion
            #region PICKEDUPTRANSFORMHURRAY

            // The carried thing follows the monkey's position and starts at its virtual height.
            // Per animation and frame, the height is raised by one (two for 26, lowered on some
            // lift and throw frames) and the sprite offset is set so the thing sits in the hands.
            if (rcPickedUpRC != null)
            {
                rcPickedUpRC.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                rcPickedUpRC.xTransform.v2Pos = xOwner.xTransform.v2Pos;

                Animation xAnim = xOwner.xRenderComponent.GetCurrentAnimation();
                if (xOwner.xRenderComponent.iActiveAnimation == 16)
                {
                    if (xAnim.iRenderedFrame == 2)
                    {
                        rcPickedUpRC.fVirtualHeight--;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -14);
                    }
                    else if (xAnim.iRenderedFrame == 3)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    }
                    else if (xAnim.iRenderedFrame == 4)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -26);
                    }
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 17)
                {
                    if (xAnim.iRenderedFrame == 2)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(17, -10);
                    }
                    else if (xAnim.iRenderedFrame == 3)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    }
                    else if (xAnim.iRenderedFrame == 4)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                    }
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 18)
                {
                    if (xAnim.iRenderedFrame == 2)
                    {
                        rcPickedUpRC.fVirtualHeight += 1; rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -7);
                    }
                    else if (xAnim.iRenderedFrame == 3)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                    }
                    else if (xAnim.iRenderedFrame == 4)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    }
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 19)
                {
                    if (xAnim.iRenderedFrame == 2)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(-17, -10);
                    }
                    else if (xAnim.iRenderedFrame == 3)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    }
                    else if (xAnim.iRenderedFrame == 4)
                    {
                        rcPickedUpRC.fVirtualHeight += 1;
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                    }
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 20)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame <= 3)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    else
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -26);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 21)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame <= 3)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                    else
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 22)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame <= 3)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    else
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -26);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 23)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame <= 3)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                    else
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 24)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame == 0)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -25);
                    else if (xAnim.iRenderedFrame == 1)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                    else if (xAnim.iRenderedFrame == 2)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    else if (xAnim.iRenderedFrame == 3)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    else if (xAnim.iRenderedFrame == 4)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                    else if (xAnim.iRenderedFrame == 5)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -25);
                    else if (xAnim.iRenderedFrame == 6)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                    else if (xAnim.iRenderedFrame == 7)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    else if (xAnim.iRenderedFrame == 8)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    else if (xAnim.iRenderedFrame == 9)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -28);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 25)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame == 0)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    else if (xAnim.iRenderedFrame == 1)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 2)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -31);
                    else if (xAnim.iRenderedFrame == 3)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -31);
                    else if (xAnim.iRenderedFrame == 4)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 5)
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    else if (xAnim.iRenderedFrame == 6) 
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 7) 
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -31);
                    else if (xAnim.iRenderedFrame == 8) 
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -31);
                    else if (xAnim.iRenderedFrame == 9) 
                        rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 26)
                {
                    rcPickedUpRC.fVirtualHeight += 1; rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame == 0) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -26);
                    else if (xAnim.iRenderedFrame == 1) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    else if (xAnim.iRenderedFrame == 2) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 3) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 4) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    else if (xAnim.iRenderedFrame == 5) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -26);
                    else if (xAnim.iRenderedFrame == 6) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                    else if (xAnim.iRenderedFrame == 7) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 8) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 9) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 27)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame == 0) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    else if (xAnim.iRenderedFrame == 1) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 2) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -31);
                    else if (xAnim.iRenderedFrame == 3) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -31);
                    else if (xAnim.iRenderedFrame == 4) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 5) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    else if (xAnim.iRenderedFrame == 6) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                    else if (xAnim.iRenderedFrame == 7) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -31);
                    else if (xAnim.iRenderedFrame == 8) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -31);
                    else if (xAnim.iRenderedFrame == 9) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 28)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame == 0) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -25);
                    else if (xAnim.iRenderedFrame == 1) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -22);
                    else if (xAnim.iRenderedFrame == 2) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -21);
                    else if (xAnim.iRenderedFrame == 3) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -21);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 29)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame == 0) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -26);
                    else if (xAnim.iRenderedFrame == 1) rcPickedUpRC.v2OffsetRenderPos = new Vector2(-11, -27);
                    else if (xAnim.iRenderedFrame == 2) rcPickedUpRC.v2OffsetRenderPos = new Vector2(-13, -26);
                    else if (xAnim.iRenderedFrame == 3) rcPickedUpRC.v2OffsetRenderPos = new Vector2(-13, -26);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 30)
                {
                    if (xAnim.iRenderedFrame == 0)
                    {
                        rcPickedUpRC.fVirtualHeight += 1; rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -27);
                    }
                    else if (xAnim.iRenderedFrame == 1)
                    {
                        rcPickedUpRC.fVirtualHeight -= 1; rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -25);
                    }
                    else if (xAnim.iRenderedFrame == 2)
                    {
                        rcPickedUpRC.fVirtualHeight -= 1; rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -24);
                    }
                    else if (xAnim.iRenderedFrame == 3)
                    {
                        rcPickedUpRC.fVirtualHeight -= 1; rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -24);
                    }
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 31)
                {
                    rcPickedUpRC.fVirtualHeight += 1;
                    if (xAnim.iRenderedFrame == 0) rcPickedUpRC.v2OffsetRenderPos = new Vector2(0, -26);
                    else if (xAnim.iRenderedFrame == 1) rcPickedUpRC.v2OffsetRenderPos = new Vector2(11, -27);
                    else if (xAnim.iRenderedFrame == 2) rcPickedUpRC.v2OffsetRenderPos = new Vector2(13, -26);
                    else if (xAnim.iRenderedFrame == 3) rcPickedUpRC.v2OffsetRenderPos = new Vector2(13, -26);
                }
                // Worms are drawn 3 units lower during lift, carry and throw animations (16 to
                // 31).
                if (xEnemyToPickup != null && xEnemyToPickup.xOwner.enType == EnemyCodex.EnemyTypes.TimeTemple_Worm)
                {
                    if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 31))
                        rcPickedUpRC.v2OffsetRenderPos.Y += 3;
                }
            }

            // A "Wait" sub-action ends once iCounter is no longer negative.
            if (sSubAction == "Wait" && iCounter >= 0)
                sSubAction = "";
            #endregion
        }
    }
}
