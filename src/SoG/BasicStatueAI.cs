/*
 * Drives a statue enemy as a frame-by-frame state machine keyed on enCurrentAction, with iCounter
 * as the shared frame timer that most states reset to 0 and that negative values turn into a
 * delay. OnUpdate advances timed states, and OnAnimationCallback reacts to animation events: the
 * server picks jump targets, reserves spell ID ranges from ISpellInstance.iIDPool and mirrors each
 * decision to clients through numbered SendClientInstruction calls that InstructionsFromServer
 * replays. Defeat leaves the statue Incapacitated rather than removed, where three spaced hits
 * break it for good and Revive restores it. A monkey carrier can flag, lift and throw it along a
 * ballistic arc whose landing may release reserved shockwaves.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SoG;

namespace Behaviours
{
        /// <summary>
        /// Behaviour attached to one Enemy (xOwner); CanBePickedUp lets a MonkeyAI carrier query
        /// and drive it through the Monkey_* methods.
        /// </summary>
        public class BasicStatueAI : EnemyBehaviour, CanBePickedUp
        {
            /// <summary>
            /// States that OnUpdate and OnAnimationCallback branch on; a state with no OnUpdate
            /// branch only advances the shared counters each frame, and the numeric values travel
            /// over the network as ints in SendAction.
            /// </summary>
            public enum Action
            {
                Sleeping = 0,
                Sleeping_WaitingForProximity,   // wake up when proxima
                Sleeping_WakeUpSoon,            // wake up after a delay
                Chillin,
                Walkin,
                JumpPrepare,
                JumpTraveling,
                JumpWaitForAttack,
                JumpAttack,
                SuperJumpPrepare,
                SuperJumpTraveling,
                SuperJumpWaitForAttack,
                SuperJumpAttack,
                TakingDamage,
                SpecialAttack,
                Dead,
                Reviving,
                Reviving_GO,
                Incapacitated,
                MonkeyPickup_Waiting,
                MonkeyPickup_Idle,
                MonkeyPickup_Thrown,
            }
            /// <summary>
            /// Frame timer shared by every state: incremented once per OnUpdate, reset to 0 on most
            /// transitions, and set negative to delay (WakeUpSoon, the "Wait" sub-action). While
            /// Incapacitated it also measures the spacing between counted hits, and a
            /// perfect-guarded hit pushes it back 60 frames.
            /// </summary>
            private int iCounter;
            /// <summary>
            /// Decremented on every update that gets past the Reviving, Incapacitated and
            /// Sleeping_WakeUpSoon early returns.
            /// </summary>
            private int iNextHardUpdate;
            /// <summary>
            /// Ground shadow created in OnCreation; its alpha is 0 while grounded and 1 in the air,
            /// and its scale shrinks with the render height during jumps and throws.
            /// </summary>
            public SoG.StaticRenderComponent xShadow;
            /// <summary>
            /// Search radius for targets; the constructor overwrites this initial value with 300,
            /// or 1000 in RogueLike.
            /// </summary>
            public float fAggroDistance = 200f;
            private Item xTargetItem;
            /// <summary>
            /// When true, OnUpdate stops right after advancing its counters, so no behaviour runs.
            /// </summary>
            private bool bGonnaDie;
            /// <summary>
            /// Reused for two purposes: during jumps it holds the unit direction to the landing
            /// point, read by animation event 1 to choose facing; during a throw it holds the fixed
            /// per-frame displacement toward v2ThrowTarget.
            /// </summary>
            private Vector2 v2RandMoveDir = Vector2.Zero;
            private int iCurrentSpeed;
            /// <summary>
            /// Jump and super-jump travel add (v2JumpTarget - v2JumpOrigin) / 24 each frame for 24
            /// frames, so the body ends exactly on the target; origin (0,0) and target (48,24) give
            /// steps of (2,1).
            /// </summary>
            private Vector2 v2JumpOrigin;
            private Vector2 v2JumpTarget;
            /// <summary>
            /// Counts frames past the early-return states of OnUpdate.
            /// </summary>
            private int iExistCounter;
            private int iLastSuperJumpAt;
            /// <summary>
            /// Counted hits taken while Incapacitated; the third calls Break, and Revive resets it
            /// to 0.
            /// </summary>
            private int iTimesHitSinceDeath;
            /// <summary>
            /// Frames of horizontal jitter left after a counted hit; OnUpdate counts it down from 8
            /// while Incapacitated.
            /// </summary>
            private int iAfterDeathShakeCounter;


            #region Status + Animations
            /// <summary>
            /// Jumps started so far; elite statues use its value modulo 3 to choose between a quick
            /// jump and a long pause, and, on higher difficulty, to arm shockwaves.
            /// </summary>
            public int iNumberOfJumps;
            /// <summary>
            /// First of ten spell IDs reserved when a cracking jump is prepared; the landing code
            /// post-increments it once per crack it spawns.
            /// </summary>
            public ushort iCrackSpellID;
            /// <summary>
            /// Seed chosen on the server and sent with instruction 11 so every machine derives the
            /// same crack angles.
            /// </summary>
            public int iCrackRandom;
            /// <summary>
            /// Cracks spawn on landing only when this, bIsElite and a crack ID other than
            /// ushort.MaxValue all hold.
            /// </summary>
            public bool bUseCrack;
            /// <summary>
            /// Collider layer bits applied on Incapacitate; 0 keeps the current layer.
            /// </summary>
            public int ibitColliderLayerChangeAtDeath;
            /// <summary>
            /// The constructor sets Sleeping, so this initial Chillin value is replaced before the
            /// first update.
            /// </summary>
            public Action enCurrentAction = Action.Chillin;     
            /// <summary>
            /// Only "Wait" is tested: OnUpdate holds the current state until iCounter climbs back
            /// to 0. ChangeAction clears it.
            /// </summary>
            public string sSubAction = "";
            /// <summary>
            /// Minimum iCounter, in frames since Incapacitate or the last counted hit, before
            /// another hit counts toward breaking.
            /// </summary>
            public int iCrackCooldown = 12;

            #endregion

            #region Monkey Variables
            /// <summary>
            /// Carrier recorded by Monkey_FlagForPickup.
            /// </summary>
            public MonkeyAI xMonkeyForThrow;        
            public Vector2 v2FallDownAt = Vector2.Zero;
            /// <summary>
            /// Throw destination; Monkey_Throw derives the per-frame horizontal step toward it.
            /// </summary>
            public Vector2 v2ThrowTarget = Vector2.Zero;         
            /// <summary>
            /// Vertical start speed of a throw in render pixels per frame, negative meaning upward;
            /// Monkey_Throw sets it to -4.5 before each throw.
            /// </summary>
            private float fThrowStartVelocity = -6f;
            /// <summary>
            /// Gravity added to fYVelocity every thrown frame; Monkey_Throw sets it to 0.09.
            /// </summary>
            private float fVelocityDerivate = (0.02f+0.09f);
            /// <summary>
            /// Current vertical speed of the throw, added to the render offset Y every frame until
            /// the offset reaches 0.
            /// </summary>
            public float fYVelocity;

            #endregion
            #region Shockwave Variables
            /// <summary>
            /// First ID of a consecutive block reserved from ISpellInstance.iIDPool;
            /// CreateShockwaves uses IDs start to start+count-1.
            /// </summary>
            public ushort iShockWaveSpellIDStart;
            /// <summary>
            /// Number of shockwaves waiting for the next landing; each landing that releases them
            /// resets it to 0, so they fire only once.
            /// </summary>
            public int iAmountOfShockWavesOnLanding; 

            #endregion

            /// <summary>
            /// Starts asleep, untargetable and under UltimateGuard until a wake-up path clears
            /// them; the aggro radius is 300, widened to 1000 in RogueLike.
            /// </summary>
            public BasicStatueAI(Enemy xEnemy)
            {                  
                enCurrentAction = Action.Sleeping;
                xOwner = xEnemy;

                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xBaseStats.bUltimateGuard = true;

                fAggroDistance = 300f;
                if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    fAggroDistance = 1000;
                }
            }
            /// <summary>
            /// Widens the search radius to 1000 for later target searches in Chillin and the
            /// proximity check.
            /// </summary>
            public override void MakeAgressive()
            {
                fAggroDistance = 1000;
            }
            /// <summary>
            /// Locks straight onto the taunter, so the Chillin branch skips its own search while
            /// the lock is set.
            /// </summary>
            public override void OnTaunted(WorldActor xTauntSource)
            {
                base.OnTaunted(xTauntSource);
                xPlayerLockedOnto = xTauntSource;
            }

            /// <summary>
            /// Registers the shadow on shadow layer 60 and hides it until a jump or throw sets its
            /// alpha.
            /// </summary>
            public override void OnCreation()
            {
                xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), xOwner.xTransform);
                Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
                xShadow.fAlpha = 0;
            }

            /// <summary>
            /// Pickup is allowed only while idle in Chillin, so sleeping, jumping, carried or
            /// incapacitated statues refuse.
            /// </summary>
            public bool CanBePickedUp()
            {
                return enCurrentAction == Action.Chillin;
            }
            /// <summary>
            /// Moving to MonkeyPickup_Waiting makes CanBePickedUp return false for any other
            /// carrier, and OnUpdate has no branch for this state, so the statue stands still until
            /// Monkey_Pickup or MonkeyToPickupDied.
            /// </summary>
            public void Monkey_FlagForPickup(MonkeyAI xCarrier)
            {
                xMonkeyForThrow = xCarrier;

                enCurrentAction = Action.MonkeyPickup_Waiting;
            }
            /// <summary>
            /// While carried, every collider is off and the statue cannot be targeted or damaged;
            /// the thrown landing in OnUpdate or MonkeyToPickupDied turns these back on.
            /// </summary>
            public void Monkey_Pickup()
            {
                enCurrentAction = Action.MonkeyPickup_Idle;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xBaseStats.bUltimateGuard = true;
            }

            /// <summary>
            /// Launches the throw from a 30 px raised render offset. With start speed -4.5 and
            /// gravity 0.09 the body rises for about 50 frames to roughly 140 px up, then falls
            /// with the extra 0.15 per frame for about 34 more, so it lands near frame 84. That is
            /// why the horizontal step is distance/84: a target 168 px away moves 2 px per frame.
            /// </summary>
            public void Monkey_Throw(Vector2 v2TargetPos)
            {
                fThrowStartVelocity = -4.5f;
                fVelocityDerivate = (0.02f + 0.07f);
                fYVelocity = fThrowStartVelocity;
                xOwner.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -30);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 4 : 5));
                enCurrentAction = Action.MonkeyPickup_Thrown;

                v2ThrowTarget = v2TargetPos;

                v2RandMoveDir = Utility.Normalize(v2ThrowTarget - xOwner.xTransform.v2Pos);
                v2RandMoveDir = v2RandMoveDir * Vector2.Distance(v2ThrowTarget, xOwner.xTransform.v2Pos) / 84;

                // Restart the timer so the landing sound at frame 72 and the ghost-image cadence
                // count from the throw.
                iCounter = 0;

                xShadow.fAlpha = 1;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Only the server reserves the shockwave IDs, 4 or 8 on higher difficulty, and
                    // sends them with instruction 10 so clients spawn the same spells on landing.
                    if(bIsElite)
                    {
                        iAmountOfShockWavesOnLanding = 4;
                        if (CAS.DifficultySetting > 0) iAmountOfShockWavesOnLanding = 8; 

                        iShockWaveSpellIDStart = ISpellInstance.iIDPool;
                        ISpellInstance.iIDPool += (ushort)iAmountOfShockWavesOnLanding;

                        SendClientInstruction(10, new float[] { iShockWaveSpellIDStart, iAmountOfShockWavesOnLanding });
                    }
                }

            }
            /// <summary>
            /// Returns to Chillin only if the pickup had not started yet; in every case it restores
            /// colliders, targetability and damage so the statue is not left untouchable.
            /// </summary>
            public void MonkeyToPickupDied()
            {
                if (enCurrentAction == Action.MonkeyPickup_Waiting)
                {
                    enCurrentAction = Action.Chillin;
                }

                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = false;
                xOwner.xBaseStats.bUltimateGuard = false;
            }


            #region Status Managing

            /// <summary>
            /// Replaces the default enemy death with Kill, so the statue normally stays in the
            /// world as an Incapacitated shell.
            /// </summary>
            public override void OnDeathOverride(AttackPhase xKillingAP)
            {
                Kill();
            }
            /// <summary>
            /// Turns the statue into a grounded, untargetable, defeated shell: the broken-pose
            /// animation (16/17), non-flying colliders, render height cleared and chill removed.
            /// Resetting iCounter to 0 makes the first hit wait iCrackCooldown frames, and network
            /// position sync is switched back on.
            /// </summary>
            public void Incapacitate()
            {
                if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(16);
                else xOwner.xRenderComponent.SwitchAnimation(17);

                enCurrentAction = Action.Incapacitated;
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;

                if(ibitColliderLayerChangeAtDeath != 0)
                {
                    xOwner.xCollisionComponent.ChangeColliderLayer(ibitColliderLayerChangeAtDeath);
                }

                xOwner.xBaseStats.UnlistStatusEffect(BaseStats.StatusEffectSource.Chilled);
                xOwner.xBaseStats.bUntargetable = true;
                xOwner.bSyncNetworkPosition = true;
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bDefeated = true;
                iCounter = 0;
                xOwner.xBaseStats.bDamageImmune_ForwardOnHit = true;
            }
            /// <summary>
            /// In the RogueLike New Arcadia zone the statue explodes and is destroyed outright;
            /// everywhere else it is incapacitated. Only the server sends instruction 0, whose
            /// client handler calls Kill again, so each client incapacitates locally without
            /// sending anything further.
            /// </summary>
            public void Kill()
            {
                if(CAS.GameMode == StateMaster.GameModes.RogueLike && Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xOwner.bToBeDestroyed = true;
                    return;
                }
                Incapacitate();

                if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server) SendClientInstruction(0);
            }
            /// <summary>
            /// Scales max HP by 0.6 + 0.4 per player and refills HP: one player keeps 100%, three
            /// players turn 100 HP into 180.
            /// </summary>
            public override void ScaleForMultiplayer(int iNumberOfPlayers)
            {
                xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iBaseMaxHP * (0.6f + 0.4f * iNumberOfPlayers));
                xOwner.xBaseStats.iHP = xOwner.xBaseStats.iBaseMaxHP;
            }
            /// <summary>
            /// Clearing the sub-action keeps a stale "Wait" from freezing the new state.
            /// </summary>
            private void ChangeAction(Action enChangeTo)
            {
                enCurrentAction = enChangeTo;
                sSubAction = "";
            }
            /// <summary>
            /// Server only. Writes message type 1 as byte, int action, string sub-action, bool;
            /// OnAdvancedNetworkMessage reads the fields in this same order, so both must change
            /// together.
            /// </summary>
            private void SendAction(bool bResetCounter)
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

            #endregion

            #region Wake Up / Broken Status / Incapacitated / Reviving

            /// <summary>
            /// Hides the HP bar and zeroes HP; because the bar is then unregistered, a later
            /// wake-up re-registers it and refills HP to max.
            /// </summary>
            public void SpawnAsInactive()
            {
                xOwner.rcRegularHPRenderComponent.Unregister();
                xOwner.xBaseStats.iHP = 0;
            }
            /// <summary>
            /// A negative timer acts as the delay: WakeUpSoon(60) gives iCounter = -60, and
            /// OnUpdate wakes the statue on the server once the count reaches 0, 60 frames later.
            /// </summary>
            public void WakeUpSoon(int iTime)
            {
                iCounter = -iTime;
                enCurrentAction = Action.Sleeping_WakeUpSoon;
            }
            /// <summary>
            /// Plays the wake animation by facing and enables combat colliders, but leaves
            /// enCurrentAction unchanged; the move to Chillin and the clearing of untargetable and
            /// guard happen in OnAnimationCallback when an event with first value 0 arrives.
            /// Instruction 12 repeats this on clients.
            /// </summary>
            public void WakeUp()
            {
                if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(0);
                else xOwner.xRenderComponent.SwitchAnimation(1);

                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                if (!xOwner.rcRegularHPRenderComponent.bRegistered)
                {
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xOwner.rcRegularHPRenderComponent);
                    xOwner.rcRegularHPRenderComponent.iAmountOfPixelsRendered = 1;
                    xOwner.rcRegularHPRenderComponent.fAlpha = 0;
                    xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                }

                SendClientInstruction(12);
            }
            /// <summary>
            /// Variant used by Revive from Incapacitated: plays the wake animation, keeps
            /// UltimateGuard on and clears any horizontal jitter; HP refills only if the bar had
            /// been unregistered.
            /// </summary>
            public void WakeupRevive()
            {
                if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(0);
                else xOwner.xRenderComponent.SwitchAnimation(1);

                xOwner.xBaseStats.bUltimateGuard = true;

                xOwner.xRenderComponent.v2OffsetRenderPos.X = 0;
                if (!xOwner.rcRegularHPRenderComponent.bRegistered)
                {
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xOwner.rcRegularHPRenderComponent);
                    xOwner.rcRegularHPRenderComponent.iAmountOfPixelsRendered = 1;
                    xOwner.rcRegularHPRenderComponent.fAlpha = 0;
                    xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                }
            }
            /// <summary>
            /// Restores a defeated statue. If it drops loot, the experience flag is reset so the
            /// next defeat can award it again. An Incapacitated statue goes through WakeupRevive;
            /// any other state shakes in Reviving for 40 frames first. Instruction 9 makes each
            /// client run the same revive.
            /// </summary>
            public void Revive()
            {
                if (xOwner.bDropsAnyLoot) xOwner.bExpAwarded = false;
                xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                // Keeps the local player's last-hit HP readout in line with the refill.
                if (CAS.LocalPlayer.xGUIStuff.xLastMonsterHit.xEnemy == xOwner) CAS.LocalPlayer.xGUIStuff.xLastMonsterHit.fHPPercent = 1;

                if(enCurrentAction == Action.Incapacitated)
                {
                    WakeupRevive();
                }
                else
                {
                    enCurrentAction = Action.Reviving;
                    iCounter = 0;
                }

                if (!xOwner.rcRegularHPRenderComponent.bRegistered)
                {
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xOwner.rcRegularHPRenderComponent);
                    xOwner.rcRegularHPRenderComponent.iAmountOfPixelsRendered = 1;
                    xOwner.rcRegularHPRenderComponent.fAlpha = 0;
                    xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                }
                iTimesHitSinceDeath = 0;
                xOwner.xBaseStats.bDamageImmune_ForwardOnHit = false;
                xOwner.bDefeated = false;
                SendClientInstruction(9);
            }
            /// <summary>
            /// Permanent destruction: plays the break animation (100/101), clears effects, disables
            /// every collider, hides the HP bar and enters Dead. Instruction 8 is sent unless the
            /// statue was still Sleeping; the sound is skipped while zoning.
            /// </summary>
            public void Break(bool bWithDrops = true)
            {
                if(enCurrentAction != Action.Sleeping) SendClientInstruction(8);

                if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(100);
                else xOwner.xRenderComponent.SwitchAnimation(101);
                if (!Program.game.xLevelMaster.xZoningHelper.IsZoning) Program.game.xSoundSystem.PlayCue("AncientStatue_Death", xOwner.xTransform);
                xOwner.xBaseStats.ClearEffects();
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.bDefeated = true;
                xOwner.rcRegularHPRenderComponent.iAmountOfPixelsRendered = 0;
                enCurrentAction = Action.Dead;

                // Callers can pass false to break the statue without dropping loot.
                if(bWithDrops)Program.game._Enemy_DropLoot(xOwner);
                if (bIsElite) Program.game._Enemy_UnDoElite(xOwner);
            }
            /// <summary>
            /// Spawns 12 small dust clouds at random offsets around the statue, each drifting
            /// outward at 0.7 to 1.5 times its direction, with an integer argument between 40 and
            /// 44, a 1.3x animation speed and a rotation drift in [-0.25, 0.25). Every draw comes
            /// from the visual random sources, never from CAS.RandomInLogic.
            /// </summary>
            public void LandingParticles()
            {
                for (int i = 0; i < 12; i++)
                {
                    Vector2 v2Pos = xOwner.xTransform.v2Pos;
                    v2Pos += Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                    var rand = Program.GetTheGame().randomInVisual;
                    rand.NextDouble();

                    Vector2 v2_2 = Utility.Normalize(v2Pos - xOwner.xTransform.v2Pos);
                    float bRotate = (float)rand.NextDouble();

                    IEffect _Temp = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                   SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2_2 * (float)(0.7f + 0.8f * CAS.RandomInVisual.NextDouble()), 40 + (int)(5 * (float)bRotate), 10, 0.93f,
                   RenderMaster.SubRenderLayer.Unregistered));
                    (((_Effect_MovingAnimated)(_Temp)).xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                    ((_Effect_MovingAnimated)(_Temp)).fRotationMod = (float)rand.NextDouble() * 0.5f - 0.25f;
                    ((_Effect_MovingAnimated)(_Temp)).xRenderComponent.fScale = 1.3f;
                }
            }

            #endregion

            /// <summary>
            /// Called when the statue's own attack connects. An unshielded hit spawns an impact
            /// effect attached to the victim, raised by the statue's virtual height and 10 px; a
            /// shielded hit by a defender with a perfect-guard bonus subtracts 60 from iCounter,
            /// delaying the statue's next move by 60 frames.
            /// </summary>
            public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
            {
                if (!xAtColData.bShielded)
                {
                    if (Program.game.bEffectsOn)
                    {
                        IEffect _Temp = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        _Temp.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        _Temp.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                        _Temp.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                    }
                }
                else
                {
                    if (xBaseStats.iPerfectGuardBonus > 0) iCounter -= 60;
                }
            }
            /// <summary>
            /// Type 0 replaces the locked target; if the target cannot be resolved, the statue
            /// drops back to Chillin with a fresh timer. Type 1 mirrors SendAction field by field.
            /// </summary>
            public override void OnAdvancedNetworkMessage(InMessage msg)
            {
                byte iMsgType = msg.ReadByte();
                if (iMsgType == 0)
                {
                    xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                    if (xPlayerLockedOnto == null)
                    {
                        ChangeAction(Action.Chillin);
                        iCounter = 0;
                    }
                }
                else if (iMsgType == 1)
                {
                    var newAction = (Action)msg.ReadInt32();
                    ChangeAction(newAction);
                    // ChangeAction has just cleared the sub-action; it is replaced here by the
                    // server's value.
                    sSubAction = msg.ReadString();
                    if (msg.ReadBoolean()) iCounter = 0;
                }
            }
            /// <summary>
            /// A hit counts only while Incapacitated, at least iCrackCooldown frames (12 by
            /// default) after the previous counted hit or the incapacitation, and while the active
            /// animation index is below 16. The third counted hit breaks the statue; the others
            /// start an 8-frame shake and send instruction 7. The base handler runs for every hit.
            /// </summary>
            public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
            {
                if (enCurrentAction == Action.Incapacitated && iCounter >= iCrackCooldown && xOwner.xRenderComponent.iActiveAnimation < 16)
                {
                    iCounter = 0;
                    iTimesHitSinceDeath++;
                    if (iTimesHitSinceDeath == 3)
                    {
                        Break();
                    }
                    else
                    {
                        SendClientInstruction(7);
                        iAfterDeathShakeCounter = 8;
                    }
                }

                base.OnHitByAttack(xAtColData, xAtPhase);
            }

            /// <summary>
            /// Spawns iAmountMos linear shockwaves from the statue with IDs iSpellIDStart + i, so
            /// the caller must have reserved that many consecutive IDs. Index 0 goes (0,-1), 1
            /// right, 2 (0,1), 3 left, 4 to 6 along normalized diagonals, and every index from 7 up
            /// along (-1,-1) normalized; a count of 4 gives the four axes and 8 adds the diagonals.
            /// </summary>
            public void CreateShockwaves(ushort iSpellIDStart, int iAmountMos, bool bUseClientDelay = true)
            {
                for (int i = 0; i < iAmountMos; ++i)
                {
                    // Speed 3, or 4 on any difficulty above 0.
                    float fSpeed = 3 + (CAS.DifficultySetting > 0 ? 1 : 0);
                    Vector2 v2ShockDirection = new Vector2(-1, 0);
                    if (i == 0)
                    {
                        v2ShockDirection = new Vector2(0, -1);
                    }
                    else if (i == 1)
                    {
                        v2ShockDirection = new Vector2(1, 0);
                    }
                    else if (i == 2)
                    {
                        v2ShockDirection = new Vector2(0, 1);
                    }
                    else if (i == 3)
                    {
                        v2ShockDirection = new Vector2(-1, 0);
                    }
                    else if (i == 4)
                    {
                        v2ShockDirection = Utility.Normalize(new Vector2(0.5f, 0.5f));
                    }
                    else if (i == 5)
                    {
                        v2ShockDirection = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                    }
                    else if (i == 6)
                    {
                        v2ShockDirection = Utility.Normalize(new Vector2(0.5f, -0.5f));
                    }
                    else
                    {
                        v2ShockDirection = Utility.Normalize(new Vector2(-0.5f, -0.5f));
                    }

                    _EnemySpells_LinearShockwave xShock;
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xShock = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + i), 
                                SpellCodex.SpellTypes._EnemySpells_LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, fSpeed, v2ShockDirection.X, v2ShockDirection.Y);
                    }
                    else
                    {
                        xShock = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + i), SpellCodex.SpellTypes._EnemySpells_LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false,
                                                                       fSpeed, v2ShockDirection.X, v2ShockDirection.Y);
                    }

                    // On clients the shockwave is advanced by 80% of the measured delay to make up
                    // lag; the landing paths pass false to skip this.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (bUseClientDelay)
                        {
                            xShock.iClientCompensationFrames = (int)(CAS.ClientDelayInFrames * 0.8f);
                        }
                    }
                    xShock.bSendNetworkUpdates = false;

                    // Shockwaves share the statue's collider layer, hit players and neutrals, and
                    // deal base ATK at 1.5x with knockback 30.
                    xShock.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    xShock.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    xShock.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                    xShock.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
                    xShock.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
                    xShock.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                    xShock.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                    xShock.xAttackPhasePlayer.xStats.fKnockBack = 30f;
                    xShock.v2Direction = v2ShockDirection;
                    xShock.fVelocity = fSpeed;
                }
            }


            /// <summary>
            /// Client side of SendClientInstruction: each ID matches one server call in this class,
            /// and afParams carries the floats sent with it.
            /// </summary>
            public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
            {
                // 0 mirrors Kill.
                if (byInstructionID == 0)
                {
                    Kill();
                }
                else if (byInstructionID == 1)
                {
                    // 1 is the super-jump landing: shake, restore colliders, and spawn the
                    // shockwaves with the server's first ID (afParams[0]) and count (afParams[1]).
                    Program.game.xCamera.SetShake(50);
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                    CreateShockwaves((ushort)afParams[0], (int)afParams[1]);
                }
                else if (byInstructionID == 2)
                {
                    // 2 switches to animation 10.
                    xOwner.xRenderComponent.SwitchAnimation(10);
                }
                else if (byInstructionID == 3)
                {
                    // 3 mirrors the jump lift-off of animation event 2 phase 0, using the server's
                    // target from afParams. The client stops following the server's position and
                    // animation so it can fly the arc locally, starting from its own current
                    // position.
                    enCurrentAction = Action.JumpTraveling;
                    iCounter = 0;
                    xOwner.bSyncAnimationWithServer = false;
                    xOwner.bSyncNetworkPosition = false;
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Flying);
                    xShadow.fAlpha = 1;

                    if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(4);
                    else xOwner.xRenderComponent.SwitchAnimation(5);

                    v2JumpOrigin = xOwner.xTransform.v2Pos;
                    v2JumpTarget = new Vector2(afParams[0], afParams[1]);
                    v2RandMoveDir = Utility.Normalize(v2JumpTarget - xOwner.xTransform.v2Pos);

                    // Catch-up frames for OnClientUpdate: 90% of the client delay, capped at 8; a
                    // 6-frame delay gives 5.
                    iClientDelayToCover = (int)Math.Min(CAS.ClientDelayInFrames * 0.9f, 8);
                }
                else if (byInstructionID == 4)
                {
                    // 4 puts the colliders back on the ground after a landing.
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
                }
                else if (byInstructionID == 5)
                {
                    // 5 mirrors the super-jump lift-off with the server's target, using the same
                    // catch-up rule as instruction 3.
                    enCurrentAction = Action.SuperJumpTraveling;
                    iCounter = 0;
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Flying);
                    xShadow.fAlpha = 1;

                    xOwner.xRenderComponent.SwitchAnimation(7);

                    v2JumpOrigin = xOwner.xTransform.v2Pos;
                    v2JumpTarget = new Vector2(afParams[0], afParams[1]);
                    v2RandMoveDir = Utility.Normalize(v2JumpTarget - xOwner.xTransform.v2Pos);

                    iClientDelayToCover = (int)Math.Min(CAS.ClientDelayInFrames * 0.9f, 8);
                }
                else if (byInstructionID == 6)
                {
                    // 6 plays the jump-prepare animation by facing.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 2 : 3));
                }
                else if (byInstructionID == 7)
                {
                    // 7 starts the 8-frame hit shake on an incapacitated statue.
                    iAfterDeathShakeCounter = 8;
                }
                else if(byInstructionID == 8)
                {
                    // 8 mirrors Break, 9 mirrors Revive.
                    Break();
                }
                else if(byInstructionID == 9)
                {
                    Revive();
                }
                else if (byInstructionID == 10)
                {
                    // 10 receives the reserved shockwave ID block and count for the next landing.
                    iShockWaveSpellIDStart = (ushort)afParams[0];
                    iAmountOfShockWavesOnLanding = (int)afParams[1];     
                }
                else if (byInstructionID == 11)
                {
                    // 11 receives the crack ID block start and the crack seed.
                    iCrackSpellID = (ushort)afParams[0];
                    iCrackRandom = (int)afParams[1];
                }
                else if(byInstructionID == 12)
                {
                    // 12 mirrors WakeUp.
                    WakeUp();
                }
            }
            /// <summary>
            /// Handles events placed in the statue's animations: the first value picks the event
            /// kind and the second the phase. Nothing runs while the statue is thrown, because the
            /// throw lands itself in OnUpdate.
            /// </summary>
            public override void OnAnimationCallback(AnimationInstruction xIns)
            {
                if (enCurrentAction == Action.MonkeyPickup_Thrown) return;

                // Difficulty scale for jump reach: difficulty + 1, plus 3 for elites (OnUpdate
                // uses +4 for its own timing).
                int iDifficultyPlusOne = CAS.DifficultySetting + 1;
                if (bIsElite) iDifficultyPlusOne += 3;

                float fPlayerDistance;
                if (xIns.xEvent.afAlterableValues[0] == 0)
                {
                    // Event 0 ends waking: the statue becomes Chillin with a fresh timer and
                    // becomes targetable; UltimateGuard stays on for the dojo version.
                    ChangeAction(Action.Chillin);
                    iCounter = 0;

                    xOwner.xBaseStats.bUntargetable = false;
                    if(!this.bDojoVersion) xOwner.xBaseStats.bUltimateGuard = false;

                    if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(10);
                    else xOwner.xRenderComponent.SwitchAnimation(11);
                }
                else if (xIns.xEvent.afAlterableValues[0] == 1)
                {
                    // Event 1 adjusts facing to the jump direction: heading left (negative X)
                    // while facing direction 1 switches to 12, otherwise facing direction 3
                    // switches to 13.
                    if(v2RandMoveDir.X < 0)
                    {
                        if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(12);
                    }
                    else
                    {
                        if (xOwner.byAnimationDirection == 3) xOwner.xRenderComponent.SwitchAnimation(13);
                    }
                }

                else if (xIns.xEvent.afAlterableValues[0] == 2)
                {
                    if (xIns.xEvent.afAlterableValues[1] == 0)
                    {
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;
                        //logic
                        float fMaxLength = 50 + iDifficultyPlusOne*15;
                        // Event 2 phase 0, server only: lift-off. Reach is 50 + 15 per difficulty
                        // step, so 65 at difficulty 0 for a normal statue and 110 for an elite.
                        enCurrentAction = Action.JumpTraveling;
                        iCounter = 0;
                        xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.Flying);

                        if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(4);
                        else xOwner.xRenderComponent.SwitchAnimation(5);

                        xShadow.fAlpha = 1;

                        v2JumpOrigin = xOwner.xTransform.v2Pos;
                        // Without a target the statue hops to a random spot at most 25 px per axis
                        // away.
                        if (xPlayerLockedOnto == null) v2JumpTarget = xOwner.xTransform.v2Pos + new Vector2(25, 25) * Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        else
                        {
                            // The target's predicted position is used; if it is beyond reach, the
                            // landing point is clamped along that direction, so a target 200 px
                            // away with 65 px reach gives a 65 px jump toward it.
                            fPlayerDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                            if (fPlayerDistance > fMaxLength)
                            {
                                Vector2 v2Direction2 = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                v2JumpTarget = v2JumpOrigin + v2Direction2 * fMaxLength;
                            }
                            else
                            {
                                v2JumpTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                            }
                        }
                        v2RandMoveDir = Utility.Normalize(v2JumpTarget - xOwner.xTransform.v2Pos);

                        // Clients receive the absolute landing point and compute their own step
                        // from their local start position.
                        SendClientInstruction(3, v2JumpTarget.X, v2JumpTarget.Y);
                    }
                    else if(xIns.xEvent.afAlterableValues[1] == 2)
                    {//landing
                        // Event 2 phase 2 is the landing. The effects below run on every machine,
                        // so cracks and shockwaves must come from state already shared by the
                        // server.
                        xShadow.fAlpha = 0;

                        // Cracks take precedence over shockwaves. Each of the 6 (or 9) cracks gets
                        // its own sector of 2π/count (60° or 40°) and a seeded offset inside it,
                        // so crack i lies between i and i+1 sectors. Every machine reseeds from
                        // iCrackRandom, so the angles and the Random handed to each crack match
                        // everywhere. At most 9 of the 10 reserved IDs are used.
                        if (bUseCrack && bIsElite && iCrackSpellID != ushort.MaxValue)
                        {
                            Program.game.xCamera.SetShake(25);
                            var theRand = new Random(iCrackRandom);
                            int iCracks = 6;
                            if (CAS.DifficultySetting > 0) iCracks = 9;
                            float fSinTime = (float)((2 * Math.PI) / iCracks);
                            for (int i = 0; i <iCracks; ++i)
                            {
                                var ran = new Random(theRand.Next(100000));

                                float fAngle = fSinTime * i + (float)ran.NextDouble()*fSinTime;
                                Vector2 v2Angle = Utility.RadiansToVector2(fAngle);
                                _EnemySpells_CrackAndExplode xCrack = (_EnemySpells_CrackAndExplode)Program.game._EntityMaster_AddSpellInstance(iCrackSpellID++,
                                    SpellCodex.SpellTypes._EnemySpells_CrackAndExplode, xOwner, xOwner.xTransform.v2Pos + v2Angle*10, false);

                                xCrack.v2OriginPos = xCrack.xTransform.v2Pos;
                                xCrack.v2ApproximateDirection = v2Angle;
                                xCrack.ibitColliderLayer = xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                                xCrack.iExplodeAt = CAS.DifficultySetting > 0 ? 30 : 40;
                                xCrack.iMaxLength = 50;

                                xCrack.ran = ran;
                            }
                        }

                        else if (iAmountOfShockWavesOnLanding > 0)
                        {
                            
                            // Shockwaves armed at jump start fire here and are then cleared so the
                            // next landing is plain.
                            Program.game.xCamera.SetShake(25);
                            CreateShockwaves(iShockWaveSpellIDStart, iAmountOfShockWavesOnLanding, false);
                            iAmountOfShockWavesOnLanding = 0;
                        }
                        else Program.game.xCamera.SetShake(15);

                        // Only the server grounds the colliders, tells clients with instruction 4,
                        // and picks a new target: the closest within 300, overridden by a taunter
                        // within 300. A null result lets Chillin search again with fAggroDistance.
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;

                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
                        SendClientInstruction(4);

                        //scan for new target
                        xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, 300, out fPlayerDistance);

                        if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 300)
                            xPlayerLockedOnto = xTauntSource;
                    }
                }

                else if (xIns.xEvent.afAlterableValues[0] == 3)
                {
                    // Event 3 is the revive sequence: phase 0 turns collisions and UltimateGuard
                    // back on, and phase 1 ends it in Chillin, undefeated and targetable, with the
                    // guard kept only for the dojo version.
                    if (xIns.xEvent.afAlterableValues[1] == 0)
                    {
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xOwner.xBaseStats.bUltimateGuard = true;
                    }
                    else if (xIns.xEvent.afAlterableValues[1] == 1)
                    {
                        xOwner.bDefeated = false;
                        if (!this.bDojoVersion)  xOwner.xBaseStats.bUltimateGuard = false;
                        enCurrentAction = Action.Chillin;
                        xOwner.xBaseStats.bUntargetable = false;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 10)
                {
                    // Event 10 is the super jump, decided on the server only; clients follow
                    // through instructions 5 and 1.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;
                    if (xIns.xEvent.afAlterableValues[1] == 0)
                    {
                        //logic
                        float fMaxLength = 70 + iDifficultyPlusOne * 20;
                        // Reach is 70 + 20 per difficulty step (90 at difficulty 0 for a normal
                        // statue). Every collider is off during the flight, and target selection
                        // uses the same rules as the normal jump.
                        enCurrentAction = Action.SuperJumpTraveling;
                        iCounter = 0;
                        xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                        xOwner.xRenderComponent.SwitchAnimation(7);

                        v2JumpOrigin = xOwner.xTransform.v2Pos;
                        if (xPlayerLockedOnto == null) v2JumpTarget = xOwner.xTransform.v2Pos + new Vector2(25, 25) * Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        else
                        {
                            fPlayerDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                            if (fPlayerDistance > fMaxLength)
                            {
                                Vector2 v2Direction2 = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                v2JumpTarget = v2JumpOrigin + v2Direction2 * fMaxLength;
                            }
                            else
                            {
                                v2JumpTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                            }
                        }

                        SendClientInstruction(5, v2JumpTarget.X, v2JumpTarget.Y);
                    }
                    else if (xIns.xEvent.afAlterableValues[1] == 1)
                    {//landing preparation
                        // Phase 1 moves to the wait-for-attack step only if the flight is still
                        // under way.
                        if (enCurrentAction == Action.SuperJumpTraveling)
                        {
                            enCurrentAction = Action.SuperJumpWaitForAttack;
                            iCounter = 0;
                        }
                    }
                    else if (xIns.xEvent.afAlterableValues[1] == 2)
                    {//landing
                        // Phase 2 landing: the server spawns 8 shockwaves starting at the current
                        // pool value and sends the same start and count with instruction 1. It
                        // then advances the pool by 8, or by 10 above difficulty 0.
                        Program.game.xCamera.SetShake(15);
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                        CreateShockwaves(ISpellInstance.iIDPool, 8);
                        this.SendClientInstruction(1, ISpellInstance.iIDPool, 8);
                        if (CAS.DifficultySetting == 0)
                        {
                            ISpellInstance.iIDPool += 8;
                        }
                        else
                        {
                            ISpellInstance.iIDPool += 10;
                        }
                        // Retarget the closest player within 300, with a nearby taunter taking
                        // priority.
                        xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, 300, out float fAng);

                        if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 300)
                            xPlayerLockedOnto = xTauntSource;
                    }
                }

                else if (xIns.xEvent.afAlterableValues[0] == 20)
                {
                    // Event 20 is the landing thud: dust ring and sound.
                    LandingParticles();
                    Program.game.xSoundSystem.PlayCue("AncientStatue_LandThud", xOwner.xTransform);
                }
            }
            
            /// <summary>
            /// Clients run the same OnUpdate; server-only decisions inside it are gated by
            /// NetworkRole checks, and the catch-up below replays frames a client missed.
            /// </summary>
            public override void OnClientUpdate()
            {
                OnUpdate();

                // Extra updates replay frames lost to network delay, one per call, until
                // iClientDelayToCover runs out. bInCatchUpUpdate stops the nested call from starting another
                // round, and static collisions are resolved between steps.
                if (!bInCatchUpUpdate && iClientDelayToCover > 0)
                {
                    --iClientDelayToCover;
                    bInCatchUpUpdate = true;
                    Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xOwner.xCollisionComponent.xMovementCollider);
                    OnClientUpdate();
                    bInCatchUpUpdate = false;
                }
            }
            /// <summary>
            /// Advances one frame. The counter is incremented first, so a state that set iCounter
            /// to 0 sees 1 on its next frame. Reviving, Incapacitated and Sleeping_WakeUpSoon are
            /// handled and return before the shared counters and the "Wait" hold.
            /// </summary>
            public override void OnUpdate()
            {
                ++iCounter;
                // Catches a defeat that reached the statue while idle and turns it into the
                // incapacitated shell.
                if (enCurrentAction == Action.Chillin && xOwner.bDefeated)
                {
                    Incapacitate();
                }
                if (enCurrentAction == Action.Reviving)
                {
                    // Shakes 1 px left and right, switching every 3 frames, then at frame 40
                    // clears the offset and plays the revive animation (104/105) as Reviving_GO.
                    int iAroundFrame = iCounter / 3;
                    xOwner.xRenderComponent.v2OffsetRenderPos.X = iAroundFrame % 2 == 0 ? -1 : 1;

                    if (iCounter == 40)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.X = 0;
                        enCurrentAction = Action.Reviving_GO;
                        if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(104);
                        else xOwner.xRenderComponent.SwitchAnimation(105);
                    }

                    return;
                }
                else if(enCurrentAction == Action.Incapacitated)
                {
                    // Counts the 8-frame shake down, alternating -2 and +2 px: from 8 the values
                    // go 7 → -2, 6 → +2 and so on, until 0 resets the offset.
                    if(iAfterDeathShakeCounter > 0)
                    {
                        --iAfterDeathShakeCounter;
                        int iAroundFrame = iAfterDeathShakeCounter;
                        iAroundFrame = iAroundFrame % 2 == 0 ? 1 : -1;
                        xOwner.xRenderComponent.v2OffsetRenderPos.X = iAroundFrame*2;
                        if (iAfterDeathShakeCounter == 0) xOwner.xRenderComponent.v2OffsetRenderPos.X = 0;
                    }
                    
                    return;
                }
                else if(enCurrentAction == Action.Sleeping_WakeUpSoon)
                {
                    // Wakes once the negative delay set by WakeUpSoon has run out; only the server
                    // decides, and clients follow with instruction 12.
                    if (iCounter >= 0 && CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        WakeUp();
                    }
                    return;
                }

                --iNextHardUpdate;
                ++iExistCounter;

                if (bGonnaDie)
                {
                    return;
                }

                // "Wait" holds every state below until iCounter reaches 0; on that frame the hold
                // clears and the state runs normally.
                if(sSubAction == "Wait")
                {
                    if (iCounter >= 0) sSubAction = "";
                    else return;
                }

                // Timing scale: difficulty + 1, plus 4 for elites; higher values shorten waits.
                int modDiff = CAS.DifficultySetting + 1;
                if (bIsElite) modDiff += 4;
                // Plain Sleeping does nothing until WakeUp or WakeUpSoon is called from outside.
                if (enCurrentAction == Action.Sleeping)
                {

                }
                else if (enCurrentAction == Action.Sleeping_WaitingForProximity)
                {
                    // Server wakes the statue when any target comes within two thirds of the aggro
                    // radius, 198 px at the default 300.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        float fPlayerDistance;
                        WorldActor xTargetPlayer = FindTarget(TargetSearchParameters.Closest, fAggroDistance * 0.66f, out fPlayerDistance);
                        if (xTargetPlayer != null)
                        {
                            WakeUp();
                        }
                    }
                }
                else if(enCurrentAction == Action.Chillin)
                {
                    // Idle decisions run on the server only, and a pacified statue stays idle.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;
                    if (bPacified) return;

                    float fPlayerDistance;
                    if (xPlayerLockedOnto == null)
                    {
                        
                        // Search only when there is no lock, so a taunt or a target picked on
                        // landing persists; a taunter inside the aggro radius overrides the search
                        // result.
                        xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fPlayerDistance);

                        if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                            xPlayerLockedOnto = xTauntSource;
                    }

                    // With no target, hold for 30 frames before searching again.
                    if (xPlayerLockedOnto == null) { sSubAction = "Wait"; iCounter = -30; return; }
                    // Delay before the next jump: 50 - 5·modDiff, so 45 at difficulty 0. Elites
                    // jump immediately unless the count so far is a multiple of 3, which adds 75
                    // (+30 above difficulty 0): an elite at difficulty 0 waits 25 + 75 = 100
                    // frames before its first jump, then chains two quick ones.
                    int iWaitTime = 50 - modDiff * 5;
                    if (bIsElite)
                    {
                        if(iNumberOfJumps % 3 != 0)
                        {
                            iWaitTime = 0;
                        }
                        else
                        {
                            iWaitTime += 75 + (CAS.DifficultySetting > 0 ? 30 : 0);
                        }
                    }
                    if (iCounter >= iWaitTime)
                    {
                        ++iNumberOfJumps;
                        // After the increment, every third jump (3, 6, …) of an elite above
                        // difficulty 0 arms 4 shockwaves, or 8 above difficulty 1, reserving their
                        // IDs and telling clients with instruction 10.
                        if(iNumberOfJumps % 3 == 0 && CAS.DifficultySetting > 0 && bIsElite)
                        {
                            this.iAmountOfShockWavesOnLanding = 4;
                            if (CAS.DifficultySetting > 1) iAmountOfShockWavesOnLanding = 8;

                            this.iShockWaveSpellIDStart = ISpellInstance.iIDPool;
                            ISpellInstance.iIDPool += (ushort)iAmountOfShockWavesOnLanding;

                            SendClientInstruction(10, new float[] { this.iShockWaveSpellIDStart, this.iAmountOfShockWavesOnLanding });
                        }

                        // JumpPrepare has no OnUpdate branch; lift-off happens when
                        // OnAnimationCallback receives event 2 phase 0.
                        enCurrentAction = Action.JumpPrepare;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 2 : 3));
                        SendClientInstruction(6);
                        iCounter = 0;

                        // Cracking elites reserve ten crack IDs and draw a shared seed from the
                        // logic RNG, sent with instruction 11 so clients spawn identical cracks.
                        if (bUseCrack && bIsElite)
                        {
                            iCrackSpellID = ISpellInstance.iIDPool;
                            ISpellInstance.iIDPool += 10;
                            iCrackRandom = CAS.RandomInLogic.Next(100000);

                            SendClientInstruction(11, iCrackSpellID, iCrackRandom);
                        }
                    }
                }
                else if (enCurrentAction == Action.JumpTraveling)
                {
                    // 24-frame flight. The render height rises 2 px per frame up to 40 px, reached
                    // after 20 frames, while the shadow shrinks to 1 - 40/40·0.5 = 0.5 at the top.
                    Vector2 v2Dir = (v2JumpTarget - v2JumpOrigin) / 24;
                    xOwner.xTransform.v2Pos += v2Dir;    

                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > -40) xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 2;

                    xShadow.fScale = 1 - (float)-xOwner.xRenderComponent.v2OffsetRenderPos.Y / 40 * 0.5f;

                    if (iCounter >= 24)
                    {
                        enCurrentAction = Action.JumpWaitForAttack;
                        iCounter = 0;
                    }
                }
                else if (enCurrentAction == Action.JumpWaitForAttack)
                {

                    // Hang time at the apex: 25 - 2·modDiff, at least 5 (23 at difficulty 0, 15
                    // for an elite at difficulty 0). Armed shockwaves add 12 frames and flash red
                    // ghost images every 4 frames as a warning.
                    int iWaitTime = 25 - modDiff * 2;
                    if (iWaitTime < 5) iWaitTime = 5;

                    int iAdd = this.iAmountOfShockWavesOnLanding == 0 ? 0 : 10;
                    if(this.iAmountOfShockWavesOnLanding > 0)
                    {
                        iAdd = 12;
                        if(iCounter%4 == 0)
                        {
                            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.Red, 0.03f, 0.7f, 0.02f));
                        }
                    }

                    if (iCounter >= (iWaitTime + iAdd))
                    {
                        if (this.iAmountOfShockWavesOnLanding > 0) { Program.game.xSoundSystem.PlayCue("LivingBlock_SuperJumpLand", xOwner.xTransform); }
                        
                        // The server's position is followed again from here, and the drop
                        // animation (6/7) starts.
                        xOwner.bSyncNetworkPosition = true;
                        enCurrentAction = Action.JumpAttack;
                       
                        if (xOwner.byAnimationDirection == 1) xOwner.xRenderComponent.SwitchAnimation(6);
                        else xOwner.xRenderComponent.SwitchAnimation(7);
                        iCounter = 0;
                    }
                }
                else if (enCurrentAction == Action.JumpAttack)
                {
                    // Drops 5 px per frame, so a 40 px apex lands in 8 frames. On touchdown the
                    // statue plays attack animation 8/9 and returns to Chillin under "Wait".
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y < 0)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y += 5f;

                        if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                        {
                            xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;

                            // The post-landing pause is -55 + min(5·modDiff, 15): a normal statue
                            // at difficulty 0 waits 50 frames. Elites instead wait 10 frames, or
                            // none above difficulty 0.
                            int iCounterTemp = 5 * modDiff;

                            if (iCounterTemp > 15) iCounterTemp = 15;

                            if (xOwner.byAnimationDirection == 1) Program.game._Enemy_EnterAttackAnimation(xOwner, 8);      
                            else                                  Program.game._Enemy_EnterAttackAnimation(xOwner, 9);      
                            enCurrentAction = Action.Chillin;
                            iCounter = -55 + iCounterTemp;
                            sSubAction = "Wait";

                            if (bIsElite)
                            {
                                iCounter = -10 + (CAS.DifficultySetting > 0 ? 10 : 0);
                            }
                        }

                        xShadow.fScale = 1 - (float)-xOwner.xRenderComponent.v2OffsetRenderPos.Y / 40 * 0.5f;

                        return;
                    }
                }
                else if (enCurrentAction == Action.SuperJumpTraveling)
                {
                    // Same 24-frame glide as the normal jump, but without raising the render
                    // height.
                    var v2Dir = (v2JumpTarget - v2JumpOrigin) / 24;
                    xOwner.xTransform.v2Pos += v2Dir;

                    if (iCounter >= 24)
                    {
                        enCurrentAction = Action.SuperJumpWaitForAttack;
                        iCounter = 0;
                    }
                }
                else if (enCurrentAction == Action.SuperJumpWaitForAttack)
                {
                    // Apex wait for the super jump: 15 - 2·modDiff, at least 5 (13 at difficulty
                    // 0).
                    int iWaitTime = System.Math.Max(15 - modDiff * 2, 5);

                    if (iCounter >= iWaitTime)
                    {
                        enCurrentAction = Action.SuperJumpAttack;
                        // The super-jump attack always uses animation 8, whatever the facing.
                        Program.game._Enemy_EnterAttackAnimation(xOwner, 8); 
                        iCounter = 0;
                    }
                }
                else if (enCurrentAction == Action.SuperJumpAttack)
                {
                    // After 10 attack frames, return to Chillin with a 30-frame hold.
                    if (iCounter >= 10)
                    {
                        enCurrentAction = Action.Chillin;
                        iCounter = -30;
                        sSubAction = "Wait";
                    }
                }
                else if(enCurrentAction == Action.MonkeyPickup_Thrown)
                {
                    // Ballistic step: gravity is added each frame, and once the statue is
                    // descending the falling animation is shown and an extra 0.15 per frame makes
                    // the fall quicker than the rise. Ghost images trail every other frame once
                    // the fall speed reaches 6.
                    fYVelocity += this.fVelocityDerivate;
                    if(fYVelocity > 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1? 6 : 7));
                        fYVelocity += 0.15f;
                    }
                    if (fYVelocity >= 6 && iCounter%2 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                    }
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += fYVelocity;
                    // Maps height to shadow look: 1 at ground level down to 0.3 at 140 px or more.
                    // Scale follows this value, and alpha never goes below 0.6, so at 100 px up
                    // the scale is 0.5 and the alpha 0.6.
                    float fAlphaed = 1f - (float)-xOwner.xRenderComponent.v2OffsetRenderPos.Y/200;

                    if (fAlphaed > 1f) fAlphaed = 1f;
                    else if (fAlphaed < 0.3f) fAlphaed = 0.3f;

                    xShadow.fAlpha = System.Math.Max(fAlphaed, 0.6f);
                    xShadow.fScale = fAlphaed;

                    xOwner.xTransform.v2Pos += v2RandMoveDir;
                    // The landing sound starts at frame 72, a little before the touchdown near
                    // frame 84.
                    if(iCounter == 72)
                    {
                        Program.game.xSoundSystem.PlayCue("LivingBlock_SuperJumpLand", xOwner.xTransform);
                    }
                    // Touchdown restores targetability, damage and colliders. A statue with no HP
                    // left lands in the broken pose as Incapacitated; otherwise it lands in
                    // Chillin with the impact animation. Armed shockwaves fire without client
                    // delay compensation and are then cleared.
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        xOwner.xBaseStats.bUntargetable = false;
                        xOwner.xBaseStats.bUltimateGuard = false;

                        if(xOwner.xBaseStats.iHP <= 0)
                        {
                            enCurrentAction = Action.Incapacitated;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 16 : 17));
                        }
                        else
                        {
                            enCurrentAction = Action.Chillin;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 8 : 9));
                        }
                        iCounter = 0;

                        xShadow.fAlpha = 0;
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                        Program.game.xCamera.SetShake(25);
                        CreateShockwaves(iShockWaveSpellIDStart, iAmountOfShockWavesOnLanding, false);
                        iAmountOfShockWavesOnLanding = 0;
                    }
                }
            }
        }
    }
