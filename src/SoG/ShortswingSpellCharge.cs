/*
 * Runs a charged one-handed skill: the player dashes backward, may dodge an incoming hit into a
 * counter, then strikes forward across the distance covered. Enter pays the first EP cost, places
 * a small hitbox that routes hits to OnHitByAttack, and starts the dash; Update moves the player,
 * raises charge levels while EP allows, and drives the flash shader. A dodged hit sets
 * bWasCounter, makes charging faster, swaps in the counter cost list and is mirrored to clients
 * through instruction 3. ExecuteSpellCallback builds the forward strike through CommonStabFlab and
 * then charges the remaining EP, while Release and Abort remove the hitbox and restore combat
 * collisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace SoG
{
    /// <summary>
    /// Charge state for the dodging strike; one instance lives from Enter until Release, Abort or
    /// the cast callback.
    /// </summary>
    public class ShortswingSpellCharge : SpellCharge
    {
        /// <summary>
        /// Direction of the flash pulse: 1 while fFlashGrade rises, -1 while it falls; Update flips
        /// it at the level's limits.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint applied during the pulse; Detach compares the entity's colour with it to tell
        /// whether the pulse still owns the tint.
        /// </summary>
        public Color cFlashCol = Color.LightGray;
        /// <summary>
        /// If not Null, Enter equips this item without saving it, while the weapon slot is set back
        /// to the buffer weapon.
        /// </summary>
        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;
        /// <summary>
        /// fDashSpeed is the backward step per frame during the dash and decays once the dash
        /// reaches frame 4; fFlashGrade is the WhiteGrade shader value.
        /// </summary>
        public float fDashSpeed = 4f, fFlashGrade;
        /// <summary>
        /// Total backward distance covered; it becomes the forward strike's target distance,
        /// possibly stretched toward a countered enemy.
        /// </summary>
        float fDashedDistance;
        /// <summary>
        /// Set once the first qualifying hit is dodged, locally in OnHitByAttack or from
        /// instruction 3; it keeps the counter setup from running twice.
        /// </summary>
        bool bWasCounter;
        /// <summary>
        /// The actor whose attack was dodged; a later hit cannot replace it, because only the first
        /// hit runs the counter branch.
        /// </summary>
        WorldActor xCounteredEntity;
        /// <summary>
        /// EP costs used in place of liSPCosts after a counter; like liSPCosts it has one entry per
        /// charge step, plus a trailing 0.
        /// </summary>
        List<int> liSPCostOnCounter;
        /// <summary>
        /// Set by Enter on non-clients and by instructions 3 and 4.
        /// </summary>
        bool bCounterStateKnown;
        /// <summary>
        /// Ghost left at the dash's starting point; a counter destroys it and plays a shadow effect
        /// where it stood.
        /// </summary>
        VFX_PlayerGhostImage xImage;
        /// <summary>
        /// Small sphere that catches hits during the dash; it exists only where the network role is
        /// not Client.
        /// </summary>
        public SphereCollider colHitboxCheckMaster;
        public ShortswingSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier,
            ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Entry i is the EP needed to rise from level i to i+1, read by Update as
            // liSPCosts[iChargeLevel]; the trailing 0 makes the step from 4 to 5 free and gives
            // the level-5 cast a zero entry.
            this.liSPCosts = new List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_DodgingStrike_EPL1),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_DodgingStrike_EPL2),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_DodgingStrike_EPL3),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_DodgingStrike_EPL4),0};
            this.liSPCostOnCounter = new List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL1),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL2),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL3),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL4),0};
            // The base spell type passed into the stat adjustment and cast notification, so this
            // skill is credited as the quick counter.
            this.enBaseSpell = SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter;

            this.iMaxChargeLevel = iMaxChargeLevel;
            this.enSwitchToWeapon = enSwitchToWeapon;
            this.enTrueWeapon = enTrueWeapon;
            // Resets the dash speed on construction; Update decays it by 5% per frame once the
            // dash reaches its fourth frame.
            this.fDashSpeed = 4f;
            // Runs last, after the cost lists, weapons and base spell are set.
            OnConstructed();
        }

        /// <summary>
        /// Plays the visuals for a newly reached level, then calls the base class, which receives
        /// the level and the send flag. Remote copies reach this through instruction 2 with bSend
        /// false.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {

            // Level 2 slows the owner's animation to 0.7; Update then raises it by 0.005 per frame
            // up to about 1.1, which takes about 80 frames.
            if (iLevel == 2)
            {
                // The pose switch runs only when local or on the server and only if the move can
                // be cancelled; 558 plus the facing picks one of four directional poses.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable) { xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying); }
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                // Saving and restoring fPassedTicks keeps the orb effect in phase when its
                // animation is swapped for the next level's.
                float f1 = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f1;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable) { xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying); }
                float f1 = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f1;
                // Glow strength rises with level: levels 3, 4 and 5 pass 1, 2 and 3 here, and
                // SetExtraInfo gets larger values at each level.
                GlowParameters xPs = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 1, new float[] { 1f, 0.5f, 0.25f });
                xPs.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xPs);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable) { xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying); }
                GlowParameters xPs = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 2, new float[] { 1f, 0.5f, 0.25f });
                xPs.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xPs);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                float f1 = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f1;

                // The red weapon aura is added to lxAttachedEffects, so the base class can handle
                // it with the other effects tied to this charge.
                IEffect xCharge = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Sharing the owner's transform object makes the aura follow the player without
                // per-frame updates.
                xCharge.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xCharge.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                this.lxAttachedEffects.Add(xCharge);
            }
            else if (iLevel == 5)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable) { xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying); }
                // Level 5 adds only the strongest glow and leaves the orb animation on its level-4
                // state.
                GlowParameters xPs = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 3, new float[] { 1f, 0.5f, 0.25f });
                xPs.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xPs);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            // The base call comes last, after this level's visuals are set.
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Per-frame step: move the player during the dash, fade the flash after casting, otherwise
        /// raise the charge level and pulse the flash.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Animations 582–585 are the four directional dash poses started in Enter.
            if (xOwnerView.xEntity.xRenderComponent.iActiveAnimation >= 582 && xOwnerView.xEntity.xRenderComponent.iActiveAnimation <= 585)
            {
                this.bChangeDirectionAllowed = false;
                // The dash slows and throws smoke on every frame it spends on rendered frame 4, so
                // it eases to a stop instead of cutting off.
                if (xOwnerView.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 4)
                {
                    // Closing the dodge window happens once, guarded by bIsActive; instruction 4
                    // then tells clients the counter state is settled.
                    if (this.colHitboxCheckMaster != null && this.colHitboxCheckMaster.bIsActive)
                    {
                        this.colHitboxCheckMaster.bIsActive = false;
                        this.SendClientInstruction(4);
                    }
                    this.fDashSpeed *= 0.95f;

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
                Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
                // Subtracting moves the player opposite the facing; the strike later uses the
                // positive facing vector and travels back over this distance.
                xOwnerView.xEntity.xTransform.v2Pos -= this.fDashSpeed * v2Dir;
                this.fDashedDistance += this.fDashSpeed;
            }
            else
            {
                // After the dash and before casting, Combat colliders come back once iCounter
                // passes 14, ending the invulnerability set by a counter.
                if (!this.bCasted)
                {
                    if (this.iCounter > 14)
                    {
                        xOwnerView.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    }
                }
                this.bChangeDirectionAllowed = true;
            }

            // Once the cast has started, the only work is fading the flash by 0.05 per frame; the
            // early return stops further charging and pulsing.
            if (this.bInCast)
            {
                if (this.fFlashGrade > 0f)
                {
                    this.fFlashGrade -= 0.05f;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

                    if (this.fFlashGrade <= 0f)
                    {
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }
                return;
            }

            // Each level needs 25 × fChargeSpeedModifier counter ticks. At modifier 1 that is 25
            // ticks; after a counter (× 0.35) it is 8.75, and (int) takes away 8, so the leftover
            // fraction carries toward the next level.
            if (this.iCounter > 25f * this.fChargeSpeedModifier)
            {
                if (this.iChargeLevel < this.iMaxChargeLevel)
                {
                    // Only the local owner or the server raises the level, and only if current EP
                    // covers the next step; EP is only checked here, not spent.
                    if (this.bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= this.liSPCosts[this.iChargeLevel])
                    {
                        this.iChargeLevel++;
                        this.iCounter -= (int)(25f * this.fChargeSpeedModifier);
                        this.EnterNewLevel(this.iChargeLevel, true);
                    }
                }
            }
            if (iChargeLevel >= 2)
            {
                if (xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                {
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
                }
            }

            // From level 3 the flash moves between 0.05 and a maximum of 0.2, 0.3 or 0.4 in steps
            // of 0.01, 0.015 or 0.02. At level 3 one full swing from 0.05 to 0.2 takes about 15
            // frames.
            if (this.iChargeLevel >= 3)
            {
                float fMaximum = 0.2f, fMinimum = 0.05f, fIncrement = 0.01f;
                if (this.iChargeLevel == 4) { fMaximum = 0.3f; fIncrement = 0.015f; }
                else if (this.iChargeLevel == 5)
                {
                    fMaximum = 0.4f; fIncrement = 0.020f;
                }

                if (this.iFlashDir == 1)
                {
                    this.fFlashGrade += fIncrement;
                    // Going past a limit clamps the grade to that limit and turns the pulse
                    // around.
                    if (this.fFlashGrade > fMaximum) { this.iFlashDir = -1; this.fFlashGrade = fMaximum; }
                }
                else
                {
                    this.fFlashGrade -= fIncrement;
                    if (this.fFlashGrade < fMinimum) { this.iFlashDir = 1; this.fFlashGrade = fMinimum; }
                }

                xOwnerView.xEntity.xRenderComponent.cColor = this.cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        /// <summary>
        /// Mirrors server events on copies that aren't local or server: 1 releases, 2 sets a level,
        /// 3 applies a counter, 4 marks the counter state known.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 1)
            {
                if (!bLocalOrServer)
                {
                    this.Release();
                }
            }
            else if (byInstructionID == 2)
            {
                if (!bLocalOrServer)
                {
                    // afParams[0] carries the new level, and bSend is false so the client doesn't
                    // send it again.
                    this.EnterNewLevel((int)afParams[0], false);
                }
            }
            else if (byInstructionID == 3)
            {
                // Repeats the counter setup from OnHitByAttack for this copy; the bWasCounter
                // check makes a repeated message do nothing.
                if (!bWasCounter)
                {
                    this.bCounterStateKnown = true;
                    bWasCounter = true;
                    fChargeSpeedModifier *= 0.35f;
                    // Adding half the client delay in frames moves the charge forward to make up
                    // for the time the message took to arrive.
                    int iDelay = CAS.ClientDelayInFrames / 2;
                    this.iCounter += iDelay;
                    this.liSPCosts = this.liSPCostOnCounter;
                    if (this.xImage != null)
                    {
                        this.xImage.bToBeDestroyed = true;
                        Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(this.xImage.xRenderComponent.xTransform.v2Pos, 
                                SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingPerfectDodgeOnShadow, 
                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight +=
                                   xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                    }
                    // The server sends 1 with the enemy's ID when the attacker was an Enemy,
                    // otherwise 0 alone, as OnHitByAttack shows.
                    bool bEnemyWasCountered = afParams[0] == 1f;
                    if (bEnemyWasCountered)
                    {
                        this.xCounteredEntity = Program.game.dixEnemyList[(ushort)afParams[1]];
                    }
                    SortedAnimated sa1 = Program.game._EffectMaster_AddEffect(
                                new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos,
                                    SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingPerfectDodgeOnPlayer,
                                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    sa1.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
                    sa1.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                    Program.game.xSoundSystem.PlayCue("PerfectGuard", xOwnerView.xEntity.xTransform.v2Pos);
                    
                }
            }
            else if (byInstructionID == 4)
            {
                this.bCounterStateKnown = true;
            }
        }
        /// <summary>
        /// Removes the dodge hitbox if it is still registered; after a counter, it brings back
        /// Combat colliders unless the cast has happened or the release pose (566–569) is playing.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
            if (this.colHitboxCheckMaster != null && this.colHitboxCheckMaster.bIsRegistered)
            {
                Program.game.xCollisionMaster.UnregisterCollider(colHitboxCheckMaster);
            }

            // A counter turned the Combat group off; if the skill ends before striking, without
            // this step the player would keep no combat collisions.
            if (this.bWasCounter && !bCasted && !Utility.IsWithinRange(this.xOwnerView.xEntity.xRenderComponent.iActiveAnimation,
                566, 569))
            {
                this.xOwnerView.xEntity.xCollisionComponent.ActivateGroup(
                    CollisionComponent.ColliderGroup.Combat);
            }

        }

        /// <summary>
        /// Resets the tint and shader only if the colour still equals cFlashCol, so a colour set
        /// elsewhere is left alone.
        /// </summary>
        public override void Detach()
        {
            base.Detach();

            if (this.xOwnerView.xEntity.xRenderComponent.cColor == this.cFlashCol)
            {
                this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        /// <summary>
        /// Called by the dodge hitbox when an attack touches it; the first such hit becomes a
        /// counter, and gas clouds are ignored.
        /// </summary>
        public void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xOwner is _EnemySpells_GasCloud) { return; }

            if (!bWasCounter)
            {
                if (xAtPhase != null)
                {
                    // Putting the player on the attack's hit list keeps that attack phase from
                    // damaging the player.
                    xAtPhase.lxHitEntities.Add(this.xOwnerView.xEntity);
                }

                // The player stays out of combat collisions until Update, Abort or the strike's
                // own handling changes this.
                xOwnerView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                bWasCounter = true;
                // A modifier of 0.35 cuts the ticks per level from 25 to 8.75, so charging runs
                // about 2.9 times faster after a counter.
                fChargeSpeedModifier *= 0.35f;
                liSPCosts = this.liSPCostOnCounter;
                // GetTrueOwner resolves the attack to its source, so a projectile counts as its
                // shooter.
                if (xAtPhase.xOwner.GetTrueOwner() is WorldActor)
                {
                    this.xCounteredEntity = xAtPhase.xOwner.GetTrueOwner() as WorldActor;
                }

                if (this.xCounteredEntity != null && this.xCounteredEntity.enEntityType == IEntity.EntityType.Enemy)
                {
                    // Sends the enemy's ID so clients can find it in dixEnemyList; other attackers
                    // are sent as 0 and are not named.
                    this.SendClientInstruction((byte)3f, 1f, (this.xCounteredEntity as Enemy).iID);
                }
                else
                {
                    this.SendClientInstruction((byte)3f, 0f);
                }

                if (this.xImage != null)
                {
                    this.xImage.bToBeDestroyed = true;
                    Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(this.xImage.xRenderComponent.xTransform.v2Pos,
                            SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingPerfectDodgeOnShadow,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight +=
                               xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                }
                SortedAnimated sa1 = Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos,
                                SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingPerfectDodgeOnPlayer,
                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                sa1.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
                sa1.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                Program.game.xSoundSystem.PlayCue("PerfectGuard", xOwnerView.xEntity.xTransform.v2Pos);
            }
        }

        /// <summary>
        /// Starts the skill. It pays the first EP cost, handles the free-cast ground effect, places
        /// the dodge hitbox, checks the weapon and begins the dash. The order matters: costs are
        /// settled before the weapon check may abort.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {

            // Only non-clients pay, and nothing is paid while a full focus ground effect is
            // present; the client's EP comes from the server.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (xOwnerView.xEntity.xFullFocusGroundEffect == null)
                {
                    xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[0]);
                }
            }
            // Zeroing slot 0 on every role means ExecuteSpellCallback, which subtracts
            // liSPCosts[0], doesn't charge this first cost again.
            this.liSPCosts[0] = 0;
            xOwnerView.xEntity.DetonateSwiftCharges();

            // A full focus effect makes every step free in both cost lists; the effect fades out
            // over 20 frames and the reference is cleared so it is used once.
            if (xOwnerView.xEntity.xFullFocusGroundEffect != null)
            {
                for (int i = 0; i < this.liSPCosts.Count; i++)
                {
                    this.liSPCosts[i] = 0;
                    this.liSPCostOnCounter[i] = 0;
                }
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOwnerView.xEntity.xFullFocusGroundEffect.xRenderComponent,
                    20, xOwnerView.xEntity.xFullFocusGroundEffect, 1f, 0f), true);
                xOwnerView.xEntity.xFullFocusGroundEffect = null;
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The delegate entity sends hits on the sphere to OnHitByAttack; the sphere has
                // radius 7 and uses the owner's current collider layers.
                DeligateEntity xEntityCollider = new DeligateEntity();
                xEntityCollider.lxOnHitByAttackDelegates.Add(OnHitByAttack);

                // The sphere's transform is built from a copy of the owner's position at this
                // moment, not from the owner's transform object.
                colHitboxCheckMaster = new SphereCollider(7f, Vector2.Zero, new TransformComponent(xOwnerView.xEntity.xTransform.v2Pos), 0f, xEntityCollider);
                colHitboxCheckMaster.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                Program.game.xCollisionMaster.RegisterHitboxCollider(colHitboxCheckMaster, Collider.ColliderLayers.Players_Priority, true);
                this.bCounterStateKnown = true;
            }

            xImage = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage(xOwnerView));
            xImage.fAlphaChange = 0.05f;
            xImage.xRenderComponent.fAlpha = 1f;

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // A missing or non-one-handed buffer weapon ends the skill at once, after the EP
                // above has been paid.
                if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
                {
                    this.Abort(); return;
                }

            }

            Program.GetTheGame().xWeaponAssetLibrary.SetPRCWeapon(xOwnerView.xEntity.xRenderComponent, xOwnerView.xEquipment.DisplayWeapon.enItemType);
            if (this.enSwitchToWeapon != ItemCodex.ItemTypes.Null)
            {
                Program.GetTheGame()._Item_Equipped(enSwitchToWeapon, xOwnerView, false);
            }
            // The active weapon slot is set back to the buffer weapon after any switch equip
            // above.
            xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon;
            base.Enter(xOwnerView);

            
            // Starts the directional dash pose; Update recognises it by the range 582–585.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
                (ushort)(582 + xOwnerView.xEntity.byAnimationDirection), 
                Animation.CancelOptions.IgnoreIfPlaying, 1f);
            // The orb effect is stored in xefPowerBalls so EnterNewLevel can change its animation
            // per level.
            this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            this.lxAttachedEffects.Add(xefPowerBalls);


            xOwnerView.xEntity.enLastSpellCast = SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter;
        }
        /// <summary>
        /// Ends charging without striking: removes the hitbox, tells clients (instruction 1) and
        /// plays the release pose. The bCasted check ignores calls after the cast.
        /// </summary>
        public override void Release()
        {
            if (this.bCasted) { return; }
            base.Release();

            if (this.colHitboxCheckMaster != null && this.colHitboxCheckMaster.bIsRegistered)
            {
                Program.game.xCollisionMaster.UnregisterCollider(colHitboxCheckMaster);
            }

            this.SendClientInstruction(1);
            // Pose speed is 1 + (1 − modifier): 1.0 normally and 1.65 after a counter, where the
            // modifier is 0.35.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
                (ushort)(566 + xOwnerView.xEntity.byAnimationDirection), 
                Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f-this.fChargeSpeedModifier));
            // Abort runs last; the release pose is already playing, so Abort's range check 566–569
            // leaves Combat colliders off.
            this.Abort();
        }
        

        /// <summary>
        /// Client path of the strike; it uses the same CommonStabFlab body as the server.
        /// </summary>
        public void ClientStab()
        {
            this.CommonStabFlab();
        }
        /// <summary>
        /// Plays the stab and trail. On the local owner or server it also creates the strike
        /// instance, with its distance, stats and hitbox set from charge level, counter state and
        /// facing.
        /// </summary>
        public void CommonStabFlab()
        {
            float fVelocity = 8f;

            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(152 + xOwnerView.xEntity.byAnimationDirection),
                Animation.CancelOptions.RestartIfPlaying, 1f);
            SortedAnimated xAnim = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingTrail1, RenderMaster.SubRenderLayer.Unregistered,
                Level.WorldRegion.NotLoaded));
            xAnim.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            xAnim.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xAnim.xRenderComponent.AsAnimated().SwitchAnimation(xOwnerView.xEntity.byAnimationDirection);

            if (this.bWasCounter)
            {
                // After a counter the charge level carries over as a bonus; the duration is the
                // tuned value × 60, truncated to int.
                xOwnerView.xEntity.SetChargeBonus(this.iChargeLevel,
                    (int)(SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_ChargeInheritanceDuration) *
                    60f));
            }

            if (this.bLocalOrServer)
            {
                if (this.bWasCounter && this.xCounteredEntity is Enemy)
                {
                    Vector2 v2CounteredPos = this.xCounteredEntity.xCollisionComponent.GetClosestPositionToHitbox(xOwnerView.xEntity.xTransform.v2Pos);
                    // Compares the facing vector with the direction to the enemy; if they differ
                    // by less than 0.3π (about 0.94), the strike may be stretched toward the
                    // enemy.
                    if (Vector2.Distance(Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection),
                        Utility.DirectionBetweenVectors(xOwnerView.xEntity.xTransform.v2Pos, this.xCounteredEntity.xTransform.v2Pos)) < 0.3f * (float)Math.PI)
                    {
                        float fDist = Vector2.Distance(v2CounteredPos, xOwnerView.xEntity.xTransform.v2Pos);
                        // Stretches the strike to stop 15 short of the enemy's hitbox, at most
                        // 180. Example: dashed 40 and enemy 100 away: 100 > 55, so the distance
                        // becomes 85; an enemy 250 away gives 180.
                        if (fDist > this.fDashedDistance + 15f)
                        {
                            fDashedDistance = Math.Min(fDist - 15f, 180f);
                        }
                    }
                    // Turned off whatever the angle, so the player can't be hit during the counter
                    // lunge.
                    xOwnerView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                }

                _Spells_ShortswingInstance xssi;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The server creates the real strike; a client creates a temporary one tied to
                    // byClientIDForTemporarySpell for matching.
                    xssi = Program.GetTheGame()._EntityMaster_AddSpellInstance(
                        SpellCodex.SpellTypes._Skill_OneHanded_Shortswing, xOwnerView.xEntity, Vector2.Zero, true, 
                        fVelocity, fDashedDistance, xOwnerView.xEntity.byAnimationDirection) as _Spells_ShortswingInstance;
                }
                else
                {
                    xssi = Program.GetTheGame()._EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter,
                        xOwnerView.xEntity, Vector2.Zero) as _Spells_ShortswingInstance;
                    xssi.bClientIsOwner = true;
                }

                xssi.byTemporaryClientID = this.byClientIDForTemporarySpell;

                xssi.xPlayer = xOwnerView;
                xssi.xSpellOwner = xOwnerView.xEntity;
                xssi.v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
                xssi.fTargetDistance = fDashedDistance;
                xssi.fVelocity = fVelocity;
                xssi.iPowerLevel = iChargeLevel;
                xssi.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xssi.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                xssi.xAttackPhaseEnemy.xStats.iBaseDamage = xOwnerView.xEntity.xBaseStats.iATK;
                // Level 1 keeps default stats. Level 2 adds armour penetration; levels 3 and 4
                // also set damage ×2 and ×3 and breaking power 4 and 6; level 5 adds nothing here.
                if (this.iChargeLevel == 2) { xssi.xAttackPhaseEnemy.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2); }
                if (this.iChargeLevel == 3) { xssi.xAttackPhaseEnemy.xStats.fDamageModifier = 2.0f; xssi.xAttackPhaseEnemy.xStats.iBreakingPower = 4; xssi.xAttackPhaseEnemy.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3); }
                else if (this.iChargeLevel == 4) { xssi.xAttackPhaseEnemy.xStats.fDamageModifier = 3f; xssi.xAttackPhaseEnemy.xStats.iBreakingPower = 6; xssi.xAttackPhaseEnemy.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4); }
                xssi.xAttackPhaseEnemy.xStats.iBonusCritFlat = 0;
                // Combo Starter adds flat crit equal to the tuned chance × skill level, truncated
                // to int.
                if (xOwnerView.xEntity.iComboStarterActive > 0)
                {
                    int iBonusCrit = (int)(SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance) *
                        xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_ComboStarter));
                    xssi.xAttackPhaseEnemy.xStats.iBonusCritFlat = iBonusCrit;
                }
                xssi.xAttackPhaseEnemy.xStats.fKnockBack = 20f;

                // Mounting the hitbox on the player's transform makes it move with the player.
                xssi.xAttackPhaseEnemy.lxCurrentColliders[0].xMountTransform = xOwnerView.xEntity.xTransform;
                xssi.xAttackPhaseEnemy.xOwner = xssi;
                xssi.xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Skill;
                xssi.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
                xssi.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Physical;

                // Runs after the fixed values above, so player-wide adjustments apply on top of
                // them; the counter bonus below then multiplies the result.
                Program.game._Player_AdjustAttackStatsOfSpellOrSkill(this.xOwnerView, this.iChargeLevel, xssi.xAttackPhaseEnemy.xStats, this.enBaseSpell);

                if (this.bWasCounter)
                {
                    // Counter multiplier is 1.5 + 0.2 × level + 0.025 × spell level. Example:
                    // level 3 and spell level 4 give 1.5 + 0.6 + 0.1 = 2.2 on top of the level's
                    // modifier.
                    xssi.xAttackPhaseEnemy.xStats.fDamageModifier *= 1.5f + (iChargeLevel * 0.2f) + (0.025f * this.iSpellLevel);
                    xssi.xAttackPhaseEnemy.xStats.iBaseDamage += this.iSpellLevel;
                    xssi.bCounterStrike = true;
                    if (this.xCounteredEntity != null) { xssi.xCounteredActor = this.xCounteredEntity; }
                    // A level-4 counter against an enemy, on non-clients, sets off that enemy's
                    // Death Mark if its detonation counter is 0, then places a new one.
                    if (iChargeLevel == 4)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            if (this.xCounteredEntity is Enemy)
                            {
                                Enemy xCounteredEnemy = this.xCounteredEntity as Enemy;
                                _Spells_DeathMarkInstance i1 = _Spells_DeathMarkInstance.GetActiveInstanceOfEnemy(xCounteredEnemy);
                                if (i1 != null)
                                {
                                    if (i1.iDetonationCounter == 0)
                                    {
                                        i1.Detonate();
                                    }
                                }
                                int iMarkPowerLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_DeathMark);
                                // Mark cap is (ATK + MATK) × base% + (ATK + MATK) × per-level% ×
                                // max(1, skill level). Example: ATK 30, MATK 20, base 50,
                                // per-level 10, skill 0: 25 + 5 = 30.
                                int iMarkMaxDamage = (int)((this.xOwnerView.xEntity.xBaseStats.iATK + this.xOwnerView.xEntity.xBaseStats.iMATK) * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTBase) / 100f));

                                iMarkMaxDamage += 
                                    (int)((this.xOwnerView.xEntity.xBaseStats.iATK + 
                                    this.xOwnerView.xEntity.xBaseStats.iMATK) * 
                                    (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTPerLevel) / 100f) * (Math.Max((byte)1,
                                    this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_DeathMark))));

                                _Spells_DeathMarkInstance xDeathMark = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Support_DeathMark,
                                    this.xOwnerView.xEntity, xCounteredEnemy.xTransform.v2Pos, true, iMarkMaxDamage, xCounteredEnemy.iID, iMarkPowerLevel) as _Spells_DeathMarkInstance;
                                xDeathMark.iMaxAmount = iMarkMaxDamage;
                                xDeathMark.xEnemy = xCounteredEnemy;
                                xDeathMark.iPowerLevel = iMarkPowerLevel;
                                xDeathMark.Spawn();
                            }
                        }
                    }
                }
                // The hitbox is placed by facing: facings 0 and 2 get a 40×24 box offset up or
                // down, and facings 1 and 3 keep its size and shift 16 sideways. Facing 1 also
                // fixes side knockback to +x.
                if (xOwnerView.xEntity.byAnimationDirection == 0)
                {
                    xssi.xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(0f, -12f);
                    (xssi.xAttackPhaseEnemy.lxCurrentColliders[0] as BoxCollider).iWidth = 40;
                    (xssi.xAttackPhaseEnemy.lxCurrentColliders[0] as BoxCollider).iHeight = 24;
                }
                else if (xOwnerView.xEntity.byAnimationDirection == 1)
                {
                    xssi.xAttackPhaseEnemy.xStats.v2SideKnockbackOverride = new Vector2(1f, 0f);
                    xssi.xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(16f, -10f);
                }
                else if (xOwnerView.xEntity.byAnimationDirection == 2)
                {
                    xssi.xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(0f, 7f);
                    (xssi.xAttackPhaseEnemy.lxCurrentColliders[0] as BoxCollider).iWidth = 40;
                    (xssi.xAttackPhaseEnemy.lxCurrentColliders[0] as BoxCollider).iHeight = 24;
                }
                else if (xOwnerView.xEntity.byAnimationDirection == 3)
                {
                    xssi.xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-16f, -10f);
                }
            }
        }

        /// <summary>
        /// The body is empty and the base is not called, so animation instructions sent to this
        /// charge do nothing.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        
        }

        /// <summary>
        /// Flashes the player and plays the charged-cast effect, but only from level 2 up.
        /// </summary>
        public void TrollEffect()
        {
            if (this.iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Animation callback that performs the strike. The client plays its stab and returns; the
        /// server strikes, charges EP, marks the cast and removes the dodge hitbox.
        /// </summary>
        public override void ExecuteSpellCallback()
        {
            this.TrollEffect();
            Program.game._Player_PhysicalSpellCast(this.xOwnerView, this.iChargeLevel, this.enBaseSpell);

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.ClientStab();
                return;
            }

           

            this.CommonStabFlab();
          
            // Removes liSPCosts[level − 1] minus slot 0. Without a counter, slot 0 was zeroed in
            // Enter, so level 3 costs liSPCosts[2]. After a counter the counter list's slot 0
            // still holds its value, so that amount is subtracted.
            this.xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[this.iChargeLevel - 1] - liSPCosts[0]);
            // Setting bCasted makes later Release calls return early and stops Update and Abort
            // from turning Combat colliders back on.
            this.bCasted = true;
            if (this.colHitboxCheckMaster != null && this.colHitboxCheckMaster.bIsRegistered)
            {
                Program.game.xCollisionMaster.UnregisterCollider(colHitboxCheckMaster);
            }
        }
    }
}
