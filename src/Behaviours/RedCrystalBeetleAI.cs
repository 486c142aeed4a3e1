/*
 * Drives one enemy through wandering, winding up and spinning. OnUpdate advances a frame counter
 * and a state machine over Action values, and the animation callback turns a wind-up into a spin
 * whose direction, held in v2RandMoveDir, is added to the position every frame scaled by move
 * speed. Wall contacts and hits reflect that direction, and a bounce counter with a cooldown
 * decides when the boosted "SuperSpinsect" state ends. A server sends each new course to clients
 * as a numbered instruction with float parameters. Clients replay movement in OnClientUpdate, keep
 * a short history of local bounce positions, and snap to the server's position and direction when
 * the two disagree.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
	public class RedCrystalBeetleAI : EnemyBehaviour
	{
        /// <summary>
        /// Message codes, cast to byte and sent as the first value of each instruction, then
        /// matched in InstructionsFromServer and OnAdvancedNetworkMessage. Members take implicit
        /// values in order, so inserting or reordering one changes the wire value of every later
        /// member.
        /// </summary>
        public enum Instructions : byte
        {
            Action,
            Chase,
            Die,
            EnterSpinningMode,
            HardResetMovement,
            PauseSpinMode,
            SetMovementNoCounterReset
        }

        /// <summary>
        /// Sent as Int32 by SendAction and cast back on receipt, so the explicit values must agree
        /// between peers.
        /// </summary>
        public enum Action
        {
            Chillin = 0,
            Walkin = 1,
            NormalAttack = 2,
            TakingDamage = 3,
            SpecialAttack = 4,
            InPause = 5,
        }
        /// <summary>
        /// Frame counter raised once per OnUpdate. It is compared with iCounterAtLastSpin to space
        /// out spins, and network messages can reset it to 0.
        /// </summary>
        private int iCounter;
		/// <summary>
		/// Per-frame movement direction; zero means standing still. During a spin it is the
		/// direction that walls and hits reflect, and after Kill it holds the fly-away vector.
		/// </summary>
		public Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Countdown lowered every OnUpdate. When it reaches zero or below while Chillin or
        /// InPause, the state machine picks its next step.
        /// </summary>
        private int iNextHardUpdate;
        private Item xTargetItem;

        /// <summary>
        /// Set once by Kill. After that, further Kill calls, the living part of OnUpdate and the
        /// course-correction instructions all return early.
        /// </summary>
        private bool bGonnaDie;

        /// <summary>
        /// Client position at its latest own wall bounce, compared with v2LatestServerBounce to
        /// decide whether to snap.
        /// </summary>
        private Vector2 v2LatestLocalBounce = Vector2.Zero;
        private Vector2 v2LatestServerBounce = Vector2.Zero;

        private SoundSystem.CueWrapper cueMovementSound;
        private SoundSystem.CueWrapper cueSpinSound;

        /// <summary>
        /// Super bounces left. A strong hit sets it to 2 and wall contacts spend it at most once
        /// per cooldown window. While it is above zero the beetle gets the flat speed bonus and
        /// leaves ghost images; once spent it can go below zero.
        /// </summary>
        private int iBounced;
        /// <summary>
        /// Frames before another wall contact may spend a bounce. It is set to 20 and counts down
        /// only while iBounced is above zero.
        /// </summary>
        private int iSuperBounceCooldown;
        private int iCurrentSpeed;

        /// <summary>
        /// Set to 20 when a spin starts off clients and sent to clients with EnterSpinningMode.
        /// Each callback with value 1 lowers it by one.
        /// </summary>
        public int iSpinsLeft;

        
        public Action enCurrentAction;
        /// <summary>
        /// Starts at -180, so the first Chillin check (iCounter &gt; iCounterAtLastSpin + 10)
        /// passes at once. Hits outside a spin subtract 30 from it, which brings the next spin
        /// closer.
        /// </summary>
        private int iCounterAtLastSpin = -180;

        /// <summary>
        /// Set true by a strong hit during a spin and false once the super bounces run out.
        /// </summary>
        public bool bCanDamageCrystal;

        /// <summary>
        /// Wall bounces since the last course reset. As a ushort it wraps at 65536, and the
        /// server's copy travels as a float and is cast back to ushort.
        /// </summary>
        private ushort iNumberOfBounces;
        /// <summary>
        /// Client-only history mapping bounce number to local position. The server's later
        /// HardResetMovement for a bounce is checked against the entry with the same number.
        /// </summary>
        private Dictionary<ushort, Vector2> div2SavedBouncePositions = new Dictionary<ushort, Vector2>();

        /// <summary>
        /// Flat speed bonus used while iBounced is above zero. It defaults to 2, may be lowered on
        /// a server by client delay, and is copied to clients with EnterSpinningMode.
        /// </summary>
        private float fMaxMoveSpeedFlatAdd = 2.0f;

        public SpinsectChallengeCrystal xCrystal;
        /// <summary>
        /// Clone of the spin attack that hits enemies and dynamic environment, made only in one
        /// rogue-like challenge room. It is registered on a strong hit and unregistered on pause,
        /// end, death or when the bounces run out.
        /// </summary>
        public AttackPhase xAttackPhaseVSEnemies;

        /// <summary>
        /// Catch-up frames a client still has to simulate after a snap, capped at 10 from its
        /// delay.
        /// </summary>
        private int iExtraClientLoops;
        /// <summary>
        /// Guards OnClientUpdate so the nested extra step cannot recurse again.
        /// </summary>
        private bool bInExtraLoop;

        /// <summary>
        /// Frames until OnClientUpdate turns position and animation sync back on; 0 means nothing
        /// is pending.
        /// </summary>
        private int iSyncPositionIn;

        /// <summary>
        /// Cleared by ChangeAction and sent with Action messages. The value "Wait" halts OnUpdate
        /// until iCounter is non-negative.
        /// </summary>
        public string sSubAction = "";


        /// <summary>
        /// Binds the behaviour to its enemy. Rogue-like mode raises the aggro distance to 1000.
        /// </summary>
        public RedCrystalBeetleAI(Enemy xEnemy)
		{
			this.xOwner = xEnemy;
			if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
			{
				this.fAggroDistance = 1000.0f;
			}
		}


        /// <summary>
        /// Runs everywhere except on clients. The direction from the killer to this enemy is scaled
        /// by the killing attack's damage modifier, capped at 1.5, and becomes the fly vector. Kill
        /// applies it here, and a Die instruction sends it to clients. Example: killer at (0,0),
        /// enemy at (3,4) and modifier 2 give (0.6,0.8) × 1.5 = (0.9,1.2).
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
			if(Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) {
				return;
			}
			
			
            Vector2 v2FlyDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

            float fMagnitude = xKillingAP.xStats.fDamageModifier;
            if (fMagnitude > 1.5f) fMagnitude = 1.5f;
            v2FlyDir *= fMagnitude;

            Kill(v2FlyDir);
            SendClientInstruction((byte)Instructions.Die, v2FlyDir.X, v2FlyDir.Y);
        }

        /// <summary>
        /// Puts the beetle into its death state; bGonnaDie makes repeat calls do nothing. It stops
        /// the spin sound, drops the enemy-hitting clone and the mushroom trigger, plays the death
        /// animation, and ghosts the movement colliders with combat colliders off.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
                return;

            if (cueSpinSound != null) { cueSpinSound.Stop(); cueSpinSound = null; }
            if (xAttackPhaseVSEnemies != null) xAttackPhaseVSEnemies.UnregisterCurrent();

            Program.GetTheGame().xSoundSystem.PlayCue("Spinsect_Death", xOwner, true, false);

            BlindingMushroom.AdditionalTriggers.Remove(xOwner.xTransform);
            iNextHardUpdate = 20000;
            xOwner.xRenderComponent.SwitchAnimation(101, Animation.CancelOptions.IgnoreIfPlaying);
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            v2RandMoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            // With both sync flags off, this instance plays out the death from its own state
            // rather than following server position and animation.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            // Set after the teardown, so the early return above only skips calls that come after a
            // completed Kill.
            bGonnaDie = true;
            enCurrentAction = Action.TakingDamage;
        }

        /// <summary>
        /// Every state change made through here drops sSubAction, including a pending "Wait";
        /// direct writes to enCurrentAction elsewhere keep it.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Only a server sends this. The field order byte, Int32, string, bool must match the
        /// reader in OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);

                msg.Write((byte)Instructions.Action);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);

                SendMessage(msg);
            }
        }


        /// <summary>
        /// During a spin the body collider ghosts through the world and receives only the special
        /// static outline layer. Leaving a spin restores non-ghost movement and normal receiving.
        /// </summary>
        public void SetSpinColliders(bool bInSpin)
        {
            if (bInSpin)
            {
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);//Set whole-body collider to ghost in regards to world
                xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;//Allow receiving special only instead
                xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            }
            else
            {
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = false;
            }
        }
        

        /// <summary>
        /// Handles wall contact only while spinning; contacts with players, NPCs and enemies change
        /// nothing here.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (enCurrentAction != Action.SpecialAttack)
                return;

			IEntity xEntity = xCollisionData.xOtherEntity;
			if (xEntity != null && (xEntity is PlayerEntity || xEntity is NPC || xEntity is Enemy))
				return;

			// Touching the challenge crystal clears the attack handle that a strong hit set.
			if(xEntity is DynamicEnvironment && xEntity is SpinsectChallengeCrystal && xOwner.xAttackPhase != null) {
				xOwner.xAttackPhase.xStats.sAttackHandle = "";
			}

            if (v2RandMoveDir != Vector2.Zero)
            {
                // Reflects only when the direction points into the surface, measured as the sum of
                // per-axis differences to the normal being at least 2. Example: moving (0,-1)
                // against normal (0,1) gives 0 + 2 = 2 and reflects, while moving (0.6,0.8) gives
                // 0.6 + 0.2 = 0.8 and keeps going.
                if(MathHelper.Distance(v2RandMoveDir.X, xCollisionData.v2CollisionNormal.X)+MathHelper.Distance(v2RandMoveDir.Y, xCollisionData.v2CollisionNormal.Y) >= 2.0f) {
                    // Mirrors the reversed incoming angle about the normal's angle: out = normal −
                    // (in − normal). A head-on hit has a reversed direction equal to the normal,
                    // so fAngle is 0 and the output angle is the normal's own.
                    float fInAngle = Utility.Vector2ToRadiansReverse(-v2RandMoveDir);
                    float fOfNormalAngle = Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);
                    float fAngle = fInAngle - fOfNormalAngle;
                    float fOutAngle = fOfNormalAngle - fAngle;
                    v2RandMoveDir = Utility.RadiansToVector2(fOutAngle);
                }
            }

            // At most one super bounce is spent per 20-frame window, so several contacts close
            // together count once. Clearing the clone's hit list lets it hit the same targets
            // again after each spent bounce.
            if (iSuperBounceCooldown <= 0)
            {
                iBounced--;
                iSuperBounceCooldown = 20;
                if (xAttackPhaseVSEnemies != null)
                    xAttackPhaseVSEnemies.lxHitEntities.Clear();
            }

            // Out of bounces: crystal damage ends and the attack handle, the enemy-hitting clone
            // and the mushroom trigger are dropped. Later contacts keep taking this branch while
            // iBounced stays at or below zero.
            if (iBounced <= 0)
            {
                bCanDamageCrystal = false;
                if (xOwner.xAttackPhase != null)
                {
                    xOwner.xAttackPhase.xStats.sAttackHandle = "";
                    if (xAttackPhaseVSEnemies != null)
                        xAttackPhaseVSEnemies.UnregisterCurrent();
                    BlindingMushroom.AdditionalTriggers.Remove(xOwner.xTransform);
                }
            }
            else
            {
                Program.game.xSoundSystem.PlayCue("Spinsect_Wallbounce", xOwner, false, false);
                // When heading upward, this finds where the path crosses y = 358. If that X lies
                // within 34 left of 284 or 34 right of 356, the beetle is steered at (290,358) or
                // (347,358) instead. Example: at (270,458) moving (0,-1), fDiffY 100 gives a
                // multiplier of 100 and impact X 270, which is inside 250..284, so it aims at
                // (290,358).
                if (v2RandMoveDir.Y < 0)
                {
                    float fDiffY = xOwner.xTransform.v2Pos.Y - 358;
                    float fMultPointOfReferenceY = fDiffY / Math.Abs(v2RandMoveDir.Y);


                    float fPointOfImpactX = v2RandMoveDir.X * fMultPointOfReferenceY + xOwner.xTransform.v2Pos.X;
                    float fMargin = 34;

                    if(fPointOfImpactX >= 284-fMargin && fPointOfImpactX <= 284) {
                        v2RandMoveDir = Utility.Normalize(new Vector2(290,358)-xOwner.xTransform.v2Pos);
                    }
                    else if(fPointOfImpactX >= 356 && fPointOfImpactX <= 356+fMargin) {
                        v2RandMoveDir = Utility.Normalize(new Vector2(347,358)-xOwner.xTransform.v2Pos);
                    }
                }
            }

            // Counted on every role, so client and server number bounces the same way from the
            // last reset.
            iNumberOfBounces++;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                v2LatestLocalBounce = xOwner.xTransform.v2Pos;
                div2SavedBouncePositions[iNumberOfBounces] = v2LatestLocalBounce;
                // Trims the history to the newest 15 bounce numbers. The ushort cast keeps the
                // removed key matching across the wrap.
                if (div2SavedBouncePositions.Count > 15)
                    div2SavedBouncePositions.Remove((ushort)(iNumberOfBounces - 15));
            }

            // Sends position, new direction and bounce number, so clients can check their own
            // state at that same bounce.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendClientInstruction((byte)Instructions.HardResetMovement, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, iNumberOfBounces);

        }


        /// <summary>
        /// Reacts when the beetle's own attack reaches a player. A perfect guard pauses the spin, a
        /// plain shield block deflects it, and an unshielded hit only adds a hit effect.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {

			
			IEntity xHitEntity = xBaseStats.xOwner;
			
			if(xHitEntity is PlayerEntity) {
				if(xAtColData.bShielded) {
					PlayerEntity xOwnerPlayer = xHitEntity as PlayerEntity;
					// Perfect guard: knockback resistance goes to -1, the spin pauses, and a
					// 460-frame countdown runs before InPause restarts spinning. The mushroom
					// trigger is also dropped.
					if(xBaseStats.iPerfectGuardBonus > 0) {
						xOwner.xBaseStats.iKnockbackResistance = -1;
						PauseSpin();
						iNextHardUpdate = 460;
						iCounterAtLastSpin = iCounter;
						BlindingMushroom.AdditionalTriggers.Remove(xOwner.xTransform);
						return;
					}
					else if(v2RandMoveDir != Vector2.Zero) {
						
						// By default the deflection normal is the blocking player's facing.
						Vector2 v2DirToHit = Utility.AnimationDirectionToVector2(xOwnerPlayer.byAnimationDirection);
						
						
						
						// The normal becomes the direction from beetle to player instead when the
						// player's position disagrees with the shield index. That means index 0
						// with a smaller player Y, 1 with a larger X, 2 with a larger Y, or 3 with
						// a smaller X.
						bool bOverride = false;
						if(xBaseStats.iInShield == 0 && xBaseStats.xOwner.xTransform.v2Pos.Y < xOwner.xTransform.v2Pos.Y) {
							bOverride = true;
						}
						else if(xBaseStats.iInShield == 1 && xBaseStats.xOwner.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X) {
							bOverride = true;
						}
						else if(xBaseStats.iInShield == 2 && xBaseStats.xOwner.xTransform.v2Pos.Y > xOwner.xTransform.v2Pos.Y) {
							bOverride = true;
						}
						else if(xBaseStats.iInShield == 3 && xBaseStats.xOwner.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X) {
							bOverride = true;
						}
						if(bOverride) {
							v2DirToHit = Utility.Normalize(xBaseStats.xOwner.xTransform.v2Pos - xOwner.xTransform.v2Pos);
						}
						
						// Same reflection as in OnMovementCollision, about the chosen normal.
						float fInAngle = Utility.Vector2ToRadiansReverse(-v2RandMoveDir);
						float fOfNormalAngle = Utility.Vector2ToRadiansReverse(v2DirToHit);
						float fAngle = fInAngle - fOfNormalAngle;
						float fOutAngle = fOfNormalAngle - fAngle;
						v2RandMoveDir = Utility.RadiansToVector2(fOutAngle);
						
						// Resets the bounce numbering before sending the new course. iBounced goes
						// out without the +100 marker, so clients play the wall-bounce sound.
						ResetBounceCount();
						SendClientInstruction((byte)Instructions.SetMovementNoCounterReset,
							xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, iBounced);
					}
				}
				else {


					// Unshielded hit: the effect starts at the impact point, follows the hit
					// entity's transform, and is raised by the beetle's virtual height plus 10
					// render units.
					if (Program.game.bEffectsOn) 
					{
						IEffect effect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                            SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded));

						effect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
						effect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
						effect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
					}
				}
			}
        }

        /// <summary>
        /// The first byte picks the layout. Chase reads the locked-on actor and, if there is none,
        /// returns to Chillin with the counter at 0. Action reads Int32, string and bool in
        /// SendAction's order; the string overwrites the empty sub-action that ChangeAction set.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
			byte byInstruction = msg.ReadByte();
			if(byInstruction == (byte)Instructions.Chase) {
				xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
			}
            else if (byInstruction == (byte)Instructions.Action)
            {
                Action enNewAction = (Action)msg.ReadInt32();
                ChangeAction(enNewAction);
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                    iCounter = 0;
            }
        }

        /// <summary>
        /// Called whenever a new course is set, so client and server restart numbering together and
        /// old history cannot match a new server bounce.
        /// </summary>
        public void ResetBounceCount()
        {
            div2SavedBouncePositions.Clear();
            iNumberOfBounces = 0;
        }
        
        /// <summary>
        /// Hits do nothing while the beetle stands still. Outside a spin a hit stops movement and
        /// brings the next spin 30 frames closer. Inside a spin a hit with non-negative breaking
        /// power launches the beetle away from the attacker as a super bounce.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (v2RandMoveDir == Vector2.Zero) return;

            if (!bGonnaDie && enCurrentAction != Action.SpecialAttack)
                v2RandMoveDir = Vector2.Zero;
            
            if(enCurrentAction == Action.SpecialAttack)
            {
                // Negative breaking power returns here, which also skips the base handler.
                if (xAtPhase.xStats.iBreakingPower < 0) return;

                Vector2 v2OwenerPos = xAtPhase.xOwner.xTransform.v2Pos;
                v2RandMoveDir = Utility.Normalize(xOwner.xTransform.v2Pos - v2OwenerPos);

                // Same upward projection as in OnMovementCollision, but with a 60-unit margin, and
                // with y 115 instead of 358 in rogue-like mode.
                if (v2RandMoveDir.Y < 0)
                {
                    int iArenaHeight = 358;
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        iArenaHeight = 115;

                    float fDiffY = xOwner.xTransform.v2Pos.Y - iArenaHeight;
                    float fMultPointOfReferenceY = fDiffY / Math.Abs(v2RandMoveDir.Y);


                    float fPointOfImpactX = v2RandMoveDir.X * fMultPointOfReferenceY + xOwner.xTransform.v2Pos.X;
                    float fMargin = 60;

                    if (fPointOfImpactX >= 284 - fMargin && fPointOfImpactX <= 284)
                    {
                        v2RandMoveDir = Utility.Normalize(new Vector2(290, iArenaHeight) - xOwner.xTransform.v2Pos);
                    }
                    else if (fPointOfImpactX >= 356 && fPointOfImpactX <= 356 + fMargin)
                    {
                        v2RandMoveDir = Utility.Normalize(new Vector2(347, iArenaHeight) - xOwner.xTransform.v2Pos);
                    }
                }

                // Grants two super bounces. Setting the cooldown means wall contact in the next 20
                // frames does not spend one.
                iSuperBounceCooldown = 20;
                iBounced = 2;
                bCanDamageCrystal = true;
                if (xOwner.xAttackPhase != null)
                {
                    xOwner.xAttackPhase.xStats.sAttackHandle = "SuperSpinsect";
                    // Only in this challenge room does the clone start hitting enemies and the
                    // beetle become a mushroom trigger.
                    if (xAttackPhaseVSEnemies != null && CAS.GameMode == StateMaster.GameModes.RogueLike && Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival01_RedSpinsectsAndMushroom)
                    {
                        xAttackPhaseVSEnemies.RegisterCurrent();
                        BlindingMushroom.AdditionalTriggers.Add(xOwner.xTransform);
                    }
                }
                Program.game.xSoundSystem.PlayCue("Spinsect_Hit", xOwner, false, false);

                ResetBounceCount();
                // Adding 100 marks a strong hit. Clients subtract it again and play the hit sound
                // instead of the wall-bounce sound.
                SendClientInstruction((byte)Instructions.SetMovementNoCounterReset, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, iBounced + 100);
            }
            else
            {
                iCounterAtLastSpin -= 30;
            }
            
            base.OnHitByAttack(xAtColData, xAtPhase);
        }

		/// <summary>
		/// Client side of SendClientInstruction. Parameter positions for each instruction must
		/// match what the sender passes.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
            if (byInstructionID == (byte)Instructions.Die)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == (byte)Instructions.EnterSpinningMode)
            {
                // EnterSpinningMode: the client stops taking server position and animation and
                // copies spin count, direction, start position and speed bonus. It then runs extra
                // render updates to make up for its delay.
                xOwner.bSyncNetworkPosition = false; xOwner.bSyncAnimationWithServer = false;
                iSpinsLeft = (int)afParams[0];
                v2RandMoveDir	= new Vector2(afParams[1], afParams[2]);
                xOwner.xTransform.SetBoth(new Vector2(afParams[3], afParams[4]));
                fMaxMoveSpeedFlatAdd = afParams[5];
                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(16 + xOwner.byAnimationDirection));
                enCurrentAction = Action.SpecialAttack;
                xOwner.xBaseStats.fCurrentMoveSpeedMod = 0;
                ResetBounceCount();
                // Catch-up is capped at 10 frames: a 14-frame delay gives 10, a 4-frame delay
                // gives 4.
                iExtraClientLoops = CAS.ClientDelayInFrames > 10 ? 10 : CAS.ClientDelayInFrames;
                for (int i = 0; i < iExtraClientLoops; i++)
                    xOwner.xRenderComponent.Update(); //Do an immediate update to change animation frame and play sfx
            }
            else if (byInstructionID == (byte)Instructions.PauseSpinMode)
            {
                // PauseSpinMode carries position and knockback push; EndSpin sends a zero push.
                // PauseSpin writes the push only off clients, so the value received here is kept.
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                xOwner.xTransform.v2SmoothPush = new Vector2(afParams[2], afParams[3]);
                PauseSpin();
            }
            else if (byInstructionID == (byte)Instructions.SetMovementNoCounterReset)
            {
                // Ignored after death, so the fly-away direction is not overwritten.
                if (bGonnaDie)
                    return;
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                iBounced = (int)afParams[4];
                ResetBounceCount();

                bool bNoCounterReset = false;
                // Decodes the +100 marker: 102 becomes 2 bounces with the hit sound, while 1 stays
                // 1 with the wall-bounce sound.
                if(iBounced > 100) {
                    bNoCounterReset = true;
                    iBounced -= 100;
                }

                // Matches the 20-frame cooldown the server set with the new course.
                if (iBounced > 0)
                    iSuperBounceCooldown = 20;
                
                if (bNoCounterReset)
                    Program.game.xSoundSystem.PlayCue("Spinsect_Hit", xOwner, false, false);
                else
                    Program.game.xSoundSystem.PlayCue("Spinsect_Wallbounce", xOwner, false, false);
                iExtraClientLoops = CAS.ClientDelayInFrames > 10 ? 10 : CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == (byte)Instructions.HardResetMovement)
            {
                if (bGonnaDie)
                    return;
                // The server's bounce number at the moment it reflected.
                ushort iAtCount = (ushort)afParams[4];

                // Same bounce number on both sides: the client takes the server's direction. It
                // snaps position and schedules catch-up frames only if the two bounce points are
                // more than 5 units apart.
                if (iAtCount == iNumberOfBounces) {
                    Vector2 v2OldNew = new Vector2(afParams[0], afParams[1]);
                    v2LatestServerBounce = v2OldNew;
                    Vector2 v2DirNew = new Vector2(afParams[2], afParams[3]);
                    if(CAS.DebugAssert() && Vector2.Distance(v2DirNew, v2RandMoveDir) > 0.001f)
                        CAS.AddChatMessage("Course corrected from " + v2RandMoveDir + " to " + v2DirNew);
                    v2RandMoveDir = v2DirNew;

                    if (Vector2.Distance(v2LatestServerBounce, v2LatestLocalBounce) > 5) {
                        v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                        xOwner.xTransform.SetBoth(v2LatestServerBounce);
                        iExtraClientLoops = CAS.ClientDelayInFrames > 10 ? 10 : CAS.ClientDelayInFrames;
                        iNumberOfBounces = iAtCount;
                        if(CAS.DebugAssert())
                            CAS.AddChatMessage("Position corrected from " + v2LatestLocalBounce + " to " + v2LatestServerBounce);
                    }
                }
                else {
                    // Numbers differ. If the client has no record of that bounce, or recorded it
                    // at a different spot, it snaps to the server's bounce, adopts its number, and
                    // drops saved entries for the next 9 numbers from the wrong course. An exact
                    // match means the client already took that bounce, and nothing changes.
                    Vector2 v2OldNew = new Vector2(afParams[0], afParams[1]);
                    if (!div2SavedBouncePositions.ContainsKey(iAtCount) || div2SavedBouncePositions[iAtCount] != v2OldNew) {
                        v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                        v2LatestServerBounce = v2OldNew;
                        xOwner.xTransform.SetBoth(v2OldNew);
                        iExtraClientLoops = CAS.ClientDelayInFrames > 10 ? 10 : CAS.ClientDelayInFrames;
                        iNumberOfBounces = iAtCount;

                        CAS.DebugChat("Did gigareset!");

                        for (int i = iAtCount + 1; i < iAtCount + 10; i++)
                            div2SavedBouncePositions.Remove((ushort)i);
                    }
                }
            }
		}

        /// <summary>
        /// Raises the move-speed modifier by 0.025 per call while it is below 2, so from the spin's
        /// start value of 0 it reaches about 2 in 80 calls. During animations 16 to 19 it also
        /// emits one dust particle per call at an angle from 0 to π, with speed from 1.2 to 2.45.
        /// </summary>
        public void UpdateSpinSpeed()
        {
            if(xOwner.xBaseStats.fCurrentMoveSpeedMod < 2.0f)
                xOwner.xBaseStats.fCurrentMoveSpeedMod += 0.025f;

            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 19))
            {
                for (int i = 0; i < 1; i++)
                {
                    float f = MathHelper.Pi * i + (float)CAS.RandomInVisual.NextDouble() * MathHelper.Pi;
                    Vector2 v2 = Utility.RadiansToVector2(f);

                    float fRand1 = (float)CAS.RandomInVisual.NextDouble();

                    _Effect_MovingAnimated vfx = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01,
                        v2 * (1.2f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 1.25f)),
                        20 + (int)(5 * fRand1),
                        10,
                        0.9f,
                        RenderMaster.SubRenderLayer.Unregistered));
                    vfx.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight - 10;

                    ((AnimatedRenderComponent)vfx.xRenderComponent).fAnimationTimeWarp = 1.3f;
                    vfx.fRotationMod = (float)CAS.RandomInVisual.NextDouble() * 0.5f - 0.25f;
                }
            }
        }

        /// <summary>
        /// Does nothing when already Chillin. Otherwise it stops spinning and returns to Chillin,
        /// and sync comes back after the client delay as iSyncPositionIn counts down in
        /// OnClientUpdate. It sends PauseSpinMode with a zero push.
        /// </summary>
        public void EndSpin()
        {
            if (enCurrentAction == Action.Chillin)
                return;
            if (cueSpinSound != null) { cueSpinSound.Stop(); cueSpinSound = null; }
            if (xAttackPhaseVSEnemies != null) xAttackPhaseVSEnemies.UnregisterCurrent();
            iSyncPositionIn = CAS.ClientDelayInFrames;
            enCurrentAction = Action.Chillin;
            v2RandMoveDir = Vector2.Zero;
            iBounced = 0;
            xOwner.xBaseStats.fCurrentMoveSpeedMod = 1.0f;
            SendClientInstruction((byte)Instructions.PauseSpinMode, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, 0f, 0f);
        }

        /// <summary>
        /// Shakes the camera, switches to animation 200, restores normal colliders and enters
        /// InPause. Off clients it pushes the beetle back by 20 times its reversed direction, so
        /// (1,0) gives (-20,0). The push must be computed before the direction is zeroed below.
        /// </summary>
        public void PauseSpin()
        {
            Program.game.xCamera.SetShake(30);
            xOwner.xRenderComponent.SwitchAnimation(200);
            SetSpinColliders(false);
            if (cueSpinSound != null) { cueSpinSound.Stop(); cueSpinSound = null; }
            if (xAttackPhaseVSEnemies != null) xAttackPhaseVSEnemies.UnregisterCurrent();
            enCurrentAction = Action.InPause;
            iBounced = 0;
            Vector2 v2Knockback = Vector2.Zero;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                v2Knockback = -v2RandMoveDir * 20;
                xOwner.xTransform.v2SmoothPush = v2Knockback;
            }
            
            v2RandMoveDir = Vector2.Zero;
            xOwner.xBaseStats.fCurrentMoveSpeedMod = 1.0f;
            SendClientInstruction((byte)Instructions.PauseSpinMode, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2Knockback.X, v2Knockback.Y);
        }

        /// <summary>
        /// The first alterable value of the animation event picks the step. 0 starts a spin, 1
        /// renews the spin attack and colliders, 5 restarts the movement sound, and 10 throws shell
        /// effects.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                if (cueSpinSound != null) { cueSpinSound.Stop(); cueSpinSound = null; }
                cueSpinSound = Program.game.xSoundSystem.PlayCue("Spinsect_SpinLoop", xOwner, false, false);
                
                // Off clients only: the spin setup is decided here and sent to clients, which
                // apply it in InstructionsFromServer.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iSpinsLeft = 20;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(16 + xOwner.byAnimationDirection));
                    xOwner.xAttackPhase.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        xOwner.xAttackPhase.xStats.iBreakingPower = 0;
                    xOwner.xBaseStats.fCurrentMoveSpeedMod = 0;
                    xOwner.xBaseStats.iKnockbackResistance = 4;
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike && Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival01_RedSpinsectsAndMushroom)
                    {
                        // The clone hits only enemies and dynamic environment, at five times
                        // damage.
                        xAttackPhaseVSEnemies = xOwner.xAttackPhase.CloneCurrent();
                        xAttackPhaseVSEnemies.xStats.fDamageModifier = 5.0f;
                        xAttackPhaseVSEnemies.lenLayers.Clear();
                        xAttackPhaseVSEnemies.lenLayers.Add(Collider.ColliderLayers.Enemies);
                        xAttackPhaseVSEnemies.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    }

                    // Aims at the locked-on player if there is one, otherwise in a random
                    // direction.
                    if(xPlayerLockedOnto != null)
                        v2RandMoveDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    else
                        v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);

                    ResetBounceCount();

                    // On a server with base move speed above 1.4, the bonus shrinks with the worst
                    // client's delay, capped at 10. Example: base 1.9 and delay 6 give 2 − 0.6 ×
                    // 0.5 = 1.7. Otherwise the previous value stays.
                    float fBaseMoveSpeedDiff = xOwner.xBaseStats.fBaseMoveSpeed - 1.4f;
                    if(fBaseMoveSpeedDiff > 0 && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
						fMaxMoveSpeedFlatAdd = 2 - Math.Min(10, CAS.FrameDelayOfWorstClient)/10.0f*fBaseMoveSpeedDiff;
					}
					
                    SendClientInstruction((byte)Instructions.EnterSpinningMode, iSpinsLeft, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, fMaxMoveSpeedFlatAdd);
                }
            }
            else
            {
                if (xIns.xEvent.afAlterableValues[0] == 1)
                {
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(16 + xOwner.byAnimationDirection));
                    xOwner.xAttackPhase.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                    // While super bouncing, the renewed attack keeps the special handle and
                    // knockback 35; otherwise its breaking power is -1.
                    if (iBounced > 0 && xOwner.xAttackPhase != null)
                    {
                        xOwner.xAttackPhase.xStats.sAttackHandle = "SuperSpinsect";
                        xOwner.xAttackPhase.xStats.fKnockBack = 35;
                    }
                    else
                        xOwner.xAttackPhase.xStats.iBreakingPower = -1;
                    // Rogue-like mode overrides the breaking power of either branch with 0.
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        xOwner.xAttackPhase.xStats.iBreakingPower = 0;
                    
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);//Set whole-body collider to ghost in regar
                    SetSpinColliders(true);
                    iSpinsLeft--;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 5)
                {
                    if (cueMovementSound != null) { cueMovementSound.Stop(); cueMovementSound = null; }
                    cueMovementSound = Program.game.xSoundSystem.PlayCue("Spinsect_Move", xOwner, false, false);
                }
                else if (xIns.xEvent.afAlterableValues[0] == 10)
                {
                    // Throws five shell pieces from the current position. One goes straight along
                    // the direction at 1.8 to 3 speed, and four are rotated by 0.2 to 0.6 and 0.5
                    // to 0.9 either way at 1.2 to 2 speed. Each gets a ghost sphere collider on
                    // the owner's layer and a random animation speed from 0.9 to 2.
                    Vector2 v2ShellPos = xOwner.xTransform.v2Pos;

                    _Effect_MovingAnimatedWithCollision shell = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimatedWithCollision(v2ShellPos + new Vector2(0, 0), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal_RED,
                        v2RandMoveDir * 3 * (0.6f + 0.4f * ((float)CAS.RandomInVisual.NextDouble())), 200, 0, 1.0f));
                    shell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;

                    shell.xCollisionComponent.AddMovementCollider(new SphereCollider(5, Vector2.Zero, shell.xTransform, 10, shell));
                    shell.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                    shell.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);//Set whole-body collider to ghost in regar
                    shell.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 1.1f * ((float)CAS.RandomInVisual.NextDouble());

                    shell = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimatedWithCollision(v2ShellPos + new Vector2(4, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal_RED,
                        Utility.RotateDirectionVector(v2RandMoveDir, 0.2f + 0.4f * ((float)CAS.RandomInVisual.NextDouble())) * 2 * (0.6f + 0.4f * ((float)CAS.RandomInVisual.NextDouble())), 200, 0, 1.0f));
                    shell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;

                    shell.xCollisionComponent.AddMovementCollider(new SphereCollider(5, Vector2.Zero, shell.xTransform, 10, shell));
                    shell.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                    shell.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);//Set whole-body collider to ghost in regar
                    shell.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 1.1f * ((float)CAS.RandomInVisual.NextDouble());

                    shell = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimatedWithCollision(v2ShellPos + new Vector2(4, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal_RED,
                        Utility.RotateDirectionVector(v2RandMoveDir, -0.2f - 0.4f * ((float)CAS.RandomInVisual.NextDouble())) * 2 * (0.6f + 0.4f * ((float)CAS.RandomInVisual.NextDouble())), 200, 0, 1.0f));
                    shell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;

                    shell.xCollisionComponent.AddMovementCollider(new SphereCollider(5, Vector2.Zero, shell.xTransform, 10, shell));
                    shell.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                    shell.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);//Set whole-body collider to ghost in regar
                    shell.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 1.1f * ((float)CAS.RandomInVisual.NextDouble());

                    shell = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimatedWithCollision(v2ShellPos + new Vector2(4, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal_RED,
                        Utility.RotateDirectionVector(v2RandMoveDir, 0.5f + 0.4f * ((float)CAS.RandomInVisual.NextDouble())) * 2 * (0.6f + 0.4f * ((float)CAS.RandomInVisual.NextDouble())), 200, 0, 1.0f));
                    shell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;

                    shell.xCollisionComponent.AddMovementCollider(new SphereCollider(5, Vector2.Zero, shell.xTransform, 10, shell));
                    shell.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                    shell.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);//Set whole-body collider to ghost in regar
                    shell.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 1.1f * ((float)CAS.RandomInVisual.NextDouble());

                    shell = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimatedWithCollision(v2ShellPos + new Vector2(4, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal_RED,
                        Utility.RotateDirectionVector(v2RandMoveDir, -0.5f - 0.4f * ((float)CAS.RandomInVisual.NextDouble())) * 2 * (0.6f + 0.4f * ((float)CAS.RandomInVisual.NextDouble())), 200, 0, 1.0f));
                    shell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;

                    shell.xCollisionComponent.AddMovementCollider(new SphereCollider(5, Vector2.Zero, shell.xTransform, 10, shell));
                    shell.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                    shell.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);//Set whole-body collider to ghost in regar
                    shell.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 1.1f * ((float)CAS.RandomInVisual.NextDouble());

                    
                }
            }
        }

        /// <summary>
        /// Client counterpart of OnUpdate. It moves a spinning beetle locally with the same speed
        /// ramp and bonus, and turns sync back on when iSyncPositionIn hits 0.
        /// </summary>
        public override void OnClientUpdate()
        {
            // The movement sound is kept only during animations 4 to 7, the range OnUpdate's walk
            // picks from (direction plus 4).
            if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7) && cueMovementSound != null)
            {
                cueMovementSound.Stop();
                cueMovementSound = null;
            }

            if (iSyncPositionIn > 0)
            {
                iSyncPositionIn--;
                if (iSyncPositionIn == 0)
                {
                    xOwner.bSyncNetworkPosition = true;
                    xOwner.bSyncAnimationWithServer = true;
                }
            }
            if (enCurrentAction == Action.SpecialAttack)
            {
                UpdateSpinSpeed();
                if (iBounced > 0)
                {
                    iSuperBounceCooldown--;
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = fMaxMoveSpeedFlatAdd;
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                }
                else
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                
            }
            // Catch-up step: resolve static collisions for the movement collider, then run this
            // method once more. bInExtraLoop stops the nested call from recursing, so each real
            // frame advances at most two steps.
            if (!bInExtraLoop && iExtraClientLoops > 0)
            {
                iExtraClientLoops--;
				bInExtraLoop = true;
				Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xOwner.xCollisionComponent.xMovementCollider);
				OnClientUpdate();
				bInExtraLoop = false;
            }
        }

		/// <summary>
		/// Per-frame logic. The counters tick even after death, but everything after the death
		/// check is skipped.
		/// </summary>
		public override void OnUpdate()
		{
            if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7) && cueMovementSound != null)
            {
                cueMovementSound.Stop();
                cueMovementSound = null;
            }

            // Whenever the beetle moves, its attack direction override follows the movement
            // direction.
            if (xOwner.xAttackPhase != null && v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xAttackPhase.xStats.v2AttackDirectionOverride = v2RandMoveDir;
            }

            iCounter++;
            iNextHardUpdate--;
            
            if (bGonnaDie)
                return;

            // HP is set back to max on every living frame.
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;

            // Animation 100 blocks all other logic. While its rendered frame is below 12, every
            // 4th counter value emits 1 + frame/3 particles, so frame 7 gives 3.
            if (xOwner.xRenderComponent.iActiveAnimation == 100)
            {
                int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                if (iFrame < 12 && iCounter % 4 == 0)
                {
                    int iAtPoints = 1 + iFrame / 3;
                    for (int i = 0; i < iAtPoints; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects enEmittanceVFX = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SpawnParticleA;
                        if (CAS.RandomInVisual.Next(2) == 0)
                            enEmittanceVFX = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SpawnParticleB;

                        Vector2 v2Pos = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3 + new Vector2(0, 2);
                        float fRand = (float)CAS.RandomInVisual.NextDouble();
                        SortedAnimated vfx = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                        enEmittanceVFX, Utility.Normalize(v2Pos - xOwner.xTransform.v2Pos) * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 2)), 35 + (int)(25 * fRand), 25,
                        0.88f, RenderMaster.SubRenderLayer.Unregistered));
                        vfx.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        ((AnimatedRenderComponent)vfx.xRenderComponent).fAnimationTimeWarp = 0.7f + fRand * (0.3f * 2);
                    }
                }
                return;
            }

            // "Wait" holds everything below until iCounter is non-negative.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                {
                    sSubAction = "";
                }
                else
                    return;
            }
            
            // Same super-bounce speed bonus and ghost trail as OnClientUpdate, applied here in
            // every state.
            if (iBounced > 0)
            {
                iSuperBounceCooldown--;
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = fMaxMoveSpeedFlatAdd;
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
            }
            else
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;

            // InPause: once iNextHardUpdate runs out (460 frames after a perfect guard), the
            // beetle goes straight to spinning with animation 201. It stays still until a
            // direction is set.
            if(enCurrentAction == Action.InPause)
            {
                if (iNextHardUpdate <= 0)
                {
                    iCounterAtLastSpin = iCounter;
                    ChangeAction(Action.SpecialAttack);
                    xOwner.xRenderComponent.SwitchAnimation(201);
                    v2RandMoveDir = Vector2.Zero;
                    xOwner.xBaseStats.iKnockbackResistance = 10;
                }
            }
            else if(enCurrentAction == Action.Chillin)
            {
                // Chillin re-checks every 60 frames. If more than 10 frames have passed since the
                // last spin, it winds up with animation 8 plus facing. Otherwise there is a 3-in-5
                // chance (Next(5) giving 0, 1 or 2) to stand still; else it walks a random way and
                // re-checks after 30 frames.
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 60;

                    int iCounterDelay = 10;
                    if(iCounter > iCounterAtLastSpin+iCounterDelay)
                    {
                        iCounterAtLastSpin = iCounter;
                        ChangeAction(Action.SpecialAttack);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));
                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xBaseStats.iKnockbackResistance = 10;
                        return;
                    }
                    if (CAS.RandomInLogic.Next(5) <= 2)
                    {
                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    }
                    else
                    {
                        v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        iNextHardUpdate = 30;
                    }
                }
                if (v2RandMoveDir != Vector2.Zero)
                {
                    // The walk animation is the closest animation direction plus 4.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4));

                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }
            }
            else if(enCurrentAction == Action.SpecialAttack)
            {
                // A zero direction during the wind-up keeps the beetle in place while its speed
                // ramp still runs.
                UpdateSpinSpeed();
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
            }  
        }
	}
}
