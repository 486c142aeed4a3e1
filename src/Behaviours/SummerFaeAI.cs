/*
 * Drives a boss enemy that circles a fixed centre point and alternates two attacks: a root
 * projectile aimed at the nearest player and a thorn that grows at a random spot. OnUpdate
 * advances the tick counters and runs a small state machine keyed on enCurrentAction and
 * sSubAction, with iCounter reset whenever the action changes. Animation callbacks spawn the
 * projectile, the thorn and the visual effects; the spawns happen only when the network role is
 * not Client. The server sends action changes as messages, read back by OnAdvancedNetworkMessage,
 * and sends one-off events (kill, bottle, blow, thorn) as numbered instructions that
 * InstructionsFromServer replays. The partner xAutumn decides whether a death can finish and
 * blocks the root attack while it is blowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public class SummerFaeAI : EnemyBehaviour
    {
        //Datamembers

        public float fAggroDistance = 200;
        
        /// <summary>
        /// The values travel over the network as plain ints in SendAction and
        /// OnAdvancedNetworkMessage, so both ends must agree on the order of the members.
        /// </summary>
        public enum Action
        {
            Chillin,
            DodgeOut,
            Dashing,
            NormalAttack,
            TakingDamage,
            RootAttack,
            ThornSpawn
        }

        /// <summary>
        /// Until set, the first active OnUpdate takes the orbit angle and radius from where the
        /// enemy already stands, so the orbit starts without a jump.
        /// </summary>
        private bool bInited;

        private Vector2 v2MoveDir = Vector2.Zero;
        /// <summary>
        /// Centre of the orbit, and of the circle in which thorns are placed.
        /// </summary>
        public Vector2 v2Origin = new Vector2(320,360);
        /// <summary>
        /// Scales the orbit offset per axis, so the path is an ellipse. Where the offset is purely
        /// vertical, a radius of 100 becomes 70.
        /// </summary>
        public Vector2 v2PositionWarp = new Vector2(1,0.7f);
        /// <summary>
        /// OnUpdate overwrites this to 120 on every tick. It caps how far from v2Origin a thorn may
        /// be placed.
        /// </summary>
        public float fMaxDistance = 130;
        public float fCurrentDistanceFromCenter = 50;
        /// <summary>
        /// "Wait" holds the state machine until iCounter climbs back to 0. ExitBlow sets
        /// "returning". ChangeAction clears it.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Counts ticks spent in the current action. Callers zero it on each action change.
        /// </summary>
        private int iCounter;
        private int iExistCounter = 0;
        private int iNextHardUpdate;

        private int iRotationDir = 1;
        /// <summary>
        /// The orbit radius being eased toward, picked as 100 to 119 when the fae settles.
        /// </summary>
        private float fTargetDistance = 140;

        /// <summary>
        /// Dereferenced without a null check in Kill and in the attack choice, so it must be
        /// assigned before either runs.
        /// </summary>
        public AutumnFaeAI xAutumn;
        private SoG.Item xTargetItem;
        
        /// <summary>
        /// Once true, Kill ignores further calls and OnUpdate stops after ticking the counters.
        /// </summary>
        public bool bGonnaDie;
        private int iCurrentSpeed;
        
        /// <summary>
        /// Stored in degrees; it is converted to radians only when the position is computed.
        /// </summary>
        public float fCurrentAngle;

        public Action enCurrentAction;
        /// <summary>
        /// Its parity picks the next attack: even for root, odd for thorn.
        /// </summary>
        private int iAttackNumber;

        public int iWindDirection;

        private int iCounterAtLastDash;
        /// <summary>
        /// Measured in iExistCounter ticks. Only the thorn attack updates it, so the 400-tick gap
        /// runs from thorn to thorn.
        /// </summary>
        private int iTimeAtLastOffensiveAction;
        /// <summary>
        /// GoDash sets this to 180. While it is above 0, hits do not switch the fae to
        /// TakingDamage.
        /// </summary>
        private int iInvincibleTimeLeft;

        private int iTimeFleeing;
        private bool bCantFlee;

        /// <summary>
        /// Both spots arrive only through thorn instruction 3.
        /// </summary>
        private Vector2 v2BlowSpot;
        private Vector2 v2ReturnSpot;

        //Pretty little Constructor
        public SummerFaeAI(SoG.Enemy xEnemy)
        {
            this.xOwner = xEnemy;

            // Roguelike mode widens the aggro range to 1000.
            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }

            // In the boss refight zone, thorn damage gains the owner's ATK; see the thorn spawn in
            // OnAnimationCallback.
            if (CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                bScaleAttacks = true;
            }
        }

        //Other Functions

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only a non-client computes the death flight. It runs Kill itself and then sends
            // instruction 0 with the vector, so clients replay the same Kill.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // A unit vector pointing away from the killer.
                Vector2 fFlyDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fDamageModifier = xKillingAP.xStats.fDamageModifier;

                // The flight length follows the killing attack's damage modifier, capped at 1.5. A
                // modifier of 2.0 gives length 1.5, and 0.8 stays 0.8.
                if (fDamageModifier > 1.5f)
                {
                    fDamageModifier = 1.5f;
                }

                fFlyDir = fFlyDir * fDamageModifier;

                this.Kill(fFlyDir);

                this.SendClientInstruction(0, new float[] { fFlyDir.X, fFlyDir.Y });
            }
        }

        public void Kill(Vector2 v2FlyDir)
        {
            // Guards against running twice, since the server and an instruction can both call
            // this.
            if (this.bGonnaDie)
            {
                return;
            }

            // While the partner is not dying, HP is pinned at 1.
            if (!xAutumn.bGonnaDie)
            {
                xOwner.xBaseStats.iHP = 1;
            }

            _Spells_BurnInstance.RemoveBurnInstanceFromActor(xOwner);

            this.iNextHardUpdate = 20000;
            xOwner.bDefeated = true;
            xOwner.xRenderComponent.SwitchAnimation(24, Animation.CancelOptions.IgnoreIfPlaying);

            //Disable Collisions
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            // Combat colliders go off so the body takes no more hits, and the movement colliders
            // are set to Ghost.
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            
            //start Death Momentum
            v2MoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            // With position and animation sync off, each machine plays the death flight locally
            // from the same vector.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;

            xOwner.bAutoSwitchToHitAnimation = false;
        }

        /// <summary>
        /// The catch path. It runs the same teardown as Kill but with zero momentum and its own
        /// animation, then sends instruction 4 so clients bottle too.
        /// </summary>
        public void Bottle()
        {
            xOwner.bDefeated = true;
            bGonnaDie = true;
            enCurrentAction = Action.Chillin;
            xOwner.xRenderComponent.SwitchAnimation(35);

            // Sets the owner's damage number loop to 80.
            xOwner.iDamageNumberMainLoop = 80;

            _Spells_BurnInstance.RemoveBurnInstanceFromActor(xOwner);

            this.iNextHardUpdate = 20000;
            xOwner.bDefeated = true;

            //Disable Collisions
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            
            //start Death Momentum
            v2MoveDir = Vector2.Zero;
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;

            xOwner.bAutoSwitchToHitAnimation = false;

            this.SendClientInstruction(4, new float[] { });
        }

        /// <summary>
        /// Clears sSubAction but leaves iCounter alone; callers reset it themselves when needed.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Only the server sends. The layout is header 1, action as int, sub-action string, reset
        /// flag, and OnAdvancedNetworkMessage must read it in that order.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = this.CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);

                this.SendMessage(msg);
            }
        }

        /// <summary>
        /// The hit spark is attached to the target's transform so it follows the struck actor. A
        /// shielded hit is skipped because the shield plays its own effect.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                //if shielded then the shield will do the effect

                if (SoG.Program.game.bEffectsOn)
                {
                    IEffect xEffect = SoG.Program.game._EffectMaster_AddEffect(
                        new SoG.SortedAnimated(xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                        RenderMaster.SubRenderLayer.Unregistered,
                        SoG.Level.WorldRegion.NotLoaded));

                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        /// <summary>
        /// Header 0 carries the locked-on target. When that target is null, the fae falls back to
        /// Chillin.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byHeader = msg.ReadByte();
            const byte byPlayerTargeted = 0;
            const byte byActionChange = 1;

            if (byHeader == byPlayerTargeted)
            {
                xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(SummerFaeAI.Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byHeader == byActionChange)
            {
                Action enNewAction = (Action)msg.ReadInt32();
                ChangeAction(enNewAction);
                // Assigned after ChangeAction, because ChangeAction clears it.
                sSubAction = msg.ReadString();

                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            //Hurt Animation / Mechanics
            if (iInvincibleTimeLeft <= 0 && enCurrentAction != Action.ThornSpawn)
            {
                //catching secret
                bool bBug = false;
                if (xAtPhase != null)
                {
                    // A catch happens through a BugCatch attack effect, or through a physical
                    // attack from a player whose equipment has the BugCatch effect.
                    if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BugCatch))
                    {
                        bBug = true;
                    }
                    else if (xAtPhase.xOwner != null && xAtPhase.xOwner is PlayerEntity && ((PlayerEntity)xAtPhase.xOwner).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.BugCatch) && xAtPhase.xStats.enAttackType == AttackStats.Type.Physical)
                    {
                        bBug = true;
                    }
                }
                if (bBug)
                {
                    Bottle();
                    return;
                }

                // Sends only on a transition into TakingDamage, so repeated hits do not flood the
                // network. Each hit still restarts the 40-tick counter.
                bool bNeedsNetworkUpdate = enCurrentAction != Action.TakingDamage;
                ChangeAction(Action.TakingDamage);
                iCounter = 0;

                if (bNeedsNetworkUpdate)
                {
                    SendAction(true);
                }
            }

            // A combo window lasts 180 ticks from the latest hit. The HP at its start is recorded
            // only when the previous window has run out.
            if (iComboBreakCounter <= 0)
            {
                iHPAtHit = xOwner.xBaseStats.iHP;
            }

            iComboBreakCounter = 180;

            float fLifePercent = iHPAtHit / (float)xOwner.xBaseStats.iMaxHP;
            float fCurrentLifePercent = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;

            // Dashes when more than 10% of max HP is lost inside one combo. Example: max 1000,
            // combo starts at 800 (0.8); at 690, 0.69 + 0.1 = 0.79 < 0.8, so GoDash runs.
            if ((fCurrentLifePercent + 0.1f) < fLifePercent)
            {
                GoDash();
            }

            if (!bGonnaDie)
            {
                // While alive, a hit cancels any momentum. A dying fae keeps its death flight.
                v2MoveDir = Vector2.Zero;
            }

            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The event's first value selects the action: 0 fires a root, 1 casts a thorn, 10
            // spawns bottle-break debris, 11 shows an upset emote.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    List<WorldActor> lxTargets = SoG.Program.game._Enemy_GetTargetList(this, true);

                    //remove non-players from list
                    for (int i = 0; i < lxTargets.Count; ++i)
                    {
                        if (!(lxTargets[i] is PlayerEntity))
                        {
                            // Stepping i back makes up for the removal, so the element that moves
                            // into slot i is still checked.
                            lxTargets.RemoveAt(i--);
                        }
                    }


                    // With no player to aim at, no root is fired.
                    if (lxTargets.Count == 0)
                    {
                        return;
                    }

                    float fSpeed = 3.5f;

                    // Fires from 4 units ahead in the facing direction, toward the first player's
                    // believed position.
                    Vector2 v2Offset = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 4;
                    Vector2 v2Direction = Utility.Normalize(lxTargets[0].GetBelievedPosition(0.4f) - (this.xOwner.xTransform.v2Pos + v2Offset));

                    _EnemySpells_SummerElderRoot xRoot = (_EnemySpells_SummerElderRoot)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.SummerElderRoot, xOwner, xOwner.xTransform.v2Pos + v2Offset, true, new float[] { fSpeed, v2Direction.X, v2Direction.Y });
                    // The speed and direction passed as spawn arguments are also assigned directly
                    // to the root's fields.
                    xRoot.fVelocity = fSpeed;
                    xRoot.v2Direction = v2Direction;
                    ((SphereCollider)xRoot.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 4;

                    xRoot.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);

                    // The root deals no knockback.
                    xRoot.xAttackPhasePlayer.xStats.fKnockBack = 0;

                    xRoot.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // The cast effect shows on every role; only the thorn itself is limited to
                // non-clients.
                SoG.Program.game._EffectMaster_AddEffect(
                        new SoG.SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0,-12),
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SummerFaeThornCast,
                        RenderMaster.SubRenderLayer.Unregistered,
                        SoG.Level.WorldRegion.NotLoaded));

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    //find good spot
                    Vector2 v2Pos = v2Origin + SoG.Utility.RadiansToVector2(MathHelper.TwoPi * (float)CAS.RandomInLogic.NextDouble()) * fMaxDistance * (float)CAS.RandomInLogic.NextDouble();

                    // Makes up to 30 retries against static collision. If they all fail, no thorn
                    // appears even though the cast effect already played.
                    int iSafetyNet = 0;
                    while (Program.game._CollisionMaster_CheckVsStatic(v2Pos, 20, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                    {
                        v2Pos = v2Origin + SoG.Utility.RadiansToVector2(MathHelper.TwoPi * (float)CAS.RandomInLogic.NextDouble()) * fMaxDistance * (float)CAS.RandomInLogic.NextDouble();

                        iSafetyNet++;
                        if (iSafetyNet >= 30)
                            return;
                    }

                    ReplicatingThorn xThorn = (ReplicatingThorn)SoG.Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SummerElderGrowingThorn, v2Pos);
                    // The replication count is 4, or 5 when the difficulty setting is above 0.
                    xThorn.SetReplicationInfo(4 + (CAS.DifficultySetting > 0 ? 1 : 0), 300);

                    if (bScaleAttacks)
                    {
                        // Only in the refight zone does the thorn also gain the owner's ATK.
                        xThorn.xAttackPhase.xStats.iBaseDamage += xOwner.xBaseStats.iATK;
                    }
                }
            }
            else
            {
                if (xIns.xEvent.afAlterableValues[0] == 10)
                {
                        // Builds the debris from the bottle-break sheet. The animation starts by
                        // jumping to frame 21.
                        SortedAnimated xDebris = SoG.Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                            this.xOwner.xTransform.v2Pos,
                            new SoG.Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elder Faes/Summer/Bottle/Break"), new Vector2(20, 21), 4, 32, 44, 25, 0, 0, 32, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 21)))));
                }
                else
                {
                    if (xIns.xEvent.afAlterableValues[0] == 11)
                    {
                        SoG.Program.game._EffectMaster_AddEffect(
                        new SoG.SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(7,-17),
                        SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset,
                        RenderMaster.SubRenderLayer.Unregistered,
                        SoG.Level.WorldRegion.NotLoaded));
                    }
                }
            }
        }

        /// <summary>
        /// Picks the blow animation 12 + direction and mirrors it on clients with instruction 1.
        /// </summary>
        public void EnterBlow(int iDir)
        {
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + iDir), Animation.CancelOptions.IgnoreIfPlaying);
            SendClientInstruction(1, new float[] { iDir });
        }

        /// <summary>
        /// Turns combat colliders back on, tells clients with instruction 2, and marks the fae as
        /// returning.
        /// </summary>
        public void ExitBlow()
        {
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            
            this.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);

            this.SendClientInstruction(2, new float[]{});

            sSubAction = "returning";
        }

        private int iHPAtHit;

        private int iComboBreakCounter;

        /// <summary>
        /// Zeroing the combo counter lets the next OnUpdate re-read the HP baseline. The fae gets
        /// 180 ticks of invincibility and knockback resistance 10, which returns to -1 when that
        /// time runs out.
        /// </summary>
        public void GoDash()
        {
            this.iComboBreakCounter = 0;
            this.iInvincibleTimeLeft = 180;
            this.xOwner.xBaseStats.iKnockbackResistance = 10;
            // Sets a fast spin. At difficulty 0, 3 × 0.97^n falls to 0.5 after about 59 ticks, and
            // only then can an attack start.
            fRotationSpeed = 3;
        }

        float fRotationSpeed;


        public bool bScaleAttacks;
        /// <summary>
        /// The instruction IDs match the server's SendClientInstruction calls. 0 carries the fly
        /// vector, 1 the blow direction, and 3 the return and blow spots as four floats.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            const byte byKill = 0;
            const byte byEnterCharge = 1;
            const byte byExitCharge = 2;
            const byte byThorn = 3;
            const byte byBottle = 4;

            if (byInstructionID == byKill)
            {
                this.Kill(new Vector2(afParams[0],afParams[1]));
            }
            else if (byInstructionID == byEnterCharge)
            {
                this.EnterBlow((int)afParams[0]);
            }
            else if (byInstructionID == byExitCharge)
            {
                this.ExitBlow();
            }
            else if (byInstructionID == byThorn)
            {
                this.ChangeAction(Action.ThornSpawn);
                v2ReturnSpot = new Vector2(afParams[0], afParams[1]);
                v2BlowSpot = new Vector2(afParams[2], afParams[3]);
            }
            else if (byInstructionID == byBottle)
            {
                this.Bottle();
            }
        }
        public override void OnClientUpdate()
        {
        }

        public override void OnUpdate()
        {
            //Basic Update
            if (!this.bActive)
            {
                return;
            }

            // Orbit radius 140, which makes the thorn placement radius 120.
            float iOrbitRadius = 140;

            this.fMaxDistance = iOrbitRadius - 20;

            if (!bInited)
            {
                this.fCurrentAngle = Microsoft.Xna.Framework.MathHelper.ToDegrees(Utility.Vector2ToRadiansReverse(SoG.Utility.Normalize(this.xOwner.xTransform.v2Pos - v2Origin)));
                this.fCurrentDistanceFromCenter = Vector2.Distance(v2Origin, xOwner.xTransform.v2Pos);

                bInited = true;
            }

            // The settled rotation speed, and the threshold below which attacks and new orbit
            // targets are allowed. At difficulty 0 it is 0.5.
            float fMinSpeed = 0.4f + (CAS.DifficultySetting + 1) * 0.1f;

            //Better Counters
            this.iExistCounter++;
            this.iCounter++;
            this.iNextHardUpdate--;
            this.iComboBreakCounter--;
            // This counter keeps falling below 0, so it equals 0 exactly once after each GoDash.
            this.iInvincibleTimeLeft--;

            if (iInvincibleTimeLeft == 0)
            {
                this.xOwner.xBaseStats.iKnockbackResistance = -1;
            }

            // Outside a combo window, the baseline follows current HP, so the next combo measures
            // its loss from the right value.
            if (this.iComboBreakCounter < 0)
            {
                iHPAtHit = xOwner.xBaseStats.iHP;
            }

            // Counters still tick for a dying fae, but movement and attacks stop.
            if (bGonnaDie)
            {
                return;
            }

            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                {
                    sSubAction = "";
                }
                else
                {
                    return;
                }
            }

            if (this.enCurrentAction == Action.Chillin)
            {
                // Every 60 ticks, once settled, the fae picks a new spin of 0.5 to 1.5 and a new
                // target radius. The speed decays only while it is above fMinSpeed, so once
                // settled the fae keeps drifting at that speed.
                if (iCounter % 60 == 0 && fRotationSpeed <= fMinSpeed)
                {
                    fRotationSpeed = 0.5f + (float)CAS.RandomInLogic.NextDouble();
                    fTargetDistance = 100 + CAS.RandomInLogic.Next(20);
                }

                if (fRotationSpeed > 0)
                {
                    fCurrentAngle += fRotationSpeed;

                    if (fRotationSpeed > fMinSpeed)
                    {
                        fRotationSpeed *= 0.97f;
                    }

                    if (fCurrentDistanceFromCenter != fTargetDistance)
                    {
                        // Eases 5% of the gap per tick and snaps once within 1, so the radius does
                        // settle exactly.
                        fCurrentDistanceFromCenter = MathHelper.Lerp(fCurrentDistanceFromCenter, fTargetDistance, 0.05f);

                        if (MathHelper.Distance(fCurrentDistanceFromCenter, fTargetDistance) <= 1)
                        {
                            fCurrentDistanceFromCenter = fTargetDistance;
                        }
                    }

                    float fAngle = MathHelper.ToRadians(fCurrentAngle);

                    // The position is set outright each tick rather than moved, so the orbit
                    // overrides any other motion.
                    this.xOwner.xTransform.v2Pos = SoG.Utility.RadiansToVector2(fAngle) * fCurrentDistanceFromCenter * v2PositionWarp + v2Origin;

                    Vector2 v2Direction = SoG.Utility.Normalize(v2Origin - xOwner.xTransform.v2Pos);
                    // Faces the fae toward the centre.
                    xOwner.xRenderComponent.SwitchAnimation(SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction));
                }

                // Attacks once more than 400 ticks have passed since the last thorn and the spin
                // has settled.
                if (iTimeAtLastOffensiveAction < (iExistCounter - 400) && fRotationSpeed <= fMinSpeed)
                {
                    if (iAttackNumber % 2 == 0)
                    {
                        // A root is skipped while the partner is blowing, but the attack number
                        // still advances, so a thorn comes next.
                        if (xAutumn.enCurrentAction != AutumnFaeAI.Action.BlowAttack)
                        {
                            this.ChangeAction(Action.RootAttack);
                            this.iCounter = 0;
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 8));
                        }

                        // The root does not update iTimeAtLastOffensiveAction. After RootAttack's
                        // 100 ticks, the thorn follows as soon as the fae is back in Chillin and
                        // settled.
                        iAttackNumber++;
                    }
                    else
                    {
                        this.ChangeAction(Action.ThornSpawn);
                        this.iCounter = 0;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 12));
                        iAttackNumber++;
                        this.iTimeAtLastOffensiveAction = iExistCounter;
                    }
                }
            }
            else if (enCurrentAction == Action.Dashing)
            {
            }
            else if (enCurrentAction == Action.TakingDamage)
            {
                // The hurt state lasts 40 ticks, then the fae returns to Chillin and broadcasts
                // the change with a counter reset.
                if (iCounter >= 40)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    this.SendAction(true);
                }
            }
            else if (enCurrentAction == Action.RootAttack)
            {
                // Root and thorn each last 100 ticks. The return to Chillin is not broadcast here.
                if (iCounter >= 100)
                {
                    
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.ThornSpawn)            
            {
                if (iCounter >= 100)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
        }
    }
}
