/*
 * Runs a boar enemy as a per-frame state machine keyed on enCurrentAction. The boar either walks
 * toward a locked target for a melee swing, or winds up, waits out a start delay worked out from
 * each remote player's reported ping, and charges in a straight line until it has gone far enough,
 * hits something or is bounced into a dizzy state. OnUpdate makes the decisions and reports each
 * decisive change through SendClientInstruction, whose numeric IDs InstructionsFromServer decodes;
 * OnClientUpdate then moves a local copy through the charge, stop and dizzy phases.
 * iNextHardUpdate is the shared countdown that gates new decisions. The two AttackPhase fields
 * exist only while a charge is running and are torn down when it ends. Rage, enabled only for the
 * elder variant, temporarily raises defence and the movement modifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Each instance is bound to one Enemy through xOwner; members used here without being
    /// declared, such as xPlayerLockedOnto, bIsElite, xTauntSource and SendClientInstruction, come
    /// from EnemyBehaviour.
    /// </summary>
    public class BoarAI : EnemyBehaviour
    {
        /// <summary>
        /// Radius used to pick a target in CheckForNewTarget and to abandon a walk-in when the
        /// target is farther away. It starts at 200, or 600 in roguelike mode or for the elder
        /// variant. OnHitByAttack raises it to at least 500, and MakeAgressive sets it to 1000.
        /// </summary>
        public float fFurthestAllowedDistance = 200f;
        /// <summary>
        /// Frame counter whose meaning depends on the state: it counts down delay frames in
        /// ChargeUp_WaitForClient, counts up slowdown frames in ChargeRunReset, and paces the debug
        /// dust during a walk-in.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Frames left until the decision block at the end of OnUpdate runs again, which happens
        /// once the value is zero or less. Attacks, hits, bounces and stops push it up.
        /// </summary>
        private int iNextHardUpdate;

        /// <summary>
        /// Set on the first OnUpdate so the first decision delay is drawn from 30 to 89 frames;
        /// boars created on the same frame therefore do not all decide together.
        /// </summary>
        private bool bInited;
        /// <summary>
        /// Movement per frame before it is multiplied by fMovementSpeed. It is a unit vector during
        /// a charge; BounceBack reverses it and scales it to 0.8, and ChargeStop shrinks it by 10%
        /// each frame until its length is under 0.1.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Last believed target position seen during ChargeRunReset. It keeps its old value when
        /// the target is lost, so the re-aim still has a point; the default is (1, 0).
        /// </summary>
        private Vector2 v2CurrentRelockPos = new Vector2(1, 0);
        /// <summary>
        /// Distance covered in the current ChargeRun, including client ping compensation. Above 30
        /// the hitboxes are created, above fDistanceToTargetAtStart + 40 a reset can trigger, and
        /// above 350 the charge stops.
        /// </summary>
        private float fDistanceTraveledInCharge;
        /// <summary>
        /// Set by Kill. It makes a second Kill call a no-op and makes OnUpdate return right after
        /// its first few counters.
        /// </summary>
        private bool bGonnaDie;
        private float fChargeDistanceAtLastHazardSpawn; //so we don't have to run it on the client
        /// <summary>
        /// Distance to the target at the moment the dash direction was locked; a boar with resets
        /// left turns around once it has overshot this by 40.
        /// </summary>
        private float fDistanceToTargetAtStart;

        /// <summary>
        /// True only for the elder variant; CheckRage does nothing without it.
        /// </summary>
        private bool bUseRage;
        /// <summary>
        /// CheckRage fires only while this is zero, so HP loss can start rage once; GoRage
        /// increments it each time it runs.
        /// </summary>
        private int iRagesTriggered;
        /// <summary>
        /// Frames of rage left: 300, or 600 when difficulty is above zero. InRage is true while it
        /// is positive, and the defence and speed bonuses are removed on the frame it reaches zero.
        /// </summary>
        private int iRageCounter;
        private bool InRage { get { return iRageCounter > 0; } }

        /// <summary>
        /// Makes every decision try to charge and blocks the melee swing. If bNeverCharge is also
        /// set, the boar walks in and never attacks.
        /// </summary>
        public bool bOnlyCharge;
        /// <summary>
        /// Blocks charging entirely; checked first in the charge condition, so it overrides
        /// bOnlyCharge and iRunWithoutCharge.
        /// </summary>
        public bool bNeverCharge;

        /// <summary>
        /// Set to 20 on a perfect-guard bounce, on the server directly and on clients through
        /// instruction 8. Both update methods decrement it each frame, so it stays positive for 20
        /// frames.
        /// </summary>
        public int iPhotoQuestObjectiveCounter;

        /// <summary>
        /// Read once in the constructor. On non-server roles the ChargeRunReset wait becomes this
        /// value plus 30 frames.
        /// </summary>
        private int iWorstClientDelay;
        /// <summary>
        /// Remaining turn-arounds during a charge. At wind-up the elder variant sets it to 2, or 5
        /// in rage; nothing in this class sets it for other types. The server decrements it on each
        /// reset and sends instruction 10 so clients decrement in step; instruction 4 also carries
        /// it.
        /// </summary>
        public int iChargeResets;
        /// <summary>
        /// Counts decisions that ended in a walk-in. Any positive value lets the next charge check
        /// skip the static raycast. Charging resets it to 0, and rage pins it at 1.
        /// </summary>
        private int iRunWithoutCharge;
        /// <summary>
        /// Extra distance a client adds to its charge to catch up on its own delay: movement speed
        /// times 0.7 times ClientDelayInFrames. Each frame pays out 15% of what remains.
        /// </summary>
        private float fClientPingCompensate;
        /// <summary>
        /// Player number mapped to delay frames, for remote players still waiting for their
        /// start-charge instruction. Each entry is removed once that instruction is sent.
        /// </summary>
        private Dictionary<byte, int> dbyiSavedClientDelays = new Dictionary<byte,int>();
        /// <summary>
        /// Largest delay among the remote players; it becomes the starting value of iCounter for
        /// the wait.
        /// </summary>
        private int iDelayOfSlowestClient;

        /// <summary>
        /// Created on clients by instruction 11 from a seed sent in its fifth parameter.
        /// </summary>
        private System.Random randForRunHazards;

        /// <summary>
        /// Unit vector from the boar to the target's believed position, fixed at wind-up or at a
        /// re-aim. It becomes v2RandMoveDir when ChargeRun starts and is sent to clients in
        /// instruction 4.
        /// </summary>
        private Vector2 v2LockedDashDirection;
        /// <summary>
        /// Charge hitbox against players, neutrals and dynamic environment. It is non-null only
        /// during ChargeRun after 30 units of travel, and OnUpdate unregisters it on any frame
        /// whose state is not ChargeRun.
        /// </summary>
        private AttackPhase xChargeAP;
        /// <summary>
        /// Companion hitbox against enemies with a damage modifier of 3. It is created, refreshed
        /// and cleared together with xChargeAP.
        /// </summary>
        private AttackPhase xChargeAP_Enemy;

        /// <summary>
        /// On the server this is the full state. On clients only the states set by instructions and
        /// by OnClientUpdate's own transitions are meaningful.
        /// </summary>
        public BoarAction enCurrentAction;
        /// <summary>
        /// ChargeUp is left only through the animation callback with event value 0, which moves to
        /// ChargeUp_WaitForClient. ChargeRunReset goes back to ChargeUp_WaitForClient after a wait.
        /// Dizzy ends when iNextHardUpdate runs out.
        /// </summary>
        public enum BoarAction : int
        {
            Chillin = 0,
            Walkin = 1,
            GoingForNormalAttack = 2,
            ChargeUp = 3,

            ChargeUp_WaitForClient = 4,
            ChargeRun = 5,
            ChargeStop = 6,

            ChargeRunReset = 7,

            Dizzy = 8,

        }

        /// <summary>
        /// The owning enemy's type and the game mode decide the starting target radius and whether
        /// rage is possible.
        /// </summary>
        public BoarAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            this.bUsesSmartTracking = true;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike ||
                xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar)
                this.fFurthestAllowedDistance = 600f;

            if (xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar)
                this.bUseRage = true;
            this.iWorstClientDelay = CAS.FrameDelayOfWorstClient;
        }

        /// <summary>
        /// Overwrites the radius with 1000 even if it is already larger, whereas OnHitByAttack only
        /// ever raises it.
        /// </summary>
        public override void MakeAgressive()
        {
            this.fFurthestAllowedDistance = 1000f;
        }

        /// <summary>
        /// Runs when the boar's own attack connects. An unshielded hit spawns an impact effect that
        /// follows the victim. A perfect-guard block during a charge bounces the boar and tells
        /// clients to start the 20-frame counter; outside a charge it only delays the next
        /// decision. A charge hit on the locked target sets travelled distance to at least 250, so
        /// the charge stops within about 100 more units.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.GetTheGame().bEffectsOn)
            {
                IEffect blightRepel = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Adds the boar's render height so the effect is drawn above the victim by the
                // boar's height.
                blightRepel.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                blightRepel.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                blightRepel.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
            else if (xAtColData.bShielded && xBaseStats.PerfectGuardDeflectionActive)
            {
                if (xChargeAP != null) 
                {
                    // BounceBack clears xChargeAP, so after a perfect-guard bounce the
                    // locked-target block below does not run.
                    this.BounceBack();
                    this.iPhotoQuestObjectiveCounter = 20;
                    SendClientInstruction(8);
                }
                else
                {
                    // Math.Max keeps any longer delay already pending; a shorter one is raised to
                    // 32 frames.
                    iNextHardUpdate = Math.Max(32, iNextHardUpdate);
                }
            }

            if (xChargeAP != null && xBaseStats.xOwner == this.xPlayerLockedOnto)
            {
                // With the stop limit at 350, a hit at distance 120 jumps the counter to 250,
                // leaving 100 units of charge; a hit already past 250 changes nothing.
                if (this.fDistanceTraveledInCharge < 250f)
                    this.fDistanceTraveledInCharge = 250f;
                // Instruction 6 applies the same 250 floor on clients so both sides stop at about
                // the same point.
                this.SendClientInstruction(6);
            }
        }

        /// <summary>
        /// Taking any hit raises the target radius to at least 500. If a charge hitbox is live and
        /// the active animation index is 28 to 31, both hitboxes are dropped and the boar idles.
        /// When the incoming breaking power is at least the boar's knockback resistance, the next
        /// decision is delayed and clients are told to resume syncing.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            this.fFurthestAllowedDistance = Math.Max(this.fFurthestAllowedDistance, 500f);
            // The two charge phases are created and cleared together, so xChargeAP_Enemy is
            // non-null whenever xChargeAP is.
            if (xChargeAP != null && Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 28, 31))
            {
                this.xChargeAP.UnregisterCurrent();
                this.xChargeAP = null;

                this.xChargeAP_Enemy.UnregisterCurrent();
                this.xChargeAP_Enemy = null;

                this.enCurrentAction = BoarAction.Chillin;
            }
            if (xAtPhase.xStats.iBreakingPower >= xOwner.xBaseStats.iKnockbackResistance)
            {
                // Example: breaking power 9 gives at least 34 + 18 = 52 frames. During a charge
                // resistance is 5, so only power 5 or more reaches this branch.
                iNextHardUpdate = Math.Max(34 + (xAtPhase.xStats.iBreakingPower * 2), iNextHardUpdate);
                // Instruction 12 sets sync flags back on a client that had taken over locally and
                // returns it to Chillin.
                this.SendClientInstruction(12, xOwner.xRenderComponent.iActiveAnimation);
            }
        }

        /// <summary>
        /// Client half of the protocol. Each ID matches a SendClientInstruction call in this class:
        /// 0 speed, 3 kill, 4 start charge, 5 bounce, 6 distance floor, 7 stop, 8 guard counter, 9
        /// rage, 10 reset, 11 dust, 12 sync. Parameters arrive as floats and are cast back where
        /// needed.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)//change move speed
                this.xOwner.xBaseStats.fMovementSpeed = afParams[0];
            else if (byInstructionID == 2)//nothingyet
            {
            }
            else if (byInstructionID == 3)//kil
                Kill();
            else if (byInstructionID == 4)//start charging
            {
                // The server sends instruction 4 once per remote player, each at its own delay,
                // with the player number in slot 6. Any client that is not the addressee ignores
                // it.
                byte byTargetNum = (byte)afParams[6];
                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer != byTargetNum)
                    return;
                // Turns off server-driven animation and position so OnClientUpdate moves the boar
                // until a stop, bounce or sync instruction turns them back on.
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;
                this.v2RandMoveDir = new Vector2(afParams[0], afParams[1]);
                // Snaps to the server's position at the moment the instruction was sent, so the
                // local charge starts from the same point.
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[2], afParams[3]));
                this.fDistanceTraveledInCharge = 0;
                this.fChargeDistanceAtLastHazardSpawn = 0;
                this.enCurrentAction = BoarAction.ChargeRun;
                // On a client, difficulty adds 0.25 per step instead of the server's 0.5. Example:
                // difficulty 2 gives 4.0 here against 4.5 on the server, and the elder variant
                // multiplies either by 1.2.
                float fSpeed = 3.5f + (CAS.DifficultySetting * (.5f + ((CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server) ? -.25f : 0f)));
                if (xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar)
                    fSpeed *= 1.2f;
                this.ChangeSpeed(fSpeed);
                this.fDistanceTraveledInCharge = 0;
                this.fChargeDistanceAtLastHazardSpawn = 0;
                this.xOwner.xBaseStats.iKnockbackResistance = 5;
                // Example: speed 3.25 and a 6-frame delay give 3.25 × 4.2 = 13.65 units to
                // recover. The first frame adds about 2.05, the next about 1.74, and so on.
                fClientPingCompensate = this.xOwner.xBaseStats.fMovementSpeed * (CAS.ClientDelayInFrames * 0.7f);

                fDistanceToTargetAtStart = afParams[4];
                iChargeResets = (int)afParams[5];

                // The run animation is the closest animation direction to the dash vector plus 40,
                // the same choice the server makes when it starts running.
                this.xOwner.xRenderComponent.SwitchAnimation(
                    (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir) + 40), Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (byInstructionID == 5)//dizzy
            {
                // Only a boar that is charging locally can bounce. It is first moved to the
                // server's reported position so the reversal starts where the server's did.
                if (enCurrentAction == BoarAction.ChargeRun || enCurrentAction == BoarAction.ChargeRunReset)
                {
                    this.xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    BounceBack();
                }
            }
            else if (byInstructionID == 6)//extend distance traveled
            {
                // Same 250 floor as the server applies in OnAttackHit.
                if (fDistanceTraveledInCharge < 250f)
                    fDistanceTraveledInCharge = 250f;
            }
            else if (byInstructionID == 7)//called stop earlier
            {
                // Skipped when the boar is already stopping or idle, so a late instruction does
                // not replay the stop animation.
                if (this.enCurrentAction != BoarAction.ChargeStop && enCurrentAction != BoarAction.Chillin)
                    StopFromDistance();
            }
            else if (byInstructionID == 8)//perfect guard bounce
            {
                // Mirrors the server's 20-frame counter after a perfect-guard bounce.
                this.iPhotoQuestObjectiveCounter = 20;
            }
            else if (byInstructionID == 9)//go rage
            {
                // Runs the same rage setup locally; GoRage picks lower speed modifiers when the
                // role is not server.
                GoRage();
            }
            else if (byInstructionID == 10)//charge reset
            {
                // Keeps the client's reset count in step with the server's, because OnClientUpdate
                // only enters ChargeRunReset while the count is positive.
                this.iChargeResets--;
            }
            else if (byInstructionID == 11)
            {
                // The generator is rebuilt from the seed in slot 4 before the dust call; slots 0
                // to 3 carry duration, amount, start ID and velocity modifier.
                randForRunHazards = new Random((int)afParams[4]);
                CreateDust((int)afParams[0], (int)afParams[1], (ushort)afParams[2], afParams[3]);
            }
            else if (byInstructionID == 12)//SYNC
            {
                ushort iVal = (ushort)afParams[0];

                if (!xOwner.bSyncAnimationWithServer)
                {
                    // Only acts if local simulation had taken over, so repeated sync messages on
                    // an already synced boar do nothing.
                    this.xOwner.bSyncAnimationWithServer = true;
                    this.xOwner.bSyncNetworkPosition = true;
                    this.enCurrentAction = BoarAction.Chillin;
                }
            }

        }

        /// <summary>
        /// Host-side handler for animation events; clients return at once. Event value 0 ends the
        /// wind-up: it locks the dash direction and distance, sets the elder variant's reset count,
        /// computes each remote player's delay in frames and enters ChargeUp_WaitForClient. Event
        /// value 1 stops the drift.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                if (this.xPlayerLockedOnto == null)
                {
                    // If the target was lost during the wind-up, the boar switches to the
                    // animation whose index equals its direction and idles instead of charging.
                    this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                    this.enCurrentAction = BoarAction.Chillin;
                    return;
                }
                Vector2 v2repoToPlayer = Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos);
                this.v2LockedDashDirection = v2repoToPlayer;
                // The distance is measured to the same believed position used for the direction,
                // so the reset check compares like with like.
                fDistanceToTargetAtStart = Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(.4f), this.xOwner.xTransform.v2Pos);
                if (this.xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar)
                    this.iChargeResets = 0 + 2 + (this.InRage ? 3 : 0);

                //if we are host, we negotiate with clients on when the server should actually charge
                iDelayOfSlowestClient = 0;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    int iCap = 10;
                    foreach (PlayerView pvPlayer in Program.game.dixPlayers.Values)
                        if (pvPlayer != CAS.LocalPlayer)
                        {
                            // Ping in milliseconds is turned into frames of 1/60 second and capped
                            // at 10. Example: 120 ms gives 7.2, which truncates to 7; 250 ms gives
                            // 15, which is capped to 10.
                            int iAnswer = (int)Math.Min(iCap, (pvPlayer.iReportedPing / 1000f / 0.016666668f));
                            // Indexing overwrites any leftover entry for the same player, so each
                            // player holds one pending delay.
                            dbyiSavedClientDelays[pvPlayer.xEntity.byPlayerNumberOnServer] = iAnswer;
                            iDelayOfSlowestClient = Math.Max(iAnswer, iDelayOfSlowestClient);
                        }
                }

                this.enCurrentAction = BoarAction.ChargeUp_WaitForClient;
                // With no remote players the delay is 0. The next OnUpdate nets iCounter to -1 and
                // starts the run on that frame.
                this.iCounter = iDelayOfSlowestClient;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Event value 1 clears the movement vector; the generic movement branch then moves
                // the boar by zero.
                this.v2RandMoveDir = Vector2.Zero;
            }
        }

        /// <summary>
        /// Picks the nearest target within fFurthestAllowedDistance whose collider layer bits
        /// overlap the boar's. It starts from a 50000 sentinel, so the first match under the radius
        /// wins until a closer one appears. A taunt source within the radius overrides the result
        /// without a layer check. With no match, the lock is cleared to null.
        /// </summary>
        public void CheckForNewTarget()
        {
            Game1 game = Program.GetTheGame();
            Rectangle recC = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
            float fLowestDist = 50000f;
            WorldActor wrClosest = null;
            List<WorldActor> lxResult = game._Enemy_GetTargetList(this, true);
            foreach (WorldActor wrEnemy in lxResult)
            {
                float fTestDist = Vector2.Distance(wrEnemy.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                if (fTestDist < this.fFurthestAllowedDistance && fTestDist < fLowestDist && Utility.BitLayerOverlap(wrEnemy.xCollisionComponent.ibitCurrentColliderLayer, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                {
                    wrClosest = wrEnemy;
                    fLowestDist = fTestDist;
                }
            }

            if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) 
                < fFurthestAllowedDistance)
                wrClosest = xTauntSource;

            this.xPlayerLockedOnto = wrClosest;
        }

        /// <summary>
        /// Sets the speed locally and broadcasts instruction 0, so remote copies move at the same
        /// base speed between charges.
        /// </summary>
        public void ChangeSpeed(float fSpeed)
        {
            this.xOwner.xBaseStats.fMovementSpeed = fSpeed;
            this.SendClientInstruction(0, fSpeed);
        }

        /// <summary>
        /// Ends a charge. It enters ChargeStop with the animation at direction plus 8, drops both
        /// hitboxes, sets knockback resistance to -1 so any hit can stagger, waits 60 frames before
        /// the next decision and tells clients through instruction 7.
        /// </summary>
        public void StopFromDistance()
        {
            this.enCurrentAction = BoarAction.ChargeStop;
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 8), Animation.CancelOptions.IgnoreIfPlaying);
            if (xChargeAP != null)
            {
                this.xChargeAP.UnregisterCurrent();
                this.xChargeAP = null;
            }
            if (xChargeAP_Enemy != null)
            {
                this.xChargeAP_Enemy.UnregisterCurrent();
                this.xChargeAP_Enemy = null;
            }
            this.xOwner.xBaseStats.iKnockbackResistance = -1;
            this.iNextHardUpdate = 60;
            SendClientInstruction(7);
        }

        /// <summary>
        /// Changes the per-frame tick count of animations 12 to 15, the wind-up set chosen as 12
        /// plus direction. Two ticks per frame here plays them twice as fast as Derage's four.
        /// </summary>
        public void Enrage()
        {
            Enemy en = this.xOwner;
            en.xRenderComponent.dixAnimations[12].iTicksPerFrame = 2;
            en.xRenderComponent.dixAnimations[13].iTicksPerFrame = 2;
            en.xRenderComponent.dixAnimations[14].iTicksPerFrame = 2;
            en.xRenderComponent.dixAnimations[15].iTicksPerFrame = 2;
        }
        public void Derage()
        {
            Enemy en = this.xOwner;
            en.xRenderComponent.dixAnimations[12].iTicksPerFrame = 4;
            en.xRenderComponent.dixAnimations[13].iTicksPerFrame = 4;
            en.xRenderComponent.dixAnimations[14].iTicksPerFrame = 4;
            en.xRenderComponent.dixAnimations[15].iTicksPerFrame = 4;
        }

        public void CreateDust(int iDuration, int iAmount, ushort iStartID, float fVelocityModifier = 1f)
        {
        }

        /// <summary>
        /// Returns true only when rage is enabled, has not been triggered before and HP is at or
        /// below 50%. Callers return at once on true, so rage replaces that frame's decision.
        /// </summary>
        public bool CheckRage()
        {
            if (this.bUseRage)
            {
                bool bGoForIt = false;
                bGoForIt = this.iRagesTriggered == 0 && xOwner.xBaseStats.HPAsPercentage <= .5f;
                if (bGoForIt)
                {
                    GoRage();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts rage: it counts the trigger, attaches a rage effect that follows the boar, raises
        /// the movement modifier and defence by 40, sets the duration, plays a camera zoom pulse
        /// and sends instruction 9 so clients do the same. The update methods undo the defence and
        /// modifier when iRageCounter reaches zero.
        /// </summary>
        public void GoRage()
        {
            this.iRagesTriggered++;
            SortedAnimated siaRage = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects._EnemyEffects_Rabby_Rage, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            siaRage.xRenderComponent.xTransform = this.xOwner.xTransform;
            siaRage.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight + 3f;
            siaRage.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);

            // The server uses 1.75; other roles use 1.3, or 1.0 when difficulty is above zero.
            float fSpeed = 1.75f;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
            {
                fSpeed = 1.3f;
                if (CAS.DifficultySetting > 0)
                    fSpeed = 1f;
            }

            this.xOwner.xBaseStats.fCurrentMoveSpeedMod = fSpeed;
            this.xOwner.xBaseStats.iBaseDEF += 40;

            this.iRageCounter = 300;
            // Difficulty above zero doubles the rage length from 300 to 600 frames, 5 to 10
            // seconds at 60 frames per second.
            if (CAS.DifficultySetting > 0)
                this.iRageCounter = 600;
            Program.game.xRenderMaster.xCoolZoomControls.iFadeOutAt = 30;
            Program.game.xRenderMaster.xCoolZoomControls.iDelayBetween = 5;
            Program.game.xRenderMaster.xCoolZoomControls.iSurvivePerThing = 50;
            Program.game.xRenderMaster.xCoolZoomControls.fScaleLength = 2f;
            Program.game.xRenderMaster.xCoolZoomControls.fMaxAlpha = .1f;
            // The zoom centre is the boar's position relative to the camera's top-left, which
            // converts world coordinates to screen-relative ones.
            Program.game.xRenderMaster.xCoolZoomControls.Enter(xOwner.xTransform.v2Pos - Program.game.xCamera.v2TopLeft, 2, 5, 50, 2, .3f, .1f, 0);
            SendClientInstruction(9);
        }

        /// <summary>
        /// Client-side frame step. It ticks the guard counter and rage exactly as OnUpdate does,
        /// then moves the boar locally in ChargeStop, ChargeRun, ChargeRunReset and Dizzy. Server
        /// sync is switched back on when a stop or dizzy spell finishes.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (iPhotoQuestObjectiveCounter > 0)
                iPhotoQuestObjectiveCounter--;
            if (InRage)
            {
                // The tint is applied only while the colour is plain white, so it is set once and
                // not compounded.
                if (this.xOwner.xRenderComponent.cColor == Color.White)
                    xOwner.xRenderComponent.cColor = new Color(1f, .7f, .7f);
                this.iRageCounter--;
                this.iRunWithoutCharge = 1;
                if (iRageCounter == 0)
                {
                    xOwner.xBaseStats.iBaseDEF -= 40;
                    this.xOwner.xBaseStats.fCurrentMoveSpeedMod = 1f;
                    xOwner.xRenderComponent.cColor = Color.White;
                }
                // Every third rage frame, counting down, spawns a grey smoke puff ahead of the
                // boar that drifts up and randomly left or right.
                if (iRageCounter % 3 == 0)
                {
                    CAS.RandomInVisual.NextDouble();
                    _Effect_MovingAnimated effect = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 5f + new Vector2(0, -5),
                        SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1f * (float)CAS.RandomInVisual.NextDouble(), -.75f) * new Vector2(((CAS.RandomInVisual.Next(2) == 0) ? 1 : -1), 1f),
                        16, 4, new Vector2(.98f, 1f), RenderMaster.SubRenderLayer.Unregistered));
                    effect.xRenderComponent.fVirtualHeight += 60f;
                    effect.xRenderComponent.cColor = Color.DarkGray;
                }
            }
            if (this.enCurrentAction == BoarAction.ChargeStop)
            {
                // Decay only: nothing moves the boar in this state. From unit length, 0.9 to the
                // 22nd power is about 0.098, so the stop lasts 22 frames before idling.
                this.v2RandMoveDir *= .9f;
                if (v2RandMoveDir.Length() < .1f)
                {
                    this.v2RandMoveDir = Vector2.Zero;
                    this.enCurrentAction = BoarAction.Chillin;
                    this.xOwner.bSyncAnimationWithServer = true;
                    this.xOwner.bSyncNetworkPosition = true;
                }
            }
            else if (enCurrentAction == BoarAction.ChargeRun)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                fDistanceTraveledInCharge += xOwner.xBaseStats.fMovementSpeed;
                // A client never decrements resets itself; the count drops only through
                // instruction 10. The turn animation is 44 plus the facing direction shifted by
                // two of the four direction indices.
                if (this.iChargeResets > 0 && this.fDistanceTraveledInCharge > this.fDistanceToTargetAtStart + 40f)
                {
                    enCurrentAction = BoarAction.ChargeRunReset;
                    iCounter = 0;
                    iNextHardUpdate = 300;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + ((xOwner.byAnimationDirection + 2) % 4)), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Pays back the ping compensation geometrically, and counts it toward distance so
                // the 350 stop still matches the server's position.
                if (fClientPingCompensate > 0)
                {
                    float fExtraMove = (fClientPingCompensate * .15f);
                    xOwner.xTransform.v2Pos += v2RandMoveDir * fExtraMove;
                    fDistanceTraveledInCharge += fExtraMove;
                    fClientPingCompensate -= fExtraMove;
                }

                // A ground-smoke puff 10 units behind the boar, jittered by -3 to +3 on each axis
                // and 5 units lower.
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos - v2RandMoveDir * 10 +
                    new Vector2(-3 + Program.GetTheGame().randomInVisual.Next(7), -3 + Program.GetTheGame().randomInVisual.Next(7) + 5),
                    SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                // Ends the charge locally at the same 350 limit as the server.
                if (fDistanceTraveledInCharge > 350f)
                    StopFromDistance();
            }
            else if (enCurrentAction == BoarAction.ChargeRunReset)
            {
                iCounter++;
                // Braking curve max(1 - counter/20, 0.1): frame 1 moves at 95% speed, frame 10 at
                // 50%, and frame 18 onward at 10%.
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed * Math.Max(1f - this.iCounter / 20f, .1f);
            }

            if (enCurrentAction == BoarAction.Dizzy)
            {
                // Dizzy reuses iNextHardUpdate as a local countdown, starting from whatever
                // BounceBack set.
                iNextHardUpdate--;
                // Drifts along the reversed charge vector only while the current animation allows
                // movement.
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                    this.xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                if (iNextHardUpdate <= 0)
                {
                    this.xOwner.bSyncAnimationWithServer = true;
                    this.xOwner.bSyncNetworkPosition = true;
                    this.enCurrentAction = BoarAction.Chillin;
                    // Recovery plays the animation at direction plus 36, the same one the server
                    // uses when Dizzy ends.
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 36), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        /// <summary>
        /// Server-side frame step, run in this order: guard counter, one-time init, early exit if
        /// dying, rage tick, counters, state-specific movement, hitbox cleanup, the decision block
        /// when iNextHardUpdate has run out, and finally copying the position into v2ServerPos.
        /// Early returns skip everything after them, including that final copy.
        /// </summary>
        public override void OnUpdate()
        {
            if (iPhotoQuestObjectiveCounter > 0)
                iPhotoQuestObjectiveCounter--;
            if (!this.bInited)
            {
                this.bInited = true;
                // Random.Next(60) returns 0 to 59, so the first decision comes 30 to 89 frames in.
                this.iNextHardUpdate = 30 + Program.GetTheGame().randomInLogic.Next(60);
            }
            // A dying boar still ticks the guard counter and finishes init above, but nothing
            // else.
            if (this.bGonnaDie)
                return;
            if (InRage)
            {
                if (this.xOwner.xRenderComponent.cColor == Color.White)
                    xOwner.xRenderComponent.cColor = new Color(1f, .7f, .7f);
                this.iRageCounter--;
                this.iRunWithoutCharge = 1;
                if (iRageCounter == 0)
                {
                    xOwner.xBaseStats.iBaseDEF -= 40;
                    this.xOwner.xBaseStats.fCurrentMoveSpeedMod = 1f;
                    xOwner.xRenderComponent.cColor = Color.White;
                }
                if (iRageCounter % 3 == 0)
                {
                    CAS.RandomInVisual.NextDouble();
                    _Effect_MovingAnimated effect = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 5f + new Vector2(0, -5),
                        SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1f * (float)CAS.RandomInVisual.NextDouble(), -.75f) * new Vector2(((CAS.RandomInVisual.Next(2) == 0) ? 1 : -1), 1f),
                        16, 4, new Vector2(.98f, 1f), RenderMaster.SubRenderLayer.Unregistered));
                    effect.xRenderComponent.fVirtualHeight += 60f;
                    effect.xRenderComponent.cColor = Color.DarkGray;
                }
            }
            // Both counters move before any state branch, which matters for the wait countdown and
            // the reset braking below.
            iCounter++;
            iNextHardUpdate--;

            if (this.enCurrentAction == BoarAction.ChargeStop)
            {
                this.v2RandMoveDir *= .9f;
                if (v2RandMoveDir.Length() < .1f)
                {
                    this.v2RandMoveDir = Vector2.Zero;
                    this.enCurrentAction = BoarAction.Chillin;
                }
            }
            else if (enCurrentAction == BoarAction.ChargeUp_WaitForClient)
            {
                // Combined with the increment above, the wait counts down one per frame. Example:
                // slowest delay 7 and a player with delay 3: that player's instruction goes out
                // after 4 frames, and the server starts running after 7, so it starts 3 frames
                // after that player was told.
                iCounter -= 2;
                //here we leave only people with the right delay
                List<byte> lbyRemove = new List<byte>();
                foreach (KeyValuePair<byte, int> pair in this.dbyiSavedClientDelays)
                {
                    // A player with delay 0 is told on the same frame the server starts; the
                    // slowest player is told on the first frame.
                    if (iCounter <= pair.Value)//if iCounter passed their offset, it's time
                    {
                        lbyRemove.Add(pair.Key);
                        SendClientInstruction(4, v2LockedDashDirection.X, v2LockedDashDirection.Y, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, fDistanceToTargetAtStart, iChargeResets, pair.Key);
                    }
                }
                // Entries are removed after the loop because changing a Dictionary while
                // enumerating it throws in .NET.
                for (int i = 0; i < lbyRemove.Count; i++)
                    dbyiSavedClientDelays.Remove(lbyRemove[i]);

                if (iCounter <= 0)
                {
                    this.enCurrentAction = BoarAction.ChargeRun;
                    this.v2RandMoveDir = v2LockedDashDirection;
                    // Example: difficulty 2 gives 4.5, and the elder variant gets 4.5 × 1.2 = 5.4
                    // units per frame.
                    float fSpeed = 3.5f + CAS.DifficultySetting * .5f;
                    if (xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar)
                        fSpeed *= 1.2f;
                    this.ChangeSpeed(fSpeed);
                    this.fDistanceTraveledInCharge = 0;
                    this.fChargeDistanceAtLastHazardSpawn = 0;
                    // Resistance 5 means only attacks with breaking power 5 or more stagger the
                    // boar mid-charge, as checked in OnHitByAttack.
                    this.xOwner.xBaseStats.iKnockbackResistance = 5;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2LockedDashDirection) + 40), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (enCurrentAction == BoarAction.ChargeRunReset)
            {
                // iCounter was set to 0 on entry and incremented above, so braking follows the
                // same curve as on clients.
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed * Math.Max(1f - this.iCounter / 20f, .1f);

                if (this.xPlayerLockedOnto != null)
                    v2CurrentRelockPos = this.xPlayerLockedOnto.GetBelievedPosition(.4f);
                // Faces the boar toward the newest believed position each frame while it slows,
                // using the 44-plus-direction animation set.
                byte byVect = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(v2CurrentRelockPos - xOwner.xTransform.v2Pos));
                xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + byVect));

                // The server re-aims after 20 frames in rage, 30 otherwise. Other roles wait for
                // the worst client delay plus 30.
                int iWaitForUpToThisManyFrames = (InRage ? 20 : 30);
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
                    iWaitForUpToThisManyFrames = iWorstClientDelay + 30;
                if (iCounter >= iWaitForUpToThisManyFrames)
                {
                    // The re-aim repeats the animation callback's lock and delay negotiation but
                    // skips the ChargeUp wind-up.
                    this.v2LockedDashDirection = Vector2.Normalize(v2CurrentRelockPos - xOwner.xTransform.v2Pos);
                    fDistanceToTargetAtStart = Vector2.Distance(v2CurrentRelockPos, xOwner.xTransform.v2Pos);

                    iDelayOfSlowestClient = 0;
                        //if we are host, we negotiate with clients on when the server should actually charge
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        int iCap = 10;
                        foreach (PlayerView pvPlayer in Program.game.dixPlayers.Values)
                            if (pvPlayer != CAS.LocalPlayer)
                            {
                                int iAnswer = (int)Math.Min(iCap, (pvPlayer.iReportedPing / 1000f / 0.016666668f));
                                dbyiSavedClientDelays[pvPlayer.xEntity.byPlayerNumberOnServer] = iAnswer;
                                iDelayOfSlowestClient = Math.Max(iAnswer, iDelayOfSlowestClient);
                            }
                    }

                    this.enCurrentAction = BoarAction.ChargeUp_WaitForClient;
                    this.iCounter = iDelayOfSlowestClient;
                }
            }

            else if (enCurrentAction == BoarAction.ChargeRun)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                fDistanceTraveledInCharge += xOwner.xBaseStats.fMovementSpeed;
                if (this.iChargeResets > 0 && this.fDistanceTraveledInCharge > this.fDistanceToTargetAtStart + 40f)
                {
                    // With no target, the charge ends instead of turning around, and no reset is
                    // used up.
                    if (xPlayerLockedOnto != null) 
                    {
                        this.iChargeResets--;
                        enCurrentAction = BoarAction.ChargeRunReset;
                        iCounter = 0;
                        iNextHardUpdate = 300;
                        SendClientInstruction(10);
                    }
                    else
                    {
                        StopFromDistance();
                    }
                }


                // For the elder variant the host lays hazards every 13 units of charge. The while
                // loop catches up if a frame covers more than 13 units. Example: at 5.4 per frame,
                // spawns come on frames 1, 3, 5 and 8. Each spawn reserves iAmount consecutive IDs
                // from the shared pool.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && //only server spawns hazards
                    xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar)
                {
                    float fFrequency = 13f;
                    while (fDistanceTraveledInCharge > fChargeDistanceAtLastHazardSpawn)
                    {
                        fChargeDistanceAtLastHazardSpawn += fFrequency;
                        // Difficulty 2 gives 450 frames, 3 pieces and a velocity modifier of 1.5;
                        // difficulty 0 gives 400, 2 and 1.3.
                        int iDuration = 400 + 25 * CAS.DifficultySetting;
                        int iAmount = 2 + ((CAS.DifficultySetting > 0) ? 1 : 0);
                        CreateDust(iDuration, iAmount, ISpellInstance.iIDPool, 1.3f + ((CAS.DifficultySetting > 0) ? .2f : 0f));
                        ISpellInstance.iIDPool += (ushort)iAmount;
                    }
                }
                // Refills the countdown whenever it runs out mid-run, so the decision block below
                // cannot fire during a charge.
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 20;
                }

                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos - v2RandMoveDir * 10 +
                    new Vector2(-3 + Program.GetTheGame().randomInVisual.Next(7), -3 + Program.GetTheGame().randomInVisual.Next(7) + 5), 
                    SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


                // Hitboxes appear only once the boar has moved more than 30 units and are built
                // once per charge. Each is a 16-radius sphere placed 5 units ahead along the
                // charge direction, attached to the boar's transform. The stats give breaking
                // power 9, knockback 35 and side knockback of 0.7 along the run, and shields are
                // crushed except by a perfect guard.
                if (fDistanceTraveledInCharge > 30f && xChargeAP == null)
                {
                    this.xChargeAP = new AttackPhase(xOwner);
                    this.xChargeAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    this.xChargeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    this.xChargeAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    Vector2 v2RepoOffset = this.v2RandMoveDir * 5f;
                    SphereCollider box = new SphereCollider(16f, v2RepoOffset, xOwner.xTransform, 10000f, xOwner);
                    xChargeAP.lxCurrentColliders.Add(box);
                    box.xAttackPhase = xChargeAP;
                    box.bIsLarge = false;
                    box.bIsFlying = false;
                    box.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    // Breaking power 9 matters in OnHitByAttack's knockback rule only for the
                    // boar's own incoming hits; here it is the strength of the charge against
                    // victims.
                    this.xChargeAP.xStats.iBreakingPower = 9;
                    this.xChargeAP.xStats.fKnockBack = 35;
                    this.xChargeAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * .7f;
                    this.xChargeAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                    // Only a perfect guard holds, and OnAttackHit turns that into a bounce.
                    this.xChargeAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                    this.xChargeAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                    this.xChargeAP.xStats.enAttackType = AttackStats.Type.Physical;
                    this.xChargeAP.xStats.bKnockbackShieldRedistribution = false;
                    xChargeAP.xStats.sAttackHandle = "BoarCharge";
                    xChargeAP.xStats.bNonDamaging = xOwner.bNonDamaging;
                    this.xChargeAP.RegisterCurrent();


                    this.xChargeAP_Enemy = new AttackPhase(xOwner);
                    this.xChargeAP_Enemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                    box = new SphereCollider(16f, v2RepoOffset, xOwner.xTransform, 10000f, xOwner);
                    xChargeAP_Enemy.lxCurrentColliders.Add(box);
                    box.xAttackPhase = xChargeAP_Enemy;
                    box.bIsLarge = false;
                    box.bIsFlying = false;
                    this.xChargeAP_Enemy.xStats.iBreakingPower = 9;
                    this.xChargeAP_Enemy.xStats.fKnockBack = 35;
                    this.xChargeAP_Enemy.xStats.v2SideKnockbackOverride = v2RandMoveDir * .7f;
                    this.xChargeAP_Enemy.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                    // Enemies caught in the charge take three times the damage modifier of the
                    // player-facing phase.
                    this.xChargeAP_Enemy.xStats.fDamageModifier = 3;
                    this.xChargeAP_Enemy.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                    this.xChargeAP_Enemy.xStats.enAttackElement = AttackStats.Element.Neutral;
                    this.xChargeAP_Enemy.xStats.enAttackType = AttackStats.Type.Physical;
                    this.xChargeAP_Enemy.xStats.bKnockbackShieldRedistribution = false;
                    xChargeAP_Enemy.xStats.sAttackHandle = "BoarCharge";
                    xChargeAP_Enemy.xStats.bNonDamaging = xOwner.bNonDamaging;
                    this.xChargeAP_Enemy.RegisterCurrent();
                }

                // Collider layer bits are copied from the boar every frame so the hitboxes follow
                // any layer change during the run. The enemy phase gets its bits only here.
                if (this.xChargeAP != null)
                {
                    this.xChargeAP.lxCurrentColliders[0].ibitLayers = 
                        this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    this.xChargeAP_Enemy.lxCurrentColliders[0].ibitLayers = 
                        this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                }

                if (fDistanceTraveledInCharge > 350f)
                    StopFromDistance();
            }
            else if (enCurrentAction == BoarAction.GoingForNormalAttack && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                // A lost target during the walk-in plays the same stop animation as a charge stop,
                // but skips StopFromDistance's hitbox teardown and client instruction.
                if (this.xPlayerLockedOnto == null)
                {
                    this.enCurrentAction = BoarAction.ChargeStop;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 8), Animation.CancelOptions.IgnoreIfPlaying);
                    this.iNextHardUpdate = 60;
                    return;
                }
                if (CheckRage())
                    return;
                // Debug-only dust for the elder variant, every fourth frame of the walk-in,
                // reserving one ID per spawn.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                    xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar &&
                    CAS.IsDebugFlagSet("runsmoke") &&
                    iCounter % 4 == 0)
                {
                    int iDuration = 160 + 30 * CAS.DifficultySetting;
                    int iAmount = 1;
                    ushort iStart = ISpellInstance.iIDPool;
                    ISpellInstance.iIDPool++;
                    CreateDust(iDuration, iAmount, iStart);
                }

                byte byVect = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos));
                // Adds 15 times the vector of the nearest animation direction to the raw offset
                // before normalizing. This tilts the path toward that direction and helps line the
                // boar up with the target on one axis for the melee check.
                v2RandMoveDir = Vector2.Normalize(Utility.AnimationDirectionToVector2(byVect) * 15f + 
                    this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos);//our next choice
                this.xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

                byte byTargetAnimation = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                // The walk animation is direction plus 4. The passed ticks are restored after a
                // switch so turning keeps the walk cycle's phase.
                if (byTargetAnimation + 4 != xOwner.xRenderComponent.iActiveAnimation)
                {
                    float fTicks = xOwner.xRenderComponent.fPassedTicks;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(byTargetAnimation + 4), Animation.CancelOptions.IgnoreIfPlaying);
                    xOwner.xRenderComponent.fPassedTicks = fTicks;
                }

                float fDistToPlayerLockPos = Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(.4f), this.xOwner.xTransform.v2Pos);
                bool bGoForIt = false;
                // Melee needs the boar within 30 units and within 9 units on one axis. Example:
                // boar at (100, 100), target at (104, 120): distance about 20.4, X gap 4 and boar
                // above the target, so animation 26 plays. A close but unaligned boar keeps
                // walking.
                if (fDistToPlayerLockPos <= 30f && !this.bOnlyCharge)
                {
                    if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(.4f).X) < 9f)
                    {
                        if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition(.4f).Y)
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 26);
                        else
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 24);
                        bGoForIt = true;
                    }
                    else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(.4f).Y) < 9f)
                    {
                        if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(.4f).X)
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 25);
                        else
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 27);
                        bGoForIt = true;
                    }
                    if (bGoForIt)
                    {
                        this.v2RandMoveDir = Vector2.Zero;
                        // Post-swing delay is 180 - 20 × difficulty, minus 100 for elites, or 60
                        // in rage. Example: difficulty 3 elite gives 180 - 60 - 100 = 20 frames.
                        this.iNextHardUpdate = 180 - (CAS.DifficultySetting * 20);
                        if (bIsElite)
                            this.iNextHardUpdate -= 100;
                        if (this.InRage)
                            this.iNextHardUpdate = 60;
                        this.enCurrentAction = BoarAction.Chillin;
                    }
                }
                else if (fDistToPlayerLockPos > fFurthestAllowedDistance)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + this.xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    this.enCurrentAction = BoarAction.Chillin;
                    this.iNextHardUpdate = 140;
                    this.v2RandMoveDir = Vector2.Zero;
                    this.xPlayerLockedOnto = null;
                }
            }
            else if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && enCurrentAction != BoarAction.Chillin)
                this.xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

            #region Attack Phase Managmenent
            // Charge hitboxes exist only during ChargeRun; any state change made elsewhere is
            // cleaned up here one frame later at most.
            if (enCurrentAction != BoarAction.ChargeRun && this.xChargeAP != null)
            {
                this.xChargeAP.UnregisterCurrent();
                this.xChargeAP = null;
                if (this.xChargeAP_Enemy != null)
                {
                    this.xChargeAP_Enemy.UnregisterCurrent();
                    this.xChargeAP_Enemy = null;
                }
            }
            #endregion

            // No decisions while a melee animation from 24 to 27 is playing, even if the countdown
            // has run out.
            if (this.iNextHardUpdate <= 0 && !Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 24, 27))
            {
                bool bCheckForNextPlayerLockNow = false;
                // Retargets when there is no lock or the locked target's believed position is more
                // than 130 units away; closer targets are kept without a rescan.
                if (this.xPlayerLockedOnto == null || Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.GetBelievedPosition(.4f)) > 130f)
                    bCheckForNextPlayerLockNow = true;
                if (bCheckForNextPlayerLockNow)
                    CheckForNewTarget();

                if (CheckRage())
                    return;

                // This is how Dizzy ends on the server. Example: difficulty 2 elite gives max(100
                // - 10 - 30, 60) = 60 frames before the next decision, or 20 in rage.
                if (this.enCurrentAction == BoarAction.Dizzy)
                {
                    this.xOwner.xBaseStats.iKnockbackResistance = -1;
                    this.enCurrentAction = BoarAction.Chillin;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 36), Animation.CancelOptions.IgnoreIfPlaying);
                    this.iNextHardUpdate = Math.Max(100 - (CAS.DifficultySetting * 5) - (bIsElite ? 30 : 0), 60);
                    if (this.InRage)
                        this.iNextHardUpdate = 20;
                    return;
                }
                if (this.xPlayerLockedOnto != null)
                {
                    // A charge is considered when already walking in, on a one-in-three roll, or
                    // with bOnlyCharge. Trace: the first walk-in sets iRunWithoutCharge to 1, so
                    // the next decision while still walking in skips the raycast and charges
                    // unless bNeverCharge is set.
                    if (this.enCurrentAction == BoarAction.GoingForNormalAttack || Program.GetTheGame().randomInLogic.Next(3) == 0 || this.bOnlyCharge)
                    {
                        {
                            if ((!this.bNeverCharge) && (this.bOnlyCharge ||
                                this.iRunWithoutCharge > 0 || 
                                (!Program.GetTheGame()._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos,
                                this.xPlayerLockedOnto.GetBelievedPosition(.4f), 6f, 5, this.xOwner.xCollisionComponent.ibitCurrentColliderLayer)))
                                )//if player is distance away enough to get a charge off, charge off
                            {
                                // Enters the wind-up with the animation at 12 plus the facing
                                // direction. The animation's event 0 callback moves on to the
                                // client wait, and the 180-frame countdown only matters if that
                                // event never arrives.
                                this.enCurrentAction = BoarAction.ChargeUp;
                                byte byVect = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(.4f) - xOwner.xTransform.v2Pos));
                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + byVect), Animation.CancelOptions.IgnoreIfPlaying);
                                this.iNextHardUpdate = 180;
                                this.iRunWithoutCharge = 0;
                                this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
                                return;
                            }
                        }
                    }

                    // Walk-in speed is 1.6 + 0.2 × difficulty, plus 0.2 for elites; the elder
                    // variant uses 2 + 0.025 × difficulty. Example: difficulty 2 elite walks at
                    // 2.2. The walk-in lasts up to 160 frames before the next decision.
                    this.iRunWithoutCharge++;
                    float fSpeed = 1.6f + .2f * CAS.DifficultySetting + (bIsElite ? .2f : 0f);
                    if (xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar)
                        fSpeed = 2f + .025f * CAS.DifficultySetting;
                    this.ChangeSpeed(fSpeed);
                    this.enCurrentAction = BoarAction.GoingForNormalAttack;
                    this.iNextHardUpdate = 160;
                    iCounter = 0;
                }
                else
                    this.ChangeSpeed(1f);
            }
            
            // Keeps the networked position equal to the simulated one; the early returns above
            // skip this for that frame.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Locks onto the taunt source at once. During a wind-up the animation is re-aimed toward
        /// it, keeping the elapsed ticks and time warp, and updated immediately so the new facing
        /// shows this frame. A dizzy boar has its remaining recovery halved, for example 100 frames
        /// to 50.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            this.xPlayerLockedOnto = xTauntSource;
            if (enCurrentAction == BoarAction.ChargeUp)
            {
                byte newByVect = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                float fTicks = xOwner.xRenderComponent.fPassedTicks;
                xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + newByVect), Animation.CancelOptions.IgnoreIfPlaying, xOwner.xRenderComponent.fAnimationTimeWarp);
                xOwner.xRenderComponent.fPassedTicks = fTicks;
                xOwner.xRenderComponent.Update();
            }
            else if (enCurrentAction == BoarAction.Dizzy)
            {
                this.iNextHardUpdate /= 2;
            }
        }

        /// <summary>
        /// Only the host resolves death; it runs Kill and sends instruction 3 so clients run Kill
        /// too.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            this.Kill();
            this.SendClientInstruction(3);
        }

        /// <summary>
        /// The bGonnaDie guard makes a second call, such as the local kill followed by instruction
        /// 3, a no-op. It drops any charge hitboxes, plays the death sound and the animation at
        /// direction plus 32, disables combat colliders, makes movement colliders ghosts, cancels
        /// the current attack and stops following server sync.
        /// </summary>
        public void Kill()
        {
            if (this.bGonnaDie)
                return;
            if (xChargeAP != null)
            {
                this.xChargeAP.UnregisterCurrent();
                this.xChargeAP = null;

                this.xChargeAP_Enemy.UnregisterCurrent();
                this.xChargeAP_Enemy = null;
            }
            Program.GetTheGame().xSoundSystem.PlayCue("Boar_Dead", xOwner, true, false);
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 32), Animation.CancelOptions.IgnoreIfPlaying);
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.xOwner.xAttackPhase.CancelPhase();
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;
        }

        /// <summary>
        /// Reverses the charge at 80% length and enters Dizzy. The recovery delay is 210 - 30 ×
        /// difficulty, minus 80 for elites, with a floor of 100. Example: difficulty 2 elite gives
        /// 70, which is raised to 100. The elder variant uses 24, or 70 once after a spike hit,
        /// which clears the tag. Speed drops to 1, so the dizzy drift is 0.8 units per frame.
        /// </summary>
        public void BounceBack()
        {
            this.v2RandMoveDir = new Vector2(-this.v2RandMoveDir.X, -this.v2RandMoveDir.Y) * .8f;
            this.iNextHardUpdate = 210 - 30 * CAS.DifficultySetting;
            this.iNextHardUpdate -= (this.bIsElite ? 80 : 0);
            if (this.iNextHardUpdate < 100)
                this.iNextHardUpdate = 100;
            if (this.xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar)
            {
                if (this.xOwner.sTag != "ost")
                    this.iNextHardUpdate = 24;
                else
                {
                    this.xOwner.sTag = "";
                    this.iNextHardUpdate = 70;
                }
            }
            this.enCurrentAction = BoarAction.Dizzy;
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 16), Animation.CancelOptions.IgnoreIfPlaying);
            this.ChangeSpeed(1f);
            // Resistance 8 during Dizzy means only hits with breaking power 8 or more stagger it.
            this.xOwner.xBaseStats.iKnockbackResistance = 8;
            Program.GetTheGame().xCamera.SetShake(35);
            // Sends the bounce position so clients snap there before reversing.
            this.SendClientInstruction(5, this.xOwner.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.Y);
            if (this.xChargeAP != null)
            {
                this.xChargeAP.UnregisterCurrent();
                this.xChargeAP_Enemy.UnregisterCurrent();
            }
            this.xChargeAP = null;
            this.xChargeAP_Enemy = null;
        }

        /// <summary>
        /// Host-only collision reaction during ChargeRun. An entity shell ahead within 1.2 × 90°,
        /// about 108°, of the heading bounces the boar. Example: heading 0 rad with an obstacle at
        /// about 6.11 rad wraps to -0.17 and bounces.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            IEntity wa = xCollisionData.xOtherEntity;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            if (enCurrentAction == BoarAction.ChargeRun)
            {
                if (wa != null && wa.enEntityType == IEntity.EntityType.EntityShell)
                {
                    float fBoarDir = Utility.Vector2ToRadians(v2RandMoveDir);
                    float fObsDir = Utility.Vector2ToRadians(Vector2.Normalize(wa.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                    // When the two angles are more than pi apart, the obstacle angle is shifted by
                    // 2π so the two angles can be compared across the wrap.
                    if (fBoarDir - fObsDir > MathHelper.Pi)
                        fObsDir += MathHelper.TwoPi;
                    else if (fObsDir - fBoarDir > MathHelper.Pi)
                        fObsDir -= MathHelper.TwoPi;
                    if (MathHelper.Distance(fBoarDir, fObsDir) < MathHelper.PiOver2 * 1.2f)
                    {
                        this.BounceBack();
                        return;
                    }
                }
                else if (xOwner.enType == EnemyCodex.EnemyTypes.Special_ElderBoar && wa != null && wa.sTag == "gigaspike")
                {
                    float fBoarDir = Utility.Vector2ToRadians(v2RandMoveDir);
                    float fObsDir = Utility.Vector2ToRadians(Vector2.Normalize(wa.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                    if (fBoarDir > MathHelper.Pi)
                        fObsDir += MathHelper.TwoPi;
                    {
                        if (!this.InRage)
                        {
                            this.xOwner.sTag = "ost";
                            this.BounceBack();
                        }
                        ((CrateArchetype)wa).Destroy();
                        Program.game._Enemy_TakeArbitraryDamage(xOwner, xOwner.xBaseStats.iMaxHP / 6, 0, null);
                    }
                }
            }
        }

    }
}
