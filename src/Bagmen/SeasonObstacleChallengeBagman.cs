/*
 * Runs a scripted arena encounter. A row of spear-block effects closes a rectangular combat area,
 * enemy waves spawn on a frame schedule, wind gusts push players and scatter leaf particles, and
 * cutscene phases drive haze, smoke and glitter effects. OnInstruction performs the numbered phase
 * changes, and the server forwards most of them to clients through SendNetworkInstruction. Update
 * advances shared frame counters every tick and acts on iState, iFenceState, iSpawnState and
 * iWindState. When no spawn schedule is running and every spawned enemy is flagged for
 * destruction, the server queues the next wave. After the third wave it enters state 5, which runs
 * instruction 1 sixty frames later to open the area.
 */
namespace Bagmen {
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using SoG;
  using System;
  using System.Collections.Generic;

  public class SeasonObstacleChallengeBagman : Bagman {
    /// <summary>
    /// Top row of fence parts. OnAdd fills this row on non-clients, and Update fills it on clients
    /// while the fence rises.
    /// </summary>
    public List<SortedAnimated> lxFencePartsTop = new List<SortedAnimated>();

    /// <summary>
    /// Bottom row of fence parts, built only in Update. Parts are placed from x 447 leftward in
    /// 8-pixel steps at y 1192.
    /// </summary>
    public List<SortedAnimated> lxFencePartsBot = new List<SortedAnimated>();

    /// <summary>
    /// 0 means no gust. Any other value is both the direction passed to AnimationDirectionToVector2
    /// and the selector for where leaves enter: 1 from the left, 2 from the top, and anything else
    /// from the right.
    /// </summary>
    private int iWindState;

    private int iWindCounter;

    /// <summary>
    /// Scripted phase. 2 is combat, 5 is the post-combat delay, 1 and 4 are repeating wind loops,
    /// and -4 to -2 are cutscene effects (glitter, haze fade, smoke and guest slide).
    /// </summary>
    private int iState;

    /// <summary>
    /// Incremented at the top of every Update and reset to 0 on each phase change, so the first
    /// frame of a phase sees 1. States 1 and 4 wrap it back to 0.
    /// </summary>
    private int iCounter;

    /// <summary>
    /// 1 while a wave schedule is running. Wave-clear checks only happen while this is 0.
    /// </summary>
    private int iSpawnState;

    /// <summary>
    /// Frame index into the spawns table. It runs from 0 to 199 during a schedule.
    /// </summary>
    private int iSpawnCounter;

    /// <summary>
    /// Incremented each time the whole field is cleared in state 2. It selects the next wave, or
    /// the end of combat on the third clear.
    /// </summary>
    private int iWavesDefeated;

    /// <summary>
    /// Covers x 152 to 501 and y 834 to 935. It is registered in OnAdd and unregistered by
    /// instruction 1 or 10.
    /// </summary>
    private Collider colTopOfCombatTrap;

    /// <summary>
    /// Created and registered by instruction 0, at y 1188 with the same width as the top collider.
    /// </summary>
    private Collider colBotOfCombatTrap;

    /// <summary>
    /// 1 while the fence rises, -1 while the top row plays its lowering animation, 0 when idle.
    /// </summary>
    private int iFenceState;

    private int iFenceCounter;

    /// <summary>
    /// Set once part01 of the thorn layout has been loaded, so that instruction 9 does not load it
    /// a second time.
    /// </summary>
    public bool bLoadedFirstThorns;

    public bool bLoadedSecondThorns;

    /// <summary>
    /// Maps a spawn-counter frame to positions and enemy types. The spawn effect plays at that
    /// frame and the enemy appears 40 frames later, so keys above 159 would never produce an enemy.
    /// </summary>
    public Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>> spawns = new Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>>();

    public SoundSystem.CueWrapper xAutumnWindLoopCue;

    /// <summary>
    /// Every enemy spawned in this encounter. A wave counts as cleared only when every entry has
    /// bToBeDestroyed set, and an empty list counts as cleared.
    /// </summary>
    private List<Enemy> lxSpawnedEnemies = new List<Enemy>();

    /// <summary>
    /// Camera centre used in state 2. Instruction 0 starts it at the local player, and Update moves
    /// it toward the arena centre.
    /// </summary>
    private Vector2 v2CameraOverride = Vector2.Zero;

    /// <summary>
    /// Starts in state 0 with the top of the arena blocked. Clients return before building the
    /// fence, so on a client the top row stays empty until Update adds parts while the fence rises.
    /// </summary>
    public override void OnAdd() {
      this.iState = 0;
      this.colTopOfCombatTrap = new BoxCollider(new Rectangle(152, 834, 349, 101));
      Program.game.xCollisionMaster.RegisterStaticCollider(this.colTopOfCombatTrap);
      if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
        return;
      // The loop runs while the count is at most 32, so it stops at 33 parts spanning x 191 (index
      // 0) to 447 (index 32).
      while (this.lxFencePartsTop.Count <= 32) {
        SortedAnimated part = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(191 + 8 * this.lxFencePartsTop.Count, 933f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        part.xRenderComponent.fVirtualHeight = 0.0f;
        this.lxFencePartsTop.Add(part);
      }
    }

    /// <summary>
    /// Replaces any current distortion control with a new one at grade 0, so the ramp in state -3
    /// controls its strength. A full-screen 640 by 360 overlay is added as the area the haze
    /// covers.
    /// </summary>
    private void StartHaze() {
      Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest");
      Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.0f;
      Program.game.xRenderMaster.xDistortions.bEffectOn = true;
      OverlayRenderComponent orc = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
      Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(orc);
    }

    public override void Update() {
      ++this.iCounter;
      if (this.iFenceState == 1) {
        ++this.iFenceCounter;
        // Adds one part per row every third frame, so a 32-part bottom row takes 96 frames to
        // build.
        if (this.iFenceCounter % 3 == 0) {
          // Only clients add top parts here, because OnAdd already filled that row on the server.
          if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && this.lxFencePartsTop.Count <= 32) {
            SortedAnimated efPart = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(191 + 8 * this.lxFencePartsTop.Count, 933f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            efPart.xRenderComponent.fVirtualHeight = 0.0f;
            this.lxFencePartsTop.Add(efPart);
          }
          if (this.lxFencePartsBot.Count <= 32) {
            SortedAnimated efPart = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(447 - 8 * this.lxFencePartsBot.Count, 1192f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            efPart.xRenderComponent.fVirtualHeight = 0.0f;
            this.lxFencePartsBot.Add(efPart);
            // The rise ends when the bottom row reaches 32 parts, and no further parts are added
            // to either row after that.
            if (this.lxFencePartsBot.Count == 32)
              this.iFenceState = 0;
          }
        }
      }
      if (this.iFenceState == -1) {
        ++this.iFenceCounter;
        // Lowers one top part every third frame. At fence counters 1, 4, 7 the index i is 0, 1, 2,
        // and the state ends at the first i that has no part.
        if (this.iFenceCounter % 3 == 1) {
          int i = this.iFenceCounter / 3;
          if (this.lxFencePartsTop.Count > i)
            this.lxFencePartsTop[i].xRenderComponent.AsAnimated().SwitchAnimation(2);
          else
            this.iFenceState = 0;
        }
      }
      // Every fifth frame, a glitter particle starts 20 units behind a random direction and moves
      // along it, passing through the point 14 pixels above Naniva.
      if (this.iState == -4 && this.iCounter % 5 == 0) {
        Vector2 direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva].xTransform.v2Pos + new Vector2(0.0f, -14f) - direction * 20f, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, direction, 20, 4, 1f, RenderMaster.SubRenderLayer.Unregistered));
      }
      // Distortion rises linearly to 0.2 over frames 1 to 19, then falls back. For example, at
      // frame 40 the grade is (1 - 20/40) * 0.2 = 0.1. At frame 60 the control is discarded.
      if (this.iState == -3) {
        float num = 0.2f;
        if (this.iCounter < 20)
          Program.game.xRenderMaster.xDistortions.fDistortGrade = iCounter / 20f * num;
        else if (this.iCounter < 60)
          Program.game.xRenderMaster.xDistortions.fDistortGrade = (1f - (this.iCounter - 20) / 40f) * num;
        else if (this.iCounter == 60)
          Program.game.xRenderMaster.xDistortions = null;
      }
      // For frames 1 to 120, the two named NPCs move 0.5 pixels apart per frame, 60 pixels each in
      // total. Two smoke columns follow them across y 1644 to 1923, and the camera shakes every
      // tenth frame.
      if (this.iState == -2 && iCounter <= 120.0) {
        Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01].xTransform.v2Pos.X += 0.5f;
        Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02].xTransform.v2Pos.X -= 0.5f;
        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2((float)(137.0 + iCounter * 0.5), 1644f) + new Vector2(0.0f, CAS.RandomInVisual.Next(280)), SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, new Vector2(1f, 0.0f), 30, 20, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2((float)(502.0 - iCounter * 0.5), 1644f) + new Vector2(0.0f, CAS.RandomInVisual.Next(280)), SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, new Vector2(-1f, 0.0f), 30, 20, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
        if (this.iCounter % 10 == 0)
          Program.game.xCamera.SetShake(40);
      }
      // Server-only wind loop with a 600-frame cycle. A gust starts at frame 240 and another at
      // 540, each restarting the wind loop sound. Each gust lasts 240 frames, so the second one
      // continues past the wrap.
      if (this.iState == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
        if (this.iCounter == 240) {
          this.iWindState = 1;
          this.iWindCounter = 0;
          this.SendNetworkInstruction(11, iWindState);
          if (this.xAutumnWindLoopCue != null)
            this.xAutumnWindLoopCue.Stop();
          this.xAutumnWindLoopCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("WindLoop");
        }
        if (this.iCounter == 540) {
          this.iWindState = 3;
          this.iWindCounter = 0;
          this.SendNetworkInstruction(11, iWindState);
          if (this.xAutumnWindLoopCue != null)
            this.xAutumnWindLoopCue.Stop();
          this.xAutumnWindLoopCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("WindLoop");
        }
        if (this.iCounter == 600)
          this.iCounter = 0;
      }
      if (this.iState == 2) {
        Vector2 v2 = new Vector2(319f, 1041f);
        // Moves the camera one unit per frame toward (319, 1041) and snaps to that point once
        // within one unit, so the view never overshoots.
        if ((double)Vector2.Distance(this.v2CameraOverride, v2) > 1.0) {
          Vector2 v2_2 = Utility.Normalize(v2 - this.v2CameraOverride);
          this.v2CameraOverride += v2_2;
        }
        else
          this.v2CameraOverride = v2;
        Program.game.xCamera.OverrideViewPort(this.v2CameraOverride, -1f);
      }
      switch (this.iState) {
        // Same scheme as state 1, but gusts start at frames 240 and 600 in a 720-frame cycle. This
        // branch does not start the loop sound itself.
        case 4:
          if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
            if (this.iCounter == 240) {
              this.iWindState = 1;
              this.iWindCounter = 0;
              this.SendNetworkInstruction(11, iWindState);
            }
            if (this.iCounter == 600) {
              this.iWindState = 3;
              this.iWindCounter = 0;
              this.SendNetworkInstruction(11, iWindState);
            }
            if (this.iCounter == 720) {
              this.iCounter = 0;
              break;
            }
            break;
          }
          break;
        case 5:
          // Holds the view for 60 frames after the last wave, then opens the area through
          // instruction 1, which the server also forwards.
          if (this.iCounter == 60) {
            this.OnInstruction(1);
            break;
          }
          break;
      }
      // Server-only. For a key k, non-Pecko entries get a spawn effect at frame k, and all entries
      // at key k become enemies at frame k + 40.
      if (this.iSpawnState == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
        if (this.spawns.ContainsKey(this.iSpawnCounter)) {
          foreach (KeyValuePair<Vector2, EnemyCodex.EnemyTypes> kvpSpawn in this.spawns[this.iSpawnCounter]) {
            if (kvpSpawn.Value != EnemyCodex.EnemyTypes.Pecko)
              this.AddSpawnEffect(kvpSpawn.Key);
          }
        }
        if (this.spawns.ContainsKey(this.iSpawnCounter - 40)) {
          foreach (KeyValuePair<Vector2, EnemyCodex.EnemyTypes> kvpSpawn in this.spawns[this.iSpawnCounter - 40]) {
            Enemy objEnemy;
            if (kvpSpawn.Value == EnemyCodex.EnemyTypes.Pecko) {
              // Pecko enemies skip both the fade-in and the spawn effect, and are created with
              // their own extra arguments.
              objEnemy = Program.game._EntityMaster_AddEnemy(kvpSpawn.Value, kvpSpawn.Key, 1, 0.0f, false, Enemy.SpawnEffectType.None, 1f, 1104f, 579f);
            }
            else {
              bool bFadein = true;
              objEnemy = Program.game._EntityMaster_AddEnemy(kvpSpawn.Value, kvpSpawn.Key, 1, 0.0f, bFadein, Enemy.SpawnEffectType.Blink);
              // Other enemies are registered with the season-change bagman, but only if the bagman
              // in slot 0 is that type.
              if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0) && Program.game.xEntityMaster.dbyxBagmen[0] is SeasonChangeBagman)
                (Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).AddAffectedEntity(objEnemy);
            }
            this.lxSpawnedEnemies.Add(objEnemy);
          }
        }
        ++this.iSpawnCounter;
        // Once the counter reaches 200, the schedule ends and the wave-clear check below can run.
        if (this.iSpawnCounter >= 200)
          this.iSpawnState = 0;
      }
      // Each frame of a gust spawns one leaf. The colour cycles yellow, red, orange by counter
      // modulo 3, and the leaf moves at ten times the direction vector for 300 frames.
      if (this.iWindState != 0) {
        ++this.iWindCounter;
        Vector2 v2_3;
        switch (this.iWindState) {
          case 1:
            v2_3 = new Vector2(-20f, CAS.RandomInVisual.Next(360) + Program.game.xCamera.v2TopLeft.Y);
            break;
          case 2:
            v2_3 = new Vector2((float)(Program.game.xCamera.v2TopLeft.X + CAS.RandomInVisual.Next(640)), Program.game.xCamera.v2TopLeft.Y - 20f);
            break;
          default:
            v2_3 = new Vector2(660f, CAS.RandomInVisual.Next(360) + Program.game.xCamera.v2TopLeft.Y);
            break;
        }
        if (this.iWindCounter % 3 == 0)
          Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_3, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafYellow, Utility.AnimationDirectionToVector2(this.iWindState) * 10f, 300));
        if (this.iWindCounter % 3 == 1)
          Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_3, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafRed, Utility.AnimationDirectionToVector2(this.iWindState) * 10f, 300));
        if (this.iWindCounter % 3 == 2)
          Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_3, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafOrange, Utility.AnimationDirectionToVector2(this.iWindState) * 10f, 300));
        float num = 1f;
        Vector2 v2_4 = Utility.AnimationDirectionToVector2(this.iWindState);
        // Every player entity is shifted by one direction vector per frame. This shift happens on
        // every machine that has the gust running.
        foreach (PlayerView playerView in Program.game.dixPlayers.Values)
          playerView.xEntity.xTransform.v2Pos += v2_4 * num;
        // After 240 frames the gust ends and its loop sound is stopped and released.
        if (this.iWindCounter >= 240) {
          this.iWindCounter = 0;
          this.iWindState = 0;
          if (this.xAutumnWindLoopCue != null) {
            this.xAutumnWindLoopCue.Stop();
            this.xAutumnWindLoopCue = null;
          }
        }
      }
      // Wave progression runs only on non-clients, and only when no spawn schedule is running.
      if (this.iSpawnState != 0 || Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
        return;
      // Returns early while any spawned enemy is still alive.
      for (int index = 0; index < this.lxSpawnedEnemies.Count; ++index) {
        if (!this.lxSpawnedEnemies[index].bToBeDestroyed)
          return;
      }
      switch (this.iState) {
        case 2:
          ++this.iWavesDefeated;
          // The first clear queues wave two: four enemies with effects at frames 40 to 70, so
          // enemies appear at frames 80 to 110.
          if (this.iWavesDefeated == 1) {
            this.iSpawnState = 1;
            this.iSpawnCounter = 0;
            this.spawns.Clear();
            this.spawns.Add(40, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[40].Add(new Vector2(239f, 977f), EnemyCodex.EnemyTypes.SeasonKnight_Winter);
            this.spawns.Add(50, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[50].Add(new Vector2(402f, 977f), EnemyCodex.EnemyTypes.SeasonMage_Autumn);
            this.spawns.Add(60, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[60].Add(new Vector2(237f, 1156f), EnemyCodex.EnemyTypes.SeasonMage_Summer);
            this.spawns.Add(70, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[70].Add(new Vector2(416f, 1156f), EnemyCodex.EnemyTypes.SeasonKnight_Summer);
            return;
          }
          // The second clear queues wave three: six enemies, 20 frames apart, from frame 40 to
          // 140.
          if (this.iWavesDefeated == 2) {
            this.iSpawnState = 1;
            this.iSpawnCounter = 0;
            this.spawns.Clear();
            this.spawns.Add(40, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[40].Add(new Vector2(320f, 988f), EnemyCodex.EnemyTypes.SeasonKnight_Winter);
            this.spawns.Add(60, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[60].Add(new Vector2(259f, 1034f), EnemyCodex.EnemyTypes.SeasonKnight_Summer);
            this.spawns.Add(80, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[80].Add(new Vector2(259f, 1099f), EnemyCodex.EnemyTypes.SeasonKnight_Autumn);
            this.spawns.Add(100, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[100].Add(new Vector2(320f, 1140f), EnemyCodex.EnemyTypes.SeasonMage_Winter);
            this.spawns.Add(120, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[120].Add(new Vector2(375f, 1099f), EnemyCodex.EnemyTypes.SeasonMage_Summer);
            this.spawns.Add(140, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[140].Add(new Vector2(375f, 1034f), EnemyCodex.EnemyTypes.SeasonMage_Autumn);
            return;
          }
          // The third clear ends combat. Through state 5, this leads to instruction 1 after 60
          // frames.
          this.iState = 5;
          this.iCounter = 0;
          break;
      }
    }

    /// <summary>
    /// Plays the spawn effect locally. The server also forwards it as instruction 2, and clients
    /// receiving that instruction call this method again, which only plays the effect because they
    /// are not the server.
    /// </summary>
    private void AddSpawnEffect(Vector2 v2EffectPos) {
      Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
      if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
        return;
      this.SendNetworkInstruction(2, v2EffectPos.X, v2EffectPos.Y);
    }

    /// <summary>
    /// Starts the first wave: three knights with effects at frames 40, 70 and 100, so they appear
    /// at frames 80, 110 and 140.
    /// </summary>
    public void FirstSpawn() {
      this.iSpawnState = 1;
      this.iSpawnCounter = 0;
      this.spawns.Clear();
      this.spawns.Add(40, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
      this.spawns[40].Add(new Vector2(319f, 971f), EnemyCodex.EnemyTypes.SeasonKnight_Winter);
      this.spawns.Add(70, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
      this.spawns[70].Add(new Vector2(224f, 1072f), EnemyCodex.EnemyTypes.SeasonKnight_Summer);
      this.spawns.Add(100, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
      this.spawns[100].Add(new Vector2(405f, 1072f), EnemyCodex.EnemyTypes.SeasonKnight_Autumn);
    }

    /// <summary>
    /// Applies numbered phase changes. Instructions 0 and 1 rebroadcast themselves when run on the
    /// server, and instructions 2 and 11 carry their parameters in afParams.
    /// </summary>
    public override void OnInstruction(byte byInstructionID, params float[] afParams) {
      switch (byInstructionID) {
        case 0:
          // Closes the bottom of the arena and starts raising the fence. The camera override
          // begins at the local player's position, so the view drifts from there to the arena
          // centre.
          this.colBotOfCombatTrap = new BoxCollider(new Rectangle(152, 1188, 349, 101));
          Program.game.xCollisionMaster.RegisterStaticCollider(this.colBotOfCombatTrap);
          this.iFenceCounter = 0;
          this.iFenceState = 1;
          this.iState = 2;
          this.iCounter = 0;
          this.v2CameraOverride = CAS.LocalPlayer.xEntity.xTransform.v2Pos;
          this.FirstSpawn();
          // Destroys every dynamic object of the special auto-delayed thorn type.
          foreach (DynamicEnvironment dynamicEnvironment in Program.game.xEntityMaster.dixDynamicEnvironment.Values) {
            if (dynamicEnvironment.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_AutoDelayed_SeasonChangeSpecal)
              (dynamicEnvironment as DamagingCrateArchetype).Destroy();
          }
          if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
            break;
          this.SendNetworkInstruction(0);
          break;
        case 1:
          // Opens the top, plays the post-battle cutscene and lowers the top fence row.
          Program.game.xCollisionMaster.UnregisterCollider(this.colTopOfCombatTrap);
          Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_SeasonTemple_PostObstacleBattle);
          this.iFenceCounter = 0;
          this.iFenceState = -1;
          this.iState = 3;
          this.iCounter = 0;
          // Client creation is disabled and the ID pool is reset to 40000 around the load, so
          // objects from this file are numbered from 40000 onward.
          DynamicEnvironmentCodex.bClientCreationEnabled = false;
          DynamicEnvironment.iIDPool = 40000;
          int lastID1;
          Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/Zone014_SeasonChange/F3 Hinderbana_part02.gsf", false, Vector2.Zero, out lastID1);
          DynamicEnvironmentCodex.bClientCreationEnabled = true;
          this.bLoadedSecondThorns = true;
          if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
            break;
          this.SendNetworkInstruction(1);
          break;
        case 2:
          // Receives the server's spawn effect at the position given by the first two parameters.
          this.AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
          break;
        case 3:
          this.iState = 4;
          this.iCounter = 0;
          break;
        case 4:
          // Starts the haze fade and changes the season back to standard, centred 14 pixels above
          // Naniva.
          this.iState = -3;
          this.iCounter = 0;
          this.StartHaze();
          SeasonChangeBagman scb1 = Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>();
          scb1.ChangeSeason(RenderMaster.PlayfieldRenderPass.Standard, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva].xTransform.v2Pos + new Vector2(0.0f, -14f));
          break;
        case 5:
          this.iState = -2;
          this.iCounter = 0;
          break;
        case 6:
          this.iState = -1;
          this.iCounter = 0;
          int lastID2;
          // Loads part01 of the thorn layout with IDs numbered from 5000, under the same
          // bracketing as part02.
          DynamicEnvironmentCodex.bClientCreationEnabled = false;
          DynamicEnvironment.iIDPool = 5000;
          Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/Zone014_SeasonChange/F3 Hinderbana_part01.gsf", false, Vector2.Zero, out lastID2);
          DynamicEnvironmentCodex.bClientCreationEnabled = true;
          this.bLoadedFirstThorns = true;
          break;
        case 7:
          this.iState = -4;
          this.iCounter = 0;
          break;
        case 8:
          this.iState = 1;
          this.iCounter = 0;
          break;
        case 9:
          // Resets the encounter: the season returns to standard if needed, the two named NPCs are
          // put back at their starting spots, and part01 is loaded if it is not already present.
          this.iState = 0;
          if (RenderMaster.enPlayfieldPassOne != RenderMaster.PlayfieldRenderPass.Standard) {
            SeasonChangeBagman scb2 = Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>();
            scb2.ChangeSeason(RenderMaster.PlayfieldRenderPass.Standard, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva].xTransform.v2Pos + new Vector2(0.0f, -14f));
          }
          Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01].xTransform.v2Pos = new Vector2(159f, 246f);
          Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02].xTransform.v2Pos = new Vector2(421f, 246f);
          if (this.bLoadedFirstThorns)
            break;
          int lastID3;
          DynamicEnvironmentCodex.bClientCreationEnabled = false;
          DynamicEnvironment.iIDPool = 5000;
          Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/Zone014_SeasonChange/F3 Hinderbana_part01.gsf", false, Vector2.Zero, out lastID3);
          DynamicEnvironmentCodex.bClientCreationEnabled = true;
          this.bLoadedFirstThorns = true;
          break;
        case 10:
          Program.game.xCollisionMaster.UnregisterCollider(this.colTopOfCombatTrap);
          break;
        case 11:
          // Applies a gust sent by the server. The first parameter is the wind state, and the loop
          // sound is restarted.
          this.iWindCounter = 0;
          this.iWindState = (int)afParams[0];
          if (this.xAutumnWindLoopCue != null)
            this.xAutumnWindLoopCue.Stop();
          this.xAutumnWindLoopCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("WindLoop");
          break;
      }
    }
  }
}
