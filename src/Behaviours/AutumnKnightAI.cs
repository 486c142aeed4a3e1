/*
 * Drives one melee knight enemy each tick: it finds a target, picks a side to approach from,
 * closes in and swings, and elite knights also run a multi-spin special attack that can latch onto
 * a nearby tornado spell. OnUpdate is the state machine over enCurrentAction and sSubAction, with
 * iCounter as a shared timer whose negative values act as countdowns. Animation callbacks start,
 * loop and end the spin, while hit handlers interrupt it and toggle shield mode. The server or
 * host makes the decisions and mirrors them to clients through SendAction, target messages and
 * numbered client instructions, which InstructionsFromServer and OnAdvancedNetworkMessage replay
 * on the client side.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class AutumnKnightAI : EnemyBehaviour
    {
        /// <summary>
        /// Incremented once per OnUpdate; code sets it negative to start a countdown, and the
        /// "Wait" sub-action holds until it climbs back to zero. Modulo checks on it (every 6, 30
        /// or 60 ticks) pace animation refreshes and shield decisions.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Ticks since creation; compared against iCounterAtLastSpin to space elite spin attacks
        /// apart.
        /// </summary>
        int iExistCounter;
        /// <summary>
        /// Current movement direction, rewritten by the chase, tornado and spin logic and flipped
        /// by Reflected; Kill stores the death fling vector here.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        int iNextHardUpdate;
        int iShieldBreakCounter;
        /// <summary>
        /// Side of the target the knight approaches from, as an animation direction 0 to 3; 4 means
        /// no side is chosen, which makes the ClosingIn logic pick a fresh one.
        /// </summary>
        public byte byEngageDir = 4;
        /// <summary>
        /// Values the code uses are "Wait" (frozen until iCounter reaches 0), "Attacking" (a swing
        /// is playing) and the empty string (normal behaviour).
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Once set by Kill, every later OnUpdate returns right after the counters and Kill itself
        /// does nothing on a repeat call.
        /// </summary>
        bool bGonnaDie;
        int iCurrentSpeed;
        public Action enCurrentAction;
        bool bDontRetargetSpin;
        bool bSpinReflected;
        SoundSystem.CueWrapper cueSpinSound;
        /// <summary>
        /// Remaining loops of the spin animation; the spin-loop animation callback decrements it
        /// and ends the spin once it is zero or less.
        /// </summary>
        int iSpinsLeft;
        /// <summary>
        /// Set after the knight latches onto a tornado so the spin stops looking for another one;
        /// cleared at each new spin windup.
        /// </summary>
        bool bNoInterestInTornado;
        /// <summary>
        /// HP fraction recorded when shield mode was last entered; shielding again needs HP below
        /// this minus 0.25. The starting 1.1 gives a first threshold of 0.85, e.g. 680 of 800 max
        /// HP.
        /// </summary>
        float fLastShieldAt = 1.1f;
        public enum Action : int
        {
            Chillin = 0,
            Walkin = 1,
            NormalAttack = 2,
            TakingDamage = 3,
            SpecialAttack = 4,
            ClosingIn = 5
        }

        Item xTargetItem;

        /// <summary>
        /// Starts in a 60-tick "Wait" so the knight idles briefly after spawning.
        /// iCounterAtLastSpin begins at -180, so with the default 450-tick spin interval the first
        /// elite spin is possible once iExistCounter passes 270.
        /// </summary>
        public AutumnKnightAI(SoG.Enemy xEnemy)
        {
            iCounterAtLastSpin = -180;

            xOwner = xEnemy;

            sSubAction = "Wait";
            
            iCounter = -60;

            fAggroDistance = 400;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;

        }
        /// <summary>
        /// Widens detection to the same range the rogue-like mode uses.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Locks onto the taunter immediately instead of waiting for the next UpdateTarget pass.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Runs only on the host side: the body flies away from the killer, scaled by the killing
        /// attack's damage modifier capped at 2 (a modifier of 3.5 gives twice the unit direction),
        /// and the same vector is sent as instruction 0 so clients run Kill with identical input.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2FlyDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fK = xKillingAP.xStats.fDamageModifier;
                if (fK > 2)
                    fK = 2;
                v2FlyDir *= fK;
                Kill(v2FlyDir);
                SendClientInstruction(0, v2FlyDir.X, v2FlyDir.Y);
            }
        }

        /// <summary>
        /// Idempotent through bGonnaDie. It tears down the spin sound and the reflected-spin
        /// attack, disables combat colliders, ghosts movement, stops network syncing, marks the
        /// enemy for destruction and spawns six debris effects thrown along v2FlyDir.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
                return;
            if (cueSpinSound != null)
            {
                cueSpinSound.Stop();
                cueSpinSound = null;
            }
            if (xReflectedSpinAP != null)
            {
                xReflectedSpinAP.UnregisterCurrent();
                xReflectedSpinAP = null;
            }

            // Ending the combo and cancelling the attack phase stop any swing in progress from
            // still landing hits while the body is being removed.
            xOwner.ComboEnd(20);

            iNextHardUpdate = 20000;

            // The death animation is chosen only by the horizontal sign of the fling direction, so
            // a vector with X exactly 0 uses the second variant.
            if (v2FlyDir.X < 0)
                xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
            else
                xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            v2RandMoveDir = v2FlyDir;

            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            xOwner.bToBeDestroyed = true;

            Program.GetTheGame().xSoundSystem.PlayCue("Knight_Death", xOwner, false, false);

            // The body piece gets the tightest spread: the fling vector is rotated by a random
            // amount in [-0.2, 0.2) and scaled by a factor in [0.5, 1.5).
            Vector2 v2Enable = v2FlyDir;
            float fE = -0.2f + (float)CAS.RandomInVisual.NextDouble() * 0.4f;

            v2Enable = Utility.RotateDirectionVector(v2Enable, fE);

            v2Enable *= 0.5f + (float)CAS.RandomInVisual.NextDouble();

            _Effect_MovingAnimatedWithCollision xEMAC = Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnKnight_DeathBody, v2Enable, 120, 0, 0.98f)
                );
            // Each debris effect gets a ghost movement collider on the knight's own collider
            // layer, so pieces keep to that layer without blocking movement.
            xEMAC.xCollisionComponent.AddMovementCollider(new SphereCollider(3, Vector2.Zero, xEMAC.xRenderComponent.xTransform, 0, xEMAC));
            xEMAC.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xEMAC.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            // The head and both pads use a wider spread: rotation in [-0.5, 0.5) and speed factor
            // in [0.5, 2.0).
            v2Enable = v2FlyDir;
            fE = -0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f;

            v2Enable = Utility.RotateDirectionVector(v2Enable, fE);

            v2Enable *= 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1.5f;

            xEMAC = Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnKnight_DeathHead, v2Enable, 120, 0, 0.98f)
                );
            xEMAC.xCollisionComponent.AddMovementCollider(new SphereCollider(5, Vector2.Zero, xEMAC.xRenderComponent.xTransform, 0, xEMAC));
            xEMAC.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xEMAC.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);


            v2Enable = v2FlyDir;
            fE = -0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f;

            v2Enable = Utility.RotateDirectionVector(v2Enable, fE);

            v2Enable *= 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1.5f;

            xEMAC = Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnKnight_DeathLeftPad, v2Enable, 120, 0, 0.98f)
                );
            xEMAC.xCollisionComponent.AddMovementCollider(new SphereCollider(2, Vector2.Zero, xEMAC.xRenderComponent.xTransform, 0, xEMAC));
            xEMAC.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xEMAC.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            v2Enable = v2FlyDir;
            fE = -0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f;

            v2Enable = Utility.RotateDirectionVector(v2Enable, fE);

            v2Enable *= 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1.5f;

            xEMAC = Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnKnight_DeathRightPad, v2Enable, 120, 0, 0.98f)
                );
            xEMAC.xCollisionComponent.AddMovementCollider(new SphereCollider(2, Vector2.Zero, xEMAC.xRenderComponent.xTransform, 0, xEMAC));
            xEMAC.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xEMAC.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            // Shield and weapon get the widest rotation, [-1, 1), a speed factor in [0.3, 1.5),
            // and a 0.96 constructor argument where the other pieces pass 0.98.
            v2Enable = v2FlyDir;
            fE = -1f + (float)CAS.RandomInVisual.NextDouble() * 2f;

            v2Enable = Utility.RotateDirectionVector(v2Enable, fE);

            v2Enable *= 0.3f + (float)CAS.RandomInVisual.NextDouble() * 1.2f;

            xEMAC = Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnKnight_DeathShield, v2Enable, 120, 0, 0.96f)
                );
            xEMAC.xCollisionComponent.AddMovementCollider(new SphereCollider(5, Vector2.Zero, xEMAC.xRenderComponent.xTransform, 0, xEMAC));
            xEMAC.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xEMAC.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            v2Enable = v2FlyDir;
            fE = -1f + (float)CAS.RandomInVisual.NextDouble() * 2f;

            v2Enable = Utility.RotateDirectionVector(v2Enable, fE);

            v2Enable *= 0.3f + (float)CAS.RandomInVisual.NextDouble() * 1.2f;
            
            xEMAC = Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnKnight_DeathWeapon, v2Enable, 120, 0, 0.96f)
                );
            xEMAC.xCollisionComponent.AddMovementCollider(new SphereCollider(5, Vector2.Zero, xEMAC.xRenderComponent.xTransform, 0, xEMAC));
            xEMAC.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xEMAC.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
        }
        /// <summary>
        /// Switching action always clears the sub-action, so callers that need "Wait" or another
        /// sub-action must set it after calling this.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
        /// <summary>
        /// Server only. The layout byte 1, action as Int32, sub-action string, reset flag must stay
        /// in step with the reader for case 1 in OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);

                msg.Write((byte)1);
                msg.Write((Int32)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);

                SendMessage(msg);
            }
        }

        /// <summary>
        /// During the spin, a hit on a player is decided by the player's guard: a plain shield
        /// block cuts the spin short and bounces the knight back, a perfect-guard deflection turns
        /// the spin into an attack on enemies, and an unblocked hit makes the knight pause. Outside
        /// the spin, only hit effects and a perfect-guard pause happen.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (enCurrentAction == Action.SpecialAttack && xBaseStats.xOwner is PlayerEntity)
            {
                if (xAtColData.bShielded)
                {
                    if (!xBaseStats.PerfectGuardDeflectionActive)
                    {
                        // Freezing the retarget keeps the reversed direction from Reflected
                        // instead of steering back at the player; spins are capped at 2 and the
                        // new count is mirrored with instruction 4.
                        bDontRetargetSpin = true;
                        if (iSpinsLeft > 2)
                            iSpinsLeft = 2;
                        SendClientInstruction(4, iSpinsLeft);
                        if (xOwner.xAttackPhase != null)
                            xOwner.xAttackPhase.UnregisterCurrent();
                        ExitShieldMode();
                        ExitTornadoMode();
                        Reflected();
                    }
                    else
                    {
                        // Perfect-guard branch: builds a fresh attack phase on the Enemies and
                        // DynamicEnvironment layers, so the knight spins for 4 more loops hitting
                        // other enemies and breakable scenery.
                        bDontRetargetSpin = true;
                        bSpinReflected = true;
                        iSpinsLeft = 4;
                        xReflectedSpinAP = new AttackPhase(xOwner);
                        xReflectedSpinAP.lenLayers.Add(Collider.ColliderLayers.Enemies);
                        xReflectedSpinAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                        SphereCollider xSC = new SphereCollider(30, Vector2.Zero, xOwner.xTransform, 10000, xOwner);
                        xReflectedSpinAP.lxCurrentColliders.Add(xSC);
                        xSC.xAttackPhase = xReflectedSpinAP;
                        xSC.bIsLarge = false;
                        xSC.bIsFlying = false;
                        xSC.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                        xReflectedSpinAP.xStats.iBreakingPower = 9;
                        xReflectedSpinAP.xStats.fKnockBack = 45;
                        // Set from v2RandMoveDir before Reflected flips it, so the side knockback
                        // follows the pre-reflection direction at 0.7 strength.
                        xReflectedSpinAP.xStats.v2SideKnockbackOverride = v2RandMoveDir*0.7f;
                        // Triple the knight's base attack, e.g. 10 ATK deals 30 base damage.
                        xReflectedSpinAP.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK * 3;
                        xReflectedSpinAP.xStats.bKnockbackShieldRedistribution = false;
                        xReflectedSpinAP.xStats.sAttackHandle = "KnightSpin";
                        xReflectedSpinAP.xStats.bNonDamaging = xOwner.bNonDamaging;
                        xReflectedSpinAP.RegisterCurrent();

                        Reflected();

                        // Each reflection raises the speed modifier by one (1 becomes 2);
                        // instruction 7 repeats the increment on clients, and ExitShieldMode would
                        // reset it to 1.
                        xOwner.xBaseStats.fCurrentMoveSpeedMod++;
                        SendClientInstruction(7);
                    }
                }
                else
                {
                    // The spin connected unblocked: the knight pauses 60 ticks and the game-over
                    // screen is told to prefer this enemy's hint.
                    sSubAction = "Wait";
                    iCounter = -60;
                    SetGameOverTip();
                }
                return;
            }


            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    // The effect's transform is replaced with the victim's, so the impact flash
                    // follows the struck actor and is drawn at the knight's render height plus its
                    // own.
                    IEffect xCreated = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xCreated.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xCreated.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xCreated.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else if (xBaseStats.bPerfectGuard)
            {
                // A perfect guard by a player outside the spin stuns the knight for 40 ticks.
                if (xBaseStats.xOwner is PlayerEntity)
                {
                    sSubAction = "Wait";
                    iCounter = -40;
                }
            }
        }

        public void SetGameOverTip()
        {
            Program.game.xStateMaster.xGameOverControl.SetPreferredTips(new string[] { "GameOverHintBAutumnKnight01" });
            SendClientInstruction(8);
        }

        /// <summary>
        /// Client-side replay of SendClientInstruction calls: 0 kills with the fling vector in the
        /// first two parameters, 1 and 2 enter and exit shield mode, 3 and 5 enter and exit tornado
        /// mode, 4 sets the spin count, 6 reflects, 7 raises move speed, 8 sets the game-over tip,
        /// 9 stops the spin sound.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 1)
            {
                EnterShieldMode();
            }
            else if (byInstructionID == 2)
            {
                ExitShieldMode();
            }
            else if (byInstructionID == 3)
            {
                EnterTornadoMode();
            }
            else if (byInstructionID == 4)
            {
                iSpinsLeft = (int)afParams[0];
            }
            else if (byInstructionID == 5)
            {
                ExitTornadoMode();
            }
            else if (byInstructionID == 6)
            {
                Reflected();
            }
            else if (byInstructionID == 7)
            {
                xOwner.xBaseStats.fCurrentMoveSpeedMod++;
            }
            else if (byInstructionID == 8)
            {
                SetGameOverTip();
            }
            else if (byInstructionID == 9)
            {
                if (cueSpinSound != null)
                {
                    cueSpinSound.Stop();
                    cueSpinSound = null;
                }
            }
        }

        /// <summary>
        /// Reads the two server messages: 0 carries the new target from UpdateTarget, and a null
        /// target drops the knight back to Chillin; 1 carries the action state written by
        /// SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInstruction = msg.ReadByte();

            if (byInstruction == 0) //Target locked
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byInstruction == 1)
            {
                Action enNew = (Action)msg.ReadInt32();
                // ChangeAction clears sSubAction, so the received sub-action is applied after it.
                ChangeAction(enNew);
                sSubAction = msg.ReadString();
                bool bResetCounter = msg.ReadBoolean();

                if (bResetCounter)
                    iCounter = 0;
            }
        }

        /// <summary>
        /// Only attacks whose breaking power reaches iKnockbackResistance interrupt the knight;
        /// resistance is -1 while winding up and 4 during the spin, so e.g. breaking power 3 cannot
        /// interrupt a spin. Outcomes are an unshielded stagger, a shield block, or a shield break
        /// with a knockback slide.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (!bGonnaDie)
                v2RandMoveDir = Vector2.Zero;

            if ((xAtPhase.xStats.iBreakingPower >= xOwner.xBaseStats.iKnockbackResistance))
            {
                if (cueSpinSound != null)
                {
                    cueSpinSound.Stop();
                    cueSpinSound = null;
                }
                SendClientInstruction(9);
                if (!xAtColData.bShielded)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + xOwner.byAnimationDirection));
                    ExitShieldMode();
                    bHasBeenHitOutsideOfShield = true;

                    // Being knocked out of the spin cancels it fully: action, knockback
                    // resistance, any held tornado and any reflected-spin attack phase are reset.
                    if (enCurrentAction == Action.SpecialAttack)
                    {
                        enCurrentAction = Action.Chillin;
                        ExitShieldMode();
                        xOwner.xBaseStats.iKnockbackResistance = -1;
                        if (xOccupiedTornado != null)
                            ExitTornadoMode();
                        if (xReflectedSpinAP != null)
                        {
                            xReflectedSpinAP.UnregisterCurrent();
                            xReflectedSpinAP = null;
                        }
                    }

                    sSubAction = "Wait";
                    iCounter = -35;
                }
                else
                {
                    // Shield HP is read before the base handler runs; any remaining shield means a
                    // short 20-tick block stagger instead of a break.
                    if (xOwner.xBaseStats.iShieldHP > 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + xOwner.byAnimationDirection));
                        sSubAction = "Wait";
                        iCounter = -20;
                    }
                    else
                    {
                        // Shield break: a 100-tick stun, and iShieldBreakCounter = 1 starts the
                        // backward slide handled in OnUpdate; the break effect spawns 10 units
                        // ahead of the facing direction.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(40 + xOwner.byAnimationDirection));
                        ExitShieldMode();
                        sSubAction = "Wait";
                        iCounter = -100;
                        iShieldBreakCounter = 1;
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection)*10, SortedAnimated.SortedAnimatedEffects._EnemyEffects_SeasonKnight_ShieldBreak, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                }
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// The knight smashes damaging crates simply by walking into them.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (xCollisionData.xOtherEntity is DamagingCrateArchetype)
            {
                DamagingCrateArchetype xArchetype = xCollisionData.xOtherEntity as DamagingCrateArchetype;
                xArchetype.Destroy();
            }
        }

        /// <summary>
        /// Picks the closest target within fAggroDistance, lets a taunter inside that range
        /// override it, and drops any target that shares no collider-layer bit with the knight
        /// (e.g. layers 0b01 and 0b10 AND to zero). The server broadcasts only when the target
        /// actually changes.
        /// </summary>
        public void UpdateTarget()
        {
            WorldActor wa = xPlayerLockedOnto;

            float fDistance;

            xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fAggroDistance, false, out fDistance);

            if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                xPlayerLockedOnto = xTauntSource;

            if (xPlayerLockedOnto != null)
                if ((xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer & xOwner.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                    xPlayerLockedOnto = null;

            if (wa != xPlayerLockedOnto && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);

                msg.Write((byte)0);
                Program.game._EntityMaster_WriteActor(msg, xPlayerLockedOnto);

                SendMessage(msg);
            }
        }

        /// <summary>
        /// The first alterable value of the animation event selects the step: 0 and 1 tune
        /// knockback resistance and shield facing, 2 starts the spin, 3 runs at each spin loop, 4
        /// starts the looping spin sound.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0) // Wind up callback
            {
                xOwner.xBaseStats.iKnockbackResistance = -1;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1) // Pick up shield position !!!
            {
                xOwner.xBaseStats.iInShield = xOwner.byAnimationDirection;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2) // Spin attack windup
            {
                byte byOldDirection = xOwner.byAnimationDirection;
                Program.game._Enemy_EnterAttackAnimation(xOwner, 44);

                // Fast-forwards the spin animation by (3 - old direction) frames so it starts from
                // the knight's current facing; facing 1 skips 2 frames.
                xOwner.xRenderComponent.fPassedTicks = (3 - byOldDirection) * xOwner.xRenderComponent.GetCurrentAnimation().iTicksPerFrame;
                xOwner.xRenderComponent.GetCurrentAnimation().Update(xOwner.xRenderComponent.fPassedTicks);

                // Spin count grows with difficulty: setting 0 gives 13 loops, setting 2 gives 19.
                iSpinsLeft = 10 + (CAS.DifficultySetting+1) * 3;
                enCurrentAction = Action.SpecialAttack;
                // Marks the spin time so ClosingIn waits iSpinAttackTime ticks before the next
                // elite spin.
                iCounterAtLastSpin = iExistCounter;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    ExitShieldMode();
                bNoInterestInTornado = false;
                bDontRetargetSpin = false;
                bSpinReflected = false;
                xOwner.xBaseStats.iKnockbackResistance = 4;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // The count is decremented after the check, so a value of N gives N more loops
                // before the spin ends; starting from 2, loops run at 2 and 1 and the spin ends at
                // 0.
                if (iSpinsLeft <= 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation(45);
                    enCurrentAction = Action.Chillin;
                    sSubAction = "Wait";
                    iCounter = -45;
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        ExitShieldMode();
                    xOwner.xBaseStats.iKnockbackResistance = -1;
                    if (cueSpinSound != null)
                    {
                        cueSpinSound.Stop();
                        cueSpinSound = null;
                    }
                    if (xOccupiedTornado != null)
                        ExitTornadoMode();

                    if (xReflectedSpinAP != null)
                    {
                        xReflectedSpinAP.UnregisterCurrent();
                        xReflectedSpinAP = null;
                    }
                }
                else
                {

                    // A reflected spin only restarts the animation, so the hand-built reflected
                    // attack phase stays the active one.
                    if (!bSpinReflected)
                        Program.game._Enemy_EnterAttackAnimation(xOwner, 44);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(44, Animation.CancelOptions.RestartIfPlaying);

                    Game1 g = Program.game;
                    g._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.Beige, 0.02f, 0.6f, 0));
                }

                iSpinsLeft--;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // The cue is registered as pausable; Kill, hits, the spin end and instruction 9
                // stop it and clear the reference.
                cueSpinSound = Program.game.xSoundSystem.PlayCue("Knight_Sword_SpecialAttack", xOwner.xTransform);
                CAS.SoundSystem.RegisterAsPausable(cueSpinSound);
            }
        }

        bool bHasBeenHitOutsideOfShield = false;

        public bool bInShieldMode = false;
        /// <summary>
        /// Records the current HP fraction as the next re-shield baseline, refills the shield to
        /// full, faces the shield the current way and slows elite knights to 0.8 speed. Instruction
        /// 1 mirrors it.
        /// </summary>
        public void EnterShieldMode()
        {
            fLastShieldAt = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;
            bHasBeenHitOutsideOfShield = false;
            bInShieldMode = true;
            xOwner.xBaseStats.iInShield = xOwner.byAnimationDirection;
            xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + xOwner.byAnimationDirection));
            xOwner.xBaseStats.HealShieldDamage(xOwner.xBaseStats.iShieldMaxHP);
            if (bIsElite)
                xOwner.xBaseStats.fCurrentMoveSpeedMod = 0.8f;
            SendClientInstruction(1);
        }
        /// <summary>
        /// Resets the speed modifier to 1 whatever raised it, including tornado mode and reflection
        /// increments, so call order against EnterTornadoMode matters.
        /// </summary>
        public void ExitShieldMode()
        {
            bInShieldMode = false;
            xOwner.xBaseStats.iInShield = -1;
            xOwner.xBaseStats.fCurrentMoveSpeedMod = 1;
            SendClientInstruction(2);
        }

        /// <summary>
        /// Reverses the travel direction; the client receives instruction 6 and flips its own copy.
        /// </summary>
        public void Reflected()
        {
            SendClientInstruction(6);
            v2RandMoveDir *= -1;
        }

        /// <summary>
        /// Tornado the knight is riding; both update methods pin it to the knight's position each
        /// tick.
        /// </summary>
        public _EnemySpells_Tornado xOccupiedTornado = null;
        public void EnterTornadoMode()
        {
            // Doubles the speed modifier while riding a tornado; a later ExitShieldMode resets it
            // to 1.
            xOwner.xBaseStats.fCurrentMoveSpeedMod = 2f;
            SendClientInstruction(3);
        }
        public void ExitTornadoMode()
        {
            // Releases the tornado by starting its destruction and detaching its owner before
            // dropping the reference.
            if (xOccupiedTornado != null)
            {
                xOccupiedTornado.PrepareDestroy();
                xOccupiedTornado.xOwnerEnemy = null;
            }
            xOccupiedTornado = null;
            SendClientInstruction(5);
        }

        /// <summary>
        /// Keeps a held tornado under the knight on clients too, one unit lower once the rendered
        /// frame is 3 or later, writing both the local and server positions.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (xOccupiedTornado != null)
            {
                Vector2 Pos = xOwner.xTransform.v2Pos;
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 3)
                    Pos.Y += 1;

                xOccupiedTornado.xTransform.v2Pos = xOccupiedTornado.xTransform.v2ServerPos = Pos;
            }
        }

        int iCounterAtLastSpin;

        AttackPhase xReflectedSpinAP = null;

        public bool bDojoVersion = false;
        /// <summary>
        /// The startup animation plays everywhere, but only the host looks for a helper: the first
        /// living autumn mage on exactly the same collider layer, within 200 units and in a
        /// move-cancellable animation, is told to cast a tornado in the direction from mage to
        /// knight. The loop breaks after one mage.
        /// </summary>
        public void SpinStartup()
        {
            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 36));

            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            foreach (Enemy e in Program.game.dixEnemyList.Values)
            {
                if (e.enType == EnemyCodex.EnemyTypes.SeasonMage_Autumn && e.xCollisionComponent.ibitCurrentColliderLayer == xOwner.xCollisionComponent.ibitCurrentColliderLayer
                    && e.xBaseStats.iHP > 0 && Vector2.Distance(xOwner.xTransform.v2Pos, e.xTransform.v2Pos) < 200
                    && e.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    AutumnMageAI xAMAI = e.xBehaviour as AutumnMageAI;
                    byte xDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xOwner.xTransform.v2Pos - e.xTransform.v2Pos));

                    xAMAI.StartupTornado(xDir, xOwner);
                    break;
                }
            }
        }

        /// <summary>
        /// Per-tick state machine. Counters advance even after death; a "Wait" blocks everything
        /// below it until iCounter reaches 0; the spin steers toward a tornado or the target;
        /// Chillin searches for a target; ClosingIn picks an engage side, approaches, swings, and
        /// manages shield mode.
        /// </summary>
        public override void OnUpdate()
        {
            iExistCounter++;
            iCounter++;
            iNextHardUpdate--;

            if (bGonnaDie)
                return;

            if (xOccupiedTornado != null)
            {
                Vector2 Pos = xOwner.xTransform.v2Pos;
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 3)
                    Pos.Y += 1;

                xOccupiedTornado.xTransform.v2Pos = xOccupiedTornado.xTransform.v2ServerPos = Pos;
            }

            if (sSubAction == "Wait")
            {
                // Shield-break slide: the knight is pushed backward against its facing by 2.5 × fS
                // per tick, with fS = (50 - counter) / 40 capped at 1. Counter 10 moves 2.5 units,
                // counter 30 moves 1.25, and counter 50 moves 0 and ends the slide. Smoke spawns
                // on even ticks.
                if (iShieldBreakCounter > 0)
                {
                    iShieldBreakCounter++;
                    float fS = (50 - iShieldBreakCounter) / 40.0f;
                    
                    if (fS > 1)
                        fS = 1;
                    xOwner.xTransform.v2Pos -= Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * fS*2.5f;

                    if (iShieldBreakCounter % 2 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = -5;
                    }
                    if (iShieldBreakCounter >= 50)
                    {
                        iShieldBreakCounter = 0;
                    }
                }

                // Still counting down; reaching 0 clears the sub-action so normal behaviour
                // resumes on this same tick.
                if (iCounter < 0)
                {
                    return;
                }
                else
                {
                    sSubAction = "";
                }
            }

            if (enCurrentAction == Action.SpecialAttack)
            {
                // During the spin, the nearest tornado within 100 units that still has more than
                // 120 ticks before its destroy time draws the knight in. Coming within 20 units
                // captures it, doubles speed and resets the spin to 14 loops. The tick returns
                // early while a tornado is being pursued.
                if (!bNoInterestInTornado)
                {
                    _EnemySpells_Tornado xND = null;
                    float fDist = 9000;
                    float f;
                    _EnemySpells_Tornado xCast;
                    foreach (ISpellInstance iss in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (iss.enType == SpellCodex.SpellTypes._EnemySkill_Tornado)
                        {
                            f = Vector2.Distance(iss.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                            if (f < fDist && f < 100)
                            {
                                xCast = iss as _EnemySpells_Tornado;
                                if (xCast.iExistTimer < xCast.iDestroyAt - 120)
                                {
                                    xND = xCast;
                                    fDist = f;
                                }
                            }
                        }
                    }
                    if (xND != null)
                    {
                        v2RandMoveDir = Utility.Normalize(xND.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                        xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                        // Turns the tornado to face the knight as it approaches.
                        xND.fCurrentRot = Utility.Vector2ToRadiansReverse(Utility.Normalize(xOwner.xTransform.v2Pos - xND.xTransform.v2Pos));
                        if (Vector2.Distance(xND.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 20)
                        {
                            xOccupiedTornado = xND;
                            
                            xND.SetOwnerEnemy(xOwner);
                            EnterTornadoMode();
                            iCounter = 0;
                            bNoInterestInTornado = true;
                            iSpinsLeft = 14;
                            SendClientInstruction(4, iSpinsLeft);
                        }
                        return;
                    }
                }


                if (xPlayerLockedOnto == null)
                {
                    UpdateTarget();
                }

                // Without a tornado, the spin homes on the target's believed position unless a
                // block or reflection froze the direction; the attack phase's direction override
                // follows the movement so knockback matches travel.
                if (!bDontRetargetSpin)
                {
                    if (xPlayerLockedOnto != null)
                        v2RandMoveDir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                }

                if (xOwner.xAttackPhase != null)
                    xOwner.xAttackPhase.xStats.v2AttackDirectionOverride = v2RandMoveDir;
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                return;
            }
            // Spin interval shrinks with difficulty: 450 ticks at setting 0, 400 at 1, 350 at 2.
            int iSpinAttackTime = 500 - (CAS.DifficultySetting+1) * 50;

            // Base animation indices for walking and attacking, to which a direction 0 to 3 is
            // added; shield mode uses a separate block of indices.
            int iMove = 4;
            int iAttack = 8;
            if (bInShieldMode)
            {
                iMove = 24;
                iAttack = 28;
            }

            if (enCurrentAction == Action.Chillin)
            {
                // Only the host chooses targets; clients learn of the change through SendAction
                // and the target message.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    UpdateTarget();

                    if (xPlayerLockedOnto != null)
                    {
                        ChangeAction(Action.ClosingIn);
                        SendAction(false);
                    }
                }
            }

            if (enCurrentAction == Action.ClosingIn)
            {
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    return;
                }

                // A swing ends when the active animation leaves the four directional attack
                // animations, followed by a 60-tick pause.
                if (sSubAction == "Attacking")
                {
                    if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, iAttack, iAttack + 3))
                    {
                        sSubAction = "Wait";
                        iCounter = -60;
                    }
                    return;
                }

                // Elites spin when the cooldown has elapsed; the dojo variant spins whenever it is
                // not shielding.
                if (bIsElite && (iCounterAtLastSpin < iExistCounter-iSpinAttackTime || (bDojoVersion && !bInShieldMode)))
                {
                    SpinStartup();
                    return;
                }

                if (bInShieldMode)
                {
                    // Shield mode times out after 300 ticks of ClosingIn, followed by a short
                    // 12-tick pause.
                    if (iCounter >= 300)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(50 + xOwner.byAnimationDirection));
                        ExitShieldMode();
                        iCounter = -12;
                        sSubAction = "Wait";
                        return;
                    }
                }
                else if (iCounter%60 == 0)
                {
                    // Every 60 ticks, an unshielded knight that has taken a real hit since its
                    // last shield re-shields if HP fell 0.25 below the recorded fraction and the
                    // shield is above half. Shielding at 600 of 800 HP (0.75) requires HP below
                    // 400 next time.
                    if (bHasBeenHitOutsideOfShield)
                        if (xOwner.xBaseStats.iHP < (int)(xOwner.xBaseStats.iMaxHP * (fLastShieldAt - 0.25f)))
                        {
                            if (xOwner.xBaseStats.iShieldHP > xOwner.xBaseStats.iShieldMaxHP / 2)
                            {
                                EnterShieldMode();
                                sSubAction = "Wait";
                                iCounter = -40;
                                return;
                            }
                        }
                }

                Vector2 v2Off = Vector2.Zero;
                // The chosen side is abandoned once the direction to the target has the listed
                // sign on that side's axis, forcing a fresh pick below.
                if (byEngageDir != 4)
                {
                    v2Off = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);

                    if (byEngageDir == 0 && v2Off.Y < 0
                        || byEngageDir == 1 && v2Off.X > 0
                        || byEngageDir == 2 && v2Off.Y > 0
                        || byEngageDir == 3 && v2Off.X < 0)
                    {
                        byEngageDir = 4;
                    }
                }

                // A coin flip, adjusted by the direction value
                // SummerKnightAI.OtherSeasonKnightAttackDirection returns, picks the axis: a value
                // of 0 or 2 forces sides 1 or 3, a value of 1 or 3 forces sides 0 or 2. The sign
                // of the offset or that value then picks the side.
                if (byEngageDir == 4)
                {
                    int iS;
                    iS = CAS.RandomInLogic.Next(2);

                    v2Off = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                    byte byAO = SummerKnightAI.OtherSeasonKnightAttackDirection(xPlayerLockedOnto, xOwner);
                    if ((iS == 0 && byAO != 3 && byAO != 1) || byAO == 0 || byAO == 2)
                    {
                        if (v2Off.X < 0 || byAO == 3)
                            byEngageDir = 1;
                        else
                            byEngageDir = 3;
                    }
                    else
                    {
                        if (v2Off.Y < 0 || byAO == 0)
                            byEngageDir = 2;
                        else
                            byEngageDir = 0;
                    }
                }


                // Aims at a point 20 units out from the target on the engage side, tightened to 15
                // once within 30 units, so the knight curls around to that side rather than
                // walking straight in.
                Vector2 v2D = xPlayerLockedOnto.GetBelievedPosition(0.4f) + Utility.AnimationDirectionToVector2(byEngageDir) * 20;
                float fDist = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));

                if (fDist < 30)
                {
                    v2D = xPlayerLockedOnto.GetBelievedPosition(0.4f) + Utility.AnimationDirectionToVector2(byEngageDir) * 15;
                }
                v2RandMoveDir = Utility.Normalize(v2D - xOwner.xTransform.v2Pos);

                // Within 20 units the knight swings in the direction of the target; a shielded
                // knight drops its shield for the swing and gains knockback resistance 4.
                if (fDist < 20)
                {
                    sSubAction = "Attacking";
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (UInt16)(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos)) + iAttack));
                    if (bInShieldMode)
                    {
                        xOwner.xBaseStats.iKnockbackResistance = 4;
                        xOwner.xBaseStats.iInShield = -1;
                    }
                    return;
                }

                // Losing the target beyond 1.6 × aggro distance (640 units at the default 400)
                // returns to Chillin with the idle animation for the current facing.
                if (fDist >= fAggroDistance * 1.6f)
                {
                    ChangeAction(Action.Chillin);
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    return;
                }


                byte byGoTo = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                byte byCur = xOwner.byAnimationDirection;
                int iDif = Math.Abs(byGoTo - byCur);
                // A shielded knight does not move while the desired direction is opposite its
                // facing (difference 2), so it has to turn first.
                if (iDif != 2 || !bInShieldMode)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }

                // Unshielded, the walking animation is re-aimed every 6 ticks; shielded, the
                // facing only turns every 30 ticks.
                if (!bInShieldMode)
                {
                    if (iCounter % 6 == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + iMove));
                    }
                }
                else if (iCounter % 30 == 0)
                {
                    // An opposite facing turns one step (facing 0 toward 2 becomes 1); any other
                    // difference snaps straight to the desired direction. The shield then faces
                    // the new direction.
                    if (iDif == 2)
                        byCur++;
                    else
                        byCur = byGoTo;
                    byCur %= 4;
                    iDif = Math.Abs(byGoTo - byCur);
                    if (iDif != 2)
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(iMove + byCur));
                    else
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + byCur));
                    xOwner.xBaseStats.iInShield = byCur;
                }
            }
        }
    }
}
