/*
 * Part of the tower end-game bagman that puts cutscene and puzzle pieces into the world: it fades
 * companion NPCs and summoned clouds in or out, gathers render components that ride the elevator,
 * places bosses at offsets from FirstBattlesOffset, and builds the three puzzle-hub exits relative
 * to rcPuzzleHubBkg. Every method acts through the shared Program.game masters (entity watchers,
 * render, collision, level, cutscene) and fills instance lists such as lrcToMoveWithElevator,
 * lxCandlesForPuzzleExits and the lcol exit lists, which other code can then walk.
 * HidePetsAndStuff and ShowPetsAndStuff work as a pair: one raises the block flags that the other
 * clears. Each puzzle door method runs at most once per level, guarded by a marker key in
 * dsxNamedEntities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;
namespace Bagmen
{
    public partial class EndGame_TowerBaseBagman : Bagman
    {
        /// <summary>
        /// Fades back in what HidePetsAndStuff faded out, and clears the block flags it raised. A
        /// fade-in watcher is added only when alpha is below 1, so a component that is already
        /// fully visible gets no watcher.
        /// </summary>
        public static void ShowPetsAndStuff()
        {
            foreach (NPC xNPC in Program.game.dixNPCList.Values)
            {
                // The test is on the behaviour type, so any NPC whose AI derives from
                // FrostyFriendBaseAI is affected, whatever its NPC type.
                if (xNPC.xBehaviour is Behaviours.FrostyFriendBaseAI)
                {
                    (xNPC.xBehaviour as Behaviours.FrostyFriendBaseAI).bBlockFadeCheck = false;
                    if (xNPC.xRenderComponent.fAlpha < 1.0f)
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xNPC.xRenderComponent, 8, 1.0f, 0.0f, 0), true);
                }
            }

            foreach(ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                // The instance is picked by its enType and then cast with 'as'; if an instance of
                // this type is not a _Spells_CloudInstance, the cast yields null and the member
                // access throws a NullReferenceException.
                if (xSpell.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                {
                    (xSpell as _Spells_CloudInstance).bBlockAlphaChanges = false;

                    // This fades in the cloud's main render component and its shadow component,
                    // both of which HidePetsAndStuff fades out.
                    if (xSpell.xRenderComponent.fAlpha < 1.0f)
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xSpell.xRenderComponent, 8, 1.0f, 0.0f, 0), true);
                    if ((xSpell as _Spells_CloudInstance).xShadowComponent.fAlpha < 1.0f)
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent((xSpell as _Spells_CloudInstance).xShadowComponent, 8, 1.0f, 0.0f, 0), true);
                }
            }
        }

        /// <summary>
        /// Raises bBlockFadeCheck and bBlockAlphaChanges on the same NPCs and clouds that
        /// ShowPetsAndStuff handles, then fades them out over 8. Unlike the show path, there is no
        /// alpha test: a fade-out watcher is added even when the component is already invisible.
        /// </summary>
        public static void HidePetsAndStuff()
        {
            foreach (NPC xNPC in Program.game.dixNPCList.Values)
            {
                if (xNPC.xBehaviour is Behaviours.FrostyFriendBaseAI)
                {
                    (xNPC.xBehaviour as Behaviours.FrostyFriendBaseAI).bBlockFadeCheck = true;

                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xNPC.xRenderComponent, 8, 1.0f, 0.0f), true);
                }
            }

            foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xSpell.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                {
                    (xSpell as _Spells_CloudInstance).bBlockAlphaChanges = true;
                    
                    // Both the cloud body and its shadow get their own watcher; otherwise the
                    // shadow would stay visible under a hidden cloud.
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xSpell.xRenderComponent, 8, 1.0f, 0.0f), true);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent((xSpell as _Spells_CloudInstance).xShadowComponent, 8, 1.0f, 0.0f), true);
                }
            }
        }

        /// <summary>
        /// Rebuilds lrcToMoveWithElevator from scratch from three sources: each player's pet, NPCs
        /// of a fixed set of types, and cloud or plant spell instances. Nothing removes repeats, so
        /// a player's pet whose type is also in the list enters twice.
        /// </summary>
        public void FindStuffOnElevator()
        {
            // Cleared first, so calling again does not stack entries from an earlier call.
            lrcToMoveWithElevator.Clear();

            // Only when a cutscene is running: its cloud position list is replaced with four zero
            // vectors.
            if (Program.game.xCutsceneMaster.xActiveCutscene != null)
                Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions =
                    new List<Vector2>() { Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero };

            NPC xPet;
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                // Returns null for a player with no pet; the check below skips those players.
                xPet = Program.game._Pet_FindPetInstanceOfOwner(xView);

                if (xPet != null)
                    lrcToMoveWithElevator.Add(xPet.xRenderComponent);
            }

            foreach (NPC xNPC in Program.game.dixNPCList.Values)
            {
                // Matched by exact NPC type, not by behaviour, so a new pet type rides the
                // elevator only once it is added to this chain.
                if (xNPC.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv1 ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv2 ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv3 ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Blue ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Green ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Red ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Orange ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_FireballFae ||
                    xNPC.enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead ||
                    xNPC.enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead_GhostVersion ||
                    xNPC.enType == NPCCodex.NPCTypes.Fae_Mesido)
                        lrcToMoveWithElevator.Add(xNPC.xRenderComponent);
            }

            foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                // Only these two spell types are collected; other active spell instances stay
                // where they are.
                if (xSpell.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud ||
                    xSpell.enType == SpellCodex.SpellTypes._Magic_Earth_SummonPlant)
                    lrcToMoveWithElevator.Add(xSpell.xRenderComponent);
            }
        }

        /// <summary>
        /// Builds a one-animation chameleon effect over the mirror and stores it in xMirrorGrid. It
        /// reads xMirror, so the mirror must already exist. Each call overwrites xMirrorGrid
        /// without removing the previous grid.
        /// </summary>
        public void CreateMirrorAttackGrid()
        {
            // Keyed by animation id; id 0 is the only animation this effect can switch to.
            Dictionary<ushort, SoG.Animation> dixAnims = new Dictionary<ushort, SoG.Animation>();

            // The instruction fires over frames 1 to 4 and applies a SkipFrameFractions event with
            // value 1.
            dixAnims[0] = new SoG.Animation(0, 1, Program.game.Content.Load<Texture2D>("Sprites/Monster/Special/Tower Mirror/WakeUp/ShardGrid"),
                new Vector2(108, 68), 4, 28, 217, 154, 0, 0, 7, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, new float[] { 1, 4 }),
                new AnimInsEvent(AnimInsEvent.EventType.SkipFrameFractions, new float[] { 1 })));

            // The grid sits 40 pixels above the mirror's position, e.g. a mirror at (500, 300)
            // puts it at (500, 260).
            xMirrorGrid = Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(xMirror.xTransform.v2Pos + new Vector2(0, -40),
                0, dixAnims));

            // A time warp of 3 changes how fast the looping grid animation plays, compared with
            // the default.
            xMirrorGrid.xRenderComponent.AsAnimated().fAnimationTimeWarp = 3;

            // Copies the mirror's render offset, so grid and mirror are drawn with the same shift.
            xMirrorGrid.xRenderComponent.v2OffsetRenderPos = xMirror.xRenderComponent.v2OffsetRenderPos;

            // Unregister drops whatever render registration the effect already has before
            // RegisterBackground, so the grid is drawn only from the background list.
            xMirrorGrid.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterBackground(xMirrorGrid.xRenderComponent);
        }

        /// <summary>
        /// Cancels every tracked mirror summon watcher and then forgets them all.
        /// </summary>
        public void CancelSummonEffects()
        {
            foreach (Watchers.MirrorSummonEffectControlWatcher xWatcher in lxCurrentMirrorSummonWatchers)
            {
                xWatcher.Cancel();
            }

            // Done after the loop, because changing a List while foreach walks it throws an
            // InvalidOperationException.
            lxCurrentMirrorSummonWatchers.Clear();
        }

        /// <summary>
        /// Restarts animation 0, sets both position fields of the transform, clears the cutscene
        /// break flag, and starts the "BossRush" song.
        /// </summary>
        public void SpawnShadowSlime()
        {
            xShadowSlime.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            // SetBoth sets the current and previous positions together, at FirstBattlesOffset +
            // (326, 166).
            xShadowSlime.xTransform.SetBoth(FirstBattlesOffset + new Vector2(326, 166));

            // Clears bBreak on the cutscene master; SpawnTerrorWeed, SpawnPhaseMen and
            // SpawnPuzzleDoor_Top also clear it, while SpawnPowerFlower and SpawnTessen leave it
            // as it is.
            Program.game.xCutsceneMaster.bBreak = false;

            CAS.SoundSystem.PlaySong("BossRush", false);
        }

        public void SpawnTerrorWeed()
        {
            xTerrorWeed.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
            // The position must be set before ChangeSeasonToMirror, which reads it: with an offset
            // of (0, 0), the weed sits at (324, 167) and the season change starts at (324, 155).
            xTerrorWeed.xTransform.SetBoth(FirstBattlesOffset + new Vector2(324, 167));

            Program.game.xCutsceneMaster.bBreak = false;

            ChangeSeasonToMirror();
        }

        public void ChangeSeasonToMirror()
        {
            // Takes its origin from xTerrorWeed's current position plus (0, -12), so calling this
            // on its own before SpawnTerrorWeed has placed the weed uses whatever position the
            // weed has at that moment.
            xHydraBag.xSeasonChangeBagman.ChangeSeason(RenderMaster.PlayfieldRenderPass.Special_Mirror, xTerrorWeed.xTransform.v2Pos + new Vector2(0, -12), false);
        }

        public void SpawnPhaseMen()
        {
            // The two are placed level with each other at y + 186, at x + 178 and x + 460, so they
            // are 282 apart.
            xPhaseManA.xTransform.SetBoth(FirstBattlesOffset + new Vector2(178, 186));
            xPhaseManB.xTransform.SetBoth(FirstBattlesOffset + new Vector2(460, 186));

            Program.game.xCutsceneMaster.bBreak = false;
        }

        /// <summary>
        /// Builds the top puzzle exit. It adds a zoning field, two side colliders, a door, a carpet
        /// and six candles, unless the TopBookshelf flag is set, in which case it only sends
        /// instruction 91 with value 1.
        /// </summary>
        public void SpawnPuzzleDoor_Top()
        {
            // A key in dsxNamedEntities serves as the run-once marker; its value is null, so only
            // ContainsKey is meaningful here.
            if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("TopPuzSpawned"))
                return;

            // Written before either branch, so a second call is skipped even when the solved
            // branch ran.
            Program.game.xLevelMaster.dsxNamedEntities["TopPuzSpawned"] = null;


            // Copied once at the start, so all fades below follow the same choice for this call.
            bool bIsInstant = bPuzzleDoorSpawnIsInstant;

            Program.game.xCutsceneMaster.bBreak = false;

            if (!CAS.Flags.Contains(FlagCodex.FlagID.EndgamePruple_Solved_TopBookshelf))
            {
                // Zone strip from hub x + 373 to 416, y + 321 to 329. The colliders below cover x
                // + 352 to 379 and 411 to 438, which leaves a 32-wide opening from 379 to 411
                // inside the strip.
                Rectangle recExitZoneBlock = new Rectangle((int)(rcPuzzleHubBkg.xTransform.v2Pos.X + 373),
                    (int)(rcPuzzleHubBkg.xTransform.v2Pos.Y + 321), 43, 8);

                Level.ZoningField xPuzzleExitA = new Level.ZoningField(recExitZoneBlock,
                    Level.ZoneEnum.Endgame_Tower_PuzzleA, 0);

                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Add(xPuzzleExitA);

                BoxCollider colTop = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 352, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 308, 27, 36);
                Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
                // Kept in lcolTopPuzzleExit, so code elsewhere can reach these colliders after
                // registration.
                lcolTopPuzzleExit.Add(colTop);

                colTop = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 411, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 308, 27, 36);
                Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
                lcolTopPuzzleExit.Add(colTop);

                
                // The transform holds hub + (335, 238) + (60, 87) = hub + (395, 325), and v2Offset
                // is set to the same (60, 87) below; change both together or the door moves.
                StaticRenderComponent_Blurrable xDoor = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/TopExit_Base"),
                    new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(335, 238) + new Vector2(60, 87)));

                xDoor.v2Offset = new Vector2(60, 87);

                // The door is registered as an animated copy made from the static component, and
                // rcPuzzleExit_Top keeps that copy.
                AnimatedRenderComponent xRenderDoor = AnimatedRenderComponent.FromStatic(xDoor);

                Program.game.xRenderMaster.RegisterBackground(xRenderDoor);
                rcPuzzleExit_Top = xRenderDoor;
                // Unlike the right and left doors, the top door's static source component, not the
                // animated copy, is added to lrcBackgroundParts.
                lrcBackgroundParts.Add(xDoor);

                StaticRenderComponent_Blurrable xDoorA = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/TopCarpet"),
                    new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(349, 325)));

                xDoorA.v2Offset = Vector2.Zero;
                Program.game.xRenderMaster.RegisterBackground(xDoorA);
                lrcBackgroundParts.Add(xDoorA);

                // When not instant, the carpet starts at alpha 0 and a white fade-in watcher with
                // value 10 brings it in.
                if (!bIsInstant)
                {
                    xDoorA.fAlpha = 0;

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xDoorA, 10));
                }

                // Left and right candle rows mirror each other across hub x = 396: 323 and 469,
                // 294 and 498, 267 and 525, each pair sharing the same y.
                List<Vector2> lv2Candles = new List<Vector2>() {
                    new Vector2(323, 325),
                    new Vector2(294, 333),
                    new Vector2(267, 342)};

                List<Vector2> lv2Candles2 = new List<Vector2>() {
                    new Vector2(469, 325),
                    new Vector2(498, 333),
                    new Vector2(525, 342)};

                
                // Both lists must have the same length, because the loop indexes lv2Candles2 with
                // the count of lv2Candles.
                for (int i = 0; i < lv2Candles.Count; ++i)
				{
                    Vector2 v2Candle = lv2Candles[i] + rcPuzzleHubBkg.xTransform.v2Pos;
                    SortedAnimated xCandle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Candle, 
                        new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Inside/church_candleA"), new Vector2(7, 30), 4, 5, 14, 38, 
                        0, 0, 8, Animation.LoopSettings.Looping)));

                    if (!bIsInstant)
                    {
                        xCandle.xRenderComponent.fAlpha = 0;

                        // The third argument grows with i as 10, 20, 30, and both candles of a
                        // pair get the same value, so the pairs step outward together.
                        Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xCandle.xRenderComponent, 10, 10 + i * 10));
                    }

                    lxCandlesForPuzzleExits.Add(xCandle);

                    v2Candle = lv2Candles2[i] + rcPuzzleHubBkg.xTransform.v2Pos;
                    xCandle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Candle,
                        new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Inside/church_candleA"), new Vector2(7, 30), 4, 5, 14, 38,
                        0, 0, 8, Animation.LoopSettings.Looping)));

                    if (!bIsInstant)
                    {
                        xCandle.xRenderComponent.fAlpha = 0;

                        Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xCandle.xRenderComponent, 10, 10 + i * 10));
                    }

                    lxCandlesForPuzzleExits.Add(xCandle);
                }
            }
            else
            {
                // In the solved case, none of the exit pieces are built, and the bagman receives
                // instruction 91 with value 1.
                OnInstruction(91, 1);
            }
        }

        /// <summary>
        /// Builds the right-side exit with zone Endgame_Tower_PuzzleC when the LeftBookshelf flag
        /// is not set; otherwise it draws a dark floor rectangle and sends instruction 91 with
        /// value 2.
        /// </summary>
        public void SpawnPuzzleDoor_Right()
        {
            if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("RightPuzSpawned"))
                return;

            Program.game.xLevelMaster.dsxNamedEntities["RightPuzSpawned"] = null;


            bool bIsInstant = bPuzzleDoorSpawnIsInstant;

            Vector2 v2DoorOffset = new Vector2(19, 90);

            if (!CAS.Flags.Contains(FlagCodex.FlagID.EndgamePruple_Solved_LeftBookshelf))
            {
                // Vertical zone strip at hub x + 703 to 711, y + 508 to 557. The colliders below
                // span y + 494 to 506 and 559 to 571, which leaves a 53-high opening from 506 to
                // 559 around the strip.
                Level.ZoningField xPuzzleExitA = new Level.ZoningField(new Rectangle((int)(rcPuzzleHubBkg.xTransform.v2Pos.X + 703),
                    (int)(rcPuzzleHubBkg.xTransform.v2Pos.Y + 508), 8, 49),
                    Level.ZoneEnum.Endgame_Tower_PuzzleC, 0);

                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Add(xPuzzleExitA);

                BoxCollider colTop = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 660, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 494, 44, 12);
                Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
                lcolRightPuzzleExit.Add(colTop);

                colTop = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 660, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 559, 44, 12);
                Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
                lcolRightPuzzleExit.Add(colTop);


                // Transform at hub + (674, 454) + (19, 90) = hub + (693, 544), with v2Offset set
                // to the same (19, 90).
                StaticRenderComponent xDoor = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/RightExit_Base"),
                    new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(674, 454) + v2DoorOffset));

                xDoor.v2Offset = v2DoorOffset;;

                AnimatedRenderComponent xRenderDoor = AnimatedRenderComponent.FromStatic(xDoor);

                Program.game.xRenderMaster.RegisterBackground(xRenderDoor);
                rcPuzzleExit_Right = xRenderDoor;

                StaticRenderComponent_Blurrable xDoorA = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/RightCarpet"),
                    new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(499, 507)));

                xDoorA.v2Offset = Vector2.Zero;
                Program.game.xRenderMaster.RegisterBackground(xDoorA);
                lrcBackgroundParts.Add(xDoorA);

                if (!bIsInstant)
                {
                    xDoorA.fAlpha = 0;

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xDoorA, 10));
                }

                Vector2 v2Candle = new Vector2(668, 499) + rcPuzzleHubBkg.xTransform.v2Pos;
                SortedAnimated xCandle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Candle,
                    new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Inside/church_candleA"), new Vector2(7, 30), 4, 5, 14, 38,
                    0, 0, 8, Animation.LoopSettings.Looping)));

                if (!bIsInstant)
                {
                    xCandle.xRenderComponent.fAlpha = 0;

                    // Both right candles get the same value of 10, unlike the top row's staggered
                    // values.
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xCandle.xRenderComponent, 10, 10));
                }

                lxCandlesForPuzzleExits.Add(xCandle);


                v2Candle = new Vector2(668, 565) + rcPuzzleHubBkg.xTransform.v2Pos;
                xCandle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Candle,
                    new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Inside/church_candleA"), new Vector2(7, 30), 4, 5, 14, 38,
                    0, 0, 8, Animation.LoopSettings.Looping)));

                if (!bIsInstant)
                {
                    xCandle.xRenderComponent.fAlpha = 0;

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xCandle.xRenderComponent, 10, 10));
                }

                lxCandlesForPuzzleExits.Add(xCandle);
            }
            else
            {
                // Placed from the static PuzzleFloorOffset, not from rcPuzzleHubBkg, as a 67 by
                // 130 rectangle starting at offset + (675, 447).
                RectangleRenderComponent xCarpet = new RectangleRenderComponent(
                    new Rectangle((int)(EndGame_TowerBaseBagman.PuzzleFloorOffset.X + 675),
                    (int)(EndGame_TowerBaseBagman.PuzzleFloorOffset.Y + 447),
                    67, 130), new Color(33, 35, 30));

                Program.game.xRenderMaster.RegisterBelowSorted(xCarpet);

                // Tracked so it can be unregistered when the puzzle is left; RegisterBelowSorted
                // alone keeps it drawn.
                lrcToUnregisterAfterPuzzleLeave.Add(xCarpet);

                OnInstruction(91, 2);
            }
        }


        /// <summary>
        /// Mirror of SpawnPuzzleDoor_Right for the left side: it checks the RightBookshelf flag,
        /// uses zone Endgame_Tower_PuzzleB, and sends instruction 91 with value 0 in the solved
        /// case.
        /// </summary>
        public void SpawnPuzzleDoor_Left()
        {
            if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("LeftPuzSpawned"))
                return;

            Program.game.xLevelMaster.dsxNamedEntities["LeftPuzSpawned"] = null;


            bool bIsInstant = bPuzzleDoorSpawnIsInstant;

            Vector2 v2DoorOffset = new Vector2(19, 90);

            if (!CAS.Flags.Contains(FlagCodex.FlagID.EndgamePruple_Solved_RightBookshelf))
            {
                // Zone strip at hub x + 81 to 89, y + 507 to 556. The colliders below span y + 494
                // to 506 and 560 to 572, which leaves a 54-high opening.
                Level.ZoningField xPuzzleExitA = new Level.ZoningField(new Rectangle((int)(rcPuzzleHubBkg.xTransform.v2Pos.X + 81),
                    (int)(rcPuzzleHubBkg.xTransform.v2Pos.Y + 507), 8, 49),
                    Level.ZoneEnum.Endgame_Tower_PuzzleB, 0);

                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Add(xPuzzleExitA);

                BoxCollider colTop = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 105, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 494, 27, 12);
                Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
                lcolLeftPuzzleExit.Add(colTop);

                colTop = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 105, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 560, 27, 12);
                Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
                lcolLeftPuzzleExit.Add(colTop);


                // Transform at hub + (78, 454) + (19, 90) = hub + (97, 544); v2DoorOffset is
                // reused as v2Offset, so the two stay paired.
                StaticRenderComponent xDoor = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/LeftExit_Base"),
                    new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(78, 454) + v2DoorOffset));

                xDoor.v2Offset = v2DoorOffset;
               
                AnimatedRenderComponent xRenderDoor = AnimatedRenderComponent.FromStatic(xDoor);

                Program.game.xRenderMaster.RegisterBackground(xRenderDoor);
                rcPuzzleExit_Left = xRenderDoor;

                StaticRenderComponent_Blurrable xDoorA = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/LeftCarpet"),
                    new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(81, 507)));

                xDoorA.v2Offset = Vector2.Zero;
                Program.game.xRenderMaster.RegisterBackground(xDoorA);
                lrcBackgroundParts.Add(xDoorA);

                if (!bIsInstant)
                {
                    xDoorA.fAlpha = 0;

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xDoorA, 10));
                }

                Vector2 v2Candle = new Vector2(124, 499) + rcPuzzleHubBkg.xTransform.v2Pos;
                SortedAnimated xCandle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Candle,
                    new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Inside/church_candleA"), new Vector2(7, 30), 4, 5, 14, 38,
                    0, 0, 8, Animation.LoopSettings.Looping)));

                if (!bIsInstant)
                {
                    xCandle.xRenderComponent.fAlpha = 0;

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xCandle.xRenderComponent, 10, 10));
                }

                lxCandlesForPuzzleExits.Add(xCandle);


                v2Candle = new Vector2(124, 565) + rcPuzzleHubBkg.xTransform.v2Pos;
                xCandle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Candle,
                    new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Inside/church_candleA"), new Vector2(7, 30), 4, 5, 14, 38,
                    0, 0, 8, Animation.LoopSettings.Looping)));

                if (!bIsInstant)
                {
                    xCandle.xRenderComponent.fAlpha = 0;
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xCandle.xRenderComponent, 10, 10));
                }


                lxCandlesForPuzzleExits.Add(xCandle);
            }
            else
            {
                // A 45 by 138 rectangle at PuzzleFloorOffset + (72, 447), narrower and taller than
                // the right side's 67 by 130.
                RectangleRenderComponent xCarpet = new RectangleRenderComponent(
                    new Rectangle((int)(EndGame_TowerBaseBagman.PuzzleFloorOffset.X + 72),
                    (int)(EndGame_TowerBaseBagman.PuzzleFloorOffset.Y + 447),
                    45, 138), new Color(33, 35, 30));

                Program.game.xRenderMaster.RegisterBelowSorted(xCarpet);

                lrcToUnregisterAfterPuzzleLeave.Add(xCarpet);

                OnInstruction(91, 0);
            }
        }

        /// <summary>
        /// Restarts animation 6, places the flower at FirstBattlesOffset + (324, 218), turns on its
        /// Combat collider group, and sets bDamageIneffective on its base stats.
        /// </summary>
        public void SpawnPowerFlower()
        {
            xPowerFlower.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
            xPowerFlower.xTransform.SetBoth(FirstBattlesOffset + new Vector2(324, 218));

            xPowerFlower.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);

            xPowerFlower.xBaseStats.bDamageIneffective = true;
        }

        /// <summary>
        /// Places Tessen, turns on its behaviour, sets its home rectangle, starts the side spawn
        /// routine, and moves its rendering next to the elevator in the below-sorted list.
        /// </summary>
        public void SpawnTessen()
        {
            xTessen.xTransform.SetBoth(FirstBattlesOffset + new Vector2(323, 145));

            xTessen.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            xTessen.xBehaviour.bActive = true;
            // Home rectangle spans offset x + 150 to 496 and y + 150 to 315; the spawn point set
            // above at y + 145 lies 5 above its top edge.
            xTessen.xBehaviour.recHomeRectangle = new Rectangle((int)FirstBattlesOffset.X + 150, (int)FirstBattlesOffset.Y + 150, 346, 165);

            ((xTessen.xBehaviour as Behaviours.TempleGuardianAI)).EnterSideSpawnFiesta(0, 0, 20);
            
            // Unregistered first so the component is not in two render lists at once after the
            // insert below.
            xTessen.xRenderComponent.Unregister();
            // Inserted at the elevator's current index in lxBelowSorted. If the elevator's
            // component is not in that list, List.IndexOf returns -1, and that is the value
            // passed.
            Program.game.xRenderMaster.RegisterBelowSorted(xTessen.xRenderComponent, 
                Program.game.xRenderMaster.lxBelowSorted.IndexOf(xElevator.xRenderComponent));

            // Applies the effect looked up as "DiscardAlphaLessThan" with value 10 and sets its
            // discardAlpha shader parameter to 0.9.
            xTessen.xRenderComponent.SetEffect(Program.game.dsxEffects["DiscardAlphaLessThan"], 10);
            xTessen.xRenderComponent.dsfFloatShaderParameters["discardAlpha"] = 0.9f;
        }

        /// <summary>
        /// Moves the cutscene state machine straight to state 81, with its counter reset to 0 so
        /// that state starts counting from zero.
        /// </summary>
        public void TeddyFreddyThrownLastSword()
        {
            iCutsceneState = 81;
            iCutsceneCounter = 0;
        }
    }
}
