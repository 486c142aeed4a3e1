/*
 * Drives a burrowing worm enemy through a state machine keyed on enCurrentAction: idle, dig,
 * travel underground, surface, plus being carried, thrown or spat and digging in after landing.
 * Transitions come from numbered animation events (OnAnimationCallback) and from per-frame
 * counters in OnUpdate, which moves the worm, spawns spike damage along its underground path and
 * runs the throw arc. The server makes every decision that uses CAS.RandomInLogic and mirrors it
 * to clients through numbered instructions (0 kill, 1 start burrow, 2 surface, 3 perfect-guard
 * reversal, 4 landing seed) handled in InstructionsFromServer. The server also sends the seeds for
 * randIxvono, so wall bounces can match on both sides.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Enemy behaviour that a monkey carrier can pick up and throw. Only burrow decisions and
    /// damage spells are made off-client; visuals and movement run on every role.
    /// </summary>
    public class BurroWormAI : EnemyBehaviour, CanBePickedUp
    {
        /// <summary>
        /// Frames spent in the current action, raised once per OnUpdate and reset at most
        /// transitions. A hit can push it negative (see OnHitByAttack) to delay the next attack
        /// check, and "Wait" sub-actions end once it is back at zero.
        /// </summary>
        private int iCounter = 0;
        private int iNextHardUpdate = 0;
        /// <summary>
        /// Set once by Kill; after that OnUpdate only runs the animation-sync countdown and Kill
        /// ignores repeat calls.
        /// </summary>
        private bool bGonnaDie = false;

        /// <summary>
        /// The 200 here is always overwritten by the constructor (350, or 1000 in RogueLike). Hits
        /// raise it to at least 500, MakeAgressive to 1000.
        /// </summary>
        public float fAggroDistance = 200f;
        private int iCurrentSpeed = 0;
        /// <summary>
        /// Defaults to Chillin, the first enum member. It is sent over the network as an int, so
        /// both ends must share the enum order.
        /// </summary>
        public BurroWormAI.Action enCurrentAction;

        /// <summary>
        /// During a burrow this holds a unit direction multiplied by movement speed each frame.
        /// During a throw it holds the full per-frame ground step instead, and the landing dig
        /// (event 6) normalizes it back.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Believed target position, read 0.4 ahead via GetBelievedPosition; used for the burrow
        /// direction and the burrow length.
        /// </summary>
        private Vector2 v2ApproximateTarget = Vector2.Zero;

        /// <summary>
        /// Unwobbled underground track; the drawn position is this plus the vertical wave added in
        /// OnUpdate.
        /// </summary>
        public Vector2 v2RealPosition = Vector2.Zero;
        /// <summary>
        /// Only "Wait" is acted on here: OnUpdate clears it once iCounter is non-negative.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Spike spells spawned on this burrow. OnAttackHit adds each newly hit entity to all of
        /// them so the same burrow cannot hit it again. Cleared when a new attack starts.
        /// </summary>
        public List<_EnemySpells_ArbitraryCircularExplosion> lxActiveSpikeSpells =
        new List<_EnemySpells_ArbitraryCircularExplosion>();
        /// <summary>
        /// Hit cooldown per entity, in frames: set to 36 on a hit, lowered by one each OnUpdate and
        /// removed at zero.
        /// </summary>
        public Dictionary<IEntity, int> dxiHitEntities = new Dictionary<IEntity, int>();

        /// <summary>
        /// Stops event 4 from opening a second hole while one exists; event 5 clears it.
        /// </summary>
        private bool bHoleCreated;
        /// <summary>
        /// Looping dig sound; started at most once per dig (event 1) and stopped when surfacing
        /// (event 2) or on death.
        /// </summary>
        public SoundSystem.CueWrapper cueDiggingNoise;
        #region Monkey Swallow
        public MonkeyAI xMonkeyForThrow;
        /// <summary>
        /// Ground shadow for throws. Its alpha and scale follow the height in flight and it is
        /// hidden (alpha 0) otherwise.
        /// </summary>
        public StaticRenderComponent xThrowShadowRC;
        /// <summary>
        /// Vertical render-offset velocity per frame; negative moves the sprite up.
        /// </summary>
        public float fYVelocity;
        /// <summary>
        /// Frame count after which an underground burrow may surface. Computed from distance for
        /// normal attacks, fixed at 120 after a throw landing.
        /// </summary>
        public int iBurrowFor = 120;
        public Vector2 v2ThrowTarget = Vector2.Zero;
        /// <summary>
        /// Starting vertical velocity and per-frame gravity for the arc. Monkey_Throw and
        /// GiantWorm_Spit overwrite both before each flight.
        /// </summary>
        private float fThrowStartVelocity = -6f;
        private float fVelocityDerivate = 0.25f;
        //Random on Burrow
        public int iRandOnLand=0;
        /// <summary>
        /// Frames until animation sync with the server is switched back on after the post-throw
        /// dig.
        /// </summary>
        private int iStartSyncingAnimationsIn = 0;
        /// <summary>
        /// Frames the throw is expected to last. OnUpdate switches to the landing animation when 8
        /// of them remain.
        /// </summary>
        private int iExpectedTravelTime=0;

        private Vector2 v2LandingImpactPosition;
        /// <summary>
        /// Frames since the landing impact; zero means no pending splash rings.
        /// </summary>
        private int iPostThrowImpact = 0;
        /// <summary>
        /// Per-burrow random source for wall bounces, seeded from a server value so server and
        /// client draw the same sequence.
        /// </summary>
        private Random randIxvono;
        #endregion
        /// <summary>
        /// OnAnimationCallback treats MonkeyPickup_Waiting through MonkeyPickup_Thrown as a
        /// contiguous range, so inserting or reordering members changes that check as well as the
        /// network encoding.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack_Prepare,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
            Spawning,
            MonkeyPickup_Waiting,
            MonkeyPickup_Idle,
            MonkeyPickup_Thrown,
            PrepareDigAfterThrow
        }

        #region Constructor
        /// <summary>
        /// The aggro range depends only on the game mode at construction time; later hits, taunts
        /// or MakeAgressive can raise it.
        /// </summary>
        public BurroWormAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            fAggroDistance = 350f;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) { fAggroDistance = 1000f; }
        }
        /// <summary>
        /// Widens the search range used by the next attack decision in event 0 to 1000.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000f;
        }
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);

            this.xPlayerLockedOnto = xTauntSource;
        }
        #endregion

        #region Monkey placeable, and creational code
        /// <summary>
        /// Only an idle worm can be claimed, so a digging, travelling or thrown worm is never
        /// grabbed mid-action.
        /// </summary>
        public bool CanBePickedUp()
        {
            return (enCurrentAction == Action.Chillin);
        }
        /// <summary>
        /// Entering MonkeyPickup_Waiting makes event 0 return early, so the idle loop stops
        /// starting attacks while the carrier approaches.
        /// </summary>
        public void Monkey_FlagForPickup(MonkeyAI xCarrier)
        {
            xMonkeyForThrow = xCarrier;
            enCurrentAction = Action.MonkeyPickup_Waiting;
        }
        /// <summary>
        /// Makes the worm untouchable while carried: guarded, untargetable, with every collider off
        /// and no network position or animation sync. It stays so until the thrown arc lands.
        /// </summary>
        public void Monkey_Pickup()
        {
            xOwner.xBaseStats.bUntargetable = true;
            xOwner.xBaseStats.bUltimateGuard = true;
            enCurrentAction = Action.MonkeyPickup_Idle;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            xOwner.bSyncNetworkPosition = false;
            xOwner.bSyncAnimationWithServer = false;

            // Animation 12 is used when facing right and 13 otherwise; the lift-hole effect below
            // is mirrored the same way through its animation 1.
            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Right ? 12 : 13));
            var ghost = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_BurroWorm_LiftHole, RenderMaster.SubRenderLayer.Unregistered));
            if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Left)
                ghost.xRenderComponent.AsAnimated().SwitchAnimation(1);
        }
        /// <summary>
        /// Starts a fixed 84-frame ground flight toward the target. Example: a target 168 units
        /// away gives a step of 2 units per frame.
        /// </summary>
        public void Monkey_Throw(Vector2 v2TargetPos)
        {

            // A flatter arc than the field defaults: it starts at -4.5 per frame and gains 0.09
            // per frame, plus 0.15 more once falling.
            fThrowStartVelocity = -4.5f;
            fVelocityDerivate = 0.09f;

            fYVelocity = fThrowStartVelocity;
            xOwner.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -30);

            enCurrentAction = Action.MonkeyPickup_Thrown;
            v2ThrowTarget = v2TargetPos;
            v2RandMoveDir = Utility.Normalize(v2ThrowTarget - xOwner.xTransform.v2Pos);
            v2RandMoveDir = (v2RandMoveDir * Vector2.Distance(v2ThrowTarget, xOwner.xTransform.v2Pos)) / 84;
            iExpectedTravelTime = 84;
            iCounter = 0;
            if (xThrowShadowRC == null)
                xThrowShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), xOwner.xTransform);
            xThrowShadowRC.fAlpha = 1f;
            xOwner.bSyncAnimationWithServer = false;

            xOwner.xRenderComponent.SwitchAnimation((ushort)(v2RandMoveDir.X > 0 ? 16 : 17));

            // Only the non-client side draws the landing seed and sends it as instruction 4.
            // Values under 1000000 pass through the float parameter exactly, and event 6 later
            // seeds randIxvono from it on every role.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iRandOnLand = CAS.RandomInLogic.Next(1000000);
                SendClientInstruction(4, iRandOnLand);
            }
        }
        /// <summary>
        /// Like Monkey_Throw, but the flight time is derived from the arc instead of fixed. The
        /// shadow must already exist from OnCreation, since it is not created here.
        /// </summary>
        public void GiantWorm_Spit(Vector2 v2TargetPos, float fStartVelocity, Random random)
        {
            this.fAggroDistance = 500f;

            fThrowStartVelocity = -fStartVelocity;
            this.fVelocityDerivate = 0.09f;

            fYVelocity = fThrowStartVelocity;
            xOwner.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -50);

            enCurrentAction = Action.MonkeyPickup_Thrown;
            v2ThrowTarget = v2TargetPos;
            v2RandMoveDir = Utility.Normalize(v2ThrowTarget - xOwner.xTransform.v2Pos);
            xOwner.xRenderComponent.SwitchAnimation((ushort)(v2RandMoveDir.X > 0 ? 16 : 17));

            // Simulates the same per-frame update OnUpdate applies in flight (add gravity, add
            // 0.15 extra when falling, then move) from -50 until the offset reaches ground. The
            // horizontal step can then land the worm on the target on the same frame it touches
            // down.
            int iTravelTime = 0;
            float fOffsetY = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
            // This local shadows the field: it holds the simulated velocity, while
            // this.fVelocityDerivate is the gravity added per step.
            float fVelocityDerivate = this.fThrowStartVelocity;
            while (fOffsetY < 0f)
            {
                fVelocityDerivate += this.fVelocityDerivate;
                if (fVelocityDerivate > 0)
                    fVelocityDerivate += 0.15f;
                fOffsetY += fVelocityDerivate;
                iTravelTime++;
            }

            // Example: 200 units over a 40-frame arc gives a step of 5 units per frame. The loop
            // always runs at least once because the offset starts at -50, so iTravelTime is never
            // zero here.
            v2RandMoveDir = (v2RandMoveDir * Vector2.Distance(v2ThrowTarget, xOwner.xTransform.v2Pos)) / iTravelTime;
            iExpectedTravelTime = iTravelTime;
            iCounter = 0;
            xThrowShadowRC.fAlpha = 1f;
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            // The landing seed comes from the caller's Random instead of CAS.RandomInLogic, and no
            // instruction 4 is sent from here.
            iRandOnLand = random.Next(100000);

        }

        /// <summary>
        /// Puts a new worm into the underground Spawning state: ghost movement, guarded,
        /// untargetable, combat colliders off. It stays so until the animation event with value 2
        /// surfaces it.
        /// </summary>
        public override void OnCreation()
        {
            // When the local player has not yet synced with the server, nothing is set up, and the
            // shadow stays null.
            if (!CAS.LocalPlayer.bInitializedToServer)
                return;

            // The shadow is registered once here and only faded in and out afterwards.
            xThrowShadowRC = new StaticRenderComponent(
               CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), xOwner.xTransform);
            Program.game.xRenderMaster.RegisterShadowLayer(xThrowShadowRC, 60);
            xThrowShadowRC.fAlpha = 0f;
            enCurrentAction = Action.Spawning;
            xOwner.xRenderComponent.SwitchAnimation(102);
            xOwner.xCollisionComponent.SetPropertyInGroup(
                CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xBaseStats.bUltimateGuard = true;
            xOwner.xBaseStats.bUntargetable = true;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
        }
        #endregion


        /// <summary>
        /// Only the non-client side resolves death and then mirrors it as instruction 0. The fly
        /// direction points away from the killer and is scaled by the damage modifier, capped at
        /// 1.5; example: a modifier of 2.0 gives a length of 1.5.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2FlyDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fImpact = xKillingAP.xStats.fDamageModifier;
                if (fImpact > 1.5f) fImpact = 1.5f;
                v2FlyDir *= fImpact;

                Kill(v2FlyDir);
                SendClientInstruction(0, v2FlyDir.X, v2FlyDir.Y);
            }
        }
        /// <summary>
        /// Runs on both server and client (through instruction 0). The bGonnaDie guard makes repeat
        /// calls no-ops.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie) return;

            if (cueDiggingNoise != null) { cueDiggingNoise.Stop(); cueDiggingNoise = null; }
            Program.game.xSoundSystem.PlayCue("ThornWorm_Death", xOwner.xTransform);
            this.iNextHardUpdate = 20000;

            // Picks death animation 100 when the direction byte is 1 and 101 otherwise;
            // IgnoreIfPlaying keeps an already running death animation from restarting.
            if (xOwner.byAnimationDirection == 1)
                xOwner.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.IgnoreIfPlaying);
            else
                xOwner.xRenderComponent.SwitchAnimation(101, Animation.CancelOptions.IgnoreIfPlaying);
            // With colliders off, the attack phase cancelled and syncing stopped, the worm can no
            // longer hit or be hit, and the server no longer moves it.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;
            xOwner.bDefeated = true;
        }

        private void ChangeAction(BurroWormAI.Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }
        /// <summary>
        /// Writes subcode 1 followed by the action, sub-action and reset flag.
        /// OnAdvancedNetworkMessage reads them in this exact order on clients.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = this.CreateMessage();
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }

        /// <summary>
        /// Called for the worm's own hits, including spike spells created with
        /// bTriggerOwnerOnAttackHit.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Starts or refreshes a 36-frame cooldown, which new spikes inherit through the list
            // built in OnUpdate.
            dxiHitEntities[xBaseStats.xOwner] = 36;

            // Marks the entity as already hit on every spike of this burrow, so overlapping spikes
            // do not deal damage twice.
            foreach (_EnemySpells_ArbitraryCircularExplosion Spike in lxActiveSpikeSpells)
                Spike.xAttackPhasePlayer.lxHitEntities.Add(xBaseStats.xOwner);
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10f);
                }
            }
            else
            {
                // A perfect guard turns the burrow around and sets iCounter 20 frames short of
                // iBurrowFor, so the worm surfaces at the next sync frame after that (see
                // OnUpdate). Clients get the position and new direction through instruction 3.
                if (xBaseStats.iPerfectGuardBonus > 0)
                {
                    if (bDojoVersion)
                        xOwner.xBaseStats.bUltimateGuard = false;
                    v2RandMoveDir *= -1f;
                    iCounter = iBurrowFor - 20;
                    SendClientInstruction(3, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y);
                }
            }
        }

        /// <summary>
        /// Subcode 0 carries a target lock; subcode 1 carries the full action state written by
        /// SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            var subCode = msg.ReadByte();

            if (subCode == 0) //Player locked target
            {
                this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                // Losing the target sends the worm back to idle with a fresh counter, so the
                // charge wait in event 0 starts over.
                if (this.xPlayerLockedOnto == null)  //Chills it out.
                {
                    this.ChangeAction(BurroWormAI.Action.Chillin);
                    this.iCounter = 0;
                }
            }
            if (subCode == 1) //New action
            {
                Action enNewAction = (Action)msg.ReadInt32();
                this.ChangeAction(enNewAction);

                // ChangeAction has just cleared sSubAction, so the value read here replaces it.
                this.sSubAction = msg.ReadString();
                var resetCounter = msg.ReadBoolean();
                if (resetCounter)
                    this.iCounter = 0;
            }

        }
        /// <summary>
        /// Besides the base hit handling, a hit during animations 2 to 5 can flinch the worm.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Animations 2 and 4 are the idle loops replayed by event 0, so this flinch applies
            // while the worm is idle above ground.
            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 2,5)==true)
            {
                if (xAtPhase.xStats.iBreakingPower >= 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Right ? 8 : 9));
                    // A negative counter delays the next attack, since event 0 needs iCounter to
                    // reach the charge time. Example: breaking power 2 gives -40, and a "2HBasic"
                    // attack makes it -70, so the charge wait starts 70 frames late.
                    this.iCounter = -(xAtPhase.xStats.iBreakingPower * 20);
                    if(xAtPhase.xStats.sAttackHandle == "2HBasic")    
                        this.iCounter -= 30;
                }
            }
            // Any hit widens the aggro range to at least 500 and never narrows it.
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500f);
        }

        /// <summary>
        /// Client side of the server's SendClientInstruction calls; the IDs and parameter order
        /// must match the senders in this class.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {

            if (byInstructionID == 0)
            {
                this.Kill(new Vector2(afParams[0], afParams[1]));
            } // 0



            // Client mirror of event 1. Network position sync is turned off so the client moves
            // the burrow itself from the server's start point, target and bounce seed.
            if (byInstructionID == 1)
            {
                xOwner.bSyncNetworkPosition = false;
                v2RealPosition = new Vector2(afParams[0], afParams[1]);
                v2ApproximateTarget = new Vector2(afParams[2], afParams[3]);
                randIxvono = new Random((int)afParams[4]);
                this.enCurrentAction = BurroWormAI.Action.NormalAttack;
                this.iCounter = 0;
                this.v2RandMoveDir = Utility.Normalize(v2ApproximateTarget - v2RealPosition);
                // Applies the same 12-unit head start the server adds after sending, then derives
                // the same burrow length.
                v2RealPosition += (v2RandMoveDir * 12);

                // Burrow length is the frames needed at movement speed plus 30, at least 90.
                // Example: 150 units at speed 2 gives 75 + 30 = 105; 60 units gives 60, raised to
                // 90.
                iBurrowFor = (((int)((Vector2.Distance(v2RealPosition, v2ApproximateTarget) / xOwner.xBaseStats.fMovementSpeed))) + 30);
                if (iBurrowFor < 90)
                    iBurrowFor = 90;

                if (xOwner.byAnimationDirection == 1)
                    xOwner.xRenderComponent.SwitchAnimation(10);
                else
                    xOwner.xRenderComponent.SwitchAnimation(11);
                // Catch-up frames for the client's lag: 90% of the delay, capped at 8. Example: a
                // 5-frame delay gives 4; 20 frames gives 8. OnClientUpdate spends them.
                iClientDelayToCover = (int)Math.Min(CAS.ClientDelayInFrames * 0.9f, 8);
            } // 1


            // The burrow has ended on the server: the client snaps to the surfacing position and
            // resumes network position sync.
            if (byInstructionID == 2)
            {
                xOwner.bSyncNetworkPosition = true;
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
            } // 2

            // Mirrors the perfect-guard reversal from OnAttackHit, including the shortened
            // counter.
            if (byInstructionID == 3)
            {
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                iCounter = iBurrowFor - 20;
            } // 3
            // Seed for the post-throw dig (event 6); sent by Monkey_Throw.
            if (byInstructionID == 4)
            { iRandOnLand = (int)afParams[0]; }
        }

        /// <summary>
        /// Dispatches on the first alterable value of the animation event: 0 idle decision, 1 dig
        /// and start burrow, 2 surface and become vulnerable, 3 submerge, 4 open hole, 5 allow a
        /// new hole, 6 dig after throw, 7 throw landing impact.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                // While carried or in flight the idle loop must not start an attack; clients also
                // wait for the server's decision.
                if (enCurrentAction >= Action.MonkeyPickup_Waiting &&
                    enCurrentAction <= Action.MonkeyPickup_Thrown) return;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                // Frames of idling before an attack: 160 - (D+1)*10 - D*5 for difficulty D, minus
                // 65 for elites, 40 in the dojo, and never below 40. Example: D=0 gives 150, D=2
                // gives 120, and an elite at D=2 gives 55.
                int iCharge = 160 - (CAS.DifficultySetting + 1) * 10;
                iCharge -= CAS.DifficultySetting * 5;
                if (this.bIsElite)
                    iCharge -= 65;
                if (this.bDojoVersion)
                    iCharge = 40;
                if (iCharge < 40)
                    iCharge = 40;

                Vector2 v2Dir = Vector2.Zero;
                bool bAttack = true;
                if (this.iCounter < iCharge)
                    bAttack = false;//Wanna attack, but waiting X frames
                else
                {
                    // Searches for a random target within the aggro range and stores it as the
                    // lock, even when a later check cancels the attack.
                    if (bAttack && (xPlayerLockedOnto = FindTarget(EnemyBehaviour.TargetSearchParameters.Random, fAggroDistance, out float fDistance)) == null)
                        bAttack = false; //Wanna attack, cant find closest player
                    else
                    {
                        // A taunt source in range replaces the randomly found target.
                        if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                            xPlayerLockedOnto = xTauntSource;

                        v2ApproximateTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        v2Dir = Utility.Normalize(v2ApproximateTarget - xOwner.xTransform.v2Pos);
                        // The worm only attacks toward the side it faces; a horizontal difference
                        // of exactly zero counts as the right side.
                        if (v2Dir.X >= 0)
                        {
                            if (xOwner.byAnimationDirection != (int)Utility.AnimationDirection.Right)
                                bAttack = false; //Wanna attack, cant find target to our right
                        }
                        else
                        {
                            if (xOwner.byAnimationDirection != (int)Utility.AnimationDirection.Left)
                                bAttack = false; //Wanna attack, cant find target to our left
                        }
                    }
                }
                if (bPacified)
                    bAttack = false;

                // Attack start: clears the spike list of the last burrow, stores the unit
                // direction and plays the dig-in animation (6 right, 7 left). Event 1 later
                // continues the attack.
                if (bAttack)
                {
                    lxActiveSpikeSpells.Clear();
                    this.v2RandMoveDir = v2Dir;
                    this.enCurrentAction = BurroWormAI.Action.NormalAttack_Prepare;
                    if (v2Dir.X > 0)
                        xOwner.xRenderComponent.SwitchAnimation(6);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(7);
                }
                else
                {
                    // No attack: replay the idle loop (4 facing left, 2 otherwise), so this event
                    // fires again at the end of the next cycle with a higher counter.
                    if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Left)
                        xOwner.xRenderComponent.SwitchAnimation(4);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(2);
                }
            }

            else if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                // Event 1 runs on all roles, so the sound, hole effect and travel animation appear
                // everywhere; only the burrow state below is server-decided.
                if (cueDiggingNoise == null)                                                           
                    cueDiggingNoise = Program.game.xSoundSystem.PlayCue("ThornWorm_Idle", xOwner.xTransform);

                var xGhostEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_BurroWorm_Hole));
                if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Left)
                    xGhostEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);

                bHoleCreated = true;

                if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Right)
                    xOwner.xRenderComponent.SwitchAnimation(10);
                else
                    xOwner.xRenderComponent.SwitchAnimation(11);

                #region Locking direction of travel
                // Everything below is sent to clients as instruction 1, so clients stop here and
                // wait for it.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;
                this.enCurrentAction = BurroWormAI.Action.NormalAttack;
                this.iCounter = 0;
                this.v2RealPosition = xOwner.xTransform.v2Pos;
                // The underground start point is 22 units ahead of the worm on its facing side and
                // 4 units lower.
                if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Right)
                    v2RealPosition += new Vector2(22, 4);
                else
                    v2RealPosition += new Vector2(-22, 4);

                // With no locked target, direction and target keep their values from the attack
                // decision in event 0.
                if (xPlayerLockedOnto != null)
                {
                    this.v2RandMoveDir = Utility.Normalize(
                      xPlayerLockedOnto.GetBelievedPosition(0.4f) - v2RealPosition);
                    this.v2ApproximateTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                }
                //Check that our random direction doesnt hit anything
                var v2PreviousPos = xOwner.xTransform.v2Pos;
                // Tests the start point against static outlines only. The movement collider is
                // temporarily moved and restricted to that special layer, and both are restored
                // before anything else uses it.
                xOwner.xTransform.v2Pos = v2RealPosition;
                xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;
                xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                var bInterrupted = Program.game._CollisionMaster_CheckVsStatic(xOwner.xCollisionComponent.xMovementCollider);
                xOwner.xCollisionComponent.xMovementCollider.hsSpecialLayers.Remove(Collider.SpecialLayer.StaticOutlineCollider);
                xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = false;
                xOwner.xTransform.v2Pos = v2PreviousPos;
                // A start point inside a wall falls back to the worm's own position.
                if (bInterrupted)
                    v2RealPosition = xOwner.xTransform.v2Pos;

                // The seed is drawn and sent before the 12-unit step, so clients receive the
                // unstepped start point and add the step themselves.
                int iRandUsed = CAS.RandomInLogic.Next(1000000);
                randIxvono = new Random(iRandUsed);
                SendClientInstruction(1,
                    v2RealPosition.X, v2RealPosition.Y, v2ApproximateTarget.X, v2ApproximateTarget.Y, iRandUsed);
                if (!bInterrupted)
                    v2RealPosition += (v2RandMoveDir * 12);

                // Same burrow-length rule as instruction 1: frames to reach the target plus 30, at
                // least 90.
                iBurrowFor = (((int)((Vector2.Distance(v2RealPosition, v2ApproximateTarget) / xOwner.xBaseStats.fMovementSpeed))) + 30);
                if (iBurrowFor < 90)
                    iBurrowFor = 90;
                #endregion
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2f)
            {
                // Surfacing: the dojo version keeps its ultimate guard. Otherwise the worm becomes
                // hittable, solid and able to deal contact damage, and the dig sound stops.
                if (!bDojoVersion)
                    xOwner.xBaseStats.bUltimateGuard = false;
                xOwner.xBaseStats.bUntargetable = false;
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                if (cueDiggingNoise != null) { cueDiggingNoise.Stop(); cueDiggingNoise = null; }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3f)
            {
                // Submerging: the reverse of event 2.
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                xOwner.xBaseStats.bUltimateGuard = true;
                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4f)
            {
                // Opens at most one hole per cycle and none while dying; event 5 resets the flag.
                if (this.bHoleCreated || this.bGonnaDie)
                    return;

                var xGhostEffect = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_BurroWorm_Hole));
                if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Left)
                    xGhostEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);

                this.bHoleCreated = true;

                if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Right)
                    xOwner.xRenderComponent.SwitchAnimation(10);
                else
                    xOwner.xRenderComponent.SwitchAnimation(11);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5f)
            {
                this.bHoleCreated = false;
            }

            #region Monkey Pickup related
            else if (xIns.xEvent.afAlterableValues[0] == 6f)
            {
                // Post-throw dig. It runs on every role and uses the shared iRandOnLand seed, so
                // server and client start the same 120-frame burrow. Animation sync resumes 60
                // frames later.
                this.bHoleCreated = true;
                this.iStartSyncingAnimationsIn = 60;
                var xHole = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                   xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_BurroWorm_ThrowHole));
                if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Left)
                    xHole.xRenderComponent.AsAnimated().SwitchAnimation(1);

                if (xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Right)
                    xOwner.xRenderComponent.SwitchAnimation(10);
                else
                    xOwner.xRenderComponent.SwitchAnimation(11);

                this.enCurrentAction = BurroWormAI.Action.NormalAttack;
                this.iCounter = 0;
                this.v2RealPosition = xOwner.xTransform.v2Pos;

                // The throw left a per-frame ground step here; normalizing keeps the flight
                // heading as the burrow direction.
                this.v2RandMoveDir = Utility.Normalize(v2RandMoveDir);
                v2RealPosition += (v2RandMoveDir * 12);


                randIxvono = new Random(iRandOnLand);

                this.iBurrowFor = 120;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 7f)
            {
                // Landing impact: the first splash ring (radius 10) now. OnUpdate adds rings of 13
                // and 16 three and seven updates later.
                this.v2LandingImpactPosition = xOwner.xTransform.v2Pos;
                iPostThrowImpact = 1;

                CreateSplashes(10f);
                Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_BurroWorm_Impact));
                Program.game.xSoundSystem.PlayCue("Worm_LandingImpact", xOwner.xTransform.v2Pos);
            }
            #endregion
        }
        /// <summary>
        /// Only static geometry (no entity) or entity shells deflect the burrow. The collision
        /// normal is rotated by a random angle between -90 and +90 degrees from randIxvono, so the
        /// new heading points away from the wall.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (xCollisionData.xOtherEntity == null || xCollisionData.xOtherEntity.enEntityType == IEntity.EntityType.EntityShell)
                if (enCurrentAction == BurroWormAI.Action.NormalAttack)
                {
                    this.v2RandMoveDir = xCollisionData.v2CollisionNormal;
                    this.v2RandMoveDir = Utility.RotateDirectionVector(v2RandMoveDir,
                        -MathHelper.PiOver2 + MathHelper.Pi * (float)randIxvono.NextDouble());
                }
        }

        /// <summary>
        /// Every update this extra step runs at most once more, until iClientDelayToCover reaches
        /// zero.
        /// </summary>
        public override void OnClientUpdate()
        {
            this.OnUpdate();
            if (!bInCatchUpUpdate)
            {
                if (iClientDelayToCover > 0)
                {
                    --iClientDelayToCover;
                    // The bInCatchUpUpdate flag stops the recursive catch-up call from recursing again; each
                    // outer call runs one extra update per remaining delay frame.
                    this.bInCatchUpUpdate = true; //No recursion
                    // Resolves static collisions between the normal and the extra update so the
                    // catch-up step does not carry the worm into walls.
                    Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xOwner.xCollisionComponent.xMovementCollider);
                    this.OnClientUpdate();
                    this.bInCatchUpUpdate = false;
                }
            }
        }

        /// <summary>
        /// Damage is spawned only off-client; the splash visuals run everywhere with the visual
        /// random, which keeps logic randomness in step.
        /// </summary>
        private void CreateSplashes(float fRadius)
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                var xspell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage,
                    xOwner, v2LandingImpactPosition);
                (xspell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
                xspell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                // The ring hits whatever the worm's own collider layer hits, plus the dynamic
                // environment, for three times the worm's ATK.
                xspell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                xspell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                xspell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK*3;
                xspell.xAttackPhasePlayer.xStats.fKnockBack = 30f;
            }

            // One splash sprite per two units of radius, evenly spaced with random jitter of up to
            // half a step. Example: radius 10 gives 5 sprites 72 degrees apart, radius 13 gives 6,
            // radius 16 gives 8.
            int iStraightMultiplier = (int)(fRadius * 0.5f);
            float fAngleMultiplier = (MathHelper.TwoPi) / iStraightMultiplier;
            float fScaleY = 15f / fRadius;
            for (int i = 0; i < iStraightMultiplier; i++)
            {
                float fDegAddedByIteration = (i * fAngleMultiplier) + ((fAngleMultiplier / 2f) * (float)CAS.RandomInVisual.NextDouble());
                Vector2 v2 = Utility.RotateDirectionVector(new Vector2(0, -1f), fDegAddedByIteration);
                var effect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    v2LandingImpactPosition + v2 * (fRadius + CAS.RandomInVisual.Next(3)),
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_TailWhipSplash));
                // Vertical scale is 15/radius, so wider rings are flatter: 1.5 at radius 10, about
                // 0.94 at radius 16.
                effect.xRenderComponent.v2Scale.Y = fScaleY;
            }
        }

        /// <summary>
        /// Per frame: counters, post-throw splashes, hit cooldowns, then either underground travel
        /// or the thrown arc, then sub-action cleanup.
        /// </summary>
        public override void OnUpdate()
        {
            this.iCounter++;
            this.iNextHardUpdate--;

            #region Monkey Pickup related
            if (iStartSyncingAnimationsIn > 0)
            {
                --this.iStartSyncingAnimationsIn;
                if (iStartSyncingAnimationsIn == 0)
                    this.xOwner.bSyncAnimationWithServer = true;
            }
            // The animation-sync countdown above still runs for a dying worm; everything below is
            // skipped.
            if (bGonnaDie == true)
                return;
            // Counts up from 1 after the impact: at 4 the radius-13 ring, at 8 the radius-16 ring,
            // then it stops.
            if (iPostThrowImpact > 0)
            {
                iPostThrowImpact++;

                if (iPostThrowImpact == 4)
                    CreateSplashes(13f);
                else if (iPostThrowImpact == 8)
                {
                    CreateSplashes(16f);
                    iPostThrowImpact = 0;
                }
            }
            #endregion

            #region Hit entity cooldown
            // The key snapshot allows removal while iterating. The same list becomes the pre-hit
            // list of any spike spawned this frame, so entities still in cooldown are skipped.
            List<IEntity> refs = dxiHitEntities.Keys.ToList();
            for (int i = 0; i < refs.Count; i++)
            {
                dxiHitEntities[refs[i]] -= 1;
                if (dxiHitEntities[refs[i]] == 0)
                    dxiHitEntities.Remove(refs[i]);
            }
            #endregion

            #region Attack update
            // The burrow only moves with a non-zero direction; a zero vector leaves the worm in
            // place until the action changes.
            if (this.v2RandMoveDir != Vector2.Zero && this.enCurrentAction == BurroWormAI.Action.NormalAttack)
            {
                v2RealPosition += (v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed);
                #region Vertical Wave
                // Side-to-side wobble: cos(2πp - π/2) equals sin(2πp), so the offset runs 0, +5,
                // 0, -5 over a 50-frame period starting at iCounter 1. It is rotated by the travel
                // angle before being added to the real track.
                float fCircle = ((iCounter - 1) % 50) / 50f;
                fCircle = (float)Math.Cos(fCircle * MathHelper.TwoPi - MathHelper.PiOver2);
                float fAmplitude = 5;

                Vector2 v2VerticalWave = new Vector2(0f, fCircle * fAmplitude);
                v2VerticalWave = Utility.RotateDirectionVector(v2VerticalWave, Utility.Vector2ToRadiansReverse(v2RandMoveDir));
                xOwner.xTransform.v2Pos = v2RealPosition + v2VerticalWave;
                #endregion

                // Spike interval in frames: 8 * 1.5 / speed, truncated. Example: speed 1.5 gives
                // 8, speed 2 gives 6, speed 3 gives 4.
                int iCounterSync = 8;
                iCounterSync = (int)(iCounterSync * (float)(1.5f / xOwner.xBaseStats.fMovementSpeed));
                // Spikes and the end check only happen on frames where iCounter % interval is 1.
                // Example: with iBurrowFor 90 and interval 8, the worm surfaces at iCounter 97.
                if (iCounter % iCounterSync == 1)
                {
                    if (iCounter >= iBurrowFor)
                    {
                        if (v2RandMoveDir.X > 0)
                            xOwner.xRenderComponent.SwitchAnimation(0);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(1);
                        this.enCurrentAction = BurroWormAI.Action.Chillin;
                        this.iCounter = 0;
                        xOwner.xRenderComponent.fAlpha = 1f;
                        // The server sends the surfacing spot so clients can snap to it and resume
                        // normal position sync (instruction 2).
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            SendClientInstruction(2,
                                xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                        return;
                    }
                    else
                    {
                        // The spike visual appears on all roles; the damage spell below is created
                        // off-client only.
                        Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_BurroWorm_Spike));

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            var xAttackPhase = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage,
                                xOwner, xOwner.xTransform.v2Pos);
                            // Damage lands 4 frames after the spike appears, in a 12-unit circle
                            // for ATK damage, knocking hit entities along the burrow direction.
                            xAttackPhase.iDelay = 4;
                            xAttackPhase.xAttackPhasePlayer.xOwner = xOwner;
                            ((SphereCollider)(xAttackPhase.xAttackPhasePlayer.lxCurrentColliders[0])).fRadius = 12;
                            ((SphereCollider)(xAttackPhase.xAttackPhasePlayer.lxCurrentColliders[0])).ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                            xAttackPhase.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                            xAttackPhase.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                            xAttackPhase.xAttackPhasePlayer.xStats.fKnockBack = 15;
                            xAttackPhase.bTriggerOwnerOnAttackHit = true;
                            xAttackPhase.xAttackPhasePlayer.lxHitEntities = refs;
                            xAttackPhase.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2RandMoveDir;
                            lxActiveSpikeSpells.Add(xAttackPhase);
                        }
                    }
                }
            }
            #endregion
            #region Thrown by monkey update
            else if (this.enCurrentAction == Action.MonkeyPickup_Thrown)
            {
                // Same step as the simulation in GiantWorm_Spit, so the frame count matches its
                // prediction.
                fYVelocity += fVelocityDerivate;
                if (fYVelocity > 0)
                    fYVelocity += 0.15f;
                if (fYVelocity >= 6 && iCounter % 2 == 0)
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));

                xOwner.xRenderComponent.v2OffsetRenderPos.Y += fYVelocity;

                // Shadow alpha and scale shrink with height: 1 at ground, 0.75 at 50 units up,
                // clamped at 0.3 from 140 units up.
                float fAlpha = 1 - (-xOwner.xRenderComponent.v2OffsetRenderPos.Y) / 200f;
                if (fAlpha > 1f) fAlpha = 1f;
                else if (fAlpha < 0.3f) fAlpha = 0.3f;
                xThrowShadowRC.fAlpha = xThrowShadowRC.fScale = fAlpha;

                xOwner.xTransform.v2Pos += v2RandMoveDir;
                // Starts the landing animation 8 frames before the expected touchdown; animation
                // events 7 and 6 then handle the impact and the dig.
                if (iExpectedTravelTime - iCounter == 8)
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == (int)Utility.AnimationDirection.Right ? 18 : 19));

                // Touchdown: the worm can be targeted again and regains ghost movement colliders;
                // PrepareDigAfterThrow waits for the dig event.
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                {
                    xOwner.xBaseStats.bUntargetable = false;
                    xOwner.xBaseStats.bUltimateGuard = false;
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    xThrowShadowRC.fAlpha = 0f;

                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                    this.enCurrentAction = BurroWormAI.Action.PrepareDigAfterThrow;
                    iCounter = 0;
                }
            }
            #endregion

            // A "Wait" sub-action set with a negative counter ends when the counter climbs back to
            // zero.
            if (this.sSubAction == "Wait")
                if (iCounter >= 0)
                {
                    this.sSubAction = "";
                }
        }
    }
}
