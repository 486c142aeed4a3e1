/*
 * Builds the LevelBlueprint for the roguelike room the session is in now. It takes no parameters
 * and reads the session's current region and current room instead. It first fills in shared
 * defaults: the zone, one sky background, 640 by 360 bounds and five spawn points, four of which
 * come from the room's size. The block for the current region then swaps the menu background and,
 * in most regions, picks colliders and door points from the room's seed, encounter, challenge,
 * event and neighbours. Every collider file goes into one wall list, which is also published
 * through the static lxCurrentSC and attached to the blueprint. The static height layers are
 * filled from the blueprint's defaults only as the last step before returning.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace LevelLoading
{
  public partial class Loader
  {
    #region Roguelike Levels
    /// <summary>
    /// Sample logic for how to write a level here. Use a # region to separate Zone Contents to give your zone a new region in the level picker, 
    /// and indent a comment like this before each level you add to a region, giving its short & full name in the game.
    /// </summary>
    #region Rogue Like Testing Zone

    // / /  / /  / /  / /  / /  / /  / /  / /  / /  / /  / /  / / /

    /// <summary>
    /// RL1A - Test
    /// </summary>
    public static LevelBlueprint GetZone_RogueLike_Test()
    {
      // The height layers are cleared before any collider file loads and rebuilt only at the end
      // from aiLayerDefaultHeight, so colliders loaded in between never see the layer heights of
      // the previous level.
      afCurrentHeightLayers = null;
      // The shared collider offset is reset at the top, alongside the height layers. Collider
      // loading in this method therefore starts from zero and not from whatever an earlier level
      // set.
      v2CurrentColliderOffset = Vector2.Zero;

      // The blueprint is built up by the default assignments and then by at most one region block.
      // Fields this method never sets keep whatever the LevelBlueprint constructor gives them.
      // dsv2ElmevoWaypointFiles, dsv2ElmevoSpriteFiles and lxLevelPartitions are indexed or added
      // to without being created here, so those steps rely on the constructor having made them.
      LevelBlueprint lb = new LevelBlueprint();

      // Nothing in this method adds to either object list. Both are attached to the blueprint just
      // before it is returned, so the room gets empty static and dynamic object lists.
      List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
      List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
      // Every LoadCollidersFromFile call below is handed this same list. Base layouts, side seals,
      // boss arenas and fishing colliders for one room all pile into it in call order.
      List<Collider> lxInvisibleWallsL = new List<Collider>();

      // lxCurrentSC points at the same list that becomes lb.lxInvisibleWalls, so anything added
      // through either reference ends up in this level's walls.
      lxCurrentSC = lxInvisibleWallsL;

      // These three fields are fixed for every room. enRegion stays PillarMountains even when the
      // session's current region is another one, because no region block below reassigns it.
      lb.enZone = Level.ZoneEnum.RogueLike_TestMoset;
      // All roguelike rooms share one dialogue file name, whatever their region.
      lb.sDialogueFiles = "RogueLike";
      lb.enRegion = Level.WorldRegion.PillarMountains;

      // This is the background for a region with no block of its own. Each region block below
      // overwrites it with that region's background.
      lb.sMenuBackground = "bg01_mountainvillage";
      // The default music is an empty string, and no branch below sets any other.
      lb.sDefaultMusic = "";
      // A fresh list holding one sky sprite at the origin. Only the AncientMimic branch replaces
      // this list; every other room keeps the sky.
      lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
      lb.lxBackgroundSprites.Add(
        new LevelBlueprint.BackgroundSpriteBP(
          "Bkg/ZoneX_RogueLike/Pillar Mountains/sky",
          new Vector2(0, 0)));

      // The list is attached before any file loads. Because lb and lxCurrentSC hold the same list
      // object, colliders appended later still show up in the returned blueprint.
      lb.lxInvisibleWalls = lxInvisibleWallsL;
      // These are the default bounds. The larger arenas and the offset boss rooms assign their own
      // rectangle, and the Remedi and EvilEye rooms reassign this same size.
      lb.recLevelBounds = new Rectangle(0, 0, 640, 360);

      // Index 0 is the fallback entry and indices 1 to 4 are the north, east, south and west
      // doors. The defaults put each door half the current room's height or width away from (320,
      // 200). For example, a room 200 high gives a north point of (320, 100). The region branches
      // below overwrite these defaults; an index a branch leaves alone keeps its default.
      lb.av2SpawnPoint = new Vector2[5]
      {
        new Vector2(320, 200), // Fallback
        new Vector2(320, 200-Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRoomHeight/2), // North
        new Vector2(320+Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRoomWidth/2, 200), // East
        new Vector2(320, 200+Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRoomHeight/2), // South
        new Vector2(320-Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRoomWidth/2, 200), // West
      };

      // The region checks are separate ifs, not else-ifs, but each one tests a different
      // enCurrentRegion value, so at most one region block runs per room.
      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.PillarMountains)
      {
        lb.sMenuBackground = "bg01_mountainvillage";

        // The current room is read once into lxRoom. Its seed, neighbour links and room type drive
        // every choice in this region.
        RogueLikeMode.Room lxRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

        // The remainder of the seed picks one of four layouts. A negative iRandSeed would give a
        // negative remainder, match no case, and load no base colliders.
        switch (lxRoom.iRandSeed % 4)
        {
          // Worked example: a seed of 12 gives 12 % 4 = 0 and lands here, so the Variant1 files
          // load. A seed of 13 gives 1 and goes to the Variant2 case.
          case 0:
            // Only the four door points are replaced. Index 0 keeps the fallback of (320, 200)
            // from the defaults.
            lb.av2SpawnPoint[1] = new Vector2(321 , 67);
            lb.av2SpawnPoint[2] = new Vector2(554 , 169);
            lb.av2SpawnPoint[3] = new Vector2(316 , 268);
            lb.av2SpawnPoint[4] = new Vector2(87  , 196);
            // The base file is loaded first and the seal files are appended after it. The finished
            // wall list is the base plus one extra file for each open side.
            LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant1_Base.col", lxInvisibleWallsL);
            // A missing neighbour seals its side with an extra wall file. Boss rooms skip the top
            // seal even when there is no room to the north.
            if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant1_Top.col", lxInvisibleWallsL);
            // Example: a normal room whose only neighbour is to the south loads Base, Top, Right
            // and Left, which is four files. The same room with the Boss room type loads only
            // Base, Right and Left.
            if (lxRoom.xEast == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant1_Right.col", lxInvisibleWallsL);
            if (lxRoom.xSouth == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant1_Down.col", lxInvisibleWallsL);
            if (lxRoom.xWest == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant1_Left.col", lxInvisibleWallsL);

            // Without this break the next case's points and files would be applied on top of this
            // layout.
            break;

          // Reached by seeds such as 1, 5 or 9. The points and files follow the same pattern as
          // the first layout, only with the Variant2 files.
          case 1:
            lb.av2SpawnPoint[1] = new Vector2(382 , 90);
            lb.av2SpawnPoint[2] = new Vector2(476 , 199);
            lb.av2SpawnPoint[3] = new Vector2(306 , 295);
            lb.av2SpawnPoint[4] = new Vector2(187 , 177);
            // The Variant2 base and seals are separate files from Variant1. The seal files are
            // only meant to line up with their own base layout.
            LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant2_Base.col", lxInvisibleWallsL);
            if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant2_Top.col", lxInvisibleWallsL);
            if (lxRoom.xEast == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant2_Right.col", lxInvisibleWallsL);
            if (lxRoom.xSouth == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant2_Down.col", lxInvisibleWallsL);
            if (lxRoom.xWest == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant2_Left.col", lxInvisibleWallsL);

            break;

          // Reached by seeds such as 2, 6 or 10, for example 10 % 4 = 2.
          case 2:
            lb.av2SpawnPoint[1] = new Vector2(253 , 113);
            lb.av2SpawnPoint[2] = new Vector2(507 , 164);
            lb.av2SpawnPoint[3] = new Vector2(368 , 243);
            lb.av2SpawnPoint[4] = new Vector2(145 , 167);
            LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant3_Base.col", lxInvisibleWallsL);
            if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant3_Top.col", lxInvisibleWallsL);
            if (lxRoom.xEast == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant3_Right.col", lxInvisibleWallsL);
            if (lxRoom.xSouth == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant3_Down.col", lxInvisibleWallsL);
            if (lxRoom.xWest == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant3_Left.col", lxInvisibleWallsL);

            break;

          // Reached by seeds such as 3, 7 or 11. This is the last of the four Pillar Mountains
          // layouts.
          case 3:
            lb.av2SpawnPoint[1] = new Vector2(311 , 124);
            lb.av2SpawnPoint[2] = new Vector2(458 , 183);
            lb.av2SpawnPoint[3] = new Vector2(347 , 244);
            lb.av2SpawnPoint[4] = new Vector2(192 , 181);
            LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant4_Base.col", lxInvisibleWallsL);
            if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant4_Top.col", lxInvisibleWallsL);
            if (lxRoom.xEast == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant4_Right.col", lxInvisibleWallsL);
            if (lxRoom.xSouth == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant4_Down.col", lxInvisibleWallsL);
            if (lxRoom.xWest == null)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Pillar Mountains/Variant4_Left.col", lxInvisibleWallsL);

            break;
        }

        // The fishing-spot colliders in this region are shifted by (5, -32). The other regions
        // load the same file with no offset.
        if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Fishing)
        {
          // This check runs after the layout switch, so the fishing colliders are added on top of
          // whichever layout was loaded. The fishing file sits in the EGFields folder and is
          // shared with the other regions' fishing checks.
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/EGFields/fishy.col", lxInvisibleWallsL, new Vector2(5, -32));
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.FlyingFortress)
      {
        // The Flying Fortress block replaces only the menu background before choosing its layouts.
        // The sky sprite from the defaults stays in place.
        lb.sMenuBackground = "bg06_flyingfortress";

        // The room is cached once. Its boss encounter, flags and seed together pick one of the
        // interior, outside or boss layouts below.
        RogueLikeMode.Room lxRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

        // Ordinary rooms have no boss encounter. Boss encounters other than the ones handled below
        // get no colliders and keep the default spawn points.
        if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
        {
          // Without the RoomVarianceA flag a room uses one of eight interior layouts. With the
          // flag it uses one of five outside layouts.
          if (!lxRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
          {
            // Worked example: a seed of 21 gives 21 % 8 = 5, which loads the Variant6 files.
            switch (lxRoom.iRandSeed % 8)
            {
              // This interior layout moves the fallback point as well as the doors. The other
              // seven interior layouts leave index 0 at (320, 200).
              case 0:
                lb.av2SpawnPoint[0] = new Vector2(321 , 272);
                lb.av2SpawnPoint[1] = new Vector2(321 , 136);
                lb.av2SpawnPoint[2] = new Vector2(460 , 201);
                lb.av2SpawnPoint[3] = new Vector2(321 , 301);
                lb.av2SpawnPoint[4] = new Vector2(177 , 202);
                // The interior seal files follow the same rule as Pillar Mountains: a Boss room
                // type skips only the top seal.
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant1_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant1_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant1_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant1_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant1_Left.col", lxInvisibleWallsL);
                // The waypoint file is only registered for the first interior layout.
                lb.dsv2ElmevoWaypointFiles["Bkg/ZoneX_RogueLike/FlyingFortress/Inside01.wpt"] = new Vector2(0);

                // Besides the first layout's waypoint registration, this case ends like the
                // others: four door points, a base file and up to four seals.
                break;

              // Reached by seeds such as 1, 9 or 17.
              case 1:
                lb.av2SpawnPoint[1] = new Vector2(319 , 132);
                lb.av2SpawnPoint[2] = new Vector2(434 , 195);
                lb.av2SpawnPoint[3] = new Vector2(321 , 314);
                lb.av2SpawnPoint[4] = new Vector2(208 , 195);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant2_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant2_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant2_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant2_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant2_Left.col", lxInvisibleWallsL);

                break;

              // Reached by seeds such as 2 or 10. Only the door points and file names differ from
              // its neighbouring cases.
              case 2:
                lb.av2SpawnPoint[1] = new Vector2(368 , 149);
                lb.av2SpawnPoint[2] = new Vector2(426 , 211);
                lb.av2SpawnPoint[3] = new Vector2(321 , 305);
                lb.av2SpawnPoint[4] = new Vector2(215 , 211);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant3_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant3_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant3_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant3_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant3_Left.col", lxInvisibleWallsL);

                break;

              // Reached by seeds such as 3 or 11.
              case 3:
                lb.av2SpawnPoint[1] = new Vector2(326 , 179);
                lb.av2SpawnPoint[2] = new Vector2(471 , 223);
                lb.av2SpawnPoint[3] = new Vector2(324 , 286);
                lb.av2SpawnPoint[4] = new Vector2(180 , 222);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant4_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant4_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant4_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant4_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant4_Left.col", lxInvisibleWallsL);

                break;

              // Reached by seeds such as 4 or 12. The Variant5 files load here.
              case 4:
                lb.av2SpawnPoint[1] = new Vector2(258 , 180);
                lb.av2SpawnPoint[2] = new Vector2(456 , 220);
                lb.av2SpawnPoint[3] = new Vector2(319 , 295);
                lb.av2SpawnPoint[4] = new Vector2(183 , 218);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant5_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant5_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant5_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant5_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant5_Left.col", lxInvisibleWallsL);

                break;

              // Reached by seeds such as 5 or 13. The north point here sits lower, at y 214, than
              // in the other interior layouts.
              case 5:
                lb.av2SpawnPoint[1] = new Vector2(317 , 214);
                lb.av2SpawnPoint[2] = new Vector2(457 , 210);
                lb.av2SpawnPoint[3] = new Vector2(317 , 305);
                lb.av2SpawnPoint[4] = new Vector2(173 , 214);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant6_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant6_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant6_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant6_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant6_Left.col", lxInvisibleWallsL);

                break;

              // Reached by seeds such as 6 or 14. Its east and west doors are the widest apart of
              // the interior layouts, at x 515 and x 126.
              case 6:
                lb.av2SpawnPoint[1] = new Vector2(319 , 104);
                lb.av2SpawnPoint[2] = new Vector2(515 , 211);
                lb.av2SpawnPoint[3] = new Vector2(319 , 313);
                lb.av2SpawnPoint[4] = new Vector2(126 , 210);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant7_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant7_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant7_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant7_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant7_Left.col", lxInvisibleWallsL);

                break;

              // Reached by seeds such as 7 or 15. This is the last interior layout.
              case 7:
                lb.av2SpawnPoint[1] = new Vector2(321, 142);
                lb.av2SpawnPoint[2] = new Vector2(547, 229);
                lb.av2SpawnPoint[3] = new Vector2(318, 312);
                lb.av2SpawnPoint[4] = new Vector2(92 , 227);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant8_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null && lxRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant8_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant8_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant8_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Variant8_Left.col", lxInvisibleWallsL);

                break;
            }
          }
          else
          {
            // The seed is reduced mod 8 and then mod 5, so remainders 5, 6 and 7 fold back onto
            // layouts 0, 1 and 2. Those three outside layouts come up twice as often as the other
            // two.
            switch ((lxRoom.iRandSeed % 8) % 5)
            {
              // Worked example: a seed of 13 gives 13 % 8 = 5 and then 5 % 5 = 0, so it loads
              // Outside1 just as a seed of 8 does. Like the first interior layout, this one also
              // moves the fallback point.
              case 0:
                lb.av2SpawnPoint[0] = new Vector2(320, 250);
                lb.av2SpawnPoint[1] = new Vector2(383, 119);
                lb.av2SpawnPoint[2] = new Vector2(456, 184);
                lb.av2SpawnPoint[3] = new Vector2(317, 278);
                lb.av2SpawnPoint[4] = new Vector2(188, 189);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside1_Base.col", lxInvisibleWallsL);
                // Outside layouts seal the north side whenever it has no neighbour, even in boss
                // rooms.
                if (lxRoom.xNorth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside1_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside1_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside1_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside1_Left.col", lxInvisibleWallsL);

                break;

              // Reached when the seed mod 8 is 1 or 6. For example, 14 gives 6 and then 6 % 5 = 1.
              case 1:
                lb.av2SpawnPoint[1] = new Vector2(374, 104);
                lb.av2SpawnPoint[2] = new Vector2(414, 186);
                lb.av2SpawnPoint[3] = new Vector2(309, 288);
                lb.av2SpawnPoint[4] = new Vector2(223, 192);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside2_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside2_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside2_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside2_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside2_Left.col", lxInvisibleWallsL);

                break;

              // Reached when the seed mod 8 is 2 or 7.
              case 2:
                lb.av2SpawnPoint[1] = new Vector2(348, 116);
                lb.av2SpawnPoint[2] = new Vector2(470, 190);
                lb.av2SpawnPoint[3] = new Vector2(381, 284);
                lb.av2SpawnPoint[4] = new Vector2(192, 140);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside3_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside3_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside3_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside3_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside3_Left.col", lxInvisibleWallsL);

                break;

              case 3:
                // This layout and the next one are larger than the default 640 by 360 bounds.
                lb.recLevelBounds = new Rectangle(0, 0, 681, 459);
                // The bounds are set before the collider file loads, but the two steps do not
                // depend on each other. Only the returned blueprint carries the larger size.
                lb.av2SpawnPoint[1] = new Vector2(436, 121);
                lb.av2SpawnPoint[2] = new Vector2(471, 217);
                lb.av2SpawnPoint[3] = new Vector2(338, 343);
                lb.av2SpawnPoint[4] = new Vector2(202, 226);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside4_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside4_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside4_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside4_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside4_Left.col", lxInvisibleWallsL);

                break;

              // Reached only when the seed mod 8 is 4. This layout is wider than it is tall, at
              // 845 by 384.
              case 4:
                lb.recLevelBounds = new Rectangle(0, 0, 845, 384);
                lb.av2SpawnPoint[1] = new Vector2(438, 126);
                lb.av2SpawnPoint[2] = new Vector2(651, 191);
                lb.av2SpawnPoint[3] = new Vector2(470, 270);
                lb.av2SpawnPoint[4] = new Vector2(217, 139);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside5_Base.col", lxInvisibleWallsL);
                if (lxRoom.xNorth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside5_Top.col", lxInvisibleWallsL);
                if (lxRoom.xEast == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside5_Right.col", lxInvisibleWallsL);
                if (lxRoom.xSouth == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside5_Down.col", lxInvisibleWallsL);
                if (lxRoom.xWest == null)
                  LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/Outside5_Left.col", lxInvisibleWallsL);

                break;
            }
          }
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CrystalChallenge || lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Phaseman)
        {
          // CrystalChallenge and Phaseman share one arena file. No seal files are loaded for them,
          // and the fallback keeps its default of (320, 200).
          lb.av2SpawnPoint[1] = new Vector2(324, 81);
          lb.av2SpawnPoint[2] = new Vector2(470, 190);
          lb.av2SpawnPoint[3] = new Vector2(308, 319);
          lb.av2SpawnPoint[4] = new Vector2(192, 140);
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/BossArena02_Base.col", lxInvisibleWallsL);
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Gund4m)
        {
          // The arena is 444 tall, so the south door and the fallback point sit at y 390, below
          // the usual 360 limit.
          lb.recLevelBounds = new Rectangle(0, 0, 640, 444);
          // The fallback and the south door are set to the same point, so a player with no
          // specific door lands where a south entry would.
          lb.av2SpawnPoint[0] = new Vector2(317, 390);
          lb.av2SpawnPoint[1] = new Vector2(324, 81);
          lb.av2SpawnPoint[2] = new Vector2(470, 190);
          lb.av2SpawnPoint[3] = new Vector2(317, 390);
          lb.av2SpawnPoint[4] = new Vector2(192, 140);
          // The Gund4m arena loads arena file 01. It loads only its base file and no seals.
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/FlyingFortress/BossArena01_Base.col", lxInvisibleWallsL);
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.SeasonTemple)
      {
        // Season Temple rooms swap only the menu background here. The sky sprite from the defaults
        // stays.
        lb.sMenuBackground = "bg10_seasonchange";
        RogueLikeMode.Room lxRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

        // The rescue event is checked before the boss encounter, so a room with this event uses
        // this layout whatever its encounter is.
        if (lxRoom.enEvent == RogueLikeMode.Room.EventTypes.SaveNPC_Mesido)
        {
          // The rescue layout overrides only the east door. The other doors keep the size-based
          // defaults from the start of the method.
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/SaveMesido.col", lxInvisibleWallsL);
          lb.av2SpawnPoint[2] = new Vector2(544, 206);
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
        {
          // Three base layouts. None of them load side seal files, unlike the other regions.
          switch (lxRoom.iRandSeed % 3)
          {
            // Worked example: a seed of 10 gives 10 % 3 = 1, which loads Variant2Base.
            case 0:
              lb.av2SpawnPoint[1] = new Vector2(321, 126);
              lb.av2SpawnPoint[2] = new Vector2(438, 206);
              lb.av2SpawnPoint[3] = new Vector2(318, 307);
              lb.av2SpawnPoint[4] = new Vector2(199, 206);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/Variant1Base.col", lxInvisibleWallsL);
              break;

            // Reached by seeds such as 1, 4 or 7.
            case 1:
              lb.av2SpawnPoint[1] = new Vector2(321, 135);
              lb.av2SpawnPoint[2] = new Vector2(466, 203);
              lb.av2SpawnPoint[3] = new Vector2(320, 310);
              lb.av2SpawnPoint[4] = new Vector2(175, 207);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/Variant2Base.col", lxInvisibleWallsL);
              break;

            // Reached by seeds such as 2, 5 or 8. Its doors sit furthest out of the three layouts,
            // at x 552 and x 92.
            case 2:
              lb.av2SpawnPoint[1] = new Vector2(320, 137);
              lb.av2SpawnPoint[2] = new Vector2(552, 206);
              lb.av2SpawnPoint[3] = new Vector2(320, 305);
              lb.av2SpawnPoint[4] = new Vector2(92, 206);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/Variant3Base.col", lxInvisibleWallsL);
              break;
          }
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SummerAndAutumn)
        {
          // The arena is 550 tall and only the south door is moved, to y 461. The fallback stays
          // at the default (320, 200), inside these bounds.
          lb.recLevelBounds = new Rectangle(0, 0, 640, 550);
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/FaeMiniBoss.col", lxInvisibleWallsL);
          lb.av2SpawnPoint[3] = new Vector2(320, 461);
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SeasonHydras)
        {
          // The hydra arena is 400 tall. The fallback and the south door share (320, 313).
          lb.recLevelBounds = new Rectangle(0, 0, 640, 400);
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/HydraBoss.col", lxInvisibleWallsL);
          lb.av2SpawnPoint[0] = new Vector2(320, 313);
          lb.av2SpawnPoint[3] = new Vector2(320, 313);
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.WinterElder)
        {
          // The arena is 466 tall. The fallback and the south door share a point at y 361, just
          // below the default 360 limit.
          lb.recLevelBounds = new Rectangle(0, 0, 640, 466);
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/WinterFaeBoss.col", lxInvisibleWallsL);
          lb.av2SpawnPoint[0] = new Vector2(320, 361);
          lb.av2SpawnPoint[3] = new Vector2(320, 361);
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.MtBloom)
      {
        // As in the other region blocks, only the menu background changes here.
        lb.sMenuBackground = "bg11_mtbloom";
        RogueLikeMode.Room lxRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

        // The challenge rooms are checked before the boss encounter and override it. They use a
        // 759-tall level, and the north point keeps its default.
        if (lxRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels)
        {
          // The first challenge room. The second one below uses the same bounds and points but a
          // different collider file.
          lb.recLevelBounds = new Rectangle(0, 0, 640, 759);

          // The offset is passed explicitly as (0, 0), so this collider file is placed at the
          // level's origin.
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/PhasingChallenge01.col", lxInvisibleWallsL, new Vector2(0, 0));

          lb.av2SpawnPoint[0] = new Vector2(320, 611);
          lb.av2SpawnPoint[2] = new Vector2(428, 612);
          lb.av2SpawnPoint[3] = new Vector2(319, 685);
          lb.av2SpawnPoint[4] = new Vector2(200, 611);
        }

        else if (lxRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel)
        {
          // The second challenge room. It shares bounds and spawn points with the first, so a
          // change to one probably has to be mirrored in the other.
          lb.recLevelBounds = new Rectangle(0, 0, 640, 759);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/PhasingChallenge02.col", lxInvisibleWallsL, new Vector2(0, 0));

          lb.av2SpawnPoint[0] = new Vector2(320, 611);
          lb.av2SpawnPoint[2] = new Vector2(428, 612);
          lb.av2SpawnPoint[3] = new Vector2(319, 685);
          lb.av2SpawnPoint[4] = new Vector2(200, 611);
        }

        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
        {
          // The twelve remainders weight the layouts unevenly: Large gets 2, Small 2, Long 3, High
          // 2 and Round 3.
          switch (lxRoom.iRandSeed % 12)
          {
            // Worked example: a seed of 25 gives 25 % 12 = 1 and loads LargeBase. A seed of 18
            // gives 6 and loads LongBase plus LongWaterAdd.
            case 0:
            case 1:
              lb.av2SpawnPoint[1] = new Vector2(319, 115);
              lb.av2SpawnPoint[2] = new Vector2(529, 210);
              lb.av2SpawnPoint[3] = new Vector2(317, 306);
              lb.av2SpawnPoint[4] = new Vector2(110, 214);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/LargeBase.col", lxInvisibleWallsL);
              break;

            // Remainders 2 and 3 give the small layout. Its north point is the same as the large
            // layout's, but its east and west doors are closer in.
            case 2:
            case 3:
              lb.av2SpawnPoint[1] = new Vector2(319, 115);
              lb.av2SpawnPoint[2] = new Vector2(433, 210);
              lb.av2SpawnPoint[3] = new Vector2(322, 297);
              lb.av2SpawnPoint[4] = new Vector2(198, 213);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/SmallBase.col", lxInvisibleWallsL);
              break;

            // Three remainders share these points and LongBase. Only one of them also gets the
            // water file loaded below.
            case 4:
            case 5:
            case 6:
              lb.av2SpawnPoint[1] = new Vector2(320, 144);
              lb.av2SpawnPoint[2] = new Vector2(532, 240);
              lb.av2SpawnPoint[3] = new Vector2(321, 268);
              lb.av2SpawnPoint[4] = new Vector2(100, 244);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/LongBase.col", lxInvisibleWallsL);
              // Remainder 6 is a Long layout that also loads extra water colliders.
              if (lxRoom.iRandSeed % 12 == 6)
              {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/LongWaterAdd.col", lxInvisibleWallsL);
              }
              break;

            // Remainders 7 and 8 load HighBase. Its north door is the highest of the five, at y
            // 96.
            case 7:
            case 8:
              lb.av2SpawnPoint[1] = new Vector2(319, 96);
              lb.av2SpawnPoint[2] = new Vector2(394, 209);
              lb.av2SpawnPoint[3] = new Vector2(323, 308);
              lb.av2SpawnPoint[4] = new Vector2(233, 210);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/HighBase.col", lxInvisibleWallsL);
              break;

            // Remainders 9 to 11 load RoundBase, and 11 adds water as well.
            case 9:
            case 10:
            case 11:
              lb.av2SpawnPoint[1] = new Vector2(314, 117);
              lb.av2SpawnPoint[2] = new Vector2(467, 233);
              lb.av2SpawnPoint[3] = new Vector2(322, 288);
              lb.av2SpawnPoint[4] = new Vector2(167, 231);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/RoundBase.col", lxInvisibleWallsL);
              // Remainder 11 is a Round layout that also loads extra water colliders.
              if (lxRoom.iRandSeed % 12 == 11)
              {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/RoundWaterAdd.col", lxInvisibleWallsL);
              }
              break;
          }
        }

        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.BlackFerrets)
        {
          // Both the bounds, 772 by 367, and the collider offset, (69, 7), are specific to the
          // ferret arena.
          lb.recLevelBounds = new Rectangle(0, 0, 772, 367);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/FerretBase.col", lxInvisibleWallsL, new Vector2(69, 7));

          // The fallback and the south door share (387, 225). The north, east and west points keep
          // the size-based defaults.
          lb.av2SpawnPoint[0] = new Vector2(387, 225);
          lb.av2SpawnPoint[3] = new Vector2(387, 225);
        }

        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.PowerFlower)
        {
          // The bounds start at y 307, so the spawn points are placed around y 602 inside that
          // window.
          lb.recLevelBounds = new Rectangle(0, 307, 640, 360);

          // This collider file and the sprite file below come from the Zone015_MountBloom folder
          // and not from the roguelike folders. The QueenBee branch reuses both.
          LoadCollidersFromFile("Bkg/Zone015_MountBloom/FlowerChallenge.col", lxInvisibleWallsL);
          // The sprite file is registered with a zero offset, matching the collider file, which is
          // loaded with no offset.
          lb.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/FlowerChallenge.gsf"] = new Vector2(0, 0);

          // y 602 lies inside the window that starts at y 307 and runs 360 down to y 667.
          lb.av2SpawnPoint[0] = new Vector2(317, 602);
          lb.av2SpawnPoint[3] = new Vector2(317, 602);
        }

        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.QueenBee)
        {
          // QueenBee repeats the PowerFlower setup line for line: the same bounds, colliders,
          // sprite file and spawn points.
          lb.recLevelBounds = new Rectangle(0, 307, 640, 360);

          LoadCollidersFromFile("Bkg/Zone015_MountBloom/FlowerChallenge.col", lxInvisibleWallsL);
          lb.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/FlowerChallenge.gsf"] = new Vector2(0, 0);

          lb.av2SpawnPoint[0] = new Vector2(317, 602);
          lb.av2SpawnPoint[3] = new Vector2(317, 602);
        }

        // This check runs after every branch above, so fishing colliders are added on top of a
        // challenge, boss or ordinary layout alike.
        if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Fishing)
        {
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/EGFields/fishy.col", lxInvisibleWallsL);
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.TimeTemple)
      {
        // The Time Temple block is the only one that sets door points before branching. This is
        // why a room that matches none of the branches still gets these points instead of the
        // size-based ones.
        lb.sMenuBackground = "bg12_taiming_present";
        // These door points are the defaults for every room in this region. The branches below
        // replace some of them.
        lb.av2SpawnPoint[1] = new Vector2(314, 140);
        // These east, south and west values apply unless a RoomVarianceL layout below replaces
        // them.
        lb.av2SpawnPoint[2] = new Vector2(522, 184);
        lb.av2SpawnPoint[3] = new Vector2(318, 290);
        lb.av2SpawnPoint[4] = new Vector2(109, 184);

        RogueLikeMode.Room lxRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

        // The CursedPriestess room keeps the region's door points and adds its own colliders and
        // sprite file.
        if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CursedPriestess)
        {
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Tai Ming/cursedpriestess.col", lxInvisibleWallsL);
          // Vector2.Zero places the sprite file at the origin, the same as the (0, 0) offsets used
          // elsewhere.
          lb.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Tai Ming/cursedpriestess.gsf"] = Vector2.Zero;
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.GiantThornWorm)
        {
          // The GiantThornWorm room loads only its collider file and keeps the region door points.
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Tai Ming/maskboss.col", lxInvisibleWallsL);
        }
        else if (lxRoom.xNorth != null && lxRoom.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.AncientMimic)
        {
          // This branch acts on the room south of the mimic, not the mimic room itself. Because
          // the two boss branches above come first, a room that has one of those encounters and
          // the mimic to its north does not get this change.
          lb.av2SpawnPoint[1] = new Vector2(320, 151);
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.AncientMimic)
        {
          // The mimic fight has three stages stacked 5000 units apart in y. Each background,
          // collider file and partition uses the same 0, 5000 and 10000 offsets, so they must
          // change together.
          lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
          // The sky sprite from the defaults is dropped here, because the list is replaced and not
          // appended to.
          lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Tai Ming/MimicBkg1", new Vector2(0, 0)));
          lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Tai Ming/MimicBkg2", new Vector2(0, 5000)));
          lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Tai Ming/MimicBkg3", new Vector2(0, 10000)));

          // The first two stages come from the Zone016_TimeTemple folder and the third from the
          // roguelike Tai Ming folder. The three offsets match the background positions above.
          LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_MimicRoomStage1.col", lxInvisibleWallsL, new Vector2(0, 0));
          LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_MimicRoomStage2.col", lxInvisibleWallsL, new Vector2(0, 5000));
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Tai Ming/mimicstage3.col", lxInvisibleWallsL, new Vector2(0, 10000));

          // The first partition reuses the current bounds, which are still the default 0, 0, 640,
          // 360 at this point.
          lb.lxLevelPartitions.Add(new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
          // Each partition is 640 by 360 at its stage's y offset. With the first partition, the
          // three windows cover the three stages.
          lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 5000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
          lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
        }

        // RoomVarianceL is checked after the encounter chain, so its colliders and spawn points
        // are added on top of whatever that chain set.
        if (lxRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceL))
        {
          // This divides by 100 before taking the remainder, so it uses a different digit of the
          // seed than the % checks elsewhere. For example, a seed of 1234 gives 12 % 2 = 0.
          int iLayout = (lxRoom.iRandSeed / 100) % 2;

          // A room with a north neighbour gets a vertical layout. Otherwise it gets a horizontal
          // layout and only the east and west points change.
          if (lxRoom.xNorth != null)
          {
            // Only the north and south points change here. East and west keep whatever the
            // encounter chain or the region defaults gave them.
            lb.av2SpawnPoint[1] = new Vector2(319, 124);
            lb.av2SpawnPoint[3] = new Vector2(319, 279);

            // Any iLayout other than 0, including -1 from a negative seed, selects the second
            // vertical file.
            if (iLayout == 0)
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Tai Ming/InsideVertical01.col", lxInvisibleWallsL);
            else
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Tai Ming/InsideVertical02.col", lxInvisibleWallsL);
          }
          else
          {
            // The horizontal case tests 0 and 1 explicitly. For a negative seed the remainder can
            // be -1, which matches neither test and loads no horizontal file.
            if (iLayout == 0)
            {
              // The east and west doors are mirrored around x 320: 450 and 190 here, 467 and 173
              // in the second layout.
              lb.av2SpawnPoint[2] = new Vector2(450, 201);
              lb.av2SpawnPoint[4] = new Vector2(190, 201);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Tai Ming/InsideHorizontal01.col", lxInvisibleWallsL);
            }
            else if (iLayout == 1)
            {
              lb.av2SpawnPoint[2] = new Vector2(467, 187);
              lb.av2SpawnPoint[4] = new Vector2(173, 187);
              LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Tai Ming/InsideHorizontal02.col", lxInvisibleWallsL);
            }
          }
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.EverelmeVost)
      {
        // This region has no layout colliders. Its door points stay at the size-based defaults,
        // and only fishing adds colliders.
        lb.sMenuBackground = "bg07_evergrindfields";
        if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Fishing)
        {
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/EGFields/fishy.col", lxInvisibleWallsL);
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.HalloweenForest)
      {
        // Like the other layout-free regions, this one sets a background and optional fishing
        // colliders only.
        lb.sMenuBackground = "bg05_halloween";
        if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Fishing)
        {
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/EGFields/fishy.col", lxInvisibleWallsL);
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.Winterland)
      {
        // Winterland also loads no layout files; fishing is the only source of colliders here.
        lb.sMenuBackground = "bg08_snow";
        if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Fishing)
        {
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/EGFields/fishy.col", lxInvisibleWallsL);
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.Desert)
      {
        // The Desert block has ordinary outside and inside layouts plus three boss arenas. Each
        // boss arena carries its own offset.
        lb.sMenuBackground = "bg13_desert";

        RogueLikeMode.Room lxRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        // iVariant is worked out before the challenge and boss checks, but it is only read by the
        // ordinary-room switches.
        int iVariant;

        // Worked example: a seed of 13 without the flag gives 13 % 8 = 5, the medium outside
        // layout. With the flag it gives 13 % 5 = 3, the medium inside layout.
        if (!lxRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
          iVariant = lxRoom.iRandSeed % 8;
        else
          iVariant = lxRoom.iRandSeed % 5;

        // The Desert reuses the Mt Bloom challenge rooms: the same enum values, collider files,
        // bounds and spawn points.
        if (lxRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels)
        {
          lb.recLevelBounds = new Rectangle(0, 0, 640, 759);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/PhasingChallenge01.col", lxInvisibleWallsL, new Vector2(0, 0));

          lb.av2SpawnPoint[0] = new Vector2(320, 611);
          lb.av2SpawnPoint[2] = new Vector2(428, 612);
          lb.av2SpawnPoint[3] = new Vector2(319, 685);
          lb.av2SpawnPoint[4] = new Vector2(200, 611);
        }

        else if (lxRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel)
        {
          // The second challenge room, with the same bounds and points as the first but the
          // PhasingChallenge02 file.
          lb.recLevelBounds = new Rectangle(0, 0, 640, 759);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/PhasingChallenge02.col", lxInvisibleWallsL, new Vector2(0, 0));

          lb.av2SpawnPoint[0] = new Vector2(320, 611);
          lb.av2SpawnPoint[2] = new Vector2(428, 612);
          lb.av2SpawnPoint[3] = new Vector2(319, 685);
          lb.av2SpawnPoint[4] = new Vector2(200, 611);
        }

        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
        {
          if (!lxRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
          {
            // iVariant is 0 to 7 here, so case 8 can never match and remainders 6 and 7 share the
            // small layout.
            switch (iVariant)
            {
              // Remainders 0 to 2 select the large outside layout. For example, a seed of 17 gives
              // 17 % 8 = 1.
              case 0:
              case 1:
              case 2:
                // Each door point moves depending on whether the neighbour on that side has the
                // RoomVarianceA flag. The neighbour is null-checked first.
                if (lxRoom.xNorth != null && lxRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[1] = new Vector2(320, 129);
                else
                  lb.av2SpawnPoint[1] = new Vector2(322, 116);

                // A missing east neighbour counts the same as one without the flag, so it takes
                // the else point (551, 225).
                if (lxRoom.xEast != null && lxRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[2] = new Vector2(537, 234);
                else
                  lb.av2SpawnPoint[2] = new Vector2(551, 225);

                if (lxRoom.xSouth != null && lxRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[3] = new Vector2(320, 284);
                else
                  lb.av2SpawnPoint[3] = new Vector2(319, 304);

                if (lxRoom.xWest != null && lxRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[4] = new Vector2(104, 235);
                else
                  lb.av2SpawnPoint[4] = new Vector2(89, 226);

                // The collider file is loaded once, after all four door points are decided. The
                // points depend on the neighbours, but the file does not.
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Desert/OutsideLarge.col", lxInvisibleWallsL);
                break;

              case 3:
              case 4:
              case 5:
                // The medium layout uses the same neighbour test, with door points pulled closer
                // to the centre than the large layout's.
                if (lxRoom.xNorth != null && lxRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[1] = new Vector2(320, 129);
                else
                  lb.av2SpawnPoint[1] = new Vector2(319, 114);

                if (lxRoom.xEast != null && lxRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[2] = new Vector2(454, 234);
                else
                  lb.av2SpawnPoint[2] = new Vector2(473, 222);

                if (lxRoom.xSouth != null && lxRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[3] = new Vector2(320, 284);
                else
                  lb.av2SpawnPoint[3] = new Vector2(319, 306);

                if (lxRoom.xWest != null && lxRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[4] = new Vector2(183, 234);
                else
                  lb.av2SpawnPoint[4] = new Vector2(167, 224);

                // Reached by remainders 3 to 5 without the flag.
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Desert/OutsideMedium.col", lxInvisibleWallsL);

                break;

              case 6:
              case 7:
              case 8:
                // The small layout has the narrowest spread of doors, with the west point at x 215
                // or x 192.
                if (lxRoom.xNorth != null && lxRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[1] = new Vector2(319, 127);
                else
                  lb.av2SpawnPoint[1] = new Vector2(323, 114);

                if (lxRoom.xEast != null && lxRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[2] = new Vector2(424, 234);
                else
                  lb.av2SpawnPoint[2] = new Vector2(445, 226);

                if (lxRoom.xSouth != null && lxRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[3] = new Vector2(319, 286);
                else
                  lb.av2SpawnPoint[3] = new Vector2(319, 306);

                if (lxRoom.xWest != null && lxRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                  lb.av2SpawnPoint[4] = new Vector2(215, 235);
                else
                  lb.av2SpawnPoint[4] = new Vector2(192, 226);

                // Without the flag, remainders 6 and 7 end here.
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Desert/OutsideSmall.col", lxInvisibleWallsL);
                break;
            }
          }
          else
          {
            // With RoomVarianceA, iVariant is 0 to 4, so 0 to 2 give the big layout and 3 or 4 the
            // medium one.
            switch (iVariant)
            {
              // Worked example: a flagged room with a seed of 12 gives 12 % 5 = 2 and loads
              // InsideBig.
              case 0:
              case 1:
              case 2:
                // The inside layouts use fixed door points. Unlike the outside ones, they ignore
                // the neighbours' flags.
                lb.av2SpawnPoint[1] = new Vector2(320, 104);
                lb.av2SpawnPoint[2] = new Vector2(537, 195);
                lb.av2SpawnPoint[3] = new Vector2(319, 291);
                lb.av2SpawnPoint[4] = new Vector2(111, 193);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Desert/InsideBig.col", lxInvisibleWallsL);
                break;

              // A flagged room with remainder 3 or 4 loads InsideMedium.
              case 3:
              case 4:
              case 5:
                lb.av2SpawnPoint[1] = new Vector2(320, 104);
                lb.av2SpawnPoint[2] = new Vector2(473, 193);
                lb.av2SpawnPoint[3] = new Vector2(321, 297);
                lb.av2SpawnPoint[4] = new Vector2(168, 194);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Desert/InsideMedium.col", lxInvisibleWallsL);
                break;
            }
          }
        }

        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SolGem)
        {
          // The arena sits at y offset 3 * 240 + 12 = 732. The bounds, colliders and spawn points
          // all add this same offset.
          Vector2 v2Offset = new Vector2(0, 3 * 240 + 12);

          // The bounds use the offset's y of 732, so the window runs from y 732 to y 1092.
          lb.recLevelBounds = new Rectangle(0, (int)v2Offset.Y, 640, 360);

          // The same offset is passed to the collider load, so the arena walls line up with the
          // shifted bounds.
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Desert/SolGemBoss.col", lxInvisibleWallsL, v2Offset);

          // Worked example: (321, 303) plus (0, 732) gives (321, 1035), inside the 732 to 1092
          // window.
          lb.av2SpawnPoint[0] = new Vector2(321, 303) + v2Offset;
          lb.av2SpawnPoint[3] = new Vector2(321, 303) + v2Offset;
        }

        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.MarinoV2)
        {
          // The arena is offset to (77, 808). The bounds, colliders and spawn points must all
          // share it.
          Vector2 v2Offset = new Vector2(77, 808);

          // Both the x and the y of the bounds are shifted here, unlike the SolGem arena, which
          // shifts only y.
          lb.recLevelBounds = new Rectangle((int) v2Offset.X, (int) v2Offset.Y, 640, 360);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Desert/MarinoBoss.col", lxInvisibleWallsL, v2Offset);
          
          // Worked example: (322, 296) plus (77, 808) gives (399, 1104), inside the window from
          // (77, 808) to (717, 1168).
          lb.av2SpawnPoint[0] = new Vector2(322, 296)+v2Offset;
          lb.av2SpawnPoint[3] = new Vector2(322, 296)+v2Offset;
        }

        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Remedi)
        {
          // The zero offset keeps the same shape as the other two boss arenas. Every sum and cast
          // here leaves the values unchanged.
          Vector2 v2Offset = new Vector2(0, 0);

          lb.recLevelBounds = new Rectangle((int)v2Offset.X, (int)v2Offset.Y, 640, 360);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Desert/RemediBoss.col", lxInvisibleWallsL, v2Offset);

          // Adding a zero offset leaves (321, 283) as it is. The fallback and the south door share
          // that point.
          lb.av2SpawnPoint[0] = new Vector2(321, 283) + v2Offset;
          lb.av2SpawnPoint[3] = new Vector2(321, 283) + v2Offset;
        }

        // As in the other regions, fishing colliders are added after whichever layout or arena was
        // loaded.
        if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Fishing)
        {
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/EGFields/fishy.col", lxInvisibleWallsL);
        }
      }

      if (Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.GhostShip)
      {
        // The Ghost Ship block mirrors the Desert's structure: challenge rooms first, then seeded
        // ordinary rooms, then boss arenas.
        lb.sMenuBackground = "bg14_ghostshipA";

        RogueLikeMode.Room lxRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

        // These are the same two challenge rooms and files used in Mt Bloom and the Desert, with
        // identical bounds and points.
        if (lxRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels)
        {
          lb.recLevelBounds = new Rectangle(0, 0, 640, 759);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/PhasingChallenge01.col", lxInvisibleWallsL, new Vector2(0, 0));

          lb.av2SpawnPoint[0] = new Vector2(320, 611);
          lb.av2SpawnPoint[2] = new Vector2(428, 612);
          lb.av2SpawnPoint[3] = new Vector2(319, 685);
          lb.av2SpawnPoint[4] = new Vector2(200, 611);
        }
        else if (lxRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel)
        {
          lb.recLevelBounds = new Rectangle(0, 0, 640, 759);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/MtBloom/PhasingChallenge02.col", lxInvisibleWallsL, new Vector2(0, 0));

          lb.av2SpawnPoint[0] = new Vector2(320, 611);
          lb.av2SpawnPoint[2] = new Vector2(428, 612);
          lb.av2SpawnPoint[3] = new Vector2(319, 685);
          lb.av2SpawnPoint[4] = new Vector2(200, 611);
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
        {
          // Each group of four remainders picks a room size. Within a group the exact remainder
          // picks the collider file.
          switch (lxRoom.iRandSeed % 12)
          {
            // Worked example: a seed of 26 gives 26 % 12 = 2, which uses these small-room door
            // points and loads Small03.
            case 0:
            case 1:
            case 2:
            case 3:
              lb.av2SpawnPoint[1] = new Vector2(319, 142);
              lb.av2SpawnPoint[2] = new Vector2(460, 205);
              lb.av2SpawnPoint[3] = new Vector2(320, 312);
              lb.av2SpawnPoint[4] = new Vector2(177, 206);

              // Remainders 0, 1 and 3 load Small01 and remainder 2 loads Small03.
              if (lxRoom.iRandSeed % 12 != 2)
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Small01.col", lxInvisibleWallsL);
              else
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Small03.col", lxInvisibleWallsL);

              break;

            case 4:
            case 5:
            case 6:
            case 7:
              // The long rooms share these door points. Only the collider file changes with the
              // exact remainder.
              lb.av2SpawnPoint[1] = new Vector2(319, 146);
              lb.av2SpawnPoint[2] = new Vector2(485, 190);
              lb.av2SpawnPoint[3] = new Vector2(319, 273);
              lb.av2SpawnPoint[4] = new Vector2(151, 190);

              // Remainders 4 and 5 load Long01.
              if (lxRoom.iRandSeed % 12 < 6)
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Long01.col", lxInvisibleWallsL);
              else if (lxRoom.iRandSeed % 12 == 6)
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Long03.col", lxInvisibleWallsL);
              else if (lxRoom.iRandSeed % 12 == 7)
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Long04.col", lxInvisibleWallsL);
              break;

            case 8:
            case 9:
            case 10:
            case 11:
              lb.av2SpawnPoint[1] = new Vector2(321, 148);
              lb.av2SpawnPoint[2] = new Vector2(549, 202);
              lb.av2SpawnPoint[3] = new Vector2(322, 293);
              lb.av2SpawnPoint[4] = new Vector2(91, 202);

              // Each big-room remainder has its own file. For example, a seed of 20 gives 20 % 12
              // = 8 and loads Big01.
              if (lxRoom.iRandSeed % 12 == 8)
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Big01.col", lxInvisibleWallsL);
              else if (lxRoom.iRandSeed % 12 == 9)
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Big02.col", lxInvisibleWallsL);
              else if (lxRoom.iRandSeed % 12 == 10)
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Big03.col", lxInvisibleWallsL);
              else if (lxRoom.iRandSeed % 12 == 11)
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/Big04.col", lxInvisibleWallsL);

              break;
          }
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CptBones)
        {
          // The Captain Bones room is 608 tall and its colliders load at the origin.
          lb.recLevelBounds = new Rectangle(0, 0, 640, 608);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/CaptainBonesRoom.col", lxInvisibleWallsL, new Vector2(0, 0));

          // The fallback and the west door share this point. The other doors keep their defaults.
          lb.av2SpawnPoint[0] = new Vector2(172, 315);
          lb.av2SpawnPoint[4] = new Vector2(172, 315);
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.EvilEye)
        {
          // The bounds are reassigned to the same 640 by 360 as the default, so this line does not
          // change the size.
          lb.recLevelBounds = new Rectangle(0, 0, 640, 360);

          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/EyeRoom.col", lxInvisibleWallsL, new Vector2(0, 0));

          // This sprite file is added only while the room is not yet completed.
          if (!lxRoom.bCompleted)
            lb.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/Floor03_EyeRoom_C.gsf"] = new Vector2(0, 0);

          // The fallback and the south door share (300, 306).
          lb.av2SpawnPoint[0] = new Vector2(300, 306);
          lb.av2SpawnPoint[3] = new Vector2(300, 306);
        }
        else if (lxRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Dalbedex)
        {
          // Dalbedex has the largest bounds in this method, 1600 by 703. The fallback and south
          // point sit near the middle at (894, 372).
          lb.recLevelBounds = new Rectangle(0, 0, 1600, 703);
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/GhostShip/DalbedexRoom.col", lxInvisibleWallsL, new Vector2(0, 0));

          lb.av2SpawnPoint[0] = new Vector2(894, 372);
          lb.av2SpawnPoint[3] = new Vector2(894, 372);
        }

        // The fishing check runs after the encounter chain, as in the other regions.
        if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Fishing)
        {
          LoadCollidersFromFile("Bkg/ZoneX_RogueLike/EGFields/fishy.col", lxInvisibleWallsL);
        }
      }

      // The assignment sets aiLayerDefaultHeight to {0, 60} and sizes afCurrentHeightLayers to its
      // length, 2. The loop then copies the values over as floats.
      afCurrentHeightLayers = new float[(lb.aiLayerDefaultHeight = new int[] { 0, 60 }).Length];

      // After the loop afCurrentHeightLayers holds {0f, 60f}. It is the same static field that was
      // set to null at the top, so it keeps these values once the method returns.
      for (int i = 0; i < lb.aiLayerDefaultHeight.Length; i++)
        afCurrentHeightLayers[i] = lb.aiLayerDefaultHeight[i];

      // Six entries, one per spawn point index in use plus one more. Each spawn point uses
      // collider layer 1.
      lb.aiSpawnColliderLayer = new int[] {1, 1, 1, 1, 1, 1};

      // Both lists are attached here. Nothing between their creation and this point added anything
      // to them.
      lb.lxStaticLevelObjects = lxStaticLevelObjects;
      lb.lxDynamicLevelObjects = lxDynamicLevelObjects;

      // The wall list inside lb is the same object that lxCurrentSC still points to after this
      // method returns.
      return lb;
    }

    #endregion
    #endregion
  }
}
