/*
 * Runs a summoned cloud that follows its player owner, drifts around them, chases a nearby enemy
 * and strikes it with a lightning column once it gets close. Update does the server-side work each
 * frame: it syncs with the owner, teleports back when too far, picks or drops a target, sets the
 * strike damage, moves the cloud and advances the timers. At charge level 4, strikes can roll a
 * barrage, and OnAttackHit can chain lightning to a second enemy. The server sends instruction ids
 * that InstructionsFromServer replays on clients. ClientUpdate and UpdatePosition keep the client
 * copy smoothed toward the v2ServerPos that Update writes at its end.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_CloudInstance : ISummonInstance
    {
        /// <summary>
        /// Frame counter that advances only while the current animation is move-cancellable, or
        /// during a barrage. It drives the attack cooldown, the every-10th-frame strike check and
        /// the 120-frame drift reroll. RefreshPersistent resets it to 0.
        /// </summary>
        public int iExistTimer = 0;

        /// <summary>
        /// Unit vector from the local position toward the server position, recomputed on each
        /// UpdatePosition call.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;

        /// <summary>
        /// In UpdatePosition, gaps below this move at fVelocity per call; gaps from here up to 400
        /// move at 1.25 times fVelocity.
        /// </summary>
        float fMaximumAllowedLocalDistance = 10;

        /// <summary>
        /// Client correction step per UpdatePosition call; a gap of up to 1.05 times this snaps
        /// straight to the server position.
        /// </summary>
        public float fVelocity = 3f;

        /// <summary>
        /// Drift goal, rerolled every 120 counted frames; the travel direction eases 3% toward it
        /// each frame and moves the cloud by 0.2 of itself.
        /// </summary>
        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;

        /// <summary>
        /// Owner MATK times 1.35, truncated and stored at each strike before the charge-level
        /// multipliers apply.
        /// </summary>
        public int iOwnerMATK = 0;

        /// <summary>
        /// Distance scale used by the chase and return speed ramps; a target is also dropped once
        /// the cloud is farther than this from its owner. fDistanceAtMove is the dead zone around
        /// the owner, and five times it (75) is the farthest the cloud may be from the owner to
        /// pick a new target.
        /// </summary>
        public float fMaxVelocityAtDistance = 120;
        public float fDistanceAtMove = 15;

        /// <summary>
        /// Refreshed at each strike from the owner's skill level for this spell.
        /// </summary>
        public int iSpellLvl = 0;

        /// <summary>
        /// Set in Init from the second init float. Levels 3 and 4 give more damage, a faster chase
        /// and another animation set; level 4 also enables the barrage, chain lightning and the
        /// shorter cooldown in SetInfo.
        /// </summary>
        public int iChargeLevel = 1;

        /// <summary>
        /// Oscillates between -1 and 1 in steps of 0.03 per counted frame, reversing at each bound;
        /// its value is subtracted, scaled by 0.1, from the render Y offset every such frame, which
        /// makes the cloud bob.
        /// </summary>
        public float fHeightPendulum = 0f;
        public int iHeightPendulumDirection = 1;

        /// <summary>
        /// Frames between ordinary strikes before a new target may be picked; Update shortens it by
        /// cast speed. iRemoveAPCountDown counts the frames until the attack phase is switched off
        /// after a strike, and values of 0 or below mean idle.
        /// </summary>
        public int iCooldown = 70;
        public int iRemoveAPCountDown = -1;

        /// <summary>
        /// iExistTimer value at the last ordinary (non-barrage) strike. Starting at -300 lets the
        /// cooldown check pass at once, and the first 20 frames after a strike use the recoil
        /// drift.
        /// </summary>
        public int iCounterAtLastAttack = -300;

        /// <summary>
        /// iAttacksThatWereNotBarrage raises the barrage odds after each failed roll;
        /// iBarrageFiesta holds the remaining barrage strikes. bNoChain keeps strike checks open
        /// during a barrage, and bChainOnCooldown allows one chain per strike until the attack
        /// countdown ends.
        /// </summary>
        public int iAttacksThatWereNotBarrage = 0;
        public int iBarrageFiesta = 0;
        public bool bNoChain = false;
        public bool bChainOnCooldown = false;

        /// <summary>
        /// Heading toward the target at the last ordinary strike; for 20 frames afterward, the
        /// return movement drifts along it at 0.4 per frame.
        /// </summary>
        public Vector2 v2KnaskDirection;

        /// <summary>
        /// Shadow drawn at 40% of the cloud's alpha; RefreshPersistent registers it on shadow layer
        /// 60 and OnDestroy unregisters it.
        /// </summary>
        public StaticRenderComponent xShadowComponent = null;

        /// <summary>
        /// Current chase target, cleared after each strike and whenever a validity check fails.
        /// xAttackPhaseEnemy's first collider takes the owner's collision layers each frame; it
        /// filters targets by prerequisites and carries the strike damage.
        /// </summary>
        public IEntity xOverrideTarget = null;
        public AttackPhase xAttackPhaseEnemy;

        /// <summary>
        /// Each of these flags stops Update outright; Kill sets bDying.
        /// </summary>
        public bool bDisabled = false;
        public bool bDying = false;
        /// <summary>
        /// While set, the cloud stops copying its owner's alpha, so a fade can run on it.
        /// </summary>
        public bool bBlockAlphaChanges = false;

        /// <summary>
        /// Added to every animation id: 0, or 10 at charge 3, or 20 at charge 4, to select that
        /// charge level's set of animations.
        /// </summary>
        public ushort iAnimPlus = 0;

        /// <summary>
        /// Remembers that the owner was in teleport mode on the previous frame, so the cloud snaps
        /// back to them once when it ends.
        /// </summary>
        bool bOwnerPhaseShifting = false;

        /// <summary>
        /// Reads the height and the charge level (truncated to int) from the init floats, then
        /// reads a 64-bit owner id from the message. If no player has that id, xSpellOwner keeps
        /// its existing value.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            //0 = height
            this.xRenderComponent.fVirtualHeight = p_afInitFloats[0];

            //1 = chargelvl
            this.iPowerLevel = this.iChargeLevel = (int)p_afInitFloats[1];
            if (this.iChargeLevel >= 2)
            {
                // Charge 2 and above draw the cloud 10 pixels higher, which also lengthens the
                // column built by CreateLightningAt.
                this.xRenderComponent.v2OffsetRenderPos.Y -= 10;
            }
            if (this.iChargeLevel == 3)
            {
                this.iAnimPlus = 10;
            }
            if (this.iChargeLevel == 4)
            {
                this.iAnimPlus = 20;
            }

            long lOwnerID = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(lOwnerID))
                this.xSpellOwner = Program.GetTheGame().dixPlayers[lOwnerID].xEntity;
        }

        /// <summary>
        /// Removes and re-adds both render components, snaps the cloud to its owner, and resets the
        /// timer and drift. Setting the last-attack mark back to -300 lets the cloud pick a target
        /// straight away.
        /// </summary>
        public override void RefreshPersistent()
        {
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.xShadowComponent);
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.xRenderComponent);
            this.xRenderComponent.bRegistered = false;
            Program.GetTheGame().xRenderMaster.RegisterShadowLayer(this.xShadowComponent, 60);
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(this.xRenderComponent);

            this.TeleportToOwner();

            this.iExistTimer = 0;

            this.iCounterAtLastAttack = -300;
            this.v2AmbientTravelDirection = Vector2.Zero;
            this.v2AmbientWantDirection = Vector2.Zero;

            this.xOverrideTarget = null;
        }

        /// <summary>
        /// Gives a 35-frame cooldown, or 25 at charge 4, replacing the field's starting value of
        /// 70.
        /// </summary>
        public void SetInfo()
        {
            this.iCooldown = 35;
            if (this.iChargeLevel == 4)
                this.iCooldown -= 10;
        }

        /// <summary>
        /// Instruction 1 tells clients to do the same; the cloud then takes the owner's position
        /// and virtual height, and the owner must be a PlayerEntity.
        /// </summary>
        public void TeleportToOwner()
        {
            this.SendClientInstruction(1);
            this.xTransform.SetBoth(this.xSpellOwner.xTransform.v2Pos);
            this.xRenderComponent.fVirtualHeight = (this.xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
        }

        /// <summary>
        /// An animation event whose first alterable value is 0 ends the cloud, and instruction 3
        /// tells clients to destroy their copy too.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                this.bToBeDestroyed = true;
                this.SendClientInstruction_ThroughCutscene(3);
            }
        }

        /// <summary>
        /// Ids match what the server sends: 0 draws a strike, 1 teleports to the owner, 2 draws a
        /// chain from four floats (origin x, y, target x, y) and 3 destroys. Any other id does
        /// nothing.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                this.CreateLightningAt();
            else if (byInstructionID == 1)
                this.TeleportToOwner();
            else if (byInstructionID == 2)
                this.CreateEffect(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]));
            else if (byInstructionID == 3)
                this.bToBeDestroyed = true;
        }

        /// <summary>
        /// On clients the cloud takes the owner's alpha each frame unless a fade has blocked this.
        /// </summary>
        public override void ClientUpdate()
        {
            if (this.xSpellOwner != null && !this.bBlockAlphaChanges)
            {
                this.xRenderComponent.fAlpha = (this.xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
            }
        }

        /// <summary>
        /// Plays the dissolve animation: direction 3 keeps 3, otherwise 2, plus the charge offset.
        /// It switches off the attack phase, and from then on Update returns at once.
        /// </summary>
        public void Kill()
        {
            this.bDying = true;
            ushort usDir = 2;
            if (this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                usDir = 3;
            this.xRenderComponent.SwitchAnimation((ushort)(usDir + this.iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);
            this.xAttackPhaseEnemy.UnregisterCurrent();
        }

        public override void Update()
        {
            if (this.bDisabled)
                return;

            if (this.bDying)
                return;

            // The code below treats the owner as a PlayerEntity throughout.
            PlayerEntity owner = this.xSpellOwner as PlayerEntity;

            // Strikes and target prerequisite checks then use the owner's current collision layer.
            this.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = (this.xSpellOwner as PlayerEntity).xCollisionComponent.ibitCurrentColliderLayer;

            if (this.xSpellOwner != null)
            {
                if (!this.bBlockAlphaChanges)
                    this.xRenderComponent.fAlpha = (this.xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
                this.xRenderComponent.fVirtualHeight = (this.xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
                // The shadow stays at 40% of the cloud's alpha.
                this.xShadowComponent.fAlpha = this.xRenderComponent.fAlpha * 0.4f;
            }
            // While the owner is in teleport mode the cloud is invisible; on the first frame after
            // it ends, the cloud teleports back to the owner once.
            if ((this.xSpellOwner as PlayerEntity).bInTeleportMode == true)
            {
                if (!this.bBlockAlphaChanges)
                {
                    this.xRenderComponent.fAlpha = 0f;
                    this.xShadowComponent.fAlpha = this.xRenderComponent.fAlpha * 0.4f;
                }
                this.bOwnerPhaseShifting = true;
            }
            else if (this.bOwnerPhaseShifting == true)
            {
                this.TeleportToOwner();
                this.bOwnerPhaseShifting = false;
            }

            // An owner who is dead or has negative max EP ends the cloud, and the spell's SP block
            // is lifted from the owner.
            if ((this.xSpellOwner as PlayerEntity).Owner.xViewStats.bIsDead == true
                || (this.xSpellOwner as PlayerEntity).xBaseStats.iMaxEP < 0)
            {
                this.Kill();
                (this.xSpellOwner as PlayerEntity).xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                return;
            }

            // A cutscene takes control only if it holds a non-zero cloud position for this owner's
            // player slot.
            bool bCutscene = Program.game.xCutsceneMaster.bInCutscene
                && Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[owner.byPlayerNumberOnServer] != Vector2.Zero;

            // Teleports when the owner's phasing is -1, or, outside such a cutscene, when the
            // cloud is more than 400 away.
            if (owner.iPhasing == -1 || 
                ((Vector2.Distance(this.xTransform.v2Pos,owner.xTransform.v2Pos) > 400f) 
                    && bCutscene == false))
            {
                this.TeleportToOwner();
            }
            Game1 theGame = Program.GetTheGame();

            // Ten frames after a strike, the attack phase is switched off, its hit list is cleared
            // and chaining is allowed again.
            if (this.iRemoveAPCountDown > 0)
            {
                this.iRemoveAPCountDown--;
                if (this.iRemoveAPCountDown == 0)
                {
                    this.bChainOnCooldown = false;
                    this.xAttackPhaseEnemy.UnregisterCurrent();
                    this.xAttackPhaseEnemy.lxHitEntities.Clear();
                }
            }

            float fSenchaOwner = Vector2.Distance(this.xTransform.v2Pos, this.xSpellOwner.xTransform.v2Pos);

            // Converts a share of cast speed into a shorter cooldown. Example: 35 frames with a
            // cast factor of 1.25 gives 35/1.25 = 28, a loss of 7; if the variable is 50, the loss
            // is 3.5, truncated to 3, so the cooldown is 32.
            int iRealCooldown = this.iCooldown;
            float dLoss = iRealCooldown - (iRealCooldown / (this.xSpellOwner as PlayerEntity).xBaseStats.fCastSPDFactor);
            dLoss *= (SpellVariable.Get(SpellVariable.Handle.Spells_CloudStrike_CSPDConvertedToASPDInPCT) / 100f);
            iRealCooldown -= (int)dLoss;

            Vector2 v2DirToOwner = Vector2.Zero;
            // Equal positions fall back to (1, 0) rather than normalizing a zero vector.
            if (this.xTransform.v2Pos != this.xSpellOwner.xTransform.v2Pos)
            {
                v2DirToOwner = Vector2.Normalize(this.xSpellOwner.xTransform.v2Pos - this.xTransform.v2Pos);
            }
            else
                v2DirToOwner = new Vector2(1f,0);

            // When bDoAgro is true, the cloud keeps no target: it is set when the cloud is
            // passive, a cutscene is running or the player owner is not fully targetable, and also
            // when a player owner has had no input for over 3000 frames.
            bool bDoAgro;
            if (this.bPassive == false && !Program.game.xCutsceneMaster.bInCutscene && 
                (this.xSpellOwner.enEntityType != IEntity.EntityType.Player || (this.xSpellOwner as PlayerEntity).enTargetable == PlayerEntity.Targetable.Full))
            {
                bDoAgro = this.xSpellOwner.enEntityType == IEntity.EntityType.Player 
                    && (this.xSpellOwner as PlayerEntity).iFramesWithoutInput > 3000;
            }
            else
                bDoAgro = true;

            if (this.xOverrideTarget != null)
            {
                // The target is dropped if the cloud is over 120 from its owner, the target is
                // destroyed or untargetable, or it is hidden outside twilight and the owner is not
                // in twilight. It is also dropped if the cloud is passive or bDoAgro holds.
                if (fSenchaOwner > this.fMaxVelocityAtDistance || this.xOverrideTarget.bToBeDestroyed
                    || (this.xOverrideTarget as WorldActor).xBaseStats.bUntargetable
                    || ((this.xOverrideTarget as WorldActor).xBaseStats.bUntargetableForNonTwilight && !(this.xSpellOwner as PlayerEntity).bInTwilightMode)
                    || this.bPassive || bDoAgro)
                {
                    this.xOverrideTarget = null;
                }
                else
                {
                    if (this.xOverrideTarget.xTransform.v2Pos != this.xTransform.v2Pos)
                    {
                        // From here on, v2DirToOwner holds the heading toward the target; if the
                        // positions are equal, it keeps the heading toward the owner.
                        v2DirToOwner = Vector2.Normalize(this.xOverrideTarget.xTransform.v2Pos - this.xTransform.v2Pos);
                    }

                    // A strike is tried only on every 10th timer value, and only while the
                    // animation can be cancelled or a barrage is running.
                    if ((this.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable || this.iBarrageFiesta > 0 || this.bNoChain == true) 
                        && this.iExistTimer % 10 == 0)
                    {
                        Vector2 v2PosOfEnemy;
                        if (this.xOverrideTarget.enEntityType == IEntity.EntityType.Enemy)
                        {
                            // If the enemy's first hitbox fails the attack collider's
                            // prerequisites, the target is dropped and the return skips this
                            // frame's movement and timer step.
                            if ((this.xOverrideTarget as Enemy).xCollisionComponent.lxHitboxColliders[0].ComparePrerequisites(this.xAttackPhaseEnemy.lxCurrentColliders[0]) == false)
                            {
                                this.xOverrideTarget = null;
                                return;
                            }

                            v2PosOfEnemy = (this.xOverrideTarget as Enemy).xCollisionComponent.GetClosestPositionToHitbox(this.xTransform.v2Pos);
                        }
                        else
                            v2PosOfEnemy = (this.xOverrideTarget as PlayerEntity).xCollisionComponent.GetClosestPositionToHitbox(this.xTransform.v2Pos);

                        float fDist = Vector2.Distance(v2PosOfEnemy, this.xTransform.v2Pos);
                        // A strike happens when the closest point on the target's hitbox is under
                        // 5 away.
                        if (fDist < 5)
                        {
                            bool bMultiple = this.iBarrageFiesta > 0;
                            if (this.iChargeLevel == 4)
                            {
                                // The barrage roll succeeds on a value above 7. With no misses,
                                // Next(10) gives 0 to 9, so 2 in 10; after two misses, Next(12)
                                // gives 4 in 12. Each miss raises the odds, and a success resets
                                // the count.
                                if (bMultiple == false && CAS.RandomInLogic.Next(10 + this.iAttacksThatWereNotBarrage) > 7)
                                {
                                    bMultiple = true;
                                    this.iBarrageFiesta = 3;
                                    this.iAttacksThatWereNotBarrage = 0;
                                }
                                else if (!bMultiple)
                                    this.iAttacksThatWereNotBarrage++;
                            }

                            if (bMultiple)
                            {
                                // A barrage is three strikes. The roll strike drops the count from
                                // 3 to 2 and the next drops it to 1; these two deal half damage
                                // and leave the cooldown mark alone. The third drops it to 0 and
                                // counts as an ordinary full-damage strike.
                                this.iBarrageFiesta--;
                                this.bNoChain = true;
                                if (this.iBarrageFiesta == 0)
                                {
                                    bMultiple = false;
                                    this.bNoChain = false;
                                }
                            }

                            if (!bMultiple)
                            {
                                // Only ordinary strikes set the recoil heading and restart the
                                // cooldown.
                                this.v2KnaskDirection = v2DirToOwner;

                                this.iCounterAtLastAttack = this.iExistTimer;
                            }
                            this.CreateLightningAt();
                            this.xAttackPhaseEnemy.RegisterCurrent();
                            // Damage example: MATK 100 gives 135; charge 3 scales 135 to 222. At
                            // skill level 5, 222 times 1.1 times 0.4 is 97.68, truncated to 97,
                            // plus 10 gives 107. A barrage strike halves this to 53.
                            int aATK = this.iOwnerMATK = (int)((this.xSpellOwner as WorldActor).xBaseStats.iMATK * 1.35f);
                            if (this.iChargeLevel == 3)
                                aATK = (int)(this.iOwnerMATK * 1.65f);
                            if (this.iChargeLevel == 4)
                                aATK = (int)(this.iOwnerMATK * 1.9f);

                            this.iSpellLvl = (this.xSpellOwner as PlayerEntity).Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                            aATK = (int)(aATK * (1 + (0.02f * iSpellLvl)) * 0.4f) + this.iSpellLvl * 2;

                            if (bMultiple)
                                aATK /= 2;

                            this.xAttackPhaseEnemy.xStats.iBaseDamage = aATK;
                            // The attack phase stays live for 10 frames; the target is cleared,
                            // and the return skips movement and the timer step this frame.
                            this.iRemoveAPCountDown = 10;

                            this.xOverrideTarget = null;

                            return;
                        }
                    }
                }
            }
            else if (!bDoAgro && !this.bPassive
                && fSenchaOwner < this.fDistanceAtMove * 5 && (this.iCounterAtLastAttack + iRealCooldown) < this.iExistTimer)
            {
                // A new target is searched for only when nothing blocks it, the cloud is not
                // passive, it is within 75 of the owner and the cooldown has passed. Example: last
                // strike at 100 with a cooldown of 32 allows a search from timer 133.
                float fRange = 100;

                // Searches within 100 of the owner, not of the cloud. The result must pass at
                // least one hitbox prerequisite check, and chickens are skipped.
                Enemy agrolist = theGame._Enemies_GetClosestEnemyByDistanceToHitbox(this.xSpellOwner.xTransform.v2Pos, fRange, this.xAttackPhaseEnemy.lxCurrentColliders[0]);

                if (agrolist != null && this.CheckColliderPrereqs(agrolist) == true && agrolist.enType != EnemyCodex.EnemyTypes.Chicken)
                {
                    this.xOverrideTarget = agrolist;
                }
            }


            //cutscene code
            Vector2 v2TargetLoc;
            if (bCutscene)
            {
                // In a cutscene, the distance and heading used for the return movement point at
                // the cutscene's cloud position instead of the owner.
                v2TargetLoc = Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[owner.byPlayerNumberOnServer];

                fSenchaOwner = Vector2.Distance(v2TargetLoc, this.xTransform.v2Pos);
                v2DirToOwner = Utility.Normalize(v2TargetLoc - this.xTransform.v2Pos);
            }

            // Every 120 counted frames, a new drift goal is rolled from a random vector in [-1, 1]
            // on each axis plus half the current heading, then normalized, so the drift leans
            // toward the owner or target.
            if (this.iExistTimer % 120 == 1)
            {
                Random random = theGame.randomInLogic;
                this.v2AmbientWantDirection = new Vector2((float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f) + v2DirToOwner / 2;
                this.v2AmbientWantDirection.Normalize();


            }
            // The move uses last frame's drift. An empty drift starts at half the goal, then moves
            // 3% of the way toward it each frame.
            this.xTransform.v2Pos += this.v2AmbientTravelDirection * 0.2f;

            if (this.v2AmbientTravelDirection == Vector2.Zero)
            {
                this.v2AmbientTravelDirection = this.v2AmbientWantDirection / 2f;
            }
            this.v2AmbientTravelDirection = Vector2.Lerp(this.v2AmbientTravelDirection, this.v2AmbientWantDirection, 0.03f);

            // Animation 4 faces right and 5 faces left by heading; in a cutscene the choice
            // depends on which side of the owner the cloud is.
            ushort usDir = 4;
            if (v2DirToOwner.X < 0)
                usDir = 5;

            if (bCutscene)
            {
                usDir = 4;
                if (this.xTransform.v2Pos.X > this.xSpellOwner.xTransform.v2Pos.X)
                    usDir = 5;
            }

            if (this.xOverrideTarget != null)
            {
                //chase code
                float fDistance = Vector2.Distance(this.xOverrideTarget.xTransform.v2Pos, this.xTransform.v2Pos);

                // Chase speed ramps linearly from 15 away up to 60 (half of 120) away. Example at
                // charge 1: the top speed is 1.5 + 1 = 2.5, the minimum 1; at distance 40 the
                // speed is (40 - 15) / 45 * 2.5 ≈ 1.39.
                float fMaxSpeed = 1.5f;
                float fMinSpeed = 1f;

                if (this.iChargeLevel == 4)
                {
                    fMaxSpeed = 2.5f;
                    fMinSpeed = 1.5f;
                }
                else if (this.iChargeLevel == 3)
                {
                    fMaxSpeed = 2f;
                    fMinSpeed = 1.25f;
                }
                fMaxSpeed += 1f;
                float fSpeedMult = (fDistance - this.fDistanceAtMove) 
                    / (this.fMaxVelocityAtDistance / 2f - this.fDistanceAtMove) * fMaxSpeed;
                if (fSpeedMult > fMaxSpeed)
                    fSpeedMult = fMaxSpeed;
                if (fSpeedMult < fMinSpeed)
                    fSpeedMult = fMinSpeed;

                this.xTransform.v2Pos += v2DirToOwner * fSpeedMult;
            }
            else if (fSenchaOwner > this.fDistanceAtMove)
            {
                //return to owner code
                float fSpeedMult = (fSenchaOwner - this.fDistanceAtMove) / (this.fMaxVelocityAtDistance - this.fDistanceAtMove) * 2;
                if (fSpeedMult > 2.5f)
                    fSpeedMult = 2.5f;

                if (bCutscene && fSpeedMult > 1f)
                    fSpeedMult = 1f;

                // For 20 frames after an ordinary strike, the cloud recoils along the strike
                // heading instead of returning.
                if (this.iCounterAtLastAttack + 20 > this.iExistTimer)
                {
                    this.xTransform.v2Pos += this.v2KnaskDirection * 0.4f;
                }
                else
                    this.xTransform.v2Pos += v2DirToOwner * fSpeedMult;
            }

            // During a non-cancellable animation, such as the strike animation, the timer stands
            // still except in a barrage, so cooldowns and the strike check pause while it plays.
            if (this.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == false)
            {
                if (this.iBarrageFiesta > 0)
                    this.iExistTimer++;
            }
            else
            {
                this.iExistTimer++;

                this.fHeightPendulum += 0.03f * this.iHeightPendulumDirection;
                if (this.iHeightPendulumDirection == 1 && this.fHeightPendulum > 1)
                {
                    this.fHeightPendulum = 1;
                    this.iHeightPendulumDirection = -1;
                }
                else if (this.iHeightPendulumDirection == -1 && this.fHeightPendulum < -1)
                {
                    this.fHeightPendulum = -1;
                    this.iHeightPendulumDirection = 1;
                }
                // The offset accumulates each frame, so the pendulum's swing between -1 and 1
                // moves the sprite up and down.
                this.xRenderComponent.v2OffsetRenderPos.Y -= this.fHeightPendulum * 0.1f;

                // IgnoreIfPlaying leaves the current animation running when the chosen one is
                // already playing.
                this.xRenderComponent.SwitchAnimation((ushort)(usDir + this.iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);
            }

            // Clients move toward this position in UpdatePosition.
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;
        }

        public override void UpdatePosition()
        {
            // v2Direction is used below only when the two positions differ.
            this.v2Direction = Vector2.Normalize(this.xTransform.v2ServerPos - this.xTransform.v2Pos);

            // Client smoothing is skipped while a smooth push is active. With fVelocity 3, a gap
            // up to 3.15 snaps, under 10 moves 3, over 400 snaps, and anything else moves 3.75 per
            // call.
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDistance = Vector2.Distance(this.xTransform.v2ServerPos, this.xTransform.v2Pos);
                
                if (fDistance <= fVelocity * 1.05f)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else if (fDistance < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else if (fDistance > 400f)
                    xTransform.v2Pos = xTransform.v2ServerPos;
                else
                {
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }

            xTransform.DoPush(1f);
        }

        /// <summary>
        /// Lays 24-pixel current segments from origin to target, rotated along the line, with the
        /// last one cut to the remaining length. Example: 60 gives segments at 0, 24 and 48, the
        /// third 12 wide. A zero distance draws no segments.
        /// </summary>
        public void CreateEffect(Vector2 v2Origin, Vector2 v2Target)
        {
            float lDist = Vector2.Distance(v2Origin, v2Target);
            Vector2 v2Dir = Vector2.Normalize(v2Target - v2Origin);

            Program.GetTheGame().xSoundSystem.PlayCue("chain_lighting_zap", v2Target);

            float fAlongRotation = Utility.Vector2ToRadiansReverse(v2Dir);

            float fStep = 0;
            while (lDist > 0)
            {
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Origin + v2Dir * fStep, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                sa.xRenderComponent.fRotation = fAlongRotation;

                if (lDist < 24)
                {
                    (sa.xRenderComponent as AnimatedRenderComponent).dixAnimations[0].iCellRenderWidth = (int)lDist;
                }

                lDist -= 24;
                fStep += 24;
            }

            // Ten sparks burst at the target in random directions at speed 1 to 1.5, each spinning
            // 0.1 to 0.2 in a random sense, using the visual random source.
            for (int i = 0; i < 10; i++)
            {
                IEffect ie = new _Effect_MovingAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent, Utility.RandomizeVector2Direction(Program.game.randomInVisual)
                    * (1 + 0.5f * (float)Program.game.randomInVisual.NextDouble()), 60, 20, 1f, RenderMaster.SubRenderLayer.Unregistered);
                ie.xRenderComponent.fScale = 0.45f;
                float fRotMod = 0.1f + 0.1f * (float)Program.game.randomInVisual.NextDouble();
                if (Program.game.randomInVisual.Next(2) == 0)
                    fRotMod *= -1;
                (ie as _Effect_MovingAnimated).fRotationMod = fRotMod;
                Program.game._EffectMaster_AddEffect(ie);
            }

            // The server sends instruction 2 with both points so clients draw the same chain.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendClientInstruction(2, v2Origin.X, v2Origin.Y, v2Target.X, v2Target.Y);
        }

        /// <summary>
        /// Returns true if any hitbox passes the attack collider's prerequisites, and false for an
        /// enemy with no hitboxes.
        /// </summary>
        public bool CheckColliderPrereqs(WorldActor xTarget)
        {
            foreach (Collider xCol in xTarget.xCollisionComponent.lxHitboxColliders)
            {
                if (xCol.ComparePrerequisites(xAttackPhaseEnemy.lxCurrentColliders[0]) == true)
                {
                    return true;
                }
            }

            return false;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Only hits on enemies matter; each is given an electric hit effect for 12 frames.
            if (xBaseStats == null)
                return;

            if (xBaseStats.xOwner is Enemy)
            {
                Enemy xEn = xBaseStats.xOwner as Enemy;
                float fMaxDistance = 125;
                
                xEn.enHitEffectType = Enemy.HitEffectType.Electro;
                xEn.iHitEffect = 12;
                xEn.bOverrideHitEffect = true;

                // At charge 4, outside a barrage and at most once until the attack countdown ends,
                // lightning jumps to the nearest other live, targetable enemy within 125 of the
                // cloud. It counts only enemies whose active combat hitboxes pass the
                // prerequisites, or that have no hitboxes. The cooldown is set even when no such
                // enemy is found.
                if (this.iChargeLevel == 4 && !this.bChainOnCooldown && this.iBarrageFiesta == 0)
                {
                    this.bChainOnCooldown = true;
                    WorldActor xClosest = null;
                    float fClosestDist = 100000f;
                    foreach (Enemy xEn2 in Program.game.dixEnemyList.Values)
                    {
                        if (xEn2 != xEn
                            && xEn2.bToBeDestroyed == false
                            && xEn2.xBaseStats.iHP > 0
                            && xEn2.bDefeated == false
                            && ((xEn2.xCollisionComponent.lxHitboxColliders.Count > 0 && xEn2.xCollisionComponent.IsGroupActive(CollisionComponent.ColliderGroup.Combat) && this.CheckColliderPrereqs(xEn2))
                            || xEn2.xCollisionComponent.lxHitboxColliders.Count == 0)
                            && xEn2.xBaseStats.bUntargetable == false
                            && (xEn2.xBaseStats.bUntargetableForNonTwilight == false || (this.xSpellOwner as PlayerEntity).bInTwilightMode)
                            )
                        {
                            float fDist = Vector2.Distance(xEn2.xTransform.v2Pos, this.xTransform.v2Pos);
                            if (fDist < fMaxDistance)
                            {
                                if (fDist < fClosestDist)
                                {
                                    xClosest = xEn2;
                                    fClosestDist = fDist;
                                }
                            }
                        }
                    }

                    if (xClosest != null)
                    {
                        CreateEffect(xEn.xTransform.v2Pos, xClosest.xTransform.v2Pos);

                        if (xClosest.enEntityType == IEntity.EntityType.Enemy)
                        {
                            // The chain deals half the strike's base damage, then goes through the
                            // damage modifier, wind and magic bonuses and defense reduction. The
                            // Echo card adds armor penetration.
                            int iDam = this.xAttackPhaseEnemy.xStats.iBaseDamage / 2;

                            float fArPenRat = 0;

                            if ((this.xSpellOwner as PlayerEntity).Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Echo) == true)
                                fArPenRat += SpellVariable.Get(SpellVariable.Handle.Card_Echo_ArPen);

                            iDam = (int)(iDam * Program.game._AttackStats_GetDamageModifier(this.xAttackPhaseEnemy, xClosest.xBaseStats));
                            iDam = AttackStats.ApplyWindBonusDamage((this.xSpellOwner as PlayerEntity).Owner, xClosest.xBaseStats, iDam);
                            iDam = AttackStats.ApplyMagicalBonusDamage((this.xSpellOwner as PlayerEntity).Owner, xClosest.xBaseStats, iDam);

                            // The attack handle is set only for the duration of this damage call
                            // and is cleared right after.
                            this.xAttackPhaseEnemy.xStats.sAttackHandle = "CloudCL";
                            Program.game._Enemy_TakeArbitraryDamage(xClosest as Enemy,
                                Program.game._AttackStats_CalculateDefenseReduction(iDam, xClosest.xBaseStats,
                                    this.xAttackPhaseEnemy.xStats.fArmorPenetration + fArPenRat, this.xAttackPhaseEnemy.xStats.bFlatArmorPenetration, false),
                                0, this.xAttackPhaseEnemy);
                            this.xAttackPhaseEnemy.xStats.sAttackHandle = "";

                            if (xClosest.enEntityType == IEntity.EntityType.Enemy)
                            {
                                (xClosest as Enemy).enHitEffectType = Enemy.HitEffectType.Electro;
                                (xClosest as Enemy).iHitEffect = 20;
                            }
                        }
                    }
                }
            }
        }

        public override void OnDestroy()
        {
            // The shadow is unregistered before the base cleanup runs.
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.xShadowComponent);

            base.OnDestroy();
        }

        public void CreateLightningAt()
        {
            // Builds a column of 16-pixel bolt segments from the cloud's raised offset down to the
            // ground. Example: at height 42 (remainder 10), two full segments sit at -42 and -26,
            // and a last one at -10 is scaled to 10/16. At 36 (remainder 4), one full segment sits
            // at -36 and a last one at -20 is scaled to 1.25.
            int iDiff = (int)(-xRenderComponent.v2OffsetRenderPos.Y);
            int i16 = 16;

            int iDiff16 = iDiff % i16;
            int i16s = iDiff / i16;

            if (iDiff16 < 8)
                i16s--;

            for (int i = 0; i < i16s; i++)
            {
                SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_Electric16A, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                sa.xRenderComponent.v2OffsetRenderPos.Y = xRenderComponent.v2OffsetRenderPos.Y + i16 * i;
                sa.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight - 1;
                // The segments share the cloud's transform, so they move with it.
                sa.xRenderComponent.xTransform = xRenderComponent.xTransform;
            }

            SortedAnimated sa2 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_Electric16A, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            sa2.xRenderComponent.v2OffsetRenderPos.Y = xRenderComponent.v2OffsetRenderPos.Y + i16 * i16s;
            sa2.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight - 1;
            sa2.xRenderComponent.xTransform = xRenderComponent.xTransform;
            if (iDiff16 < 8)
                sa2.xRenderComponent.v2Scale = new Vector2(1, 1f + iDiff16 / (float)i16);
            else
                sa2.xRenderComponent.v2Scale = new Vector2(1, iDiff16 / (float)i16);

            // The strike animation is 6, or 7 when the current direction is 3, plus the charge
            // offset.
            ushort usDir = 6;
            if (this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                usDir = 7;
            this.xRenderComponent.SwitchAnimation((ushort)(usDir + this.iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);

            sa2 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricImpactSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            sa2.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 5;
            sa2.xRenderComponent.xTransform = xRenderComponent.xTransform;

            sa2 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_SmallHole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame().xSoundSystem.PlayCue("Cloud_attack", xTransform.v2Pos);

            // The server sends instruction 0 so clients draw the same strike.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendClientInstruction(0);
        }
    }
}
