/*
 * Controls an enemy that wanders, chases and attacks targets, enrages at two health thresholds,
 * can be lured into a catch mini-game, and slides away along a knockback direction when killed.
 * OnUpdate re-plans whenever iNextHardUpdate runs out, storing a per-frame direction in
 * v2RandMoveDir that is applied only during frames 4 to 8 of the current animation. Hits, blocked
 * attacks, animation callbacks and catching shorten or reset that timer. Death and enrage are
 * decided off-client and mirrored through instructions 2, 3 and 4; OnClientUpdate then plays the
 * death slide and rage smoke locally.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class WhiteBunnyAI : EnemyBehaviour
    {
        /// <summary>
        /// Animation ids shared by the walking NPC-like critters.
        /// </summary>
        public enum NPCStandardAnimations : byte
        {
            /// <summary>
            /// Crouch animations used when the catch mini-game starts, picked by which side the
            /// catching entity is on.
            /// </summary>
            Crouch_Left = 20,
            Crouch_Right = 21
        }

        #region Variables
        int iCounter = 0;
        /// <summary>
        /// Frames of enrage left; MakeMadMax sets it to 300, and enrage ends when it counts down to
        /// 0.
        /// </summary>
        public int iSuperMadmanMaxCounter = 0;
        /// <summary>
        /// Counts down while positive; this class never sets it above zero.
        /// </summary>
        int iMadCounterAddCooldown = 0;
        /// <summary>
        /// Enrage thresholds already passed: 0 before 70% HP, 1 after, 2 after 30%.
        /// </summary>
        int iMadMaxNumber = 0;

        /// <summary>
        /// Frames until the next re-plan; re-planning happens at 0 or below, and the value may go
        /// negative while waiting.
        /// </summary>
        int iNextHardUpdate = 0;
        /// <summary>
        /// Per-frame step scaled by movement speed; after Kill it holds the death fly direction
        /// instead.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        public float fFurthestAllowedDistance = 300f;
        /// <summary>
        /// Attacks are considered within 1.6 times this, so 48 units.
        /// </summary>
        float fAttackDistance = 30f;

        bool bInited = false;

        bool bSpeedBoost = false;

        public bool bKilledByBoar = false;

        public bool bGonnaDie = false;


        /// <summary>
        /// Unit direction from the last attacker to this enemy, updated on every hit.
        /// </summary>
        Vector2 v2LastHitDir = new Vector2(0, -1);

        /// <summary>
        /// Scales the death slide: it starts at 1, drops to 0.5 on frames 8 to 11, then 0.
        /// </summary>
        public float fDeathSpeed = 1f;

        public bool bIsMadMax = false;
        #endregion

        #region Constructor
        public WhiteBunnyAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
        }
        #endregion

        public override void OnClientUpdate()
        {
            // Once dying, only the slide runs on clients.
            if (bGonnaDie)
            {
                MoveInDeath();
                return;
            }

            if (bIsMadMax)
            {
                // Emits smoke on every third value of iCounter. Clients also count enrage down
                // themselves and end it at exactly 0.
                if (iCounter % 3 == 0)
                {
                    // Advances the visual random generator by one draw before the effect takes its
                    // own draws.
                    CAS.RandomInVisual.NextDouble();


                    // Smoke starts 5 units in the facing direction and 5 up. Its velocity has an X
                    // magnitude up to 1 with a random sign and a Y of -0.75.
                    _Effect_MovingAnimated effMad = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 5f + new Vector2(0f, -5f), SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1f * (float)CAS.RandomInVisual.NextDouble(), -1f + 0.25f) * new Vector2(CAS.RandomInVisual.Next(2) == 0 ? 1 : -1, 1f), 16, 4, new Microsoft.Xna.Framework.Vector2(0.98f, 1.0f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                    effMad.xRenderComponent.fVirtualHeight += 60f;
                    effMad.xRenderComponent.cColor = Color.DarkGray;
                }
                iSuperMadmanMaxCounter--;
                if (iSuperMadmanMaxCounter == 0)
                {
                    bIsMadMax = false;
                }
            }
        }
        /// <summary>
        /// Slides along v2RandMoveDir at a speed chosen by the rendered death frame. Before frame 8
        /// the previous fDeathSpeed stays. Example: a fly direction of length 1.5 moves 1.5 units
        /// per frame, then 0.75 on frames 8 to 11, then stops.
        /// </summary>
        public void MoveInDeath()
        {
            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (Utility.IsWithinRange(iFrame, 8, 11))
            {
                fDeathSpeed = 0.5f;
            }
            else if (iFrame > 11)
            {
                fDeathSpeed = 0f;
            }

            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;
        }

        #region CatchState helper methods

        public override void ToBeCaught()
        {
            this.MakeAggro();
            // Wraps the timer into 1..11 without resetting it, e.g. 30 becomes 19, then 8.
            while (this.iNextHardUpdate > 11)
            {
                this.iNextHardUpdate -= 11;
            }

            // An exclamation emote is attached to the enemy's transform so it follows it, drawn 20
            // units up.
            IEffect el = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered));
            el.xRenderComponent.xTransform = xOwner.xTransform;
            el.xRenderComponent.v2OffsetRenderPos.Y = -20f;
        }

        public override void EndCatch()
        {
        }
        #endregion

        #region Update logic
        public override void OnUpdate()
        {
            if (!bInited)
            {
                // On the first update it starts a random animation from 0 to 3 and becomes
                // aggressive straight away.
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Program.GetTheGame().randomInLogic.Next(4)));
                bInited = true;

                bAggro = true;

                
            }

            if (bGonnaDie)
            {
                MoveInDeath();
                return;
            }

            if (iSuperMadmanMaxCounter > 0)
            {
                iSuperMadmanMaxCounter--;
            }

            if (iMadCounterAddCooldown > 0)
            {
                iMadCounterAddCooldown--;
            }

            float fHP = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;

            // Each threshold fires once because iMadMaxNumber advances. A hit from full HP to 20%
            // triggers the first enrage this frame and the second on the next update, which resets
            // the 300-frame timer.
            if ((iMadMaxNumber == 0 && fHP < 0.7f) || (iMadMaxNumber == 1 && fHP < 0.3f))
            {
                MakeMadMax();
                iMadMaxNumber++;
            }

            if (bIsMadMax)
            {
                // Knockback resistance is 5 while enraged and -1 otherwise.
                xOwner.xBaseStats.iKnockbackResistance = 5;

                if (iCounter % 3 == 0)
                {
                    CAS.RandomInVisual.NextDouble();

                    _Effect_MovingAnimated effMad = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 5f + new Vector2(0f, -5f), SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1f * (float)CAS.RandomInVisual.NextDouble(), -1f + 0.25f) * new Vector2(CAS.RandomInVisual.Next(2) == 0 ? 1 : -1, 1f), 16, 4, new Microsoft.Xna.Framework.Vector2(0.98f, 1.0f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                    effMad.xRenderComponent.fVirtualHeight += 60f;
                    effMad.xRenderComponent.cColor = Color.DarkGray;
                }
                // The counter was already decremented earlier in this update, so enrage ends on
                // the same frame it reaches 0.
                if (iSuperMadmanMaxCounter == 0)
                {
                    bIsMadMax = false;
                }
            }
            else
            {
                xOwner.xBaseStats.iKnockbackResistance = -1;
            }

            // Movement is applied only on rendered frames 4 to 8 of the current animation.
            if (v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 4 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 8)
            {
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
            }



            iCounter++;

            iNextHardUpdate--;

           
            // While a catch mode exists, normal AI is skipped entirely; the method syncs the
            // server position and returns.
            if (xCatchMode != null)
            {
                if (xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy)
                {
                    float fDistanceFromTargetPosition = 50000f;
                    WorldActor weCatchMe = xCatchMode.xView.xEntity;

                    Vector2 v2GoHere;

                    // The goal is 30 units beside the catching entity, on the side the enemy is
                    // already on.
                    if (weCatchMe.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                        v2GoHere = weCatchMe.xTransform.v2Pos - new Vector2(30f, 0);
                    else
                        v2GoHere = weCatchMe.xTransform.v2Pos + new Vector2(30f, 0);

                    fDistanceFromTargetPosition = Vector2.Distance(v2GoHere, xOwner.xTransform.v2Pos);

                    if (weCatchMe != null)
                    {
                        if (iNextHardUpdate <= 0)
                        {
                            // Within 5 units of that spot it starts the mini-game, crouches toward
                            // the entity and stops.
                            if (fDistanceFromTargetPosition < 5f)
                            {
                                xCatchMode.EnterMiniGame();
                                if (weCatchMe.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                                    xOwner.xRenderComponent.SwitchAnimation((byte)NPCStandardAnimations.Crouch_Right);
                                else
                                    xOwner.xRenderComponent.SwitchAnimation((byte)NPCStandardAnimations.Crouch_Left);
                                v2RandMoveDir = Vector2.Zero;
                            }
                            else
                            {
                                // Otherwise it heads for the spot for 44 frames. A zero direction
                                // becomes (1, 0) so Normalize never gets a zero vector.
                                iNextHardUpdate = 44;
                                v2RandMoveDir = v2GoHere - xOwner.xTransform.v2Pos;
                                if (v2RandMoveDir == Vector2.Zero)
                                    v2RandMoveDir = new Vector2(1f, 0f);
                                v2RandMoveDir.Normalize();

                                //Can't run away faster than fly. Make sure he can't slingshot the entity into oblivion
                                if (fDistanceFromTargetPosition < 36f)
                                    v2RandMoveDir *= (fDistanceFromTargetPosition / 36f);

                                // Walk animations are the direction index plus 4.
                                byte byNewAnim = (byte)((Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)) + 4);
                                if (byNewAnim != xOwner.xRenderComponent.iActiveAnimation)
                                {
                                    // When turning between walk animations, animation time is
                                    // kept. When coming from a non-walk animation (below 4), it
                                    // restarts at 0.
                                    float fTime = xOwner.xRenderComponent.fPassedTicks;
                                    if (xOwner.xRenderComponent.iActiveAnimation < 4)
                                        fTime = 0f;

                                    xOwner.xRenderComponent.SwitchAnimation(byNewAnim);
                                    xOwner.xRenderComponent.fPassedTicks = fTime;
                                }
                            }
                        }

                    }
                }

                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }
            // Normal planning runs only when the current animation can be cancelled by moving. The
            // default next check is in 10 frames.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 10;
                Game1 game = Program.GetTheGame();
                Random rand = Program.GetTheGame().randomInLogic;
                Rectangle recArea = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
                float fClosestDistance = 50000f;
                WorldActor weWhoISee = null;

                if (bAggro)
                {
                    // Picks the nearest target closer than fFurthestAllowedDistance.
                    List<WorldActor> lFoundTargets = game._Enemy_GetTargetList(this, true);

                    foreach (WorldActor view in lFoundTargets)
                    {
                        float fThisDistance = Vector2.Distance(view.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fThisDistance < fFurthestAllowedDistance && fThisDistance < fClosestDistance)
                        {
                            weWhoISee = view;
                            fClosestDistance = fThisDistance;
                        }
                    }
                }
                // A taunt source within range overrides the nearest target.
                if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
                    weWhoISee = xTauntSource;

                if (weWhoISee == null)
                {
                    xPlayerLockedOnto = null;
                }

                if (weWhoISee != null)
                {
                    xPlayerLockedOnto = weWhoISee;
                    bool bUsed = false;

                    float fDistanceFromMe = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.3f), xOwner.xTransform.v2Pos);

                    // Within 48 units it attacks when nearly aligned, within 9 units on one axis.
                    // X alignment uses attack 10 if the target has the greater Y, else 8. Y
                    // alignment uses 9 if the target is to the right, else 11.
                    if (fDistanceFromMe <= fAttackDistance * 1.6f)
                    {
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.3f).X) < 9)
                        {
                            if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition(0.3f).Y)
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 10);
                            else
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 8);
                            bUsed = true;
                        }
                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.3f).Y) < 9)
                        {
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.3f).X)
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 9);
                            else
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 11);
                            bUsed = true;
                        }

                        // Close but unaligned leaves bUsed false, so the chase below still sets a
                        // direction and an 11-frame timer.
                        v2RandMoveDir = Vector2.Zero;
                        iNextHardUpdate = 0;
                    }

                    if (!bUsed)
                    {
                        // Chasing re-plans every 11 frames toward the target's believed position.
                        iNextHardUpdate = 11;
                        v2RandMoveDir = xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                        byte byNewAnim = (byte)((Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)) + 4);
                        if (byNewAnim != xOwner.xRenderComponent.iActiveAnimation)
                        {
                            float fTime = xOwner.xRenderComponent.fPassedTicks;
                            xOwner.xRenderComponent.SwitchAnimation(byNewAnim);
                            xOwner.xRenderComponent.fPassedTicks = fTime;
                        }
                    }

                }

                else if (!recArea.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                {
                    // Outside the level bounds, it heads to the bounds' centre for 70 to 109
                    // frames.
                    iNextHardUpdate = 70 + rand.Next(40);

                    v2RandMoveDir = new Vector2(recArea.Center.X, recArea.Center.Y) - xOwner.xTransform.v2Pos;
                    v2RandMoveDir.Normalize();
                }
                else if (rand.Next(10) == 1)
                {
                    iNextHardUpdate = 132;

                    v2RandMoveDir = new Vector2(-1f + (float)rand.NextDouble() * 2f, -1f + (float)rand.NextDouble() * 2f);
                    v2RandMoveDir.Normalize();


                    byte byNewAnim = (byte)((Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)) + 4);

                    xOwner.xRenderComponent.SwitchAnimation(byNewAnim);
                }
                else if (rand.Next(20) != 1)
                {
                    iNextHardUpdate = 10;

                    v2RandMoveDir = Vector2.Zero;
                    // The current animation's direction byte is used as the animation id.
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
                }
            }
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
        #endregion

        #region OnDeath override
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only non-clients decide the death; clients get it through instruction 2.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The fly direction is a unit vector away from the killer, scaled by the damage
                // modifier. For example, 2.0 is clamped to 1.5, giving a length of 1.5.
                Vector2 v2FlyDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDamageModifier = xKillingAP.xStats.fDamageModifier;

                //Performance / range limit
                if (fDamageModifier > 1.5f) fDamageModifier = 1.5f;

                v2FlyDir *= fDamageModifier;

                Kill(v2FlyDir);

                if (xKillingAP.xStats.sAttackHandle == "BoarCharge")
                {
                    this.bKilledByBoar = true;
                    // Instruction 4 only flags a boar kill on clients; it has no InstructionIDs entry, so it
                    // must stay distinct from 2 and 3.
                    SendClientInstruction(4);
                }

                // Clients run Kill with the same fly direction.
                SendClientInstruction((byte)InstructionIDs.Kill, new float[] { v2FlyDir.X, v2FlyDir.Y });
            }
        }
        public void Kill(Vector2 v2FlyDir)
        {
            // Repeat calls do nothing, so a server-side kill followed by an instruction cannot
            // restart the death.
            if (bGonnaDie)
                return;

            Program.GetTheGame().xSoundSystem.PlayCue("Rabby_Death", xOwner, true, false);

            // A timer of 20000 keeps any normal re-plan from running during the death.
            iNextHardUpdate = 20000;
            if (v2FlyDir.X < 0f)
                xOwner.xRenderComponent.SwitchAnimation((ushort)SoG.PlayerOC.PlayerAnimation.Death_Left_Start, Animation.CancelOptions.IgnoreIfPlaying);
            else
                xOwner.xRenderComponent.SwitchAnimation((ushort)SoG.PlayerOC.PlayerAnimation.Death_Right_Start, Animation.CancelOptions.IgnoreIfPlaying);

            // Combat colliders are switched off and movement colliders become ghosts, so the body
            // slides freely.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            v2RandMoveDir = v2FlyDir;
            this.xOwner.xAttackPhase.CancelPhase();
            // Network sync of animation and position is turned off so each side plays its own
            // slide.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;

            this.bGonnaDie = true;
        }
        #endregion

        #region Other methods
        #region MadMax
        /// <summary>
        /// Widens target range to 600 and also sets bSpeedBoost.
        /// </summary>
        public void MakeAggro()
        {
            this.bAggro = true;
            this.bSpeedBoost = true;
            this.fFurthestAllowedDistance = 600f;
        }
        #endregion

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            this.xPlayerLockedOnto = xTauntSource;
        }
        /// <summary>
        /// Hits are ignored once dying. Otherwise the enemy stops, re-plans on the next eligible
        /// frame, and turns aggressive.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (bGonnaDie)
                return;

            base.OnHitByAttack(xAtColData, xAtPhase);

            v2RandMoveDir = Vector2.Zero;
            iNextHardUpdate = 0;

            MakeAggro();

            v2LastHitDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos);
        }

        public void MakeMadMax()
        {
            bIsMadMax = true;

            // The rage effect is attached to the enemy's transform, 3 above its virtual height and
            // drawn 10 units up.
            SortedAnimated anim = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Rabby_Rage, SoG.RenderMaster.SubRenderLayer.Unregistered));

            anim.xRenderComponent.xTransform = this.xOwner.xTransform;
            anim.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight + 3f;
            anim.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10f);

            SendClientInstruction((byte)InstructionIDs.MadMax, new float[]{this.iSuperMadmanMaxCounter});
            iSuperMadmanMaxCounter = 300;
        }

        #endregion

        /// <summary>
        /// Instruction 4, the boar-kill flag, is sent as a raw number and is not listed here.
        /// </summary>
        public enum InstructionIDs
        {
            Kill = 2,
            MadMax = 3
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // A bite effect appears at the point of impact on unshielded hits when effects are on,
            // attached to the struck actor's transform.
            if (!xAtColData.bShielded && Program.GetTheGame().bEffectsOn)
            {
                IEffect ie;
                ie = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Bite3, RenderMaster.SubRenderLayer.Unregistered));
                ie.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                ie.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                ie.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10f);
            }

            // A blocked (non-barrier) attack pauses re-planning for 25 frames, 45 against a
            // perfect stance, and 10 fewer while enraged. For example, a perfect stance against an
            // enraged enemy gives 35.
            if (xAtColData.bShielded && !xAtColData.bByBarrier)
            {
                iNextHardUpdate = 25;

                if (xBaseStats.bPerfectStance)
                    iNextHardUpdate = 45;

                if (this.iSuperMadmanMaxCounter > 0)
                {
                    iNextHardUpdate -= 10;
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation event whose first value is 0 forces a re-plan on the next eligible
            // frame.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                iNextHardUpdate = 0;
            }
        }

        #region Instructions
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)InstructionIDs.Kill)
            {
                // Kill also sets bRunClientUpdate, which lets OnClientUpdate play the death slide.
                Kill(new Vector2(afParams[0], afParams[1]));
                bRunClientUpdate = true;
            }
            else if (byInstructionID == (byte)InstructionIDs.MadMax)
            {
                // The received counter is set before MakeMadMax, which then sets it to 300.
                this.iSuperMadmanMaxCounter = (int)afParams[0];
                MakeMadMax();
            }
            else if (byInstructionID == 4)
            {
                this.bKilledByBoar = true;
            }
        }
        #endregion

        public override void OnGenericOutsideInstruction(int iID)
        {
        }
    }
}
