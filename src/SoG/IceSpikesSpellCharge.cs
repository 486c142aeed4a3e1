/*
 * Drives a charged ice-spike spell from the start of the charge to the spawned projectile. Enter
 * attaches the charge-ball effect and starts the owner's animation. Update runs each tick: it
 * raises iChargeLevel over time while EP allows, calls EnterNewLevel for each level's visual
 * upgrade, and pulses a white flash from level 3 on. Release plays the cast animation, sends
 * instruction 1 and aborts the charge. ExecuteSpellCallback then builds the spell instance, its
 * damage, colliders, status effects and visuals from the reached level, and takes the EP. Copies
 * that are not local or server follow through InstructionsFromServer, and Detach undoes the flash
 * tint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// The charge level is inherited as iChargeLevel. It picks the visuals while charging and the
    /// spike count, speed, damage and effects of the cast.
    /// </summary>
    public class IceSpikesSpellCharge : SpellCharge
    {
        /// <summary>
        /// Current strength of the white flash shader. Update moves it up and down from level 3 on
        /// and fades it to zero once the cast has begun.
        /// </summary>
        public float fFlashGrade = 0;
        /// <summary>
        /// Direction of the flash pulse: 1 while fFlashGrade rises toward the upper bound, -1 while
        /// it falls toward the lower bound.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint put on the owner while flashing. Detach compares the owner's color with it to tell
        /// whether the tint is still this charge's own.
        /// </summary>
        public Color cFlashCol = Color.Azure;

        /// <summary>
        /// OnConstructed is called last, after the cost table, spell type, maximum level and magic
        /// flag are set.
        /// </summary>
        public IceSpikesSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Entry n-1 is the EP cost of reaching level n. Update checks liSPCosts[iChargeLevel]
            // before raising the level, so going from 1 to 2 needs EP of at least EPL2. The cast
            // removes liSPCosts[iChargeLevel - 1], so a level 2 cast costs EPL2. The fifth entry
            // keeps index iChargeLevel in range while at level 4.
            liSPCosts = new List<int>()
            {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_IceSpikes_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_IceSpikes_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_IceSpikes_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_IceSpikes_EPL4),
                0
            };
            // Passed on to the cast message and to the stat adjustment in ExecuteSpellCallback.
            enBaseSpell = SpellCodex.SpellTypes._Magic_Ice_IceSpikes;

            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;

            OnConstructed();
        }

        //Template methods
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            // Levels 2 to 4 switch the owner's animation only on the local or server copy, and
            // only while the owner's move can be cancelled. The animation id is a base value plus
            // the facing direction.
            if (iLevel == 2)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                // Level 2 slows the owner's animation to 0.7. Update then raises it by 0.005 per
                // tick until it reaches 1.1, which takes about 80 ticks.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                //Keep the animation of the effect in sync as well. Preserve the current animation as it is.
                float fStoreAnimationProgress = ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).fPassedTicks = fStoreAnimationProgress;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);


                // The charge balls change animation but keep fPassedTicks, so the loop goes on
                // from the same point instead of restarting.
                float fStoreAnimationProgress = ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).fPassedTicks = fStoreAnimationProgress;

                //Have a bigger blue shining glow
                GlowParameters gp = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 1,
                    new float[] { 1f, 0.5f, 0.25f });
                gp.SetExtraInfo(1, 30, 10, 0.1f, 0.5f, 130);
                // A new GlowPartial is built and added at each of levels 3, 4 and 5 with larger
                // values; xGlowPartial then refers to the newest one.
                xGlowPartial = new GlowPartial(5, Color.Azure, gp);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                // Level 4 also moves the charge balls to animation 3 and spawns a burst effect,
                // both after the glow is added.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                //Have an even bigger blue shining glow
                GlowParameters gp = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 2,
                    new float[] { 1f, 0.5f, 0.25f });
                gp.SetExtraInfo(1, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.Azure, gp);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                //item glow begins
                float fStoreAnimationProgress = ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)xefPowerBalls.xRenderComponent).fPassedTicks = fStoreAnimationProgress;

                // The burst is created at Vector2.Zero and then given the owner's transform, so it
                // moves with the owner. Its height is set one unit above the owner's.
                SortedAnimated saBurst = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Ice, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                saBurst.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                saBurst.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
                lxAttachedEffects.Add(saBurst);
            }
            else if (iLevel == 5)
            {
                //Have an even bigger blue shining glow
                GlowParameters gp = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 3,
                    new float[] { 1f, 0.5f, 0.25f });
                gp.SetExtraInfo(1, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.Azure, gp);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            // The base call runs after the level's visuals are set up, with bSend as given: true
            // from Update, false when following a server instruction.
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Left empty, so idle does nothing for this charge.
        /// </summary>
        public override void PlayIdle()
        {
        }

        /// <summary>
        /// Runs once per tick, with the base update first.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Once casting has begun, the level no longer rises and the flash only fades.
            if (bInCast)
            {
                //If the charge is aborted for some reason, revert to normal color and strip the material effect.
                if (fFlashGrade > 0)
                {
                    // Fades by 0.05 a tick, so the level-5 peak of 0.4 is gone in 8 ticks.
                    fFlashGrade -= 0.05f;
                    // Keeps the FlashWhite shader applied with its WhiteGrade parameter set to the
                    // fading value.
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

                    // The effect is cleared only once the grade has reached zero or below, so it
                    // stays until the fade ends.
                    if (fFlashGrade <= 0)
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }
                
                //Just wait for server order.
                return;
            }

            //Allow charge upper if there is enough EP and if enough time has passed. Also check if charge up is
            //still allowed according to iMaxChargeLevel specified in constructor.
            if (iCounter > 25 * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer &&
                xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                // The level rises by one per passing check. With fChargeSpeedModifier 1, iCounter
                // must pass 25; with 0.8 it must pass 20. Resetting it here starts the wait for
                // the next level. The check needs bLocalOrServer, so other copies change level
                // only by instruction.
                iChargeLevel++;
                iCounter = 0;
                // Passes bSend true, unlike the instruction path in InstructionsFromServer, which
                // passes false.
                EnterNewLevel(iChargeLevel, true);
            }

            //Higher animation speed
            if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;

            // From level 3 the owner flashes between the two bounds, faster and brighter at higher
            // levels.
            if (iChargeLevel >= 3)
            {
                //Determine boundaries of flashing
                float fUpperBound = 0.2f;
                // The lower bound stays 0.05 for every level; only the upper bound and the step
                // grow.
                float fLowerBound = 0.05f;
                float fStep = 0.01f;

                // Level 3 uses 0.2 and 0.01, level 4 uses 0.3 and 0.015, and level 5 uses 0.4 and
                // 0.02. At level 3 one sweep from 0.05 to 0.2 takes 15 ticks.
                if (iChargeLevel == 4)
                {
                    fUpperBound = 0.3f;
                    fStep = 0.015f;
                }
                if (iChargeLevel == 5)
                {
                    fUpperBound = 0.4f;
                    fStep = 0.02f;
                }

                // When the grade passes a bound it is clamped to it and the direction flips, so
                // the value ping-pongs between the bounds.
                if (iFlashDir == 1)
                {
                    fFlashGrade += fStep;
                    if (fFlashGrade > fUpperBound)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fUpperBound;
                    }
                }
                else
                {
                    fFlashGrade -= fStep;
                    if (fFlashGrade < fLowerBound)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fLowerBound;
                    }
                }

                // Setting cColor to cFlashCol is what Detach later checks before undoing the tint.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

            }
        }

        //Client-Server interface
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The base handles the instruction first. This override then acts only where
            // bLocalOrServer is false.
            base.InstructionsFromServer(byInstructionID, afParams);

            //byInstructionID should be 1 for a Release and 2 for a charge up.
            if (byInstructionID == 1 && !bLocalOrServer)
            {
                // Instruction 1 matches SendClientInstruction(1) in Release. Instruction 2 carries
                // the new level in afParams[0], cast from float to int.
                Release();
            }
            else if (byInstructionID == 2 && !bLocalOrServer)
                EnterNewLevel((int)afParams[0], false);

        }

        /// <summary>
        /// Only forwards to the base Abort. Release calls it right after starting the cast
        /// animation.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
        }

        /// <summary>
        /// After the base detach, the tint and shader are reset only while the owner's color still
        /// equals cFlashCol. A different color set by something else is left alone.
        /// </summary>
        public override void Detach()
        {
            base.Detach();

            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }

        }

        /// <summary>
        /// Starts the charge: first the owner's animation, then the charge-ball effect.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // The speed argument is 1 + (1 - fChargeSpeedModifier), so a modifier of 0.8 gives
            // 1.2. The same modifier shortens the wait in Update.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection),
                Animation.CancelOptions.IgnoreIfPlaying,
                1 + (1 - fChargeSpeedModifier));

            //Burst effect that signals spell ready, it follows the owner.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Ice, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Sharing the owner's transform makes the balls follow the owner. EnterNewLevel later
            // changes their animation while keeping its progress.
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;

            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;

            lxAttachedEffects.Add(xefPowerBalls);
        }

        /// <summary>
        /// ExecuteSpellCallback sets bCasted, so a release after the spell has fired returns at
        /// once.
        /// </summary>
        public override void Release()
        {
            if (bCasted)
                return;

            base.Release();

            // Where bLocalOrServer is false, InstructionsFromServer answers instruction 1 by
            // calling Release.
            SendClientInstruction(1);

            //Casting animation
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + xOwnerView.xEntity.byAnimationDirection),
                Animation.CancelOptions.IgnoreIfPlaying,
                xOwnerView.xEntity.xBaseStats.fCastSPDFactor);

            // The charge is aborted right after the cast animation starts; the spell instance
            // itself is built in ExecuteSpellCallback.
            Abort();
        }

        /// <summary>
        /// Level 1 casts get nothing here. From level 2 the owner flashes, and a back and a front
        /// cast effect spawn at its position with the owner's height added to their own.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                // Resets the owner's color to plain white, dropping the cFlashCol tint left by
                // Update.
                xOwnerView.xEntity.xRenderComponent.cColor = new Color(255,255,255);

                //Cast back effect.
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Ice_Back)).xRenderComponent.fVirtualHeight
                        += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                //Cast front effect.
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Ice_Front)).xRenderComponent.fVirtualHeight
                        += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Builds the actual cast. Copies that are not local or server return at once.
        /// </summary>
        public override void ExecuteSpellCallback()
        {
            if (!bLocalOrServer)    //Only execute on local
                return;

            //Display cast messages
            Program.game._Player_MagicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);

            // Scales the spike speed below. With a factor of 1.2, a level 2 cast moves at 8 * 1.2
            // = 9.6.
            float fCastSpeed = xOwnerView.xEntity.xBaseStats.fCastSPDFactor;
            // Level 1 and any level not listed below keep 6 spikes at speed 7.
            float fIceSpikesSpeed = 7;  //Skill starts with this standard
            int iSpikes = 6;
            // Level 2 gets 8 spikes at 8, level 3 gets 10 at 9, and level 4 gets 12 at 9.
            if (iChargeLevel == 2)
            {
                iSpikes = 8;    //+ 2 spikes 
                fIceSpikesSpeed = 8;
            }
            else if (iChargeLevel == 3)
            {
                iSpikes = 10;    //+ 4 spikes 
                fIceSpikesSpeed = 9;
            }
            else if (iChargeLevel == 4)
            {
                iSpikes = 12;    //+ 6 spikes 
                fIceSpikesSpeed = 9;
            }

            //Place spell instance 8 pixels in front of player
            Vector2 v2PositionOffset = new Vector2(0, -8);
            // Direction 0 and any other unlisted value keep (0, -8). Direction 1 gives (6, 3), 2
            // gives (0, 4) and 3 gives (-6, 3). The same offset places both the instance and the
            // core effects.
            if (xOwnerView.xEntity.byAnimationDirection == 1)
                v2PositionOffset = new Vector2(6, 3);
            else if (xOwnerView.xEntity.byAnimationDirection == 2)
                v2PositionOffset = new Vector2(0, 4);
            else if (xOwnerView.xEntity.byAnimationDirection == 3)
                v2PositionOffset = new Vector2(-6, 3);

            //Cast speed also speeds up the spikes
            fIceSpikesSpeed *= fCastSpeed;

            _Spells_IcespikeInstance xinstance;
            // Anyone but a client makes a full instance with its settings in a float array. A
            // client makes a temporary instance marked as its own. Both paths then get
            // byTemporaryClientID.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Array order: level, speed, direction, spike count, temporary client id, then the
                // owner's player number on the server.
                xinstance = (_Spells_IcespikeInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                    SpellCodex.SpellTypes._Magic_Ice_IceSpikes,
                    xOwnerView.xEntity,
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset, true,
                    new float[]
                        {
                            iChargeLevel, fIceSpikesSpeed, xOwnerView.xEntity.byAnimationDirection, 
                            iSpikes, byClientIDForTemporarySpell, xOwnerView.xEntity.byPlayerNumberOnServer
                        });
            }
            else
            {
                xinstance = (_Spells_IcespikeInstance)Program.GetTheGame()._EntityMaster_AddTemporarySpellInstance(
                    SpellCodex.SpellTypes._Magic_Ice_IceSpikes, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset);
                xinstance.bClientIsOwner = true;
            }

            xinstance.byTemporaryClientID = byClientIDForTemporarySpell;

            //------------Damage calculation
            int iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1.60f);
            // Level 1 uses 1.6 times MATK, level 2 uses 1.6 * 1.4 = 2.24, level 3 uses 3.2 and
            // level 4 uses 6.8. Example: MATK 100 and iSpellLevel 5 at level 3 give 320, then 320
            // * 1.1 = 352, plus 10 = 362, before the equipment and later bonuses.
            if (iChargeLevel == 2)
                iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1.60f * 1.4f);
            else if (iChargeLevel == 3)
                iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 3.2f);
            else if (iChargeLevel == 4)
                iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 6.8f);
            //Level bonus: 2% dmg per level, plus 2 flat damage per level
            iDamage = (int)(iDamage * (1 + 0.02f * iSpellLevel)) + iSpellLevel * 2;

            //Equipment boni
            if (xOwnerView.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.Equpment_IceAttunement))
                iDamage = (int)(iDamage * (1 + SpellVariable.Get(SpellVariable.Handle.Equipment_IcePendant_StrongerIceSpells)));


            // Writes the computed level, spike count, owner and speed onto the instance, whichever
            // path created it.
            xinstance.iChargeLevel = iChargeLevel;
            xinstance.iNumberOfSpikes = iSpikes;
            xinstance.xSpellOwner = xOwnerView.xEntity;
            xinstance.fVelocity = fIceSpikesSpeed;

            //Add Spell Values
            xinstance.byDir = xOwnerView.xEntity.byAnimationDirection;
            // The direction vector also sets the knockback direction and the perpendicular offset
            // of the level 4 spheres.
            xinstance.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            // This chained assignment gives the first collider of both attack phases the layer
            // bits of the owner's movement collider.
            xinstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xinstance.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers =
                xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;

            // Enemies are always hit. Players are hit only when the session has PvP enabled, and
            // dynamic environment is added further down.
            xinstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                xinstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);

            // Knockback strength is fixed at 12, and its direction comes from
            // v2KnockbackDirectionOverride rather than the hit.
            xinstance.xAttackPhaseEnemy.xStats.fKnockBack = 12;
            xinstance.xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;
            xinstance.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xinstance.v2Direction;
            xinstance.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Ice;
            xinstance.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
            xinstance.xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Spell;
            xinstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //ArPen
            if (iChargeLevel == 2)
                xinstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
            // Each level from 2 to 4 adds its own armor penetration value, and level 1 adds none.
            // These are separate ifs, but only one can match.
            if (iChargeLevel == 3)
                xinstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
            if (iChargeLevel == 4)
                xinstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);

            //Special effect
            //At iChargeLevel 1 chill. Higher chance of freeze at higher levels.
            float fChillGrade = 1.0f;   //Cannot be zero, else the effect wont apply.
            // The base chance is for level 1. Levels 2, 3 and 4 replace it with the bronze, silver
            // and gold values.
            float fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceSpikes_FreezeChanceBase);
            if (iChargeLevel == 2)
                fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceSpikes_FreezeChanceBronze);
            else if (iChargeLevel == 3) //Level 3: higher chance of freezeing
                fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceSpikes_FreezeChanceSilver);
            else if (iChargeLevel == 4) //Level 4: High chance of freeze
                fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceSpikes_FreezeChanceGold);

            //Talent improves chance of slow and freeze
            if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) > 0)
            {
                 // Both values scale by 1 + talent level * increase / 100. With talent level 2 and
                 // an increase of 10, a grade of 1.0 becomes 1.2 and a chance of 0.3 becomes 0.36.
                 fChillGrade *= 1 + (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast))
                                * SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) / 100;
                 fFreezeChance *= 1 + (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast))
                                * SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) / 100;
            }


            // Levels 1 and 2 use the base duration, and levels 3 and 4 use silver and gold. The
            // value is in seconds until it is multiplied by 60.
            float fEffectDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceSpikes_FreezeDurationBase);
            if (iChargeLevel == 3)
                fEffectDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceSpikes_FreezeDurationSilver);
            else if (iChargeLevel == 4)
                fEffectDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceSpikes_FreezeDurationGold);
            fEffectDuration *= 60;   //Convert to frames

            //Level 3 gets a wider spike, level 4 a double width spike.
            Vector2 v2ColliderOffset = Utility.RotateDirectionVector(xinstance.v2Direction, (float)(Math.PI / 2));
            // At level 4, spheres and effects sit 6 units to either side of the spike line along
            // the direction rotated by 90 degrees, so they are 12 units apart.
            float fColliderOffsetY = 6;
            // Level 3 gets breaking power 4, and its first sphere grows by 3 in radius and moves 2
            // in local Y.
            if (iChargeLevel == 3)
            {
                xinstance.xAttackPhaseEnemy.xStats.iBreakingPower = 4;
                ((SphereCollider)xinstance.xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius += 3;
                ((SphereCollider)xinstance.xAttackPhaseEnemy.lxCurrentColliders[0]).xLocalTransform.v2Pos.Y += 2;
            }


            if (iChargeLevel == 4)
            {
                xinstance.xAttackPhaseEnemy.xStats.iBreakingPower = 4;
                fChillGrade = 1.0f;
                // 120 frames at 60 per second is the two seconds. It is added before the card
                // multiplier, so the card scales it too.
                fEffectDuration += 120; //Additionally 2 second freeze with the stronger spike

                //Add colliders to damage area
                SphereCollider sc = ((SphereCollider)xinstance.xAttackPhaseEnemy.lxCurrentColliders[0]).Clone(xinstance.xTransform) as SphereCollider;
                // The clone takes the layers and the attack phase of the original. The clone
                // shifts to one side and the original to the other, and the phase is unregistered
                // and registered again after its collider list changes.
                sc.ibitLayers = xinstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;
                sc.xAttackPhase = xinstance.xAttackPhaseEnemy;  //This is the part that actually does damage, its sphere will be moved
                sc.xLocalTransform.v2Pos -= v2ColliderOffset * fColliderOffsetY;
                xinstance.xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos += v2ColliderOffset * fColliderOffsetY;
                xinstance.xAttackPhaseEnemy.lxCurrentColliders.Add(sc);
                xinstance.xAttackPhaseEnemy.UnregisterCurrent();
                xinstance.xAttackPhaseEnemy.RegisterCurrent();
            }

            //Find RelatedCard
            if (xOwnerView.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.BlueSlime))
            {
                // With the card, the duration grows by the card value in percent, so a value of 10
                // turns 300 frames into 330.
                fEffectDuration *= 1 + SpellVariable.Get(SpellVariable.Handle.Card_BlueSlime_FreezeAndChillProlongedDuration) / 100;
            }

            // Freeze gets its chance and duration. Chill gets its grade, the same duration and a
            // third value of 0.8 - 0.1 * level, which is 0.7 at level 1.
            xinstance.xAttackPhaseEnemy.xStats.denxSpecialEffects.Add(
                            AttackStats.SpecialEffect.EffectType.Freeze,
                            new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Freeze,
                                new float[]
                                            {
                                                fFreezeChance, fEffectDuration
                                            }));
            xinstance.xAttackPhaseEnemy.xStats.denxSpecialEffects.Add(
                            AttackStats.SpecialEffect.EffectType.Chill,
                            new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill,
                                new float[]
                                            {
                                                fChillGrade, fEffectDuration, 0.8f - (iChargeLevel * 0.1f)   //This is a table, levels 2-4 will be 0.6, 0.5, 0.4 respectively
                                            }));




            //Add Effects
            if (iChargeLevel < 4)
            {
                // Below level 4, one spike effect starts at the instance position. Level 4 makes
                // two, offset to match its two spheres.
                Program.GetTheGame()._EffectMaster_AddEffect(new SpellEffect_IceSpikes(xinstance.xTransform.v2Pos,
                                                                           xOwnerView.xEntity.byAnimationDirection,
                                                                           fIceSpikesSpeed,
                                                                           iSpikes,
                                                                           xinstance.xAttackPhaseEnvironment.lxCurrentColliders[0],
                                                                           xOwnerView.xEntity.xRenderComponent.fVirtualHeight,
                                                                           iChargeLevel));
            }
            else
            {
                //iCL 4 has 2 effects at a time.
                SpellEffect_IceSpikes see = new SpellEffect_IceSpikes(xinstance.xTransform.v2Pos + v2ColliderOffset * fColliderOffsetY,
                                                                           xOwnerView.xEntity.byAnimationDirection,
                                                                           fIceSpikesSpeed,
                                                                           iSpikes,
                                                                           xinstance.xAttackPhaseEnvironment.lxCurrentColliders[0],
                                                                           xOwnerView.xEntity.xRenderComponent.fVirtualHeight,
                                                                           iChargeLevel);
                // Only the first of the two effects is told not to spawn an end spike.
                see.bSpawnEndSpike = false;
                Program.GetTheGame()._EffectMaster_AddEffect(see);

                Program.GetTheGame()._EffectMaster_AddEffect(new SpellEffect_IceSpikes(xinstance.xTransform.v2Pos - v2ColliderOffset * fColliderOffsetY,
                                                                           xOwnerView.xEntity.byAnimationDirection,
                                                                           fIceSpikesSpeed,
                                                                           iSpikes,
                                                                           xinstance.xAttackPhaseEnvironment.lxCurrentColliders[0],
                                                                           xOwnerView.xEntity.xRenderComponent.fVirtualHeight,
                                                                           iChargeLevel));
            }

            //SoundEffect
            Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", xinstance, false);
            // Level 4 plays an extra cue after the normal cast cue.
            if (iChargeLevel == 4)
                Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesGold", xinstance, false);


            //Core effects
            //0: North
            if (xinstance.byDir == 0)
            {
                // Each facing spawns a spike effect and a frost path near the cast point. North
                // and east use spike animation 1, south and west use animation 3, and only the
                // spike takes the owner's height. A byDir outside 0 to 3 spawns neither.
                SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset + new Vector2(0, -2),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA));
                ((AnimatedRenderComponent)sa.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset + new Vector2(0, -4),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathA));
                sa.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
            //1: East
            else if (xinstance.byDir == 1)
            {
                SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset + new Vector2(2, -3),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA));
                ((AnimatedRenderComponent)sa.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset + new Vector2(2, -3),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathA));
                sa.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
            //2: South
            else if (xinstance.byDir == 2)
            {
                SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset + new Vector2(0, +2),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA));
                ((AnimatedRenderComponent)sa.xRenderComponent).SwitchAnimation(3, 
                    Animation.CancelOptions.RestartIfPlaying);
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset + new Vector2(0, +3),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathA));
                sa.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
            //3: West
            else if (xinstance.byDir == 3)
            {
                SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset + new Vector2(-2, -3),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA));
                ((AnimatedRenderComponent)sa.xRenderComponent).SwitchAnimation(3,
                    Animation.CancelOptions.RestartIfPlaying);
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                    xOwnerView.xEntity.xTransform.v2Pos + v2PositionOffset + new Vector2(-2, -3),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathA));
                sa.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }

            //------------Apply Bonuses/Maluses
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(xOwnerView, iChargeLevel, xinstance.xAttackPhaseEnemy.xStats,
                enBaseSpell);

            //------------Some values transmitted via instance need to be altered, so they'll be reinserted after the value has
            //been adjusted
            //After applying bonuses add static environment again: the Tome/Artifact "Uncaren Cloak" can cause the
            //duplication of this collider
            xinstance.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            //Correctly adjust height so that this spell does not break walls
            xinstance.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            // Together with the height copied from the owner, this flag marks the instance's
            // height for re-sorting.
            xinstance.xRenderComponent.bReSortHeight = true;


            //Switch to skill animation: the instance follows the player's animation direction
            xinstance.xRenderComponent.SwitchAnimation(xOwnerView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);

            // Only non-clients pay EP, at the cost of the reached level, and only after the
            // instance is fully set up. bCasted then makes any later Release return at once.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);

            //Set that this effect was casted
            bCasted = true;
        }
    }
}
