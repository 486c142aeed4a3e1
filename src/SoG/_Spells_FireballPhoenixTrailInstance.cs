/*
 * Moves a fire trail along its direction and drives its life from a frame timer: it stays
 * invisible until iActivateAt, set in Init to 7 plus 4 per tier, then registers its attack phases
 * and fades in. At frame 44 it switches to its ending animation, at 48 its attack phases are
 * unregistered, and at 60 (40 at power level 5) it is destroyed. When the parent fireball is
 * destroyed the timer jumps forward and clients are told with instruction 2. Update runs the
 * authoritative copy and ClientUpdate the mirror; instruction 0 marks a hit, 1 destroys and 2
 * applies the jump.
 */
namespace SoG
{
  public class _Spells_FireballPhoenixTrailInstance : ISpellInstance
  {
    public Microsoft.Xna.Framework.Vector2 v2Direction = Microsoft.Xna.Framework.Vector2.Zero;
    private float fMaximumAllowedLocalDistance = 10f;

    public AttackPhase xAttackPhaseEnemy;
    public AttackPhase xAttackPhaseEnvironment;

    public _Spells_FireballInstance xParentBall;

    public float fVelocity = 3f;

    public int iExistTimer = 0;
    /// <summary>
    /// Init replaces this default.
    /// </summary>
    public int iActivateAt = 4;

    private bool bServerReportHit = false;

    public override void Init(InMessage msg, params float[] p_afInitFloats)
    {
      // Init floats: [0] speed, [1] virtual height, [3] tier.
      fVelocity = p_afInitFloats[0];

      _ = Program.GetTheGame().xSoundSystem.PlayCue("Fireball", (IEntity)(object)this, false, false);

      xRenderComponent.fVirtualHeight = p_afInitFloats[1];

      int iTier = (int)p_afInitFloats[3];
      int iSide = 4;
      // Tier 0 activates at frame 7, tier 1 at 11, tier 2 at 15.
      int iTarget = 7 + iTier * iSide;

      iActivateAt = iTarget;

      xRenderComponent.fAlpha = 0;
      // Tier 0 draws at 1.5 scale, tier 1 at 1.0, tier 2 at 0.5.
      xRenderComponent.fScale = 1.5f - 0.5f * iTier;
    }

    public override void Update()
    {
      xTransform.v2Pos += (v2Direction * fVelocity);
      // The server position mirrors the local one on the authoritative copy.
      xTransform.v2ServerPos = xTransform.v2Pos;

      iExistTimer++;

      if(iExistTimer == iActivateAt)
      {
        if(xAttackPhaseEnemy != null)
          xAttackPhaseEnemy.RegisterCurrent();
        if (xAttackPhaseEnvironment != null)
          xAttackPhaseEnvironment.RegisterCurrent();

        // Fades in only while still invisible, so an earlier fade-in is not repeated.
        if (xRenderComponent.fAlpha == 0)
          Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xRenderComponent, 10, 1f, 0f, 0), false);
      }

      if (xParentBall != null && xParentBall.bToBeDestroyed == true)
      {
        // The jump skips the activation frame, so a trail not yet activated starts its fade-in here.
        if (iExistTimer < iActivateAt && xRenderComponent.fAlpha == 0)
          Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xRenderComponent, 10, 1f, 0f, 0), false);
        // Leaves iActivateAt frames until frame 44; with activation at 7, a timer of 10 jumps to
        // 37.
        iExistTimer = System.Math.Max(iExistTimer, 44 - iActivateAt);
        SendClientInstruction(2);

        // Registers phases the jump may have skipped, so the trail can still hit before frame 48.
        if(xAttackPhaseEnemy != null && xAttackPhaseEnemy.bRegistered == false)
          xAttackPhaseEnemy.RegisterCurrent();
        if (xAttackPhaseEnvironment != null && xAttackPhaseEnvironment.bRegistered == false)
          xAttackPhaseEnvironment.RegisterCurrent();

        // Clearing the parent makes this jump happen only once.
        xParentBall = null;
      }

      if(iExistTimer >= 44)
      {
        // Animations 0 to 11 map to their ending versions 20 to 31.
        if(Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 0, 11))
        {
          xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 20), Animation.CancelOptions.IgnoreIfPlaying);
        }
      }
      if(iExistTimer == 48)
      {
        xAttackPhaseEnemy.UnregisterCurrent();
        xAttackPhaseEnvironment.UnregisterCurrent();
      }

      // At power level 5 the trail is destroyed at 40, before the frame-48 unregister; OnDestroy
      // unregisters the phases instead.
      if(iExistTimer >= 60 || (iPowerLevel == 5 && iExistTimer >= 40))
      {
        bToBeDestroyed = true;
        SendClientInstruction(1);
      }

      if (iExistTimer % 3 == 0 && iExistTimer < 48)
      {
        Microsoft.Xna.Framework.Vector2 v2 = xTransform.v2Pos + 3f * Utility.RandomizeVector2Direction(CAS.RandomInVisual) - (v2Direction * 10f);
        if (v2Direction.Y != 1)
          v2.Y -= 8;
        if (v2Direction.Y == 0)
          v2.Y -= 2;
      }
    }

    public override void ClientUpdate()
    {
      // Clients move along the current animation's facing rather than v2Direction.
      xTransform.v2Pos += Utility.AnimationDirectionToVector2(xRenderComponent.GetCurrentAnimation().byAnimationDirection) * fVelocity;
      xTransform.v2ServerPos += Utility.AnimationDirectionToVector2(xRenderComponent.GetCurrentAnimation().byAnimationDirection) * fVelocity;

      iExistTimer++;

      if (iExistTimer == iActivateAt)
      {
        Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xRenderComponent, 10, 1f, 0f, 0), false);
      }

      if (iExistTimer % 3 == 0 && iExistTimer < 48)
      {
        Microsoft.Xna.Framework.Vector2 v2 = xTransform.v2Pos + 3f * Utility.RandomizeVector2Direction(CAS.RandomInVisual) - (v2Direction * 10f);
        if (v2Direction.Y != 1)
          v2.Y -= 8;
        if (v2Direction.Y == 0)
          v2.Y -= 2;
      }
    }

    public override void UpdatePosition()
    {

    }

    public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
    {
      // Power level 5 passes through every hit; level 4 also passes through environment or hits
      // without stats.
      if (iPowerLevel == 5)
        return;
      if(xBaseStats == null || xBaseStats.xOwner.enEntityType == IEntity.EntityType.DynamicEnvironment)
      {
        if (iPowerLevel >= 4)
          return;
      }

      // Destroys the trail, spawns the impact here and sends instruction 0 so clients show it too.
      bToBeDestroyed = true;
      SortedAnimated s = new SortedAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballImpact,
        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
      s.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 10;

      Program.GetTheGame()._EffectMaster_AddEffect(s);

      SendClientInstruction(0);
    }

    public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {
      switch(byInstructionID)
      {
        case 0:
          // Makes OnDestroy on this copy spawn the impact effect.
          bDidHitMonster = true;
          bToBeDestroyed = true;
          break;
        case 1:
          bToBeDestroyed = true;
          break;
        case 2:
          {
            // Same forward jump the authoritative copy applies when its parent fireball is
            // destroyed.
            iExistTimer = System.Math.Max(iExistTimer, 44 - iActivateAt);
            if (xRenderComponent.fAlpha == 0)
              Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xRenderComponent, 10, 1f, 0f, 0), false);
            break;
          }
        default:
          break;
      }
    }

    public override void OnDestroy()
    {
      xAttackPhaseEnemy.UnregisterCurrent();
      xAttackPhaseEnvironment.UnregisterCurrent();

      // Only copies that got instruction 0 spawn the impact here; the authoritative copy already
      // spawned it in OnAttackHit.
      if (bDidHitMonster == true)
      {
        SortedAnimated s = new SortedAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballImpact,
        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
        s.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 10;
        _ = Program.GetTheGame()._EffectMaster_AddEffect(s);
      }
      base.OnDestroy();
    }
  }
}
