/*
 * Runs the charge-up phase of the earth insect swarm spell for one player. Each Update raises the
 * charge level once enough ticks pass and the owner has enough EP, and EnterNewLevel then swaps
 * animations and adds glows and effects for that level. From level 3 on, the owner's sprite pulses
 * with a white flash shader whose strength rises and falls between bounds. Release plays a cast
 * animation and aborts, while ExecuteSpellCallback spawns and configures the swarm projectile,
 * deducts EP and informs remote copies unless the role is Client. Enter must run first, since it
 * creates the xefPowerBalls effect that EnterNewLevel reads.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace SoG
{
    public class InsectSwarmSpellCharge : SpellCharge
    {
        /// <summary>
        /// Strength of the FlashWhite shader. While charging at level 3 or higher it oscillates
        /// between bounds; once casting it only decays toward zero.
        /// </summary>
        public float fFlashGrade = 0f;
        /// <summary>
        /// +1 while fFlashGrade rises and -1 while it falls; it flips whenever the grade crosses a
        /// bound.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint written to the owner while pulsing. Detach compares the owner's colour to it to
        /// tell whether the pulse is still applied.
        /// </summary>
        public Color cFlashCol = Color.Green;

        /// <summary>
        /// liSPCosts is indexed by charge level in two ways. Update checks liSPCosts[iChargeLevel]
        /// before moving to the next level, and casting deducts liSPCosts[iChargeLevel - 1]. For
        /// example, at level 2 the raise needs EP of at least EPL3, but casting there spends only
        /// EPL2. The trailing 0 makes the step from 4 to 5 free and makes a level-5 cast cost
        /// nothing.
        /// </summary>
        public InsectSwarmSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // initialize the costs for the respective charge levels
            liSPCosts = new List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_InsectSwarm_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_InsectSwarm_EPL2), SpellVariable.GetInt(SpellVariable.Handle.Spells_InsectSwarm_EPL3), SpellVariable.GetInt(SpellVariable.Handle.Spells_InsectSwarm_EPL4), 0 };

            this.enBaseSpell = SpellCodex.SpellTypes._Magic_Earth_InsectSwarm;
            this.iMaxChargeLevel = iMaxChargeLevel;

            bIsMagicSpell = true;
            OnConstructed();
        }

        /// <summary>
        /// Called from Update on the local or server copy with bSend true, and from instruction 2
        /// on remote copies with bSend false. Each case only adds visuals; levels outside 2 to 5 go
        /// straight to the base call.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            switch (iLevel)
            {
                case 2:
                    // The hold animation is 528 plus the facing direction. It is switched only on
                    // the local or server copy and only while the owner's move can still be
                    // cancelled.
                    if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    {
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    // Level 2 drops the owner's animation to 0.7 speed. Update then adds 0.005 per
                    // tick, so it takes about 80 ticks to climb back to 1.1.
                    this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                    // The tick count is saved and written back around SwitchAnimation so the
                    // balls' animation keeps its phase when moving to the next level's variant.
                    float fOldPassedTicksL2 = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                    (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldPassedTicksL2;
                    break;
                case 3:
                    if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    {
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    float fOldPassedTicksL3 = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                    (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldPassedTicksL3;
                    // Levels 3, 4 and 5 each build a LimeGreen glow from the same base parameters,
                    // stepping only the fourth argument and the SetExtraInfo values. Each new
                    // GlowPartial replaces the one held in xGlowPartial.
                    GlowParameters xGlowParams3 = new GlowParameters(Color.White, new Vector2(0.0066666666f), 0f, 1, 1f, 0.5f, 0.25f);
                    xGlowParams3.SetExtraInfo(1.0f, 30, 10, 0.1f, 0.5f, 130);
                    xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParams3);
                    this.xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
                    break;
                case 4:
                    if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    {
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    GlowParameters xGlowParams4 = new GlowParameters(Color.White, new Vector2(0.0066666666f), 0f, 2, 1f, 0.5f, 0.25f);
                    xGlowParams4.SetExtraInfo(1.0f, 30, 20, 0.2f, 0.5f, 105);
                    xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParams4);
                    xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                    float fOldPassedTicksL4 = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                    (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldPassedTicksL4;
                    // Shares the owner's transform object so the effect follows the owner, and is
                    // drawn one unit above the owner's virtual height. Adding it to
                    // lxAttachedEffects keeps it with the charge's other effects.
                    IEffect xCharge = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Earth, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xCharge.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                    xCharge.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1.0f;
                    this.lxAttachedEffects.Add(xCharge);
                    break;
                case 5:
                    GlowParameters xGlowParams5 = new GlowParameters(Color.White, new Vector2(0.0066666666f), 0f, 3, 1f, 0.5f, 0.25f);
                    xGlowParams5.SetExtraInfo(1.0f, 30, 30, 0.3f, 0.6f, 80);
                    xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParams5);
                    xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
                    break;
            }
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            base.Update();

            // Once casting, only the flash fade runs, at 0.05 per tick. From a grade of 0.4 that
            // takes about eight ticks, after which ClearEffect removes the shader. The return
            // skips charging and pulsing entirely.
            if (this.bInCast)
            {
                if (this.fFlashGrade > 0f)
                {
                    this.fFlashGrade -= 0.05f;
                    this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
                    if (this.fFlashGrade <= 0)
                        this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }

                return;
            }

            // A level-up needs the counter to exceed 25 times the speed modifier, a level below
            // the maximum, the local or server copy, and EP covering the next cost. With a
            // modifier of 0.8 the threshold is 20. Resetting iCounter makes each further level
            // wait a full span again.
            if (this.iCounter > 25f * this.fChargeSpeedModifier && this.iChargeLevel < this.iMaxChargeLevel
                && this.bLocalOrServer && this.xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[this.iChargeLevel])
            {
                this.iChargeLevel++;
                this.iCounter = 0;
                EnterNewLevel(this.iChargeLevel, true);
            }

            // From charge level two on, the entity's animation is in slow-warp.
            // Slowly speed it up until a rate of 1.1f is reached.
            if (this.iChargeLevel >= 2 && this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
            {
                this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            if (this.iChargeLevel >= 3)
            {
                // The pulse bounds depend on the level: level 3 runs from 0.05 to 0.2 in steps of
                // 0.01, level 4 reaches 0.3 in steps of 0.015, and level 5 reaches 0.4 in steps of
                // 0.02. At level 3, rising from 0.05 passes 0.2 after about 16 ticks, then the
                // grade clamps and starts falling.
                float fMaxFlic = 0.2f;
                float fMinFlic = 0.05f;
                float fStep = 0.01f;
                if (this.iChargeLevel == 4)
                {
                    fMaxFlic = 0.3f;
                    fStep = 0.015f;
                }
                else if (this.iChargeLevel == 5)
                {
                    fMaxFlic = 0.4f;
                    fStep = 0.02f;
                }

                if (this.iFlashDir == 1)
                {
                    this.fFlashGrade += fStep;
                    if (this.fFlashGrade > fMaxFlic)
                    {
                        this.iFlashDir = -1;
                        this.fFlashGrade = fMaxFlic;
                    }
                }
                else
                {
                    this.fFlashGrade -= fStep;
                    if (this.fFlashGrade < fMinFlic)
                    {
                        this.iFlashDir = 1;
                        this.fFlashGrade = fMinFlic;
                    }
                }
                // Colour, shader and grade are written again every tick, so the pulse comes back
                // even if something else cleared the effect in between.
                this.xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
            }
        }

        /// <summary>
        /// The base handling runs first, then each instruction ID is mapped to an action on this
        /// copy.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Client release
            if (byInstructionID == 1)
            {
                // Only remote copies release here; the owner or server has already released
                if (!this.bLocalOrServer)
                {
                    this.Release();
                }
            }
            else if (byInstructionID == 2)
            {
                // Update
                if (!this.bLocalOrServer)
                {
                    // The level arrives as a float and is truncated to int. Passing false keeps
                    // the remote copy from sending the level change back out.
                    this.EnterNewLevel((int)afParams[0], false);
                }
            }
            else if (byInstructionID == 3)
            {
                // Marks the copy as cast so that a later Release on it returns early.
                bCasted = true;
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        /// <summary>
        /// The colour and shader are reset only while the owner still wears cFlashCol.
        /// OnAnimationCallback sets White at level 2 or higher, and in that case this block is
        /// skipped.
        /// </summary>
        public override void Detach()
        {
            base.Detach();

            // ClearEffect from owner, there might be some left from Charge2
            if (this.xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        /// <summary>
        /// The start animation is 520 plus the facing direction, played at speed 1 + (1 -
        /// modifier). A modifier of 0.8 gives 1.2, so a lower modifier both speeds up this
        /// animation and shortens each level's span.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1.0f + (1.0f - fChargeSpeedModifier));

            // Creates the orbiting balls, attached to the owner's transform one unit above it.
            // EnterNewLevel switches the animation of this effect.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Earth, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1.0f;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        /// <summary>
        /// Remote copies reach this method through instruction 1, while the local or server copy
        /// calls it directly.
        /// </summary>
        public override void Release()
        {
            if (this.bCasted)
            {
                // ignore this event, because it's too late to abort, the host has cast the spell already
                return;
            }
            base.Release();

            // Instruction 1 tells the other copies to release as well. The cast animation, 532
            // plus the facing direction, is then scaled by the owner's cast speed factor.
            SendClientInstruction(1);

            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fCastSPDFactor);
            
            Abort();
        }

        /// <summary>
        /// Only charges of level 2 or higher flash the owner and spawn the back and front earth
        /// cast effects at the owner's position, raised by the owner's virtual height. A level-1
        /// cast gets neither.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (this.iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Earth_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Earth_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            // This call runs on every role, but Client roles stop right after it. Spawning the
            // projectile and deducting EP happen only on other roles.
            Program.game._Player_MagicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                CleanUp();
                return;
            }

            float fSPDFactor = xOwnerView.xEntity.xBaseStats.fCastSPDFactor;
            // Speed is 1.2 plus a bonus by level: 1.5 at level 2, 1.7 at level 3 and 1.9 at level
            // 4. Levels 1 and 5 keep 1.2.
            float fVelocity = 1.2f;

            switch (this.iChargeLevel)
            {
                case 2:
                    fVelocity += 0.3f;
                    break;
                case 3:
                    fVelocity += 0.5f;
                    break;
                case 4:
                    fVelocity += 0.7f;
                    break;
            }

            // The spawn point is 12 units ahead in the facing direction. The later += v2Offset
            // shifts the instance's position by the same offset once more.
            Vector2 v2Offset = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection) * 12f;
            _Spells_InsectSwarmInstance xSpell =
                Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Earth_InsectSwarm,
                xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2Offset, true, new float[] { xOwnerView.xEntity.xRenderComponent.fVirtualHeight, iChargeLevel, fVelocity, iSpellLevel }) as _Spells_InsectSwarmInstance;

            // MATK grows by 10% per spell level, since 0.025 times 4 is 0.1, truncated to int. For
            // example, MATK 100 at spell level 3 gives 130, and a level-4 charge then multiplies
            // that by 1.5 to 195.
            xSpell.iOwnerMATK = xOwnerView.xEntity.xBaseStats.iMATK + (int)(xOwnerView.xEntity.xBaseStats.iMATK * (float)iSpellLevel * 0.025f * 4);
            xSpell.iSpellLvl = this.iSpellLevel;
            xSpell.iPowerLevel = this.iChargeLevel;

            if (this.iChargeLevel == 4)
                xSpell.iOwnerMATK = (int)(xSpell.iOwnerMATK * 1.5f);

            xSpell.xSpellOwner = xOwnerView.xEntity;
            xSpell.fVelocity = fVelocity;
            xSpell.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            xSpell.fCSPDFactor = fSPDFactor;
            xSpell.SetInfo();
            xSpell.xTransform.v2Pos += v2Offset;

            Program.game.xSoundSystem.PlayCue("insects_bzz", xSpell.xTransform);

            // warning: temporary crit change modifier is added before spawning
            // could provoke errors when player is hit before the entity is constructed
            xSpell.fCritMultiplier = xOwnerView.xEntity.xBaseStats.fSpellTemporaryCritChanceBonusModifier;
            xSpell.iCritBonusFlat = xOwnerView.xEntity.xBaseStats.iSpellTemporaryCritChanceBonus;

            // reset temporary crit modifiers
            xOwnerView.xEntity.xBaseStats.fSpellTemporaryCritChanceBonusModifier = 1.0f;
            xOwnerView.xEntity.xBaseStats.iSpellTemporaryCritChanceBonus = 0;

            // add the fired projectile to be checked for collision
            Program.game.xCollisionMaster.RegisterGhostCollider(xSpell.xCollisionComponent.xMovementCollider);
            // The collider takes the owner's current collider layer, plus the static outline
            // special layer.
            xSpell.xCollisionComponent.xMovementCollider.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            xSpell.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            xSpell.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;

            xSpell.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            xSpell.xRenderComponent.bReSortHeight = true;

            // Deducts the cost of the reached level. Level 1 pays EPL1, level 4 pays EPL4 and
            // level 5 pays 0.
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[this.iChargeLevel - 1]);

            // bCasted and instruction 3 make this copy and the remote copies ignore any Release
            // that arrives after the cast.
            this.bCasted = true;

            SendClientInstruction(3);

            CleanUp();
        }
    }
}
