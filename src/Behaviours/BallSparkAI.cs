/*
 * Runs a hovering enemy that circles its target, bobs its drawn height, and fires homing
 * projectiles in volleys shared with others of the same behaviour. OnUpdate holds the decision
 * logic. iCounter is its frame clock. Every hard update it picks the nearest target in aggro
 * range, then either starts an attack animation or plans a movement leg. A leg has a length, a
 * speed mode and a per-frame height change, and is sent to clients with instruction 2.
 * OnClientUpdate replays the height drift on clients. An attack plays animation 2 or 3 first, then
 * 8 or 9 with FireProjectile once iNextHardUpdate runs out. Any animation callback outside the
 * client role destroys the owner with an explosion that clients mirror.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Behaviours
{
    public class BallSparkAI : EnemyBehaviour
    {
        /// <summary>
        /// Largest target distance at which this enemy starts firing; CheckForceFire lets others
        /// join a volley from 1.33 times this, 266 units at the default 200.
        /// </summary>
        public float fFurthestAllowedDistance = 200f;
        float fMinAttackDistance = 20f;

        /// <summary>
        /// Sign of the 0.15 radian step added to fCurrentRotation on each planned leg, so it sets
        /// the circling direction; rerolled to +1 or -1 whenever a new target is locked.
        /// </summary>
        int fRotDir = 1;

        /// <summary>
        /// Frame clock for all cooldown checks; OnUpdate increments it even while staggered.
        /// </summary>
        int iCounter = 0;

        /// <summary>
        /// Starts at -300 so the cooldown check already passes on the first frames: with a 225
        /// cooldown, -300 + 225 &lt; 0.
        /// </summary>
        public int iLastOffensiveAction = -300;
        /// <summary>
        /// Frames until the next target search and decision; after an attack animation starts, it
        /// also holds the wind-up before the spit.
        /// </summary>
        int iNextHardUpdate = 0;

        Vector2 v2TargetPos = Vector2.Zero;

        /// <summary>
        /// Angle in radians around the target; its cosine and sine place v2TargetPos on the circle.
        /// </summary>
        public float fCurrentRotation;

        /// <summary>
        /// Radius of the circle flown around the target.
        /// </summary>
        float fTargetDistance = 150f;
        /// <summary>
        /// Inside this range the enemy plans legs straight away from the target instead of
        /// circling.
        /// </summary>
        float fFleeDistance = 80f;

        /// <summary>
        /// Set by whichever of OnUpdate or OnClientUpdate runs first, which also sets the starting
        /// render offset of 7.
        /// </summary>
        bool bInited = false;

        /// <summary>
        /// Frames left in the current movement leg; while positive, fHeightDif is added to the
        /// render Y offset each frame.
        /// </summary>
        int iMovetime = 10;

        /// <summary>
        /// Frames that must pass before firing is allowed; it counts down on each unstaggered
        /// update and is rerolled to 60..179 when a target is locked after it ran out.
        /// </summary>
        int iWannaCircleBaby = 60;

        /// <summary>
        /// Unit direction of the current leg, or zero while standing still.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Of these values, the code below assigns only Chillin, after a projectile is spat.
        /// </summary>
        public enum BallSparkAction
        {
            Chillin,
            Walkin,
            GoingForNormalAttack,
            ChargeUp,
            ChargeRun,
            ChargeStop,
            Dizzy,
        }

        /// <summary>
        /// Per-frame change of the render Y offset, chosen so that the offset reaches the leg's
        /// destination height after iMovetime frames.
        /// </summary>
        float fHeightDif = 0;

        /// <summary>
        /// Shadow drawn under the enemy; OnDeathOverride removes it from the render master.
        /// </summary>
        public StaticRenderComponent xShadowLol;

        public BallSparkAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
        }

        /// <summary>
        /// The target search only accepts targets closer than fAggroDistance, so 1000 makes almost
        /// any target in the area valid.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000f;
        }

        /// <summary>
        /// Locks onto the taunter at once instead of waiting for the next hard update; that update
        /// also prefers xTauntSource while it is within aggro range.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);

            xPlayerLockedOnto = xTauntSource;
        }

        bool bGonnaDie;

        /// <summary>
        /// Sets bGonnaDie so OnUpdate stops. It picks death animation 6 when facing direction 1 and
        /// 7 otherwise; CheckForceFire treats those two IDs as dying and skips them.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            bGonnaDie = true;

            if (xOwner.byAnimationDirection == 1)
            {
                xOwner.xRenderComponent.SwitchAnimation(6);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(7);
            }

            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowLol);

            xOwner.xCollisionComponent.UnregisterAll();
        }

        public BallSparkAction enCurrentAction;

        /// <summary>
        /// Steps the owner by v2MoveDir times movement speed, but only on rendered frames 1 to 5 of
        /// the current animation. It never moves while an animation with ID above 7 plays, such as
        /// spit animations 8 and 9. With speed 2 and direction (1, 0), each allowed frame moves 2
        /// units right.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID > 7) { return; }

            int iCurrentFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (Utility.IsWithinRange(iCurrentFrame, 1, 5))
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {

        }

        /// <summary>
        /// Only when effects are on, spawns six slime particles 3 units above the owner. Each gets
        /// a random direction, speed 0.5 to 2.5 and lifetime 35 to 59, where 35 + (int)(25 * f)
        /// with f in [0, 1). Its animation runs at 0.7 to 1.3 speed, from the same f.
        /// </summary>
        public void AddHitEffect()
        {
            if (Program.GetTheGame().bEffectsOn)
            {
            Random rnd = Program.GetTheGame().randomInVisual;

            Vector2 v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -3);

            for (int i = 0; i < 6; ++i)
            {
                Vector2 v2Dir = new Vector2((-1f) + ((float)rnd.NextDouble()) * 2, (-1f) + ((float)rnd.NextDouble()) * 2);
                // Normalizing a zero vector would give NaN components, so a fixed direction stands
                // in for that case.
                if (v2Dir == Vector2.Zero) { v2Dir = new Vector2(1, 0); }

                v2Dir.Normalize();

                float fZero2One = (float)rnd.NextDouble();

                SortedAnimated xNewEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), (35 + (int)(25 * fZero2One)), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                // Raises each particle by the owner's hover height so it starts at the drawn body,
                // not the ground.
                xNewEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                ((AnimatedRenderComponent)xNewEffect.xRenderComponent).fAnimationTimeWarp = (0.7f + fZero2One * 0.6f);
            }
            }
        }

        /// <summary>
        /// Client side of SendClientInstruction. Instructions 0 and 1 set the speed mode.
        /// Instruction 2 carries the leg length and per-frame height change sent at the end of a
        /// planned leg. Instruction 3 reproduces the explosion that OnAnimationCallback spawns.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            //0 = Client, go fast
            //1 = Client, go slow
            //2 = Set movetime on client.
            if (byInstructionID == 0)
            {
                this.SetFastMode(true);
                return;                
            }

            if (byInstructionID == 1)
            {
                this.SetFastMode(false);
                return;
            }

            if (byInstructionID == 2)
            {
                // The leg length travels as a float in the parameter array and is truncated back
                // to an int here.
                int iNewMovetime = (int)afParams[0];
                float fNewHeightDif = afParams[1];

                iMovetime = iNewMovetime;

                fHeightDif = fNewHeightDif;
                return;
            }
            if (byInstructionID == 3)
            {
                // Death countdown of 1 frame, matching what OnAnimationCallback sets for the owner
                // elsewhere.
                xOwner.iDeathCountdown = 1;

                SortedAnimated xNewEffect = new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionWisp, RenderMaster.SubRenderLayer.Unregistered);

                if (xOwner.byAnimationDirection != 1)
                {
                    ((AnimatedRenderComponent)xNewEffect.xRenderComponent).SwitchAnimation(1);
                }

                xNewEffect.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos;

                Program.game._EffectMaster_AddEffect(xNewEffect);
            }

        }

        /// <summary>
        /// Sets the stagger time that makes OnUpdate skip decisions: 90 frames when the attack's
        /// true owner is within 40 units, otherwise 60, and also 60 when the attack phase has no
        /// owner.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xOwner != null && Vector2.Distance(xAtPhase.xOwner.GetTrueOwner().xTransform.v2Pos, xOwner.xTransform.v2Pos) < 40)
            {
                iHoldYourHorses = 90;
            }
            else
            {
                iHoldYourHorses = 60;
            }

            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// Clients only replay the height drift of the current leg; horizontal position is not
        /// changed here. The first call applies the same starting offset of 7 as OnUpdate.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (!bInited)
            {
                bInited = true;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 7;
            }

            if (iMovetime > 0)
            {
                iMovetime--;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y += fHeightDif;
            }
        }

        /// <summary>
        /// Does nothing without a locked target. Speed is 4 + 0.75 per difficulty, so difficulty 2
        /// gives 5.5. Target distance is the horizontal gap to the target, at least 80. Retarget
        /// delay is min(10, 0.8 × worst client frame delay) plus 8 per other wisp, counting at most
        /// 3. With 3 wisps and a delay of 20 that is 10 + 16 = 26. Retargets are 2 + difficulty,
        /// capped at 4.
        /// </summary>
        public void FireProjectile(Vector2 v2Dir)
        {
            if (this.xPlayerLockedOnto == null) { return; }

            float fSpeed = 4 + GameSessionData.iBaseDifficulty * 0.75f;

            float fMaxTargetdistance = Math.Max(80, MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.X));

            int iRetargetDelay = (int)Math.Min(10, CAS.FrameDelayOfWorstClient * 0.8f);

            int iMaxRetargets = Math.Min(2 + CAS.DifficultySetting, 4);

            List<Enemy> lxWisps = Program.game.GetEnemiesOfBehaviorType<BallSparkAI>(true);

            iRetargetDelay += 8 * Math.Min(3, lxWisps.Count - 1);

            // Spawn point sits 3 units left and 4 above the drawn body, following its hover
            // offset; facing direction 3 mirrors it to the right.
            Vector2 v2SpellOffset = new Vector2(-3, -4 + xOwner.xRenderComponent.v2OffsetRenderPos.Y);

            if (xOwner.byAnimationDirection == 3)
            {
                v2SpellOffset = new Vector2(3, -4 + xOwner.xRenderComponent.v2OffsetRenderPos.Y);
            }

            // Speed, distance, facing, delay and retarget count go in as spawn parameters, and the
            // lines below also set several of them on the spell directly.
            _EnemySpells_BallSparkSpark xNewSpell = (_EnemySpells_BallSparkSpark)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.BallSparkFireball, xOwner, xOwner.xTransform.v2Pos + v2SpellOffset, true, new float[] { fSpeed, fMaxTargetdistance, xOwner.byAnimationDirection, iRetargetDelay, iMaxRetargets });
            xNewSpell.xSpellOwner = xOwner;
            xNewSpell.fMaxVelocity = fSpeed;
            xNewSpell.fCurrentVelocity = fSpeed;
            xNewSpell.v2Direction = v2Dir;

            xNewSpell.iMaxRetargets = iMaxRetargets;

            xNewSpell.iExtraRetargetDelay = iRetargetDelay;

            ((SphereCollider)xNewSpell.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 8f;
            // The projectile collider uses the same layer bits as the owner's movement collider.
            xNewSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;

            xNewSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xNewSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xNewSpell.xAttackPhasePlayer.xStats.fKnockBack = 10f;
            xNewSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xNewSpell.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xNewSpell.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;

            xNewSpell.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.6f;

            // Knockback pushes along the firing direction rather than from the projectile's
            // position.
            xNewSpell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;
            xNewSpell.fTargetDistance = fMaxTargetdistance;

            xNewSpell.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xNewSpell.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xNewSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            xNewSpell.xTargetActor = xPlayerLockedOnto;
        }

        /// <summary>
        /// Field order must match ReadNetworkInstanceInfo: int leg length, float height change,
        /// float render Y offset.
        /// </summary>
        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            om.Write(iMovetime);
            om.Write(fHeightDif);
            om.Write(xOwner.xRenderComponent.v2OffsetRenderPos.Y);
        }

        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            iMovetime = msg.ReadInt32();
            fHeightDif = msg.ReadSingle();
            xOwner.xRenderComponent.v2OffsetRenderPos.Y = msg.ReadSingle();
        }

        /// <summary>
        /// Only a non-client role acts, and the bToBeDestroyed check makes the explosion happen
        /// once. Instruction 3 has clients spawn the same explosion, which uses animation 1 unless
        /// the owner faces direction 1.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            if (xOwner.bToBeDestroyed) { return; }



            this.SendClientInstruction(3);
            xOwner.bToBeDestroyed = true;
            xOwner.iDeathCountdown = 1;

            SortedAnimated xNewEffect = new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionWisp, RenderMaster.SubRenderLayer.Unregistered);

            if (xOwner.byAnimationDirection != 1)
            {
                ((AnimatedRenderComponent)xNewEffect.xRenderComponent).SwitchAnimation(1);
            }

            xNewEffect.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos;

            Program.game._EffectMaster_AddEffect(xNewEffect);
        }

        /// <summary>
        /// Fast mode moves 2 + 0.4 per difficulty and slow mode 1.2 + 0.3, so difficulty 1 gives
        /// 2.4 against 1.5. The chosen mode is sent to clients as instruction 0 or 1.
        /// </summary>
        public void SetFastMode(bool bOn)
        {
            if (bOn)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 2f + 0.4f * GameSessionData.iBaseDifficulty;
                this.SendClientInstruction(0);
            }
            else
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.2f + 0.3f * GameSessionData.iBaseDifficulty;
                this.SendClientInstruction(1);
            }
        }

        /// <summary>
        /// Asks every other enemy with this behaviour to join the volley, passing the same cooldown
        /// and target position.
        /// </summary>
        public void FireOtherWisps(int iSupposedCooldown, Vector2 v2TargetPos)
        {
            List<Enemy> lenWisps = Program.game.GetEnemiesOfBehaviorType<BallSparkAI>(true);

            for (int i = 0; i < lenWisps.Count; ++i)
            {
                if (lenWisps[i] == xOwner) { continue; }

                ((BallSparkAI)lenWisps[i].xBehaviour).CheckForceFire(iSupposedCooldown, v2TargetPos);
            }
        }

        /// <summary>
        /// Dying enemies (animation 6 or 7) ignore the request, and so do enemies under 60 frames
        /// old. An enemy joins if its own cooldown would end within the next 60 frames and it is
        /// within 1.33 times its firing range. With last attack 0, cooldown 225 and counter 200,
        /// 225 &lt; 260, so it joins. Otherwise its cooldown restarts from now.
        /// </summary>
        public void CheckForceFire(int iSupposedCooldown, Vector2 v2TargetPos)
        {
            if (xOwner.xRenderComponent.iActiveAnimation == 6 || xOwner.xRenderComponent.iActiveAnimation == 7)
            {
                return;
            }

            if (iCounter > 60)
            {

                if (iLastOffensiveAction + iSupposedCooldown < iCounter + 60 && Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) < fFurthestAllowedDistance * 1.33f)
                {
                    // Unlike OnUpdate, the attack animation here follows current facing, not the
                    // target's side.
                    if (xOwner.byAnimationDirection == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(2);
                        iLastOffensiveAction = iCounter;
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(3);
                        iLastOffensiveAction = iCounter;
                    }

                    Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                    Vector2 v2Offset = new Vector2(-4f, -1f);
                    if (xOwner.byAnimationDirection == 1)
                    {
                        v2Offset.X = v2Offset.X * -1;
                    }

                    // Ten particles share one start point with speeds 0 to 9 along the facing
                    // direction, which gives a streak in front of the body.
                    for (int i = 0; i < 10; ++i)
                    {
                        _Effect_MovingAnimated xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, v2Dir * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                        xEff.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -4) + v2Offset;
                        xEff.xRenderComponent.fScale = 0.6f;
                    }


                    v2RandMoveDir = Vector2.Zero;
                    // Wind-up before the spit: 35 frames at difficulty 0, 26 at difficulty 3; the
                    // spit branch of OnUpdate waits for this to reach zero.
                    iNextHardUpdate = 35 - CAS.DifficultySetting * 3;
                }
                else
                {
                    iLastOffensiveAction = iCounter;
                }
            }
            else
            {
                iLastOffensiveAction = iCounter;
            }
        }

        /// <summary>
        /// Stagger frames set by OnHitByAttack; while positive, OnUpdate makes no decisions.
        /// </summary>
        int iHoldYourHorses = 0;

        public override void OnUpdate()
        {
            if (xOwner.bToBeDestroyed || bGonnaDie)
            { return; }

            Random rand = Program.GetTheGame().randomInLogic;

            // On the first update, half of the enemies switch to animation 1 so they do not all
            // start alike.
            if (!bInited)
            {
                if (Program.GetTheGame().randomInLogic.Next(2) == 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                }

                bInited = true;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 7;
            }

            // Ends the leg when its frames run out, so the enemy stops even before the next
            // decision.
            if (iMovetime > 0)
            {
                iMovetime--;

                if (iMovetime == 0)
                {
                    v2RandMoveDir = Vector2.Zero;
                }
            }

            // Leg movement happens only while the current animation is move-cancellable, so the
            // enemy holds still during other animations.
            if (iMovetime > 0 && v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y += fHeightDif;
            }

            iCounter++;

            
            // While staggered, the next decision is set to come 10 frames after the stagger ends.
            // The server position is synced here because the early return skips the sync at the
            // end.
            if (iHoldYourHorses > 0)
            {
                iHoldYourHorses--;

                iNextHardUpdate = 10;
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;

                return;
            }

            iWannaCircleBaby--;

            iNextHardUpdate--;

            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {

                // Hard update: search for the nearest target, then plan a shot or a leg.
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 10;

                    Game1 xGame = Program.GetTheGame();

                    // Sentinel larger than any expected distance, so the first target within aggro
                    // range always wins.
                    float fCurrentBestDist = 50000;

                    WorldActor xBestTarget = null;

                    List<WorldActor> lxTargets = xGame._Enemy_GetTargetList(this);

                    for (int i = 0; i < lxTargets.Count; ++i)
                    {
                        float fDist = Vector2.Distance(lxTargets[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);

                        if (fDist < fAggroDistance && fDist < fCurrentBestDist)
                        {
                            xBestTarget = lxTargets[i];
                            fCurrentBestDist = fDist;
                        }
                    }

                    // A taunter within aggro range replaces the nearest target.
                    if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                    {
                        xBestTarget = xTauntSource;
                    }

                    // Zeroing the circle timer means the next lock rolls a fresh circling period.
                    if (xBestTarget == null)
                    {
                        xPlayerLockedOnto = null;
                        iWannaCircleBaby = 0;
                    }

                    if (xBestTarget != null)
                    {
                        // On a new lock, the circling period is rolled only if it had run out. The
                        // circling direction is random, and the angle starts from the direction to
                        // the target's believed position.
                        if (this.xPlayerLockedOnto == null)
                        {
                            this.xPlayerLockedOnto = xBestTarget;

                            if (iWannaCircleBaby <= 0)
                            {
                                iWannaCircleBaby = 60 + rand.Next(120);
                            }

                            fRotDir = 1;

                            if (rand.Next(2) == 0)
                            {
                                fRotDir = -1;
                            }

                            Vector2 v2Dir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                            v2Dir.Normalize();

                            fCurrentRotation = (float)Math.Atan2(v2Dir.X, -v2Dir.Y);
                        }
                        else
                        {
                            xPlayerLockedOnto = xBestTarget;
                        }

                        bool bFiress = false;

                        // Cooldown is 225 + 20 per difficulty, plus 8 per other Wisp-type enemy,
                        // counting at most 3. At difficulty 1 with 4 wisps: 245 + 24 = 269 frames.
                        int iFireCooldown = 225 + 20 * CAS.DifficultySetting;
                        iFireCooldown += 8 * Math.Min(3, Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.Wisp).Count - 1);

                        // Firing needs all of these: the circle timer ran out, the distance is
                        // between 20 and 200, and the cooldown has passed since the last attack.
                        float fDistance = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

                        //Shoot fire at target.
                        if (iWannaCircleBaby <= 0 && fDistance <= fFurthestAllowedDistance && fDistance >= fMinAttackDistance && (iLastOffensiveAction + iFireCooldown < iCounter))
                        {
                            //Shoot

                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                            {
                                // Animation 2 when the target is to the east, 3 otherwise. Each
                                // case restarts this enemy's cooldown and invites the others into
                                // the volley.
                                xOwner.xRenderComponent.SwitchAnimation(2); //East
                                iLastOffensiveAction = iCounter;
                                this.FireOtherWisps(iFireCooldown, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(3); //West
                                iLastOffensiveAction = iCounter;
                                this.FireOtherWisps(iFireCooldown, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                            }

                            Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                            Vector2 v2Offset = new Vector2(-4f, -1f);
                            if (xOwner.byAnimationDirection == 1)
                            {
                                v2Offset.X = v2Offset.X * -1;
                            }

                            for (int i = 0; i < 10; ++i)
                            {
                                _Effect_MovingAnimated xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, v2Dir * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                                xEff.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -4) + v2Offset;
                                xEff.xRenderComponent.fScale = 0.6f;
                            }

                            bFiress = true;
                            
                            v2RandMoveDir = Vector2.Zero;
                            // Holds the next decision back for the wind-up; while the attack
                            // animation plays, the spit branch below counts this down.
                            iNextHardUpdate = 35 - CAS.DifficultySetting * 3;
                        }

                        //Only if we didnt shoot.
                        if (!bFiress)
                        {
                            // Each planned leg advances 0.15 radians around the circle. At angle 0
                            // the destination lies 150 units to the right of the target.
                            fCurrentRotation += (fRotDir) * 0.15f;

                            float fXDif = (float)Math.Cos(fCurrentRotation);
                            float fYDif = (float)Math.Sin(fCurrentRotation);

                            v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(fXDif * fTargetDistance, fYDif * fTargetDistance);

                            //Flee if near target.
                            if (fDistance < fFleeDistance)
                            {
                                v2RandMoveDir = -Vector2.Normalize((xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos));
                                // Storing the flee angle makes later circling continue from the
                                // side the enemy fled to.
                                fCurrentRotation = Utility.Vector2ToRadians(v2RandMoveDir);
                            }
                            else
                            {
                                //Move around target.
                                v2RandMoveDir = (v2TargetPos - xOwner.xTransform.v2Pos);
                                v2RandMoveDir.Normalize();
                            }

                            float fDestHeight;

                            // Destination heights alternate between two bands. After a positive
                            // change the target is -5 to -9, otherwise -13 to -19, since Next(5)
                            // gives 0..4 and Next(7) gives 0..6.
                            if (fHeightDif > 0)
                            {
                                fDestHeight = -(5 + rand.Next(5));
                            }
                            else
                            {
                                fDestHeight = -(13 + rand.Next(7));
                            }

                            float fHeightDifDif = fDestHeight - xOwner.xRenderComponent.v2OffsetRenderPos.Y;

                            iMovetime = 10 + rand.Next(20);

                            this.SetFastMode(rand.Next(2) == 0);

                            // Spreads the height change evenly over the leg. From offset -15 to -7
                            // over 20 frames this gives 0.4 per frame.
                            fHeightDif = fHeightDifDif / iMovetime;

                            // Pause after the leg: 50 minus 5 per player minus 10 per difficulty.
                            // It is capped at 30 while fleeing and never below 5. With 1 player at
                            // difficulty 0: 45, so the next decision comes after leg + 45 + 0..21
                            // frames, then ×1.3 at difficulty 0. A 20-frame leg with a roll of 10
                            // gives (int)97.5 = 97.
                            int iWaitTime = 50 - Program.GetTheGame().dixPlayers.Count * 5 - GameSessionData.iBaseDifficulty * 10;

                            if (fDistance < fFleeDistance && iWaitTime > 30)
                            {
                                iWaitTime = 30;
                            }

                            if (iWaitTime < 5)
                            {
                                iWaitTime = 5;
                            }

                            iNextHardUpdate = iMovetime + iWaitTime + rand.Next(iWaitTime / 2);

                            if (GameSessionData.iBaseDifficulty == 0)
                            {
                                iNextHardUpdate = (int)(iNextHardUpdate * 1.3f);
                            }

                            // Clients need the leg length and height change to replay the bobbing
                            // in OnClientUpdate.
                            this.SendClientInstruction(2, new float[] { iMovetime, fHeightDif });
                        }
                    }
                    else
                    {
                        //Make walk anim
                        if (rand.Next(20) == 1)
                        {
                            // With no target there is a 1 in 20 chance to start a wander in a
                            // random direction. Animation 0 or 1 is picked by its horizontal sign,
                            // and the next decision comes in 45 frames.
                            iNextHardUpdate = 45;
                            v2RandMoveDir = new Vector2((-1f) + ((float)rand.NextDouble()) * 2, (-1f) + ((float)rand.NextDouble()) * 2);
                            v2RandMoveDir.Normalize();


                            byte byNextAnim = 0;

                            if (v2RandMoveDir.X < 0)
                            { byNextAnim = 1; }

                            this.xOwner.xRenderComponent.SwitchAnimation(byNextAnim);
                        }
                        else
                        {
                            // Otherwise, 9 times in 10 it stops and returns to the idle animation
                            // for its direction, decided again in 10 frames. The remaining case
                            // keeps the current wander and decides again next frame.
                            if (rand.Next(10) != 1)
                            {
                                iNextHardUpdate = 10;

                                v2RandMoveDir = Vector2.Zero;

                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection / 2));
                            }
                        }
                    }
                }
                else
                {
                    // Between decisions, faces the target by switching between animations 0 and 1.
                    // Saving and restoring fPassedTicks keeps the switch from restarting the
                    // animation.
                    if (xPlayerLockedOnto != null)
                    {
                        Vector2 v2Dir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                        v2Dir.Normalize();

                        byte byAnim = 0;

                        if (v2Dir.X < 0)
                        {
                            byAnim = 1;
                        }

                        float fTick = this.xOwner.xRenderComponent.fPassedTicks;

                        this.xOwner.xRenderComponent.SwitchAnimation(byAnim);

                        this.xOwner.xRenderComponent.fPassedTicks = fTick;
                    }
                }
            }
            else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 2, 3) && iNextHardUpdate <= 0)
            {
                // Reached when the animation cannot be move-cancelled, is attack animation 2 or 3,
                // and the wind-up countdown has expired. Facing direction 1 spits with animation 8
                // towards +X; otherwise animation 9 spits towards -X.
                Vector2 v2Dir = new Vector2(1, 0);

                //Spit the fireball!
                if (xOwner.byAnimationDirection == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(8);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(9);
                    v2Dir = new Vector2(-1, 0);
                }

                this.FireProjectile(v2Dir);

                enCurrentAction = BallSparkAction.Chillin;
            }
            // Keeps the server position equal to the logic position after each update that is not
            // staggered.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
