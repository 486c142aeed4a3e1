/*
 * Runs a roguelike end floor with a final chest, blue torches, three catalyst markers and a portal
 * whose destination depends on run state. OnAdd spawns the chest and catalysts, stores per-player
 * end points and torch positions, clears two torch flags and picks a portal version. Update runs
 * every frame and drives four things: a numbered cutscene state machine that walks players up and
 * then drops them, two one-shot torch triggers, the portal timeline started by instruction 0, and
 * a paced torch sequence started by instruction 1. When a replay is being recorded, instruction 0
 * records instruction 6 with the chosen version, and instruction 6 replays it through an override
 * before re-running instruction 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System.Collections.Generic;

namespace Bagmen
{
  public class RogueLikeChestFloorBagman : Bagman
  {
    public SoG.ArcadeModeFinalChest xFinalChest;
    public SoG.SortedAnimated xPortalEffect;
    /// <summary>
    /// Built by instruction 0 for portal versions 0 and 1 only, so it stays null for version 2.
    /// </summary>
    public SoG.GoddessPortalRC xPortalRC;
    /// <summary>
    /// Instruction 0 sets this to 1; any positive value makes Update advance iPortalCounter every
    /// frame.
    /// </summary>
    public int iPortalState;
    /// <summary>
    /// Frames since the portal opened: at 12 six torches light, at 80 the collider and teleport
    /// field appear, and it keeps counting afterwards.
    /// </summary>
    public int iPortalCounter;
    public int iPortalVersion;
    /// <summary>
    /// 0 idle, 1 players walk up to their end points, 2 a 10-frame pause, 3 players fall to the
    /// ground, 4 a 30-frame wait before the cutscene break is cleared.
    /// </summary>
    public int iCutsceneState;
    /// <summary>
    /// Incremented on every Update whatever the state, and reset to 0 on each state change so each
    /// state counts from zero.
    /// </summary>
    public int iCutsceneCounter;
    /// <summary>
    /// 0 means idle; instruction 1 sets it to 1, and Update then lights one pair from lv2TorchPoses
    /// every fourth frame.
    /// </summary>
    public int iTorchGoCounter;
    /// <summary>
    /// Read in pairs (2k, 2k+1); each pair has the same Y and X values placed on either side of the
    /// chest.
    /// </summary>
    public List<Vector2> lv2TorchPoses;
    /// <summary>
    /// Captured once in OnAdd; when true, the teleport field is never spawned at portal frame 80.
    /// </summary>
    public bool bInReplay;
    private Collider colFirstTorches;
    private Collider colSecondTorches;
    public SortedAnimated xRedCatalyst;
    public SortedAnimated xBlueCatalyst;
    public SortedAnimated xGreenCatalyst;
    /// <summary>
    /// Target position per player for cutscene state 1; Update looks up every sorted player here,
    /// so each present player needs an entry.
    /// </summary>
    public Dictionary<SoG.PlayerView, Vector2> dxv2EndPoints = new Dictionary<SoG.PlayerView, Vector2>();
    /// <summary>
    /// Filled by instruction 3; each shadow is unregistered when its player lands in state 3, or
    /// all of them by instruction 5.
    /// </summary>
    public Dictionary<SoG.PlayerView, StaticRenderComponent> dxxPlayerShadows = new Dictionary<SoG.PlayerView, StaticRenderComponent>();
    /// <summary>
    /// -1 means no override; instruction 6 sets it from a recorded value so both version selections
    /// use it.
    /// </summary>
    private int iOverridePortalVersion = -1;

    public override void OnAdd()
    {
      this.bInReplay = SoG.CAS.PlayingReplay != null;
      // Player 0 is added without a null check; players 1 to 3 get end points only when present.
      this.dxv2EndPoints[SoG.Program.game._Player_GetPlayerViewByNumber(0, true)] = new Vector2(453f, 576f);
      if (SoG.Program.game._Player_GetPlayerViewByNumber(1, true) != null)
        this.dxv2EndPoints[SoG.Program.game._Player_GetPlayerViewByNumber(1, true)] = new Vector2(474f, 595f);
      if (SoG.Program.game._Player_GetPlayerViewByNumber(2, true) != null)
        this.dxv2EndPoints[SoG.Program.game._Player_GetPlayerViewByNumber(2, true)] = new Vector2(429f, 594f);
      if (SoG.Program.game._Player_GetPlayerViewByNumber(3, true) != null)
        this.dxv2EndPoints[SoG.Program.game._Player_GetPlayerViewByNumber(3, true)] = new Vector2(403f, 589f);
      // Loads textures in advance that instruction 0 later loads again for the portal backgrounds.
      SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Portal/ArcadiaBkg");
      SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4");
      SoG.CAS.RegionContent.Load<Texture2D>("distortiontest");
      // The chest is placed at (452, 478) with a layer mask built from the single value 2.
      this.xFinalChest = (SoG.ArcadeModeFinalChest) SoG.Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ArcadeModeFinalChest, new Vector2(452f, 478f), 41f, SoG.Utility.CreateIntMask(new int[1] { 2 }));
      this.xFinalChest.colInteractCollider.ibitLayers = 2;
      this.xFinalChest.enMainDrop = SoG.ItemCodex.ItemTypes._Special_EssenceInFinalChest;
      // The drop count is one more than the catalysts equipped, e.g. 2 catalysts give 3.
      this.xFinalChest.iAmount = (ushort) (CAS.WorldRogueLikeData.byCatalystsEquipped + 1);
      // Fourteen positions form seven pairs, lit one pair per four frames by the torch sequence in
      // Update.
      this.lv2TorchPoses = new List<Vector2>();
      this.lv2TorchPoses.Add(new Vector2(422f, 457f));
      this.lv2TorchPoses.Add(new Vector2(483f, 457f));
      this.lv2TorchPoses.Add(new Vector2(500f, 477f));
      this.lv2TorchPoses.Add(new Vector2(406f, 477f));
      this.lv2TorchPoses.Add(new Vector2(512f, 488f));
      this.lv2TorchPoses.Add(new Vector2(394f, 488f));
      this.lv2TorchPoses.Add(new Vector2(521f, 505f));
      this.lv2TorchPoses.Add(new Vector2(385f, 505f));
      this.lv2TorchPoses.Add(new Vector2(520f, 524f));
      this.lv2TorchPoses.Add(new Vector2(386f, 524f));
      this.lv2TorchPoses.Add(new Vector2(506f, 540f));
      this.lv2TorchPoses.Add(new Vector2(400f, 540f));
      this.lv2TorchPoses.Add(new Vector2(484f, 547f));
      this.lv2TorchPoses.Add(new Vector2(422f, 547f));
      // Removing both flags re-arms the two torch triggers each time this floor is added.
      SoG.Program.game.xGameSessionData.hsActiveStringFlags.Remove("tch1");
      SoG.Program.game.xGameSessionData.hsActiveStringFlags.Remove("tch2");
      this.colFirstTorches = new BoxCollider(439, 525, 27, 18);
      this.colSecondTorches = new BoxCollider(414, 487, 79, 20);
      // Only the second trigger gets layer 2, the same value given to the chest's interaction
      // collider.
      this.colSecondTorches.ibitLayers = 2;
      // Version 0 is the finish-run gate, chosen when the score multiplier is below 1. Version 1
      // leads to the bishop arena (fewer than 3 catalysts) and version 2 to the Elmevo arena
      // (exactly 3). With more than 3 catalysts no branch matches, and the previous value is kept
      // (0 on a fresh object).
      if (CAS.RogueLikeSession.fScoreMultiplierInRun < 1.0)
        this.iPortalVersion = 0;
      else if (CAS.WorldRogueLikeData.byCatalystsEquipped < 3)
        this.iPortalVersion = 1;
      else if (CAS.WorldRogueLikeData.byCatalystsEquipped == 3)
        this.iPortalVersion = 2;
      // A recorded version from instruction 6 wins over the computed one.
      if (this.iOverridePortalVersion >= 0)
        this.iPortalVersion = this.iOverridePortalVersion;
      // Version 0, and any version other than 1 or 2, keeps the green gate texture.
      string sPortalTexture = "ElmevoGateGreen";
      if (this.iPortalVersion == 1)
      {
        sPortalTexture = "ElmevoGateSpace";
        // The scene trigger is tied to colFirstTorches and names the bishop arena, the same zone
        // the teleport field targets for version 1.
        SoG.Program.game.xLevelMaster.lxSceneTriggers.Add(new PreLoadZoneTrigger(Level.ZoneEnum.RogueLike_BishopBattleArena, Level.WorldRegion.Ascension, "", this.colFirstTorches));
      }
      else if (this.iPortalVersion == 2)
      {
        sPortalTexture = "ElmevoGateDarkBlue";
        SoG.Program.game.xLevelMaster.lxSceneTriggers.Add(new PreLoadZoneTrigger(Level.ZoneEnum.RogueLike_ElmevoBattleArena, Level.WorldRegion.Ascension, "", this.colFirstTorches));
      }
      SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Portal/" + sPortalTexture);
      // Index 0 is green, 1 blue and 2 red, matching the afParams[0] values that instruction 2
      // checks.
      for (int index = 0; index < 3; ++index)
      {
        string sCatalystColor = "";
        Vector2 zero = Vector2.Zero;
        if (index == 0)
        {
          sCatalystColor = "Green";
          zero = new Vector2(471f, 286f);
        }
        else if (index == 1)
        {
          sCatalystColor = "Blue";
          zero = new Vector2(413f, 285f);
        }
        else
        {
          sCatalystColor = "Red";
          zero = new Vector2(440f, 279f);
        }
        Dictionary<ushort, SoG.Animation> dictionary = new Dictionary<ushort, SoG.Animation>();
        // Animation 10 is the starting one; instruction 2 switches a catalyst to animation 11.
        dictionary.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + sCatalystColor + "/Placed"), Vector2.Zero, 4, 1, 21, 25, 0, 0, 18, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true));
        dictionary.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + sCatalystColor + "/Placed"), Vector2.Zero, 4, 12, 21, 25, 0, 0, 18, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true));
        SortedAnimated sortedAnimated = SoG.SortedAnimated.CreateChameleon(zero, 10, dictionary);
        // Keeps the effect alive after its clamped animation ends, so it can still be switched
        // later.
        sortedAnimated.bDestroyAtEnd = false;
        SoG.Program.game._EffectMaster_AddEffect(sortedAnimated);
        if (index == 0)
          this.xGreenCatalyst = sortedAnimated;
        else if (index == 1)
          this.xBlueCatalyst = sortedAnimated;
        else
          this.xRedCatalyst = sortedAnimated;
      }
    }

    /// <summary>
    /// Spawns a blue torch effect at v2: animation 10 plays once and chains to 11, which jumps to
    /// frame 11 on start and replays itself at its end, so only its tail loops.
    /// </summary>
    public void LightTorch(Vector2 v2, float fVirtualHeight = 0.0f)
    {
      Dictionary<ushort, SoG.Animation> dictionary = new Dictionary<ushort, SoG.Animation>();
      dictionary.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Torch/Blue"), new Vector2(9f, 15f), 4, 10, 18, 17, 0, 0, 18, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true, new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11f))));
      dictionary.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Torch/Blue"), new Vector2(9f, 15f), 5, 18, 18, 17, 0, 0, 18, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true, new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 11f)), new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11f))));
      SortedAnimated sortedAnimated = SortedAnimated.CreateChameleon(v2, 10, dictionary);
      sortedAnimated.bDestroyAtEnd = false;
      // Raises the draw height, as for the trigger torches (15 and 42) and the first sequence pair
      // (80).
      sortedAnimated.xRenderComponent.fVirtualHeight = fVirtualHeight;
      SoG.Program.game._EffectMaster_AddEffect(sortedAnimated);
    }

    public override void Update()
    {
      // Increments in every state, including 0, so every state that reads it must reset it on
      // entry.
      ++this.iCutsceneCounter;
      if (this.iCutsceneState == 1)
      {
        float fMinStep = 1f;
        float fMaxStep = 5f;
        List<SoG.PlayerView> infoSortedByNumber = SoG.Program.game._Players_GetPlayersSortedByNumber();
        int iStartInterval = 30;
        int index = 0;
        bool bAllArrived = true;
        // Players start moving one per 30 frames: player i moves once counter/30 is at least i,
        // e.g. at counter 45 players 0 and 1 move.
        for (; index < infoSortedByNumber.Count && this.iCutsceneCounter / iStartInterval >= index; ++index)
        {
          SoG.PlayerView infoView = infoSortedByNumber[index];
          float fDistance = Vector2.Distance(infoView.xEntity.xTransform.v2Pos, this.dxv2EndPoints[infoView]);
          // The step is a tenth of the remaining distance clamped to [1, 5], e.g. 100 gives 5, 30
          // gives 3 and 4 gives 1; only Y decreases, so movement is straight up.
          float fStep = MathHelper.Clamp(fDistance / 10f, fMinStep, fMaxStep);
          // Within one unit the player snaps exactly onto the end point.
          if ((double) fDistance <= (double) fMinStep)
          {
            infoView.xEntity.xTransform.v2Pos = this.dxv2EndPoints[infoView];
          }
          else
          {
            bAllArrived = false;
            infoView.xEntity.xTransform.v2Pos.Y -= fStep;
          }
        }
        // The index check is needed because players not yet released are skipped by the loop and
        // never clear bAllArrived.
        if (bAllArrived && index >= infoSortedByNumber.Count)
        {
          this.iCutsceneCounter = 0;
          this.iCutsceneState = 2;
        }
      }
      else if (this.iCutsceneState == 2)
      {
        // The state waits for the counter, reset to 0 on entry, to reach exactly 10.
        if (this.iCutsceneCounter == 10)
        {
          this.iCutsceneState = 3;
          this.iCutsceneCounter = 0;
        }
      }
      else if (this.iCutsceneState == 3)
      {
        // Fall speed ramps up as counter/40 and is capped at 1 per frame, e.g. 0.5 at counter 20;
        // the fall starts from the -25 offset set by instruction 3.
        float fFallSpeed = MathHelper.Min(1f, iCutsceneCounter / 40f);
        List<SoG.PlayerView> infoSortedByNumber = SoG.Program.game._Players_GetPlayersSortedByNumber();
        bool bAllLanded = true;
        for (int index = 0; index < infoSortedByNumber.Count; ++index)
        {
          SoG.PlayerView infoView = infoSortedByNumber[index];
          infoView.xEntity.xRenderComponent.v2OffsetRenderPos.Y += fFallSpeed;
          if (infoView.xEntity.xRenderComponent.v2OffsetRenderPos.Y >= 0.0)
          {
            infoView.xEntity.xRenderComponent.v2OffsetRenderPos.Y = 0.0f;
            // The animation switch and shadow removal happen only while the entity still plays
            // animation 2324, so a landed player is not handled twice.
            if (infoView.xEntity.xRenderComponent.iActiveAnimation == 2324)
            {
              infoView.xEntity.xRenderComponent.SwitchAnimation(2302, SoG.Animation.CancelOptions.IgnoreIfPlaying);
              this.dxxPlayerShadows[infoView].Unregister();
            }
          }
          else
            bAllLanded = false;
        }
        // The state advances only in a frame where every player's offset has reached 0.
        if (bAllLanded)
        {
          this.iCutsceneCounter = 0;
          this.iCutsceneState = 4;
        }
      }
      else if (this.iCutsceneState == 4 && this.iCutsceneCounter == 30)
      {
        // Clears the cutscene break and returns to idle 30 frames after landing.
        SoG.Program.game.xCutsceneMaster.bBreak = false;
        this.iCutsceneCounter = 0;
        this.iCutsceneState = 0;
      }
      // Fires once per floor: any player's movement collider touching colFirstTorches lights two
      // torches, and the flag blocks repeats.
      if (!SoG.Program.game.xGameSessionData.hsActiveStringFlags.Contains("tch1"))
      {
        bool bTouched = false;
        // Using |= keeps the collision test running for every player rather than stopping at the
        // first hit.
        foreach (SoG.PlayerView infoView in SoG.Program.game.dixPlayers.Values)
          bTouched |= SoG.Program.game.xCollisionMaster.TryCollision(infoView.xEntity.xCollisionComponent.xMovementCollider, this.colFirstTorches);
        if (bTouched)
        {
          SoG.Program.game.xGameSessionData.hsActiveStringFlags.Add("tch1");
          this.LightTorch(new Vector2(436f, 529f), 15f);
          this.LightTorch(new Vector2(469f, 529f), 15f);
        }
      }
      // Same one-shot check for the second trigger, with torches drawn higher at 42.
      if (!SoG.Program.game.xGameSessionData.hsActiveStringFlags.Contains("tch2"))
      {
        bool bTouched = false;
        foreach (SoG.PlayerView infoView in SoG.Program.game.dixPlayers.Values)
          bTouched |= SoG.Program.game.xCollisionMaster.TryCollision(infoView.xEntity.xCollisionComponent.xMovementCollider, this.colSecondTorches);
        if (bTouched)
        {
          SoG.Program.game.xGameSessionData.hsActiveStringFlags.Add("tch2");
          this.LightTorch(new Vector2(436f, 497f), 42f);
          this.LightTorch(new Vector2(469f, 497f), 42f);
        }
      }
      if (this.iPortalState > 0)
      {
        ++this.iPortalCounter;
        if (this.iPortalCounter == 12)
        {
          // Six torches around the portal light 12 frames after instruction 0.
          this.LightTorch(new Vector2(365f, 392f));
          this.LightTorch(new Vector2(536f, 392f));
          this.LightTorch(new Vector2(553f, 387f));
          this.LightTorch(new Vector2(348f, 387f));
          this.LightTorch(new Vector2(332f, 402f));
          this.LightTorch(new Vector2(569f, 402f));
        }
        if (this.iPortalCounter == 80)
        {
          // The static collider is registered once, at frame 80, whether or not a replay is
          // playing.
          SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(379, 272, 144, 115));
          if (!this.bInReplay)
          {
            Rectangle interactRect = new Rectangle(420, 390, 61, 7);
            TeleportField teleportField = SoG.Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Teleport_1, new Vector2(450f, 404f)) as TeleportField;
            if (this.iPortalVersion == 0)
            {
              // Version 0 overrides the camera viewport, targets no zone and sets a run flag
              // instead of zoning.
              SoG.CAS.Camera.OverrideViewPort(SoG.CAS.Camera.v2ViewPort, -1f);
              teleportField.SetInfo(Level.ZoneEnum.None, 0, new SoG.PlayerView());
              teleportField.enRunFlagInsteadOfZoning = FlagCodex.FlagID._Roguelike_FinishRunViaElmevoPortal;
            }
            else if (this.iPortalVersion == 1)
              teleportField.SetInfo(Level.ZoneEnum.RogueLike_BishopBattleArena, 0, new SoG.PlayerView());
            else
              teleportField.SetInfo(Level.ZoneEnum.RogueLike_ElmevoBattleArena, 0, new SoG.PlayerView());
            // Replaces the field's interaction area with a fixed rectangle on layer 1.
            teleportField.colInteractCollider = new BoxCollider(interactRect);
            teleportField.colInteractCollider.ibitLayers = 1;
            teleportField.xDistortedRC.fVirtualHeight = 0.0f;
            // The field's own visuals are unregistered, so the portal effects from instruction 0
            // are what is drawn.
            teleportField.xRenderComponent.Unregister();
            teleportField.xDistortedRC.Unregister();
          }
        }
      }
      // Torch sequence: counter 4 lights pair 0 at height 80, 8 pair 1 and so on to 28 for pair 6;
      // at 32 the index is 7, 14 is not above 14, and the counter resets to 0.
      if (this.iTorchGoCounter <= 0)
        return;
      ++this.iTorchGoCounter;
      if (this.iTorchGoCounter % 4 != 0)
        return;
      int index1 = this.iTorchGoCounter / 4 - 1;
      if (this.lv2TorchPoses.Count > index1 * 2)
      {
        this.LightTorch(this.lv2TorchPoses[index1 * 2], index1 == 0 ? 80f : 0.0f);
        this.LightTorch(this.lv2TorchPoses[index1 * 2 + 1], index1 == 0 ? 80f : 0.0f);
      }
      else
        this.iTorchGoCounter = 0;
    }

    /// <summary>
    /// Dispatches numbered instructions; 0 opens the portal, 1 starts the torch sequence, 2 lights
    /// a catalyst, 3 and 5 start and reset the cutscene, 4 does nothing, and 6 replays a recorded
    /// portal choice.
    /// </summary>
    public override void OnInstruction(byte byInstructionID, params float[] afParams)
    {
      if (byInstructionID == 0)
      {
        // Starts the portal timeline that Update runs.
        this.iPortalState = 1;
        // Repeats the selection from OnAdd, so the version reflects run state at the time the
        // portal opens.
        if (CAS.RogueLikeSession.fScoreMultiplierInRun < 1.0)
          this.iPortalVersion = 0;
        else if (CAS.WorldRogueLikeData.byCatalystsEquipped < 3)
          this.iPortalVersion = 1;
        else if (CAS.WorldRogueLikeData.byCatalystsEquipped == 3)
          this.iPortalVersion = 2;
        if (this.iOverridePortalVersion >= 0)
          this.iPortalVersion = this.iOverridePortalVersion;
        string sPortalTexture = "ElmevoGateGreen";
        if (this.iPortalVersion == 1)
          sPortalTexture = "ElmevoGateSpace";
        else if (this.iPortalVersion == 2)
          sPortalTexture = "ElmevoGateDarkBlue";
        // The gate animation plays 10 once, then 11 loops from frame 18.
        Dictionary<ushort, SoG.Animation> dictionary1 = new Dictionary<ushort, SoG.Animation>();
        dictionary1.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Portal/" + sPortalTexture), new Vector2(49f, 103f), 4, 17, 99, 108, 0, 0, 12, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true, new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11f))));
        dictionary1.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Portal/" + sPortalTexture), new Vector2(49f, 103f), 4, 35, 99, 108, 0, 0, 12, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true, new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18f)), new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11f))));
        SortedAnimated sortedAnimated1 = SortedAnimated.CreateChameleon(new Vector2(450f, 395f), 10, dictionary1);
        sortedAnimated1.bDestroyAtEnd = false;
        sortedAnimated1.xRenderComponent.fVirtualHeight = -10f;
        SoG.Program.game._EffectMaster_AddEffect(sortedAnimated1);
        // A stencil copy with the same frames and timing as the gate, so the two stay in step.
        Dictionary<ushort, SoG.Animation> dictionary2 = new Dictionary<ushort, SoG.Animation>();
        dictionary2.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Portal/Stencil"), new Vector2(49f, 103f), 4, 17, 99, 108, 0, 0, 12, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true, new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11f))));
        dictionary2.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Portal/Stencil"), new Vector2(49f, 103f), 4, 35, 99, 108, 0, 0, 12, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true, new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18f)), new SoG.AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11f))));
        SortedAnimated sortedAnimated2 = SortedAnimated.CreateChameleon(new Vector2(450f, 395f), 10, dictionary2);
        sortedAnimated2.bDestroyAtEnd = false;
        SoG.Program.game._EffectMaster_AddEffect(sortedAnimated2);
        // The stencil is unregistered right away and is only used as the mask component handed to
        // the portal render component.
        sortedAnimated2.xRenderComponent.Unregister();
        // The run finish code is 1, 2 or 4 for versions 0, 1 and 2.
        if (this.iPortalVersion == 0)
        {
          SoG.CAS.RogueLikeSession.byRunFinishCode = 1;
          this.xPortalRC = new GoddessPortalRC(sortedAnimated2.xTransform.v2Pos, sortedAnimated2.xRenderComponent, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/Portal/ArcadiaBkg"), new Vector2(451f, 348f));
          // Sharing the gate's transform keeps the portal background fixed to the gate, drawn one
          // unit above it.
          this.xPortalRC.xTransform = sortedAnimated1.xTransform;
          this.xPortalRC.fTextureRotation = 0.0f;
          SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xPortalRC);
          this.xPortalRC.fVirtualHeight = sortedAnimated1.xRenderComponent.fVirtualHeight + 1f;
        }
        else if (this.iPortalVersion == 1)
        {
          SoG.CAS.RogueLikeSession.byRunFinishCode = 2;
          this.xPortalRC = new GoddessPortalRC(sortedAnimated2.xTransform.v2Pos, sortedAnimated2.xRenderComponent, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"), new Vector2(458f, 440f));
          this.xPortalRC.xTransform = sortedAnimated1.xTransform;
          SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xPortalRC);
          this.xPortalRC.fTextureRotation = 5000f;
          this.xPortalRC.fVirtualHeight = sortedAnimated1.xRenderComponent.fVirtualHeight + 1f;
        }
        else if (this.iPortalVersion == 2)
          SoG.CAS.RogueLikeSession.byRunFinishCode = 4;
        // Records instruction 6 carrying the version, so playback restores the same portal choice.
        if (SoG.CAS.RecordingReplay != null)
          SoG.CAS.RecordingReplay.RecordRunInstructionOnBagman(this.byID, 6, iPortalVersion);
        // During playback nothing below runs, so the reach counters are not incremented.
        if (SoG.CAS.PlayingReplay != null)
          return;
        // The world counter is always incremented here; the local counter only when this machine
        // is a network client.
        ++SoG.CAS.WorldRogueLikeData.iTimesReachedChestIsland;
        if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
          return;
        ++SoG.CAS.LocalRogueLikeData.iTimesReachedChestIsland;
      }
      else
      {
        if (byInstructionID == 1)
        {
          // Update then lights the seven torch pairs, one pair every four frames.
          this.iTorchGoCounter = 1;
          SoG.CAS.SoundSystem.PlayInterfaceCue("GoddessChestOpen");
        }
        else if (byInstructionID == 2)
        {
          // afParams[0] picks the catalyst, which lights only if enough are equipped: green needs
          // 1, blue 2 and red 3, e.g. with 2 equipped a value of 2 does nothing.
          if (afParams[0] == 0.0 && CAS.WorldRogueLikeData.byCatalystsEquipped > 0)
          {
            this.xGreenCatalyst.xRenderComponent.AsAnimated().SwitchAnimation(11);
            return;
          }
          if (afParams[0] == 1.0 && CAS.WorldRogueLikeData.byCatalystsEquipped > 1)
          {
            this.xBlueCatalyst.xRenderComponent.AsAnimated().SwitchAnimation(11);
            return;
          }
          if (afParams[0] == 2.0 && CAS.WorldRogueLikeData.byCatalystsEquipped > 2)
          {
            this.xRedCatalyst.xRenderComponent.AsAnimated().SwitchAnimation(11);
            return;
          }
        }
        else if (byInstructionID == 3)
        {
          // Starts the cutscene from zero, lifting each player 25 units and adding a shadow that
          // stays on the ground.
          this.iCutsceneState = 1;
          this.iCutsceneCounter = 0;
          foreach (SoG.PlayerView infoView in SoG.Program.game.dixPlayers.Values)
          {
            infoView.xEntity.xRenderComponent.v2OffsetRenderPos.Y = -25f;
            StaticRenderComponent renderComponent = new StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), infoView.xEntity.xTransform);
            // The shadow goes on shadow layer 60 with reduced alpha and scale.
            SoG.Program.game.xRenderMaster.RegisterShadowLayer(renderComponent, 60);
            renderComponent.fAlpha = 0.52f;
            renderComponent.v2OffsetRenderPos.Y = -1f;
            renderComponent.v2Scale = new Vector2(0.7f, 0.85f);
            this.dxxPlayerShadows[infoView] = renderComponent;
          }
        }
        else if (byInstructionID == 4)
        {
          return;
        }
        else if (byInstructionID == 5)
        {
          // Resets the cutscene: ends the state machine, clears all render offsets and unregisters
          // every stored shadow.
          this.iCutsceneState = 0;
          foreach (SoG.PlayerView infoView in SoG.Program.game.dixPlayers.Values)
            infoView.xEntity.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
          foreach (StaticRenderComponent staticRenderComponent in this.dxxPlayerShadows.Values)
            staticRenderComponent.Unregister();
        }
        else
        {
          // Instruction IDs above 6 are ignored.
          if (byInstructionID != 6)
            return;
          // The chest is opened as the local player, and the override is set before re-running
          // instruction 0 so its selection uses the recorded version.
          this.xFinalChest.InteractedWith(SoG.CAS.LocalPlayer);
          this.iOverridePortalVersion = (int) afParams[0];
          this.OnInstruction(0);
        }
      }
    }
  }
}
