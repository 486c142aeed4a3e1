/*
 * Builds one room of the rogue-like season-change area from the session's current room record,
 * adding background, door, bush and water art with per-season alternate textures, plus colliders,
 * zoning fields and season-bound entities. The method first checks for the SaveNPC_Mesido event
 * and then branches on the room's boss encounter. For rooms without a boss, iVariant picks one of
 * three layouts. The layouts share local flags (bSoloHydra, bWaterPool, bHide, bAllVert,
 * bForceUniform) and the lvOrbDecoy list, which they fill with candidate spots that the shared
 * tail turns into season orbs. Random choices come from RogueLikeMode.randLevelLoadStuff in the
 * order the code reaches them, so each added or removed draw changes every later choice.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Fills in the current level (xLevelMaster.xCurrentLevel) for the session's current room.
        /// iVariant is read only when enBossEncounter is NONE and the SaveNPC_Mesido event is
        /// absent: 0, 1 and 2 select the BGSmall, BGMedium and BGBig layouts. Any other value skips
        /// every layout block but still sets the season, resets the forced collider mask and
        /// reaches orb placement, which finds lvOrbDecoy empty and spawns nothing. Boss kinds other
        /// than the three handled at the end get only the bagmen set up at the top of the method.
        /// </summary>
        public void _RogueLike_SetupSeasonChangeScene(int iVariant)
        {
            // Room is compared with null further down (xNorth, xEast and so on), so it is a
            // reference type. The spawn rectangle and bounds assigned in every branch are
            // therefore written into the session's own current-room object, not into a local copy,
            // and they stay on that room after this method returns.
            RogueLikeMode.Room iRoomDat = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            // Rooms of this type get a gate bagman before any layout runs. The non-boss branch
            // looks it up again as xGates, and the solo hydra is attached to it, so this step must
            // stay ahead of that lookup or the hydra can never be enabled.
            if (iRoomDat.enRoomType == RogueLikeMode.Room.RoomTypes.OpenGatesAtEnemyClear)
            {
                _EntityMaster_AddBagman(new Bagmen.OpenGatesAtEnemyClear(), 2);
            }

            // Reuses a season bagman that is already present, or creates and adds one. Every
            // branch below writes scb.enCurrentSeason or scb.dxenAffectedEntities, and this step
            // is what lets them do so without a null check.
            Bagmen.SeasonChangeBagman scb = _EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
            if (scb == null)
            {
                scb = new Bagmen.SeasonChangeBagman();
                _EntityMaster_AddBagman(scb, 0);
            }

            // The SaveNPC_Mesido event is tested before the boss and variant branches and returns
            // early. Such a room therefore gets only this fixed layout: no season is written to
            // RenderMaster or scb, no collider layer is forced, no random draws are made and no
            // orbs spawn.
            if (iRoomDat.enEvent == RogueLikeMode.Room.EventTypes.SaveNPC_Mesido)
            {
                // Worked numbers (Rectangle is x, y, width, height): spawns fall inside x
                // 205..353, y 156..311, which lies within the bounds x 93..564, y 145..322.
                iRoomDat.recSpawnRectangle = new Rectangle(205, 156, 148, 155);
                iRoomDat.recBounds = new Rectangle(93, 145, 471, 177);

                // The shadow map is loaded as a static object only to get its render component.
                // That component is unregistered from xRenderMaster and handed to a new
                // ShadowLayerControl sized from the current level's bounds. Every layout below
                // repeats this three-step pattern with its own map and offset, so the load,
                // unregister and hand-over must stay together and in this order.
                RenderComponent cr_MesidoShadowLayer = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BGSaveMesidoShadowMap", new Vector2(60, 129), Vector2.Zero).xRenderComponent;
                xRenderMaster.UnregisterRenderComponenent(cr_MesidoShadowLayer);
                xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, cr_MesidoShadowLayer);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/SaveMesido_LeftBushes", new Vector2(32, 143), Vector2.Zero, 181f);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/SaveMesido_WinterBushes", new Vector2(423, 303), Vector2.Zero, 100f);
                // This background gets no entries in dentxAlternateTextures. The layout
                // backgrounds further down differ: each of them registers Fall and Winter art as
                // well.
                StaticRenderComponent srcMesido = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGSaveMesido"), new TransformComponent(new Vector2(0, 0)));
                srcMesido.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(srcMesido);

                // Only an east exit is created for this event room. The last ZoningField argument
                // follows one pairing throughout this method: South 1, West 2, North 3, East 4,
                // RogueLike_Transfer 0.
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(601, 189, 12, 33), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                // Returning here keeps the season, layout, collider-mask and orb code below from
                // running for this event room.
                return;
            }

            // Ordinary rooms: picks the season, builds one of three randomised layouts, seeds
            // seasonal objects and places season orbs. The boss kinds are handled by the else-if
            // chain after this block.
            if (iRoomDat.enBossEncounter == RogueLikeMode.Room.BossEncounters.NONE)
            {
                // The mask from Utility.CreateIntMask(30) stays in the static
                // CollisionMaster.ForceAddColliderLayerToStatic while every layout collider below
                // is registered, and it is set back to 0 after the variant blocks. The Mesido and
                // boss branches register their colliders without it. Because the field is static,
                // a return added inside this block would leave the mask set.
                CollisionMaster.ForceAddColliderLayerToStatic = Utility.CreateIntMask(30);
                // enPlayfieldPassOne is static on RenderMaster, so this one assignment selects the
                // season pass for the whole room. scb copies it, and the water and hydra code
                // below compares against scb.enCurrentSeason, so both must hold the same value
                // from here on.
                RenderMaster.enPlayfieldPassOne = iRoomDat.enSeason;
                scb.enCurrentSeason = RenderMaster.enPlayfieldPassOne;

                // A water pool is possible only in gate rooms that also carry RoomVarianceA. The
                // solo hydra and RoomVarianceB can still cancel it further down.
                bool bWaterPool = iRoomDat.enRoomType == RogueLikeMode.Room.RoomTypes.OpenGatesAtEnemyClear && iRoomDat.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA);
                bool bSkipPaths = false;
                // xGates is whatever gate bagman the lookup finds. bSoloHydra requires it to be
                // non-null, so the hydra code can call xGates.AttachEnemy without another check.
                Bagmen.OpenGatesAtEnemyClear xGates = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();
                // The hydra needs four conditions at once: a gate bagman, a room that is not yet
                // completed, the gate room type and the AllowDifficultEnemy flag. A completed room
                // therefore reloads without the hydra, without its pit and without its blocking
                // colliders, and the upper bushes it suppresses come back.
                bool bSoloHydra = xGates != null && !iRoomDat.bCompleted && iRoomDat.enRoomType == RogueLikeMode.Room.RoomTypes.OpenGatesAtEnemyClear && iRoomDat.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.AllowDifficultEnemy);
                // In the BGBig layout a north neighbour rules the hydra out. Variants 0 and 1 keep
                // it regardless of a north neighbour.
                if (iVariant == 2 && iRoomDat.xNorth != null)
                {
                    bSoloHydra = false;
                }
                // The hydra and the pool exclude each other, so a hydra room never gets slippery
                // water, a reflection rectangle or a water surface map.
                if (bSoloHydra)
                {
                    bWaterPool = false;
                }
                // Candidate spots for season orbs. The layout code adds fixed positions depending
                // on which bushes and exits were chosen. The shared code after the variants picks
                // spots from this list at random and removes each one it uses.
                List<Vector2> lvOrbDecoy = new List<Vector2>();
                // Set only in the BGBig layout, when that layout picks the three-spot row along a
                // closed top edge. It then clears earlier candidates, and the placement code
                // spawns one orb per remaining spot, up to three.
                bool bForceUniform = false;

                // Layout 0 uses the BGSmall art. Each exit side is handled the same way: a zoning
                // field and door art when a neighbour exists, and a blocking collider when it does
                // not.
                if (iVariant == 0)
                {
                    #region [OtherStuff]
                    // Worked numbers: the spawn area x 248..400, y 157..273 sits inside the bounds
                    // x 196..444, y 124..313. All three layouts use this same spawn rectangle;
                    // only their bounds differ.
                    iRoomDat.recSpawnRectangle = new Rectangle(248, 157, 152, 116);
                    iRoomDat.recBounds = new Rectangle(196, 124, 248, 189);

                    // Same shadow-layer pattern as above, here with the BGSmall map placed at
                    // (191, 113).
                    RenderComponent cr_CurShadowLayer = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BGSmall_ShadowMap", new Vector2(191, 113), Vector2.Zero).xRenderComponent;
                    xRenderMaster.UnregisterRenderComponenent(cr_CurShadowLayer);
                    xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, cr_CurShadowLayer);

                    // Summer art goes in through the constructor, and only Fall and Winter get
                    // alternate entries. Layouts 0 and 1 follow this scheme for all their art.
                    StaticRenderComponent src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGSmall_Summer"), new TransformComponent(new Vector2(0, 0)));
                    src.v2Offset = Vector2.Zero;
                    xRenderMaster.RegisterBelowSorted(src);
                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGSmall_Autumn");
                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGSmall_Winter");

                    // bHide marks a room with both east and west neighbours: a horizontal path
                    // strip is drawn and the side doors switch to their Path art. bAllVert marks a
                    // room with north and south neighbours but without that pair, and it only
                    // changes the summer top-door texture. With exits on all four sides, bHide is
                    // set and bAllVert stays false.
                    bool bHide = false; bool bAllVert = false;
                    if (!bSkipPaths)
                    {
                        // Both side neighbours are present, so the Path02C strip is registered
                        // below the sorted components at (191, 190), with Fall and Winter
                        // alternates.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null && xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            bHide = true;
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02C_Summer"), new TransformComponent(new Vector2(191, 190)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02C_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02C_Winter");
                        }
                        else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null && xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // This is reached only when the room lacks an east or a west
                            // neighbour. bAllVert is read later by the north-door code.
                            bAllVert = true;
                        }
                    }

                    // With a north neighbour, a zoning field is placed across the top. The door
                    // art depends on the neighbour: an ordinary room gets DoorTop at (281, 43),
                    // and a boss room gets DoorBoss at (264, 46). Without a north neighbour, the
                    // top edge is closed by a collider instead.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(295, 103, 51, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.NONE)
                        {
                            // Worked example: when bAllVert is set, the summer name becomes
                            // DoorTop_SummerPath. The Fall and Winter entries take no suffix, so
                            // only the summer look changes.
                            string strAddingPath = "";
                            if (bAllVert) { strAddingPath = "Path"; }
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Summer" + strAddingPath), new TransformComponent(new Vector2(281, 43)));
                            src.v2Offset = Vector2.Zero;
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Winter");
                            xRenderMaster.RegisterBelowSorted(src);
                        }
                        else
                        {
                            // The boss door has no Path form, so bAllVert has no effect when the
                            // north neighbour is a boss room.
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Summer"), new TransformComponent(new Vector2(264, 46)));
                            src.v2Offset = Vector2.Zero;
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Winter");
                            xRenderMaster.RegisterBelowSorted(src);
                        }
                    }
                    else
                    {
                        // With no north neighbour, this single collider closes the top edge in
                        // place of the door and its zoning field.
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(191, 43, 259, 73));
                    }
                    // East neighbour: a zoning field with direction 4, plus right-hand door art
                    // placed at y 100 + 21 = 121. Without an east neighbour, the collider in the
                    // else branch seals that side.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(480, 172, 16, 50), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                        // Worked example: when bHide is set, the three names become
                        // DoorRightPath_Summer, DoorRightPath_Autumn and DoorRightPath_Winter;
                        // otherwise they are DoorRight_Summer and so on. Unlike the top door,
                        // every season's texture gets the suffix.
                        string strAddingPath = "";
                        if (bHide) { strAddingPath = "Path"; }
                        src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Summer"), new TransformComponent(new Vector2(450, 100 + 21)));
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Autumn");
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Winter");
                        src.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(src);
                    }
                    else
                    {
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(448, 101, 81, 225));
                    }

                    // The south side has no door art, so a neighbour adds only a zoning field. A
                    // missing south neighbour is closed with a dark overlay and a collider. The
                    // starting room gets neither from this code.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 331, 52, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                    }
                    else if (iRoomDat.enRoomType != RogueLikeMode.Room.RoomTypes.StartingRoom)
                    {
                        // A flat rectangle in Color(33, 35, 30) is registered beneath the sorted
                        // components. The collider after it is registered for the same closed
                        // side.
                        xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(284, 317, 71, 31), new Color(33, 35, 30)));
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(182, 317, 291, 46));
                    }

                    // The west side mirrors the east: direction 2, DoorLeft art at (129, 121) with
                    // the same Path suffix rule, or a sealing collider when there is no west
                    // neighbour.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(146, 174, 12, 50), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                        string strAddingPath = "";
                        if (bHide) { strAddingPath = "Path"; }
                        src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Summer"), new TransformComponent(new Vector2(129, 100 + 21)));
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Autumn");
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Winter");
                        src.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(src);
                    }
                    else
                    {
                        // Seals the left side when no west room exists. The box is registered
                        // while the forced static mask is still set, like every other layout
                        // collider.
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(88, 100, 105, 227));
                    }

                    // Solo hydra fight for layout 0: a seasonal pit at (360, 114), the hydra next
                    // to it, its target lists, links to both bagmen, and block colliders. The
                    // upper-right bush pieces further down are skipped when bSoloHydra is set.
                    if (bSoloHydra)
                    {
                        StaticEnvironment sePit = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitA_Summer", new Vector2(360, 114), new Vector2(0, 0));
                        sePit.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitA_Autumn");
                        sePit.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitA_Winter");
                        // The hydra type follows the room season. Fall gives the Autumn hydra and
                        // Winter gives the Winter hydra. Any other value, Default included, leaves
                        // the Summer hydra in this layout and in layout 1.
                        EnemyCodex.EnemyTypes enHydra = EnemyCodex.EnemyTypes.SoloHydra_Summer;
                        if (iRoomDat.enSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                        {
                            enHydra = EnemyCodex.EnemyTypes.SoloHydra_Autumn;
                        }
                        else if (iRoomDat.enSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                        {
                            enHydra = EnemyCodex.EnemyTypes.SoloHydra_Winter;
                        }
                        // The hydra spawns at (405, 156), next to the pit loaded above. It is
                        // added before its behaviour is configured, because the behaviour object
                        // is read back from the new enemy.
                        Enemy xHydra = _EntityMaster_AddEnemy(enHydra, new Vector2(405, 156), 1, 0f, false, Enemy.SpawnEffectType.None, new float[0]);
                        // The behaviour is cast to SoloHydraAI so its two target lists can be
                        // filled. This layout gives three points per list, layout 1 gives four and
                        // layout 2 gives seven, each matched to that layout's coordinates.
                        Behaviours.SoloHydraAI xHydraAI = xHydra.xBehaviour as Behaviours.SoloHydraAI;
                        xHydraAI.lv2IceBreathTargetsFirstGo = new List<Vector2>() { new Vector2(206, 155), new Vector2(318, 265), new Vector2(419, 201) };
                        xHydraAI.lv2IceBreathTargetsSecondGo = new List<Vector2>() { new Vector2(204, 257), new Vector2(313, 142), new Vector2(417, 257) };
                        // The AI is marked active before InitBallzAndStuff runs. That call
                        // receives the position read back from the hydra's transform.
                        xHydraAI.bActive = true;
                        xHydraAI.InitBallzAndStuff(xHydra.xTransform.v2Pos);
                        // xGates is non-null here, because bSoloHydra could only be true with a
                        // non-null xGates.
                        xGates.AttachEnemy(xHydra);
                        // AddAffectedEntity registers the hydra with the season bagman. The
                        // indexer assignment that follows then sets its table entry to
                        // iRoomDat.enSeason, whatever AddAffectedEntity stored, so these two lines
                        // must stay in this order.
                        scb.AddAffectedEntity(xHydra);
                        scb.dxenAffectedEntities[xHydra] = iRoomDat.enSeason;
                        // Both settings are applied only after the hydra is registered with both
                        // bagmen, so those registrations see the enemy in its spawned state.
                        xHydra.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xHydra.bInstantiateInNetwork = false;

                        // Three of the block boxes get ibitLayers from CreateIntMask(5). The
                        // fourth, at (366, 103), keeps BoxCollider's own layers. All four are
                        // registered before the forced static mask is reset.
                        BoxCollider colBlock = new BoxCollider(87, 0, 98, 360);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(0, 324, 640, 36);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(455, 0, 98, 360);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(366, 103, 105, 83);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                    }

                    // RoomVarianceB skips the pool, all bushes, all orb spots and every random
                    // draw inside this block. Rooms with that flag therefore use fewer values from
                    // randLevelLoadStuff and get no orbs.
                    if (!iRoomDat.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                    {
                        // -1 means no pool. The value is tested again at the first bush choice, so
                        // that only the central pool (0) forces the upper triple bushes.
                        int iWaterVariant = -1;
                        if (bWaterPool)
                        {
                            // This draw picks the pool shape: 0 is the central WaterC pool, and 1
                            // and 2 are a WaterA pool on the left or the right.
                            iWaterVariant = RogueLikeMode.randLevelLoadStuff.Next(3);
                            if (iWaterVariant == 0)
                            {
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_Summer"), new TransformComponent(new Vector2(222, 136)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterBelowSorted(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_Winter");
                                // The reflection rectangle covers the same water area as the
                                // slippery collider and the surface-map corner. Its base texture
                                // is txNoTex. Summer and Fall get txNullTex entries, and Winter
                                // gets no entry.
                                RectangleRenderComponent rrc = new RectangleRenderComponent(new Rectangle(233, 153, 174, 138), RenderMaster.txNoTex, Color.White);
                                rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = RenderMaster.txNullTex;
                                rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = RenderMaster.txNullTex;
                                xRenderMaster.xReflections = new RenderMaster.ReflectionControl(rrc);
                                // Worked numbers: the slippery object sits at (222 + 92, 135 + 76)
                                // = (314, 211). Its debuff collider uses the same four numbers as
                                // the reflection Rectangle, which covers x 233..407, y 153..291.
                                SlipperySurface sly = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Level_WaterSlippery, new Vector2(222 + 92, 135 + 76)) as SlipperySurface;
                                sly.colDebuffCollider = new BoxCollider(233, 153, 174, 138);
                                sly.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                                sly.iDeath = int.MaxValue;
                                // Slipperiness is on at load only in a winter room. Any other
                                // starting season leaves bActivated false, and the object is then
                                // entered into scb's table with that season.
                                if (scb.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                                {
                                    sly.bActivated = false;
                                }
                                scb.dxenAffectedEntities.Add(sly, scb.enCurrentSeason);
                                // The pool's water map is added at the water area's corner. A
                                // second map, txNoTex at the origin, is added for the
                                // Season_Winter pass.
                                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_WaterMap"), new Point(233, 153));
                                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(RenderMaster.txNoTex, new Point(0, 0), RenderMaster.PlayfieldRenderPass.Season_Winter);
                                // Both texture arguments are the same WaterC surface image, placed
                                // at the water area's corner. Surfaces are disabled right away in
                                // a winter room. So at load a winter room has active slipperiness
                                // and no water surface, and other seasons have the reverse.
                                scb.AddShallowWater(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_WaterSurface"), CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_WaterSurface"), new Vector2(233, 153));
                                if (scb.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter) { scb.DisableWaterSurfaces(); }
                            }
                            else if (iWaterVariant == 1 || iWaterVariant == 2)
                            {
                                // Worked example: a draw of 1 puts WaterA at (198, 149), so the
                                // water area corner is (208, 162). A draw of 2 uses (353, 149) and
                                // (363, 162). In both cases the area is 70 by 98 from that corner.
                                Vector2 v2WaterPos = iWaterVariant == 1 ? new Vector2(198, 149) : new Vector2(353, 149);
                                Point pWaterArea = new Point((int)(v2WaterPos.X + 10), (int)(v2WaterPos.Y + 13));
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_Summer"), new TransformComponent(v2WaterPos));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterBelowSorted(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_Winter");
                                RectangleRenderComponent rrc = new RectangleRenderComponent(new Rectangle(pWaterArea.X, pWaterArea.Y, 70, 98), RenderMaster.txNoTex, Color.White);
                                rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = RenderMaster.txNullTex;
                                rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = RenderMaster.txNullTex;
                                xRenderMaster.xReflections = new RenderMaster.ReflectionControl(rrc);
                                // The slippery object sits 50 right and 65 down from the art
                                // position: at (248, 214) for the left pool and (403, 214) for the
                                // right.
                                SlipperySurface sly = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Level_WaterSlippery, v2WaterPos + new Vector2(50, 65)) as SlipperySurface;
                                sly.colDebuffCollider = new BoxCollider(new Rectangle(pWaterArea.X, pWaterArea.Y, 70, 98));
                                sly.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                                sly.iDeath = int.MaxValue;
                                if (scb.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                                {
                                    sly.bActivated = false;
                                }
                                scb.dxenAffectedEntities.Add(sly, scb.enCurrentSeason);
                                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_WaterMap"), pWaterArea);
                                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(RenderMaster.txNoTex, new Point(0, 0), RenderMaster.PlayfieldRenderPass.Season_Winter);
                                scb.AddShallowWater(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_WaterSurface"), CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_WaterSurface"), new Vector2(pWaterArea.X, pWaterArea.Y));
                                if (scb.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter) { scb.DisableWaterSurfaces(); }
                            }
                        }

                        // First bush draw, for the upper row: 0 places triple bushes, 1 places
                        // ball bushes with orb spots, and 2 places nothing unless the central pool
                        // forces the triples.
                        int iBushVariant = RogueLikeMode.randLevelLoadStuff.Next(3);
                        // Worked example: with iWaterVariant 0, the triples are placed whatever
                        // the draw was, so a central pool never gets upper ball bushes or their
                        // orb spots. With -1 (no pool) or a side pool, only the draw decides.
                        if (iBushVariant == 0 || iWaterVariant == 0)
                        {
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer"), new TransformComponent(new Vector2(194, 87)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterSortedRenderComponent(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(177, 88, 102, 45));
                            // The right-hand triple at (363, 88) is left out in a hydra room,
                            // where the pit was loaded at (360, 114). The left triple and its
                            // collider stay.
                            if (!bSoloHydra)
                            {
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Summer"), new TransformComponent(new Vector2(363, 88)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(362, 88, 102, 45));
                            }
                        }
                        else if (iBushVariant == 1)
                        {
                            // Ball bushes for the upper row: two outer ones, with the right one
                            // dropped for the hydra. A middle pair is added only when the north
                            // exit is absent or leads to an ordinary room.
                            StaticEnvironment sBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(208, 125), new Vector2(18, 18));
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(187, 102, 37, 39));
                            if (!bSoloHydra)
                            {
                                sBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(432, 125), new Vector2(18, 18));
                                sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                                sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(417, 101, 41, 40));
                            }
                            // With a boss room to the north, the middle balls are left out
                            // entirely. Otherwise the right middle ball still needs the hydra to
                            // be absent.
                            if (iRoomDat.xNorth == null || iRoomDat.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.NONE)
                            {
                                sBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(273, 125), new Vector2(18, 18));
                                sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                                sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(258, 105, 31, 36));
                                if (!bSoloHydra)
                                {
                                    sBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(366, 125), new Vector2(18, 18));
                                    sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                                    sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(351, 105, 31, 36));
                                }
                            }
                            // Orb spots for this row. Only one is added in a hydra room, so the
                            // hydra layout needs the lower row to reach the two-spot minimum.
                            lvOrbDecoy.Add(new Vector2(241, 134));
                            if (!bSoloHydra)
                            {
                                lvOrbDecoy.Add(new Vector2(399, 134));
                            }
                        }

                        // Second, independent draw for the lower row, reusing the same variable: 0
                        // places triple bushes with foreground overlays, 1 places four ball bushes
                        // with two orb spots, and 2 places nothing. The hydra does not affect this
                        // row.
                        iBushVariant = RogueLikeMode.randLevelLoadStuff.Next(3);
                        if (iBushVariant == 0)
                        {
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer"), new TransformComponent(new Vector2(194, 269)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterSortedRenderComponent(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(174, 295, 104, 29));
                            // Each triple also gets a separate _bushes static with its own
                            // seasonal alternates. These are loaded through
                            // _LoadObject_LoadArbitraryStatic rather than built by hand, and they
                            // add no colliders.
                            StaticEnvironment sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer_bushes", new Vector2(214, 304), new Vector2(19, 35));
                            sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn_bushes");
                            sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter_bushes");

                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Summer"), new TransformComponent(new Vector2(363, 270)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterSortedRenderComponent(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(363, 295, 104, 29));
                            sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer_bushes", new Vector2(383, 306), new Vector2(18, 36));
                            sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn_bushes");
                            sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter_bushes");
                        }
                        else if (iBushVariant == 1)
                        {
                            // Four ball bushes across the lower row, each with its own collider.
                            // Unlike the upper row, none of them depends on the hydra or on the
                            // north exit.
                            StaticEnvironment sBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(208, 297), new Vector2(18, 18));
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(184, 293, 40, 34));

                            sBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(273, 297), new Vector2(18, 18));
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(258, 292, 31, 33));

                            sBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(367, 297), new Vector2(18, 18));
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(352, 292, 31, 33));

                            sBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(432, 297), new Vector2(18, 18));
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(417, 293, 40, 34));

                            // With both rows on ball bushes and no hydra, layout 0 reaches four
                            // orb spots. Placement still stops at three orbs, because lPossible
                            // holds three seasons and each orb removes one.
                            lvOrbDecoy.Add(new Vector2(241, 307));
                            lvOrbDecoy.Add(new Vector2(399, 307));
                        }
                    }
                    #endregion
                }
                else if (iVariant == 1)
                {
                    #region [OtherStuff]
                    // Layout 1 uses the BGMedium art and handles exits the same way as layout 0,
                    // with its own coordinates. Its bounds run x 168..473, y 134..308.
                    iRoomDat.recSpawnRectangle = new Rectangle(248, 157, 152, 116);
                    iRoomDat.recBounds = new Rectangle(168, 134, 305, 174);

                    // Shadow-layer pattern again, with the BGMedium map at (160, 124).
                    RenderComponent cr_CurShadowLayer = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BGMedium_ShadowMap", new Vector2(160, 124), Vector2.Zero).xRenderComponent;
                    xRenderMaster.UnregisterRenderComponenent(cr_CurShadowLayer);
                    xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, cr_CurShadowLayer);

                    StaticRenderComponent src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGMedium_Summer"), new TransformComponent(new Vector2(0, 0)));
                    src.v2Offset = Vector2.Zero;
                    xRenderMaster.RegisterBelowSorted(src);
                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGMedium_Autumn");
                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGMedium_Winter");

                    // Same flag rules as layout 0. The horizontal strip here is Path02B at (160,
                    // 190).
                    bool bHide = false, bAllVert = false;
                    if (!bSkipPaths)
                    {
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null && xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            bHide = true;
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02B_Summer"), new TransformComponent(new Vector2(160, 190)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02B_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02B_Winter");
                        }
                        else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null && xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            bAllVert = true;
                        }
                    }

                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                    {
                        // The top zoning field sits at y 114 instead of layout 0's 103, and the
                        // door art moves down from y 43 to 53.
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(295, 114, 51, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.NONE)
                        {
                            string strAddingPath = "";
                            if (bAllVert) { strAddingPath = "Path"; }
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Summer" + strAddingPath), new TransformComponent(new Vector2(281, 53)));
                            src.v2Offset = Vector2.Zero;
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Winter");
                            xRenderMaster.RegisterBelowSorted(src);
                        }
                        else
                        {
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Summer"), new TransformComponent(new Vector2(264, 56)));
                            src.v2Offset = Vector2.Zero;
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Winter");
                            xRenderMaster.RegisterBelowSorted(src);
                        }
                    }
                    else
                    {
                        // Without a north neighbour, this box closes the top edge. Layout 2 uses
                        // the same box.
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(153, 76, 348, 51));
                    }
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                    {
                        // East exit for this layout: a zoning field at x 518 and door art at (480,
                        // 121), using the Path suffix rule of layout 0.
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(518, 191, 12, 35), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                        string strAddingPath = "";
                        if (bHide) { strAddingPath = "Path"; }
                        src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Summer"), new TransformComponent(new Vector2(480, 100 + 21)));
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Autumn");
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Winter");
                        src.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(src);
                    }
                    else
                    {
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(478, 181, 125, 51));
                    }

                    // South handling as in layout 0, with this layout's own overlay and collider
                    // sizes.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 330, 52, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                    }
                    else if (iRoomDat.enRoomType != RogueLikeMode.Room.RoomTypes.StartingRoom)
                    {
                        xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(279, 317, 86, 31), new Color(33, 35, 30)));
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(275, 317, 97, 43));
                    }

                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                    {
                        // West exit for this layout: a zoning field at x 110 and door art at (98,
                        // 121).
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(110, 191, 12, 35), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                        string strAddingPath = "";
                        if (bHide) { strAddingPath = "Path"; }
                        src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Summer"), new TransformComponent(new Vector2(98, 100 + 21)));
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Autumn");
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Winter");
                        src.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(src);
                    }
                    else
                    {
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(30, 179, 133, 54));
                    }

                    // Solo hydra for layout 1: HydraPitB at (390, 124) and the hydra at (435,
                    // 161), with four targets per list. The type mapping and bagman wiring match
                    // layout 0.
                    if (bSoloHydra)
                    {
                        StaticEnvironment sePit = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Summer", new Vector2(390, 124), new Vector2(0, 0));
                        sePit.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Autumn");
                        sePit.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Winter");
                        EnemyCodex.EnemyTypes enHydra = EnemyCodex.EnemyTypes.SoloHydra_Summer;
                        if (iRoomDat.enSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                        {
                            enHydra = EnemyCodex.EnemyTypes.SoloHydra_Autumn;
                        }
                        else if (iRoomDat.enSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                        {
                            enHydra = EnemyCodex.EnemyTypes.SoloHydra_Winter;
                        }
                        Enemy xHydra = _EntityMaster_AddEnemy(enHydra, new Vector2(435, 161), 1, 0f, false, Enemy.SpawnEffectType.None, new float[0]);
                        Behaviours.SoloHydraAI xHydraAI = xHydra.xBehaviour as Behaviours.SoloHydraAI;
                        xHydraAI.lv2IceBreathTargetsFirstGo = new List<Vector2>() { new Vector2(196, 160), new Vector2(281, 287), new Vector2(365, 163), new Vector2(445, 283) };
                        xHydraAI.lv2IceBreathTargetsSecondGo = new List<Vector2>() { new Vector2(183, 284), new Vector2(273, 152), new Vector2(383, 295), new Vector2(443, 207) };
                        xHydraAI.bActive = true;
                        xHydraAI.InitBallzAndStuff(xHydra.xTransform.v2Pos);
                        xGates.AttachEnemy(xHydra);
                        scb.AddAffectedEntity(xHydra);
                        scb.dxenAffectedEntities[xHydra] = iRoomDat.enSeason;
                        xHydra.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xHydra.bInstantiateInNetwork = false;

                        // Block colliders as in layout 0, with this layout's positions. Only the
                        // box at (397, 117) keeps the default layers.
                        BoxCollider colBlock = new BoxCollider(79, 0, 77, 360);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(0, 324, 640, 36);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(487, 0, 77, 360);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(397, 117, 96, 69);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                    }

                    // RoomVarianceB again skips the pool, the terrain and every draw below.
                    if (!iRoomDat.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                    {
                        // With a pool, layout 1 makes no random choices: a fixed central WaterC
                        // pool and four ball bushes at (178 and 461, 127 and 299). It adds nothing
                        // to lvOrbDecoy, so pool rooms in this layout get no orbs.
                        if (bWaterPool)
                        {
                            // The art sits at (223, 140), while the water area, reflection, debuff
                            // collider and slippery position reuse layout 0's numbers: corner
                            // (233, 153), object at (314, 211).
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_Summer"), new TransformComponent(new Vector2(223, 140)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_Winter");
                            RectangleRenderComponent rrc = new RectangleRenderComponent(new Rectangle(233, 153, 174, 138), RenderMaster.txNoTex, Color.White);
                            rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = RenderMaster.txNullTex;
                            rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = RenderMaster.txNullTex;
                            xRenderMaster.xReflections = new RenderMaster.ReflectionControl(rrc);
                            SlipperySurface sly = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Level_WaterSlippery, new Vector2(314, 211)) as SlipperySurface;
                            sly.colDebuffCollider = new BoxCollider(233, 153, 174, 138);
                            sly.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                            sly.iDeath = int.MaxValue;
                            if (scb.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                            {
                                sly.bActivated = false;
                            }
                            scb.dxenAffectedEntities.Add(sly, scb.enCurrentSeason);
                            xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_WaterMap"), new Point(233, 153));
                            xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(RenderMaster.txNoTex, new Point(0, 0), RenderMaster.PlayfieldRenderPass.Season_Winter);
                            scb.AddShallowWater(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_WaterSurface"), CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterC_WaterSurface"), new Vector2(233, 153));
                            if (scb.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter) { scb.DisableWaterSurfaces(); }

                            // Four ball bushes, each with its own collider. Their positions do not
                            // depend on exits.
                            StaticEnvironment sRightBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(178, 127), new Vector2(18, 18));
                            sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(155, 104, 40, 39));

                            sRightBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(461, 127), new Vector2(18, 18));
                            sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(444, 104, 40, 39));

                            sRightBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(178, 299), new Vector2(18, 18));
                            sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(145, 292, 50, 36));

                            sRightBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(461, 299), new Vector2(18, 18));
                            sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                            sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(444, 292, 50, 36));
                        }
                        else
                        {
                            // Without a pool, the lower edge comes first. A closed south side in a
                            // non-starting room gets the LowCompleteB hedge on a Next(2) draw of
                            // 0, and nothing otherwise. Any other room gets the two triple bushes.
                            if (iRoomDat.xSouth == null && iRoomDat.enRoomType != RogueLikeMode.Room.RoomTypes.StartingRoom)
                            {
                                if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                                {
                                    src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteB_Summer"), new TransformComponent(new Vector2(160, 216)));
                                    src.v2Offset = Vector2.Zero;
                                    xRenderMaster.RegisterBelowSorted(src);
                                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteB_Autumn");
                                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteB_Winter");

                                    // The hedge registers three colliders, in addition to the
                                    // south-side collider placed earlier for the same closed side.
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(145, 231, 48, 102));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(132, 285, 366, 62));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(447, 231, 64, 96));

                                    StaticEnvironment sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteB_Summer_bushes", new Vector2(195, 309), new Vector2(35, 93));
                                    sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteB_Autumn_bushes");
                                    sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteB_Winter_bushes");
                                }
                            }
                            else
                            {
                                // The south exit is present, or this is the starting room: triple
                                // bushes at x 162 and 393, each with a _bushes overlay. This row
                                // adds no orb spots.
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer"), new TransformComponent(new Vector2(162, 268)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(149, 290, 98, 40));

                                StaticEnvironment sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer_bushes", new Vector2(182, 303), new Vector2(19, 35));
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn_bushes");
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter_bushes");

                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Summer"), new TransformComponent(new Vector2(393, 269)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(393, 290, 98, 40));

                                sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Summer_bushes", new Vector2(413, 305), new Vector2(18, 36));
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Autumn_bushes");
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Winter_bushes");
                            }

                            // Upper-row draw: 0 places corner hedges that may add side orb spots,
                            // 1 places triple bushes, and 2 places nothing. In both placing cases
                            // the right-hand piece is dropped for the hydra.
                            int iTopVariant = RogueLikeMode.randLevelLoadStuff.Next(3);
                            if (iTopVariant == 0)
                            {
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperLeft_Summer"), new TransformComponent(new Vector2(160, 101)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperLeft_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperLeft_Winter");

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(147, 97, 101, 57));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(136, 87, 57, 102));
                                // A side orb spot is added only when that side has no exit.
                                if (iRoomDat.xWest == null)
                                {
                                    lvOrbDecoy.Add(new Vector2(174, 202));
                                }
                                if (!bSoloHydra)
                                {
                                    src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperRight_Summer"), new TransformComponent(new Vector2(393, 102)));
                                    src.v2Offset = Vector2.Zero;
                                    xRenderMaster.RegisterSortedRenderComponent(src);
                                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperRight_Autumn");
                                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperRight_Winter");

                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(392, 96, 96, 58));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(447, 136, 49, 53));
                                    if (iRoomDat.xEast == null)
                                    {
                                        lvOrbDecoy.Add(new Vector2(465, 202));
                                    }
                                }
                            }
                            else if (iTopVariant == 1)
                            {
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer"), new TransformComponent(new Vector2(162, 96)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(140, 87, 108, 55));
                                if (!bSoloHydra)
                                {
                                    src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Summer"), new TransformComponent(new Vector2(393, 97)));
                                    src.v2Offset = Vector2.Zero;
                                    xRenderMaster.RegisterSortedRenderComponent(src);
                                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Autumn");
                                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Winter");
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(392, 93, 102, 49));
                                }
                            }
                            // Independently of the upper-row draw, two top orb spots are added
                            // whenever the north exit is absent or leads to an ordinary room.
                            // Worked example: draw 0, no west or east exit, no hydra and no north
                            // boss give four spots: (174, 202), (465, 202), (267, 136) and (372,
                            // 136).
                            if (iRoomDat.xNorth == null || iRoomDat.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.NONE)
                            {
                                lvOrbDecoy.Add(new Vector2(267, 136));
                                lvOrbDecoy.Add(new Vector2(372, 136));
                            }
                        }
                    }
                    #endregion
                }
                else if (iVariant == 2)
                {
                    #region [OtherStuff]
                    // Layout 2 uses the BGBig art. RoomVarianceC adds four extra colliders and
                    // sets bSkipPaths, so the path strip, bHide and bAllVert all stay off and
                    // every door keeps its plain textures.
                    if (iRoomDat.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC))
                    {
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(64, 92, 45, 57));
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(161, 45, 85, 105));
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(401, 43, 34, 105));
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(479, 51, 100, 102));
                        bSkipPaths = true;
                    }

                    iRoomDat.recSpawnRectangle = new Rectangle(248, 157, 152, 116);
                    // Bounds x 87..555, y 138..308, the widest of the three layouts.
                    iRoomDat.recBounds = new Rectangle(87, 138, 468, 170);

                    // Shadow-layer pattern, with the BGBig map at (76, 123).
                    RenderComponent cr_CurShadowLayer = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BGBig_ShadowMap", new Vector2(76, 123), Vector2.Zero).xRenderComponent;
                    xRenderMaster.UnregisterRenderComponenent(cr_CurShadowLayer);
                    xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, cr_CurShadowLayer);

                    // Here the constructor gets a mixed-seasons decor image, and all three
                    // seasons, Summer included, get alternate entries.
                    StaticRenderComponent src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGBig_MixedSeasons_decor"), new TransformComponent(new Vector2(0, 0)));
                    src.v2Offset = Vector2.Zero;
                    xRenderMaster.RegisterBelowSorted(src);

                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGBig_Summer");
                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGBig_Autumn");
                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGBig_Winter");

                    // Same flag rules as the other layouts, unless bSkipPaths was set above. The
                    // strip here is Path02A at (76, 190).
                    bool bHide = false, bAllVert = false;
                    if (!bSkipPaths)
                    {
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null && xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            bHide = true;
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02A_Summer"), new TransformComponent(new Vector2(76, 190)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02A_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Path02A_Winter");
                        }
                        else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null && xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            bAllVert = true;
                        }
                    }

                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(295, 114, 51, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.NONE)
                        {
                            string strAddingPath = "";
                            if (bAllVert) { strAddingPath = "Path"; }
                            // In this layout the top door's constructor texture is the winter one,
                            // and Summer, Fall and Winter all get entries. bAllVert still changes
                            // only the Summer entry's name.
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Winter"), new TransformComponent(new Vector2(281, 53)));
                            src.v2Offset = Vector2.Zero;
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Summer" + strAddingPath);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorTop_Winter");
                            xRenderMaster.RegisterBelowSorted(src);
                        }
                        else
                        {
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Winter"), new TransformComponent(new Vector2(264, 56)));
                            src.v2Offset = Vector2.Zero;
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Summer");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorBoss_Winter");
                            xRenderMaster.RegisterBelowSorted(src);
                        }
                    }
                    else
                    {
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(153, 76, 348, 51));
                    }
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(603, 190, 12, 33), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                        string strAddingPath = "";
                        if (bHide) { strAddingPath = "Path"; }
                        // Side doors pass a _MixedSeasons image to the constructor, and that image
                        // never takes the Path suffix. The suffix goes only into the three
                        // seasonal entries.
                        src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight_MixedSeasons"), new TransformComponent(new Vector2(565, 100 + 21)));
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Summer");
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Autumn");
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorRight" + strAddingPath + "_Winter");
                        src.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(src);
                    }
                    else
                    {
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(563, 182, 77, 53));
                    }

                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 330, 52, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                    }
                    else if (iRoomDat.enRoomType != RogueLikeMode.Room.RoomTypes.StartingRoom)
                    {
                        xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(279, 317, 86, 31), new Color(33, 35, 30)));
                        // South closure with this layout's collider size. The overlay rectangle is
                        // the same as in layout 1.
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(257, 317, 124, 43));
                    }

                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(26, 191, 12, 32), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                        string strAddingPath = "";
                        if (bHide) { strAddingPath = "Path"; }
                        src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft_MixedSeasons"), new TransformComponent(new Vector2(14, 100 + 21)));
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Summer");
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Autumn");
                        src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/DoorLeft" + strAddingPath + "_Winter");
                        src.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(src);
                    }
                    else
                    {
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 180, 79, 52));
                    }

                    // Solo hydra for layout 2, possible only without a north exit: HydraPitB at
                    // (275, 124) and the hydra at (320, 161), with seven targets per list.
                    if (bSoloHydra)
                    {
                        StaticEnvironment sePit = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Summer", new Vector2(275, 124), new Vector2(0, 0));
                        sePit.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Autumn");
                        sePit.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Winter");
                        EnemyCodex.EnemyTypes enHydra = EnemyCodex.EnemyTypes.SoloHydra_Summer;
                        if (iRoomDat.enSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                        {
                            enHydra = EnemyCodex.EnemyTypes.SoloHydra_Autumn;
                        }
                        else if (iRoomDat.enSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                        {
                            enHydra = EnemyCodex.EnemyTypes.SoloHydra_Winter;
                        }
                        else if (iRoomDat.enSeason == RenderMaster.PlayfieldRenderPass.Default)
                        {
                            // Only this layout maps a Default room season to the Autumn hydra. The
                            // bagman entry below still records iRoomDat.enSeason, which is Default
                            // in that case.
                            enHydra = EnemyCodex.EnemyTypes.SoloHydra_Autumn;
                        }
                        Enemy xHydra = _EntityMaster_AddEnemy(enHydra, new Vector2(320, 161), 1, 0f, false, Enemy.SpawnEffectType.None, new float[0]);
                        Behaviours.SoloHydraAI xHydraAI = xHydra.xBehaviour as Behaviours.SoloHydraAI;
                        xHydraAI.lv2IceBreathTargetsFirstGo = new List<Vector2>() { new Vector2(537, 145), new Vector2(488, 286), new Vector2(399, 142), new Vector2(318, 290), new Vector2(235, 150), new Vector2(158, 279), new Vector2(95, 148) };
                        xHydraAI.lv2IceBreathTargetsSecondGo = new List<Vector2>() { new Vector2(95, 275), new Vector2(170, 151), new Vector2(246, 282), new Vector2(324, 204), new Vector2(397, 290), new Vector2(468, 155), new Vector2(543, 285) };
                        xHydraAI.bActive = true;
                        xHydraAI.InitBallzAndStuff(xHydra.xTransform.v2Pos);
                        xGates.AttachEnemy(xHydra);
                        scb.AddAffectedEntity(xHydra);
                        scb.dxenAffectedEntities[xHydra] = iRoomDat.enSeason;
                        xHydra.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xHydra.bInstantiateInNetwork = false;

                        // The side blocks start at x 0 and x 571 here. The box at (281, 101) keeps
                        // the default layers.
                        BoxCollider colBlock = new BoxCollider(0, 0, 68, 360);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(0, 324, 640, 36);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(571, 0, 69, 360);
                        colBlock.ibitLayers = Utility.CreateIntMask(5);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                        colBlock = new BoxCollider(281, 101, 78, 86);
                        xCollisionMaster.RegisterStaticCollider_Outline(colBlock);
                    }

                    // RoomVarianceB skips the pool, the terrain and the orb spots below.
                    if (!iRoomDat.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                    {
                        if (bWaterPool)
                        {
                            // A Next(2) draw of 0 gives one wide WaterB pool. Anything else gives
                            // two WaterA pools.
                            if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                            {
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterB_Summer"), new TransformComponent(new Vector2(115, 158)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterBelowSorted(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterB_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterB_Winter");
                                // Worked numbers: the WaterB water area covers x 125..515, y
                                // 171..269, which is the art position (115, 158) plus (10, 13).
                                // The slippery object sits at (332, 206).
                                RectangleRenderComponent rrc = new RectangleRenderComponent(new Rectangle(125, 171, 390, 98), RenderMaster.txNoTex, Color.White);
                                rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = RenderMaster.txNullTex;
                                rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = RenderMaster.txNullTex;
                                xRenderMaster.xReflections = new RenderMaster.ReflectionControl(rrc);
                                SlipperySurface sly = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Level_WaterSlippery, new Vector2(332, 206)) as SlipperySurface;
                                sly.colDebuffCollider = new BoxCollider(125, 171, 390, 98);
                                sly.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                                sly.iDeath = int.MaxValue;
                                if (scb.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                                {
                                    sly.bActivated = false;
                                }
                                scb.dxenAffectedEntities.Add(sly, scb.enCurrentSeason);
                                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterB_WaterMap"), new Point(125, 171));
                                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(RenderMaster.txNoTex, new Point(0, 0), RenderMaster.PlayfieldRenderPass.Season_Winter);
                                scb.AddShallowWater(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterB_WaterSurface"), CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterB_WaterSurface"), new Vector2(125, 171));
                                if (scb.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter) { scb.DisableWaterSurfaces(); }
                            }
                            else
                            {
                                // Two WaterA pools with the same offsets as the single side pools
                                // of layout 0: i = 0 at (115, 158) and i = 1 at (435, 158).
                                for (int i = 0; i < 2; i++)
                                {
                                    Vector2 v2WaterPos = new Vector2(115, 158);
                                    if (i == 1)
                                    {
                                        v2WaterPos = new Vector2(435, 158);
                                    }
                                    // Worked example: i = 0 gives water corner (125, 171) and
                                    // slippery object (165, 223). i = 1 gives (445, 171) and (485,
                                    // 223).
                                    Point pWaterArea = new Point((int)(v2WaterPos.X + 10), (int)(v2WaterPos.Y + 13));
                                    src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_Summer"), new TransformComponent(v2WaterPos));
                                    src.v2Offset = Vector2.Zero;
                                    xRenderMaster.RegisterBelowSorted(src);
                                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_Autumn");
                                    src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_Winter");
                                    RectangleRenderComponent rrc = new RectangleRenderComponent(new Rectangle(pWaterArea.X, pWaterArea.Y, 70, 98), RenderMaster.txNoTex, Color.White);
                                    rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = RenderMaster.txNullTex;
                                    rrc.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = RenderMaster.txNullTex;
                                    xRenderMaster.xReflections = new RenderMaster.ReflectionControl(rrc);
                                    SlipperySurface sly = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Level_WaterSlippery, v2WaterPos + new Vector2(50, 65)) as SlipperySurface;
                                    sly.colDebuffCollider = new BoxCollider(new Rectangle(pWaterArea.X, pWaterArea.Y, 70, 98));
                                    sly.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                                    sly.iDeath = int.MaxValue;
                                    if (scb.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        sly.bActivated = false;
                                    }
                                    scb.dxenAffectedEntities.Add(sly, scb.enCurrentSeason);
                                    // Both passes add their water map, but the Season_Winter
                                    // txNoTex entry is added only on the i = 0 pass. It therefore
                                    // goes in once for the room, as in the single-pool cases.
                                    if (i == 1)
                                    {
                                        xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_WaterMap"), pWaterArea);
                                    }
                                    else
                                    {
                                        // The left pool's map is loaded from region content, like
                                        // the right one.
                                        xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_WaterMap"), pWaterArea);
                                        xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(RenderMaster.txNoTex, new Point(0, 0), RenderMaster.PlayfieldRenderPass.Season_Winter);
                                    }
                                    // Each pool adds its own shallow water surface. In a winter
                                    // room, DisableWaterSurfaces is called after each surface is
                                    // added.
                                    scb.AddShallowWater(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_WaterSurface"), CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/WaterA_WaterSurface"), new Vector2(pWaterArea.X, pWaterArea.Y));
                                    if (scb.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter) { scb.DisableWaterSurfaces(); }
                                }
                            }
                        }

                        // The result is discarded, but the call still takes one value from
                        // randLevelLoadStuff. Every later choice in this layout depends on this
                        // call staying here.
                        RogueLikeMode.randLevelLoadStuff.Next(3);
                        // A closed south side in a non-starting room gets the LowCompleteA hedge,
                        // and no corner orb spots are added. Otherwise the sides are built from
                        // left and right pieces below, and the four corners become orb spots.
                        if (iRoomDat.xSouth == null && iRoomDat.enRoomType != RogueLikeMode.Room.RoomTypes.StartingRoom)
                        {
                            #region [terrainSmallCompleteA]
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteA_Summer"), new TransformComponent(new Vector2(76, 216)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterSortedRenderComponent(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteA_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteA_Winter");

                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(61, 231, 49, 91));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(531, 231, 49, 91));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(60, 284, 526, 58));

                            StaticEnvironment sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteA_Summer_bushes", new Vector2(111, 307), new Vector2(35, 91));
                            sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteA_Autumn_bushes");
                            sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowCompleteA_Winter_bushes");

                            // A Next(2) draw of 0 adds upper triples in swapped places: TripleA on
                            // the right at (478, 95) and TripleB on the left at (79, 96). The
                            // north-edge block further down can add another pair at other
                            // positions.
                            if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                            {
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer"), new TransformComponent(new Vector2(478, 95)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(476, 108, 94, 33));
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Summer"), new TransformComponent(new Vector2(79, 96)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(70, 108, 94, 33));
                            }
                            #endregion
                        }
                        else
                        {
                            if (!bForceUniform)
                            {
                                // Four corner orb spots are seeded before the side terrain is
                                // chosen.
                                lvOrbDecoy.Add(new Vector2(120, 164)); lvOrbDecoy.Add(new Vector2(520, 164)); lvOrbDecoy.Add(new Vector2(520, 283)); lvOrbDecoy.Add(new Vector2(120, 283));
                            }

                            // A missing west exit gets the one-piece CompleteLeft hedge with three
                            // colliders. A west exit splits that side into UpperLeft and LowerLeft
                            // pieces with two colliders each.
                            if (iRoomDat.xWest == null)
                            {
                                #region [terrainLeftSide]
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteLeft_Summer"), new TransformComponent(new Vector2(76, 102)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteLeft_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteLeft_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(75, 94, 91, 60));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(68, 91, 42, 231));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(65, 291, 158, 37));

                                StaticEnvironment sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteLeft_Summer_Bushes", new Vector2(88, 309), new Vector2(12, 35));
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteLeft_Autumn_bushes");
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteLeft_Winter_bushes");
                                #endregion
                            }
                            else
                            {
                                #region [terrainLeftSide]
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperLeft_Summer"), new TransformComponent(new Vector2(76, 101)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperLeft_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperLeft_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(76, 115, 89, 39));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(73, 111, 36, 78));
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerLeft_Summer"), new TransformComponent(new Vector2(76, 215)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerLeft_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerLeft_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(75, 231, 35, 77));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(83, 291, 140, 52));

                                StaticEnvironment sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerLeft_Summer_bushes", new Vector2(111, 308), new Vector2(35, 93));
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerLeft_Autumn_bushes");
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerLeft_Winter_bushes");
                                #endregion
                            }

                            // The right side mirrors the left: CompleteRight when there is no east
                            // exit, otherwise UpperRight at (478, 102) and LowerRight at (420,
                            // 215).
                            if (iRoomDat.xEast == null)
                            {
                                #region [terrainRightSide]
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteRight_Summer"), new TransformComponent(new Vector2(420, 102)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteRight_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteRight_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(476, 115, 104, 39));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(532, 127, 40, 196));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(418, 291, 163, 35));

                                StaticEnvironment sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteRight_Summer_Bushes", new Vector2(439, 309), new Vector2(16, 35));
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteRight_Autumn_bushes");
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_CompleteRight_Winter_bushes");
                                #endregion
                            }
                            else
                            {
                                #region [terrainRightSide]
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperRight_Summer"), new TransformComponent(new Vector2(478, 102)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperRight_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_UpperRight_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(477, 110, 99, 44));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(532, 132, 49, 57));
                                src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerRight_Summer"), new TransformComponent(new Vector2(420, 215)));
                                src.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterSortedRenderComponent(src);
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerRight_Autumn");
                                src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerRight_Winter");
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(532, 231, 48, 87));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(418, 291, 150, 37));

                                StaticEnvironment sBL = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerRight_Summer_Bushes", new Vector2(439, 308), new Vector2(16, 93));
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerRight_Autumn_bushes");
                                sBL.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushSquare_LowerRight_Winter_bushes");
                                #endregion
                            }
                        }

                        // Upper edge: with no north exit, both top triples are placed. With a
                        // north exit, a Next(2) draw decides.
                        if (iRoomDat.xNorth == null)
                        {
                            #region [terrainTopSide]
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer"), new TransformComponent(new Vector2(164, 95)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterSortedRenderComponent(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(162, 98, 86, 43));
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Summer"), new TransformComponent(new Vector2(392, 96)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterSortedRenderComponent(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(391, 103, 89, 37));
                            // Without the hydra, a closed top edge adds a row of three orb spots.
                            // A Next(2) draw of 0 first clears all earlier spots and sets
                            // bForceUniform, leaving exactly these three, so each season gets one
                            // orb. Otherwise, after the corner branch the list holds 4 + 3 = 7
                            // spots.
                            if (!bForceUniform && !bSoloHydra)
                            {
                                if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                                {
                                    bForceUniform = true;
                                    lvOrbDecoy.Clear();
                                }
                                lvOrbDecoy.Add(new Vector2(261, 136)); lvOrbDecoy.Add(new Vector2(319, 136)); lvOrbDecoy.Add(new Vector2(377, 136));
                            }
                            #endregion
                        }
                        else if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                        {
                            // North exit present and a Next(2) draw of 0: the same two top triples
                            // as in the branch above.
                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Summer"), new TransformComponent(new Vector2(164, 95)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterSortedRenderComponent(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleA_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(162, 98, 86, 43));

                            src = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Summer"), new TransformComponent(new Vector2(392, 96)));
                            src.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterSortedRenderComponent(src);
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Autumn");
                            src.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushTripleB_Winter");
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(391, 103, 89, 37));

                            // With a non-boss north neighbour, a further draw chooses between two
                            // top orb spots and two ball bushes. A boss neighbour gets neither.
                            if (iRoomDat.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.NONE)
                            {
                                if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                                {
                                    if (!bForceUniform)
                                    {
                                        lvOrbDecoy.Add(new Vector2(261, 136));
                                        lvOrbDecoy.Add(new Vector2(377, 136));
                                    }
                                }
                                else
                                {
                                    StaticEnvironment sRightBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(266, 125), new Vector2(18, 18));
                                    sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                                    sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(250, 105, 33, 36));

                                    sRightBush = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Summer", new Vector2(373, 125), new Vector2(18, 18));
                                    sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Autumn");
                                    sRightBush.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BushBall_Winter");
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(357, 105, 33, 36));
                                }
                            }
                        }
                    }
                    #endregion
                }

                // Clears the forced static collider layer set at the start of this branch. The
                // orbs spawned below are dynamic environment objects added after this reset.
                CollisionMaster.ForceAddColliderLayerToStatic = 0;

                // The ChickenChaseSeason01 challenge clears every spot, so such a room gets no
                // orbs in any layout.
                if (iRoomDat.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason01)
                {
                    lvOrbDecoy.Clear();
                }

                // Fewer than two spots means no orbs at all, for example in a layout 1 pool room.
                if (lvOrbDecoy.Count >= 2)
                {
                    // Each orb removes one season from lPossible and one spot from lvOrbDecoy.
                    // Orbs in a room therefore never share a season or a position, and no more
                    // than three can be placed.
                    List<RenderMaster.PlayfieldRenderPass> lPossible = new List<RenderMaster.PlayfieldRenderPass>() { RenderMaster.PlayfieldRenderPass.Season_Summer, RenderMaster.PlayfieldRenderPass.Season_Winter, RenderMaster.PlayfieldRenderPass.Season_Fall };

                    if (bForceUniform)
                    {
                        // In forced mode the list holds exactly the three top spots, so iForce is
                        // 3 and each season appears once.
                        int iForce = Math.Min(lvOrbDecoy.Count, 3);
                        for (int i = 0; i < iForce; i++)
                        {
                            // Indexes into the seasons not yet used. Removing the chosen one stops
                            // the next draw from repeating it.
                            int iRemove = RogueLikeMode.randLevelLoadStuff.Next(lPossible.Count);
                            RenderMaster.PlayfieldRenderPass enNew = lPossible[iRemove];
                            lPossible.RemoveAt(iRemove);
                            // The spot is chosen at random rather than in list order, so the
                            // season assigned to each fixed position varies between rooms.
                            int iPreSelect = RogueLikeMode.randLevelLoadStuff.Next(lvOrbDecoy.Count);
                            Vector2 v2Pos = lvOrbDecoy[iPreSelect];
                            lvOrbDecoy.RemoveAt(iPreSelect);
                            // Summer is the starting type, and Fall and Winter switch it to the
                            // Autumn and Winter orbs. Each iteration makes two draws, one for the
                            // season and one for the spot.
                            DynamicEnvironmentCodex.ObjectTypes obType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Summer;
                            if (enNew == RenderMaster.PlayfieldRenderPass.Season_Fall)
                            {
                                obType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Autumn;
                            }
                            else if (enNew == RenderMaster.PlayfieldRenderPass.Season_Winter)
                            {
                                obType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Winter;
                            }
                            Program.game._EntityMaster_AddDynamicEnvironment(obType, v2Pos);
                        }
                    }
                    else
                    {
                        // Normal mode: the draw gives two or three orbs, falling back to two when
                        // the list is short. Worked example: with 2 spots, a count of 3 drops to 2
                        // orbs; with 4 spots, 3 orbs are kept.
                        int iNrOfOrb = 2 + RogueLikeMode.randLevelLoadStuff.Next(2);
                        if (lvOrbDecoy.Count < iNrOfOrb) { iNrOfOrb = 2; }
                        for (int i = 0; i < iNrOfOrb; i++)
                        {
                            int iRemove = RogueLikeMode.randLevelLoadStuff.Next(lPossible.Count);
                            RenderMaster.PlayfieldRenderPass enNew = lPossible[iRemove];
                            lPossible.RemoveAt(iRemove);
                            int iPreSelect = RogueLikeMode.randLevelLoadStuff.Next(lvOrbDecoy.Count);
                            Vector2 v2Pos = lvOrbDecoy[iPreSelect];
                            lvOrbDecoy.RemoveAt(iPreSelect);
                            DynamicEnvironmentCodex.ObjectTypes obType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Summer;
                            if (enNew == RenderMaster.PlayfieldRenderPass.Season_Fall)
                            {
                                obType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Autumn;
                            }
                            else if (enNew == RenderMaster.PlayfieldRenderPass.Season_Winter)
                            {
                                obType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Winter;
                            }
                            Program.game._EntityMaster_AddDynamicEnvironment(obType, v2Pos);
                        }
                    }
                }
            }
            else if (iRoomDat.enBossEncounter == RogueLikeMode.Room.BossEncounters.SummerAndAutumn)
            {
                // SummerAndAutumn boss room: spawns fall inside x 240..407, y 151..221. The season
                // depends on completion, and the climb-ups stay inactive until completion.
                iRoomDat.recSpawnRectangle = new Rectangle(240, 151, 167, 70);
                // An uncompleted room opens in winter and a completed one in summer. scb takes the
                // same value just after.
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Season_Winter;
                }
                else
                {
                    RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Season_Summer;
                }

                scb.enCurrentSeason = RenderMaster.enPlayfieldPassOne;

                // The winter image is the constructor texture, and only Summer gets an alternate
                // entry.
                StaticRenderComponent srcBorders = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGFaeMiniboss_Winter"), new TransformComponent(new Vector2(0, 0)));
                srcBorders.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(srcBorders);
                srcBorders.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGFaeMiniboss_Summer");

                // The foliage static is loaded through _LoadObject_LoadArbitraryStatic, its
                // alternates come from Content, and bDoNotRenderReflection is set before the
                // component is passed to RegisterSortedRenderComponent.
                StaticEnvironment sRFoliage = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1faeminiboss_bushes_summer", new Vector2(157, 481), new Vector2(18, 91));
                sRFoliage.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f1faeminiboss_bushes_winter");
                sRFoliage.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f1faeminiboss_bushes_winter");
                sRFoliage.xRenderComponent.bDoNotRenderReflection = true;
                xRenderMaster.RegisterSortedRenderComponent(sRFoliage.xRenderComponent);

                // Two surface maps: the general one at (65, 243), and one at (1, 82) added for the
                // Season_Winter pass.
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - FaeMiniBoss Surfacemap"), new Point(65, 243));
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - FaeMiniBoss Surfacemap_winter"), new Point(1, 82), RenderMaster.PlayfieldRenderPass.Season_Winter);

                // The JumpDown object is added at the origin. SetInfo gives it the trigger
                // Rectangle x 272..353, y 179..188 and the mask from CreateIntMask(1).
                JumpDown j2 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_SCWarpTriggerTop, Vector2.Zero) as JumpDown;
                j2.SetInfo(new Rectangle(272, 179, 81, 9), Utility.CreateIntMask(1), -60, 266, 2);

                // Three ClimbUp objects share the spawn position (270, 250) and differ by their
                // trigger rectangles on y 253..262: bottom x 322..350, left x 275..299 and right x
                // 300..317, all with the CreateIntMask(2) mask.
                ClimbUp cuBottom = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_SCClimbUpBottomTest, new Vector2(270, 250)) as ClimbUp;
                cuBottom.SetInfo(new Rectangle(322, 253, 28, 9), Utility.CreateIntMask(2), 60, 192, 2);
                ClimbUp cuLeft = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_SCClimbUpLeftTest, new Vector2(270, 250)) as ClimbUp;
                cuLeft.SetInfo(new Rectangle(275, 253, 24, 9), Utility.CreateIntMask(2), 60, 192, 2);
                ClimbUp cuRight = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_SCClimbUpRightTest, new Vector2(270, 250)) as ClimbUp;
                cuRight.SetInfo(new Rectangle(300, 253, 17, 9), Utility.CreateIntMask(2), 60, 192, 2);
                // After completion the climb-ups switch to animation 2. Before completion they are
                // made inactive.
                if (iRoomDat.bCompleted)
                {
                    cuBottom.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    cuRight.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    cuLeft.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                else
                {
                    cuBottom.bActive = false;
                    cuRight.bActive = false;
                    cuLeft.bActive = false;
                }
                // All three climb-ups are entered in the bagman's table with Season_Winter,
                // whatever the room's starting season.
                scb.dxenAffectedEntities[cuBottom] = RenderMaster.PlayfieldRenderPass.Season_Winter;
                scb.dxenAffectedEntities[cuRight] = RenderMaster.PlayfieldRenderPass.Season_Winter;
                scb.dxenAffectedEntities[cuLeft] = RenderMaster.PlayfieldRenderPass.Season_Winter;

                // Two zoning fields: the south exit at y 500, and a RogueLike_Transfer field at y
                // 116 near the top.
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(293, 500, 52, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 116, 51, 12), Level.ZoneEnum.RogueLike_Transfer, 0));
            }
            else if (iRoomDat.enBossEncounter == RogueLikeMode.Room.BossEncounters.SeasonHydras)
            {
                // SeasonHydras boss room: it opens in summer, and completion only adds the lily
                // pads, the bridge and their colliders.
                iRoomDat.recSpawnRectangle = new Rectangle(240, 151, 167, 70);

                RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Season_Summer;

                scb.enCurrentSeason = RenderMaster.enPlayfieldPassOne;

                // The base texture is txNullTex, and each of the three seasons has its own
                // BGHydraboss entry loaded from Content. The object goes in through
                // RegisterBackground.
                ParallaxRenderComponent prcSummer = new ParallaxRenderComponent(RenderMaster.txNullTex, Vector2.Zero, new Vector2(1, 1));
                prcSummer.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGHydraboss_Summer");
                prcSummer.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGHydraboss_Autumn");
                prcSummer.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGHydraboss_Winter");
                xRenderMaster.RegisterBackground(prcSummer);

                // Same shadow-layer pattern as the layouts, using the F1 - Entrance map at the
                // origin.
                RenderComponent cr_CurShadowLayer = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/F1 - Entrance_shadowmap", Vector2.Zero, Vector2.Zero).xRenderComponent;
                xRenderMaster.UnregisterRenderComponenent(cr_CurShadowLayer);
                xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, cr_CurShadowLayer);

                // The animated water is added straight to xRenderMaster.lxBackground and gets
                // txNullTex for winter. Its loop and wave settings are assigned before the watcher
                // below starts updating it.
                SuperDuperWaterRC cr_Water = new SuperDuperWaterRC(Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - Entrance_watershadow_summer"), new Vector2(177, 141));
                xRenderMaster.lxBackground.Add(cr_Water);
                cr_Water.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = RenderMaster.txNullTex;
                cr_Water.v2Offset = Vector2.Zero;
                cr_Water.fLoopLength = 160;
                cr_Water.fWaveWidth = 40;
                // The watcher keeps the water component updated each frame. Without it, the
                // component added to lxBackground would not be updated.
                _EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(cr_Water), true);

                // The upper wall loads summer art, gets Autumn art for Fall and txNullTex for
                // Winter, and is passed to RegisterSortedRenderComponent after loading.
                StaticEnvironment sRupper = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_upperwall_summer", new Vector2(177, 126), Vector2.Zero);

                xRenderMaster.RegisterSortedRenderComponent(sRupper.xRenderComponent);
                sRupper.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Fall] = Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f1entrance_upperwall_autumn");
                sRupper.xRenderComponent.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = RenderMaster.txNullTex;

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(176, 143), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_WaterBorders_EntranceSummer, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                // Only completed rooms get two lily pads at (144, 218) and (492, 218), switched to
                // animation 51 with their Combat groups off, four outline colliders, and a bridge
                // effect at (288, 132) on animation 1.
                if (iRoomDat.bCompleted)
                {
                    DynamicEnvironment se1 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_SCLilyPad, new Vector2(144, 218));
                    se1.xRenderComponent.SwitchAnimation(51);
                    se1.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                    DynamicEnvironment se2 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_SCLilyPad, new Vector2(492, 218));
                    se2.xRenderComponent.SwitchAnimation(51);
                    se2.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);

                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(new Rectangle(174, 112, 121, 127)));
                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(new Rectangle(344, 134, 122, 105)));
                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(new Rectangle(274, 216, 34, 21)));
                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(new Rectangle(332, 219, 25, 19)));

                    SortedAnimated o2e = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(288, 132), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_LilyPadBridge, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    o2e.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }

                // Zoning fields for this room: the south exit at y 357 and the transfer at y 129.
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 357, 52, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 129, 51, 12), Level.ZoneEnum.RogueLike_Transfer, 0));
            }
            else if (iRoomDat.enBossEncounter == RogueLikeMode.Room.BossEncounters.WinterElder)
            {
                // WinterElder room: spawns fall in x 116..540, y 169..348, the widest spawn area
                // in this method. This code sets a winter season and one background, and adds no
                // colliders or seasonal objects.
                iRoomDat.recSpawnRectangle = new Rectangle(116, 169, 424, 179);

                RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Season_Winter;

                scb.enCurrentSeason = RenderMaster.enPlayfieldPassOne;

                // A single winter background with no alternate entries.
                ParallaxRenderComponent prc = new ParallaxRenderComponent(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/BGWinterElderBoss_Winter"), Vector2.Zero, new Vector2(1, 1));
                xRenderMaster.RegisterBackground(prc);

                // Zoning fields: the south exit at y 419 and the transfer at y 127.
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 419, 52, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(295, 127, 50, 12), Level.ZoneEnum.RogueLike_Transfer, 0));
            }
        }
    }
}
