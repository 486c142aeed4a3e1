/*
 * Drives a boss enemy that circles a center point on a vertically squashed orbit, casts scattered
 * tornado spells, and on every third attack flies to an edge spot to perform a blow before flying
 * back. OnUpdate is the per-tick state machine, keyed on enCurrentAction plus a string sub-action,
 * and it advances the tick counters that the other methods read or reset. Hits, death and bottling
 * go through OnHitByAttack, OnDeathOverride, Kill and Bottle, which set bGonnaDie to freeze the
 * state machine. The server side decides state changes and mirrors them to clients through
 * SendAction messages, read by OnAdvancedNetworkMessage, and through numbered instructions handled
 * in InstructionsFromServer. Animation callbacks spawn the tornadoes and cosmetic effects.
 */
using System;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class AutumnFaeAI : EnemyBehaviour
    {
        /// <summary>
        /// False until the first active OnUpdate, which derives the orbit angle and radius from
        /// wherever the actor actually stands.
        /// </summary>
        private bool bInited;
        /// <summary>
        /// Ticks since the current action began; callers reset it to 0 on each action change, and
        /// TakingDamage and TornadoAttack end when it reaches a threshold.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Total active ticks, used as a clock against iTimeAtLastOffensiveAction for the 300-tick
        /// attack cooldown.
        /// </summary>
        private int iExistCounter = 0;
        /// <summary>
        /// Decremented every active tick; Kill and Bottle set it to 20000.
        /// </summary>
        private int iNextHardUpdate;
        private SoG.Item xTargetItem;

        /// <summary>
        /// Kill reads this partner's bGonnaDie to decide whether to pin this actor's HP at 1.
        /// </summary>
        public SummerFaeAI xSummer;
        public bool bGonnaDie;
        /// <summary>
        /// Defaults to 200; the constructor raises it to 1000 in RogueLike mode.
        /// </summary>
        public float fAggroDistance = 200f;
        private int iCurrentSpeed;
        /// <summary>
        /// Set to the fling direction by Kill and cleared on non-lethal hits.
        /// </summary>
        private Vector2 v2MoveDir = Vector2.Zero;
        /// <summary>
        /// Center of the orbit and reference point for the three blow spots.
        /// </summary>
        public Vector2 v2Origin = new Vector2(320, 360);
        /// <summary>
        /// Orbit angle in degrees; OnUpdate converts it to radians each tick before placing the
        /// actor.
        /// </summary>
        public float fCurrentAngle = 0;
        private int iRotationDir = 1;
        /// <summary>
        /// Radius the orbit eases toward; rerolled to 90–109 while chilling.
        /// </summary>
        private float fTargetDistance = 140;
        /// <summary>
        /// Per-axis scale on the orbit offset, so a radius of 100 reaches 100 units sideways but
        /// only 70 units vertically.
        /// </summary>
        public Vector2 v2PositionWarp = new Vector2(1, 0.7f);
        public float fCurrentDistanceFromCenter = 50;
        /// <summary>
        /// Which state OnUpdate runs; sSubAction refines it with "Wait", "returning" or "blowing".
        /// </summary>
        public Action enCurrentAction = Action.Chillin;
        public string sSubAction = "";
        /// <summary>
        /// Attack cycle position: values whose remainder mod 3 is 0 or 1 cast tornadoes, remainder
        /// 2 starts a blow.
        /// </summary>
        private int iAttackNumber = 0;
        /// <summary>
        /// Set once the cycle's next slot is a blow; ExitBlow clears it.
        /// </summary>
        public bool bNextAttackIsWind = false;
        /// <summary>
        /// Blow direction: 1 for the left spot, 2 for the top, 3 for the right; EnterBlow adds it
        /// to 12 to pick the blow animation.
        /// </summary>
        public int iWindDirection = 0;
        private int iCounterAtLastDash = 0;
        /// <summary>
        /// iExistCounter value at the last tornado cast; only the tornado callback updates it, not
        /// the blow.
        /// </summary>
        private int iTimeAtLastOffensiveAction = 0;
        /// <summary>
        /// While above 0, hits still count but do not push the actor into TakingDamage; GoDash sets
        /// it to 180.
        /// </summary>
        private int iInvincibleTimeLeft;
        private int iTimeFleeing;
        private bool bCantFlee = false;
        /// <summary>
        /// Degrees added to the orbit angle per tick while chilling; attacks wait until it drops to
        /// the difficulty-based leave rate.
        /// </summary>
        private float fRotationSpeed = 0;
		/// <summary>
		/// When true, the combat collider group is switched off for the whole blow and back on in
		/// ExitBlow.
		/// </summary>
		public bool bUntargetableInBlow = true;

		/// <summary>
		/// Point the actor flies to before blowing.
		/// </summary>
		private Vector2 v2BlowSpot;
		/// <summary>
		/// Orbit position recorded when the blow starts; the actor returns here so the orbit
		/// resumes where it left off.
		/// </summary>
		private Vector2 v2ReturnSpot;

        /// <summary>
        /// OnUpdate returns early for DodgeOut, NormalAttack and Dashing, so only Chillin,
        /// TakingDamage, TornadoAttack and BlowAttack have behaviour.
        /// </summary>
        public enum Action
        {
            Chillin,
            DodgeOut,
            Dashing,
            NormalAttack,
            TakingDamage,
            TornadoAttack,
            BlowAttack
        }

        public AutumnFaeAI(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
            
            if(SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000f;
            }
        }

        /// <summary>
        /// Only non-client peers run this: the fling vector points from the killer to the fae and
        /// is scaled by the killing attack's damage modifier, capped at 1.5, so a modifier of 2.0
        /// gives a vector of length 1.5 and 0.8 gives 0.8. The same components are sent as
        /// instruction 0 so clients call Kill with an identical vector.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = SoG.Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDmg = xKillingAP.xStats.fDamageModifier;

                if (fDmg > 1.5f) fDmg = 1.5f;
                v2Dir *= fDmg;
                
                Kill(v2Dir);
                SendClientInstruction(0, v2Dir.X, v2Dir.Y);
            }
        }

        /// <summary>
        /// The bGonnaDie guard makes repeated calls no-ops, so a server that already ran Kill is
        /// not affected by a duplicate request.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
            {
                return;
            }
            // While the linked Summer fae is not yet dying, HP is set back to 1, so this actor
            // keeps 1 HP.
            if (!xSummer.bGonnaDie)
            {
                xOwner.xBaseStats.iHP = 1;
            }
           

            SoG._Spells_BurnInstance.RemoveBurnInstanceFromActor(xOwner);
            iNextHardUpdate = 20000;
            xOwner.bDefeated = true;
            xOwner.xRenderComponent.SwitchAnimation(24, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            // Turning off combat colliders and ghosting movement stops further hits and lets the
            // flung body pass through other colliders.
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            v2MoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            // Turning off animation and position sync lets every peer play the death fling locally
            // instead of being overwritten by server updates.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            xOwner.bAutoSwitchToHitAnimation = false;
            bGonnaDie = true;
        }

        /// <summary>
        /// Like Kill but without a fling: movement is zeroed, a different animation plays and a
        /// damage-number timer is set; the server reaches it from a bug-catching hit and then sends
        /// instruction 4 so clients run it too.
        /// </summary>
        public void Bottle()
        {
            xOwner.bDefeated = true;
            xOwner.iDamageNumberMainLoop = 80;
            bGonnaDie = true;
            enCurrentAction = Action.Chillin;
            xOwner.xRenderComponent.SwitchAnimation(35);

            SoG._Spells_BurnInstance.RemoveBurnInstanceFromActor(xOwner);
            iNextHardUpdate = 20000;
            xOwner.bDefeated = true;
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            v2MoveDir = Vector2.Zero;
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            xOwner.bAutoSwitchToHitAnimation = false;

            SendClientInstruction(4);
        }

        /// <summary>
        /// Clears the sub-action but leaves iCounter alone, so callers that need a fresh timer
        /// reset it themselves.
        /// </summary>
        void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Only the server broadcasts; the write order of byte 1, action as int, sub-action string
        /// and reset flag must match the read order in OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if(SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage msg = CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);

                base.SendMessage(msg);
            }
        }

        /// <summary>
        /// Adds an impact effect unless the hit was shielded or effects are off; the effect shares
        /// the struck actor's transform so it follows that actor, raised by this fae's virtual
        /// height and drawn 10 units higher.
        /// </summary>
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && SoG.Program.game.bEffectsOn)
            {
                SoG.IEffect xEff = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                xEff.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEff.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// The first byte selects the payload: 0 sets the lock-on target, and a null target drops
        /// back to Chillin with a fresh counter; 1 mirrors an action sent by SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte byFunctionByte = msg.ReadByte();

            if(byFunctionByte == 0)
            {
                xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if(byFunctionByte == 1)
            {
                Action enNew = (Action)msg.ReadInt32();
                ChangeAction(enNew);
                // Read after ChangeAction because ChangeAction clears the sub-action.
                sSubAction = msg.ReadString();

                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }

        /// <summary>
        /// During a blow, hits are ignored entirely, including the base handling.
        /// </summary>
        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            if (enCurrentAction == Action.BlowAttack)
            {
                return;
            }
            if (iInvincibleTimeLeft <= 0 && enCurrentAction != Action.BlowAttack)
            {
                bool bHitByDeath = false;
                // A hit bottles the fae if the attack carries the BugCatch effect, or if it is a
                // physical attack by a player whose active equipment effects include CatchFlies.
                if (xAtPhase != null)
                {
                    if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(SoG.AttackStats.SpecialEffect.EffectType.BugCatch))
                    {
                        bHitByDeath = true;
                    }
                    else if(xAtPhase.xOwner != null && xAtPhase.xOwner as SoG.PlayerEntity != null && (xAtPhase.xOwner as SoG.PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(SoG.EquipmentInfo.SpecialEffect.CatchFlies) &&
                            xAtPhase.xStats.enAttackType == SoG.AttackStats.Type.Physical)
                    {
                        bHitByDeath = true;
                    }
                }
                if (bHitByDeath)
                {
                    Bottle();
                    return;
                }
                // The action is broadcast only when newly entering TakingDamage, so a flurry of
                // hits sends one message while each hit still restarts the 40-tick stagger.
                bool bSame = enCurrentAction == Action.TakingDamage;

                ChangeAction(Action.TakingDamage);
                iCounter = 0;
                if (!bSame)
                {
                    SendAction(true);
                }
            }

            // A combo runs until 180 ticks pass without a hit; iHPAtHit holds HP at the combo's
            // first hit. If HP drops more than 10% of max within one combo, GoDash fires. Example:
            // max 1000, combo start 800 gives 0.8; current 690 gives 0.69, and 0.79 < 0.8, so it
            // dashes.
            if (iComboBreakCounter <= 0)
                iHPAtHit = xOwner.xBaseStats.iHP;
            iComboBreakCounter = 180;
            float fHpRatioAtStart = iHPAtHit / (float)xOwner.xBaseStats.iMaxHP;
            float fCurRatio = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;

            if (fCurRatio + 0.1f < fHpRatioAtStart)
                GoDash();

            // Skipped when dying so the fling direction set by Kill survives the final hit.
            if (!bGonnaDie)
                v2MoveDir = Vector2.Zero;
            
            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        private int iComboBreakCounter = 0;
        private int iHPAtHit = 0;

        /// <summary>
        /// The first alterable event value selects the callback: 0 casts tornadoes, 10 shows the
        /// bottle-break effect, 11 shows an angry emote.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -12),
                    SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_AutumnFaeTornadoCast, 
                    SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                // The cast flash appears on every peer, but tornado spawning and cooldown timing
                // happen only on non-clients.
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    iTimeAtLastOffensiveAction = iExistCounter;
                    if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        return;
                    }

                    // If a season-change bagman is registered under key 0, each tornado is added
                    // to its affected entities.
                    Bagmen.SeasonChangeBagman xBagFall = null;
                    if (SoG.Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
                        xBagFall = SoG.Program.game.xEntityMaster.dbyxBagmen[0] as Bagmen.SeasonChangeBagman;

                    // Target count is 3 plus the difficulty, capped at +2, so difficulty 1 gives 4
                    // tornadoes; the loop stops after 150 attempts even if some placements keep
                    // failing.
                    int iBasicCount = 3 + Math.Min(2, SoG.CAS.DifficultySetting);
                    System.Collections.Generic.List<SoG._EnemySpells_Tornado> xCurrent = new System.Collections.Generic.List<SoG._EnemySpells_Tornado>();
                    int i = 0;

                    while (xCurrent.Count < iBasicCount && i < 150)
                    {
                        i++;
                        float fVelocity = 0.7f + 0.1f * SoG.CAS.DifficultySetting;
                        int iDestructionTime = 360;

                        Vector2 v2Pos = Vector2.Zero;

                        // The second tornado goes on a random player's position when one is found;
                        // otherwise, and for all other tornadoes, a random spot is chosen below.
                        if (xCurrent.Count == 1)
                        {
                            SoG.PlayerView xRand = SoG.Program.game._Players_GetRandomPlayer(false, SoG.CAS.RandomInLogic);

                            if (xRand != null)
                            {
                                v2Pos = xRand.xEntity.xTransform.v2Pos;
                            }
                        }
                        if (v2Pos == Vector2.Zero)
                        {
                            // With a home rectangle, any point inside it is used; without one, a
                            // ray of 150 units in a random direction is cast against static
                            // collision from the fae on odd attempts or a random player on even
                            // ones.
                            if (recHomeRectangle != Rectangle.Empty)
                            {
                                v2Pos = SoG.Utility.RandomizePositionInsideRectangle(recHomeRectangle, SoG.CAS.RandomInLogic);
                            }
                            else
                            {
                                Vector2 pos = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInLogic);
                                Vector2 v2CastPos = xOwner.xTransform.v2Pos;
                                if (i % 2 == 0)
                                {
                                    v2CastPos = SoG.Program.game._Players_GetRandomPlayer(true, SoG.CAS.RandomInLogic).xEntity.xTransform.v2Pos;
                                }
                                Vector2 goTo = SoG.Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2CastPos, v2CastPos + pos * 150, 5, 10, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                                // Rays blocked within 40 units are retried; otherwise the spot is
                                // 15–100% of the way along. Example: last free point 120 away and
                                // a roll of 0.5 gives 0.15 + 0.425 = 0.575, so 69 units out.
                                if (Vector2.Distance(goTo, v2CastPos) < 40)
                                {
                                    continue;
                                }
                                else
                                {
                                    goTo = Vector2.Lerp(v2CastPos, goTo, 0.15f + (float)(SoG.CAS.RandomInLogic.NextDouble() * 0.85f));
                                    v2Pos = goTo;
                                }
                            }
                        }

                        // A candidate within 25 units of an already placed tornado is discarded
                        // and the loop tries again.
                        bool bOkay = true;

                        for (int a = 0; a < xCurrent.Count; a++)
                        {
                            if (Vector2.Distance(v2Pos, xCurrent[a].xTransform.v2Pos) <= 25)
                            {
                                bOkay = false;
                            }
                        }
                        if (bOkay)
                        {
                            SoG._EnemySpells_Tornado xTo = SoG.Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpells_Tornado, xOwner,
                                v2Pos, true, fVelocity, iDestructionTime) as SoG._EnemySpells_Tornado;
                            // Each tornado lives 360 ticks, drifts in a random direction with a
                            // matching rotation, and gains the player collider layer so it can hit
                            // players.
                            xTo.iDestroyAt = 360;
                            xTo.v2Direction = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInLogic);
                            xTo.fCurrentRot = SoG.Utility.Vector2ToRadiansReverse(xTo.v2Direction);
                            xTo.fVelocity = fVelocity;
                            xTo.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
                            xTo.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = SoG.Utility.CreateIntMask(30);

                            // A red targeting circle marks each spawn point, and two watchers
                            // scale and fade it out.
                            SoG.SortedAnimated xRed = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xTo.xTransform.v2Pos, 
                                SoG.SortedAnimated.SortedAnimatedEffects.Targeting_Circle_Red, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xRed.xRenderComponent, 12, 1f, false, 50));
                            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRed.xRenderComponent, 12, 50, xRed, 1, 0));

                            xCurrent.Add(xTo);

                            if (xBagFall != null)
                                xBagFall.AddAffectedEntity(xTo);
                        }
                    }
                }
                return;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10)
            {
				// Plays a one-off break animation at the fae's position, loaded from region
				// content and clamped at its last frame.
				SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos,
					new SoG.Animation(0, 0, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elder Faes/Fall/Bottle/Break"), new Vector2(20, 21), 4, 32, 44, 25, 0, 0, 32, 
					SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.UseAnimationDefault, false, false, new SoG.AnimationInstruction[]{
						new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 21))})));
				return;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11)
			{
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(7, -17), SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
				return;
            }
        }

        /// <summary>
        /// Directions 1–3 map to animations 13–15, inside the 12–15 range that OnUpdate checks for
        /// blow particles; instruction 1 makes clients play the same animation.
        /// </summary>
        public void EnterBlow(int iDir)
        {
            xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + iDir), SoG.Animation.CancelOptions.IgnoreIfPlaying);
            base.SendClientInstruction(1, iDir);
            xOwner.bAutoSwitchToHitAnimation = false;
        }

        /// <summary>
        /// Switches to animation 20 plus the facing direction and restores combat colliders if the
        /// blow removed them; the "returning" sub-action makes OnUpdate fly the actor back to
        /// v2ReturnSpot and then resume chilling.
        /// </summary>
        public void ExitBlow()
        {
            xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection), SoG.Animation.CancelOptions.IgnoreIfPlaying);
			if (bUntargetableInBlow)
			{
				xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
			}
            base.SendClientInstruction(2);

            sSubAction = "returning";
            bNextAttackIsWind = false;

            if (!xOwner.bDefeated)
                xOwner.bAutoSwitchToHitAnimation = true;
        }

        /// <summary>
        /// Ends the current combo, gives 180 ticks in which hits don't stagger and knockback
        /// resistance is 10, and spins the orbit at 3 degrees per tick. At difficulty 0 the leave
        /// rate is 0.5, so decaying by 3% per tick takes about 59 ticks before attacks can start
        /// again.
        /// </summary>
        public void GoDash()
        {
            iComboBreakCounter = 0;

            iInvincibleTimeLeft = 180;
            xOwner.xBaseStats.iKnockbackResistance = 10;

            fRotationSpeed = 3;
        }

        /// <summary>
        /// Client-side mirror of server actions: 0 Kill with the fling vector, 1 EnterBlow, 2
        /// ExitBlow, 3 start a blow with return X, Y then blow X, Y, 4 Bottle.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0:
                    Kill(new Vector2(afParams[0], afParams[1]));
                    return;
                case 1:
                    EnterBlow((int)afParams[0]);
                    return;
                case 2:
                    ExitBlow();
                    return;
				case 3:
					ChangeAction(Action.BlowAttack);
					v2ReturnSpot = new Vector2(afParams[0], afParams[1]);
					v2BlowSpot = new Vector2(afParams[2], afParams[3]);
					return;
                case 4:
                    Bottle();
                    return;
            }
        }

        public override void OnClientUpdate()
        {

        }

        public override void OnUpdate()
        {
			// While inactive nothing runs, including the counters.
			if (!bActive)
			{
				return;
			}
            // Base radius for the blow spots, separate from the orbit's fTargetDistance.
            float fDistance = 140;

            if (!bInited)
            {
                fCurrentAngle = MathHelper.ToDegrees(SoG.Utility.Vector2ToRadiansReverse(SoG.Utility.Normalize(xOwner.xTransform.v2Pos - v2Origin)));
                fCurrentDistanceFromCenter = Vector2.Distance(v2Origin, xOwner.xTransform.v2Pos);
                bInited = true;
            }
            // Spin speed at or below which the fae may attack: 0.5 at difficulty 0 and 0.7 at
            // difficulty 2.
            float fLeaveRate = 0.4f + (SoG.CAS.DifficultySetting + 1) * 0.1f;

            // Counters advance before the dying check, so timers keep running after death.
            iExistCounter++;
            iCounter++;
            iNextHardUpdate--;
            iComboBreakCounter--;
            iInvincibleTimeLeft--;

            // Invincibility keeps counting below zero, so this reset to -1 runs once per GoDash,
            // on the tick it reaches exactly 0.
            if (iInvincibleTimeLeft == 0)
            {
                xOwner.xBaseStats.iKnockbackResistance = -1;
            }
            if (iComboBreakCounter < 0)
                iHPAtHit = xOwner.xBaseStats.iHP;

            // Once dying or bottled, no state logic runs.
            if (bGonnaDie)
                return;

            #region Special Updates

            // The "Wait" sub-action holds every state until iCounter is non-negative.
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

            #endregion

            switch (enCurrentAction)
            {
                case Action.Chillin:
                    {
                        // Every 60 ticks, once the spin has settled, a new speed of 0.5–1.5 and a
                        // new radius of 90–109 are rolled; a rolled speed at or below the leave
                        // rate stays as it is.
                        if (iCounter % 60 == 0 && fRotationSpeed <= fLeaveRate)
                        {
                            fRotationSpeed = (0.5f + (float)SoG.CAS.RandomInLogic.NextDouble());
                            fTargetDistance = (90 + SoG.CAS.RandomInLogic.Next(20));
                        }

                        if (fRotationSpeed > 0)
                        {
                            fCurrentAngle += fRotationSpeed;

                            // Speed decays by 3% per tick only while above the leave rate, so the
                            // orbit never stops.
                            if (fRotationSpeed > fLeaveRate)
                                fRotationSpeed *= 0.97f;
                            if (fCurrentDistanceFromCenter != fTargetDistance)
                            {
                                // The radius eases 5% of the remaining gap per tick and snaps once
                                // within 1 unit, so the inequality check stops running.
                                fCurrentDistanceFromCenter = MathHelper.Lerp(fCurrentDistanceFromCenter, fTargetDistance, 0.05f);

                                if (MathHelper.Distance(fCurrentDistanceFromCenter, fTargetDistance) <= 1)
                                    fCurrentDistanceFromCenter = fTargetDistance;
                            }
                            float flol = MathHelper.ToRadians(fCurrentAngle);

                            // The angle becomes a unit vector, scaled by the radius and the warp,
                            // then offset from the origin; the sprite then faces the center.
                            xOwner.xTransform.v2Pos = SoG.Utility.RadiansToVector2(flol) * fCurrentDistanceFromCenter * v2PositionWarp + v2Origin;

                            Vector2 v2Dir = SoG.Utility.Normalize(v2Origin - xOwner.xTransform.v2Pos);

                            xOwner.xRenderComponent.SwitchAnimation(SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir));
                        }
                        // An attack needs 300 ticks since the last tornado cast and a settled
                        // spin.
                        if (iTimeAtLastOffensiveAction < iExistCounter - 300 && fRotationSpeed <= fLeaveRate)
                        {
                            // With the counter at 0 and 1 tornadoes are cast; after the second
                            // cast the counter is 2, so the wind flag is raised for the coming
                            // blow.
                            if (iAttackNumber % 3 < 2)
                            {
                                ChangeAction(Action.TornadoAttack);
                                iCounter = 0;
                                xOwner.xRenderComponent.SwitchAnimation(10);
                                iAttackNumber++;
                                if (iAttackNumber % 3 == 2)
                                {
                                    bNextAttackIsWind = true;
                                }
                            }
                            else
                            {
								// The blow starts only while the actor is above y = 405; otherwise
								// nothing happens and the check repeats next tick.
								if (xOwner.xTransform.v2Pos.Y < 360f + 45f)
								{
									ChangeAction(Action.BlowAttack);

									v2ReturnSpot = xOwner.xTransform.v2Pos;

									// Candidates sit 180 units right, 180 left, and 126 up,
									// because the warp scales 180 by 0.7. With the default origin
									// (320, 360) these are (500, 360), (140, 360) and (320, 234).
									Vector2 v2Right = v2Origin + new Vector2(fDistance + 40f, 0f);
									Vector2 v2Top = v2Origin - new Vector2(0, fDistance + 40f) * v2PositionWarp;
									Vector2 v2Left = v2Origin - new Vector2(fDistance + 40f, 0f);

									// The side the actor is on picks right or left, and the nearer
									// of that spot and the top spot wins.
									if(v2Origin.X < xOwner.xTransform.v2Pos.X)
									{
										if(Vector2.Distance(xOwner.xTransform.v2Pos, v2Right) < Vector2.Distance(xOwner.xTransform.v2Pos, v2Top))
										{
											v2BlowSpot = v2Right;
										}
										else
										{
											v2BlowSpot = v2Top;
										}
									}
									else if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Left) < Vector2.Distance(xOwner.xTransform.v2Pos, v2Top))
									{
										v2BlowSpot = v2Left;
									}
									else
									{
										v2BlowSpot = v2Top;
									}

									if(v2BlowSpot == v2Top)
									{
										iWindDirection = 2;
									}
									else if(v2BlowSpot == v2Right)
									{
										iWindDirection = 3;
									}
									else if(v2BlowSpot == v2Left)
									{
										iWindDirection = 1;
									}

									// Clients receive the same return and blow spots so their copy
									// flies the same path.
									SendClientInstruction(3, v2ReturnSpot.X, v2ReturnSpot.Y, v2BlowSpot.X, v2BlowSpot.Y);
									iAttackNumber++;

									if (bUntargetableInBlow)
									{
										xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
									}
								}
                            }
                        }
                    }
                    break;
                case Action.DodgeOut://Ignore this for Autumn Fae
                    return;
                case Action.NormalAttack:
                    return;
                case Action.Dashing:
                    return;//no dashing in Autumn Fae.
                case Action.TakingDamage:
                    // The stagger lasts 40 ticks, then the fae resumes chilling and broadcasts
                    // with a counter reset.
                    if (iCounter >= 40)
                    {
                        ChangeAction(Action.Chillin);
                        iCounter = 0;
                        SendAction(true);
                    }
                    break;
				case Action.TornadoAttack: 
				    if (iCounter >= 100)
				    {
					    ChangeAction(Action.Chillin);
					    iCounter = 0;
				    }
				    break;
                case Action.BlowAttack:
					// Each tick closes 5% of the gap to the target, so from 180 units away it
					// takes about 43 ticks to get within the 20 units that trigger blowing.
					if (sSubAction != "returning")
					{
                        xOwner.xTransform.v2Pos = Vector2.Lerp(xOwner.xTransform.v2Pos, v2BlowSpot, 0.05f);
					}
					else
					{
						xOwner.xTransform.v2Pos = Vector2.Lerp(xOwner.xTransform.v2Pos, v2ReturnSpot, 0.05f);
						// On return, the actor snaps onto the recorded orbit point when within 1
						// unit and goes back to chilling; the break skips the particle and blowing
						// checks.
						if (Vector2.Distance(xOwner.xTransform.v2Pos, v2ReturnSpot) < 1f)
						{
							xOwner.xTransform.v2Pos = v2ReturnSpot;
							ChangeAction(Action.Chillin);
						}
						break;
					}

					// While a blow animation (12–15) is before frame 20, particles spawn every 10
					// ticks.
					if (SoG.Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 12, 15) && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 20 && iCounter % 10 == 0)
					{
						// The spawn point sits at the mouth offset, shifted left by 9 when facing
						// direction 2 and by 18 when facing direction 3.
						Vector2 v2CreatePos = xOwner.xTransform.v2Pos + new Vector2(9, -18);
						if (xOwner.byAnimationDirection == 2) v2CreatePos.X -= 9;
						else if (xOwner.byAnimationDirection == 3) v2CreatePos.X -= 18;

						Vector2 v2Dir = Vector2.Zero;
						if (xOwner.byAnimationDirection == 1)
						{
							v2Dir = Vector2.Normalize(new Vector2(0.5f, -0.5f));
						}
						else if (xOwner.byAnimationDirection == 2)
						{
							v2Dir = Vector2.Normalize(new Vector2(0.5f, 0.5f));
						}
						else
						{
							v2Dir = Vector2.Normalize(new Vector2(-0.5f, 0.5f));
						}

						// The base direction is rotated by up to 90 degrees using the visual
						// random source; particles start 20 units out and drift back toward the
						// mouth at 0.75 speed for 30 ticks.
						v2Dir = SoG.Utility.RotateDirectionVector(v2Dir, (MathHelper.Pi / 2) * (float)SoG.CAS.RandomInVisual.NextDouble());

						Vector2 v2NewPosition = v2CreatePos + v2Dir * 20;
						SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2NewPosition, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_AutumnFaeBlowParticle, -v2Dir * 0.75f, 30));
					}

					// Within 20 units of the blow spot, the sub-action switches to "blowing" so
					// EnterBlow runs only once per blow.
					if(sSubAction != "blowing" && Vector2.Distance(v2BlowSpot, xOwner.xTransform.v2Pos) < 20)
					{
						sSubAction = "blowing";
						EnterBlow(iWindDirection);
					}
                    break;
            }
        }
    }
}
