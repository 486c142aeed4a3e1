/*
 * Runs two rooms on the ghost ship's second floor. The bunk room controller builds spear fences,
 * fight colliders and a spawn queue sized by player count in OnAdd. StartFight, called directly or
 * by instruction 0, makes the colliders solid. Update then releases the queue one enemy at a time
 * on the host and calls EncounterWon, which the server relays to clients as instruction 1. The
 * mess hall controller bobs tables and the bridges between them, drops ambient twilight effects,
 * detects when the ladder platform puzzle is solved, shows player shadows over reverse colliders,
 * and makes players fall when twilight ends over one; the fall is broadcast as instruction 0 and
 * relayed by the server.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    /// <summary>
    /// Wave fight that only ends once every queued enemy has been spawned and defeated.
    /// </summary>
    public class GhostShip_F2_BunkRoomFightController : Bagman
    {
        /// <summary>
        /// Enemies alive in the fight; Update removes defeated ones, so the count is compared
        /// against the per-fight cap.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();
        /// <summary>
        /// Replaced in OnAdd; spawn positions are randomized inside it, and it becomes the home
        /// area of enemies other than skeletons and wizards.
        /// </summary>
        private Rectangle recFightBounds = new Rectangle(143, 114, 353, 183);
        /// <summary>
        /// The same collider objects are registered as outlines in OnAdd, as static colliders in
        /// StartFight, and unregistered in EncounterWon.
        /// </summary>
        public List<Collider> lcolFightColliders = new List<Collider>();
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();
        /// <summary>
        /// Ordered spawn queue; iEnemiesSpawned is the index of the next entry.
        /// </summary>
        private List<EnemyCodex.EnemyTypes> lenToSpawn = new List<EnemyCodex.EnemyTypes>();
        public bool bInFight = false;
        public int iEnemiesSpawned = 0;
        private int iCounter = 0;
        /// <summary>
        /// Set on the first fight tick with no live enemies; nothing shown clears it again.
        /// </summary>
        public bool bReachedZero = false;

        public GhostShip_F2_BunkRoomFightController()
        {
        }

        public override void OnAdd()
        {
            // Spawn area spans x 193–383 and y 247–513.
            recFightBounds = new Rectangle(193, 247, 190, 266);
            // Seven fence pieces 7 px apart along y 569, at x 295 through 337.
            for (int i = 0; i < 7; i++)
            {
                lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(295 + 7 * i, 569), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            }
            // Five fence pieces 5 px apart down x 165, at y 302 through 322.
            for (int i = 0; i < 5; i++)
            {
                lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(165, 302 + 5 * i), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            }

            // Registered only as outlines here; StartFight registers the same boxes as static
            // colliders once the fight begins.
            BoxCollider box = new BoxCollider(-179, 237, 349, 157);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(box);
            lcolFightColliders.Add(box);
            box = new BoxCollider(275, 567, 91, 41);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(box);
            lcolFightColliders.Add(box);

            //Fight setup
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            // The queue starts with a Skeleton. The two ">2" branches each add one entry, and so
            // do the two ">3" branches: 14 enemies for one or two players, 16 for three, 18 for
            // four or more.
            if (CAS.NumberOfPlayers > 2)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            }
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);
            if (CAS.NumberOfPlayers > 3)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            }
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);
            if (CAS.NumberOfPlayers > 2)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);
            }

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            if (CAS.NumberOfPlayers > 3)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            }
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);
            //End of fight setup
        }

        /// <summary>
        /// Clients skip all spawning and win logic; they learn of the win from the server's
        /// instruction 1.
        /// </summary>
        public override void Update()
        {
            if (bInFight == true && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Advances only during the fight, so the first spawn can happen on the 90th fight
                // tick at the earliest.
                iCounter++;

                int iMaxEnemiesInFight = 3;
                // Integer division gives a cap of 3 for one or two players and 4 for three to
                // five.
                iMaxEnemiesInFight += CAS.NumberOfPlayers / 3;

                int iTotalEnemyCount = lenToSpawn.Count;
                if (lxEnemies.Count == 0)
                {
                    bReachedZero = true;
                }
                // All four conditions must hold, so at most one enemy appears per 90 ticks and
                // only while below the cap.
                if (lxEnemies.Count < iMaxEnemiesInFight && iEnemiesSpawned < iTotalEnemyCount && bReachedZero == true
                    && iCounter % 90 == 0)
                {
                    SpawnEnemy();
                }
                // Decrementing i after RemoveAt rechecks the element that shifted into the freed
                // slot.
                for (int i = 0; i < lxEnemies.Count; i++)
                {
                    if (lxEnemies[i].bDefeated == true)
                    {
                        lxEnemies.RemoveAt(i);
                        i--;
                    }
                }
                // Pruning runs first, so defeating the last enemy ends the fight on that same
                // tick.
                if (lxEnemies.Count == 0 && iEnemiesSpawned >= iTotalEnemyCount)
                {
                    EncounterWon();
                }
            }
        }

        /// <summary>
        /// Reads the next queue entry and advances the index before spawning; the caller must keep
        /// iEnemiesSpawned below the queue length.
        /// </summary>
        public void SpawnEnemy()
        {
            EnemyCodex.EnemyTypes toSpawn = lenToSpawn[iEnemiesSpawned];
            iEnemiesSpawned++;

            // Skeletons keep their default home area. Wizards get a wider one, and other types get
            // the spawn rectangle.
            if (toSpawn == EnemyCodex.EnemyTypes.GhostShip_Skeleton)
            {
                Enemy enem = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Skeleton,
                    Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.Flicker, new float[1]);
                ((enem.xBehaviour as Behaviours.SkeletonAI).fAggroDistance) = 1000;
                lxEnemies.Add(enem);
            }
            else if (toSpawn == EnemyCodex.EnemyTypes.GhostShip_Wizard)
            {
                Enemy enem = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Wizard,
                    Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.Flicker, new float[1]);
                // Wizard home area spans x 166–476 and y 237–567.
                enem.xBehaviour.recHomeRectangle = new Rectangle(166, 237, 310, 330);
                ((enem.xBehaviour as Behaviours.WizardAI).fAggroDistance) = 1000;
                lxEnemies.Add(enem);
            }
            else
            {
                // The extra spawn parameter is 0 for a Hauntie and 1 for any other type.
                Enemy enem = Program.game._EntityMaster_AddEnemy(toSpawn, Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic),
                    1, 0, false, Enemy.SpawnEffectType.Flicker, new float[] { (toSpawn == EnemyCodex.EnemyTypes.GhostShip_Hauntie) ? 0 : 1 });
                enem.xBehaviour.recHomeRectangle = recFightBounds;
                lxEnemies.Add(enem);
                if (toSpawn == EnemyCodex.EnemyTypes.GhostShip_Hauntie)
                {
                    ((enem.xBehaviour as Behaviours.HauntieAI).fAggroDistance) = 1000;
                }
                else if (toSpawn == EnemyCodex.EnemyTypes.GhostShip_Crabby)
                {
                    ((enem.xBehaviour as Behaviours.CrabbyAI).fAggroDistance) = 1000;
                }
            }
        }

        /// <summary>
        /// Reached from Update on the host or from instruction 1 on clients. Clearing bInFight
        /// stops Update, and the flag stops StartFight from running again.
        /// </summary>
        public void EncounterWon()
        {
            bInFight = false;
            CAS.Flags.Add(FlagCodex.FlagID.GhostShip_BunkRoomFight_Won);
            foreach (SortedAnimated s in lxSpears)
            {
                // Animation 2 is played on every spear piece when the fight is won.
                s.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            foreach (Collider col in lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(col);
            }
            // Only the server forwards the win, so clients calling this from OnInstruction do not
            // resend it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }
        }

        /// <summary>
        /// Returns early if the fight was already won or is running, so colliders are never
        /// registered twice.
        /// </summary>
        public void StartFight()
        {
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_BunkRoomFight_Won))
            {
                return;
            }
            if (bInFight == true)
            {
                return;
            }
            bInFight= true;
            for (int i = 0; i < lcolFightColliders.Count; i++)
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolFightColliders[i]);
            }
        }

        /// <summary>
        /// Instruction 0 starts the fight and instruction 1 ends it as won; other IDs are ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                StartFight();
            }
            else if (byInstructionID == 1)
            {
                EncounterWon();
            }
        }
    }

    /// <summary>
    /// Mess hall effects, ladder platform puzzle and falls off the tables when twilight ends.
    /// </summary>
    public class GhostShip_F2_MessHallBagman : Bagman
    {
        /// <summary>
        /// Tables whose vertical render offset Update recomputes each tick; players on them are
        /// carried along.
        /// </summary>
        public List<RenderComponent> lxTables = new List<RenderComponent>();
        public List<BridgeVisual> lxBridgeVisuals = new List<BridgeVisual>();
        private int iCounter = 0;
        /// <summary>
        /// Last table offset seen for each player who has stood on a table, used to apply only the
        /// change per tick.
        /// </summary>
        public Dictionary<PlayerView, float> dxfPlayersOnTables = new Dictionary<PlayerView, float>();
        /// <summary>
        /// Only created when the puzzle is unsolved at OnAdd; Update deactivates it on solve.
        /// </summary>
        public Collider colUnsolvedPushPlatform;
        public DialogueInteractionTrigger xInspectPlatform;
        public ShowExamineIconTrigger xPlatformInspectIconTrigger;
        /// <summary>
        /// Started lazily in Update the first time each is null.
        /// </summary>
        public SoundSystem.CueWrapper cueEyeScanLoop = null, cueBridgeLoop = null;
        public Dictionary<PlayerView, StaticRenderComponent> dxrcPlayerShadows = new Dictionary<PlayerView, StaticRenderComponent>();
        /// <summary>
        /// Server-side count of ticks a remote player spends pushing at the platform; see Update.
        /// </summary>
        public int iClientFulFixCounter = 0;
        public GenericPushableThing xPushedPlatformWithLadder;
        public ClimbUp xRopeLadder;

        /// <summary>
        /// Orientation 0 tilts the bridge between two tables, and orientation 1 stretches it
        /// vertically.
        /// </summary>
        public class BridgeVisual
        {
            public byte byOrientation;
            public SortedAnimated xBridge;
            public RenderComponent xLeftTable;
            public RenderComponent xRightTable;

            public BridgeVisual(SortedAnimated xBridge, RenderComponent xLeftTable, RenderComponent xRightTable, byte byOrientation)
            {
                this.xBridge = xBridge;
                this.xLeftTable = xLeftTable;
                this.xRightTable = xRightTable;
                this.byOrientation = byOrientation;
            }
        }

        public override void OnAdd()
        {
            if (!CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_PlatformPuzzle_Solved))
            {
                colUnsolvedPushPlatform = new BoxCollider(616, 331, 58, 47);
                // Bit 0b10 is the same layer bit Update tests on each player's current collider
                // layer.
                colUnsolvedPushPlatform.ibitLayers = 0b10;
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colUnsolvedPushPlatform);
            }

            StaticRenderComponent rc;
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                // One hidden shadow per player present at OnAdd; players without an entry are
                // skipped by the ContainsKey checks in Update.
                rc = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
                Program.game.xRenderMaster.RegisterShadowLayer(rc, 60);
                rc.xTransform = new TransformComponent(Vector2.Zero);
                rc.v2Offset = new Vector2(8, 0);
                rc.fScale = 0.5f;
                // Stays invisible until Update finds the player over a reverse collider.
                rc.fAlpha = 0;
                dxrcPlayerShadows[xView] = rc;
            }
        }

        public override void Update()
        {
            iCounter++;

            //Start spooky sounds
            if (cueBridgeLoop == null)
            {
                cueBridgeLoop = Program.game.xSoundSystem.PlayTrackableInterfaceCue("GhostBridgeLoop");
            }
            if (cueEyeScanLoop == null)
            {
                cueEyeScanLoop = Program.game.xSoundSystem.PlayTrackableInterfaceCue("EyeScanningLoop");
            }
            //End of spooky sounds
            Vector2 v2Pos;
            SortedAnimated xA;
            // Every 60 ticks, four twilight-only drips fall at random x within fixed spans. For
            // example, the first lands at x 53–82 (Next(30) yields 0–29) and y 273.
            if (iCounter % 60 == 0)
            {
                v2Pos = new Vector2(590 - 537 + CAS.RandomInVisual.Next(30), 547 - 274);
                xA = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_Drop01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xA.xRenderComponent.AsAnimated().TurnToTwilightOnly();

                v2Pos = new Vector2(349 - 37 + CAS.RandomInVisual.Next(48), 652 - 292);
                xA = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_Drop01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xA.xRenderComponent.AsAnimated().TurnToTwilightOnly();

                v2Pos = new Vector2(562 - 37 + CAS.RandomInVisual.Next(48), 601 - 257);
                xA = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_Drop01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xA.xRenderComponent.AsAnimated().TurnToTwilightOnly();

                v2Pos = new Vector2(626 - 37 + CAS.RandomInVisual.Next(48), 497 - 281);
                xA = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_Drop01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xA.xRenderComponent.AsAnimated().TurnToTwilightOnly();
            }

            //Check if player can climb platform
            if (!CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_PlatformPuzzle_Solved))
            {
                // The puzzle counts as solved once the platform's x drops below 648. The ladder
                // then switches to animation 1 and becomes usable, the platform is locked, its
                // blocking collider is switched off and both inspect colliders shrink to 1×1 at
                // the origin.
                if (xPushedPlatformWithLadder.xTransform.v2Pos.X < 616 + 32)
                {
                    CAS.Flags.Add(FlagCodex.FlagID.GhostShip_PlatformPuzzle_Solved);
                    xRopeLadder.xRenderComponent.SwitchAnimation(1);
                    xRopeLadder.bActive = true;
                    xPushedPlatformWithLadder.bCantBePushed = true;
                    colUnsolvedPushPlatform.bIsActive = false;
                    xPlatformInspectIconTrigger.colHitbox = new BoxCollider(0, 0, 1, 1);
                    xInspectPlatform.colInteractCollider = new BoxCollider(0, 0, 1, 1);
                }
                // On the server, a remote player facing direction 3 inside x 704–716, y 384–409
                // raises the counter each tick, and any other tick lowers it. Reaching 20 pushes
                // the platform left once, and the jump to 1000000 means roughly a million idle
                // ticks would pass before 20 could be hit again.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    Rectangle rec = new Rectangle(672 + 32, 384, 13, 26);
                    bool b1 = false;
                    foreach (PlayerView xV in Program.game.dixPlayers.Values)
                    {
                        if (xV != CAS.LocalPlayer && xV.xEntity.byAnimationDirection == 3
                           && rec.Contains(Utility.Vector2ToPoint(xV.xEntity.xTransform.v2Pos)))
                        {
                            b1 = true;
                            break;
                        }
                    }
                    if (b1)
                    {
                        iClientFulFixCounter++;
                    }
                    else if (iClientFulFixCounter > 0)
                    {
                        iClientFulFixCounter--;
                    }
                    if (iClientFulFixCounter == 20)
                    {
                        iClientFulFixCounter = 1000000;
                        xPushedPlatformWithLadder.v2PushDir.X = -100;
                        xPushedPlatformWithLadder.CheckPushDir();
                    }
                }
            }

            // Players without layer bit 0b10 have their shadow hidden. Players with it get the
            // shadow and table handling; anyone mid-fall is left alone.
            foreach (PlayerView xPV in Program.game.dixPlayers.Values)
            {
                if ((xPV.xEntity.xCollisionComponent.ibitCurrentColliderLayer & 0b10) == 0)
                {
                    if (xPV.xEntity.xJumpDown == null)
                    {
                        if (dxrcPlayerShadows.ContainsKey(xPV))
                        {
                            dxrcPlayerShadows[xPV].fAlpha = 0;
                        }
                    }
                }
                else
                {
                    if (xPV.xEntity.xJumpDown == null)
                    {
                        if (dxrcPlayerShadows.ContainsKey(xPV))
                        {
                            bool b1 = false;
                            foreach (Collider xCol in Program.game.xEntityMaster.xTwilightControl.lcolReverseColliders)
                            {
                                // Each reverse collider is forced active only for the test, and
                                // its previous state is restored on both exit paths.
                                bool bWasActive = xCol.bIsActive;
                                xCol.bIsActive = true;
                                // The probe sphere uses the local player's position and layer for
                                // every player checked.
                                SphereCollider xBall = new SphereCollider(1, CAS.LocalPlayer.xEntity.xTransform.v2Pos, 0, this);
                                xBall.ibitLayers = CAS.LocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                                if (Program.game.xCollisionMaster.TryCollision(xCol, xBall))
                                {
                                    xCol.bIsActive = bWasActive;
                                    b1 = true;
                                    break;
                                }
                                xCol.bIsActive = bWasActive;
                            }
                            if (b1)
                            {
                                dxrcPlayerShadows[xPV].fAlpha = 1;
                                // Shadow is drawn 46 px below the player's position.
                                dxrcPlayerShadows[xPV].xTransform.v2Pos = xPV.xEntity.xTransform.v2Pos + new Vector2(0, 46);
                            }
                            else
                            {
                                dxrcPlayerShadows[xPV].fAlpha = 0;
                            }
                        }
                    }

                    RenderComponent xTable = null;
                    Point pos = Utility.Vector2ToPoint(xPV.xEntity.xTransform.v2Pos);
                    foreach (RenderComponent xTable2 in lxTables)
                    {
                        Rectangle rec = xTable2.GetBounds();
                        if (rec.Contains(pos))
                        {
                            xTable = xTable2;
                            break;
                        }
                    }
                    // Off a table, the render offset is folded into the real Y and zeroed. The
                    // dictionary entry stays, and on later ticks the offset is already 0, so the
                    // repeat adds nothing.
                    if (xTable == null)
                    {
                        if (dxfPlayersOnTables.ContainsKey(xPV))
                        {
                            xPV.xEntity.xTransform.v2Pos.Y += xPV.xEntity.xRenderComponent.v2OffsetRenderPos.Y;
                            xPV.xEntity.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        }
                    }
                    else
                    {
                        // Applies only the table's movement since last tick; a table going from -1
                        // to 1 lowers the player's offset by 2. The first tick on a table only
                        // records the value.
                        if (dxfPlayersOnTables.ContainsKey(xPV))
                        {
                            xPV.xEntity.xRenderComponent.v2OffsetRenderPos.Y += xTable.v2OffsetRenderPos.Y - dxfPlayersOnTables[xPV];
                            dxfPlayersOnTables[xPV] = xTable.v2OffsetRenderPos.Y;
                        }
                        else
                        {
                            dxfPlayersOnTables.Add(xPV, xTable.v2OffsetRenderPos.Y);
                        }
                    }
                }
            }
            // Tables bob on a 180-tick cycle, phased by x position, with a rounded amplitude of 2,
            // so offsets run -2 to 2. For example, a = 45 gives sin(π/2)·2 = 2.
            int iFullRot = 180;
            int iPos = iCounter % iFullRot;
            foreach (RenderComponent xTable in lxTables)
            {
                int a = (iPos + (int)xTable.xTransform.v2Pos.X) % iFullRot;
                xTable.v2OffsetRenderPos.Y = (float)System.Math.Round(System.Math.Sin(((double)a / iFullRot) * System.Math.PI * 2) * 2);
            }
            foreach (BridgeVisual brVis in lxBridgeVisuals)
            {
                // The bridge sits at whichever offset is nearer zero when both tables share a
                // sign, else at 0, and tilts 0.025 per pixel of difference. For example, f1 -2 and
                // f2 1 give offset 0 and rotation 0.075.
                if (brVis.byOrientation == 0)
                {
                    float f1 = (int)brVis.xLeftTable.v2OffsetRenderPos.Y;
                    float f2 = (int)brVis.xRightTable.v2OffsetRenderPos.Y;
                    float f3 = 0f;
                    if (f1 < 0 && f2 < 0)
                    {
                        f3 = System.Math.Max(f1, f2);
                    }
                    else if (f1 > 0 && f2 > 0)
                    {
                        f3 = System.Math.Min(f1, f2);
                    }
                    brVis.xBridge.xRenderComponent.v2OffsetRenderPos.Y = f3;
                    if (f1 < f2)
                    {
                        brVis.xBridge.xRenderComponent.fRotation = 0.025f * MathHelper.Distance(f1, f2);
                    }
                    else if (f1 > f2)
                    {
                        brVis.xBridge.xRenderComponent.fRotation = -0.025f * MathHelper.Distance(f1, f2);
                    }
                    else
                    {
                        brVis.xBridge.xRenderComponent.fRotation = 0;
                    }
                }
                else if (brVis.byOrientation == 1)
                {
                    // The bridge follows the left table and stretches by the height difference
                    // over one cell. With a 32 px cell and dif 2, the Y scale is 1.0625.
                    float f1 = (int)brVis.xLeftTable.v2OffsetRenderPos.Y;
                    float f2 = (int)brVis.xRightTable.v2OffsetRenderPos.Y;
                    float f3 = f1;
                    brVis.xBridge.xRenderComponent.v2OffsetRenderPos.Y = f3;
                    float dif = f2 - f1;
                    brVis.xBridge.xRenderComponent.v2Scale.Y = 1 + (1f / brVis.xBridge.xRenderComponent.AsAnimated().GetCurrentAnimation().iCellHeight) * dif;
                }
            }
        }

        /// <summary>
        /// Puts the player into a locked drop toward y + 48 with colliders off and the pet hidden.
        /// Only the local player broadcasts, so replays from OnInstruction do not echo.
        /// </summary>
        public void FallDown(PlayerView xView)
        {
            JumpDown j = new JumpDown();
            // All SetInfo arguments are passed exactly as given; only the target y depends on the
            // player.
            j.SetInfo(Rectangle.Empty, 1, 0, xView.xEntity.xTransform.v2Pos.Y + 48, 0x2);
            if (xView.xViewStats.bIsDead == false)
            {
                // Dead players keep their current animation.
                xView.xEntity.xRenderComponent.SwitchAnimation(86, Animation.CancelOptions.IgnoreIfPlaying);
            }
            xView.xEntity.xRenderComponent.fVirtualHeight = 45;
            Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(xView.xEntity.xRenderComponent, 20, 45, 0, 0), true);
            xView.xEntity.xJumpDown = j;
            xView.xEntity.EnterLockedState();
            xView.xEntity.xInput.Reset();
            xView.xEntity.iJumpOrClimbProgress = 28;
            // Moving y by 16 plus the offset while setting the offset to -16 keeps the drawn
            // position unchanged. For example, y 300 with offset 2 becomes y 318 with offset -16,
            // still drawn at 302.
            xView.xEntity.xTransform.v2Pos.Y += 16 + xView.xEntity.xRenderComponent.v2OffsetRenderPos.Y;
            xView.xEntity.xRenderComponent.v2OffsetRenderPos.Y = -16;
            xView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            NPC xPet = Program.game._Pet_FindPetInstanceOfOwner(xView);
            if (xPet != null)
            {
                (xPet.xBehaviour as Behaviours.PetAI).TurnInvisible(false);
            }
            if (xView == CAS.LocalPlayer)
            {
                SendNetworkInstruction(0x00, xView.xEntity.byPlayerNumberOnServer, xView.xEntity.xTransform.v2Pos.X, xView.xEntity.xTransform.v2Pos.Y);
            }
        }

        /// <summary>
        /// The server forwards instruction 0 with the same parameters to clients, then every
        /// receiver replays the fall for the named player unless that player is local, since the
        /// local player already fell.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(0, afParams[0], afParams[1], afParams[2]);
                }
                // Parameter 0 is the player number and parameters 1 and 2 are the position at the
                // moment of the fall.
                PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                if (xView != null)
                {
                    if (xView != CAS.LocalPlayer)
                    {
                        xView.xEntity.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));
                        FallDown(xView);
                    }
                }
            }
        }

        /// <summary>
        /// While a blink is charging, its three check colliders are moved to the player's current
        /// position. Then, when leaving twilight, the local player falls if standing on any reverse
        /// collider.
        /// </summary>
        public override void OnTwilightShift(bool bIntoTwilight)
        {
            if (CAS.LocalPlayer.xEntity.xCurrentSpellCharge is BlinkSpellCharge) //If you're currently doing a blink, set the position properly
            {
                BlinkSpellCharge xSC = (BlinkSpellCharge)CAS.LocalPlayer.xEntity.xCurrentSpellCharge;
                xSC.colCheckCollider.xMountTransform.v2Pos = CAS.LocalPlayer.xEntity.xTransform.v2Pos;
                xSC.colCheckColliderAdjusted.xMountTransform.v2Pos = CAS.LocalPlayer.xEntity.xTransform.v2Pos;
                xSC.colHeightMan.xMountTransform.v2Pos = CAS.LocalPlayer.xEntity.xTransform.v2Pos;
            }

            // Light shift direction 6 skips the fall check entirely.
            if (bIntoTwilight == false && CAS.LocalPlayer.xEntity.byLightShiftDir != 6)
            {
                foreach (Collider xCol in Program.game.xEntityMaster.xTwilightControl.lcolReverseColliders)
                {
                    // Each collider is activated for the test and left inactive afterwards.
                    xCol.bIsActive = true;
                    SphereCollider xBall = new SphereCollider(1, CAS.LocalPlayer.xEntity.xTransform.v2Pos, 0, this);
                    xBall.ibitLayers = CAS.LocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                    if (Program.game.xCollisionMaster.TryCollision(xCol, xBall))
                    {
                        FallDown(CAS.LocalPlayer);
                    }
                    xCol.bIsActive = false;
                    // Stops after the first collider once a fall is under way, so FallDown runs at
                    // most once per shift.
                    if (CAS.LocalPlayer.xEntity.xJumpDown != null)
                    {
                        break;
                    }
                }
            }
        }
    }
}
