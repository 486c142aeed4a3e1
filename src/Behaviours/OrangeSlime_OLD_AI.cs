/*
 * Enemy behaviour for a slime that runs a timed decision loop on the server or host and replays
 * its effects on clients. Each OnUpdate counts down iNextHardUpdate, carries out the stored move
 * order through Move while animation 1 plays, and re-plans when the counter runs out. Re-planning
 * follows path-finding waypoints, picks the nearest actor in range or a taunt source, and
 * otherwise wanders. When bTotallyMad is set it chases the locked player, lines up on one axis and
 * enters one of four attack animations, and elites leave gas clouds with fire sprites during those
 * attacks. Hit particles, shield-stagger sync and fire effects reach clients as instructions 0, 1
 * and 2, which InstructionsFromServer replays, and an active catch mode replaces the normal AI
 * entirely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours {
    /// <summary>
    /// A move order is the pair v2RandMoveDir and iNextHardUpdate: OnUpdate calls Move with the
    /// direction only while the counter is positive and the current animation is move-cancellable.
    /// </summary>
    public class OrangeSlime_OLD_AI : EnemyBehaviour {

        /// <summary>
        /// Radius in world units for picking targets and for dropping a locked player.
        /// MakeAgressive and roguelike mode raise it to 1000, a taunt sets it to 500, and any hit
        /// raises it to at least 500.
        /// </summary>
        public float fFurthestAllowedDistance = 180;

        /// <summary>
        /// Incremented once per OnUpdate. The elite gas spawn checks iCounter % 6 == 1, so a cloud
        /// can drop at most every sixth update.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Current move direction, usually unit length but scaled below one near catch or alignment
        /// targets. Vector2.Zero means stand still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Updates left before the next decision pass. It is decremented every OnUpdate and can go
        /// negative; the decision block runs whenever it is zero or below.
        /// </summary>
        private int iNextHardUpdate = 0;
        private Item xItemLockedOnto;
        private bool bInited = false;

        /// <summary>
        /// While true the slime re-aims at xPlayerLockedOnto on every update instead of making
        /// occasional calm lunges. It is cleared whenever an attack animation starts.
        /// </summary>
        private bool bTotallyMad = false;
        /// <summary>
        /// The constructor sets this to 80, so the chase thresholds come out as 176 (×2.2), 100
        /// (×1.25) and 104 for the attack check (×1.3).
        /// </summary>
        private float fAttackDistance = 40;

        /// <summary>
        /// Countdown after a shielded hit. When it reaches zero, OnUpdate and OnClientUpdate set
        /// bDisableAnimationMovement back to false on the current animation.
        /// </summary>
        public int iTimeUntilMoreMove;

        /// <summary>
        /// Roguelike mode starts with a 1000-unit target radius instead of 180. The attack distance
        /// is always 80, whatever the field initializer says.
        /// </summary>
        public OrangeSlime_OLD_AI(Enemy xEnemy) {

            if (CAS.GameMode == StateMaster.GameModes.RogueLike) {
                fFurthestAllowedDistance = 1000;
            }

            fAttackDistance = 80;

            this.xOwner = xEnemy;
        }

        #region Overrides

        /// <summary>
        /// Sets the radius outright, so it also lowers a larger value back to 1000.
        /// </summary>
        public override void MakeAgressive() {
            fFurthestAllowedDistance = 1000;
        }

        /// <summary>
        /// Locks onto the taunter directly, so the mad-chase branch of OnUpdate can aim at it
        /// before the next decision pass.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource) {
            base.OnTaunted(xTauntSource);

            this.fFurthestAllowedDistance = 500;
            this.xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Moves only while animation 1 is active and its rendered frame lies in the range 2 to 6
        /// as Utility.IsWithinRange checks it. Each such frame adds direction × fMovementSpeed to
        /// the position; for example a unit direction at speed 1.5 moves 1.5 units.
        /// </summary>
        public void Move(Vector2 v2MoveDir) {
            if (this.xOwner.xRenderComponent.GetCurrentAnimation().iID != 1) {
                return;
            }

            int iFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (!Utility.IsWithinRange(iFrame, 2, 6)) {
                return;
            }

            this.xOwner.xTransform.v2Pos += v2MoveDir * this.xOwner.xBaseStats.fMovementSpeed;
        }

        /// <summary>
        /// Moves nothing itself. It stores the direction and grants 56 updates, and OnUpdate then
        /// calls Move each update. The mad chase calls this every update, which keeps renewing the
        /// order.
        /// </summary>
        public void TryMove(Vector2 v2MoveDir) {
            this.iNextHardUpdate = 56;
            this.v2RandMoveDir = v2MoveDir;
        }

        /// <summary>
        /// Assigning the owner's transform makes the exclamation emote follow the slime, and the
        /// -20 Y offset draws it above the sprite.
        /// </summary>
        public override void ToBeCaught() {
            IEffect xEmote = Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xEmote.xRenderComponent.xTransform = this.xOwner.xTransform;

            xEmote.xRenderComponent.v2OffsetRenderPos.Y = -20;
        }

        public override void EndCatch() {
        }

        #endregion

        /// <summary>
        /// Spawns six particles from just above the slime's feet, each with a random direction, a
        /// speed of 0.5 to 2.5, a lifetime of 35 to 59 and an animation time warp of 0.7 to 1.3.
        /// Lifetime and time warp come from the same fRand, so they rise together.
        /// </summary>
        public void AddHitEffect() {

            if (!Program.game.bEffectsOn) { return; }

            Random rand = Program.game.randomInVisual;

            Vector2 v2Pos = this.xOwner.xTransform.v2Pos + new Vector2(0, -3);
            for (int i = 0; i < 6; i++) {
                Vector2 v2Dir = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                // Normalizing a zero vector would give NaN components, so an all-zero roll falls
                // back to the +X axis.
                if (v2Dir == Vector2.Zero) { v2Dir = new Vector2(1, 0); }
                v2Dir.Normalize();

                // Red and blue slimes reuse this behaviour and only swap the particle sprite;
                // every other type uses the default slime particle.
                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle;

                if (xOwner.enType == EnemyCodex.EnemyTypes.RedSlime) {
                    enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle;
                } else if (xOwner.enType == EnemyCodex.EnemyTypes.BlueSlime) {
                    enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_BlueSlimeParticle;
                }

                float fRand = (float)rand.NextDouble();
                SortedAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, enEffect, v2Dir * (0.5f + (float)Program.game.randomInVisual.NextDouble() * 2), 35 + (int)(25 * fRand), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                // Adds the slime's virtual height so particles start at its visual height and not
                // on the ground.
                xParticle.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                (xParticle.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRand * 0.6f;
            }
        }

        /// <summary>
        /// Client-side replay of what the server sends through SendClientInstruction. ID 0 shows
        /// the hit particles, ID 1 syncs a shield stagger and ID 2 spawns the fire sprites.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {

            if (byInstructionID == 0) {
                AddHitEffect();
            }
            else if (byInstructionID == 1) {
                iTimeUntilMoreMove = (int)afParams[0];
                // Shortens the stagger to make up for client delay, with a floor of 1 so the
                // countdown still reaches zero and re-enables movement. Example: 12 frames with
                // ClientDelayInFrames 10 gives 12 − 6 = 6.
                iTimeUntilMoreMove = System.Math.Max(1, iTimeUntilMoreMove - (int)(CAS.ClientDelayInFrames * 0.6f));

                Vector2 v2Pos = new Vector2(afParams[1], afParams[2]);
                Vector2 v2SmoothPush = new Vector2(afParams[3], afParams[4]);
                // SetBoth snaps the client to the server position, and the smooth push is copied
                // so the push continues from the same state.
                this.xOwner.xTransform.SetBoth(v2Pos);
                this.xOwner.xTransform.v2SmoothPush = v2SmoothPush;
            }
            else if (byInstructionID == 2) {
                CreateFireEffect(new Vector2(afParams[0], afParams[1]), (int)afParams[2]);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase) {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Math.Max keeps a larger radius such as 1000 from MakeAgressive instead of lowering
            // it to 500.
            this.fFurthestAllowedDistance = Math.Max(this.fFurthestAllowedDistance, 500);

            AddHitEffect();

            // The server shows the particles locally and also tells clients to show them, since
            // clients don't run this logic.
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server) {
                SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Runs when the slime's attack lands. An unshielded hit shows an impact star attached to
        /// the struck target's transform, 10 units up. A shielded hit without a perfect-guard
        /// deflection starts a 12-frame stagger.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {

            if (!xAtColData.bShielded) {
                if (Program.game.bEffectsOn) {
                    IEffect xStar = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    xStar.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xStar.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xStar.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
                }
            }
            else if (!xBaseStats.PerfectGuardDeflectionActive) {
                this.iTimeUntilMoreMove = 12;
                // Sends the stagger length with the slime's position and smooth push, the five
                // values that instruction 1 reads in InstructionsFromServer.
                SendClientInstruction(1, iTimeUntilMoreMove, 
                    this.xOwner.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.Y, 
                    this.xOwner.xTransform.v2SmoothPush.X, this.xOwner.xTransform.v2SmoothPush.Y);
            }
        }

        /// <summary>
        /// The first alterable value of the animation event selects the action. 1 restarts
        /// animation 1 and forces a decision on the next update, 2 makes the slime hard to knock
        /// back, stun-immune and unable to be knocked up, and 3 undoes that.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns) {
            if (xIns.xEvent.afAlterableValues[0] == 0) { return; }

            else if (xIns.xEvent.afAlterableValues[0] == 1) {
                this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                // −1 means the decision pass in OnUpdate runs on the very next update.
                this.iNextHardUpdate = -1;

                if (bIsElite) { return; }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2) {
                this.xOwner.xBaseStats.iKnockbackResistance = 10;
                this.xOwner.xBaseStats.bCanBeKnockedUp = false;
                this.xOwner.xBaseStats.bStunImmune = true;

            }
            else if (xIns.xEvent.afAlterableValues[0] == 3) {
                this.xOwner.xBaseStats.iKnockbackResistance = -1;
                this.xOwner.xBaseStats.bCanBeKnockedUp = true;
                this.xOwner.xBaseStats.bStunImmune = false;
            }
        }

        /// <summary>
        /// Sends instruction 2 first, so on the server the clients get the same call. It then
        /// places ten burn sprites within 10 units of v2Pos, choosing among three variants with a
        /// 1-in-3 chance each.
        /// </summary>
        public void CreateFireEffect(Vector2 v2Pos, int iExistTime) {
            this.SendClientInstruction(2, v2Pos.X, v2Pos.Y, iExistTime);

            float fMaxDist = 10;

            for (int i = 0; i < 10; i++) {
                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;

                int iEffectID = CAS.RandomInVisual.Next(3);
                if (iEffectID == 2) { enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB; }
                else if (iEffectID == 1) { enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC; }

                Vector2 v2NewEffectPos = v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fMaxDist;

                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2NewEffectPos, enEffect, RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

                // Each sprite fades out over 15 frames starting between iExistTime − 5 and
                // iExistTime + 14, because Next(20) yields 0 to 19. The sprites therefore vanish
                // at scattered times.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEffect.xRenderComponent, 15, iExistTime - 5 + CAS.RandomInVisual.Next(20), xEffect, 1, 0), true);

                // Matches the owner's height so the burn draws on the slime's layer.
                xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Clients run only the stagger countdown; position and movement come from the server.
        /// </summary>
        public override void OnClientUpdate() {

            if (iTimeUntilMoreMove > 0) {
                if (--iTimeUntilMoreMove == 0) {
                    this.xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement = false;
                }
            }
        }

        /// <summary>
        /// Main server-side update. It runs the stagger countdown, the elite gas drop, the current
        /// move order, catch-mode approach and, when no order is active, the chase and decision
        /// logic, then copies the position to v2ServerPos.
        /// </summary>
        public override void OnUpdate() {
            if (iTimeUntilMoreMove > 0) {
                if (--iTimeUntilMoreMove == 0) {
                    this.xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement = false;

                    if (this.xOwner.xAttackPhase != null) {
                        // Clearing the hit list lets the current attack phase hit the same targets
                        // again after the stagger.
                        this.xOwner.xAttackPhase.lxHitEntities.Clear();
                    }
                }
            }

            // Elites drop gas only while one of attack animations 4 to 7 plays, on rendered frames
            // 11 to 17, with animation movement enabled, every sixth update, and never on a
            // client.
            if (this.bIsElite && Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7) && Utility.IsWithinRange(this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 11, 17) && !this.xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement && this.iCounter % 6 == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
                float fSpeed = 0, fSpeedMultiplier = 0;
                // The cloud lasts 400 frames plus 60 per difficulty level, for example 520 at
                // difficulty 2.
                int iExistTime = 400 + (CAS.DifficultySetting * 60);

                // Places the cloud 8 units behind the way the slime faces, so it trails the
                // attack.
                Vector2 v2Pos = this.xOwner.xTransform.v2Pos - Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection) * 8;

                _EnemySpells_GasCloud xGas = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Enemy_GasCloud, this.xOwner, v2Pos, true, iExistTime);
                xGas.DisableNetwork();
                // Zero velocity and zero velocity multiplier keep the cloud where it spawns; the
                // cloud's random direction is still set before Setup.
                xGas.fVelocity = fSpeed;
                xGas.fVelocityMultiplier = fSpeedMultiplier;
                xGas.iDestroyAt = iExistTime;
                (xGas.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 8;

                xGas.afCloudParameters = new float[] {20, 120};
                xGas.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                xGas.Setup();

                CreateFireEffect(v2Pos, iExistTime);
            }

            if (!this.bInited) {
                this.bInited = true;
            }

            // Carries out the standing move order. The block at the `if (!(...))` below uses the
            // negation of this same condition, so planning happens only on updates without an
            // active order.
            if (this.v2RandMoveDir != Vector2.Zero && this.iNextHardUpdate > 0 && this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable) {
                this.Move(this.v2RandMoveDir);
            }

            this.iCounter++;
            this.iNextHardUpdate--;

            // While a catch is active the normal AI is skipped. The slime walks to a point 30
            // units beside the baited entity on the slime's own side and starts the minigame once
            // within 5 units.
            if (this.xCatchMode != null) {
                if (this.xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy) {
                    float fMinDistance = 50000;

                    // Get baited one
                    WorldActor xWas = this.xCatchMode.xView.xEntity;
                    Vector2 v2FaceTarget;
                    if (xWas.xTransform.v2Pos.X >= this.xOwner.xTransform.v2Pos.X) {
                        v2FaceTarget = xWas.xTransform.v2Pos - new Vector2(30, 0);
                    } else {
                        v2FaceTarget = xWas.xTransform.v2Pos + new Vector2(30, 0);
                    }
                    fMinDistance = Vector2.Distance(v2FaceTarget, this.xOwner.xTransform.v2Pos);

                    // New steps are only issued when the previous 40-update order has run out.
                    if (xWas != null && this.iNextHardUpdate <= 0) {

                        // Are they close?
                        if (fMinDistance < 5) {
                            this.xCatchMode.EnterMiniGame();
                            this.xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.UseAnimationDefault);
                            this.v2RandMoveDir = Vector2.Zero;
                        }
                        else {
                            this.iNextHardUpdate = 40;
                            this.v2RandMoveDir = v2FaceTarget - this.xOwner.xTransform.v2Pos;

                            if (this.v2RandMoveDir == Vector2.Zero) { this.v2RandMoveDir = new Vector2(1, 0); }

                            this.v2RandMoveDir.Normalize();

                            // Near the target the step shrinks in proportion to the distance; at 9
                            // units the direction is scaled to 0.5, which helps land inside the
                            // 5-unit window.
                            if (fMinDistance < 18) {
                                this.v2RandMoveDir = this.v2RandMoveDir * (fMinDistance / 18);
                            }

                            this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }
                // Returns early, so the keep-alive sync at the end of OnUpdate is repeated here.
                this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
                return;
            }

            if (!(this.v2RandMoveDir != Vector2.Zero && this.iNextHardUpdate > 0 && this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)) {
                if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable) {

                    // Mad chase: the slime re-aims at the locked player's believed position every
                    // update while the current animation is move-cancellable.
                    if (this.xPlayerLockedOnto != null && this.bTotallyMad) {
                        float fDistance = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);
                        Vector2 v2Direction = xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos;
                        v2Direction.Normalize();

                        this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);

                        // Beyond 176 units the slime heads straight at the target. Between 100 and
                        // 176 it blends that heading with the vector from
                        // Utility.FindClosestStraightLine, and at 100 or closer it follows only
                        // that vector.
                        if (fDistance > fAttackDistance * 2.2f)
                        {
                            TryMove(v2Direction);
                            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                        }
                        else if (fDistance > fAttackDistance * 1.25f)
                        {
                            Vector2 v2AddMove = Utility.FindClosestStraightLine(this.xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));

                            if (v2AddMove != Vector2.Zero) { v2AddMove.Normalize(); }

                            v2Direction = v2Direction + v2AddMove;
                            if (v2Direction != Vector2.Zero) { v2Direction.Normalize(); }
                            TryMove(v2Direction);
                            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                        }
                        else
                        {
                            // At close range the move follows only the line vector, slowed when
                            // the gap on its axis is under 24 × movement speed. With speed 1 and
                            // 12 units left, the move is scaled to 0.5.
                            var v2AddMove = Utility.FindClosestStraightLine(this.xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                            if (v2AddMove != Vector2.Zero) { v2AddMove.Normalize(); }
                            if (v2AddMove != Vector2.Zero)
                            {
                                if (v2AddMove.X != 0)
                                {
                                    float fDistanceLeft = Microsoft.Xna.Framework.MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.4f).X);
                                    if (fDistanceLeft < (this.xOwner.xBaseStats.fMovementSpeed * 6 * 4))
                                    {
                                        v2AddMove = v2AddMove * (fDistanceLeft / (this.xOwner.xBaseStats.fMovementSpeed * 6 * 4));
                                    }
                                }
                                else
                                {
                                    float fDistanceLeft = Microsoft.Xna.Framework.MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y);
                                    if (fDistanceLeft < (this.xOwner.xBaseStats.fMovementSpeed * 6 * 4))
                                    {
                                        v2AddMove = v2AddMove * (fDistanceLeft / (this.xOwner.xBaseStats.fMovementSpeed * 6 * 4));
                                    }
                                }
                            }

                            TryMove(v2AddMove);
                        }

                        // Within 104 units, being within 8 units on one axis picks the attack
                        // animation. For an X match, a smaller Y on the slime gives 6 and
                        // otherwise 4; for a Y match, a smaller X gives 5 and otherwise 7. Each
                        // attack clears the chase and forces a decision one update later.
                        if (fDistance <= (fAttackDistance * 1.3f))
                        {
                            if (Microsoft.Xna.Framework.MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 8)
                            {
                                if (this.xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition(0.4f).Y)
                                {
                                    Program.game._Enemy_EnterAttackAnimation(xOwner, 6);
                                    this.bTotallyMad = false;
                                    this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
                                    this.iNextHardUpdate = 1;
                                }
                                else
                                {
                                    Program.game._Enemy_EnterAttackAnimation(xOwner, 4);
                                    this.bTotallyMad = false;
                                    this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
                                    this.iNextHardUpdate = 1;
                                }
                            }
                            else if (Microsoft.Xna.Framework.MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 8)
                            {
                                if (this.xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                                {
                                    Program.game._Enemy_EnterAttackAnimation(xOwner, 5);
                                    this.bTotallyMad = false;
                                    this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
                                    this.iNextHardUpdate = 1;
                                }
                                else
                                {
                                    Program.game._Enemy_EnterAttackAnimation(xOwner, 7);
                                    this.bTotallyMad = false;
                                    this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
                                    this.iNextHardUpdate = 1;
                                }
                            }
                        }

                        // Uses the distance measured before any of this update's moves, so a
                        // target that has run outside the radius is released.
                        if (fDistance > this.fFurthestAllowedDistance) {
                            this.xPlayerLockedOnto = null;
                        }

                    }
                    else {
                        // A slime that is not mad, or has no locked player, goes idle on animation
                        // 0 between decisions.
                        this.xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.UseAnimationDefault);
                    }

                    if (this.iNextHardUpdate <= 0) {
                        // Path-finding waypoints come before target logic. Points within 15 units
                        // are dropped, and the first one left gets a 40-update move toward it with
                        // an early return.
                        while (this.lv2PathFindingPositions.Count > 0) {
                            if (Vector2.Distance(this.lv2PathFindingPositions[0], this.xOwner.xTransform.v2Pos) < 15) {
                                this.lv2PathFindingPositions.RemoveAt(0);
                            }
                            else {
                                this.iNextHardUpdate = 40;
                                this.v2RandMoveDir = this.lv2PathFindingPositions[0] - this.xOwner.xTransform.v2Pos;
                                this.v2RandMoveDir.Normalize();
                                this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
                                return;
                            }
                        }

                        // Default of 10 updates between decisions, unless a branch below sets a
                        // longer order.
                        this.iNextHardUpdate = 10;

                        Game1 xGame = Program.game;
                        Random rand = xGame.randomInLogic;

                        float fMinDistance = 50000;

                        Item xBestItem = null;
                        WorldActor xBestPlayer = null;

                        // Picks the nearest actor from the target list that lies within
                        // fFurthestAllowedDistance.
                        List<WorldActor> lpdActors = xGame._Enemy_GetTargetList(this, true);

                        foreach (WorldActor xActor in lpdActors) {
                            float fDistance = Vector2.Distance(xActor.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);

                            if (fDistance < this.fFurthestAllowedDistance) {
                                if (fDistance < fMinDistance) {
                                    xBestPlayer = xActor;
                                    fMinDistance = fDistance;
                                }
                            }
                        }

                        // Taunting
                        if (this.xTauntSource != null) {
                            if (Vector2.Distance(this.xTauntSource.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < this.fFurthestAllowedDistance) {
                                xBestPlayer = this.xTauntSource;
                            }
                        }

                        // Go Mad
                        if (this.xPlayerLockedOnto == null && xBestPlayer != null) {
                            this.bTotallyMad = true;
                        } else if (xBestPlayer != null && rand.Next(4) == 0) {
                            this.bTotallyMad = true;
                        }

                        if (xBestPlayer != null) {
                            this.xPlayerLockedOnto = xBestPlayer;
                            this.xItemLockedOnto = null;
                            float fDistance = Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);

                            // A calm slime within 30 units turns mad. Farther away it lunges for
                            // 56 updates with a 1-in-3 chance, scaling each axis of the heading by
                            // a random 0.5 to 1.0 before renormalizing, and otherwise waits idle.
                            if (!this.bTotallyMad) {
                                // Cannot move closer
                                if (fDistance <= 30) {
                                    this.bTotallyMad = true;
                                }
                                else {
                                    if (rand.Next(3) == 0) {
                                        this.iNextHardUpdate = 56;
                                        Vector2 v2Dir = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos;
                                        v2Dir.Normalize();
                                        this.v2RandMoveDir = new Vector2(((float)rand.NextDouble() / 2 + 0.5f) * v2Dir.X, ((float)rand.NextDouble() / 2 + 0.5f) * v2Dir.Y);
                                        v2RandMoveDir.Normalize();
                                        this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                    }
                                    else {
                                        this.xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                                        this.v2RandMoveDir = Vector2.Zero;
                                    }
                                }
                            }
                        }
                        else if (xBestItem != null) {
                            this.xItemLockedOnto = xBestItem;
                            this.xPlayerLockedOnto = null;
                        }
                        else {
                            // Wander more off the screen

                            Rectangle recRoom = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds;
                            // A slime outside the room bounds walks toward the room centre for 70
                            // to 109 updates.
                            if (!recRoom.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y)) {
                                this.iNextHardUpdate = 70 + rand.Next(40);
                                this.v2RandMoveDir = new Vector2(recRoom.Center.X, recRoom.Center.Y) - this.xOwner.xTransform.v2Pos;
                                this.v2RandMoveDir.Normalize();
                            }
                            else if (rand.Next(20) == 1) {
                                this.iNextHardUpdate = 120;
                                if (xBestPlayer != null) {
                                    this.iNextHardUpdate = 40;
                                }

                                this.v2RandMoveDir = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                                this.v2RandMoveDir.Normalize();
                            }
                            else {
                                this.iNextHardUpdate = 10;
                                this.v2RandMoveDir = Vector2.Zero;
                            }
                        }
                    }
                }
            }
            // Keeps v2ServerPos equal to the local position at the end of every update that
            // doesn't return early.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }
    }
}
