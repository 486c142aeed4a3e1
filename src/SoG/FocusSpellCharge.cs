/*
 * Runs the Focus channel: while the owner channels, Update counts frames, steps a ground sigil
 * through four animation stages at thirds of the full-channel time, and regenerates EP every frame
 * at a boosted rate. At exactly the full-channel frame the sigil is stored on the owner entity as
 * xFullFocusGroundEffect, which switches EP regen to the full-channel multiplier. Enter creates
 * the sigil, the looping sound and the attached power-ball effect. Release tells remote copies
 * with instruction 1 and calls Abort, which stops the sound and fades the sigil unless it became
 * the entity's ground effect.
 */
namespace SoG
{
  public class FocusSpellCharge : SpellCharge
  {
    /// <summary>
    /// Flash strength read while casting; Update lowers it by 0.05 per frame, so a grade of 1 fades
    /// out over about 20 frames.
    /// </summary>
    public float fFlashGrade = 0;
    public int iFlashDir = 1;
    /// <summary>
    /// Frames spent channelling; drives the sigil stages, the full-channel moment and the particle
    /// rate.
    /// </summary>
    public int iCounter = 0;
    /// <summary>
    /// Detach compares the owner's colour against this to decide whether to reset it.
    /// </summary>
    public Microsoft.Xna.Framework.Color cFlashCol = Microsoft.Xna.Framework.Color.PaleGoldenrod;
    public SortedAnimated xFullFocusSigil;
    public int iNetworkCounter = 0;
    public SoundSystem.CueWrapper cueLoopingSound = null;
    /// <summary>
    /// Latch so the max-EP flash plays only once per channel; Enter seeds it so starting at full EP
    /// gives no flash.
    /// </summary>
    public bool bFullEP = false;
    public FocusSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
    {
      liSPCosts = new System.Collections.Generic.List<int>() { 0, 0, 0, 0, 0 };
      enBaseSpell = SpellCodex.SpellTypes._Magic_Support_Focus;

      this.iMaxChargeLevel = iMaxChargeLevel;
      bIsMagicSpell = true;

      // The owner cannot turn while channelling Focus.
      bChangeDirectionAllowed = false;

      OnConstructed();
    }

    public override void EnterNewLevel(int iLevel, bool bSend)
    {
      base.EnterNewLevel(iLevel, bSend);
    }

    public override void RequestFromClient(byte byInstructionID, params float[] afParams)
    {
    
    }

    public override void Update()
    {
      base.Update();

      // Once casting has begun, only the flash fade runs; counting, particles and EP regen stop.
      if(bInCast)
      {
        if(fFlashGrade > 0)
        {
          fFlashGrade -= 0.05f;
          xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
          xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
          // The effect is cleared on the frame the grade reaches zero or below, ending the white
          // flash.
          if (fFlashGrade <= 0)
            xOwnerView.xEntity.xRenderComponent.ClearEffect();
        }
        return;
      }
      iCounter++;
      // Seconds are turned into frames and truncated to a whole number, so the equality check
      // below can match iCounter; 1.5 seconds gives 90 frames.
      float fFullChargeThreshold = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusFullChannelTimeInSeconds) * 60);

      if (xOwnerView.xEntity.xFullFocusGroundEffect == null)
      {
        // With a 90-frame threshold, frame 30 gives about 0.333, just past 0.33, moving the sigil
        // from animation 0 to 1; frames 60 and 90 reach the next stages.
        float fFullGrade = iCounter / fFullChargeThreshold;

        // Each stage also requires the previous animation, so the sigil advances 0, 1, 2, 3 in
        // order and at most one step per frame.
        if (fFullGrade > 0.33f && xFullFocusSigil.xRenderComponent.AsAnimated().iActiveAnimation == 0)
        {
          xFullFocusSigil.xRenderComponent.AsAnimated().SwitchAnimation(1);
          // Meter sounds play only for the local player.
          if (xOwnerView == CAS.LocalPlayer)
            Program.game.xSoundSystem.PlayCue("FocusMeterFillB", xOwnerView.xEntity.xTransform);
        }
        else if (fFullGrade > 0.66f && xFullFocusSigil.xRenderComponent.AsAnimated().iActiveAnimation == 1)
        {
          xFullFocusSigil.xRenderComponent.AsAnimated().SwitchAnimation(2);
          if (xOwnerView == CAS.LocalPlayer)
            Program.game.xSoundSystem.PlayCue("FocusMeterFillC", xOwnerView.xEntity.xTransform);
        }
        else if (fFullGrade >= 1f && xFullFocusSigil.xRenderComponent.AsAnimated().iActiveAnimation == 2)
        {
          xFullFocusSigil.xRenderComponent.AsAnimated().SwitchAnimation(3);
          if (xOwnerView == CAS.LocalPlayer)
            Program.game.xSoundSystem.PlayCue("FocusMeterFillD", xOwnerView.xEntity.xTransform);
        }

        // On exactly the threshold frame the sigil gets a ghost-image burst and becomes the
        // entity's ground effect, which stops this whole block on later frames.
        if (iCounter == fFullChargeThreshold)
        {
          IEffect ga = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
            xFullFocusSigil.xRenderComponent.xTransform.v2Pos,
            xFullFocusSigil.xRenderComponent, 0.5f * 0.06f, 0.7f, 0.05f));
          xOwnerView.xEntity.xFullFocusGroundEffect = xFullFocusSigil;
          Program.game.xSoundSystem.PlayCue("PlaceEmblems_Single", xOwnerView.xEntity.xTransform);
        }
      }

      if (xOwnerView.xEntity.xFullFocusGroundEffect == null)
      {
        // One particle every 8 frames, placed up to 10 units from the owner in a random direction
        // and drawn at the owner's virtual height.
        if (iCounter % 8 == 0)
        {
          IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 10,
                                    Utility.RandomizeAnEnumFromSelected<SortedAnimated.SortedAnimatedEffects>(CAS.RandomInVisual, new SortedAnimated.SortedAnimatedEffects[3]
                                    {
                                      SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Small,
                                      SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Medium,
                                      SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Large
                                    }),
                                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                                  );
          ef.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
        }
      }
      else
      {
        if (iCounter % 8 == 0)
        {
          IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 10,
                              Utility.RandomizeAnEnumFromSelected<SortedAnimated.SortedAnimatedEffects>(CAS.RandomInVisual, new SortedAnimated.SortedAnimatedEffects[3]
                              {
                                      SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Small,
                                      SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Medium,
                                      SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Large
                              }),
                              RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                            );
          ef.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
        }
      }

      // Full-channel multiplier once the sigil has been placed on the entity, otherwise 1.
      float fProgress = xOwnerView.xEntity.xFullFocusGroundEffect != null ? SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusEPRegMultiplierAtFullChannel) : 1f;
      // Base recovery rate scaled by the percentage bonus; a 20 percent bonus gives 1.2 times the
      // base rate.
      float fOriginalRate = xOwnerView.xEntity.xBaseStats.fEPRecoveryRate * ((100 + xOwnerView.xEntity.xBaseStats.iEPRegenMultiplierInPCT) / 100f);
      // Adds a level-based factor; if the base multiplier were 1 and the per-level step 0.5, level
      // 2 would give 2, doubled again by any full-channel multiplier.
      fProgress *= SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusBaseEPRegMultiplier) + (iSpellLevel * SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusEPRegMultiplierPerLevel));
      xOwnerView.xEntity.xBaseStats.RegenerateEP(fOriginalRate * fProgress);

      // Flashes the owner the first frame EP reaches its maximum.
      if (bFullEP == false && xOwnerView.xEntity.xBaseStats.iEP == xOwnerView.xEntity.xBaseStats.iMaxEP)
      {
        xOwnerView.xEntity.SetWhateverFlash(10, 5);
        bFullEP = true;
      }
    }

    public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {
      base.InstructionsFromServer(byInstructionID, afParams);

      switch (byInstructionID)
      {
        case 1:
          // Only remote copies release on instruction 1, which Release itself sends.
          if (bLocalOrServer == false)
            Release();
          break;
        case 2: //enter new level
          // Level comes from afParams[0]; passing false keeps the remote copy from sending the
          // change on again.
          if (bLocalOrServer == false)
            EnterNewLevel((int)afParams[0], false);
          break;
      }
    }

    public override void Abort()
    {
      base.Abort();
      // Nulling the cue lets a later Enter start a new loop.
      if(cueLoopingSound != null)
      {
        cueLoopingSound.Stop();
        cueLoopingSound = null;
      }
      // A sigil that became the entity's ground effect stays; any other sigil is faded out and
      // handed to a watcher.
      if(xFullFocusSigil != xOwnerView.xEntity.xFullFocusGroundEffect)
      {
        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xFullFocusSigil.xRenderComponent, 20, xFullFocusSigil, 1f, 0f), true);
      }
    }

    public override void Detach()
    {
      base.Detach();
      // Only resets the owner when its colour is still the flash colour, leaving other colours
      // alone.
      if(xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
      {
        xOwnerView.xEntity.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.White;
        xOwnerView.xEntity.xRenderComponent.ClearEffect();
      }
    }

    public override void Enter(PlayerView xOwnerView)
    {
      // The loop starts only if none is already playing.
      if (cueLoopingSound == null)
        cueLoopingSound = Program.game.xSoundSystem.PlayCue("FocusLoop", xOwnerView.xEntity.xTransform);
      xOwnerView.xEntity.iAttackCooldown = SpellVariable.GetInt(SpellVariable.Handle.Misc_AttackCooldownOnCancelExploitInFrames);

      if (xOwnerView == CAS.LocalPlayer && xOwnerView.xEntity.xFullFocusGroundEffect == null)
        Program.game.xSoundSystem.PlayCue("FocusMeterFillA", xOwnerView.xEntity.xTransform);

      // A new sigil is made on each Enter and shares the owner's transform so it follows the
      // owner.
      xFullFocusSigil = Program.game._EffectMaster_AddEffect(new SortedAnimated(Microsoft.Xna.Framework.Vector2.Zero,
        SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusGroundEffect, RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
      xFullFocusSigil.xTransform = xFullFocusSigil.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
      // If the entity already has a ground effect, this sigil stays invisible, and Update skips
      // its stages since the ground effect is set.
      if (xOwnerView.xEntity.xFullFocusGroundEffect != null)
        xFullFocusSigil.xRenderComponent.fAlpha = 0;

      base.Enter(xOwnerView);

      // Read after base.Enter, so a channel started at full EP does not trigger the flash.
      bFullEP = xOwnerView.xEntity.xBaseStats.iEP == xOwnerView.xEntity.xBaseStats.iMaxEP;

      // Channel animation is 700 plus facing; playback speed is 1 plus (1 minus the charge-speed
      // modifier), so a modifier of 0.8 plays at 1.2.
      xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(700 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));
      this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Microsoft.Xna.Framework.Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air, RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

      this.xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;

      // One unit above the owner so the balls draw over it; adding it to lxAttachedEffects ties it
      // to this charge.
      this.xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
      this.lxAttachedEffects.Add(xefPowerBalls);
    }

    public override void Release()
    {
      // Once bCasted is set, further calls do nothing, so a release is never sent twice.
      if (bCasted == true)
        return;

      base.Release();

      SendClientInstruction(1);
      // Release animation is 708 plus facing; the owner may then cancel into attacks or spells.
      xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(708 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
      xOwnerView.xEntity.bAttackCancelable = true;
      xOwnerView.xEntity.bSpellCancelable = true;
      // Abort stops the loop sound and fades the sigil if it was not placed.
      this.Abort();
    }

    public override void OnAnimationCallback(AnimationInstruction xIns)
    {
    }

    public override void ExecuteSpellCallback()
    {
      // Same rule as Abort: only a sigil that was not placed on the entity is faded out.
      if (xFullFocusSigil != xOwnerView.xEntity.xFullFocusGroundEffect)
      {
        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xFullFocusSigil.xRenderComponent, 20, xFullFocusSigil, 1f, 0f), true);
      }
    }
  }
}
