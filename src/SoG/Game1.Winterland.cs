/*
 * Builds the contents of each Winterland zone while a level loads, choosing one branch by the zone
 * value and adding NPCs, enemies, props, effects, triggers, puzzles and bagmen at fixed
 * coordinates. Each branch reads progress from xGameSessionData.henActiveFlags, CAS.Flags and the
 * local player's quest log to decide which version of a scene to build, and some branches write
 * flags, a string flag or a load cutscene back. Entities that other code must reach are stored in
 * xLevelMaster.denxNamedEntities keyed by NPC type, with the GuestOrSign values used as generic
 * slots. bStaticOnly suppresses the enemy spawners and several enemy placements, while scenery and
 * triggers are always built.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    using Quests;

    partial class Game1
    {
        /// <summary>
        /// Called with the zone being loaded; a zone value that matches none of the eleven branches
        /// leaves the level untouched. Order matters in places: named-entity slots are overwritten
        /// by later assignments to the same key, flags read near the top of a branch can be changed
        /// by trigger calls further down, and the toy factory entrance returns early. When
        /// bStaticOnly is true, only the enemies and spawners guarded by it are skipped; flags,
        /// triggers, NPCs and props are still set up.
        /// </summary>
        public void _LevelLoading_DoStuff_Winterland(Level.ZoneEnum enLevel, bool bStaticOnly)
        {
            // WinterLand_Right: save point, zone title, surface map, the hilltop trigger, NPCs,
            // quest-dependent mini Santas, props, two spawners, two ramps, the book trigger, the
            // sprout puzzle and three jump-downs.
            if (enLevel == Level.ZoneEnum.WinterLand_Right)
            {
                // Entering this zone records Winterland as the session's save point before
                // anything else is built.
                xGameSessionData.enSavePoint = SavePoint.SavePointID.Winterland;

                // The default title texture is passed as the fallback argument, so C# evaluates
                // the Content load on every visit, even when a translated texture is returned
                // instead.
                Texture2D txZoneText = CAS.GetTranslatedTextureIfAny("zt_ss", this.Content.Load<Texture2D>("Bkg/Zone013_Winterland/zonetitle_seasonne"));
                // The counter is reset only when the texture reference differs, so moving between
                // zones that show the same title texture leaves iZoneTitleCounter running instead
                // of restarting it at 0.
                if (txZoneText != this.xHUD.txZoneTitle)
                {
                    this.xHUD.txZoneTitle = txZoneText;
                    this.xHUD.iZoneTitleCounter = 0;
                }

                // The surface map is anchored at Point(0, 0); the Top zone anchors its own at (0,
                // 178) and the Fae village at (0, 300).
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Map01_surfacemap"), new Point(0, 0));

                // The hilltop trigger covers x=1238–1388 and y=337–453, receives an empty collider
                // list and false as its last constructor argument, whereas the Left zone's
                // triggers pass true there.
                GroundFlagTrigger flgSeasonne = new GroundFlagTrigger(FlagCodex.FlagID._SeasonneHilltopTrigger, new BoxCollider(new Rectangle(1238, 337, 150, 116)), new List<Collider>(), false);
                // The trigger is set to check against players, and its hitbox gets the raw layer
                // value 2 rather than a mask from Utility.CreateIntMask.
                flgSeasonne.bCheckVsPlayers = true;
                flgSeasonne.colHitbox.ibitLayers = 2;
                xLevelMaster.lxSceneTriggers.Add(flgSeasonne);

                // Nothing later in this branch refers to the overlay, so skipping it under
                // LowEffects changes no other setup.
                if (!LowEffects)
                {
                    _EffectMaster_AddEffect(new Effect_SnowOverlay());
                }

                _EntityMaster_AddNPC(NPCCodex.NPCTypes.Halloween_Bishop, new Vector2(1403, 353));

                // Four phase-shift plates follow: the two at y=393 get the layer mask from 2, the
                // two at x=1055 the mask from 3. Each starts on a different animation index (3, 1,
                // 2, 4), applied with IgnoreIfPlaying.
                PhaseShiftPlate plePhase = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_PhaseShiftPlate, new Vector2(1469, 393)) as PhaseShiftPlate;
                plePhase.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                plePhase.colInteractCollider.ibitLayers = Utility.CreateIntMask(2);

                plePhase = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_PhaseShiftPlate, new Vector2(1346, 393)) as PhaseShiftPlate;
                plePhase.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                plePhase.colInteractCollider.ibitLayers = Utility.CreateIntMask(2);

                plePhase = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_PhaseShiftPlate, new Vector2(1055, 255)) as PhaseShiftPlate;
                plePhase.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                plePhase.colInteractCollider.ibitLayers = Utility.CreateIntMask(3);

                plePhase = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_PhaseShiftPlate, new Vector2(1055, 456)) as PhaseShiftPlate;
                plePhase.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                plePhase.colInteractCollider.ibitLayers = Utility.CreateIntMask(3);
                // Only the plate at (1055, 456) starts fully transparent; the other three keep
                // their default alpha.
                plePhase.xRenderComponent.fAlpha = 0.0f;

                // This NPC is raised to virtual height 60 and moved to collider layer 2, then its
                // interaction collider copies ibitCurrentColliderLayer. The copy must come after
                // ChangeColliderLayer, otherwise it would take the layer the NPC held before the
                // move.
                NPC npcSkottmannen = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_Skottmannen, new Vector2(694, 317));
                npcSkottmannen.xRenderComponent.fVirtualHeight = 60;
                npcSkottmannen.xCollisionComponent.ChangeColliderLayer(2);
                npcSkottmannen.colInteractCollider.ibitLayers = npcSkottmannen.xCollisionComponent.ibitCurrentColliderLayer;

                // The two school NPCs appear only in the window after _GotEvergrindSamOutOfTree is
                // set and before _Event_CompletedJourneyQuest is set; the first is read from the
                // session flags and the second from CAS.Flags, two different collections.
                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._GotEvergrindSamOutOfTree) && !CAS.Flags.Contains(FlagCodex.FlagID._Event_CompletedJourneyQuest))
                {
                    NPC npcEvergrindSchool = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_SchoolBoy_Nicodemus, new Vector2(4180, 194));
                    npcEvergrindSchool.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    npcEvergrindSchool = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_SchoolGirl_Pernilla, new Vector2(4245, 194));
                    npcEvergrindSchool.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                }

                NPC npcBeggar = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_Fattigbruden, new Vector2(4292, 150));
                npcBeggar.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);

                // Santa stands at (320, 691), next to the sled prop at (233, 707) and the spots
                // where found mini Santas gather, uses height 60 and layer 2 like the NPC above,
                // and is registered under its own enType, so lookups under Winterland_Santa reach
                // it.
                NPC npcSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_Santa, new Vector2(320, 691));
                npcSanta.xRenderComponent.fVirtualHeight = 60;
                npcSanta.xCollisionComponent.ChangeColliderLayer(2);
                npcSanta.colInteractCollider.ibitLayers = npcSanta.xCollisionComponent.ibitCurrentColliderLayer;
                xLevelMaster.denxNamedEntities[npcSanta.enType] = npcSanta;

                NPC npcEntBark = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_Ent_Bark, new Vector2(5318, 147));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_Ent_Bark] = npcEntBark;

                // The leaf NPC is kept in npcLeaf so the SplitTheBill block below can switch its
                // animation to 3; unlike the bark NPC it is not put in the named-entity table.
                NPC npcEntLeaf = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_Leaf, new Vector2(5291, 157));
                NPC npcLeaf = npcEntLeaf;

                // Until _SleighBells_BackHome1 is set, all five mini Santas are created at (20000,
                // 20000) to (20400, 20000), 100 apart on X and far beyond every other coordinate
                // used in this zone, and registered under their own types. If the SplitTheBill
                // block below also runs, its assignments replace the table entries for the types
                // it adds.
                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SleighBells_BackHome1))
                {
                    NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta01, new Vector2(20000, 20000));
                    xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                    npcMiniSanta.xRenderComponent.fVirtualHeight = 60;

                    npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta02, new Vector2(20100, 20000));
                    xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                    npcMiniSanta.xRenderComponent.fVirtualHeight = 60;

                    npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta03, new Vector2(20200, 20000));
                    xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                    npcMiniSanta.xRenderComponent.fVirtualHeight = 60;

                    npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta04, new Vector2(20300, 20000));
                    xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                    npcMiniSanta.xRenderComponent.fVirtualHeight = 60;

                    npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta05, new Vector2(20400, 20000));
                    xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                    npcMiniSanta.xRenderComponent.fVirtualHeight = 60;
                }

                // The quest must be active, not just known, and at objective group 2 or later;
                // with a null quest the && stops before byCurrentObjectiveGroup is read, so no
                // null access occurs.
                Quest qstSplitTheBill = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_SplitTheBill);
                if (qstSplitTheBill != null && qstSplitTheBill.byCurrentObjectiveGroup >= 2)
                {
                    // At this quest stage the only change to the leaf NPC is animation 3.
                    npcLeaf.xRenderComponent.SwitchAnimation(3);

                    // Each Csatrimbi flag decides where its mini Santa stands: with the flag set
                    // it is placed around (248–298, 658–690) near the sled, made non-interactable
                    // and given a random animation speed. MiniSanta01 alone has an else branch
                    // here because its other spot, (956, 41), is in this zone; MiniSanta02–05 get
                    // their other spots in the Top and Left branches, each guarded by the inverse
                    // flag check.
                    if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi1))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta01, new Vector2(256, 690));
                        // NextDouble() is in [0, 1), so the time warp lands in [0.5, 1.5); a draw
                        // of 0.3 gives 0.8. Each mini Santa draws its own value, so their speeds
                        // differ.
                        npcMiniSanta.xRenderComponent.fAnimationTimeWarp = (float)CAS.RandomInVisual.NextDouble() + 0.5f;
                        npcMiniSanta.bIsInteractable = false;
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        // The layer is passed as Utility.CreateIntMask(2) here, and the
                        // interaction collider is then synced from ibitCurrentColliderLayer, so
                        // both agree whatever the mask call returns.
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 60;
                    }
                    else
                    {
                        // While MiniSanta01 has not been found, it stands at (956, 41) on the mask
                        // from 3 with virtual height 120, twice the 60 used for the mini Santas
                        // near the sled.
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta01, new Vector2(956, 41));
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(3));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 120;
                    }

                    if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi2))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta02, new Vector2(266, 673));
                        npcMiniSanta.xRenderComponent.fAnimationTimeWarp = (float)CAS.RandomInVisual.NextDouble() + 0.5f;
                        npcMiniSanta.bIsInteractable = false;
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 60;
                    }

                    if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi3))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta03, new Vector2(248, 663));
                        npcMiniSanta.xRenderComponent.fAnimationTimeWarp = (float)CAS.RandomInVisual.NextDouble() + 0.5f;
                        npcMiniSanta.bIsInteractable = false;
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 60;
                    }

                    if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi4))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta04, new Vector2(298, 667));
                        npcMiniSanta.xRenderComponent.fAnimationTimeWarp = (float)CAS.RandomInVisual.NextDouble() + 0.5f;
                        npcMiniSanta.bIsInteractable = false;
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 60;
                    }

                    if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi5))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta05, new Vector2(281, 658));
                        npcMiniSanta.xRenderComponent.fAnimationTimeWarp = (float)CAS.RandomInVisual.NextDouble() + 0.5f;
                        npcMiniSanta.bIsInteractable = false;
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 60;
                    }
                }

                // Each static prop takes a texture path, a world position, a second vector and a
                // number; the sled, fence and house pass 60 or 55 as that number, and the props
                // placed beyond x=5000 pass 0.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/santasled", new Vector2(233, 707), new Vector2(45, 45), 60);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/stubbe", new Vector2(1070, 509), new Vector2(76, 76), 55);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/fattighus_staket_bot", new Vector2(528, 341), new Vector2(4, 15), 60);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/fattighus_staket_top", new Vector2(529, 254), new Vector2(5, 15), 60);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/fattighus", new Vector2(577, 292), new Vector2(16, 123), 60);

                // The 5000 X offset puts these two props in a separate region far right of the
                // outdoor area: (5000, 0) + (307, 152) lands at (5307, 152), next to the bark NPC
                // at (5318, 147).
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/stubbe_deskpiece", new Vector2(5000, 0) + new Vector2(307, 152), new Vector2(4, 4), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/stubbe_leafpile", new Vector2(5000, 0) + new Vector2(270, 260), new Vector2(16, 21), 0);

                // Spawners are built only when bStaticOnly is false; each is registered as a
                // bagman and then preloaded with attached enemies, with extra ones added as
                // dixPlayers.Count grows.
                if (!bStaticOnly)
                {
                    // The first spawner covers (1162, 605) sized 349×124, pairs 40 with BlueSlime
                    // and 5 with Yeti, and is registered under 100; the as-cast recovers the
                    // EnemySpawner from the bagman that _EntityMaster_AddBagman returns.
                    EnemySpawner espSpawner = _EntityMaster_AddBagman(new EnemySpawner(new Rectangle(1162, 605, 349, 124),
                        5, 500, 1, 0f,
                        new EnemySpawner.EnemyChancePair(40, EnemyCodex.EnemyTypes.BlueSlime), new EnemySpawner.EnemyChancePair(5, EnemyCodex.EnemyTypes.Yeti)
                        ), 100) as EnemySpawner;
                    // Three slimes are attached for any party size and a Yeti joins at two or more
                    // players, so the opening group is 3 for one player and 4 for two to four.
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(1259f, 625f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(1451f, 641f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(1339f, 706f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    if (this.dixPlayers.Count >= 2)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(1337f, 677f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }


                    // The second spawner is registered under 101, covers (145, 245) sized 317×121,
                    // and passes 7, the mask from 2 and 60f where the first passed 5, 1 and 0f.
                    espSpawner = _EntityMaster_AddBagman(new EnemySpawner(new Rectangle(145, 245, 317, 121),
                        7, 500, Utility.CreateIntMask(2), 60f,
                        new EnemySpawner.EnemyChancePair(20, EnemyCodex.EnemyTypes.FrostlingRogue), new EnemySpawner.EnemyChancePair(20, EnemyCodex.EnemyTypes.FrostlingScoundrel), new EnemySpawner.EnemyChancePair(15, EnemyCodex.EnemyTypes.BlueSlime)
                        ), 101) as EnemySpawner;
                    // The preloaded group grows with the party: 3 enemies for one player, 5 for
                    // two, 7 for three and 8 for four, because the >=2, >=3 and >=4 blocks add 2,
                    // 2 and 1 and each condition also holds for larger parties.
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(197f, 267f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(294f, 318f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(419f, 295f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    if (this.dixPlayers.Count >= 2)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(306f, 322f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(389f, 357f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                    if (this.dixPlayers.Count >= 3)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(340f, 305f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(295f, 303f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                    if (this.dixPlayers.Count >= 4)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(265f, 253f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                }

                // Each ramp uses three height triggers stacked on Y: an InstantMax strip at the
                // lower Y, an InstantMin strip at the higher Y and a middle box left on the
                // default switch type. Here the strips span y=516–539 and y=589–612, and the
                // middle box y=532–592 overlaps both, so no gap is left between them.
                HeightModifyTrigger heTrigger;

                heTrigger = new HeightModifyTrigger(new Rectangle(1185, 516, 61, 23), 0.0f, 60f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMax;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(1181, 589, 70, 23), 0.0f, 60f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMin;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(1193, 532, 47, 60), 0.0f, 60f);
                xLevelMaster.lxSceneTriggers.Add(heTrigger);

                // The layer switch triggers cover the same ramp in three bands: mask from 2 at
                // y=513–549, mask from 1 and 2 at y=551–575, and mask from 1 at y=574–610, so the
                // middle band carries both layers used at its two ends.
                ColliderLayerSwitchTrigger layTrigger;

                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2), new BoxCollider(new Rectangle(1186, 513, 69, 36)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(1, 2), new BoxCollider(new Rectangle(1174, 551, 83, 24)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(1), new BoxCollider(new Rectangle(1167, 574, 107, 36)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);

                // The second ramp repeats the pattern one tier up, in the 60f–120f range:
                // InstantMax at y=115–157, middle box y=149–209, InstantMin at y=209–251.
                heTrigger = new HeightModifyTrigger(new Rectangle(233, 115, 101, 42), 60f, 120f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMax;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(239, 209, 101, 42), 60f, 120f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMin;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(245, 149, 90, 60), 60f, 120f);
                xLevelMaster.lxSceneTriggers.Add(heTrigger);

                // Its layer bands use the masks from 3, from 2 and 3, and from 2, one layer above
                // the first ramp's bands, in the same order from lower to higher Y.
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(3), new BoxCollider(new Rectangle(238, 124, 98, 38)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2, 3), new BoxCollider(new Rectangle(237, 160, 98, 38)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2), new BoxCollider(new Rectangle(236, 202, 98, 38)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);

                // These furniture props sit in the x≥4000 region with the school NPCs and the
                // beggar placed earlier; the added 4000 turns (391, 213) into (4391, 213).
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Fattighus/beds", new Vector2(4000, 0) + new Vector2(391, 213), new Vector2(15, 15), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Fattighus/bord", new Vector2(4000, 0) + new Vector2(244, 170), new Vector2(48, 22), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Fattighus/rabby", new Vector2(4000, 0) + new Vector2(203, 241), new Vector2(14, 11), 0);
                // The indicator icon uses the book emote effect and the same +4000 offset as the
                // book trigger below, so both refer to the same spot.
                _SpecialConditions_AddArbitraryIndicatorIcon(new Vector2(209, 158) + new Vector2(4000, 0), new Rectangle(4178, 151, 73, 76), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_BookV2, 1, new Rectangle(4229, 264, 59, 40));

                // The book trigger is built as a non-referential dynamic environment and cast to
                // FlagInteractionTrigger; its box starts at 4000 + 188 = 4188 on X and it is bound
                // to _ReadBook_PennWryte_SummoningBook03.
                DynamicEnvironment dynTemp = _EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FlagTriggerPlate, Vector2.Zero, 0, 1);
                FlagInteractionTrigger ftrBookPageConfirmation = (FlagInteractionTrigger)dynTemp;
                ftrBookPageConfirmation.SetInfo(new BoxCollider(4000 + 188, 138, 38, 73), 0, FlagCodex.FlagID._ReadBook_PennWryte_SummoningBook03);
                ftrBookPageConfirmation.bClientForwardOnly = false;

                PuzzleSprout pspot = (PuzzleSprout)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Puzzle_Winterland_Sprout, new Vector2(934, 351), 60, 2 );
                pspot.SetInfo( new Rectangle(924, 352, 21, 15), Utility.CreateIntMask( 3), 60, 287 );
                // The sprout is stored under the string key "sproutF" in dsxNamedEntities, a
                // string-keyed table separate from denxNamedEntities.
                xLevelMaster.dsxNamedEntities["sproutF"] = pspot;

                JumpDown jmp;

                // The first jump-down is created at Vector2.Zero and receives its real box (918,
                // 272, 36, 10) from SetInfo; every JumpDown setup in this method follows the same
                // create-then-SetInfo order.
                jmp = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_JumpDown, Vector2.Zero) as JumpDown;
                jmp.SetInfo(new Rectangle(918, 272, 36, 10), Utility.CreateIntMask(2), -60, 355, 2);

                // Sprout state resolves in priority order: when grown in CAS.Flags it calls
                // InstaGrow; otherwise holding at least one fertilizer deactivates the sprout and
                // attaches an inspect interaction; with neither, the sprout keeps its default
                // state and nothing is attached.
                if (CAS.Flags.Contains(FlagCodex.FlagID._Event_SproutPlantGrown))
                {
                    pspot.InstaGrow();
                }
                else
                {
                    // The fertilizer check reads only the local player's inventory, so in co-op
                    // each machine decides from its own player's items which interaction to build.
                    if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_Fertilizer) > 0)
                    {
                        pspot.bActive = false;

                        // Non-clients get a dialogue trigger and an examine icon; clients get a
                        // flag trigger that raises _Event_SproutPlantExamineAsClient instead. Both
                        // use a 60×18 box starting 27 left of and 9 above the sprout; with the
                        // sprout at its spawn point (934, 351) that is (907, 342, 60, 18).
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            DialogueInteractionTrigger dtr = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DialogueInteractionTrigger, Vector2.Zero);
                            dtr.SetInfo(new BoxCollider((int)pspot.xTransform.v2Pos.X - 27, (int)pspot.xTransform.v2Pos.Y - 9, 60, 18), "Inspect_Sprout_WithFertilizer", 0, false, "PillarMountains");
                            dtr.colInteractCollider.ibitLayers = 2;
                            pspot.xDialTrigger = dtr;
                            // The examine icon's area is 220×160, centred on the sprout (X−110,
                            // Y−80), and the trigger and icon are both stored on the sprout so it
                            // holds references to them.
                            ShowExamineIconTrigger gd = _SpecialConditions_AddExamineIcon(pspot.xTransform.v2Pos + new Vector2(1f, -15f), new Rectangle((int)pspot.xTransform.v2Pos.X - 110, (int)pspot.xTransform.v2Pos.Y - 80, 220, 160), 1);
                            pspot.xExamineIcon = gd;
                            gd.colHitbox.ibitLayers = 2;
                        }
                        else
                        {
                            // The client trigger is set as a non-plate without direction
                            // enforcement, and its interaction collider gets raw layer value 2,
                            // the same value the dialogue trigger gets on the other path.
                            FlagInteractionTrigger ftr = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_FlagTriggerPlate, Vector2.Zero) as FlagInteractionTrigger;
                            ftr.SetInfo(new BoxCollider(new Rectangle((int)pspot.xTransform.v2Pos.X - 27, (int)pspot.xTransform.v2Pos.Y - 9, 60, 18)), 4, FlagCodex.FlagID._Event_SproutPlantExamineAsClient);
                            ftr.bClientForwardOnly = false;
                            ftr.bIsPlate = false;
                            ftr.bEnforceDirection = false;
                            pspot.xFlagTrigger = ftr;
                            ftr.colInteractCollider.ibitLayers = 2;
                        }
                    }
                }

                // Two more jump-downs on the east side, at (1039, 465) on the mask from 2 and at
                // (1038, 548) on the mask from 1, pass -60 and 2 like the first, with 535 and 620
                // in between.
                jmp = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_JumpDown, Vector2.Zero) as JumpDown;
                jmp.SetInfo(new Rectangle(1039, 465, 36, 11), Utility.CreateIntMask(2), -60, 535, 2);

                jmp = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_JumpDown, Vector2.Zero) as JumpDown;
                jmp.SetInfo(new Rectangle(1038, 548, 35, 10), Utility.CreateIntMask(1), -60, 620, 2);
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_Top)
            {
                // WinterLand_Top: a WinterLandBagman is registered first under 0, then the zone
                // adds its surface map, quest-dependent enemies and NPCs, fishing spots, factory
                // scenery, three ramps and one spawner.
                this._EntityMaster_AddBagman(new Bagmen.WinterLandBagman(), 0);

                // This surface map is offset 178 down on Y, unlike the (0, 0) anchor of the Right
                // and Left zones.
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Map02_surfacemap"), new Point(0, 178));

                // The Grinch enemy exists only while TheGoblinGrinch is active and still at
                // objective group 0; once the quest advances or leaves the active list, reloading
                // the zone no longer creates it.
                Quest qstGrinch = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_TheGoblinGrinch);
                if (qstGrinch != null && qstGrinch.byCurrentObjectiveGroup == 0)
                {
                    // It is placed on the mask from 3 with 120 as the fourth argument, and its
                    // loot table receives four DropChance entries, one per present item A to D,
                    // each passing 100000 and 1.
                    Enemy customHexer_grinchMan = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes._Winterland_GrinchMan, new Vector2(1351, 295), Utility.CreateIntMask(3), 120, false, Enemy.SpawnEffectType.None);
                    customHexer_grinchMan.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Special_GrinchPresentA, 1));
                    customHexer_grinchMan.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Special_GrinchPresentB, 1));
                    customHexer_grinchMan.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Special_GrinchPresentC, 1));
                    customHexer_grinchMan.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Special_GrinchPresentD, 1));
                }

                //Factory A Stuffs.
                if (xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest) == null &&
                    xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest) == null)
                {
                    // The door and its collider exist only while the toy factory quest is neither
                    // active nor completed; the door texture is registered as GuestOrSign02, and
                    // its movement collider (169, 400, 32, 24) is moved to the mask from 3 and
                    // registered with xCollisionMaster as static.
                    StaticEnvironment lniDoor = _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/factoryA_door", new Vector2(168, 386), Vector2.Zero, 120);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = lniDoor;
                    lniDoor.xCollisionComponent.xMovementCollider = new BoxCollider(new Rectangle(169, 400, 32, 24));
                    lniDoor.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(3));
                    xCollisionMaster.RegisterStaticCollider(lniDoor.xCollisionComponent.xMovementCollider);

                    // Every zoning field whose recAreaLeaderBounds starts at X=173 is moved to
                    // X=-1000, outside the level's non-negative coordinates, while the door
                    // stands; the match is on that exact X value, so a field placed elsewhere in
                    // the map data is left alone.
                    for (int i = 0; i < xLevelMaster.xCurrentLevel.lxZoningFields.Count; i++)
                    {
                        if (xLevelMaster.xCurrentLevel.lxZoningFields[i].recAreaLeaderBounds.X == 173)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields[i].recAreaLeaderBounds.X = -1000;
                        }
                    }
                }


                // The big butterfly appears until _Event_ButterflyStalker_SwarmingButterflies is
                // in CAS.Flags; it is created with the fixed first argument 2324, height 120 and
                // the mask from 3, and SetInfo gives it the strip (1155, 172, 39, 142) with true.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._Event_ButterflyStalker_SwarmingButterflies))
                {
                    Rectangle spawnRect = new Rectangle(1155, 172, 39, 142);
                    BigButterfly trn = (BigButterfly)_EntityMaster_AddDynamicEnvironment(2324, DynamicEnvironmentCodex.ObjectTypes._Special_Winterland_BigSummerlandButterfly, new Vector2(1182, 225), 120, Utility.CreateIntMask(3));
                    trn.SetInfo(spawnRect, true);
                }

                // Here the flag logic is inverted from the Right zone: a mini Santa stands at its
                // spot in this zone only while its Csatrimbi flag is unset. MiniSanta02 uses layer
                // 2 at height 60, while MiniSanta03 at (4199, 157) and MiniSanta05 at (126, 1013)
                // use layer 1 at height 0.
                Quest qstSplitTheBill = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_SplitTheBill);
                if (qstSplitTheBill != null && qstSplitTheBill.byCurrentObjectiveGroup >= 2)
                {
                    if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi2))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta02, new Vector2(1800, 1057));
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 60;
                    }

                    if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi3))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta03, new Vector2(4199, 157));
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 0;
                    }

                    if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi5))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta05, new Vector2(126, 1013));
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 0;
                    }
                }

                #region FishingPlates

                // First row
                FishingPlate.FishChance[] fsp = new FishingPlate.FishChance[]{
                    new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_SnowFish, ItemCodex.ItemTypes._Misc_Fish_SnowFish),
                    new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Icefish, ItemCodex.ItemTypes._Misc_Fish_Icefish),
                    new FishingPlate.FishChance(13, ItemCodex.ItemTypes._Misc_Fish_Fishstick, ItemCodex.ItemTypes._Misc_Fish_Fishstick),
                    new FishingPlate.FishChance(8, ItemCodex.ItemTypes._Misc_Fish_Penguish, ItemCodex.ItemTypes._Misc_Fish_PenguishDisplay),
                    new FishingPlate.FishChance(7, ItemCodex.ItemTypes._Misc_Fish_Yetish, ItemCodex.ItemTypes._Misc_Fish_YetishDisplay)};

                // All five plates share the single fsp array; each FishChance pairs a first value
                // (10, 10, 13, 8, 7) with two item types, which are the same item for three fish
                // and a Display item for Penguish and Yetish. Plates are created at Vector2.Zero
                // and positioned by SetInfo.
                FishingPlate fph = (FishingPlate)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Puzzle_FishingPlate, Vector2.Zero);
                // The first row passes 0 as the second SetInfo argument and uses 14×12 boxes at
                // y=947–951.
                fph.SetInfo(new Rectangle(1476, 950, 14, 12), 0, fsp);

                fph = (FishingPlate)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Puzzle_FishingPlate, Vector2.Zero);
                fph.SetInfo(new Rectangle(1494, 947, 14, 12), 0, fsp);

                fph = (FishingPlate)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Puzzle_FishingPlate, Vector2.Zero);
                fph.SetInfo(new Rectangle(1512, 951, 14, 12), 0, fsp);

                // Second row

                fph = (FishingPlate)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Puzzle_FishingPlate, Vector2.Zero);
                // The second row passes 2 and uses wider 18×12 boxes at y=806–808.
                fph.SetInfo(new Rectangle(1501, 806, 18, 12), 2, fsp);

                fph = (FishingPlate)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Puzzle_FishingPlate, Vector2.Zero);
                fph.SetInfo(new Rectangle(1524, 808, 18, 12), 2, fsp);

                // Stim

                _SpecialConditions_AddFiskeStim(new Vector2(1504, 873), 0);
                // The two FiskeStim spots, at (1504, 873) and (1520, 922), lie on Y between the
                // second row (around 806) and the first row (around 950).
                _SpecialConditions_AddFiskeStim(new Vector2(1520, 922), 0);

                #endregion

                SortedAnimated sanEffect;

                // The jump-down at (226, 746) starts deactivated and covered by a snow effect
                // until _RemovedSnowFlake is set. The jump is always stored as GuestOrSign05,
                // while the snow effect is stored as GuestOrSign06 only when it is created, so
                // this load leaves slot 06 unfilled once the flag is set.
                JumpDown jmp = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_JumpDown, Vector2.Zero) as JumpDown;
                jmp.SetInfo(new Rectangle(226, 746, 33, 14), Utility.CreateIntMask(2), -60, 818, 2);
                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._RemovedSnowFlake))
                {
                    jmp.bActive = false;
                    sanEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(209, 745), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_SnowOverJumpDown));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] = sanEffect;
                }
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] = jmp;

                jmp = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_JumpDown, Vector2.Zero) as JumpDown;
                jmp.SetInfo(new Rectangle(137, 921, 28, 14), Utility.CreateIntMask(1), -60, 995, 2);

                _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_Winterland_ClockCaveBridge, new Vector2(138, 722), 120, Utility.CreateIntMask(3));

                // The chest at (6315, 164) drops a snowflake charm under its own chest flag; its
                // opened state is read from WinterlandGlockenspielChest_Opened, a separate flag
                // from enFlagID, and when set the chest is marked opened, moved to the General
                // category and shown on animation 2.
                BasicChest bscConsumableChest = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_BasicChest, new Vector2(6315, 164)) as BasicChest;
                bscConsumableChest.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1));
                bscConsumableChest.xRenderComponent.fVirtualHeight = 0;
                bscConsumableChest.enMainDrop = ItemCodex.ItemTypes._Usable_SnowflakeCharm;
                bscConsumableChest.enFlagID = FlagCodex.FlagID._Chest_00027_Winterland_GlockenspielChest;
                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.WinterlandGlockenspielChest_Opened))
                {
                    bscConsumableChest.bHasBeenOpened = true;
                    bscConsumableChest.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
                    bscConsumableChest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                // A single texture at (1265, 762) becomes the only reflected component; assigning
                // a new ReflectionControl replaces whatever xRenderMaster.xReflections held
                // before, so each load of this zone starts with just this one.
                StaticRenderComponent srcEnvSanta = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone013_Winterland/reflectiontest"),
                    new TransformComponent(new Microsoft.Xna.Framework.Vector2(1265f, 762f))
                    );
                srcEnvSanta.v2Offset = Vector2.Zero;
                xRenderMaster.xReflections = new RenderMaster.ReflectionControl(new RenderComponent[]
                    {
                        srcEnvSanta,
                    });

                // The MrsClaus NPC is held in a variable named npcSanta and registered under
                // Winterland_MrsClaus; its position (4281, 178) puts it in the x≥4000 region with
                // the Julhus props loaded further down.
                NPC npcSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MrsClaus, new Vector2(4281, 178));
                npcSanta.xRenderComponent.SwitchAnimation(2);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_MrsClaus] = npcSanta;

                // The fisher girl stands at (1653, 799), near the second row of plates, on
                // collider layer 2 with the raw value 2 for her interaction layers and virtual
                // height 60.
                NPC npcFisherGirl = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_FisherGirl, new Vector2(1653, 799));
                npcFisherGirl.xCollisionComponent.ChangeColliderLayer(2);
                npcFisherGirl.colInteractCollider.ibitLayers = 2;
                npcFisherGirl.xRenderComponent.fVirtualHeight = 60;

                // With effects enabled, the zone gets one default overlay and five background
                // overlays whose vectors step down from 0.6 to 0.2 in 0.1 increments.
                if (!LowEffects)
                {
                    _EffectMaster_AddEffect(new Effect_SnowOverlay());
                    _EffectMaster_AddEffect(new Effect_SnowOverlay(RenderMaster.SubRenderLayer.Background, new Vector2(0.6f, 0.6f)));
                    _EffectMaster_AddEffect(new Effect_SnowOverlay(RenderMaster.SubRenderLayer.Background, new Vector2(0.5f, 0.5f)));
                    _EffectMaster_AddEffect(new Effect_SnowOverlay(RenderMaster.SubRenderLayer.Background, new Vector2(0.4f, 0.4f)));
                    _EffectMaster_AddEffect(new Effect_SnowOverlay(RenderMaster.SubRenderLayer.Background, new Vector2(0.3f, 0.3f)));
                    _EffectMaster_AddEffect(new Effect_SnowOverlay(RenderMaster.SubRenderLayer.Background, new Vector2(0.2f, 0.2f)));
                }

                // The base Map02 texture is registered as a background at the origin with zero
                // offset.
                StaticRenderComponent srcNativeRenderer = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Map02"), new TransformComponent(Vector2.Zero));
                srcNativeRenderer.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBackground(srcNativeRenderer);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/ClockCave_bot", new Vector2(6225, 215), Vector2.Zero, 150);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/factory_staket_bot", new Vector2(122, 635), new Vector2(5, 15), 120);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/factory_staket_mid", new Vector2(57, 550), new Vector2(5, 15), 120);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/factoryB", new Vector2(269, 569), new Vector2(16, 125), 120);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/factoryA", new Vector2(69, 379), new Vector2(62, 169), 120);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/brunn", new Vector2(336, 413), new Vector2(16, 39), 120);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/tent", new Vector2(1718, 704), new Vector2(12, 26), 60);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Julhus/bedmos", new Vector2(4000, 0) + new Vector2(307, 213), new Vector2(19, 30), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Julhus/tree", new Vector2(4000, 0) + new Vector2(221, 173), new Vector2(24, 69), 0);

                // The four factory ball effects and both chimneys are raised to virtual height
                // 500, while the wheel uses 120, the same number the factory statics above pass.
                sanEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(38, 314), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_FactoryBalls01));
                sanEffect.xRenderComponent.fVirtualHeight = 500;
                sanEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(108, 333), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_FactoryBalls02));
                sanEffect.xRenderComponent.fVirtualHeight = 500;
                sanEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(194, 333), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_FactoryBalls03));
                sanEffect.xRenderComponent.fVirtualHeight = 500;
                sanEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(258, 314), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_FactoryBalls04));
                sanEffect.xRenderComponent.fVirtualHeight = 500;

                sanEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(316, 379), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_FactoryWheel));
                sanEffect.xRenderComponent.fVirtualHeight = 120;
                sanEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(92, 287), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_FactoryChimneyMedium));
                sanEffect.xRenderComponent.fVirtualHeight = 500;

                sanEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(287, 294), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_FactoryChimneySmall));
                sanEffect.xRenderComponent.fVirtualHeight = 500;
                // Starting the small chimney at fPassedTicks 20 puts its animation out of phase
                // with the medium chimney, which keeps its starting value.
                sanEffect.xRenderComponent.AsAnimated().fPassedTicks = 20;

                // A music volume trigger covers (102, 659) sized 137×98 on the mask from 3,
                // receives 0f, 1f and 0.003f, and joins the scene triggers like the zone's other
                // triggers.
                BoxCollider colSoundTrigger = new BoxCollider(102, 659, 137, 98);
                colSoundTrigger.ibitLayers = Utility.CreateIntMask(3);
                ChangeMusicVolumeTrigger mvt = new ChangeMusicVolumeTrigger(0f, 1f, 0.003f, colSoundTrigger);
                this.xLevelMaster.lxSceneTriggers.Add(mvt);

                // Three ramps follow with the same three-box height pattern and three-band layer
                // pattern as in the Right zone; the first two use the 60f–120f range with masks
                // from 3, from 2 and 3, and from 2, and the third uses 0f–60f with masks from 2,
                // from 1 and 2, and from 1.
                HeightModifyTrigger heTrigger;

                // Ramp one near x=1141–1256: InstantMax y=852–873, middle y=867–927, InstantMin
                // y=924–949.
                heTrigger = new HeightModifyTrigger(new Rectangle(1155, 852, 86, 21), 60f, 120f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMax;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(1141, 924, 115, 25), 60f, 120f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMin;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(1154, 867, 91, 60), 60f, 120f);
                xLevelMaster.lxSceneTriggers.Add(heTrigger);

                ColliderLayerSwitchTrigger layTrigger;

                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(3), new BoxCollider(new Rectangle(1151, 845, 91, 31)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2, 3), new BoxCollider(new Rectangle(1156, 876, 91, 40)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2), new BoxCollider(new Rectangle(1150, 914, 99, 30)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);

                // Ramp two near x=523–626: InstantMax y=719–750, middle y=746–806, InstantMin
                // y=803–825.
                heTrigger = new HeightModifyTrigger(new Rectangle(526, 719, 88, 31), 60f, 120f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMax;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(523, 803, 103, 22), 60f, 120f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMin;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(535, 746, 81, 60), 60f, 120f);
                xLevelMaster.lxSceneTriggers.Add(heTrigger);

                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(3), new BoxCollider(new Rectangle(529, 719, 89, 32)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2, 3), new BoxCollider(new Rectangle(536, 750, 79, 44)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2), new BoxCollider(new Rectangle(524, 792, 100, 27)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);

                // Ramp three near x=402–495: InstantMax y=914–933, middle y=929–989, InstantMin
                // y=985–1004.
                heTrigger = new HeightModifyTrigger(new Rectangle(404, 914, 91, 19), 0f, 60f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMax;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(402, 985, 91, 19), 0f, 60f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMin;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(402, 929, 86, 60), 0f, 60f);
                xLevelMaster.lxSceneTriggers.Add(heTrigger);

                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2), new BoxCollider(new Rectangle(399, 904, 95, 35)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(1, 2), new BoxCollider(new Rectangle(400, 939, 95, 35)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(1), new BoxCollider(new Rectangle(395, 977, 104, 21)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);

                // This zone's only spawner covers (721, 541) sized 259×146, passes 6, the mask
                // from 3 and 120f, pairs 30 with BlueSlime and 12 with Yeti, and is registered
                // under 100.
                if (!bStaticOnly)
                {
                    EnemySpawner espSpawner = _EntityMaster_AddBagman(new EnemySpawner(new Rectangle(721, 541, 259, 146),
                        6, 500, Utility.CreateIntMask(3), 120f,
                        new EnemySpawner.EnemyChancePair(30, EnemyCodex.EnemyTypes.BlueSlime), new EnemySpawner.EnemyChancePair(12, EnemyCodex.EnemyTypes.Yeti)
                        ), 100) as EnemySpawner;
                    // Four enemies are always attached and two more at each of two, three and four
                    // players, giving 4, 6, 8 and 10; the attached types are Yetis and Frostlings,
                    // while the spawner's pairs list BlueSlime and Yeti.
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(923f, 653f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(954f, 601f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(923f, 545f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(741f, 585f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    if (this.dixPlayers.Count >= 2)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(862f, 570f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(816f, 590f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                    if (this.dixPlayers.Count >= 3)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(791f, 522f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(891f, 555f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                    if (this.dixPlayers.Count >= 4)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(632f, 614f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(986f, 578f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                }
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_Left)
            {
                // WinterLand_Left: the bagman is kept in a local so AddBlockingTrees can be called
                // on it after registration, which happens only until _CandyArchSceneAbove is set.
                Bagmen.WinterLandBagman bagmDecorationMan = new Bagmen.WinterLandBagman();
                this._EntityMaster_AddBagman(bagmDecorationMan, 0);

                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Map03_surfacemap"), new Point(0, 0));

                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._CandyArchSceneAbove))
                {
                    bagmDecorationMan.AddBlockingTrees();
                }

                // This is the same title texture as WinterLand_Right; when both loads return the
                // same texture object, which an XNA ContentManager does for an asset already
                // loaded, the reference check leaves iZoneTitleCounter running.
                Texture2D txZoneText = CAS.GetTranslatedTextureIfAny("zt_ss", Program.game.Content.Load<Texture2D>("Bkg/Zone013_Winterland/zonetitle_seasonne"));
                if (txZoneText != this.xHUD.txZoneTitle)
                {
                    this.xHUD.txZoneTitle = txZoneText;
                    this.xHUD.iZoneTitleCounter = 0;
                }

                if (!LowEffects)
                {
                    _EffectMaster_AddEffect(new Effect_SnowOverlay());
                }

                // The cupcake house and fences use 0 as their number; the monter props further
                // down sit in the x≥4000 region where the Muffin NPC is placed at (4308, 143).
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/cupcakehouse", new Vector2(350, 514), new Vector2(32, 147), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/cupcakefence_bot", new Vector2(310, 583), new Vector2(6, 15), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/cupcakefence_top", new Vector2(310, 496), new Vector2(6, 15), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/teleporterfence_top", new Vector2(1221, 563), new Vector2(5, 14), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/teleporterfence_bot", new Vector2(1221, 618), new Vector2(5, 15), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Cupcake/monter01", new Vector2(4000, 0) + new Vector2(263, 195), new Vector2(7, 23), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Cupcake/monter02", new Vector2(4000, 0) + new Vector2(218, 177), new Vector2(7, 23), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Cupcake/monter03", new Vector2(4000, 0) + new Vector2(223, 261), new Vector2(9, 14), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/yetihole01", new Vector2(1031, 133), new Vector2(33, 34), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/yetihole02", new Vector2(923, 236), new Vector2(38, 29), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/yetihole03", new Vector2(914, 152), new Vector2(39, 27), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/ThreeCave/gravefence", new Vector2(734, 136), new Vector2(5, 15), 60);

                // The Dabi NPC stays until _Event_SeasonsFight_BeggyReachedAndDead is in
                // CAS.Flags; it is placed at height 60 on the mask from 11, starts on animation
                // 101 and is registered under its type. ChangeColliderLayer is called on the NPC
                // itself here rather than on its xCollisionComponent as elsewhere.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._Event_SeasonsFight_BeggyReachedAndDead))
                {
                    NPC npcElf = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_Dabi, new Vector2(801, 150));
                    npcElf.xRenderComponent.fVirtualHeight = 60;
                    npcElf.ChangeColliderLayer(Utility.CreateIntMask(11));
                    npcElf.xRenderComponent.SwitchAnimation(101);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_Dabi] = npcElf;
                }

                // One ramp in the 0f–60f range: InstantMax y=244–294, middle y=283–343, InstantMin
                // y=340–377, followed by layer bands from 2, from 1 and 2, and from 1.
                HeightModifyTrigger heTrigger;

                heTrigger = new HeightModifyTrigger(new Rectangle(393, 244, 93, 50), 0f, 60f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMax;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(381, 340, 116, 37), 0f, 60f);
                heTrigger.enSwitchType = HeightModifyTrigger.SwitchType.InstantMin;
                xLevelMaster.lxSceneTriggers.Add(heTrigger);
                heTrigger = new HeightModifyTrigger(new Rectangle(400, 283, 82, 60), 0f, 60f);
                xLevelMaster.lxSceneTriggers.Add(heTrigger);

                ColliderLayerSwitchTrigger layTrigger;

                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2), new BoxCollider(new Rectangle(381, 249, 106, 44)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(1, 2), new BoxCollider(new Rectangle(393, 298, 98, 26)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);
                layTrigger = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(1), new BoxCollider(new Rectangle(383, 340, 98, 26)));
                xLevelMaster.lxSceneTriggers.Add(layTrigger);

                // The assignment inside the condition means the main arc quest is looked up only
                // when _Special_Custom_TimeTemple0Start is set, because && short-circuits; the
                // trigger is built only when that quest is active and still at objective group 0.
                Quest qstTimeTempleAnnouncement = null;
                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Special_Custom_TimeTemple0Start) &&
                    (qstTimeTempleAnnouncement = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_SeasonTemple_MainArc)) != null &&
                    qstTimeTempleAnnouncement.byCurrentObjectiveGroup == 0)
                {
                    // Both possible triggers cover the same western strip (0, 307, 331, 182) and
                    // pass true as their last constructor argument; this one sets
                    // _Special_Custom_TimeTemple0Complete.
                    GroundFlagTrigger flgToSeasonsTown = new GroundFlagTrigger(FlagCodex.FlagID._Special_Custom_TimeTemple0Complete, new BoxCollider(new Rectangle(0, 307, 331, 182)), new List<Collider>(), true);
                    flgToSeasonsTown.bCheckVsPlayers = true;
                    this.xLevelMaster.lxSceneTriggers.Add(flgToSeasonsTown);
                }
                else if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Special_Custom_TimeTemple0Check) &&
                            !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._CandyArchSceneAbove))
                {
                    // The fallback runs only when the first case fails, the check flag is set and
                    // the arch flag is still unset; once this trigger sets _CandyArchSceneAbove,
                    // later loads skip AddBlockingTrees and this fallback.
                    GroundFlagTrigger flgReload = new GroundFlagTrigger(FlagCodex.FlagID._CandyArchSceneAbove, new BoxCollider(new Rectangle(0, 307, 331, 182)), new List<Collider>(), true);
                    flgReload.bCheckVsPlayers = true;
                    this.xLevelMaster.lxSceneTriggers.Add(flgReload);
                }

                // MiniSanta04's spot in this zone is (458, 252), used only while
                // _SpecialNPCEvent_Csatrimbi4 is unset; once it is set, the Right zone places it
                // near the sled instead.
                Quest qstSplitTheBill = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_SplitTheBill);
                if (qstSplitTheBill != null && qstSplitTheBill.byCurrentObjectiveGroup >= 2)
                {
                    if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SpecialNPCEvent_Csatrimbi4))
                    {
                        NPC npcMiniSanta = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_MiniSanta04, new Vector2(458, 252));
                        npcMiniSanta.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                        npcMiniSanta.colInteractCollider.ibitLayers = npcMiniSanta.xCollisionComponent.ibitCurrentColliderLayer;
                        xLevelMaster.denxNamedEntities[npcMiniSanta.enType] = npcMiniSanta;
                        npcMiniSanta.xRenderComponent.fVirtualHeight = 60;
                    }
                }


                // The Muffin NPC is placed in the x≥4000 region with the monter props and
                // registered under its type.
                NPC npcMuffin = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_Muffin, new Vector2(4308, 143));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_Muffin] = npcMuffin;

                // The spawner covers (907, 113) sized 240×222, passes 4, 1 and 0f, pairs 30 with
                // BlueSlime and 13 with Yeti, and is registered under 100.
                if (!bStaticOnly)
                {
                    EnemySpawner espSpawner = _EntityMaster_AddBagman(new EnemySpawner(new Rectangle(907, 113, 240, 222),
                        4, 500, 1, 0f,
                        new EnemySpawner.EnemyChancePair(30, EnemyCodex.EnemyTypes.BlueSlime), new EnemySpawner.EnemyChancePair(13, EnemyCodex.EnemyTypes.Yeti)
                        ), 100) as EnemySpawner;
                    // Three enemies are always attached, then 1, 1 and 2 more at two, three and
                    // four players, giving 3, 4, 5 and 7.
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(971f, 287f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(1099f, 442f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(1128f, 356f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    if (this.dixPlayers.Count >= 2)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(1263f, 276f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                    if (this.dixPlayers.Count >= 3)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(1057f, 333f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                    if (this.dixPlayers.Count >= 4)
                    {
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(972f, 191f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                        espSpawner.AttachEnemy(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(1305f, 452f), 1, 0.0f, false, Enemy.SpawnEffectType.None, new float[0]));
                    }
                }
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_IceCaveTop)
            {
                // WinterLand_IceCaveTop: the flat collider (326, 165, 31, 26) takes layer value 1
                // once _Event_Frostlings_EvilLeafAwayFromBlockingPath is set and 2 before; the
                // smaller flat collider (332, 171, 20, 15) lies inside it and always uses the mask
                // from 3.
                Collider colCollide = new BoxCollider(326, 165, 31, 26);
                colCollide.ibitLayers = xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_Frostlings_EvilLeafAwayFromBlockingPath) ? 1 : 2;
                colCollide.bIsFlatCollider = true;
                this.xCollisionMaster.RegisterStaticCollider(colCollide);

                colCollide = new BoxCollider(332, 171, 20, 15);
                colCollide.ibitLayers = Utility.CreateIntMask(3);
                colCollide.bIsFlatCollider = true;
                this.xCollisionMaster.RegisterStaticCollider(colCollide);

                // Every player's collider layer is set to the mask from 1 and 2 on load, so
                // players start this zone on the same layers whatever layer they held before.
                foreach (PlayerView plyTemp in dixPlayers.Values)
                {
                    plyTemp.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1, 2));
                }

                // Until the flag is set, the living puzzle block (only for non-static loads) and
                // the WinterlandBlockRoomBagman are added; the bagman is added even when
                // bStaticOnly is true.
                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_Frostlings_EvilLeafAwayFromBlockingPath))
                {
                    if (!bStaticOnly)
                    {
                        // The block starts on the mask from 1 and 3, and its behaviour is given
                        // layer value 1 to switch to at death and the point (341, 178) to fall at,
                        // which lies inside the flat collider set up above.
                        Enemy eneBlock = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.LivingPuzzleBlock, new Vector2(267, 177), 1, 0f, false, Enemy.SpawnEffectType.None);
                        eneBlock.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1, 3));
                        (eneBlock.xBehaviour as Behaviours.LivingPuzzleBlockAI).ibitColliderLayerChangeAtDeath = 1;
                        (eneBlock.xBehaviour as Behaviours.LivingPuzzleBlockAI).v2FallDownAt = new Vector2(341, 178);
                    }

                    this._EntityMaster_AddBagman(new Bagmen.WinterlandBlockRoomBagman(), 0);
                }

                #region Hint Stumps

                // Wall statics in this branch pass 1000 as their number, while the crate inside
                // the cave passes 0.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/blockfightcave_walls_bot", new Vector2(111, 218), Vector2.Zero, 1000);

                // posOff places the three side caves in separate regions, 2000, then 4000, then
                // 6000 on X; it is a plain Vector2 reassigned between sections, so each position
                // built from it uses the value current at that point.
                Vector2 posOff = new Vector2(2000, 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/threecaveA_walls_bot", posOff + new Vector2(194, 300), Vector2.Zero, 1000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/ThreeCave/main_cratewithstuff", posOff + new Vector2(207, 300), new Vector2(9, 28), 0);

                DialogueInteractionTrigger dit;

                dit = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_DialogueInteractionTrigger, Vector2.Zero);
                // Each journal dialogue box is paired with an examine icon whose area encloses it;
                // here the box spans x=2264–2306, y=145–183 and the icon area x=2225–2376,
                // y=118–244.
                dit.SetInfo(new BoxCollider((int)posOff.X + 264, 145, 42, 38), "Dabi_Journal01");
                _SpecialConditions_AddExamineIcon(posOff + new Vector2(288, 154), new Rectangle((int)posOff.X + 225, 118, 151, 126), 1);

                dit = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_DialogueInteractionTrigger, Vector2.Zero);
                // For Dabi_Journal03 the box spans x=2384–2434, y=239–286, inside the icon area
                // x=2354–2439, y=235–298.
                dit.SetInfo(new BoxCollider((int)posOff.X + 384, 239, 50, 47), "Dabi_Journal03");
                _SpecialConditions_AddExamineIcon(posOff + new Vector2(408, 250), new Rectangle((int)posOff.X + 354, 235, 85, 63), 1);

                posOff = new Vector2(4000, 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/threecaveB_walls_bot", posOff + new Vector2(170, 258), Vector2.Zero, 1000);

                dit = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_DialogueInteractionTrigger, Vector2.Zero);
                // In the 4000 region, the Dabi_Journal02 box spans x=4392–4446, y=169–221, inside
                // the icon area x=4261–4476, y=119–307.
                dit.SetInfo(new BoxCollider((int)posOff.X + 392, 169, 54, 52), "Dabi_Journal02");
                _SpecialConditions_AddExamineIcon(posOff + new Vector2(420, 186), new Rectangle((int)posOff.X + 261, 119, 215, 188), 1);

                #endregion


                #region Puzzle Core (math room)

                // The goblet spots are computed while posOff is 4000, and since Vector2 is a value
                // type each stored sum keeps that value after posOff becomes 6000; the spawning
                // loop runs later and still uses, for example, (256, 158) + (4000, 0) = (4256,
                // 158).
                List<Vector2> liCandleSpots = new List<Vector2>();

                liCandleSpots.Add(new Vector2(256, 158) + posOff);
                liCandleSpots.Add(new Vector2(377, 158) + posOff);
                liCandleSpots.Add(new Vector2(284, 287) + posOff);
                liCandleSpots.Add(new Vector2(356, 287) + posOff);

                // The number puzzle bagman gets its goblet positions and fire sort Y set before
                // registration under 1; CreatePuzzle_CalculusVersion is then called with the
                // origin (4263, 175) before any plate is added.
                Bagmen.NumberPuzzleBagman bagNumber = new Bagmen.NumberPuzzleBagman();
                bagNumber.v2PosGobletCurrent = new Vector2(280, 155) + posOff;
                bagNumber.v2PosGobletTarget = new Vector2(352, 155) + posOff;
                bagNumber.fFireSortYPosition = 155 + posOff.Y;
                this._EntityMaster_AddBagman(bagNumber, 1);

                bagNumber.CreatePuzzle_CalculusVersion(new Vector2(263, 175) + posOff);
                // Three number plates with value 3 fill grid cells (0, 2), (1, 2) and (2, 2), and
                // the addition and subtraction signs take the half cells (0.5, 0) and (1.5, 0);
                // every call ends with 1.
                bagNumber.AddPuzzlePlate_Number(new Vector2(0, 2), 3, 1);
                bagNumber.AddPuzzlePlate_Number(new Vector2(1, 2), 3, 1);
                bagNumber.AddPuzzlePlate_Number(new Vector2(2, 2), 3, 1);
                bagNumber.AddPuzzlePlate_Sign(new Vector2(0.5f, 0), MathPressurePlate.MathType.Addition, 1);
                bagNumber.AddPuzzlePlate_Sign(new Vector2(1.5f, 0), MathPressurePlate.MathType.Subtraction, 1);
                // The target is held as a decimal, built here from 3.
                bagNumber.iTargetNumber = new decimal(3);
                bagNumber.enFlagToSave = FlagCodex.FlagID._Event_CompletedWinterlandMathPuzzle;
                // bPuzzleActive reads CAS.Flags, while the check below reads
                // xGameSessionData.henActiveFlags for the same flag; when it is in the session
                // set, the gate at (4315, 153) is opened and the bagman disabled.
                bagNumber.bPuzzleActive = !CAS.Flags.Contains(bagNumber.enFlagToSave);
                Gate gteGateNumber = (Gate)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_Gate, new Vector2(315, 153) + posOff);
                bagNumber.xGateToOpen = gteGateNumber;

                if (xGameSessionData.henActiveFlags.Contains(bagNumber.enFlagToSave))
                {
                    gteGateNumber.Open();
                    bagNumber.Disable();
                }

                // The last side cave, in the 6000 region, holds the math reward chest.
                posOff = new Vector2(6000, 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/threecaveC_walls_bot", posOff + new Vector2(235, 261), Vector2.Zero, 1000);

                // The math chest at (6314, 168) restores its opened state with CheckAgainstFlag on
                // its own enFlagID, rather than setting bHasBeenOpened by hand as the other chests
                // in this method do.
                BasicChest bscBlue = (BasicChest)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_BasicChest, posOff + new Vector2(314, 168), 0, 1);
                bscBlue.enMainDrop = ItemCodex.ItemTypes._Accessory_GoldenThree;
                bscBlue.enFlagID = FlagCodex.FlagID._Chest_Winterland_MathChest;
                bscBlue.CheckAgainstFlag(bscBlue.enFlagID);

                // Each goblet is an animated effect built from the MiniGoblet texture in the
                // Zone017_Desert content path, and Next(100) gives each a start tick from 0 to 99
                // so the four loops begin out of step.
                foreach (Vector2 v2Pos in liCandleSpots)
                {
                    SortedAnimated spl = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, new Animation(0, 1, xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/MiniGoblet"), new Vector2(7, 23), 4, 5, 14, 29, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[0])));
                    spl.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(100);
                }

                #endregion
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_IceCaveBot)
            {
                // WinterLand_IceCaveBot: the sokoban puzzle is loaded with true regardless of
                // bStaticOnly, whereas the toy factory puzzle room passes bStaticOnly through.
                this._LevelLoading_LoadPuzzle(IPuzzle.PuzzleID._SokobanPuzzle, true);

                // The GateControl bagman is given the gate at (216, 80); when the big shove
                // sokoban flag is set, the bagman receives instruction 0 with an empty argument
                // array.
                Bagmen.GateControl bagIceGateControl = _EntityMaster_AddBagman(new Bagmen.GateControl(), 0) as Bagmen.GateControl;
                Gate gteToIceaCave = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_Gate, new Vector2(216, 80)) as Gate;
                bagIceGateControl.xGate = gteToIceaCave;

                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_ThreeCaves_BigShoveSokobanPuzzle))
                {
                    bagIceGateControl.OnInstruction(0, new float[0]);
                }

                // Both reward chests sit at y=189 in the x≥4000 region, 78 apart on X; each
                // restores its opened state from a ThreeCave chest flag separate from its enFlagID
                // by setting bHasBeenOpened, moving to the General category and showing animation
                // 2.
                BasicChest bscYellow = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_BasicChest, new Vector2(4000, 0) + new Vector2(280, 189)) as BasicChest;
                bscYellow.enMainDrop = ItemCodex.ItemTypes._Furniture_BigStuff_ChristmasTree;
                bscYellow.enFlagID = FlagCodex.FlagID._Chest_00028_Winterland_PuzzleChest01;
                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Chest_ThreeCave_YellowChestOpened))
                {
                    bscYellow.bHasBeenOpened = true;
                    bscYellow.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
                    bscYellow.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                BasicChest bscPurple = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_BasicChest, new Vector2(4000, 0) + new Vector2(358, 189)) as BasicChest;
                bscPurple.enMainDrop = ItemCodex.ItemTypes._KeyItem_GiftBand;
                bscPurple.enFlagID = FlagCodex.FlagID._Chest_00029_Winterland_PuzzleChest02;
                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Chest_ThreeCave_PurpleChestOpened))
                {
                    bscPurple.bHasBeenOpened = true;
                    bscPurple.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
                    bscPurple.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                // The cave walls pass 1000 as their number and the left wall 0, following the same
                // pattern as the IceCaveTop walls.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/puzzlecave_walls_bot", new Vector2(84, 197), Vector2.Zero, 1000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/puzzlecave_walls_left", new Vector2(186, 186), new Vector2(48, 101), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/puzzlerewardcave_walls_bot", new Vector2(4000, 0) + new Vector2(222, 287), Vector2.Zero, 1000);
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_FaeVillage)
            {
                // WinterLand_FaeVillage: entering sets the SantaFae save point and calls
                // _Players_RefreshHPAndReusables with false before any entity is built.
                xGameSessionData.enSavePoint = SavePoint.SavePointID.SantaFae;
                this._Players_RefreshHPAndReusables(false);

                // This zone has its own title texture, so arriving from a zone showing the
                // Seasonne title gives a different reference and resets iZoneTitleCounter to 0.
                Texture2D txZoneText = CAS.GetTranslatedTextureIfAny("zt_sf", Program.game.Content.Load<Texture2D>("Bkg/Zone013_Winterland/zonetitle_santafae"));
                if (txZoneText != this.xHUD.txZoneTitle)
                {
                    this.xHUD.txZoneTitle = txZoneText;
                    this.xHUD.iZoneTitleCounter = 0;
                }

                // The SantaFaeBagman is kept so the glockenspiel and the three fae by it can be
                // assigned to it further down.
                Bagmen.SantaFaeBagman bagSanta = (Bagmen.SantaFaeBagman)this._EntityMaster_AddBagman(new Bagmen.SantaFaeBagman(), 0);

                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Map04_surfacemap"), new Point(0, 300));

                // bDanceFightPending captures the flag before _Trigger_HandleTriggerEvent runs
                // below, so the later else-if still sees the state at entry; on the load that
                // starts the dance fight, the spectators built in this block are not built again
                // by that else-if.
                bool bDanceFightPending = !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._FaeDanceFight);
                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._FaeDanceFight))
                {
                    // The trigger event for _FaeDanceFight is raised before the three fae enemies
                    // and the spectators are created.
                    this._Trigger_HandleTriggerEvent(FlagCodex.FlagID._FaeDanceFight);

                    // The three seasonal fae are enemies held still by StaticBehaviour, shown on
                    // animations 1, 3 and 3, and registered under the Fae_Autumn, Fae_Summer and
                    // Fae_Winter NPC types even though they are enemies.
                    Enemy ene1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.AutumnFae, new Vector2(279, 734), 1, 0f, false, Enemy.SpawnEffectType.None);
                    ene1.xBehaviour = new Behaviours.StaticBehaviour();
                    ene1.xRenderComponent.SwitchAnimation(1);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn] = ene1;
                    Enemy ene2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SummerFae, new Vector2(468, 742), 1, 0f, false, Enemy.SpawnEffectType.None);
                    ene2.xBehaviour = new Behaviours.StaticBehaviour();
                    ene2.xRenderComponent.SwitchAnimation(3);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Summer] = ene2;
                    Enemy ene3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.WinterFae, new Vector2(360, 679), 1, 0f, false, Enemy.SpawnEffectType.None);
                    ene3.xBehaviour = new Behaviours.StaticBehaviour();
                    ene3.xRenderComponent.SwitchAnimation(3);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Winter] = ene3;

                    // Spectators take Vavani's own entry and GuestOrSign01 to 08 in creation
                    // order; each gets a start tick from 0 to 99 so their animations begin out of
                    // phase, and Dadida and Nanana also have bLookAtPlayerAtInteraction set.
                    NPC npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani, new Vector2(340, 680));
                    npcTemp.xRenderComponent.SwitchAnimation(1);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Winter_Spectator, new Vector2(249, 726));
                    npcTemp.xRenderComponent.SwitchAnimation(1);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Summer_Spectator, new Vector2(299, 662));
                    npcTemp.xRenderComponent.SwitchAnimation(1);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Spring_Spectator, new Vector2(408, 672));
                    npcTemp.xRenderComponent.SwitchAnimation(3);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn_Spectator, new Vector2(484, 728));
                    npcTemp.xRenderComponent.SwitchAnimation(3);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign04] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Dadida, new Vector2(412, 773));
                    npcTemp.xRenderComponent.SwitchAnimation(0);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] = npcTemp;
                    npcTemp.bLookAtPlayerAtInteraction = true;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Nanana, new Vector2(376, 781));
                    npcTemp.xRenderComponent.SwitchAnimation(0);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] = npcTemp;
                    npcTemp.bLookAtPlayerAtInteraction = true;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Winato, new Vector2(346, 782));
                    npcTemp.xRenderComponent.SwitchAnimation(0);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign07] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Mesido, new Vector2(311, 773));
                    npcTemp.xRenderComponent.SwitchAnimation(0);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign08] = npcTemp;
                }

                // The time trials teleport plate is always created and stored as GuestOrSign09;
                // until _TimeTrialsProgression_Init is set, a ground trigger whose box (x=341–375,
                // y=749–780) contains the plate's position (357, 766) is added, otherwise the
                // plate switches to animation 2.
                TeleportPlate tpaTimeTrials = (TeleportPlate)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_TeleportPlate, new Vector2(357, 766));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign09] = tpaTimeTrials;

                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._TimeTrialsProgression_Init))
                {
                    GroundFlagTrigger flgTimeTrials = new GroundFlagTrigger(FlagCodex.FlagID._TimeTrialsProgression_Init, new BoxCollider(new Rectangle(341, 749, 34, 31)), new List<Collider>(), false);
                    flgTimeTrials.bCheckVsPlayers = true;
                    this.xLevelMaster.lxSceneTriggers.Add(flgTimeTrials);
                }
                else
                {
                    tpaTimeTrials.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                // After _Event_MetMusicFae, autumn and summer fae appear as NPCs at y=827 and are
                // written to the Fae_Autumn and Fae_Summer entries; if the dance fight block also
                // ran in this load, these assignments replace the enemy entries stored there.
                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_MetMusicFae))
                {
                    NPC npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn, new Vector2(417, 827));
                    npcTemp.xRenderComponent.SwitchAnimation(1);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Summer, new Vector2(473, 827));
                    npcTemp.xRenderComponent.SwitchAnimation(3);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Summer] = npcTemp;

                    if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_SeasonalBeats_MartialArtsFaderEngaged))
                    {
                        // The ContainsKey check skips creating Naniva when the named-entity table
                        // already has a Fae_Naniva entry.
                        if (!xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Fae_Naniva))
                        {
                            npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Naniva, new Vector2(454, 848));
                            npcTemp.xRenderComponent.SwitchAnimation(0);
                            xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] = npcTemp;
                        }

                        // Until _Event_SeasonTempleApproach is set, this load adds the string
                        // flag, removes _Special_Custom_TimeTemple0Start, clears the
                        // "EndOfSeasonTemple" teleport-disable reason and raises the approach
                        // event; afterwards loads only remove the string flag. Removing
                        // TimeTemple0Start also makes the Left zone's first trigger case fail on
                        // its next load.
                        if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_SeasonTempleApproach))
                        {
                            xGameSessionData.hsActiveStringFlags.Add("jrfst");
                            xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._Special_Custom_TimeTemple0Start);
                            this.xLevelMaster.RemoveTeleportDisableReason("EndOfSeasonTemple");
                            this._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_SeasonTempleApproach);
                        }
                        else
                        {
                            xGameSessionData.hsActiveStringFlags.Remove("jrfst");
                        }
                    }
                }

                // The glockenspiel puzzle at (535, 1055) on the mask from 1 is always created and
                // handed to the bagman.
                Puzzle_WinterlandGlockenSpiel pzlGlockenSpiel = (Puzzle_WinterlandGlockenSpiel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Puzzle_Winterland_GlockenSpiel, new Vector2(535, 1055), 0, Utility.CreateIntMask(1));
                bagSanta.xGlockenSpiel = pzlGlockenSpiel;
                // Once _Event_SeasonalBeats_MartialArtsFaderEngaged is set, the glockenspiel's
                // combat colliders are deactivated, iGlockenLoop is reset to 0, and three fae
                // placed beside it fill the bagman's low, mid and high slots.
                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_SeasonalBeats_MartialArtsFaderEngaged))
                {
                    pzlGlockenSpiel.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                    bagSanta.iGlockenLoop = 0;

                    NPC npcKids = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Nanana, new Vector2(548, 1040));
                    bagSanta.xNanana_Low = npcKids;
                    npcKids.xRenderComponent.SwitchAnimation(4);
                    // 0.4 × NextDouble() + 0.8 gives a speed in [0.8, 1.2); a draw of 0.5 gives
                    // 1.0, and each of the three fae draws its own value.
                    npcKids.xRenderComponent.fAnimationTimeWarp = 0.4f * (float)CAS.RandomInVisual.NextDouble() + 0.8f;

                    npcKids = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Dadida, new Vector2(569, 1039));
                    bagSanta.xDadida_Mid = npcKids;
                    npcKids.xRenderComponent.SwitchAnimation(4);
                    npcKids.xRenderComponent.fAnimationTimeWarp = 0.4f * (float)CAS.RandomInVisual.NextDouble() + 0.8f;

                    npcKids = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Lalala, new Vector2(588, 1041));
                    bagSanta.xLalala_High = npcKids;
                    npcKids.xRenderComponent.fAnimationTimeWarp = 0.4f * (float)CAS.RandomInVisual.NextDouble() + 0.8f;
                    npcKids.xRenderComponent.SwitchAnimation(4);

                    // Winato always appears at (161, 989), while Mesido joins at (200, 991) only
                    // after FaerlyBrave is completed.
                    NPC npcBird = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Winato, new Vector2(161, 989));
                    npcBird.xRenderComponent.SwitchAnimation(2);

                    if (xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_FaerlyBrave) != null)
                    {
                        npcBird = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Mesido, new Vector2(200, 991));
                        npcBird.xRenderComponent.SwitchAnimation(2);
                    }

                    #region Spectators

                    // This spectator set reuses Vavani's entry and GuestOrSign01–04; Vavani's
                    // interaction collider is cast to SphereCollider, shrunk to radius 15 and
                    // shifted to local (-6, 0).
                    NPC npcTempSpect = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani, new Vector2(305, 660));
                    npcTempSpect.xRenderComponent.SwitchAnimation(101);
                    npcTempSpect.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani] = npcTempSpect;
                    ((SphereCollider)npcTempSpect.colInteractCollider).fRadius = 15;
                    npcTempSpect.colInteractCollider.xLocalTransform.v2Pos = new Vector2(-6, 0);

                    // Rubido is placed with virtual height 4 and is not registered in the
                    // named-entity table.
                    npcTempSpect = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Rubido, new Vector2(320, 658));
                    npcTempSpect.xRenderComponent.fVirtualHeight = 4f;

                    npcTempSpect = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Winter_Spectator, new Vector2(249, 726));
                    npcTempSpect.xRenderComponent.SwitchAnimation(1);
                    npcTempSpect.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = npcTempSpect;

                    npcTempSpect = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Summer_Spectator, new Vector2(282, 919));
                    npcTempSpect.xRenderComponent.SwitchAnimation(2);
                    npcTempSpect.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = npcTempSpect;

                    npcTempSpect = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Spring_Spectator, new Vector2(440, 720));
                    npcTempSpect.xRenderComponent.SwitchAnimation(2);
                    npcTempSpect.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] = npcTempSpect;

                    npcTempSpect = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn_Spectator, new Vector2(637, 909));
                    npcTempSpect.xRenderComponent.SwitchAnimation(3);
                    npcTempSpect.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign04] = npcTempSpect;

                    #endregion

                }
                else if (!bDanceFightPending)
                {
                    // This branch runs only when the dance fight was already recorded at entry and
                    // the fader flag is unset; it uses the same spots as the fader set for the
                    // four seasonal spectators and moves Vavani from (305, 660) to (340, 680),
                    // then adds Dadida, Nanana and Winato in GuestOrSign05–07.
                    NPC npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani, new Vector2(340, 680));
                    npcTemp.xRenderComponent.SwitchAnimation(101);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Winter_Spectator, new Vector2(249, 726));
                    npcTemp.xRenderComponent.SwitchAnimation(1);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Summer_Spectator, new Vector2(282, 919));
                    npcTemp.xRenderComponent.SwitchAnimation(2);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Spring_Spectator, new Vector2(440, 720));
                    npcTemp.xRenderComponent.SwitchAnimation(2);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn_Spectator, new Vector2(637, 909));
                    npcTemp.xRenderComponent.SwitchAnimation(3);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign04] = npcTemp;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Dadida, new Vector2(483, 972));
                    npcTemp.xRenderComponent.SwitchAnimation(2);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] = npcTemp;
                    npcTemp.bLookAtPlayerAtInteraction = true;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Nanana, new Vector2(389, 899));
                    npcTemp.xRenderComponent.SwitchAnimation(3);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] = npcTemp;
                    npcTemp.bLookAtPlayerAtInteraction = true;

                    npcTemp = this._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Winato, new Vector2(162, 989));
                    npcTemp.xRenderComponent.SwitchAnimation(2);
                    npcTemp.xRenderComponent.fPassedTicks = CAS.RandomInVisual.Next(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign07] = npcTemp;
                }

                // _RiverLightningEffect is added to the session flags on every visit to this zone,
                // whatever the other flags hold.
                xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._RiverLightningEffect);

                // Under _TT_CombatSequencingAvailable the one overlay is placed on the Sorted
                // sub-layer with vector (1, 1) instead of using the default constructor.
                if (!LowEffects)
                {
                    if (CAS.Flags.Contains(FlagCodex.FlagID._TT_CombatSequencingAvailable))
                    {
                        _EffectMaster_AddEffect(new Effect_SnowOverlay(RenderMaster.SubRenderLayer.Sorted, new Vector2(1f, 1f)));
                    }
                    else
                    {
                        _EffectMaster_AddEffect(new Effect_SnowOverlay());
                    }
                }

                // With _TT_CombatSequencingAvailable the village also gets a time-change bagman
                // under 20, a FlashbackOrbEffect watcher over three orb effects and a shadow
                // texture at (365, 883), and a periodic ground-particle spawner at the same point.
                if (CAS.Flags.Contains(FlagCodex.FlagID._TT_CombatSequencingAvailable))
                {
                    this._EntityMaster_AddBagman(new Bagmen.TaiMing_TimeChangeBag(), 20);

                    Vector2 v2OrbPos = new Vector2(365, 883);

                    this._EntityMaster_AddWatcher(new Watchers.FlashbackOrbEffect(
                        this._EffectMaster_AddEffect(new SortedAnimated(v2OrbPos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FlashbackOrb_Sphere)),
                        this._EffectMaster_AddEffect(new SortedAnimated(v2OrbPos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FlashbackOrb_Blob)),
                        this._EffectMaster_AddEffect(new SortedAnimated(v2OrbPos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FlashbackOrb_Highlight)),
                        new StaticRenderComponent(
                            this.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone016_TimeTemple/Flashbacks/Sphere/Shadow"),
                            new TransformComponent(v2OrbPos)), 0f), true
                        );

                    this._EntityMaster_AddWatcher(new Watchers.PeriodicalEffectSpawner(SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleSmall, v2OrbPos, 10f, 40, 20, -1, 0f, true), true);

                    // The static collider spans x=350–380 and y=877–889, centred on the orb at
                    // (365, 883).
                    this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(350, 877, 30, 12));

                    FlagInteractionTrigger ftrTemp;

                    // The flag trigger is created at the orb position, then SetInfo gives it the
                    // box (342, 871, 44, 22), centred within a pixel of the orb, and the local
                    // player's server number; it is not a plate, bEnforceDirection is off and the
                    // party radius is 30.
                    ftrTemp = (FlagInteractionTrigger)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_FlagTriggerPlate, v2OrbPos);
                    ftrTemp.SetInfo(new BoxCollider(new Rectangle(342, 871, 44, 22)), 4, FlagCodex.FlagID._Event_FlashBackOrb02_CharlotteAndFae, this.xLocalPlayer.xEntity.byPlayerNumberOnServer);
                    ftrTemp.bIsPlate = false;
                    ftrTemp.bEnforceDirection = false;
                    ftrTemp.fPartyRadius = 30;
                    // The examine icon sits at (372, 855), 7 right of and 28 above the orb, and
                    // uses the area (310, 741, 96, 184), which contains the orb.
                    _SpecialConditions_AddExamineIcon(v2OrbPos + new Vector2(7, -28), new Rectangle(310, 741, 96, 184), 1);
                }

                // The village props below all pass 0 as their number; the left and right pinne
                // textures come in pairs with offsets (5, 12) and (4, 12).
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/leftpinne", new Vector2(162, 975), new Vector2(5, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/rightpinne", new Vector2(194, 974), new Vector2(4, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/leftpinne", new Vector2(250, 715), new Vector2(5, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/rightpinne", new Vector2(274, 714), new Vector2(4, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/leftpinne", new Vector2(455, 710), new Vector2(5, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/rightpinne", new Vector2(487, 709), new Vector2(4, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/leftpinne", new Vector2(424, 984), new Vector2(5, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/rightpinne", new Vector2(452, 984), new Vector2(4, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/leftpinne", new Vector2(592, 891), new Vector2(5, 12), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/rightpinne", new Vector2(640, 896), new Vector2(4, 12), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/doubletrees", new Vector2(238, 694), new Vector2(102, 246), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/darkgreentree", new Vector2(138, 957), new Vector2(89, 233), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/lightgreentree", new Vector2(625, 874), new Vector2(107, 245), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/stump", new Vector2(437, 938), new Vector2(62, 75), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/mur", new Vector2(11, 668), new Vector2(11, 24), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/topleftbloom", new Vector2(150, 730), new Vector2(22, 13), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/toprightbloom", new Vector2(508, 733), new Vector2(17, 13), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/topmidbloom", new Vector2(307, 738), new Vector2(11, 11), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/granis", new Vector2(447, 816), new Vector2(25, 50), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/fountain", new Vector2(93, 997), new Vector2(21, 34), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/smallstatue", new Vector2(415, 971), new Vector2(9, 26), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/smallstatue", new Vector2(464, 971), new Vector2(9, 26), 0);


                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/temple_pillars", new Vector2(224, 306), new Vector2(55, 114), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/temple_railing", new Vector2(248, 280), new Vector2(7, 15), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/minitent", new Vector2(573, 687), new Vector2(14, 17), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/minitent", new Vector2(141, 686), new Vector2(14, 17), 0);

                // Statues in the x≥4000 region come in mirrored pairs: each seasonal texture
                // appears twice at the same Y, once near x=4235–4240 and once near x=4413–4418.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/autumnstatue", new Vector2(4000, 0) + new Vector2(240, 255), new Vector2(8, 26), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/autumnstatue", new Vector2(4000, 0) + new Vector2(413, 255), new Vector2(8, 26), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/summerstatue", new Vector2(4000, 0) + new Vector2(418, 223), new Vector2(8, 26), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/summerstatue", new Vector2(4000, 0) + new Vector2(235, 223), new Vector2(8, 26), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/springstatue", new Vector2(4000, 0) + new Vector2(235, 187), new Vector2(8, 26), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/springstatue", new Vector2(4000, 0) + new Vector2(418, 187), new Vector2(8, 26), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/winterstatue", new Vector2(4000, 0) + new Vector2(240, 156), new Vector2(8, 26), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/SantaFae/winterstatue", new Vector2(4000, 0) + new Vector2(413, 156), new Vector2(8, 26), 0);
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_ToyFactory_Entrance)
            {
                // WinterLand_ToyFactory_Entrance: the bagman and the button effect are created
                // before the finale check, so they exist even when the branch returns early.
                this._EntityMaster_AddBagman(new Bagmen.ToyFactoryEntranceBagman(), 0);

                SortedAnimated sanButton = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(382, 156), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_EntranceButton));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign08] = sanButton;

                // Once the toy factory finale has started, nothing else is built in this zone.
                if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_ToyFactoryFinaleStarted))
                    return;

                // The first visit queues the smash cutscene for this load and immediately adds
                // _726EventNotFinished, so every later load takes the else branch and only places
                // Polarn.
                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._726EventNotFinished))
                {
                    xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_Winterland_DalbedexSmash);
                    xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._726EventNotFinished);

                    NPC npcMan = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Polarn, new Vector2(304, 322));
                    npcMan.xRenderComponent.SwitchAnimation(1);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] = npcMan;

                    Enemy eneFrostling;

                    // Six frostlings are staged as still figures: StaticBehaviour, no loot, HP bar
                    // unregistered and slots GuestOrSign01–06. Only the first three, at y=220–232,
                    // also get knockback resistance 10 and 100000 HP; the three at y=163–173 keep
                    // their base stats.
                    eneFrostling = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(328, 224), 1, 0, false, Enemy.SpawnEffectType.None);
                    eneFrostling.xRenderComponent.SwitchAnimation(3);
                    eneFrostling.xBehaviour = new Behaviours.StaticBehaviour();
                    eneFrostling.bDropsAnyLoot = false;
                    eneFrostling.xBaseStats.iKnockbackResistance = 10;
                    eneFrostling.xBaseStats.iHP = 100000;
                    eneFrostling.rcRegularHPRenderComponent.Unregister();
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = eneFrostling;
                    eneFrostling = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(378, 220), 1, 0, false, Enemy.SpawnEffectType.None);
                    eneFrostling.xRenderComponent.SwitchAnimation(3);
                    eneFrostling.xBehaviour = new Behaviours.StaticBehaviour();
                    eneFrostling.bDropsAnyLoot = false;
                    eneFrostling.xBaseStats.iKnockbackResistance = 10;
                    eneFrostling.xBaseStats.iHP = 100000;
                    eneFrostling.rcRegularHPRenderComponent.Unregister();
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = eneFrostling;
                    eneFrostling = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(405, 232), 1, 0, false, Enemy.SpawnEffectType.None);
                    eneFrostling.xRenderComponent.SwitchAnimation(3);
                    eneFrostling.xBehaviour = new Behaviours.StaticBehaviour();
                    eneFrostling.bDropsAnyLoot = false;
                    eneFrostling.xBaseStats.iKnockbackResistance = 10;
                    eneFrostling.xBaseStats.iHP = 100000;
                    eneFrostling.rcRegularHPRenderComponent.Unregister();
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] = eneFrostling;
                    eneFrostling = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(303, 163), 1, 0, false, Enemy.SpawnEffectType.None);
                    eneFrostling.xRenderComponent.SwitchAnimation(2);
                    eneFrostling.xBehaviour = new Behaviours.StaticBehaviour();
                    eneFrostling.bDropsAnyLoot = false;
                    eneFrostling.rcRegularHPRenderComponent.Unregister();
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign04] = eneFrostling;
                    eneFrostling = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(334, 163), 1, 0, false, Enemy.SpawnEffectType.None);
                    eneFrostling.xRenderComponent.SwitchAnimation(18);
                    eneFrostling.xBehaviour = new Behaviours.StaticBehaviour();
                    eneFrostling.bDropsAnyLoot = false;
                    eneFrostling.rcRegularHPRenderComponent.Unregister();
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] = eneFrostling;
                    eneFrostling = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(320, 173), 1, 0, false, Enemy.SpawnEffectType.None);
                    eneFrostling.xRenderComponent.SwitchAnimation(22);
                    eneFrostling.xBehaviour = new Behaviours.StaticBehaviour();
                    eneFrostling.bDropsAnyLoot = false;
                    eneFrostling.rcRegularHPRenderComponent.Unregister();
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] = eneFrostling;

                    // The jar effect at (403, 171) goes in GuestOrSign07; on later visits the else
                    // branch places Polarn at (402, 171), one pixel from this spot.
                    SortedAnimated sanFakeJar = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(403, 171), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_FakeJar));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign07] = sanFakeJar;
                }
                else
                {
                    NPC npcMan = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Polarn, new Vector2(402, 171));
                    npcMan.xRenderComponent.SwitchAnimation(2);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] = npcMan;
                }
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_ToyFactory_BattleRoom)
            {
                // WinterLand_ToyFactory_BattleRoom: the bagman is registered under key 0, and the
                // finale path below reads it back from xEntityMaster.dbyxBagmen[0] and casts it to
                // its concrete type.
                _EntityMaster_AddBagman(new Bagmen.ToyFactoryBattleRoomBagman(), 0);

                // Before _FightCutscene_ToyFactoryInvaded is set, a ground trigger over (278, 133,
                // 84, 65) is added to set it; after it is set and the finale has started, the
                // bagman receives instruction 3 with no arguments.
                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._FightCutscene_ToyFactoryInvaded))
                {
                    GroundFlagTrigger flgBagman = new GroundFlagTrigger(FlagCodex.FlagID._FightCutscene_ToyFactoryInvaded, new BoxCollider(new Rectangle(278, 133, 84, 65)), new List<Collider>(), true);
                    flgBagman.bCheckVsPlayers = true;
                    this.xLevelMaster.lxSceneTriggers.Add(flgBagman);
                }
                else
                {
                    if (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_ToyFactoryFinaleStarted))
                    {
                        Bagmen.ToyFactoryBattleRoomBagman bgmToyFactory = (Bagmen.ToyFactoryBattleRoomBagman)(xEntityMaster.dbyxBagmen[0]);
                        bgmToyFactory.OnInstruction(3, new float[0]);
                    }
                }

                // The single FrostlingRogue at (326, 248) is placed only before the invasion flag
                // is set and only for non-static loads.
                if (!bStaticOnly && !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._FightCutscene_ToyFactoryInvaded))
                {  
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(326, 248), 1, 0, false, Enemy.SpawnEffectType.None);
                }
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_ToyFactory_DangerRoom)
            {
                // WinterLand_ToyFactory_DangerRoom: the bagman is registered and the TreadmillLoop
                // cue started before the room contents are built.
                _EntityMaster_AddBagman(new Bagmen.ToyFactoryDangerRoomBagman(), 0);

                this.xSoundSystem.PlayTrackableInterfaceCue("TreadmillLoop");

                // Both dark rectangles, colour (33, 35, 30), are drawn above the sorted layer at
                // the room's left and right edges; the other factory rooms use the same colour.
                Program.game.xRenderMaster.RegisterAboveSorted(new RectangleRenderComponent(new Rectangle(32, 100, 52, 198), new Color(33, 35, 30)));
                Program.game.xRenderMaster.RegisterAboveSorted(new RectangleRenderComponent(new Rectangle(1264, 116, 300, 180), new Color(33, 35, 30)));

                SteamCannon scTemp;

                // Steam cannons along y=119 each receive iFireInterval and iFireLength. The trio
                // at x=869, 845 and 821 uses 60 and 60 with counters starting at 40, 20 and 0, 20
                // apart; the others keep their starting counter and use the pairs (60, 60), (80,
                // 120), (30, 30), (60, 140) and (40, 30).
                scTemp = (SteamCannon)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_SteamCannon, new Vector2(991, 119));
                scTemp.iFireInterval = 60; scTemp.iFireLength = 60;
                scTemp = (SteamCannon)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_SteamCannon, new Vector2(869, 119));
                scTemp.iCounter = 40; scTemp.iFireInterval = 60; scTemp.iFireLength = 60;
                scTemp = (SteamCannon)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_SteamCannon, new Vector2(845, 119));
                scTemp.iCounter = 20; scTemp.iFireInterval = 60; scTemp.iFireLength = 60;
                scTemp = (SteamCannon)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_SteamCannon, new Vector2(821, 119));
                scTemp.iCounter = 0; scTemp.iFireInterval = 60; scTemp.iFireLength = 60;

                scTemp = (SteamCannon)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_SteamCannon, new Vector2(765, 119));
                scTemp.iFireInterval = 80; scTemp.iFireLength = 120;
                scTemp = (SteamCannon)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_SteamCannon, new Vector2(699, 119));
                scTemp.iFireInterval = 30; scTemp.iFireLength = 30;

                scTemp = (SteamCannon)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_SteamCannon, new Vector2(558, 119));
                scTemp.iFireInterval = 60; scTemp.iFireLength = 140;

                scTemp = (SteamCannon)this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Special_SteamCannon, new Vector2(291, 119));
                scTemp.iFireInterval = 40; scTemp.iFireLength = 30;
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_ToyFactory_PuzzleRoom)
            {
                // WinterLand_ToyFactory_PuzzleRoom: walls and exits; the darkness overlay at (568,
                // 298) passes 100 where the walls pass 0, and TrainRightExit is placed twice at
                // x=71, at y=197 and y=263.
                this._LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/rum04_bottomwall01", new Vector2(392, 242), new Vector2(2, 46), 0);
                this._LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/rum04_bottomwall02", new Vector2(384, 289), new Vector2(4, 93), 0);
                this._LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/rum04_bottomwall03", new Vector2(383, 333), new Vector2(3, 19), 0);
                this._LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/rum04_darkness", new Vector2(568, 298), Vector2.Zero, 100);
                this._LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/rum04_topwall", new Vector2(71, 128), new Vector2(2, 128), 0);
                this._LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/TrainRightExit", new Vector2(71, 263), new Vector2(2, 20), 0);
                this._LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/TrainRightExit", new Vector2(71, 197), new Vector2(2, 20), 0);

                // The viewport is overridden with 640×360 halved, which is (320, 180), and -1 as
                // the second argument.
                xCamera.OverrideViewPort(new Vector2(640, 360) / 2, -1);

                // A dark rectangle covers x=0–69 over the full 360 height, just left of the walls
                // placed at x=71.
                Program.game.xRenderMaster.RegisterAboveSorted(new RectangleRenderComponent(new Rectangle(0, 0, 69, 360), new Color(33, 35, 30)));

                // The train box puzzle is loaded with bStaticOnly passed through; the returned
                // IPuzzle is either handed to the challenge bagman as a BoxPuzzle or marked solved
                // when the finale has started.
                IPuzzle pzlTrainPuzzle = Program.game._LevelLoading_LoadPuzzle(IPuzzle.PuzzleID._TrainBoxPuzzle, bStaticOnly);

                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_ToyFactoryFinaleStarted))
                {
                    // Before the finale, two bagmen are registered under keys 0 and 1: the train
                    // challenge bagman, which receives the puzzle and Polarn, and the falling
                    // bombs bagman.
                    Bagmen.ToyFactoryTrainChallengeBagman bagIceyBlocks = _EntityMaster_AddBagman(new Bagmen.ToyFactoryTrainChallengeBagman(), 0) as Bagmen.ToyFactoryTrainChallengeBagman;
                    this._EntityMaster_AddBagman(new Bagmen.ToyFactoryFallingBombsBagman(), 1);

                    bagIceyBlocks.SetBoxPuzzle(pzlTrainPuzzle as BoxPuzzle);

                    // The trigger area grows with the party: one player gets (182, 108, 81, 100);
                    // with CAS.NumberOfPlayers above 1 it becomes (45, 103, 325, 243), which
                    // contains the smaller box.
                    Rectangle recTriggerArea = new Rectangle(182, 108, 81, 100);
                    if (CAS.NumberOfPlayers > 1)
                    {
                        recTriggerArea = new Rectangle(45, 103, 325, 243);
                    }
                    // The trigger sets _FightCutscene_PuzzleRoomFrozenStairsInvaded, checks
                    // against players and has bGatherFriends on with bHideGatherPopup set.
                    GroundFlagTrigger flgBagman = new GroundFlagTrigger(FlagCodex.FlagID._FightCutscene_PuzzleRoomFrozenStairsInvaded, new BoxCollider(recTriggerArea), new List<Collider>(), true);
                    flgBagman.bCheckVsPlayers = true;
                    flgBagman.bGatherFriends = true;
                    flgBagman.bHideGatherPopup = true;
                    this.xLevelMaster.lxSceneTriggers.Add(flgBagman);

                    // Polarn is created at (1000, 1000), away from the room's other coordinates,
                    // assigned to the bagman as xDalbedexMan and registered under Main_Polarn.
                    NPC lakejsaYoshNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Polarn, new Vector2(1000, 1000));
                    bagIceyBlocks.xDalbedexMan = lakejsaYoshNPC;
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] = lakejsaYoshNPC;
                }
                else
                {
                    pzlTrainPuzzle.SetAsSolved();
                }
            }
            else if (enLevel == Level.ZoneEnum.WinterLand_ToyFactory_BossRoom)
            {
                // WinterLand_ToyFactory_BossRoom: this dark rectangle is registered as a sorted
                // component with its transform at (130, 39) and virtual height 50, rather than
                // drawn above the sorted layer like the rectangles in the other factory rooms.
                Program.game.xRenderMaster.RegisterSortedRenderComponent(new RectangleRenderComponent(new Rectangle(92, 0, 437, 37), new Color(33, 35, 30)) { xTransform = new TransformComponent(new Vector2(130, 39)), fVirtualHeight = 50 });

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/rum05_topwall", new Vector2(114, 116), new Vector2(0, 79), 2);

                // The window floor passes -100 and the solid window at (377, 100) passes 20 and is
                // stored as GuestOrSign06; the boss window animation at the same position is
                // stored as GuestOrSign01 with virtual height 19.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/Machine Room Window/Floor", new Vector2(384, 56), Vector2.Zero, -100);
                StaticEnvironment skNoclipAbove = _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/Machine Room Window/WindowSolid", new Vector2(377, 100), new Vector2(0, 52), 20);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] = skNoclipAbove;
                SortedAnimated spMachoZoomWindow = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(377, 100), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomWindow));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = spMachoZoomWindow;
                spMachoZoomWindow.xRenderComponent.fVirtualHeight = 19f;

                // The boss is created on every load, set to update during cutscenes and stored as
                // GuestOrSign02; the branches below either prepare it for the fight or set it up
                // as already defeated.
                Enemy eneBoss = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.EnragedToyMachine, new Vector2(313, 150), 1, 0f, false, Enemy.SpawnEffectType.None);
                eneBoss.bUpdateInCutscene = true;
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = eneBoss;

                Bagmen.ToyFactoryBossRoomBagman bagToyBossMan = (Bagmen.ToyFactoryBossRoomBagman)this._EntityMaster_AddBagman(new Bagmen.ToyFactoryBossRoomBagman(), 0);

                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_ToyMachineDefeated))
                {
                    // Before _Event_ToyMachineDefeated, the fight-begin cutscene is queued for
                    // this load and three window effects fill GuestOrSign03–05, with the fight
                    // cloud starting at (5000, 5000), outside the room.
                    xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_Winterland_ToyMachineFightBegin);

                    SortedAnimated sanLeversZoomWindow = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(395, 92), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomWindow_FrostlingLevers));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] = sanLeversZoomWindow;
                    SortedAnimated sanKnightZoomWindow = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 5000), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomWindow_FightCloud));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign04] = sanKnightZoomWindow;
                    SortedAnimated sanFlyZoomWindow = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(431, 90), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomWindow_FrostlingFly));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] = sanFlyZoomWindow;
                    sanFlyZoomWindow.xRenderComponent.fVirtualHeight = 8;

                    // The bagman receives the boss's behaviour cast to EnragedToyMachineAI.
                    bagToyBossMan.xBoss = eneBoss.xBehaviour as Behaviours.EnragedToyMachineAI;
                    // Train damage and boss HP scale with CAS.NumberOfPlayers: 2000 per player,
                    // and 30000 per player plus 10000 more per player when DifficultySetting is
                    // above 0. Two players on such a setting give 4000 train damage and 2 × 40000
                    // = 80000 HP, written to both iBaseMaxHP and iHP by the chained assignment.
                    bagToyBossMan.iTrainDamage = CAS.NumberOfPlayers * 2000;
                    eneBoss.xBaseStats.iBaseMaxHP = eneBoss.xBaseStats.iHP = CAS.NumberOfPlayers * (30000 + (CAS.DifficultySetting > 0 ? 10000 : 0));
                    eneBoss.xRenderComponent.SwitchAnimation(6);

                    if (!bStaticOnly)
                    {
                        Enemy eneTemp;
                        eneTemp = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(236, 210), 1, 0, false, Enemy.SpawnEffectType.None);
                        eneTemp.xRenderComponent.SwitchAnimation(2);
                        eneTemp = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(393, 213), 1, 0, false, Enemy.SpawnEffectType.None);
                        eneTemp.xRenderComponent.SwitchAnimation(2);
                    }

                    // Polarn and Naniva wait at (5000, 5000) and (5100, 5000), outside the room,
                    // registered under their own types, with Polarn at virtual height -10.
                    NPC npcTemp = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Polarn, new Vector2(5000, 5000));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] = npcTemp;
                    npcTemp.xRenderComponent.fVirtualHeight = -10f;
                    npcTemp = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Naniva, new Vector2(5100, 5000));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] = npcTemp;
                }
                else
                {
                    // A defeated boss has its combat colliders deactivated, the window switched to
                    // animation 1, its own animation set to 4, bDefeated set and HP 0.
                    eneBoss.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                    spMachoZoomWindow.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    eneBoss.xRenderComponent.SwitchAnimation(4);
                    eneBoss.bDefeated = true;
                    eneBoss.xBaseStats.iHP = 0;
                }

                // The two machinery effects are added after both branches, so they appear whether
                // or not the boss has been defeated.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(384, 56), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomMachinery));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(424, 93), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomMachinery_Small));
            }

        }
    }
}
