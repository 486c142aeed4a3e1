/*
 * Runs the charge phase of the wind slice spell, from the first button press to the cast. Enter
 * starts the owner's charge animation, the power-ball effect and, for the local player only, a
 * rotating arrow. Each Update spins the arrows while the button is held and raises the charge
 * level when enough time has passed and the owner has enough EP. From level 3 upward it also
 * pulses a flash tint. EnterNewLevel swaps visuals for each level. Release plays the slice visuals
 * and animation and aborts the charge. ExecuteSpellCallback, on any role except client, spawns
 * damaging instances in opposite pairs and deducts EP. Clients follow the server through
 * InstructionsFromServer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Watchers;

namespace SoG;

public class WindSliceSpellCharge : SpellCharge
{
    /// <summary>
    /// Direction of the flash pulse: 1 while the grade rises, -1 while it falls.
    /// </summary>
    public int iFlashDir = 1;

    /// <summary>
    /// Current white-flash strength, written into the shader's "WhiteGrade" parameter.
    /// </summary>
    public float fFlashGrade;

    /// <summary>
    /// Tint applied while pulsing. Detach compares against it to decide whether to reset the
    /// owner's colour.
    /// </summary>
    public Color cFlashCol = Color.PaleGoldenrod;

    /// <summary>
    /// Angle of the primary slice axis in radians. Slices fire both along it and opposite to it.
    /// </summary>
    public float fRotation;

    private float fRotationSpeed = 0.01f;

    /// <summary>
    /// Arrow indicator for the primary axis; exists only for the local player.
    /// </summary>
    public SortedAnimated xFirstSlice;

    /// <summary>
    /// Arrow for the secondary axis; created at level 3 and only for the local player.
    /// </summary>
    public SortedAnimated xSecondSlice;

    public WindSliceSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
        : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
    {
        // Cost for each charge level, indexed by level minus one. Update checks
        // liSPCosts[iChargeLevel] before stepping up, which is the cost of the next level. At
        // level 1, reaching level 2 needs at least 30 EP.
        liSPCosts = new List<int> { 25, 30, 35, 45, 50 };
        enBaseSpell = SpellCodex.SpellTypes._Magic_Wind_WindSlice;
        this.iMaxChargeLevel = iMaxChargeLevel;
        bIsMagicSpell = true;
        // Overrides the field initialiser, so every charge rotates 0.08 radians per frame.
        fRotationSpeed = 0.08f;
        // Random start in [0, π). Because slices go both ways along the axis, a half-turn already
        // covers every possible line.
        fRotation = (float)CAS.RandomInLogic.NextDouble() * (float)Math.PI;
        OnConstructed();
    }

    public override void EnterNewLevel(int iLevel, bool bSend)
    {
        if (iLevel == 2)
        {
            // Only the local or server copy restarts the owner's charge animation, and only when
            // its current move may be cancelled.
            if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
            // Slows the owner's animation on reaching level 2. Update then raises it by 0.005 per
            // frame up to 1.1, which takes 80 frames from 0.7.
            xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
            // Copies the elapsed ticks across the animation switch, so the power balls continue
            // from the same point instead of jumping.
            float fPassedTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
            (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fPassedTicks;
        }
        else if (iLevel == 3)
        {
            if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
            // The second arrow is created once and only for the local player. Update overwrites
            // its starting angle with GetSecondaryRotation each frame.
            if (xSecondSlice == null && xOwnerView == Program.game.xLocalPlayer)
            {
                xSecondSlice = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_TargetArrow));
                xSecondSlice.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xSecondSlice.xRenderComponent.fRotation = fRotation + (float)Math.PI / 2f;
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xSecondSlice.xRenderComponent, 10, 1f, 0f, 0), true);
            }
            float fPassedTicks2 = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
            (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fPassedTicks2;
            GlowParameters glowParameters = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 1, 1f, 0.5f, 0.25f);
            glowParameters.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
            // Each level from 3 up builds a stronger glow; later levels pass larger numbers into
            // the same parameter slots.
            xGlowPartial = new GlowPartial(5, Color.Yellow, glowParameters);
            xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
        }
        else if (iLevel == 4)
        {
            if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
            GlowParameters glowParameters2 = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 2, 1f, 0.5f, 0.25f);
            glowParameters2.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
            xGlowPartial = new GlowPartial(5, Color.Yellow, glowParameters2);
            xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            float fPassedTicks3 = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
            (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fPassedTicks3;
            // Level 4 adds an aura that follows the owner's transform, drawn one height unit above
            // the owner. It is kept in lxAttachedEffects with the power balls.
            SortedAnimated sortedAnimated = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Air));
            sortedAnimated.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            sortedAnimated.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            lxAttachedEffects.Add(sortedAnimated);
        }
        else if (iLevel == 5)
        {
            GlowParameters glowParameters3 = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 3, 1f, 0.5f, 0.25f);
            glowParameters3.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
            xGlowPartial = new GlowPartial(5, Color.Yellow, glowParameters3);
            xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
        }
        // Runs after this level's visuals are set up, passing the caller's bSend through.
        base.EnterNewLevel(iLevel, bSend);
    }

    public float GetSecondaryRotation()
    {
        // Mirrors the primary angle around π/4: 0 gives π/4, and π/4 gives 0. As fRotation grows,
        // the secondary arrow turns the opposite way.
        return (0f - fRotation) * 1f + (float)Math.PI / 4f;
    }

    public override void Update()
    {
        base.Update();
        // After the cast, only the flash fades, by 0.05 per frame; from 0.2 that takes about four
        // frames. The effect is cleared once the grade reaches zero. Charging and level-ups stop
        // here.
        if (bInCast)
        {
            if (fFlashGrade > 0f)
            {
                fFlashGrade -= 0.05f;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                if (fFlashGrade <= 0f)
                {
                    xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }
            }
            return;
        }
        // Arrows spin only while the button is held, so releasing freezes the angle that the
        // slices will use.
        if (!bButtonReleased)
        {
            fRotation += fRotationSpeed;
            if (xFirstSlice != null)
            {
                xFirstSlice.xRenderComponent.fRotation = fRotation;
            }
            if (xSecondSlice != null)
            {
                xSecondSlice.xRenderComponent.fRotation = GetSecondaryRotation();
            }
        }
        // Levels up when the counter exceeds 25 scaled by the speed modifier (20 at a modifier of
        // 0.8). The level must be below the cap, this must be the local or server copy, and the
        // owner must hold EP for the next level's cost. The counter then restarts for the next
        // level.
        if (iCounter > 25f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
        {
            iChargeLevel++;
            iCounter = 0;
            EnterNewLevel(iChargeLevel, bSend: true);
        }
        if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
        {
            xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
        }
        // From level 3 the grade bounces between 0.05 and a level-dependent peak. Level 3 peaks at
        // 0.2 in steps of 0.01, about 15 frames each way. Level 4 peaks at 0.3 in steps of 0.015.
        // Level 5 peaks at 0.4 in steps of 0.02.
        if (iChargeLevel >= 3)
        {
            float fMaxGrade = 0.2f;
            float fMinGrade = 0.05f;
            float fGradeStep = 0.01f;
            if (iChargeLevel == 4)
            {
                fMaxGrade = 0.3f;
                fGradeStep = 0.015f;
            }
            else if (iChargeLevel == 5)
            {
                fMaxGrade = 0.4f;
                fGradeStep = 0.02f;
            }
            if (iFlashDir == 1)
            {
                fFlashGrade += fGradeStep;
                if (fFlashGrade > fMaxGrade)
                {
                    iFlashDir = -1;
                    fFlashGrade = fMaxGrade;
                }
            }
            else
            {
                fFlashGrade -= fGradeStep;
                if (fFlashGrade < fMinGrade)
                {
                    iFlashDir = 1;
                    fFlashGrade = fMinGrade;
                }
            }
            // Sets the tint that Detach later looks for when resetting the owner.
            xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
            xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
            xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
        }
    }

    public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {
        base.InstructionsFromServer(byInstructionID, afParams);
        // Instruction 1 mirrors the server's release on remote copies only, because the local or
        // server copy already released itself.
        if (byInstructionID == 1)
        {
            if (!bLocalOrServer)
            {
                Release();
            }
        }
        else if (byInstructionID == 2 && !bLocalOrServer)
        {
            // Instruction 2 carries the new level as its first float. It is applied with bSend
            // false, unlike the level-up in Update, which passes true.
            EnterNewLevel((int)afParams[0], bSend: false);
        }
    }

    public override void Abort()
    {
        base.Abort();
        // Switches each arrow to its animation 1 and drops the reference. The null checks in Enter
        // and at level 3 can then create fresh arrows.
        if (xFirstSlice != null)
        {
            xFirstSlice.xRenderComponent.AsAnimated().SwitchAnimation(1);
            xFirstSlice = null;
        }
        if (xSecondSlice != null)
        {
            xSecondSlice.xRenderComponent.AsAnimated().SwitchAnimation(1);
            xSecondSlice = null;
        }
    }

    public override void Detach()
    {
        base.Detach();
        // Resets only if the pulse's tint is still in place. If OnAnimationCallback already set
        // White, nothing is cleared here.
        if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
        {
            xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
            xOwnerView.xEntity.xRenderComponent.ClearEffect();
        }
    }

    public override void Enter(PlayerView xOwnerView)
    {
        base.Enter(xOwnerView);
        if (xFirstSlice == null && xOwnerView == Program.game.xLocalPlayer)
        {
            xFirstSlice = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_TargetArrow));
            xFirstSlice.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xFirstSlice.xRenderComponent, 10, 1f, 0f, 0), true);
        }
        // Animation speed grows as the modifier shrinks: a modifier of 0.8 plays at 1.2.
        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));
        xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air));
        xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
        xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
        lxAttachedEffects.Add(xefPowerBalls);
    }

    public override void Release()
    {
        // The bCasted guard makes a second Release do nothing once ExecuteSpellCallback has run.
        // The steps are base release, notify clients, slice visuals, cast animation, then Abort to
        // drop the arrows.
        if (!bCasted)
        {
            base.Release();
            SendClientInstruction(1);
            SliceEffects();
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            Abort();
        }
    }

    public override void OnAnimationCallback(AnimationInstruction xIns)
    {
        // Level 1 casts get no flash or cast effects. The effects' heights are raised by the
        // owner's height so they line up with it.
        if (iChargeLevel >= 2)
        {
            xOwnerView.xEntity.SetWhateverFlash(10, 5);
            xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Air_Back)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Air_Front)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
        }
    }

    public void SliceEffects()
    {
        // Puts one slash 15 units out along the axis and one along the opposite direction, each
        // turned to face the other, raised 7 units and drawn 20 height units above the owner.
        Vector2 v2Dir = Utility.RadiansToVector2(fRotation);
        Vector2 v2Offset = new Vector2(0f, -7f);
        SortedAnimated sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + v2Dir * 15f + v2Offset, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_SlashCastLv1));
        sortedAnimated.xRenderComponent.fRotation = fRotation + (float)Math.PI;
        sortedAnimated.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 20f;
        v2Dir *= -1f;
        sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + v2Dir * 15f + v2Offset, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_SlashCastLv1));
        sortedAnimated.xRenderComponent.fRotation = fRotation;
        sortedAnimated.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 20f;
        // At level 3 and above the secondary axis gets the same pair of slashes, matching the
        // extra instances in ExecuteSpellCallback.
        if (iChargeLevel >= 3)
        {
            v2Dir = Utility.RadiansToVector2(GetSecondaryRotation());
            sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + v2Dir * 15f + v2Offset, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_SlashCastLv1));
            sortedAnimated.xRenderComponent.fRotation = GetSecondaryRotation() + (float)Math.PI;
            sortedAnimated.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 20f;
            v2Dir = Utility.RadiansToVector2(GetSecondaryRotation() + (float)Math.PI);
            sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + v2Dir * 15f + v2Offset, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_SlashCastLv1));
            sortedAnimated.xRenderComponent.fRotation = GetSecondaryRotation();
            sortedAnimated.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 20f;
        }
    }

    public override void ExecuteSpellCallback()
    {
        // Clients do not spawn damaging instances; they only show the visuals from Release.
        if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
        {
            _Spells_WindSliceInstance xSliceInstance = CreateInstance(fRotation);
            _Spells_WindSliceInstance xOppositeInstance = CreateInstance(fRotation + (float)Math.PI);
            // The two halves of each pair share one hit list, so hits from either are recorded in
            // the same place.
            xSliceInstance.xAttackPhaseEnemy.lxHitEntities = xOppositeInstance.xAttackPhaseEnemy.lxHitEntities;
            if (iChargeLevel >= 3)
            {
                xSliceInstance = CreateInstance(GetSecondaryRotation());
                xOppositeInstance = CreateInstance(GetSecondaryRotation() + (float)Math.PI);
                xSliceInstance.xAttackPhaseEnemy.lxHitEntities = xOppositeInstance.xAttackPhaseEnemy.lxHitEntities;
            }
            // Charges the current level's cost, so a level-3 cast removes 35 EP, however many
            // instances were spawned.
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);
            bCasted = true;
        }
    }

    private _Spells_WindSliceInstance CreateInstance(float fRotation)
    {
        float fVelocity = 6f;
        Vector2 v2Offset = new Vector2(0f, -7f);
        // Level 2 and above move at 7 instead of 6.
        if (iChargeLevel >= 2)
        {
            fVelocity = 7f;
        }
        // The MATK multiplier is 1.2 by default, 1.45 at level 2, 2 at level 3 and 1 at level 4;
        // level 5 falls back to 1.2. Spell level then scales it: with 100 MATK, level 3 and spell
        // level 5, 200 × 1.1 = 220, plus 10, gives 230.
        int iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1.2f);
        if (iChargeLevel == 2)
        {
            iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1.45f);
        }
        else if (iChargeLevel == 3)
        {
            iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 2f);
        }
        else if (iChargeLevel == 4)
        {
            iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1f);
        }
        iDamage = (int)(iDamage * (1f + 0.02f * iSpellLevel)) + iSpellLevel * 2;
        Vector2 v2Direction = Utility.RadiansToVector2(fRotation);
        // Spawns 10 units along the direction, raised 7 units, and passes speed, height, direction
        // components, charge level and angle as spawn parameters. The same values are then set
        // again on the returned instance.
        _Spells_WindSliceInstance xInstance = Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Wind_WindSlice, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2Direction * 10f + v2Offset, true, fVelocity, xOwnerView.xEntity.xRenderComponent.fVirtualHeight, v2Direction.X, v2Direction.Y, iChargeLevel, fRotation) as _Spells_WindSliceInstance;
        xInstance.fVelocity = fVelocity;
        xInstance.v2Direction = v2Direction;
        xInstance.xRenderComponent.fRotation = fRotation + (float)Math.PI;
        xInstance.xSpellOwner = xOwnerView.xEntity;
        // Copies the owner's movement-collider layers into the hit collider, then adds enemies and
        // dynamic environment, and adds players only when PvP is enabled.
        xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
        xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
        xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
        if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
        {
            xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
        }
        // Knockback grows by 10 per level: level 3 gives 60, always pushed along the slice
        // direction.
        xInstance.xAttackPhaseEnemy.xStats.fKnockBack = 30 + iChargeLevel * 10;
        xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;
        xInstance.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Wind;
        xInstance.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
        xInstance.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = v2Direction;
        xInstance.iPowerLevel = iChargeLevel;
        // Levels 1 to 3 add a cast effect per instance, so two or four appear per cast. Levels 4
        // and 5 add none here.
        if (iChargeLevel <= 3)
        {
            SortedAnimated sortedAnimated = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_WindSlashCastEffect));
            sortedAnimated.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 15f;
        }
        xInstance.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
        return xInstance;
    }
}
