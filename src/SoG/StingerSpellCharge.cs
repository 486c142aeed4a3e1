/*
 * Runs the charge-up phase of a one-handed piercing dash skill. While the button is held, Update
 * raises the charge level over time as long as the owner has enough EP, and EnterNewLevel adds the
 * animation, glow and attached effects for each level. Enter checks and equips the weapon and
 * attaches the power-ball effect. Release plays the release animation and sends the final charge
 * level to clients. ExecuteSpellCallback then creates the dash through CommonStabFlab, sets up the
 * attack phase and deducts EP on the server or in single play. In network play the server reserves
 * a spell instance ID and sends it with the owner's attack speed, so remote clients can create a
 * matching instance rather than a temporary one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
  /// <summary>
  /// Charge level, counter, owner view and cast flags come from SpellCharge; this class adds the
  /// stinger's per-level costs, visuals and dash parameters on top of them.
  /// </summary>
  public class StingerSpellCharge : SpellCharge
  {
    public StingerSpellCharge(
      int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier,
      ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon )
      : base( iStartLevel, iMaxChargeLevel, fChargeSpeedModifier )
    {
      // Five entries indexed by charge level. Update checks liSPCosts[iChargeLevel] before
      // advancing, and ExecuteSpellCallback removes liSPCosts[iChargeLevel - 1], so going from
      // level 1 to 2 needs the EPL2 amount and a level-2 cast charges that same amount. The
      // trailing 0 is both the check for reaching level 5 and the level-5 cost.
      liSPCosts = new List<int>
        {
          SpellVariable.GetInt( SpellVariable.Handle.Spells_PiercingDash_EPL1 ),
          SpellVariable.GetInt( SpellVariable.Handle.Spells_PiercingDash_EPL2 ),
          SpellVariable.GetInt( SpellVariable.Handle.Spells_PiercingDash_EPL3 ),
          SpellVariable.GetInt( SpellVariable.Handle.Spells_PiercingDash_EPL4 ),
          0
        };
      enBaseSpell = SpellCodex.SpellTypes._Skill_OneHanded_Stinger;
      this.iMaxChargeLevel = iMaxChargeLevel;
      this.enSwitchToWeapon = enSwitchToWeapon;
      this.enTrueWeapon = enTrueWeapon;
      // Runs only after the cost list, base spell and weapon fields are assigned.
      OnConstructed();
    }// end ctor
    /// <summary>
    /// Current white-flash strength written to the WhiteGrade shader parameter; it pulses while
    /// charging at level 3 or higher and fades by 0.05 per update once the cast starts.
    /// </summary>
    public float fFlashGrade;
    /// <summary>
    /// Pulse direction: 1 while fFlashGrade rises toward the level's maximum, -1 while it falls
    /// toward 0.05.
    /// </summary>
    public int iFlashDir = 1;
    /// <summary>
    /// Colour that Update paints on the owner at level 3 or higher; Detach compares against it to
    /// decide whether to restore white.
    /// </summary>
    public Color cFlashCol = Color.LightGray;
    /// <summary>
    /// When not Null, Enter equips this item on the owner before the charge animation starts.
    /// </summary>
    public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
    protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;

    /// <summary>
    /// ID used when CommonStabFlab creates a networked dash instance; the server draws it from
    /// ISpellInstance.iIDPool, and remote clients receive it through instruction 3.
    /// </summary>
    ushort iReservedID = 40000;
    /// <summary>
    /// Attack speed factor sent by the server; remote clients use it in CommonStabFlab instead of
    /// their local copy of the owner's stats, so dash distance and timing match.
    /// </summary>
    float fClientReceivedASPDFactor = 1f;
    /// <summary>
    /// Set only by instruction 3; without it a remote client neither releases nor creates a
    /// networked instance.
    /// </summary>
    bool bReceivedReservedID = false;
    /// <summary>
    /// Adds the visuals for a newly reached level before base.EnterNewLevel runs. Each level from 2
    /// to 5 restarts the owner's held-charge animation, but only when locally controlled or on the
    /// server and the current move can be cancelled.
    /// </summary>
    public override void EnterNewLevel( int iLevel, bool bSend )
    {
      if( iLevel == 2 )
      {
        if( bLocalOrServer && xOwnerView.xEntity.bMoveCancelable )
          xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
            (ushort)( 558 + xOwnerView.xEntity.byAnimationDirection ),
            Animation.CancelOptions.IgnoreIfPlaying );

        // Starts the owner's animation at 0.7 speed; Update then adds 0.005 per tick until it
        // reaches 1.10, about 80 ticks later.
        xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

        // The power-ball animation switches to the next variant but keeps its elapsed ticks, so
        // the balls continue from the same frame instead of restarting.
        float fTime =
          ( (AnimatedRenderComponent)
            xefPowerBalls.xRenderComponent ).fPassedTicks;

        ( (AnimatedRenderComponent)
            xefPowerBalls.xRenderComponent ).SwitchAnimation(
              1, Animation.CancelOptions.IgnoreIfPlaying );

        ( (AnimatedRenderComponent)
            xefPowerBalls.xRenderComponent ).fPassedTicks
              = fTime;
      }
      else
      {
        if( iLevel == 3 )
        {
          if( bLocalOrServer && xOwnerView.xEntity.bMoveCancelable )
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
              (ushort)( 558 + xOwnerView.xEntity.byAnimationDirection ),
              Animation.CancelOptions.IgnoreIfPlaying );

          float fTime =
            ( (AnimatedRenderComponent)xefPowerBalls.xRenderComponent )
              .fPassedTicks;

          ( (AnimatedRenderComponent)xefPowerBalls.xRenderComponent )
              .SwitchAnimation( 2, Animation.CancelOptions.IgnoreIfPlaying );

          ( (AnimatedRenderComponent)xefPowerBalls.xRenderComponent )
              .fPassedTicks = fTime;

          // Levels 3, 4 and 5 each add a glow whose fourth constructor argument grows 1, 2, 3 and
          // whose extra-info values also rise, so the glow strengthens with each level.
          GlowParameters glowParameters =
            new GlowParameters( Color.White,
                                new Vector2( 1f / ( 8 * 18.75f ),
                                                  1f / ( 8 * 18.75f ) ),
                                0f, 1, new float[] { 1.0f, 0.5f, 0.25f } );

          glowParameters.SetExtraInfo( 1f, 30, 10, 0.1f, 0.5f, 130 );

          xGlowPartial = new GlowPartial( 5, Color.LightGray, glowParameters );
          xOwnerView.xEntity.AddSmallGlow( xGlowPartial );
        }
        else if( iLevel == 4 )
        {
          if( bLocalOrServer && xOwnerView.xEntity.bMoveCancelable )
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
              (ushort)( 558 + xOwnerView.xEntity.byAnimationDirection ),
              Animation.CancelOptions.IgnoreIfPlaying );

          GlowParameters glowParameters =
            new GlowParameters( Color.White,
                                new Vector2( 1f / ( 8f * 18.75f ),
                                             1f / ( 8f * 18.75f ) ),
                                0f, 2, new float[] { 1.0f, 0.5f, 0.25f } );

          glowParameters.SetExtraInfo( 1f, 30, 20, 0.2f, 0.5f, 105 );

          xGlowPartial = new GlowPartial( 5, Color.LightGray, glowParameters );
          xOwnerView.xEntity.AddSmallGlow( xGlowPartial );



          float fTime = ( (AnimatedRenderComponent)
                           xefPowerBalls.xRenderComponent ).fPassedTicks;

          ( (AnimatedRenderComponent)
                 xefPowerBalls.xRenderComponent ).SwitchAnimation(
                   3, Animation.CancelOptions.IgnoreIfPlaying );

          ( (AnimatedRenderComponent)
                xefPowerBalls.xRenderComponent ).fPassedTicks = fTime;

          // Level 4 also attaches a red buff effect that shares the owner's transform, so it
          // follows the owner, drawn one unit above the owner's virtual height, and is kept in
          // lxAttachedEffects like the power balls from Enter.
          SortedAnimated sa =

            Program.GetTheGame()._EffectMaster_AddEffect(
              new SortedAnimated(
                  Vector2.Zero,
                  SortedAnimated.SortedAnimatedEffects.
                  ChargeEffect_RedBuff_Weapon,
                  RenderMaster.SubRenderLayer.Unregistered,
                  Level.WorldRegion.NotLoaded));
          sa.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;

          sa.xRenderComponent.fVirtualHeight =
            xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
          lxAttachedEffects.Add( sa );
        }
        else if( iLevel == 5 )
        {
          if( bLocalOrServer && xOwnerView.xEntity.bMoveCancelable )
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
              (ushort)( 558 + xOwnerView.xEntity.byAnimationDirection ),
              Animation.CancelOptions.IgnoreIfPlaying );

          GlowParameters glowParameters =
            new GlowParameters( Color.White,
                                new Vector2(
                                  1f / ( 8f * 18.75f ),
                                  1f / ( 8f * 18.75f ) ),
                                0f, 3, new float[] { 1.0f, 0.5f, 0.25f } );

          glowParameters.SetExtraInfo( 1f, 30, 30, 0.3f, 0.6f, 80 );

          xGlowPartial = new GlowPartial( 5, Color.LightGray, glowParameters );
          xOwnerView.xEntity.AddSmallGlow( xGlowPartial );
        }// end if( iLevel == 5 )
      }// end if..else( iLevel == 2 )
      // Update passes true for bSend, while instruction 2 from the server passes false.
      base.EnterNewLevel( iLevel, bSend );
    }// end EnterNewLevel()
    public override void Update()
    {
      base.Update();
      // Once the cast has started the charge stops advancing; the flash only fades by 0.05 per
      // tick, so a peak of 0.2 clears after about four ticks and ClearEffect then removes the
      // shader.
      if( bInCast )
      {
        if( fFlashGrade > 0f )
        {
          fFlashGrade -= 0.05f;
          xOwnerView.xEntity.xRenderComponent.SetEffect(
            Program.GetTheGame().dsxEffects[ "FlashWhite" ], 6 );

          xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters[
              "WhiteGrade" ] = fFlashGrade;
          if( fFlashGrade <= 0f )
            xOwnerView.xEntity.xRenderComponent.ClearEffect();
        }
        return;
      }// end if already casted or in cast and exit
      // this version rapidly increases PL by time passed
      if( !this.bButtonReleased
            && this.iCounter > 15f*fChargeSpeedModifier
              && this.iChargeLevel < this.iMaxChargeLevel
                && bLocalOrServer
                  && xOwnerView.xEntity.xBaseStats.iEP >=
                    liSPCosts[ iChargeLevel ] )
      {
        // Reached only when the button is still held, iCounter has passed 15 ×
        // fChargeSpeedModifier (7.5 if Enter halved the modifier), the max level is not reached
        // and the owner has at least the next level's EP cost; the counter then restarts for the
        // following level.
        ++iChargeLevel;
        iCounter = 0;
        EnterNewLevel( iChargeLevel, true );
      }
      // The ramp stops at 1.10, so from the 0.7 set at level 2 the charge animation speeds up
      // gradually instead of jumping.
      if( iChargeLevel >= 2
            && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.10f )
      {
        xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
      }// end if time passed 

      if( iChargeLevel >= 3 )
      {
        // Pulse bounds per level: level 3 swings between 0.05 and 0.2 in 0.01 steps, level 4 up to
        // 0.3 in 0.015 steps, and level 5 up to 0.4 in 0.02 steps; crossing a bound clamps the
        // value and reverses iFlashDir.
        float fMax = 0.2f, fMin = 0.05f, fSpeed = 0.01f;
        if( iChargeLevel == 4 ) { fMax = 0.3f; fSpeed = 0.015f; }
        else if( iChargeLevel == 5 ) { fMax = 0.4f; fSpeed = 0.02f; }

        if( iFlashDir == 1 )
        {
          fFlashGrade += fSpeed;
          if( fFlashGrade > fMax )
          { iFlashDir = -1; fFlashGrade = fMax; }
        }
        else
        {
          fFlashGrade -= fSpeed;
          if( fFlashGrade < fMin ) { iFlashDir = 1; fFlashGrade = fMin; }
        }

        // Colour, shader and grade are reapplied every tick, so the owner keeps the pulsing flash
        // for as long as the charge stays at level 3 or higher.
        xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
        xOwnerView.xEntity.xRenderComponent.SetEffect(
          Program.GetTheGame().dsxEffects[ "FlashWhite" ], 6 );

        xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters[
            "WhiteGrade" ] = fFlashGrade;

      }
    }// end Update()
    /// <summary>
    /// only called on server or client, we send updates to charge level
    /// because this time client's animation actually plays and needs to
    /// be believable
    /// </summary>
    /// <param name="byInstructionID"></param>
    /// <param name="afParams"></param>
    public override void InstructionsFromServer( byte byInstructionID,
                                         params float[] afParams )
    {
      base.InstructionsFromServer( byInstructionID, afParams );
      // Each case acts only on remote clients (bLocalOrServer false), since the local owner and
      // the server already hold this state.
      switch( byInstructionID )
      {
        case 1:
          if( !bLocalOrServer )
          {
            // Instruction 1 carries the charge level that Release sent, so the client releases at
            // the same level the server used.
            iChargeLevel = (int)afParams[ 0 ];// chargelevel
            Release();
          }
          break;
        case 2:
          if( !bLocalOrServer )
            EnterNewLevel( (int)afParams[ 0 ], false );// chargelevel
          break;
        case 3:
          if( !bLocalOrServer )
          {
            // Instruction 3 comes from AfterServerCreationMessageSent; a ushort ID fits exactly in
            // a float, so the trip through afParams keeps its value.
            iReservedID = (ushort)afParams[ 0 ];
            fClientReceivedASPDFactor = afParams[ 1 ];
            bReceivedReservedID = true;
          }
          break;
      }
    }// end InstructionsFromServer()
    public override void Abort()
    {
      base.Abort();
    }// end Abort()
    public override void Detach()
    {
      base.Detach();
      // Clears the flash only if the owner's colour is still cFlashCol, so a colour set after the
      // charge, such as TrollEffect's white, is left alone.
      if( xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol )
      {
        xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
        xOwnerView.xEntity.xRenderComponent.ClearEffect();
      }
    }// end Detach()
    public override void Enter( PlayerView xOwnerView )
    {
      // On the server or in single play the charge aborts unless the buffered weapon is
      // one-handed; the nested if has no braces, so clients skip this check and follow the server.
      if(
          Program.GetTheGame().xNetworkInfo.enCurrentRole !=
            NetworkHelperInterface.NetworkRole.Client )// server or alone

        if( xOwnerView.xEquipment.xBufferWeapon == null
              || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory !=
                 WeaponInfo.WeaponCategory.OneHanded )
        {
          Abort();
          return;
        }
      Program.GetTheGame()
       .xWeaponAssetLibrary.SetPRCWeapon(
          xOwnerView.xEntity.xRenderComponent,
          xOwnerView.xEquipment.DisplayWeapon.enItemType );
      if( this.enSwitchToWeapon != ItemCodex.ItemTypes.Null )
      {
        Program.GetTheGame()._Item_Equipped(
          this.enSwitchToWeapon, xOwnerView, false );
      }

      // The buffered weapon becomes the active weapon before base.Enter runs.
      xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon;

      base.Enter( xOwnerView );

      // Animation rate is 1 + (1 − fChargeSpeedModifier), e.g. 1.25 for a modifier of 0.75; it
      // uses the modifier before the halving at the end of Enter.
      xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
        ( ushort )( 550 + xOwnerView.xEntity.byAnimationDirection ),
        Animation.CancelOptions.IgnoreIfPlaying, 1f+( 1f-fChargeSpeedModifier ) );

      // The power balls share the owner's transform and are drawn one unit above it; EnterNewLevel
      // later switches their animation variant per level.
      xefPowerBalls =

        Program.GetTheGame()._EffectMaster_AddEffect(
          new SortedAnimated(
            Vector2.Zero,
            SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon,
            RenderMaster.SubRenderLayer.Unregistered,
            Level.WorldRegion.NotLoaded));
      xefPowerBalls.xRenderComponent.xTransform =
        xOwnerView.xEntity.xTransform;

      xefPowerBalls.xRenderComponent.fVirtualHeight =
        xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
      lxAttachedEffects.Add( xefPowerBalls );

      // Halving the modifier halves the tick threshold in Update, e.g. from 15 to 7.5, and changes
      // the rate of the release animation.
      if(
          xOwnerView.xEquipment.lenActiveEquipmentEffects.Contains(
            EquipmentInfo.SpecialEffect.ChargesTwiceAsLong ) )
        fChargeSpeedModifier *= 0.5f;
    }// end Enter()
    public override void AfterServerCreationMessageSent()
    {
      // the server creates a spell and if you release the power bar
      // fast this spell instance can be deleted before the client has a chance
      // to create it and use its reserved id
      if( Program.GetTheGame().xNetworkInfo.enCurrentRole !=
            NetworkHelperInterface.NetworkRole.Client )
      {
        // Takes the next pooled ID and sends it as instruction 3 together with attack speed as a
        // factor, e.g. iAttackSPD 120 becomes 1.2.
        iReservedID = ISpellInstance.iIDPool++;
        SendClientInstruction( 3, iReservedID, xOwnerView.xEntity.xBaseStats.iAttackSPD/100f );
      }
      return;    
    }// end AfterServerCreationMessageSent()
    public override void Release()
    {
      // Returns early once the cast has started or finished, so a second release does nothing.
      if( bCasted || bInCast )
        return;

      // A remote client that never got its reserved ID cannot create the networked dash, so it
      // only fades the charge effects and stops.
      if( !bLocalOrServer && !bReceivedReservedID )
      {
        if( CAS.DebugAssert() )
          CAS.AddChatMessage( "Intercept!" );
        FadeOutBaseEffects();
        return;
      }

      base.Release();
      // Sends instruction 1 so remote clients release at this same charge level.
      SendClientInstruction( 1, iChargeLevel);
      xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
        (ushort)( 566 + xOwnerView.xEntity.byAnimationDirection ),
        Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier) );
      Abort();
      return;
    }// end Release()

    /// <summary>
    /// Client-side entry to the same dash setup the server uses in ExecuteSpellCallback.
    /// </summary>
    public void ClientStab()
    {
      CommonStabFlab();
    }
    /// <summary>
    /// Builds the dash for the current charge level: picks a base distance and travel time, scales
    /// them by attack speed, plays the sound, creates the spell instance and starts the stab
    /// animation.
    /// </summary>
    public void CommonStabFlab()
    {
      float fDistance = 2f;
      Vector2 v2TargetPosition = Vector2.Zero;

      float fAttackSpeedFactor = xOwnerView.xEntity.xBaseStats.iAttackSPD / 100f;
      if( !bLocalOrServer ) fAttackSpeedFactor = fClientReceivedASPDFactor;

      // Level 1 and any level without a case, such as 5, keep these defaults of 2 and 30.
      int iTravelTime = 30;

      switch( iChargeLevel )
      {
        case 1:
          break;
        case 2:
          fDistance = 2.5f;
          iTravelTime = 35;
          break;
        case 3:
          fDistance = 4.0f;
          iTravelTime = 35;
          break;
        case 4:
          fDistance = 8f;
          iTravelTime = 35;
          {
            // Level 4 moves a probe collider forward from the owner in 4-unit steps, at most 63
            // steps for the 250 scan range, and stops one step back from the first static spell
            // target it touches; that point becomes the dash target.
            float fScanDistance = 250f;
            Vector2 v2UnitDir =
              Utility.AnimationDirectionToVector2(
                xOwnerView.xEntity.byAnimationDirection );
            Vector2 v2Pos = xOwnerView.xEntity.xTransform.v2Pos;

            SphereCollider sc =
              new SphereCollider( 1f, v2Pos, 1f, null );
            sc.ibitLayers =
              xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            float fScanStep = 4f;
            for( int i = 0; i < fScanDistance / fScanStep; ++i )
            {
              if( Program.game.
                  _CollisionMaster_CheckVsStatic_SpellTarget(
                    sc ) )
              {
                sc.xLocalTransform.v2Pos -=
                  v2UnitDir * fScanStep;

                break;
              }

              sc.xLocalTransform.v2Pos += v2UnitDir * fScanStep;
            }

            xOwnerView.xEntity.xCollisionComponent
                  .SetPropertyInGroup(
                    CollisionComponent.ColliderGroup.Movement,
                    CollisionComponent.ColliderProperty.Ghost );

            // Only level 4 sets a target; other levels pass Vector2.Zero to SetTargetPosition.
            v2TargetPosition = sc.xLocalTransform.v2Pos;
          }
          break;
      }

      // Higher attack speed lengthens the dash and shortens its time: level 3 with factor 1.2
      // gives 4.0 × 1.2 = 4.8 distance and (int)(35 / 1.2) = 29 ticks.
      fDistance = fDistance * fAttackSpeedFactor;
      iTravelTime =(int)( iTravelTime / fAttackSpeedFactor );

      if( iChargeLevel < 3 )
      {
        Program.GetTheGame().xSoundSystem.PlayCue(
        "PiercingDash01", xOwnerView.xEntity.xTransform );
      }
      else
      {
        Program.GetTheGame().xSoundSystem.PlayCue(
        "PiercingDash02", xOwnerView.xEntity.xTransform );
      }

      _Spells_StingerInstance xSpell;

      // A real instance under iReservedID is made on the server or in single play, and on clients
      // for other players once the ID has arrived; the local player's client gets a temporary
      // instance instead.
      if( 
        CAS.NetworkRole !=

            NetworkHelperInterface.NetworkRole.Client 

        || (
             xOwnerView != CAS.LocalPlayer
            && bReceivedReservedID )
        )
      {
        xSpell =
          (_Spells_StingerInstance)
          Program.GetTheGame()
           ._EntityMaster_AddSpellInstance(
              iReservedID,
              SpellCodex.SpellTypes._Skill_OneHanded_Stinger,
          xOwnerView.xEntity, Vector2.Zero, false,
              iChargeLevel, fDistance, iTravelTime
          );
      }
      else
        xSpell =
        (_Spells_StingerInstance)
          Program.GetTheGame()._EntityMaster_AddTemporarySpellInstance(
            SpellCodex.SpellTypes._Skill_OneHanded_Stinger,
            xOwnerView.xEntity, Vector2.Zero );

      xSpell.xPlayer = xOwnerView;
      xSpell.xSpellOwner = xOwnerView.xEntity;
      // The scaled distance feeds a move-speed buff that is applied to the owner only locally or
      // on the server.
      xSpell.xBuff = new BaseStats.BuffFloat( 80, fDistance );
      xSpell.v2Dir = Utility.AnimationDirectionToVector2(
        xOwnerView.xEntity.byAnimationDirection );
      xSpell.iTravelTime = iTravelTime;
      xSpell.iPowerLevel = iChargeLevel;
      xSpell.SetTargetPosition( v2TargetPosition );
      xSpell.bCastFromPerfectStance = this.bCastFromPerfectStance;

      // InitLevel4 runs only off the client.
      if( iChargeLevel == 4
            && Program.GetTheGame().xNetworkInfo.enCurrentRole !=
               NetworkHelperInterface.NetworkRole.Client )
      {
        xSpell.InitLevel4();
      }

      if( bLocalOrServer )
        xOwnerView.xEntity.xBaseStats.AddFlatMoveSpeedBuff( xSpell.xBuff, true );

      // Levels below 3 use one stab animation and the lower sound cue, higher levels the other
      // pair; both restart if already playing and run at the attack speed rate.
      if( iChargeLevel < 3 )
      {
        xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
          (ushort)( 112 + xOwnerView.xEntity.byAnimationDirection ),
          Animation.CancelOptions.RestartIfPlaying,
          fAttackSpeedFactor );
      }
      else
      {
        xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
          (ushort)( 156 + xOwnerView.xEntity.byAnimationDirection ),
          Animation.CancelOptions.RestartIfPlaying,
          fAttackSpeedFactor );
      }
    }
    public override void OnAnimationCallback( AnimationInstruction xIns )
    {

    }
    /// <summary>
    /// At level 2 or higher, flashes the owner, sets its colour to white and spawns a cast effect
    /// at its position, raised by its virtual height.
    /// </summary>
    public void TrollEffect()
    {
      if( iChargeLevel >= 2 )
      {
        xOwnerView.xEntity.SetWhateverFlash( 10, 5 );
        xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
        Program.GetTheGame()._EffectMaster_AddEffect(
          new SortedAnimated( xOwnerView.xEntity.xTransform.v2Pos,
            SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons,
            RenderMaster.SubRenderLayer.Unregistered,
            Level.WorldRegion.NotLoaded ) ).xRenderComponent.fVirtualHeight
            += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
      }
    }// end TrollEffect()
    /// <summary>
    /// Runs the cast. On clients only the visual dash is created and the method returns early, so
    /// attack setup and EP removal happen only on the server or in single play.
    /// </summary>
    public override void ExecuteSpellCallback()
    {
      TrollEffect();
      Program.game._Player_PhysicalSpellCast( xOwnerView, iChargeLevel,
        enBaseSpell );
      if( Program.GetTheGame().xNetworkInfo.enCurrentRole ==
            NetworkHelperInterface.NetworkRole.Client )
      {
        if( !bReceivedReservedID && !bLocalOrServer )
          if( CAS.DebugAssert() )
            CAS.AddChatMessage( "No ID received for stinger!" );
        ClientStab();
        CleanUp();
        return;
      }

      xOwnerView.xEntity.DetonateSwiftCharges();

      CommonStabFlab();

      // Level 4 skips this attack-phase setup; CommonStabFlab has already called InitLevel4 for
      // it.
      if( iChargeLevel != 4 )
      {
        if( iChargeLevel < 3 )
        {
          xOwnerView.xEntity.xAttackPhase.LoadAttackPhase(
            "OneHanded", (ushort)( 112 + xOwnerView.xEntity.byAnimationDirection ) );
        }
        else
        {
          xOwnerView.xEntity.xAttackPhase.LoadAttackPhase(
            "OneHanded", (ushort)( 156 + xOwnerView.xEntity.byAnimationDirection ) );
        }
        AttackStats xAttackStats = xOwnerView.xEntity.xAttackPhase.xStats;

        xAttackStats.iBaseDamage = xOwnerView.xEntity.xBaseStats.iATK;
        if( xAttackStats.iBaseDamage < 1 )
          xAttackStats.iBaseDamage = 1;

        // Damage modifier chain, e.g. weapon multiplier 100, spell level 3, charge level 3: 1.0 ×
        // 1.6 × 1.1 × 2.3 ≈ 4.05. Levels 1 and 5 get no charge-level factor.
        xAttackStats.fDamageModifier =
          xOwnerView.xEntity.Owner.xEquipment.xWeapon.iDamageMultiplier / 100f;

        xAttackStats.fDamageModifier *= 1.6f;

        xAttackStats.fDamageModifier *= 1f + 0.05f * ( iSpellLevel - 1 );

        if( iChargeLevel == 2 )
          xAttackStats.fDamageModifier *= 1.45f;
        else if( iChargeLevel == 3 )
          xAttackStats.fDamageModifier *= 2.3f;

        xAttackStats.iBonusCritFlat = 0;
        // Combo starter adds flat crit equal to the talent's per-level value times the talent's
        // skill level, truncated to an int.
        if( xOwnerView.xEntity.iComboStarterActive > 0 )
        {
          int iCritBonus =
            (int)(
              SpellVariable.Get(
                SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance )
                  * xOwnerView.xViewStats.GetSkillLevel(
                      SpellCodex.SpellTypes._Talent_Melee_ComboStarter )
            );

          xAttackStats.iBonusCritFlat = iCritBonus;
        }

        // Only charge levels 2 and 3 set armor penetration here.
        if( iChargeLevel == 2 )
          xAttackStats.fArmorPenetration = SpellVariable.Get(
            SpellVariable.Handle.Spells_StandardArPen_Level2 );
        else if( iChargeLevel == 3 )
        {
          xAttackStats.fArmorPenetration = SpellVariable.Get(
            SpellVariable.Handle.Spells_StandardArPen_Level3 );
        }

        xAttackStats.enAttackCategory = 
          AttackStats.Category.Skill;
        Program.game._Player_AdjustAttackStatsOfSpellOrSkill(
          xOwnerView, iChargeLevel, xAttackStats, enBaseSpell );

        // After a perfect guard, breaking power is raised to at least the configured minimum and
        // never lowered.
        if( bCastFromPerfectStance &&
            xAttackStats.iBreakingPower <
              SpellVariable.GetInt(
                SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard ) )
        {
          xAttackStats.iBreakingPower =
            SpellVariable.GetInt( 
              SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard );
        }
      }

      // EP is deducted only off the client. Index iChargeLevel − 1 matches the cost Update checked
      // before entering this level, so level 1 pays the EPL1 amount and level 5 pays the trailing
      // 0.
      if( CAS.NetworkRole != 
            NetworkHelperInterface.NetworkRole.Client )
        xOwnerView.xEntity.xBaseStats.RemoveEP(
          liSPCosts[ iChargeLevel - 1 ] );

      // bCasted is set before CleanUp, and Release returns early once it is set.
      this.bCasted = true;
      CleanUp();
      return;
    }// end ExecuteSpellCallback()
  }// end class StingerSpellCharge : SpellCharge
}// end namespace SoG
