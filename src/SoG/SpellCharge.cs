/*
 * Runs one player's charged spell or skill, from pressing the button to casting. It tracks the
 * charge level, the SP costs per level and the charge speed. Enter binds the owner and scales
 * costs and charge speed using pins, talents and stats. Update then runs every frame: it applies
 * buffs and charge sounds, tracks overcharge, and tears the charge down once the owner's animation
 * leaves the charge ranges. EnterNewLevel raises the level and casts at once if the button is
 * already up, and Release records what was cast. On the server, SendClientInstruction mirrors
 * state to clients through InstructionsFromServer, and clients use SendServerRequest to ask the
 * server. Subclasses fill liSPCosts and override the virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Spellcharges, now cleaned for a better structure
    /// </summary>
    public abstract class SpellCharge
    {
        #region DATA

        /// <summary>
        /// Frames counted by Update since the charge began; Update resets it to 0, together with
        /// iChargeLevel, when it tears the charge down.
        /// </summary>
        public int iCounter = 0;

        //! Level of the spell charge
        public int iChargeLevel = 0;

        //! Maximum level of the spell charge
        public int iMaxChargeLevel = 0;

        //! Skill level of the charged spell
        public int iSpellLevel = 0;

        //! SpellPoint costs
        public List<int> liSPCosts;

        //! Spell the player is charging
        public SpellCodex.SpellTypes enBaseSpell;

        //! The charge sphere itself
        public SortedAnimated xefPowerBalls = null;

        //! Whether casting this spell costs SP
        public bool bIsMagicSpell = false;

        //! If Detach was called
        public bool bDetached = false;

        //! Player who charges the spell
        public PlayerView xOwnerView = null;

        //! If the player released the button indicating the charge
        public bool bButtonReleased = false;

        //! If the startup animation is over
        public bool bStartupOver = false;

        //! Stops releasing of the charge if a client uses GetLocal
        public bool bStopReleaseForClients = false;

        //! to disable fx from fading in when losing full focus
        public bool bDisableEffects = false;

        //! If the player currently is in the casting animation of the spell
        public bool bInCast = false;

        //! Prevents execution of spell twice in some cases
        public bool bCasted = false;

        /// <summary>
        /// While set, Update writes 5 into its iTimeLeft every frame, so the glow lasts only as
        /// long as this charge keeps being updated.
        /// </summary>
        public GlowPartial xGlowPartial;

        //! If the player is locally, false if the player is another online player
        public bool bLocalOrServer;

        //! If it acts as spelltarget
        public bool bTargetable = false;

        /// <summary>
        /// Starts at the constructor value. Enter then divides it by a factor derived from cast or
        /// attack speed and may apply a 0.85 equipment penalty, so higher speed stats make it
        /// smaller.
        /// </summary>
        public float fChargeSpeedModifier = 1.0f;
        /// <summary>
        /// ChangeDirection only turns the owner while this is true; Release clears it, so facing is
        /// locked once casting starts.
        /// </summary>
        public bool bChangeDirectionAllowed = true;

        /// <summary>
        /// Effects owned by this charge. FadeOutBaseEffects hands each of them to a fade-out
        /// watcher when the charge aborts.
        /// </summary>
        public List<IEffect> lxAttachedEffects = new List<IEffect>();

        /// <summary>
        /// Set by ActivateBoost, which enters a level directly instead of charging up to it.
        /// </summary>
        public bool bCastFromPerfectStance = false;

        /// <summary>
        /// Holds only the most recent charge-sound cue started by Update, so FadeOutBaseEffects can
        /// stop only that one.
        /// </summary>
        public SoundSystem.CueWrapper xChargeCue = null;

        /// <summary>
        /// Countdown for the looping charge sound. It starts at 0, so the sound plays on the first
        /// frame at level 2 or above and then every 120 frames.
        /// </summary>
        public int iSoundCounter = 0;

        //used to register network id of creds. used client sided, only valid at exiting frame.
        public byte byClientIDForTemporarySpell = 210;

        /// <summary>
        /// The -1 initializer is replaced in the base constructor, before any subclass constructor
        /// body can read it.
        /// </summary>
        protected int iPerfectBreakingPower = -1;

        #endregion DATA
        #region CTOR
        /// <summary>
        /// constructor.
        /// </summary>
        public SpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
        {
            this.fChargeSpeedModifier = fChargeSpeedModifier;
            iChargeLevel = iStartLevel;
            this.iMaxChargeLevel = iMaxChargeLevel;
            // Read once per charge from the spell variable table, so a later change to that
            // variable does not affect a charge already built.
            iPerfectBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
        }
        #endregion CTOR
        #region TOOLKIT

        /// <summary>
        /// Starts magicial boostmode, merely completes effects!
        /// </summary>
        /// <param name="iLevel">Lvl to start from</param>
        public void ActivateBoost(int iLevel)
        {
            // Clamp to the maximum first, then to the highest level the owner's EP can pay.
            // Example: iLevel 4 with iMaxChargeLevel 3 becomes 3.
            if (iLevel > iMaxChargeLevel)
                iLevel = iMaxChargeLevel;

            //Check wether the player has actually enough ep availeble
            int ep = xOwnerView.xEntity.xBaseStats.iEP;
            // Floor of 1, so at least the first level is entered even when EP is below
            // liSPCosts[0]. liSPCosts must already be assigned by the subclass.
            int level = 1;
            for (int i = 0; i < liSPCosts.Count; i++)
            {
                // There is no break, so the last affordable index wins. Example: costs [10, 20,
                // 40] with 25 EP give level 2.
                if (ep >= liSPCosts[i])
                {
                    level = i + 1;
                }
            }
            if (iLevel > level)
                iLevel = level;

            // Passing true to EnterNewLevel sends instruction 2 to the clients when this runs on
            // the server. EnterNewLevel may also call Release straight away if the button is
            // already up.
            bCastFromPerfectStance = true;
            iChargeLevel = iLevel;
            EnterNewLevel(iLevel, true);
            bStartupOver = true;
        }

        public void ChangeDirection(byte byMas)
        {
            if (bChangeDirectionAllowed && bStartupOver && xOwnerView!=null)
            {
                // Subtracting the facing direction gives the direction-neutral animation id, and
                // adding byMas picks the variant for the new direction. Example: active 523 with
                // direction 3 and byMas 1 gives 521.
                int iChg = xOwnerView.xEntity.xRenderComponent.iActiveAnimation - xOwnerView.xEntity.byAnimationDirection;
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(iChg + byMas), Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// precachen
        /// </summary>
        public virtual void PlayIdle()
        {
        }

        /// <summary>
        /// This update is exact for all the spells
        /// </summary>
        public virtual void Update()
        {
            // Counts every call, including frames where the charge is torn down below.
            iCounter++;

            // Clients skip this because the buff is applied where stats are authoritative. It is
            // re-added on every Update, so it only persists while charging continues. Example:
            // variable 5 at talent level 2 gives a 0.1 DEF multiplier buff.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Turtle) > 0)
                {
                    float buff = (SpellVariable.Get(SpellVariable.Handle.Talent_Turtle_DEFIncrease) * xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Turtle)) / 100.0f;
                    xOwnerView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Turtle, new BaseStats.EBuffFloat(10, buff, EquipmentInfo.StatEnum.DEFMultiplier, false),true);
                }
            }

            // The charge loop sound only runs from level 2 upward.
            if (iChargeLevel >= 2)
            {
                iSoundCounter--;
                if (iSoundCounter <= 0)
                {
                    xChargeCue = Program.GetTheGame().xSoundSystem.PlayCue("Charge_skill", xOwnerView.xEntity.xTransform);
                    iSoundCounter = 120;
                }
            }

            // Overcharge progress is kept on the owner's entity under "SpellOverCharge", not on
            // this object. Enter removes the key, so every charge counts from 0. The value is only
            // written while the spell sits at max level.
            if(iChargeLevel == iMaxChargeLevel && xOwnerView.xEquipment.HasBadge(PinCodex.PinType.OverChargeSpellsOnMax) && SpellCodex.IsOffensive(enBaseSpell))
            {
                float overchargeMax = SpellVariable.Get(SpellVariable.Handle.Pin_OverCharge_TimeToMaxInFrames);

                float value;
                if (!xOwnerView.xEntity.dsfArbitraryTemporaryValues.TryGetValue("SpellOverCharge", out value))
                {
                    value = 0;
                }

                // Counts one per frame up to the pin's frame limit and then stops. The buff icon
                // appears only on the frame the limit is first reached, because later frames fail
                // this check.
                if (value < overchargeMax)
                {
                    value++;
                    if (value >= overchargeMax)
                    {
                        Program.game._Player_ShowArbitraryBuffIcon(CAS.LocalPlayer, 0,
                            CAS.RegionContent.Load<Texture2D>("GUI/HUD/Bufftimers/pin_critcircle"));
                    }
                }

                xOwnerView.xEntity.dsfArbitraryTemporaryValues["SpellOverCharge"] = value;
            }


            // Keeps the glow alive for a few more frames; once Update stops being called, the
            // countdown runs out.
            if (xGlowPartial != null)
            {
                xGlowPartial.iTimeLeft = 5;
            }


            /*
             * SERVERSIDE COOP
             * 
             */
            if (xOwnerView != null)
            {

                // The charge ends when the owner's active animation is outside both ranges, or
                // when the owner's current charge is another object. Only the local or server side
                // acts here; other clients wait for instruction 255.
                if ((!Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 520, 999) &&
                        !Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 240, 243)) || xOwnerView.xEntity.xCurrentSpellCharge != this)
                {
                    if (bLocalOrServer)
                    {
                        iChargeLevel = 0;
                        iCounter = 0;

                        // If another charge has already replaced this one, only the counters are
                        // zeroed, so the newer charge and its effects are left alone.
                        if (xOwnerView.xEntity.xCurrentSpellCharge == this)
                        {
                            this.CleanUp();

                            // Tells remote clients to run the matching teardown in
                            // InstructionsFromServer.
                            SendClientInstruction(255);

                            bDetached = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends this spell, as fan out as possible
        /// </summary>
        public virtual void CleanUp()
        {
            // Abort fades the effects and detaches. Clearing the owner's reference afterwards
            // means Update's teardown check no longer sees this object as current, so the teardown
            // runs once.
            Abort();
            Detach();

            xOwnerView.xEntity.xCurrentSpellCharge = null;
        }

        /// <summary>
        /// Perforeming a dizzgreet exit, goes soft when released
        /// </summary>
        public virtual void Abort()
        {
            FadeOutBaseEffects();

            Detach();
        }

        public void FadeOutBaseEffects()
        {
            // Marks the effects as fading so they are not brought back.
            bDisableEffects = true;

            for (int i = 0; i < lxAttachedEffects.Count; i++)
            {
                // Each attached effect is passed to a fade-out watcher that also receives the
                // effect itself.
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                    lxAttachedEffects[i].xRenderComponent, 15, lxAttachedEffects[i], 1.0f, 0.0f), true);
            }

            // Stops only the latest charge-sound cue; older cues are not tracked.
            if (xChargeCue != null)
                xChargeCue.Stop();
        }

        public void OnConstructed() //called on server and client
        {
        }

        /// <summary>
        /// Only the first, uncharged cost is reduced, to 70% truncated; for example 25 becomes 17.
        /// Enter calls this before GetCostMod, so the two reductions multiply.
        /// </summary>
        public void AdjustBaseCosts(PlayerView xOwnerView)
        {
            //Pin stuff

            if (xOwnerView.xEquipment.HasBadge(PinCodex.PinType.UnChargedSpellsCostLessEP))
            {
                if (!SpellCodex.IsUtilitySkill(enBaseSpell))
                {
                    liSPCosts[0] = (int)(liSPCosts[0] * 0.7f);
                }
            }
        }

        /// <summary>
        /// Builds one multiplier from all cost modifiers; Enter applies it to every level's cost.
        /// Example: a focus sigil with a 20 percent reduction gives 0.8, and the doubling pin then
        /// makes it 1.6.
        /// </summary>
        public float GetCostMod(PlayerView xOwnerView)
        {
            float fCostModifier = 1.0f;

            bool bUtility = SpellCodex.GetSpellDescription(enBaseSpell).lenDescriptionTags.Contains(SpellDescription.DescriptionTag.Utility);

            bool bBlockSummon = enBaseSpell == SpellCodex.SpellTypes._Magic_Wind_SummonCloud ||
                                    enBaseSpell == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend ||
                                    enBaseSpell == SpellCodex.SpellTypes._Magic_Earth_SummonPlant;
            // SummonCloud and FrostyFriend count both as clone and as summon-block. They therefore
            // skip the sigil, doubling pin, prismatic and battlemage factors, but still get the
            // summon reductions.
            bool bClone = enBaseSpell == SpellCodex.SpellTypes._Magic_Wind_SummonCloud ||
                                     enBaseSpell == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend ||
                                     enBaseSpell == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone;


            // Clone spells take no sigil discount and no doubling from the pin.
            if (!bClone)
            {
                //Talents & Pins
                if (xOwnerView.xEntity.xFullFocusGroundEffect != null)
                {
                    float secondModifier = 1.0f - SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusSigilEPReductionInPCT) / 100.0f;
                    fCostModifier *= secondModifier;
                }
                if (xOwnerView.xEquipment.HasBadge(PinCodex.PinType.SpellCostAndDamageDoubled) && !SpellCodex.IsUtilitySkill(enBaseSpell) && enBaseSpell != SpellCodex.SpellTypes._Magic_Wind_StaticTouch)
                {
                    fCostModifier *= 2.0f;
                }
            }

            // Arcane collar and the equipment effect stack multiplicatively, and only for the
            // three summon-block spells.
            if (bBlockSummon)
            {
                //talent arcane collar
                if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_ArcaneCollar) > 0)
                {
                    fCostModifier *= (1.0f - (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_ArcaneCollar) * SpellVariable.Get(SpellVariable.Handle.Talent_ArcaneCollar_EPCostReduction) / 100.0f));
                }

                if (xOwnerView.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.ClonesOrSummonsCostLessEP))
                {
                    fCostModifier *= 1.0f - SpellVariable.Get(SpellVariable.Handle.Equipment_KobesTag_SummonBlockCostReductionInPCT) / 100.0f;
                }
            }

            //talent prismatic I
            if(!bUtility && bIsMagicSpell && !bClone)
            {
	            // Discount only when the previous cast was a magic spell of a different element.
	            // enLastSpellCast is written by Release.
	            if(xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Prismatic) > 0 && SpellCodex.IsMagicSkill(xOwnerView.xEntity.enLastSpellCast) && !SpellCodex.IsSameElement(xOwnerView.xEntity.enLastSpellCast, enBaseSpell))
	            {
			        fCostModifier *= 1.0f - ( xOwnerView.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_Prismatic ) * SpellVariable.Get(SpellVariable.Handle.Talent_Prismatic_EPCostReduction) / 100.0f);
	            }
            }
            else if(!bUtility && !bIsMagicSpell && !bClone) //melee
            {
                //talent battlemage
	            if(xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Battlemage) > 0 && SpellCodex.IsMagicSkill(xOwnerView.xEntity.enLastSpellCast))
	            {
                    // Melee skills are cheaper when the previous cast was magic.
                    fCostModifier *= 1.0f - (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Battlemage) * SpellVariable.Get(SpellVariable.Handle.Talent_Battlemage_EPCostReduction) / 100.0f);
	            }
            }

            // Stacks are capped by the talent variable. Example: 5 utility casts in a row, max 3,
            // 10 percent per stack, talent level 2 gives a 0.6 reduction and a 0.4 multiplier.
            if(bUtility && xOwnerView.xEntity.iUtilityFlowCount > 0)
            {
                int iMaxStacks = (int)Math.Min(SpellVariable.Get(SpellVariable.Handle.Talent_UtilityFlow_MaxStacks), xOwnerView.xEntity.iUtilityFlowCount);
                float reduction = (iMaxStacks * SpellVariable.Get(SpellVariable.Handle.Talent_UtilityFlow_CostDecreasePerSpellInPCT) * xOwnerView.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_General_UtilityFlow)) / 100.0f;
                fCostModifier *= 1.0f - reduction;
            }

            // Applies while a perfect-guard bonus is pending or active. Without the talent, the
            // reduction stays 0 and only the pin can halve the cost.
            if (xOwnerView.xEntity.xBaseStats.iPerfectGuardBonus > 0 || xOwnerView.xEntity.xBaseStats.bPerfectGuardBonusActivated)
            {
                float reduction = 0.0f;

                if(xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_EfficientCounter) > 0)
                {
                    reduction = (SpellVariable.Get(SpellVariable.Handle.Talent_EfficientCounter_CostReductonInPCT) * xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_EfficientCounter)) / 100.0f;
                }

                fCostModifier *= 1.0f - reduction;

                if (xOwnerView.xEquipment.HasBadge(PinCodex.PinType.SpellCastInPerfectStanceCostsHalfEP))
                {
                    fCostModifier *= 0.5f;
                }
            }

            return fCostModifier;
        }

        /// <summary>
        /// The order matters. The overcharge key is reset, the max level is capped, then the base
        /// cost is adjusted and the multiplier computed. xOwnerView is only assigned further down,
        /// so everything before that uses the parameter.
        /// </summary>
        public virtual void Enter(PlayerView xOwnerView)
        {
            xOwnerView.xEntity.dsfArbitraryTemporaryValues.Remove("SpellOverCharge");


            // The pin caps a gold-or-higher maximum at level 3.
            if (xOwnerView.xEquipment.HasBadge(PinCodex.PinType.SpellsInstaChargeSilverButCantGetToGold) && iMaxChargeLevel >= 4)
            {
                iMaxChargeLevel = 3;
            }


            AdjustBaseCosts(xOwnerView);

            // Computed while the full-focus sigil still exists, so its discount is counted before
            // the sigil is removed below.
            float fCostModifier = GetCostMod(xOwnerView);

            //Set cost
            if (xOwnerView.xEntity.xFullFocusGroundEffect != null && liSPCosts[0] > 0)
            {
                // The sigil is consumed only by spells whose first cost is above 0. It fades out
                // and the entity's reference is cleared, so the next charge gets no sigil
                // discount.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOwnerView.xEntity.xFullFocusGroundEffect.xRenderComponent, 20,
                      xOwnerView.xEntity.xFullFocusGroundEffect, 1.0f, 0.0f), true);

                xOwnerView.xEntity.xFullFocusGroundEffect = null;
            }

            // Every level is scaled and truncated to int. Example: costs [20, 40] at 0.8 become
            // [16, 32].
            if (fCostModifier != 1.0f)
            {
                for (int i = 0; i < liSPCosts.Count; i++)
                {
                    liSPCosts[i] = (int)(liSPCosts[i] * fCostModifier);
                }
            }

            //Castspeed adjustments
            if (bIsMagicSpell)
            {
                int iCastSpeed = xOwnerView.xEntity.xBaseStats.iCastSPD;

                if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Wit) > 0 && SpellCodex.IsMeleeSkill(xOwnerView.xEntity.enLastSpellCast))
                {
                    iCastSpeed += (int)(xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Wit) * SpellVariable.Get(SpellVariable.Handle.Talent_Wit_ChargeSpeedBonus));
                }

                // Speed above 100 counts half again. Example: a speed of 120 gives (120 + 10) /
                // 100 = 1.3, so the modifier is multiplied by about 0.77, while a speed of 100
                // leaves it unchanged.
                fChargeSpeedModifier *= 1.0f / ((iCastSpeed + (iCastSpeed - 100) * 0.5f) / 100.0f);
            }
            else
            {
                fChargeSpeedModifier *= 1.0f / ((xOwnerView.xEntity.xBaseStats.iAttackSPD + (xOwnerView.xEntity.xBaseStats.iAttackSPD - 100) * 0.5f) / 100.0f);
            }

            //for items
            if (xOwnerView.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.UtilityAndSpecialsChargeSPEED15PctSlower))
            {
                fChargeSpeedModifier *= 0.85f;
            }

            this.xOwnerView = xOwnerView;

            // True on the server and in single player, and on a client only for the local player's
            // own charge. This decides who runs Update's teardown.
            bLocalOrServer = !(Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) ||
                Program.GetTheGame().xLocalPlayer == xOwnerView;

            iSpellLevel = xOwnerView.xViewStats.GetSkillLevel(enBaseSpell);

            // QuickCounter leaves the guard counter untouched. Example: a guard max of 2 gives 3 +
            // 4 = 7; steady defense with 50 defense and a requirement of 20 adds 2 * 2 = 4, giving
            // 11.
            if (enBaseSpell != SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter)
            {
                xOwnerView.xEntity.xBaseStats.iSkillChargeGuardCounter = 3 + xOwnerView.xEntity.xBaseStats.iSkillChargeGuardMax * 2;

                if(xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_SteadyDefense) > 0)
                {
                    int iDefReq = SpellVariable.GetInt(SpellVariable.Handle.Talent_SteadyDefense_BaseDefRequirement) - (SpellVariable.GetInt(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * 
                        xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_SteadyDefense));

                    int iExtra = xOwnerView.xEntity.xBaseStats.iDefense / iDefReq;

                    xOwnerView.xEntity.xBaseStats.iSkillChargeGuardCounter += iExtra * 2;
                }
            }
        }
        /// <summary>
        /// Records enLastSpellCast, which the next charge's GetCostMod and Wit check read. It also
        /// sets the cast flags that stop direction changes.
        /// </summary>
        public virtual void Release()
        {
            xOwnerView.xEntity.enLastSpellCast = enBaseSpell;

            if (bIsMagicSpell && xOwnerView.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_ArcaneCharge) > 0
                && enBaseSpell != SpellCodex.SpellTypes._Magic_Support_Focus)
            {
                // Stores the charge level reached, for use outside this class.
                xOwnerView.xEntity.iArcaneChargeLevelBonus = iChargeLevel;
            }

            bInCast = true;
            bChangeDirectionAllowed = false;

            bool bUtility = SpellCodex.GetSpellDescription(enBaseSpell).lenDescriptionTags.Contains(SpellDescription.DescriptionTag.Utility);

            // Consecutive utility casts build the flow count that GetCostMod reads; any other cast
            // resets it to 0.
            if (bUtility && xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0)
                xOwnerView.xEntity.iUtilityFlowCount++;
            else
                xOwnerView.xEntity.iUtilityFlowCount = 0;


            // Only the local player's casts are recorded in the session data.
            if (xOwnerView == CAS.LocalPlayer)
            {
                Program.game.xGameSessionData.RegisterSpellCastChargeLevel((byte)iChargeLevel);
            }
        }
        /// <summary>
        /// Set state to detached, ALWAYS call this virtual.
        /// </summary>
        public virtual void Detach()
        {
            // Subclasses overriding this are expected to call the base so the flag still gets set.
            bDetached = true;
        }
        /// <summary>
        /// When released this method gets called 15 frames prior into casting the spell
        /// </summary>
        public virtual void ExecuteSpellCallback()
        {
        }

        /// <summary>
        /// Perform conform state on clientside, unpack bytes correctly
        /// </summary>
        /// <param name="byInstructionID">Goal being performed</param>
        /// <param name="afParams">Incoming parameter values</param>
        public virtual void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 255 is the teardown sent from Update. The local player's own charge is
            // ignored here because it runs its own teardown.
            if (byInstructionID == 255)
            {
                if (xOwnerView.xEntity.xCurrentSpellCharge == this && xOwnerView != Program.GetTheGame().xLocalPlayer)
                {
                    Abort();
                    CleanUp();

                    bDetached = true;
                }
            }
        }

        /// <summary>
        /// Perform certain actions on a "pre" state on server, return unpacked information to be packed again for requested action.
        /// req.
        /// </summary>
        /// <param name="byInstructionID">Goal being performed</param>
        /// <param name="afParams">Incoming parameter values</param>
        public virtual void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
        }

        public virtual void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        public virtual void AfterServerCreationMessageSent()
        {
        }

        /// <summary>
        /// Enters the given charge level, optionally informing the clients.
        /// </summary>
        /// <param name="iLevel"></param>
        public virtual void EnterNewLevel(int iLevel, bool bSend)
        {
            // bSend is true when the level change is started on this machine. Replayed levels from
            // the server would pass false to avoid echoing.
            if (bSend)
            {
                SendClientInstruction(2, new float[] { iLevel });
            }

            bStartupOver = true;

            // Only levels 2 to 5 have a sound; level 1 and anything higher are silent.
            if (iLevel == 2)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("BronzeCharge", xOwnerView.xEntity.xTransform);
            }
            else if (iLevel == 3)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("SilverCharge", xOwnerView.xEntity.xTransform);
            }
            else if (iLevel == 4)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("GoldCharge", xOwnerView.xEntity.xTransform);
            }
            else if (iLevel == 5)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("FinalCharge", xOwnerView.xEntity.xTransform);
            }

            // If the button came up before this level was reached, the cast happens right away at
            // the new level.
            if (bButtonReleased)
            {
                Release();
            }
        }

        /// <summary>
        /// Sends a required packet of data
        /// </summary>
        /// <param name="byInstructionID">Goal</param>
        /// <param name="afParams">All parameters to pass</param>
        protected void SendClientInstruction(byte byInstructionID, params float[] afParams)
        {
            // Does nothing unless this machine is the server. Each remote player that has finished
            // initializing gets its own reliable, ordered copy on the spell-charge channel, so
            // instructions arrive in the order they were sent.
            Game1 renGame = Program.GetTheGame();

            if (renGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                //iets f de players sturen
                foreach (PlayerView xPlayerView in renGame.dixPlayers.Values)
                {
                    if (xPlayerView != renGame.xLocalPlayer)
                    {
                        if (xPlayerView.bInitializedToServer)
                        {
                            OutMessage xMessage = renGame._Network_CreateMessage();
                            // The message layout is: the byte 65, the owner's connection id, the
                            // instruction id, a one-byte parameter count, and then the floats.
                            // InstructionsFromServer receives the id and the floats.
                            xMessage.Write((byte)65);
                            xMessage.Write(xOwnerView.iConnectionIdentifier);
                            xMessage.Write(byInstructionID);
                            xMessage.Write((byte)afParams.Length);
                            for (int i = 0; i < afParams.Length; i++)
                            {
                                xMessage.Write(afParams[i]);
                            }

                            renGame._Network_SendMessage(
                                xMessage,
                                xPlayerView,
                                SequenceChannel.Spellcharges_18, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a request to the server
        /// </summary>
        /// <param name="byRequestID">Goal</param>
        /// <param name="enSequenceChannel">Sequence used</param>
        /// <param name="afParams">All parameters to pass</param>
        protected void SendServerRequest(byte byRequestID, SequenceChannel enSequenceChannel, params float[] afParams)
        {
            // Only a client whose local player owns this charge sends anything; on the server or
            // for remote players' charges it is a no-op.
            Game1 renGame = Program.GetTheGame();
            if (renGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && xOwnerView == Program.GetTheGame().xLocalPlayer)
            {
                byte messageIdentifier = 65;

                OutMessage xMessage = renGame._Network_CreateMessage();
                // Same layout as the client instruction but without a connection id: the byte 65,
                // the request id, the count byte and the floats.
                xMessage.Write(messageIdentifier);
                xMessage.Write(byRequestID);

                xMessage.Write((byte)afParams.Length);

                for (int i = 0; i < afParams.Length; i++)
                {
                    xMessage.Write(afParams[i]);
                }

                renGame._Network_SendMessage(
                    xMessage,
                    enSequenceChannel, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Sends a request to the server using Spellcharges_18 channel
        /// </summary>
        /// <param name="byRequestID">Goal</param>
        /// <param name="afParams">All parameters to pass</param>
        protected void SendServerRequest(byte byRequestID, params float[] afParams)
        {
            // Convenience overload for requests that use the default spell-charge channel.
            SendServerRequest(byRequestID, SequenceChannel.Spellcharges_18, afParams);
        }
        #endregion TOOLKIT
    }
}
