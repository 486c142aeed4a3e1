/*
 * Runs the charge-up, release and cast of the Ice Nova spell for one player. Enter starts the
 * charge pose and the orbiting ball effect. Update raises iChargeLevel while the owner has enough
 * EP, and each step calls EnterNewLevel, which swaps the ball animation, adds glow and buffs; from
 * level 3 Update also pulses a white flash through the FlashWhite shader. Release plays the cast
 * animation and tells remote copies to release. ExecuteSpellCallback, which runs only on the owner
 * or server, builds the nova instance with damage, freeze and chill taken from the charge level,
 * then deducts EP. Remote copies follow level changes and releases through InstructionsFromServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public class IceNovaSpellCharge : SpellCharge
    {
        /// <summary>
        /// Current strength of the white flash, written to the "WhiteGrade" shader parameter. While
        /// charging, Update swings it between 0.05 and a level-dependent upper bound; once casting
        /// starts it falls by 0.05 per update.
        /// </summary>
        public float fFlashGrade = 0;
        /// <summary>
        /// Direction of the flash swing: 1 while fFlashGrade rises, -1 while it falls.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint put on the owner while the flash pulses. Detach compares the owner's color against
        /// it to tell whether the pulse was the last to set that color.
        /// </summary>
        public Color cFlashCol = Color.Azure;
        public IceNovaSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Index k holds the EP cost of charge level k+1. Update needs liSPCosts[iChargeLevel]
            // before moving up a level, and ExecuteSpellCallback deducts liSPCosts[iChargeLevel -
            // 1]. The trailing 0 means a step from level 4 to 5 needs no EP, and a cast at level 5
            // removes none.
            this.liSPCosts = new List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_IceNova_EPL1), SpellVariable.GetInt(SpellVariable.Handle.Spells_IceNova_EPL2), SpellVariable.GetInt(SpellVariable.Handle.Spells_IceNova_EPL3), SpellVariable.GetInt(SpellVariable.Handle.Spells_IceNova_EPL4), 0 };

            this.enBaseSpell = SpellCodex.SpellTypes._Magic_Ice_IceNova;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;

            OnConstructed();
        }

        /// <summary>
        /// Applies the visuals for reaching iLevel, then passes bSend on to base.EnterNewLevel.
        /// Update calls it with true when the owner or server moves up a level; instruction 2 in
        /// InstructionsFromServer calls it with false on remote copies. Levels 2 to 4 restart the
        /// owner's charge pose, levels 3 to 5 each add a stronger glow, and level 4 also attaches
        /// an ice buff effect.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // The owner's pose changes only on the owner or server, and only while the
                // entity's move can be cancelled. The animation ID is offset by
                // byAnimationDirection so the pose faces the same way as the owner.
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                // Slows the owner's animation to 0.7. Update then raises it by 0.005 per update
                // until it reaches 1.10, which takes about 80 updates.
                this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // fPassedTicks is saved before SwitchAnimation and restored after it, so the balls
                // keep their place in time instead of starting the new animation from the
                // beginning.
                float f = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f;
            }
            else if (iLevel == 3)
            {
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                float f = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f;
                // Levels 3, 4 and 5 each build a new glow, with a fourth argument of 1, 2 and 3
                // and different SetExtraInfo values. Each one replaces xGlowPartial and is added
                // to the owner.
                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(1.0f / 150.0f, 1.0f / 150.0f), 0.0f, 1, new float[] { 1.0f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1.0f, 30, 10, 0.1f, 0.5f, 130);
                this.xGlowPartial = new GlowPartial(5, Color.Azure, xGlowParams);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(1.0f / 150.0f, 1.0f / 150.0f), 0.0f, 2, new float[] { 1.0f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1.0f, 30, 20, 0.2f, 0.5f, 105);
                this.xGlowPartial = new GlowPartial(5, Color.Azure, xGlowParams);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);

                float f = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f;

                // The buff takes the owner's xTransform and sits one unit of virtual height above
                // the owner. It is listed in lxAttachedEffects alongside the power balls.
                IEffect xBuff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Ice, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xBuff.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
                xBuff.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1.0f;
                this.lxAttachedEffects.Add(xBuff);
            }
            else if (iLevel == 5)
            {
                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(1.0f / 150.0f, 1.0f / 150.0f), 0.0f, 3, new float[] { 1.0f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1.0f, 30, 30, 0.3f, 0.6f, 80);
                this.xGlowPartial = new GlowPartial(5, Color.Azure, xGlowParams);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);
            }

            // The base call runs last, after the visuals for the new level are in place.
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// While casting, Update only fades out the flash. Otherwise it raises the charge level,
        /// speeds the owner's animation back up from level 2, and pulses the white flash from level
        /// 3.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (this.bInCast)
            {
                // After release the flash falls by 0.05 per update, so from 0.4 it takes about 8
                // updates. The shader effect is cleared as soon as the grade is at or below 0.
                if (this.fFlashGrade > 0)
                {
                    this.fFlashGrade -= 0.05f;
                    this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;

                    if (this.fFlashGrade <= 0)
                        this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }
                // Returning here stops the charge from gaining levels or restarting the pulse
                // after release.
                return;
            }

            // A level is gained once iCounter exceeds 25 times fChargeSpeedModifier, and only
            // below the maximum level. The threshold is 25 at a modifier of 1.0 and 20 at 0.8, so
            // a lower modifier charges faster.
            if (this.iCounter > 25 * this.fChargeSpeedModifier && this.iChargeLevel < this.iMaxChargeLevel)
            {
                if (this.bLocalOrServer)
                {
                    // liSPCosts[iChargeLevel] is the cost of the next level, so at level 1 the
                    // owner needs at least the level-2 cost in EP. With too little EP the level
                    // stays put and iCounter is not reset, so the check repeats on every update.
                    if (this.xOwnerView.xEntity.xBaseStats.iEP >= this.liSPCosts[this.iChargeLevel])
                    {
                        this.iChargeLevel += 1;
                        this.iCounter = 0;
                        this.EnterNewLevel(this.iChargeLevel, true);
                    }
                }
            }

            // Raises the 0.7 time warp set at level 2 back toward 1.10 in steps of 0.005.
            if (this.iChargeLevel >= 2)
            {
                if (this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.10f)
                    this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            if (this.iChargeLevel >= 3)
            {
                // fMinGrade acts as the upper turning point of the swing and fMaxGrade as the
                // lower one. At level 3 the grade moves 0.01 per update between 0.05 and 0.2,
                // about 15 updates each way. Level 4 goes up to 0.3 in steps of 0.015, and level 5
                // up to 0.4 in steps of 0.02.
                float fMinGrade = 0.2f, fMaxGrade = 0.05f, fGradeIncrement = 0.01f;
                if (this.iChargeLevel == 4)
                {
                    fMinGrade = 0.3f;
                    fGradeIncrement = 0.015f;
                }
                else if (this.iChargeLevel == 5)
                {
                    fMinGrade = 0.4f;
                    fGradeIncrement = 0.02f;
                }

                if (this.iFlashDir == 1)
                {
                    this.fFlashGrade += fGradeIncrement;
                    // An overshoot is clamped to the bound and the direction flips, so the grade
                    // stays within its range.
                    if (this.fFlashGrade > fMinGrade)
                    {
                        this.iFlashDir = -1;
                        this.fFlashGrade = fMinGrade;
                    }
                }

                else
                {
                    this.fFlashGrade -= fGradeIncrement;
                    if (this.fFlashGrade < fMaxGrade)
                    {
                        this.iFlashDir = 1;
                        this.fFlashGrade = fMaxGrade;
                    }
                }

                // Color and shader are set again on every update, so from level 3 the pulse
                // overrides any other tint on the owner for as long as charging lasts.
                this.xOwnerView.xEntity.xRenderComponent.cColor = this.cFlashCol;
                this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 releases remote copies, since the owner or server has already released;
            // instruction 2 replays a level change on remote copies without resending it.
            if (byInstructionID == 1)
            {
                if (!this.bLocalOrServer)
                    this.Release();
            }
            else if (byInstructionID == 2)
            {
                if (!this.bLocalOrServer)
                    this.EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        /// <summary>
        /// Base Detach runs first. The owner's color and shader are reset only while the color
        /// still equals cFlashCol, so any other tint is left in place.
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
        /// Starts the charge on the owner. It plays the charge animation facing
        /// byAnimationDirection and creates the power-ball effect that EnterNewLevel later switches
        /// between animations 1 to 3.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // The speed argument is 1.0 + (1 - fChargeSpeedModifier). A modifier of 0.8 plays the
            // animation at 1.2, and a modifier of 1.0 plays it at normal speed.
            this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1.0f + (1 - this.fChargeSpeedModifier));

            // The balls take the owner's xTransform and sit one unit of virtual height above the
            // owner. EnterNewLevel reads xefPowerBalls at levels 2 to 4, so Enter has to run
            // before any level change.
            this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Ice, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.xefPowerBalls.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
            this.xefPowerBalls.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1.0f;
            this.lxAttachedEffects.Add(this.xefPowerBalls);
        }

        #region Release
        //This is called when you release the key/button. The charge retains in its current value when you do this,
        //it can be called instantaneously (or even multiple times such as in the multiplayer network game) so it has a escape for that.

        public override void Release()
        {
            // bCasted is set at the end of ExecuteSpellCallback, so once the spell has fired, any
            // later Release call returns here.
            if (bCasted)
                return;

            base.Release();

            // Instruction 1 makes remote copies run their own Release.
            SendClientInstruction(1);

            // Only a level-4 charge plays the max-charge sound cue, at the owner's position.
            if (this.iChargeLevel == 4)
                Program.game.xSoundSystem.PlayCue("IceNova_Max", this.xOwnerView.xEntity.xTransform);

            // The cast animation faces byAnimationDirection and plays at the owner's cast speed
            // factor. Abort runs only after this animation has been chosen.
            this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, this.xOwnerView.xEntity.xBaseStats.fCastSPDFactor);

            this.Abort();
        }
        #endregion

        #region AnimationCallbacks
        /// <summary>
        /// Only charges of level 2 or higher react here. The owner flashes, its tint is reset to
        /// white, and back and front cast effects appear at the owner's position, raised by the
        /// owner's virtual height.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (this.iChargeLevel >= 2)
            {
                this.xOwnerView.xEntity.SetWhateverFlash(10, 5);
                this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Ice_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Ice_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }
        #endregion

        #region SpellExecution
        //This is called when the shot is actually executed.
        public override void ExecuteSpellCallback()
        {
            // Only the owner's machine or the server creates the spell; other copies stop here.
            if (!this.bLocalOrServer)
                return;

            // Reports the cast and its charge level before the instance is built.
            Program.game._Player_MagicalSpellCast(this.xOwnerView, this.iChargeLevel, this.enBaseSpell);

            // iEPLevel is the charge level passed to the spell instance in its parameter array.
            int iEPLevel = this.iChargeLevel;

            float fCSPDFactor = this.xOwnerView.xEntity.xBaseStats.fCastSPDFactor;

            // Damage starts from iMATK times a level factor: 1.5 at level 1 and any level not
            // listed, 2.175 (1.5 × 1.45) at level 2, 3.1 at level 3 and 2.0 at level 4. Each cast
            // to int drops the fraction.
            int iMatk = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1.5f);
            if (this.iChargeLevel == 2)
                iMatk = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1.5f * 1.45f);
            else if (this.iChargeLevel == 3)
                iMatk = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 3.1f);
            else if (this.iChargeLevel == 4)
                iMatk = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 2.0f);

            // Spell level adds 2% per level, plus a flat 2 per level. With iMATK 100, charge level
            // 4 and spell level 5: 200 × 1.1 = 220, plus 10 gives 230.
            iMatk = (int)(iMatk * (1.0f + (0.02f * iSpellLevel))) + (iSpellLevel * 2);

            //Ice Pendant boosts ice spells by a flat % amount
            if (this.xOwnerView.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.IcePendantBoost))
                iMatk = (int)(iMatk * (1.0f + SpellVariable.Get(SpellVariable.Handle.Equipment_IcePendant_StrongerIceSpells)));

            _Spells_IceNovaInstance xNovaSpellInstance;
            // Off clients, a full spell instance is created, with the player number, EP level,
            // cast speed factor and temporary client ID as parameters. A client instead creates a
            // temporary instance and marks itself as its owner.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                xNovaSpellInstance = Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Ice_IceNova, this.xOwnerView.xEntity, this.xOwnerView.xEntity.xTransform.v2Pos + new Vector2(0, 3), true, new float[] { this.xOwnerView.xEntity.byPlayerNumberOnServer, iEPLevel, fCSPDFactor, this.byClientIDForTemporarySpell }) as _Spells_IceNovaInstance;
            else
            {
                xNovaSpellInstance = Program.GetTheGame()._EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes._Magic_Ice_IceNova, this.xOwnerView.xEntity, this.xOwnerView.xEntity.xTransform.v2Pos + new Vector2(0, 3)) as _Spells_IceNovaInstance;
                xNovaSpellInstance.bClientIsOwner = true;
            }

            // Both kinds of instance get the same temporary client ID, owner and cast speed
            // factor.
            xNovaSpellInstance.byTemporaryClientID = this.byClientIDForTemporarySpell;
            xNovaSpellInstance.xSpellOwner = this.xOwnerView.xEntity;
            xNovaSpellInstance.fCSPDFactor = fCSPDFactor;
            // The attack collider starts with the owner's movement collision layers, then adds
            // enemies and the dynamic environment, and players too when PvP is on.
            xNovaSpellInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = this.xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
            xNovaSpellInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xNovaSpellInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                xNovaSpellInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);

            xNovaSpellInstance.xAttackPhaseEnemy.xStats.fKnockBack = 20.0f;
            xNovaSpellInstance.xAttackPhaseEnemy.xStats.iBaseDamage = iMatk;
            xNovaSpellInstance.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Ice;
            xNovaSpellInstance.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
            xNovaSpellInstance.xAttackPhaseEnemy.xStats.fBonusCritMultiplier = -1f;

            xNovaSpellInstance.iChargeLevel = iChargeLevel;
            xNovaSpellInstance.xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Spell;

            // Armor penetration is added to the existing value only at levels 2, 3 and 4; levels 1
            // and 5 get none here.
            if (iChargeLevel == 2)
                xNovaSpellInstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
            if (iChargeLevel == 3)
                xNovaSpellInstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
            if (iChargeLevel == 4)
                xNovaSpellInstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);

            // Check for bestiary upgrades
            float fDurationMultiplier = 1.0f;
            // Owning the BlueSlime card lengthens freeze and chill. The variable is read as a
            // percentage, so a value of 20 gives a multiplier of 1.2.
            if (this.xOwnerView.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.BlueSlime))
            {
                fDurationMultiplier = 1f + SpellVariable.Get(SpellVariable.Handle.Card_BlueSlime_FreezeAndChillProlongedDuration) / 100f;
            }

            // Set freeze chance
            float fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeChanceBase);
            // Freeze chance uses the bronze value at level 2, the silver value at level 3 and the
            // base value otherwise. Freeze duration uses the silver value only at level 3.
            if (iChargeLevel == 2)
                fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeChanceBronze);
            else if (iChargeLevel == 3)
                fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeChanceSilver);

            // Set freeze duration
            float fFreezeDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeDurationBase);
            if (iChargeLevel == 3)
                fFreezeDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeDurationSilver);

            // Crippling Blast talent increases debuff chance
            if (this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) > 0)
                fFreezeChance *= 1f + this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) * SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) / 100f;

            // Freeze is applied only at levels 1 to 3. Its duration is scaled by 60 and by the
            // card multiplier.
            if (iChargeLevel < 4)
                xNovaSpellInstance.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Freeze] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Freeze, new float[] { fFreezeChance, 60 * fFreezeDuration * fDurationMultiplier });
            // Chill always has chance 1. Its duration is 60 × (4 + charge level), which is 360 at
            // level 2 with no card. Its last value grows by 0.1 per spell level and 0.25 per
            // charge level, so spell level 0 at charge level 2 gives 2.15.
            xNovaSpellInstance.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill, new float[] { 1, 60 * (4 + iChargeLevel) * fDurationMultiplier, 0.8f, 1.65f + 0.1f * iSpellLevel + 0.25f * iChargeLevel });

            // Levels 1 and 2 share the basic nova visuals. Levels 3 and 4 use larger visuals and
            // widen the hit sphere by 2 and 3 times. Level 5 gets none of these.
            if (iChargeLevel < 3)
            {
                SortedAnimated xNovaTopAnim = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNovaTopAnim.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                xNovaTopAnim = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNovaTopAnim.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
            else if (iChargeLevel == 3)
            {
                SortedAnimated xNovaTopAnim = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl3_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNovaTopAnim.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                xNovaTopAnim = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl3_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNovaTopAnim.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                (xNovaSpellInstance.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius *= 2;
                xNovaSpellInstance.xAttackPhaseEnemy.xStats.fKnockBack = 35.0f;
            }
            else if (iChargeLevel == 4)
            {
                SortedAnimated xNovaTopAnim = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl4_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNovaTopAnim.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                xNovaTopAnim = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl4_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNovaTopAnim.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                (xNovaSpellInstance.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius *= 3;
                // Level 4 lowers knockback to 10 and sets breaking power to 5. It also replaces
                // the chill set above with one that has a fixed 180 base duration and 0.65 as its
                // last value.
                xNovaSpellInstance.xAttackPhaseEnemy.xStats.fKnockBack = 10.0f;
                xNovaSpellInstance.xAttackPhaseEnemy.xStats.iBreakingPower = 5;

                xNovaSpellInstance.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill, new float[] { 1, 180 * fDurationMultiplier, 0.65f});
            }

            // The game-wide adjustment runs after every level-specific stat is set, so it works on
            // the final values.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(this.xOwnerView, this.iChargeLevel, xNovaSpellInstance.xAttackPhaseEnemy.xStats, this.enBaseSpell);

            // The nova instance is raised by the owner's virtual height, the same as its visual
            // effects.
            xNovaSpellInstance.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

            // Seven frost-path effects are scattered at fixed offsets, each a few units from the
            // nova's position.
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos + new Vector2(3, 1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos + new Vector2(-5, -1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos + new Vector2(-1, -6), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos + new Vector2(4, -6), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos + new Vector2(7, -1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos + new Vector2(-1, 4), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xNovaSpellInstance.xTransform.v2Pos + new Vector2(3, -9), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", xNovaSpellInstance);

            // EP is deducted only off clients, and only for the level actually cast:
            // liSPCosts[iChargeLevel - 1], so a level-2 cast removes the level-2 cost.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                this.xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[this.iChargeLevel - 1]);

            // Once bCasted is set, later Release calls return early.
            this.bCasted = true;
        }
        #endregion
    }
}
