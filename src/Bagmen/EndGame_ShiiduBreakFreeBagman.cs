/*
 * Plays the Shiidu shield unleash sequence for the local player as a frame-counted state machine
 * driven by Update. OnInstruction starts either the full sequence (Unleash), which freezes time
 * and runs states 1 and 2, or a short one (QuickUnleash) that only plays state 10's zoom, beam and
 * chat bubble. During the freeze regular entity updates are halted, so this object, the player and
 * its effects are put on the forced update list, and Update runs watchers by hand.
 * FinishTimeFreeze undoes the freeze at the end of state 2.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;
using static SoG.Utility;

namespace Bagmen
{
  public class EndGame_ShiiduBreakFreeBagman : Bagman
  {
    /// <summary>
    /// Full-screen black rectangle (640 by 360) faded in behind the player during the freeze and
    /// faded out just before it ends.
    /// </summary>
    RectangleRenderComponent rcOverlay = null;
    /// <summary>
    /// Countdown in updates per player; while it is running the player has the NovusCubeCenter pin
    /// equipped, and Update removes the pin on the update where the count reaches zero.
    /// </summary>
    Dictionary<PlayerView, CInt> dxiPlayersInOmnishield = new Dictionary<PlayerView, CInt>();
    /// <summary>
    /// Holds only the last of the three lightning effects created in Unleash.
    /// </summary>
    SortedAnimated xLightningEffect = null;
    SortedAnimated xShiidu = null;
    /// <summary>
    /// 0 is idle, 1 and 2 are the full unleash sequence, and 10 is the quick one; iCounter counts
    /// updates since the state was entered.
    /// </summary>
    int iState = 0;
    int iCounter = 0;
    /// <summary>
    /// Facing saved when Unleash starts, used at the end of state 2 to pick the shield animation
    /// unless a held direction replaces it.
    /// </summary>
    byte byRealDirection = 0;

    /// <summary>
    /// Loads the three textures the sequence uses before it runs; the later Load calls with the
    /// same paths then go through XNA's ContentManager cache rather than loading from disk
    /// mid-sequence.
    /// </summary>
    public override void OnAdd()
    {
      rcOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
      CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/FinalBattle/Lightning");
      CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/FinalBattle/Activated");
      CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/FinalBattle/Beams");
    }
    /// <summary>
    /// Starts the full sequence: freezes time, grants a 60-update omnishield, takes away player
    /// input, darkens the screen and spawns lightning around the player. State 1 then takes over in
    /// Update.
    /// </summary>
    public void Unleash()
    {
      Program.game.xGameSessionData.hsActiveStringFlags.Add("ShUn");
      iState = 1;
      iCounter = 0;

      Program.game._Trophies_AwardSteamTrophy(Trophies.TrophyTypes.UseShiidu);

      // Saved before the locked state and animation switches below can change the facing.
      byRealDirection = CAS.LocalPlayer.xEntity.byAnimationDirection;
      StartTimeFreeze();
      dxiPlayersInOmnishield[CAS.LocalPlayer] = new CInt(60);
      CAS.LocalPlayer.xEquipment.lenEquippedPins.Add(PinCodex.PinType.NovusCubeCenter);

      // StartTimeFreeze has just set every sorted animated render component, the player's
      // included, to warp 0, so the player is set back to 1 afterwards to keep animating.
      CAS.LocalPlayer.xEntity.xRenderComponent.fAnimationTimeWarp = 1f;
      // With regular updates halted, only entities on this list advance; the lightning effects and
      // the beams from CreateLines are added to it for the same reason.
      Program.game.xEntityMaster.lxForcedUpdateList.Add(CAS.LocalPlayer.xEntity);

      // Replacing the game's input with this watcher and locking the entity keeps the player from
      // acting; FinishTimeFreeze restores both, but only in single player.
      Program.game.xStolenInput = new Watchers.UseFertilizerWatcher(Vector2.Zero);
      Program.game.xInput_Game.bRunInputAnimationUpdate = false;
      CAS.LocalPlayer.xEntity.EnterLockedState();

      rcOverlay.fAlpha = 0f;
      rcOverlay.xCamera = new Camera();
      // The overlay and the player are moved to the above-all layer so they draw over the frozen
      // sorted scene.
      rcOverlay.Unregister();
      Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcOverlay);
      Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(rcOverlay, 8, 0.4f, 0f), true);
      CAS.LocalPlayer.xEntity.xRenderComponent.Unregister();
      Program.game.xRenderMaster.RegisterAboveAllRenderComponent(CAS.LocalPlayer.xEntity.xRenderComponent);

      Vector2 v2LightningAdjustedPlayerXY = CAS.LocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0f, -57);
      // Three bolts go at camera left plus 223 times the index (offsets 0, 223 and 446) and at the
      // player's Y minus 57. They are created after the freeze, so their warp is not zeroed.
      for (int byIndex = 0; byIndex < 3; byIndex++)
      {
        Animation xLightningAnim = new Animation(0, 0,
          CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/FinalBattle/Lightning"),
          Vector2.Zero,
          1,
          1 + 14,
          15 + 14 + 194,
          15 + 15 + 68,
          0,
          0,
          5,
          Animation.LoopSettings.Clamp,
          Animation.CancelOptions.IgnoreIfPlaying,
          true,
          true);

        xLightningEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(CAS.Camera.v2TopLeft.X + 223 * byIndex, v2LightningAdjustedPlayerXY.Y),
                                                     xLightningAnim, new Vector2(0f, 0f), 100, 0, new Vector2(1f, 1f),
                                                     RenderMaster.SubRenderLayer.AboveSorted));
        Program.game.xEntityMaster.lxForcedUpdateList.Add(xLightningEffect);
        xLightningEffect.xRenderComponent.Unregister();
        Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xLightningEffect.xRenderComponent);
      }

      CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation(2);
    }

    /// <summary>
    /// Only the local player's request is honoured; the quick path awards the trophy and runs state
    /// 10 without any time freeze.
    /// </summary>
    public void QuickUnleash(PlayerView xView)
    {
      if (xView != CAS.LocalPlayer)
        return;
      Program.game._Trophies_AwardSteamTrophy(Trophies.TrophyTypes.UseShiidu);
      iState = 10;
      iCounter = 0;
    }

    /// <summary>
    /// Halts the world: zeroes animation speed for every sorted animated render component, disables
    /// cloud spells, and halts regular updates, adding this object to the forced update list so its
    /// Update still runs. Anything created afterwards is not affected.
    /// </summary>
    public void StartTimeFreeze()
    {
      foreach (RenderComponent xRC in Program.game.xRenderMaster.lxSortedRenderComponents)
      {
        if (xRC is AnimatedRenderComponent)
        {
          (xRC as AnimatedRenderComponent).fAnimationTimeWarp = 0f;
        }
      }
      foreach (ISpellInstance xCloud in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
      {
        if (xCloud is _Spells_CloudInstance)
        {
          (xCloud as _Spells_CloudInstance).bDisabled = true;
        }
      }
      Program.game.xEntityMaster.lxForcedUpdateList.Add(this);
      Program.game.xEntityMaster.bHaltRegularUpdates = true;
    }

    /// <summary>
    /// Reverses StartTimeFreeze. Clearing the whole forced update list also drops the player,
    /// lightning and beam effects that were added to it. Components moved to the above-all layer
    /// are not in the sorted list, so their warp is left as it is.
    /// </summary>
    public void FinishTimeFreeze()
    {
      // Input and the unlocked state are given back only with one player.
      if (CAS.NumberOfPlayers == 1)
      {
        Program.game.xStolenInput = null;
        CAS.LocalPlayer.xEntity.ExitLockedState();
        Program.game.xInput_Game.bRunInputAnimationUpdate = true;
        CAS.DebugChat("LoL!");
      }

      CAS.SoundSystem.AdjustMusicForOutdoors();

      foreach (RenderComponent xRC in Program.game.xRenderMaster.lxSortedRenderComponents)
      {
        if (xRC is AnimatedRenderComponent)
        {
          (xRC as AnimatedRenderComponent).fAnimationTimeWarp = 1f;
        }
      }
      foreach (ISpellInstance xCloud in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
      {
        if (xCloud is _Spells_CloudInstance)
        {
          (xCloud as _Spells_CloudInstance).bDisabled = false;
        }
      }
      Program.game.xEntityMaster.lxForcedUpdateList.Clear();
      Program.game.xEntityMaster.bHaltRegularUpdates = false;
    }

    public override void Update()
    {
      #region Shield Check
      // Runs every update, whatever the state. Counts go below zero after reaching it, so the pin
      // is removed only once, and entries are never taken out of the dictionary.
      foreach (KeyValuePair<PlayerView, CInt> xPair in dxiPlayersInOmnishield)
      {
        if ((--xPair.Value.value) == 0)
        {
          xPair.Key.xEquipment.lenEquippedPins.Remove(PinCodex.PinType.NovusCubeCenter);
        }
      }
      #endregion
      #region Time Freeze
      // While regular updates are halted, the watchers (the overlay fades and chat bubbles) are
      // stepped here by hand. Watchers marked for destruction are removed in place, and the index
      // is stepped back so the next one is not skipped.
      if (Program.game.xEntityMaster.bHaltRegularUpdates)
      {
        EntityMaster xEM = Program.game.xEntityMaster;
        for (int iWatcher = 0; iWatcher < xEM.lxWatchers.Count; iWatcher++)
        {
          if (xEM.lxWatchers[iWatcher].bToBeDestroyed)
          {
            xEM.lxWatchers[iWatcher].OnRemove();
            xEM.lxWatchersToCheckForConflicts.Remove(xEM.lxWatchers[iWatcher]);
            xEM.lxWatchers.RemoveAt(iWatcher--);
          }
          else
            xEM.lxWatchers[iWatcher].Update();
        }
        // The player's render component is updated directly as well, since it was moved off the
        // sorted list.
        CAS.LocalPlayer.xEntity.xRenderComponent.Update();
      }
      #endregion
      #region State
      iCounter++;
        switch (iState)
        {
          case 0: break;
          // State 1 waits 12 updates, then switches the player's animation and spawns Shiidu
          // beside the player with two animations. Animation 1 starts at frame 6 and calls
          // CreateLines at its interval of 37.
          case 1:
            if (iCounter == 12)
            {
              iState = 2;
              iCounter = 0;
              CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation(98);
              Dictionary<ushort, Animation> dxAnims = new Dictionary<ushort, Animation>();
              dxAnims[0] = new Animation(0, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/FinalBattle/Activated"),
                new Vector2(15 + 19, 15 + 39),
                4,
                5,
                68,
                75,
                0,
                0,
                11,
                Animation.LoopSettings.Clamp,
                Animation.CancelOptions.IgnoreIfPlaying,
                false,
                false);

              dxAnims[1] = new Animation(1, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/FinalBattle/Activated"),
                new Vector2(15 + 19, 15 + 39),
                4,
                43,
                68,
                75,
                0,
                0,
                11,
                Animation.LoopSettings.OneShot,
                Animation.CancelOptions.CanInterrupt,
                false,
                false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6f)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtInterval, 37f), new AnimInsEvent(CreateLines))
                );

              xShiidu = Program.game._EffectMaster_AddEffect(
                  SortedAnimated.CreateChameleon(CAS.LocalPlayer.xEntity.xTransform.v2Pos + new Vector2(2f, 10f), 0,
                                                                  dxAnims
                                                )
                );
              // Shiidu is kept after its animation ends, because state 2 still uses it and
              // unregisters it at the end.
              xShiidu.bDestroyAtEnd = false;
              xShiidu.xRenderComponent.Unregister();
              Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xShiidu.xRenderComponent);


            }
            break;

          case 2:
            // Last update of the state: 15 * 11 + 55 = 220. The overlay fade-out starts at 214,
            // the freeze ends at 220, and control is returned at 221.
            int iGonnaEnd = 15 * 11 + 55;
            if (iCounter == 30) //begin disappear animation
              xShiidu.xRenderComponent.AsAnimated().SwitchAnimation(1);
            if (iCounter == (iGonnaEnd - 6))
            {
              Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcOverlay, 8, rcOverlay.fAlpha, 0f), true);
            }
            if (iCounter == (iGonnaEnd ))
            {
              // FinishTimeFreeze runs while the player is still on the above-all layer, so its
              // warp is not reset; the player is then returned to sorted rendering.
              FinishTimeFreeze();
              CAS.LocalPlayer.xEntity.xRenderComponent.Unregister();
              Program.game.xRenderMaster.RegisterSortedRenderComponent(CAS.LocalPlayer.xEntity.xRenderComponent);

              ChatbubbleRendercomponent.ChatTileSet tileset = ChatbubbleRendercomponent.ChatTileSet.Shiidu;
              ArbitraryChatBubble xBubble = new ArbitraryChatBubble(new Vector2(15f - 12f, 15f - 6f), "FinalTower_ShiiduUnleashed", true, 15 * 8, -1, false, false, tileset);
              xBubble.xAttachToThis = CAS.LocalPlayer.xEntity.xTransform;
              Program.game._EntityMaster_AddWatcher(xBubble, true); 
            }
            if (iCounter == (iGonnaEnd + 1))
            {
              // The saved facing is replaced only if the last direction pressed is still held. The
              // shield animation is 20 plus the direction, so a direction of 3 gives animation 23.
              if (CAS.LocalPlayer.xEntity.xInput.IsDirectionPressed(CAS.LocalPlayer.xEntity.xInput.byLastDirectionPressed))
              {
                byRealDirection = CAS.LocalPlayer.xEntity.xInput.byLastDirectionPressed;
              }
              CAS.LocalPlayer.xEntity.bShieldUp = true;
              CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(20 + byRealDirection));
              iCounter = 0;
              iState = 0;
              xShiidu.xRenderComponent.Unregister();
            }
            break;
          // The quick path zooms and shakes at 8 and shows the chat bubble at 30 unless the zone
          // is ArenaBossRefightBaseLevel. It never returns iState to 0, so iCounter keeps rising
          // and neither step repeats.
          case 10:
            if (iCounter == 8)
            {
              Vector2 v2ZoomTarg = CAS.LocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0f, -15f + 6f);
              // The zoom target is given relative to the camera's top-left corner, hence the
              // subtraction.
              Program.game.xRenderMaster.xCoolZoomControls.Enter(v2ZoomTarg - CAS.Camera.v2TopLeft, 12, 5, 50, 2, .3f, .1f, 0f);
              CAS.Camera.SetShake(40);

              Animation xBeamAnim = new Animation(0, 0,
                  CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/FinalBattle/Beams"),
                  new Vector2(81f, 85f),
                  4,
                  5,
                  162,
                  171,
                  0,
                  0,
                  5,
                  Animation.LoopSettings.Clamp,
                  Animation.CancelOptions.IgnoreIfPlaying,
                  true,
                  true);

              SortedAnimated xBeamTemp = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2ZoomTarg,
                                                     xBeamAnim, new Vector2(0f, 0f), 100, 0, new Vector2(1f, 1f),
                                                     RenderMaster.SubRenderLayer.AboveSorted));
              xBeamTemp.xRenderComponent.Unregister();
              Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xBeamTemp.xRenderComponent);
            }
            if (iCounter == 30 && CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
              ChatbubbleRendercomponent.ChatTileSet tileset = ChatbubbleRendercomponent.ChatTileSet.Shiidu;
              ArbitraryChatBubble xBubble = new ArbitraryChatBubble(new Vector2(15f - 12f, 15f - 6f), "FinalTower_ShiiduUnleashed", true, 15 * 8, -1, false, false, tileset);
              xBubble.xAttachToThis = CAS.LocalPlayer.xEntity.xTransform;
              Program.game._EntityMaster_AddWatcher(xBubble, true);
            }
            break;

        }
        #endregion
    }

    /// <summary>
    /// Called from Shiidu's disappearing animation: zooms and shakes on a point 20 above Shiidu and
    /// spawns a beam effect there. Shiidu is re-registered after the beam so that its registration
    /// follows the beam's.
    /// </summary>
    private void CreateLines()
    {
      Vector2 v2ZoomTarg = xShiidu.xTransform.v2Pos + new Vector2(0f, -20f);
      Program.game.xRenderMaster.xCoolZoomControls.Enter(v2ZoomTarg - CAS.Camera.v2TopLeft, 12, 5, 50, 2, .3f, .1f, 0f);
      CAS.Camera.SetShake(40);

      Animation xBeamAnim = new Animation(0, 0,
          CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/FinalBattle/Beams"),
          new Vector2(81f, 85f),
          4,
          5,
          162,
          171,
          0,
          0,
          5,
          Animation.LoopSettings.Clamp,
          Animation.CancelOptions.IgnoreIfPlaying,
          true,
          true);
      SortedAnimated xBeamTemp = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2ZoomTarg,
                                                     xBeamAnim, new Vector2(0f, 0f), 100, 0, new Vector2(1f, 1f),
                                                     RenderMaster.SubRenderLayer.AboveSorted));
      xBeamTemp.xRenderComponent.Unregister();
      Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xBeamTemp.xRenderComponent);
      xShiidu.xRenderComponent.Unregister();
      Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xShiidu.xRenderComponent);
      // The beam must be on the forced update list or it would not animate while regular updates
      // are halted.
      Program.game.xEntityMaster.lxForcedUpdateList.Add(xBeamTemp);
    }

    /// <summary>
    /// Instruction 0 starts the full sequence. Instruction 1 needs the player number as the first
    /// parameter, which is cast to byte.
    /// </summary>
    public override void OnInstruction(byte byInstructionID, params float[] afParams)
    {
      if (byInstructionID == 0)
        Unleash();
      else if (byInstructionID == 1)
        QuickUnleash(Program.game._Player_GetPlayerViewByNumber((byte)afParams[0]));
    }
  }
}
