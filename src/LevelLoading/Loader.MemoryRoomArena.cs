/*
 * Builds the level blueprint for a memory-room boss refight, picking the room from the enemy type
 * stored under "ArenaEncounter" on the local player's entity. It first clears the shared loader
 * fields and fills defaults that every room starts from. It then points lxCurrentSC at the
 * blueprint's collider list, so AddAdvancedCollider calls and the explicit LoadCollidersFromFile
 * targets all fill the list exposed as invisible walls. One branch of an if/else chain sets that
 * room's backgrounds, bounds, spawn, music, collider files, hand-placed colliders, fields and
 * level objects. After the chain, the same layer heights are written to the blueprint and to the
 * shared afCurrentHeightLayers field, and the two object lists are attached.
 */
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LevelLoading
{
    /// <summary>
    /// Loaders create LevelBlueprints from a zone id.
    /// </summary>
    public partial class Loader
    {
        /// <summary>
        /// Builds the arena for the boss stored under "ArenaEncounter" in the local player's entity
        /// values. The lookup uses the dictionary indexer, so a missing key throws instead of
        /// falling back. A boss type that matches no branch still returns a blueprint with the
        /// default music, no background, no colliders and an unset bounds rectangle.
        /// </summary>
        public static LevelBlueprint GetZone_MemoryRoom_MasterAmorphousArena()
        {
            // memory room stuff
            afCurrentHeightLayers = null;
            // Colliders from this room load without an extra shift unless a branch passes its own
            // offset to LoadCollidersFromFile.
            v2CurrentColliderOffset = Vector2.Zero;

            // blueprint to fill up and return at the very end
            LevelBlueprint bpBlueprint = new LevelBlueprint();

            // all of this zone's dynamic and static level objects
            List<LevelBlueprint.LevelObjectBlueprint> lobpStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            // Breakable objects go here and scenery goes into the static list. A bush is added to
            // both lists at the same position, so the static cut sprite shows once the dynamic
            // bush is gone.
            List<LevelBlueprint.LevelObjectBlueprint> lobpDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            // all of this zone's colliders, advanced colliders and zoning blockades
            List<Collider> lxLevelObjectColliders = new List<Collider>();
            // AddAdvancedCollider takes no target list. The advanced colliders land in
            // lxLevelObjectColliders only because this shared field points at that list, so this
            // assignment must come before any branch adds colliders.
            lxCurrentSC = lxLevelObjectColliders;

            // zone ID
            bpBlueprint.enZone = Level.ZoneEnum.ArenaBossRefightBaseLevel;

            // dialogue
            bpBlueprint.sDialogueFiles = "EvergrindCity";

            // world region
            bpBlueprint.enRegion = Level.WorldRegion.EvergrindCity;

            // menu background
            bpBlueprint.sMenuBackground = "bg04_evergrind";

            // music
            bpBlueprint.sDefaultMusic = "BossBattle01";

            // spawnpoints
            bpBlueprint.av2SpawnPoint = new Vector2[2];

            // invisible walls
            bpBlueprint.lxInvisibleWalls = lxLevelObjectColliders;

            // background sprites
            bpBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            // spawn collider layer default is 1 for all heights
            bpBlueprint.aiSpawnColliderLayer = new int[6];
            // Every entry starts at collider layer 1. The Frostling branch is the only one that
            // overrides a slot, and it overrides slot 0 only.
            bpBlueprint.aiSpawnColliderLayer[0] = 1;
            // Six entries are written even though av2SpawnPoint holds only two points, so slots 1
            // to 5 here have no matching spawn position set by any branch below.
            bpBlueprint.aiSpawnColliderLayer[1] = 1;
            bpBlueprint.aiSpawnColliderLayer[2] = 1;
            bpBlueprint.aiSpawnColliderLayer[3] = 1;
            bpBlueprint.aiSpawnColliderLayer[4] = 1;
            // The last valid index of the six-entry array; writing index 6 would throw
            // IndexOutOfRangeException because the length is fixed at 6 above.
            bpBlueprint.aiSpawnColliderLayer[5] = 1;

            // Check memory room for specifications
            EnemyCodex.EnemyTypes bossType = (EnemyCodex.EnemyTypes)CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"];


            // BOSS: Vilya
            if (bossType == EnemyCodex.EnemyTypes.Vilya)
            {
                // The two halves of the background are 512 px apart, so the right half starts
                // where the left one ends.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Bottom/Left", new Vector2(0f, 0f)));
                // Both halves use the two-argument constructor, so neither passes a scroll factor,
                // unlike the parallax layers in the PhaseMan, QueenBee and Frostling rooms.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Bottom/Right", new Vector2(512f, 0f)));
                // Replaces the BossBattle01 default for this room only, since every call builds a
                // fresh blueprint.
                bpBlueprint.sDefaultMusic = "MiniBossBattle02";

                // This is the same list the defaults already assigned, so the assignment changes
                // nothing.
                bpBlueprint.lxInvisibleWalls = lxLevelObjectColliders;

                // The bounds span x 0 to 2161 and y 0 to 615, and the spawn at (1210, 369) lies
                // inside them.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 2161, 615);

                // Only index 0 of the two-entry spawn array is set, here and in every other
                // branch, so index 1 keeps the default Vector2.Zero.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(1210, 369);

                // No offset is passed here, so the collider file lines up with the backgrounds at
                // the world origin.
                LoadCollidersFromFile("Bkg/PathDown/Bottom/PMB.col", lxLevelObjectColliders);
                
                // A single static tree object at (0, 123), with 0 and 1 in the last two slots, as
                // most static objects in this method use.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_Trees01,
                        new Vector2(0, 123), true,
                        0, 1));

            }
            // BOSS: PapaSlime, ElderBoar
            else if (bossType == EnemyCodex.EnemyTypes.PapaSlime || bossType == EnemyCodex.EnemyTypes.Special_ElderBoar)
            {
                // ElderBoar shares the PapaSlime arena and differs only in its music.
                if (bossType == EnemyCodex.EnemyTypes.Special_ElderBoar)
                {
                    // Runs for ElderBoar only; PapaSlime skips this block and keeps the
                    // BossBattle01 default.
                    bpBlueprint.sDefaultMusic = "ArenaBattle";
                }
                // Vector2.Zero plus (0, 0) is still the origin, so the arena sprite is drawn at
                // (0, 0).
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone006_Arena/arena", Vector2.Zero + new Vector2(0f, 0f)));
                // A 1017 by 806 px arena; half of it is about (508, 403), so the spawn below sits
                // close to the middle.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 1017, 806);

                // The spawn at (515, 428) lies inside the 1017 by 806 bounds.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(515, 428);

                // The file's colliders go into the same list as the boxes added by
                // AddAdvancedCollider below, so both sets reach lxInvisibleWalls.
                LoadCollidersFromFile("Bkg/Zone006_Arena/arena.col", lxLevelObjectColliders, new Vector2(0f, 0f));

                #region colliders

                // Each box is a Rectangle plus a rotation in degrees converted to radians. Every
                // collider in this group uses layer mask 1 and is marked as no obstacle.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(210, 209, 266, 76), MathHelper.ToRadians(-23f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Unrotated; the rectangle covers x 365 to 492 and y 189 to 245.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(365, 189, 127, 56), MathHelper.ToRadians(0f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The same 127 by 56 size as the previous box, moved 175 px right, from x 365 to x
                // 540, so it spans x 540 to 667.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(540, 189, 127, 56), MathHelper.ToRadians(0f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Spans x 465 to 559 and y 171 to 230, reaching across the gap between the two 127
                // px boxes, which end at 492 and start at 540.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(465, 171, 94, 59), MathHelper.ToRadians(0f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A 64 by 129 box turned 44 degrees, which MathHelper.ToRadians gives as about
                // 0.768 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(210, 248, 64, 129), MathHelper.ToRadians(44f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The -65 degree turn comes out as about -1.134 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(98, 363, 179, 70), MathHelper.ToRadians(-65f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Unrotated box on the left side, from x 114 to 214 and y 383 to 578.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(114, 383, 100, 195), MathHelper.ToRadians(0f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The rectangle's bottom edge is at 525 + 191 = 716, inside the 806 px bounds
                // height.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(194, 525, 67, 191), MathHelper.ToRadians(-38f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The unrotated rectangle's bottom edge would be at 537 + 273 = 810.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(287, 537, 55, 273), MathHelper.ToRadians(-60f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The widest unrotated box of this group, covering x 337 to 692 and y 680 to 764.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(337, 680, 355, 84), MathHelper.ToRadians(0f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Almost the same 354 by 84 size as the previous box, starting at x 561 and tilted
                // -25 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(561, 634, 354, 84), MathHelper.ToRadians(-25f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Tilted 36 degrees; the rectangle covers x 788 to 879 and y 458 to 714.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(788, 458, 91, 256), MathHelper.ToRadians(36f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Unrotated box on the right side, from y 317 to 554.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(818, 317, 82, 237), MathHelper.ToRadians(0f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A 76 by 229 box tilted -29 degrees, starting at y 228, so its rectangle ends at
                // 457.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(777, 228, 76, 229), MathHelper.ToRadians(-29f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The widest box in this group at 421 px, spanning x 506 to 927 before its 22
                // degree turn.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(506, 211, 421, 85), MathHelper.ToRadians(22f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The last box of this group: 148 by 82 turned 45 degrees, about 0.785 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(721, 263, 148, 82), MathHelper.ToRadians(45f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);
                
                #endregion

                // The bottom wall is drawn over the arena's lower edge. Its y of 755 lies inside
                // the 806 px bounds.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                    LevelBlueprint.StaticObject._Unique_EvergrindCityArena_BottomWall,
                        new Vector2(501, 755), true,
                        0, 1));
            }

            // BOSS: Slime (Geyser)

            else if (bossType == EnemyCodex.EnemyTypes.RedPapaSlime)
            {
                // The cellar sits at x 8000. The background, partition, collider offset, bounds
                // and spawn all use that same shift, so they must change together.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/05Cellar", new Vector2(8000f, 0f)));
                // This room is one of three that add partitions, with QueenBee and the Mimic. Here
                // the second argument is true, as in the QueenBee cave partition.
                bpBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(8000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

                // The (8000, 0) offset shifts every collider read from the cellar file onto the
                // background drawn at x 8000.
                LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_Cellar.col", lxLevelObjectColliders, new Vector2(8000, 0));

                // The bounds cover x 8000 to 8640 and y 0 to 360, the same rectangle as the
                // partition above.
                bpBlueprint.recLevelBounds = new Rectangle(8000, 0, 640, 360);

                // The spawn is the cellar origin plus a room-local point: (8000, 0) + (323, 267) =
                // (8323, 267).
                bpBlueprint.av2SpawnPoint[0] = new Vector2(8000, 0) + new Vector2(323, 267);

            }

            else if (bossType == EnemyCodex.EnemyTypes.PhaseMan)
            {
                // Replaces the default music; the AutumnFae and SeasonHydra rooms set the same
                // track.
                bpBlueprint.sDefaultMusic = "MiniBossBattle03";
                // The third vector here is the scroll factor, 0.2 on both axes, which is the same
                // kind of value the QueenBee parallax layers pass.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(0f, 0f), new Vector2(0.2f, 0.2f)));
                
                // The battle box lies in the left part of the 1594 px wide room. The spawn at x
                // 1014 is outside it.
                bpBlueprint.lrecBattleBoxes.Add(new Rectangle(50, 134, 776, 278));
                // A 1594 by 618 room; the battle box above ends at x 50 + 776 = 826.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 1594, 618);

                // The spawn point (1014, 455) lies inside the 1594 by 618 bounds.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(1014, 455);

                // No offset is passed, so these colliders line up with the background at the
                // origin.
                LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/righthub_miniboss.col", lxLevelObjectColliders);
             
            }

            else if (bossType == EnemyCodex.EnemyTypes.FlyingTempleChallengeCrystal)
            {
                // The Mt. Bloom flower room uses the same "Challenge" track.
                bpBlueprint.sDefaultMusic = "Challenge";
                // A single background with no scroll factor, placed at the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F3CrystalChallenge", new Vector2(0f, 0f)));

                // The battle box covers x 150 to 489 and y 113 to 307 inside the 640 by 360 room.
                bpBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
                // One 640 by 360 screen, the size used by many of the rooms below.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);

                // The spawn at (444, 308) lies 1 px below the battle box's bottom edge at 307.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(444, 308);
                // Loaded without an offset, so it lines up with the background at (0, 0).
                LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lefthub_crystalchallenge.col", lxLevelObjectColliders);
            }

            else if (bossType == EnemyCodex.EnemyTypes.GundamMain)
            {
                // No music is set in this branch, so the BossBattle01 default stays.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/Bossrum", new Vector2(0f, 0f)));

                // This battle box has the same rectangle as the crystal challenge room and the
                // WinterFae room.
                bpBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
                // A 640 px wide room that is 761 px tall, about twice one screen's 360 px.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 761);

                // The spawn x of 320 is half of the 640 px width.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 367);
                // No offset, matching the background at the origin.
                LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/bossrum.col", lxLevelObjectColliders);
            }

            else if (bossType == EnemyCodex.EnemyTypes.Marino)
            {
                // Replaces the default music; the MarinoV2 branch sets the same track.
                bpBlueprint.sDefaultMusic = "MarinoBattle";
                // Elmevo sprite files are keyed by path and mapped to a world offset.
                // Vector2.Zero places this one at the origin.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone011_EvergrindSouth/South.gsf"] = Vector2.Zero;
                // The background and the sprite file above both sit at the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/southbkg", new Vector2(0f, 0f)));

                // No collider file is loaded for Marino, so only the bounds limit movement in this
                // room.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(1090, 504);
                // The spawn at (1090, 504) set just above lies inside these 1896 by 953 bounds.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 1896, 953);
            }

            else if (bossType == EnemyCodex.EnemyTypes.EnragedToyMachine)
            {
                // No background sprite is added for this boss, so only colliders and bounds come
                // from this branch.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);

                // The spawn x of 320 is half of the 640 px width, and y 320 is 40 px above the
                // bottom edge.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 320);
                // The folder name contains a space; the path is passed as one string just as
                // written.
                LoadCollidersFromFile("Bkg/Zone013_Winterland/Toy Factory/ToyFactory05.col", lxLevelObjectColliders);
            }

            else if (bossType == EnemyCodex.EnemyTypes.AutumnFae)
            {
                // No background sprite is added in this branch, so the room gets only music,
                // bounds, colliders and a spawn.
                bpBlueprint.sDefaultMusic = "MiniBossBattle03";
                // A 640 by 550 room; the spawn below at y 427 lies inside it.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 550);
                // No offset is passed, so the collider positions are used as stored in the file.
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/FaeMiniBoss.col", lxLevelObjectColliders);

                // Centred on x, since 640 / 2 = 320.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 427);
            }

            else if (bossType == EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry)
            {
                // No background sprite is added here either, so only music, bounds, colliders and
                // spawn come from this branch.
                bpBlueprint.sDefaultMusic = "MiniBossBattle03";
                // A 640 by 400 room, 40 px taller than one screen.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 400);
                // Read from the same SeasonChange folder as the AutumnFae collider file.
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/SeasonChange/HydraBoss.col", lxLevelObjectColliders);
                // The spawn at (320, 313) is centred on x and inside the 400 px height.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 313);
            }

            else if (bossType == EnemyCodex.EnemyTypes.WinterFae)
            {
                // The asset path contains spaces and a dash; it is passed exactly as written.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F4 - Boss Room", new Vector2(0f, 0f)));

                // The same battle box rectangle as the crystal and GundamMain rooms, inside a
                // taller 743 px room.
                bpBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
                // 640 by 743; the spawn below at (320, 348) lies in the upper half.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 743);

                // Centred on x at 640 / 2 = 320.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 348);
                // The collider file name uses a space where the background path uses " - ".
                LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F4 BossRoom.col", lxLevelObjectColliders);
                
            }

            else if (bossType == EnemyCodex.EnemyTypes.QueenBee)
            {
                // Replaces the boss-battle default with "PillarMountains" for this room.
                bpBlueprint.sDefaultMusic = "PillarMountains";
                // The three parallax layers scroll at 0.4, 0.5 and 0.65. Their y offsets rise from
                // top to bottom, with 0 for the first layer and 520 for the last.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Paralaxie03", new Vector2(0f, 0f), new Vector2(0.4f, 0.4f)));
                // The second parallax layer, 250 px lower than the first, scrolling at 0.5.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Paralaxie02", new Vector2(0f, 250f), new Vector2(0.5f, 0.5f)));
                // The third layer, at y 520, with the highest of the three factors, 0.65.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Paralaxie01", new Vector2(0f, 520f), new Vector2(0.65f, 0.65f)));
                // This and the next sprite use the two-argument constructor, so no scroll factor
                // is passed, unlike the three layers above.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Left", new Vector2(311f, 162f)));
                // The right part starts at x 1024 and y 0, while the left part starts at (311,
                // 162).
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Right", new Vector2(1024f, 0f)));

                // The same list instance as the default assignment, so the colliders added later
                // in this branch still show up through lxInvisibleWalls.
                bpBlueprint.lxInvisibleWalls = lxLevelObjectColliders;

                // The two rectangles per zoning field differ slightly. For example, the first one
                // is (1922, 0, 76, 7) and the second is (1919, 0, 81, 14).
                bpBlueprint.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(1922, 0, 76, 7),
                    new Rectangle(1919, 0, 81, 14),
                    Level.ZoneEnum.FirstPillarMountainTop, 1));

                // Its first rectangle spans y 1343 to 1383, across the 1348 px bottom edge of the
                // bounds set below. This field targets FirstPillarMountainBot and passes 0 in the
                // last slot, where the other two fields pass 1.
                bpBlueprint.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(405, 1343, 73, 40),
                    new Rectangle(405, 1330, 73, 50),
                    Level.ZoneEnum.FirstPillarMountainBot, 0));

                // This field passes a single rectangle, unlike the two zoning fields above.
                bpBlueprint.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(2749, 78, 31, 7),
                    Level.ZoneEnum.PillarMountains_BonusPillarJumpdown, 1));

                // The target is the cave origin plus a local point: (2468, 0) + (298, 322) =
                // (2766, 322). That point lies inside the cave partition.
                bpBlueprint.lxPhasingFields.Add(new Level.PhasingField(
                    new Rectangle(1432, 103, 32, 11),
                    new Vector2(2468, 0f) + new Vector2(298, 322), 1));

                // This field leads back from the cave to (1446, 121), near the rectangle of the
                // first phasing field.
                bpBlueprint.lxPhasingFields.Add(new Level.PhasingField(
                    new Rectangle(2734, 342, 62, 20),
                    new Vector2(1446, 121), 1));

                // The bounds end at x 2468, the same x where the cave partition and the cave
                // colliders start.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 2468, 1348);
                // The first partition covers the main level bounds. The second covers the 640 by
                // 360 cave that starts at x 2468, which lies just past the right edge of those
                // bounds.
                bpBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(bpBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
                // Passes true as the second argument and uses the Cave reverb, unlike the main
                // partition, which passes false and Normal.
                bpBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(2468, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Cave));

                // The spawn at (1733, 527) lies inside the main 2468 by 1348 bounds, not in the
                // cave partition.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(1733, 527);

                // The cave collider file is shifted by the same 2468 as the cave partition.
                LoadCollidersFromFile("Bkg/PathDown/Mid/MidCave.col", lxLevelObjectColliders, new Vector2(2468, 0f));
                
                #region colliders

                // This box starts at y -15, so it sits just above the top edge of the level.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1921, -15, 81, 15)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Built without a rotation argument, like the next several boxes. It spans x 1836
                // to 1928 and y 0 to 118.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1836, 0, 92, 118)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Covers y 130 to 185, starting 12 px below the bottom of the previous box.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1845, 130, 93, 55)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Spans x 1991 to 2082 along the top edge, just right of the first box, which
                // starts at y -15.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1991, 0, 91, 48)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A 189 by 74 box, spanning x 1988 to 2177 and y 110 to 184.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1988, 110, 189, 74)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Spans x 1637 to 1850, so it overlaps the first box of this run, which starts at
                // x 1836.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1637, 107, 213, 73)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A small 43 by 28 box at (1719, 168).
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1719, 168, 43, 28)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Spans x 1462 to 1553 and y 51 to 111.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1462, 51, 91, 60)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Spans x 1414 to 1488, overlapping the previous box by 26 px on x.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1414, 54, 74, 50)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // Spans x 1369 to 1434, overlapping the previous box by 20 px on x.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1369, 42, 65, 72)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The third argument switches to true here, while the boxes just before it pass
                // false.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1314, 225, 41, 66)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 311 by 64 box, covering x 1514 to 1825 and y 650 to 714.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1514, 650, 311, 64)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Spans x 1249 to 1384 and y 672 to 725, still unrotated.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1249, 672, 135, 53)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The third argument is false again for this 43 px square and the next three
                // boxes; this one is turned 45 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1886, 107, 43, 43), MathHelper.ToRadians(45f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A 34 by 35 box, also turned 45 degrees, about 0.785 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1987, 30, 34, 35), MathHelper.ToRadians(45f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A small -10 degree tilt, about -0.175 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1987, 42, 48, 93), MathHelper.ToRadians(-10f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A 137 by 59 box tilted 31 degrees; the third argument is still false.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1526, 89, 137, 59), MathHelper.ToRadians(31f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // From this box on, every box in the long slope run below passes true in the third
                // argument.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1272, 125, 126, 53), MathHelper.ToRadians(-64f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 64 by 80 box turned 55 degrees, about 0.960 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1277, 274, 64, 80), MathHelper.ToRadians(55f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 143 by 49 box, tilted -12 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1151, 327, 143, 49), MathHelper.ToRadians(-12f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1110, 367, 97, 49), MathHelper.ToRadians(-42f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1126, 412, 45, 73), MathHelper.ToRadians(-21f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The rectangle spans x 1027 to 1138 and y 455 to 505, tilted -14 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1027, 455, 111, 50), MathHelper.ToRadians(-14f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 70 degree turn, about 1.222 radians, the steepest angle in this branch.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(2128, 181, 64, 32), MathHelper.ToRadians(70f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(2094, 237, 98, 41), MathHelper.ToRadians(-37f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(2098, 267, 59, 108), MathHelper.ToRadians(-5f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 71 by 31 box at (2038, 387), tilted -29 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(2038, 387, 71, 31), MathHelper.ToRadians(-29f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(2034, 418, 47, 61), MathHelper.ToRadians(17f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1935, 532, 76, 33), MathHelper.ToRadians(-32f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 197 by 42 box, covering x 1783 to 1980 before its -30 degree turn.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1783, 613, 197, 42), MathHelper.ToRadians(-30f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1458, 643, 96, 38), MathHelper.ToRadians(7f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1427, 640, 38, 44), MathHelper.ToRadians(-5f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The rectangle spans x 1354 to 1443, tilted -28 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1354, 658, 89, 53), MathHelper.ToRadians(-28f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The explicit plus sign changes nothing: +34f is the same value as 34f.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1199, 651, 82, 26), MathHelper.ToRadians(+34f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1161, 599, 83, 28), MathHelper.ToRadians(+37f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1133, 541, 62, 74), MathHelper.ToRadians(-19f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 101 by 37 box, tilted -16 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1033, 565, 101, 37), MathHelper.ToRadians(-16f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(956, 567, 109, 30), MathHelper.ToRadians(4f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The last box of this run, only 16 px tall and tilted 8 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(932, 493, 108, 16), MathHelper.ToRadians(8f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Spheres are made with CreateShell from a center and a radius. Here the center is
                // (1795, 139) and the radius is 72.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1795, 139), 72),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A shell of radius 23 around (1346, 215). It passes true in the third argument,
                // unlike the radius 72 shell above it.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1346, 215), 23),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Its centre is 87 px below the previous shell's, with a radius of 25.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1343, 302), 25),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 16 shell at (2146, 232), near the 70 degree box placed at (2128, 181).
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(2146, 232), 16),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(2097, 374), 22),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 37 shell, the largest of the shells that pass true here.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(2028, 494), 37),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Its centre is about 40 px from the previous shell's centre, less than the 37 +
                // 23 = 60 sum of their radii, so the two circles overlap.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1999, 522), 23),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1606, 656), 23),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius of 10 at (954, 572), the smallest shell in this first sphere run.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(954, 572), 10),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(988, 474), 23),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // This run of unrotated boxes lies in the lower part of the level, below y 790.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(808, 1194, 59, 30)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(729, 1198, 82, 37)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(480, 1222, 250, 52)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Covers x 390 to 491 and y 1361 to 1381, around the bottom zoning field rectangle
                // (405, 1343, 73, 40).
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(390, 1361, 101, 20)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A tall 69 by 150 box spanning y 1224 to 1374.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(345, 1224, 69, 150)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(302, 912, 46, 97)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(398, 799, 18, 31)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 35 by 124 box, covering y 536 to 660.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(298, 536, 35, 124)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The third argument is false for this box and the next four.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(430, 345, 32, 21)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(457, 348, 70, 30)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The widest box in this branch at 435 px, spanning x 512 to 947 and y 297 to 381.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(512, 297, 435, 84)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // A tall 32 by 172 box, covering y 173 to 345.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(928, 173, 32, 172)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(954, 180, 18, 105)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // This box has the same rectangle as the one before it. The only difference is
                // that this one is an obstacle and the earlier one is not.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(954, 180, 18, 105)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The third argument is true again here and for the boxes that follow; this one is
                // tilted 21 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(921, 560, 55, 15), MathHelper.ToRadians(21f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 36 by 147 box with a slight -2 degree tilt.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(959, 581, 36, 147), MathHelper.ToRadians(-2f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The rectangle spans x 928 to 1012, tilted -60 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(928, 687, 84, 43), MathHelper.ToRadians(-60f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(929, 735, 74, 108), MathHelper.ToRadians(2f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(872, 851, 82, 44), MathHelper.ToRadians(-35f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(852, 898, 59, 34), MathHelper.ToRadians(-37f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 91 by 177 box tilted -40 degrees, about -0.698 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(898, 909, 91, 177), MathHelper.ToRadians(-40f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(936, 1056, 77, 101), MathHelper.ToRadians(6f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(836, 1170, 128, 38), MathHelper.ToRadians(-34f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Spans x 678 to 750 and y 1218 to 1254 before its -37 degree turn.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(678, 1218, 72, 36), MathHelper.ToRadians(-37f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(469, 1278, 59, 78), MathHelper.ToRadians(-4f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(331, 1176, 56, 91), MathHelper.ToRadians(-54f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(322, 1148, 43, 65), MathHelper.ToRadians(-53f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The rectangle covers y 1069 to 1172, tilted -18 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(275, 1069, 56, 103), MathHelper.ToRadians(-18f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                   new BoxCollider(new Rectangle(289, 993, 44, 88), MathHelper.ToRadians(25f)),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                // A 55 by 162 box, covering y 807 to 969, tilted 26 degrees.
                AddAdvancedCollider(
                   new BoxCollider(new Rectangle(328, 807, 55, 162), MathHelper.ToRadians(26f)),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(323, 641, 40, 100), MathHelper.ToRadians(-55f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(321, 498, 24, 78), MathHelper.ToRadians(22f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(320, 493, 62, 29), MathHelper.ToRadians(-48f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // The rectangle is 153 by 33, tilted -65 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(322, 402, 153, 33), MathHelper.ToRadians(-65f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 8 shell at (1186, 532) begins the second sphere run.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1186, 532), 8),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(930, 842), 18),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 33 shell at (876, 937).
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(876, 937), 33),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(919, 1018), 24),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(938, 1138), 19),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(740, 1190), 16),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(478, 1277), 15),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 57 shell, the second largest in this branch after the radius 72 one.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(373, 774), 57),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(334, 665), 18),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // These unrotated and rotated boxes cluster around x 1547 to 1841 and y 258 to
                // 392.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1719, 295, 61, 36)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1800, 329, 41, 16)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1692, 354, 93, 38)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Tilted -23 degrees, about -0.401 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1768, 345, 75, 37), MathHelper.ToRadians(-23f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Tilted +23 degrees, the same angle as the previous box with the opposite sign.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1654, 354, 50, 29), MathHelper.ToRadians(+23f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1547, 313, 109, 25), MathHelper.ToRadians(+21f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // -01f is -1 degree, about -0.0175 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1626, 258, 72, 26), MathHelper.ToRadians(-01f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1585, 264, 46, 21), MathHelper.ToRadians(-13f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(1549, 278, 43, 21), MathHelper.ToRadians(-28f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 30 shell at (1788, 323), in the same cluster as the boxes above.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1788, 323), 30),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1694, 293), 36),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // This shell repeats the one before it with the same center, radius and flags.
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1694, 293), 36),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 19 shell at (1838, 348).
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1838, 348), 19),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1649, 343), 34),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 18 shell at (1559, 305).
                AddAdvancedCollider(
                    SphereCollider.CreateShell(new Vector2(1559, 305), 18),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Two 14 by 68 boxes at the same y, 49 px apart on x; both pass false in the third
                // argument.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(677, 440, 14, 68)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(726, 440, 14, 68)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    false, true, null);

                // The third argument is true again from here to the end of the collider region.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(436, 430, 42, 69)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(554, 394, 67, 44)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(650, 417, 31, 76)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 77 by 29 box, covering x 669 to 746, across the two upright 14 px boxes at x
                // 677 and 726.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(669, 424, 77, 29)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(873, 372, 28, 62)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(924, 356, 56, 25)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // Tilted -44 degrees, about -0.768 radians.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(413, 468, 53, 24), MathHelper.ToRadians(-44f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(452, 388, 101, 27), MathHelper.ToRadians(-17f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(408, 515, 35, 28), MathHelper.ToRadians(+37f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(431, 531, 32, 23), MathHelper.ToRadians(9f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(450, 521, 52, 22), MathHelper.ToRadians(-35f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A -80 degree turn, about -1.396 radians, the steepest negative angle in this
                // branch.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(473, 491, 48, 20), MathHelper.ToRadians(-80f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(489, 481, 38, 21), MathHelper.ToRadians(-25f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(494, 440, 66, 33), MathHelper.ToRadians(-68f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(531, 413, 76, 27), MathHelper.ToRadians(-28f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(593, 427, 75, 35), MathHelper.ToRadians(50f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 139 by 24 box, covering x 731 to 870, tilted -11 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(731, 458, 139, 24), MathHelper.ToRadians(-11f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(846, 418, 48, 40), MathHelper.ToRadians(-50f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A 70 by 131 box, covering y 332 to 463, tilted -23 degrees.
                AddAdvancedCollider(
                    new BoxCollider(new Rectangle(963, 332, 70, 131), MathHelper.ToRadians(-23f)),
                    Utility.CreateIntMask(new int[] { 1 }),
                    true, true, null);

                // A radius 29 shell at (423, 508), the first of the last sphere run.
                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(423, 508), 29),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(465, 429), 29),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(654, 472), 17),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                // From here the shells have radii of only 5 or 6 px.
                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(496, 1165), 6),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(837, 1144), 6),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(865, 1137), 5),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(682, 745), 5),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(929, 645), 5),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(900, 652), 6),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(585, 615), 6),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(904, 462), 6),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(1297, 494), 6),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(1272, 629), 5),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(1599, 345), 5),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(1766, 613), 6),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(1793, 604), 5),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(1956, 481), 5),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                // The last shell of the region, radius 5 at (2079, 239).
                AddAdvancedCollider(
                   SphereCollider.CreateShell(new Vector2(2079, 239), 5),
                   Utility.CreateIntMask(new int[] { 1 }),
                   true, true, null);

                #endregion

                #region level objects

                // Placed at (1691, 332), near the radius 36 shells at (1694, 293).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Effects_WaterDetail02,
                new Vector2(1691, 332), true,
                0, 1));

                // A second WaterDetail02 at (643, 432).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Effects_WaterDetail02,
                new Vector2(643, 432), true,
                0, 1));

                // Uses the 03 variant at (796, 418).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Effects_WaterDetail03,
                new Vector2(796, 418), true,
                0, 1));

                // A single sign at (1679, 483).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_Sign,
                new Vector2(1679, 483), true,
                0, 1));

                // Placed at (923, 566), near the box at (921, 560) added earlier.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_PillarMountain_TopMid_BridgeRope,
                new Vector2(923, 566), true,
                0, 1));

                // The left pond at (395, 400), with its first edge piece at (384, 387) added
                // below.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPond,
                new Vector2(395, 400), true,
                0, 1));

                // The right pond at (1550, 276), with its edge piece at (1719, 280) added below.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_RightPond,
                new Vector2(1550, 276), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPondEdge01,
                new Vector2(384, 387), true,
                0, 1));

                // This LeftPondEdge02 piece sits at (873, 375), far to the right of the
                // LeftPondEdge01 piece at x 384.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPondEdge02,
                new Vector2(873, 375), true,
                0, 1));

                // The right pond's edge at (1719, 280).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_RightPondEdge,
                new Vector2(1719, 280), true,
                0, 1));

                // This loop stacks twelve waterfall segments 21 px apart, from y 157 to 157 +
                // 21·11 = 388. They sit just above the waterfall end at y 404. These segments use
                // -1000 in the slot where the other objects use 0.
                for (int i = 0; i < 12; i++)
                {
                    // For i = 0 the segment is at (685, 157) and for i = 11 at (685, 388); each
                    // pass adds exactly one object.
                    lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                    LevelBlueprint.StaticObject._Effects_WaterFallMid,
                    new Vector2(685, 157 + 21 * i), true,
                    -1000, 1));
                }

                // Placed at x 684, 1 px left of the segments above.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Effects_WaterFallEnd,
                new Vector2(684, 404), true,
                0, 1));

                // The rings sit at (676, 411), 7 px below the waterfall end.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Effects_WaterFallEndRings,
                new Vector2(676, 411), true,
                0, 1));

                // Sixteen birch trees follow, in variants 01, 02 and 03, each added once to the
                // static list.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01,
                new Vector2(2108, 212), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02,
                new Vector2(2052, 358), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02,
                new Vector2(1751, 217), true,
                0, 1));

                // A Birch03 variant at (1577, 178).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch03,
                new Vector2(1577, 178), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02,
                new Vector2(1554, 253), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch03,
                new Vector2(1536, 341), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01,
                new Vector2(1497, 212), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02,
                new Vector2(1430, 216), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02,
                new Vector2(1413, 256), true,
                0, 1));

                // A Birch01 at (1249, 383).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01,
                new Vector2(1249, 383), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch03,
                new Vector2(586, 469), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch03,
                new Vector2(362, 571), true,
                0, 1));

                // A Birch01 lower in the level at (376, 958).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01,
                new Vector2(376, 958), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02,
                new Vector2(893, 1041), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch03,
                new Vector2(928, 1078), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01,
                new Vector2(901, 1119), true,
                0, 1));

                // Nine birch stumps follow, all with the same object type and flags.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(1889, 263), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(1752, 421), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(1703, 575), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(1320, 632), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(1247, 579), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(904, 629), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(414, 587), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(599, 732), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                new Vector2(532, 838), true,
                0, 1));

                // Sixteen big stones follow, in variants 04 down to 01.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone04,
                new Vector2(1345, 526), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone04,
                new Vector2(735, 704), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone04,
                new Vector2(795, 1097), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone03,
                new Vector2(1553, 610), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone03,
                new Vector2(1409, 370), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone03,
                new Vector2(674, 1024), true,
                0, 1));

                // The first of six BigStone02 entries.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone02,
                new Vector2(555, 1159), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone02,
                new Vector2(448, 905), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone02,
                new Vector2(434, 711), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone02,
                new Vector2(1264, 545), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone02,
                new Vector2(1422, 536), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone02,
                new Vector2(845, 787), true,
                0, 1));

                // The first of four BigStone01 entries.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone01,
                new Vector2(1707, 443), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone01,
                new Vector2(673, 1174), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone01,
                new Vector2(414, 1044), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BigStone01,
                new Vector2(400, 644), true,
                0, 1));

                // Seven log piles follow: four FiveStapleBranch and three OneLonely.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch,
                new Vector2(598, 1081), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch,
                new Vector2(551, 493), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch,
                new Vector2(1230, 441), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch,
                new Vector2(1822, 456), true,
                0, 1));

                // Two OneLonely logs 21 px apart on x, at (1649, 578) and (1628, 579).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Logs_OneLonely,
                new Vector2(1649, 578), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Logs_OneLonely,
                new Vector2(1628, 579), true,
                0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Logs_OneLonely,
                new Vector2(1373, 241), true,
                0, 1));

                // This grid is 3 by 4 bushes spaced 25 px across and 20 px down. Each cell adds a
                // cut bush to the static list and a dynamic bush at the same point.
                for (int i = 0; i < 3; i++)
                {
                    // The inner loop walks rows: e from 0 to 3 gives y 914, 934, 954 and 974 for
                    // each column x 751, 776 or 801.
                    for (int e = 0; e < 4; e++)
                    {
                        // A static cut bush at the cell point; for example i = 2 and e = 3 give
                        // (801, 974).
                        lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Forest_BushWhacked,
                        new Vector2(751 + i * 25, 914 + e * 20), true,
                        0, 1));

                        // A dynamic bush at exactly the point of the static one just added, so
                        // each list gains 12 entries from this grid.
                        lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Dynamic_Bush,
                        new Vector2(751 + i * 25, 914 + e * 20), true,
                        0, 1));
                    }
                }

                // This grid is 2 by 3 bushes on a 23 by 22 px step, starting at (487, 981).
                for (int i = 0; i < 2; i++)
                {
                    // e runs from 0 to 2, giving y 981, 1003 and 1025, while i gives x 487 or 510.
                    for (int e = 0; e < 3; e++)
                    {
                        // The static cut bush for this cell; i = 1 and e = 2 give (510, 1025).
                        lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Forest_BushWhacked,
                        new Vector2(487 + i * 23, 981 + e * 22), true,
                        0, 1));

                        // The matching dynamic bush, for 6 pairs from this grid.
                        lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Dynamic_Bush,
                        new Vector2(487 + i * 23, 981 + e * 22), true,
                        0, 1));
                    }
                }

                // This grid is 4 by 2 bushes on a 23 by 22 px step, starting at (1566, 461).
                for (int i = 0; i < 4; i++)
                {
                    // Two rows, y 461 and 483, for each of four columns at x 1566, 1589, 1612 and
                    // 1635.
                    for (int e = 0; e < 2; e++)
                    {
                        // The static cut bush; i = 3 and e = 1 give (1635, 483).
                        lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Forest_BushWhacked,
                        new Vector2(1566 + i * 23, 461 + e * 22), true,
                        0, 1));

                        // The matching dynamic bush, for 8 pairs from this grid.
                        lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Dynamic_Bush,
                        new Vector2(1566 + i * 23, 461 + e * 22), true,
                        0, 1));
                    }
                }

                // This builds two 2 by 2 patches that share their y rows. One starts at x 665 and
                // the other at x 759.
                for (int i = 0; i < 2; i++)
                {
                    // Rows y 614 and 636; each inner pass adds four objects, two for each patch.
                    for (int e = 0; e < 2; e++)
                    {
                        // The first patch uses x 665 or 688.
                        lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Forest_BushWhacked,
                        new Vector2(665 + i * 23, 614 + e * 22), true,
                        0, 1));

                        // The dynamic bush for the first patch, at the same point as the static
                        // one.
                        lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Dynamic_Bush,
                        new Vector2(665 + i * 23, 614 + e * 22), true,
                        0, 1));

                        // The second patch uses x 759 or 782, 94 px right of the first patch's
                        // columns.
                        lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Forest_BushWhacked,
                        new Vector2(759 + i * 23, 614 + e * 22), true,
                        0, 1));

                        // The dynamic bush for the second patch; the two patches together add 8
                        // pairs.
                        lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Dynamic_Bush,
                        new Vector2(759 + i * 23, 614 + e * 22), true,
                        0, 1));
                    }
                }

                // The eight bushes below are placed one at a time. Each still pairs a static cut
                // bush with a dynamic bush at the same position.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BushWhacked,
                new Vector2(832f, 758), true,
                0, 1));

                // The eight single points outline a ring from x 811 to 876 and y 758 to 812.
                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Bush,
                new Vector2(832f, 758), true,
                0, 1));

                // The second ring point at (856, 758).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BushWhacked,
                new Vector2(856, 758), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Bush,
                new Vector2(856, 758), true,
                0, 1));

                // The right side of the ring starts at (876, 774).
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BushWhacked,
                new Vector2(876, 774), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Bush,
                new Vector2(876, 774), true,
                0, 1));

                // (876, 794), 20 px below the previous point.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BushWhacked,
                new Vector2(876, 794), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Bush,
                new Vector2(876, 794), true,
                0, 1));

                // The bottom side of the ring at y 812.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BushWhacked,
                new Vector2(832, 812), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Bush,
                new Vector2(832, 812), true,
                0, 1));

                // (856, 812), completing the bottom side.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BushWhacked,
                new Vector2(856, 812), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Bush,
                new Vector2(856, 812), true,
                0, 1));

                // The left side of the ring at x 811.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BushWhacked,
                new Vector2(811, 794), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Bush,
                new Vector2(811, 794), true,
                0, 1));

                // (811, 774), the last single bush, which closes the ring.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_BushWhacked,
                new Vector2(811, 774), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Bush,
                new Vector2(811, 774), true,
                0, 1));


                // Barrels and crates go only into the dynamic list, with no static partner. Before
                // this line the dynamic list holds 42 bushes, 12 + 6 + 8 + 8 from the loops plus 8
                // singles.
                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel,
                new Vector2(555, 853), true,
                0, 1));

                // The second barrel, at (531, 865), 24 px left of the first.
                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel,
                new Vector2(531, 865), true,
                0, 1));

                // Two more barrels lie far to the right, at x 1475 and 1445.
                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel,
                new Vector2(1475, 453), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel,
                new Vector2(1445, 433), true,
                0, 1));

                // Three crates follow, which bring the dynamic list to 49 entries.
                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate,
                new Vector2(1489, 563), true,
                0, 1));

                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate,
                new Vector2(1456, 563), true,
                0, 1));

                // The third crate sits between and above the two others, at (1472, 546).
                lobpDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate,
                new Vector2(1472, 546), true,
                0, 1));

                #endregion

            }

            // BOSS: BlackFerrets 1

            else if (bossType == EnemyCodex.EnemyTypes.BlackFerrets01_DisplayOnly)
            {
                // Replaces the default music with the same track as the Vilya room.
                bpBlueprint.sDefaultMusic = "MiniBossBattle02";
                // A single background at the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone010_CollectorsHQ/insidehq", new Vector2(0f, 0f)));

                // The same list instance as the one set before the boss check, so the file
                // colliders below still reach the blueprint.
                bpBlueprint.lxInvisibleWalls = lxLevelObjectColliders;

                // A 772 by 625 room; the spawn at (388, 147) is near its top.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 772, 625);

                // The spawn x of 388 is near the middle of the 772 px width.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(388, 147);
                // No offset is passed, so the colliders line up with the background at (0, 0).
                LoadCollidersFromFile("Bkg/Zone010_CollectorsHQ/insidehq.col", lxLevelObjectColliders);

                // The railings use 16 where the other objects use 0. That value holds for all five
                // railing pieces.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._City_HQ_RailTopLeft,
                        new Vector2(175, 228), true,
                        16, 1));

                // The bottom-left rail sits 70 px left of and 75 px below the top-left rail.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                  LevelBlueprint.StaticObject._City_HQ_RailBotLeft,
                          new Vector2(105, 303), true,
                          16, 1));

                // The top-right rail shares the top-left rail's y of 228.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                  LevelBlueprint.StaticObject._City_HQ_RailTopRight,
                          new Vector2(440, 228), true,
                          16, 1));

                // The bottom-right rail shares the bottom-left rail's y of 303.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                  LevelBlueprint.StaticObject._City_HQ_RailBotRight,
                          new Vector2(597, 303), true,
                          16, 1));

                // The middle rail is the lowest of the five, at y 379.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                  LevelBlueprint.StaticObject._City_HQ_RailMid,
                          new Vector2(261, 379), true,
                          16, 1));

                // Four candle stands follow in two pairs: x 291 and 475 at y 558, and x 169 and
                // 606 at y 135.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                  LevelBlueprint.StaticObject._City_HQ_CandleStand,
                          new Vector2(291, 558), true,
                          0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                  LevelBlueprint.StaticObject._City_HQ_CandleStand,
                          new Vector2(475, 558), true,
                          0, 1));

                // The upper pair of candle stands, at y 135.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                  LevelBlueprint.StaticObject._City_HQ_CandleStand,
                          new Vector2(169, 135), true,
                          0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                  LevelBlueprint.StaticObject._City_HQ_CandleStand,
                          new Vector2(606, 135), true,
                          0, 1));

                // Four potted palms at y 471, alternating left and right variants 96 px apart.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteLeft,
                        new Vector2(172, 471), true,
                        0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteRight,
                        new Vector2(268, 471), true,
                        0, 1));

                // The second left and right pair starts at x 506.
                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                 LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteLeft,
                         new Vector2(506, 471), true,
                         0, 1));

                lobpStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                 LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteRight,
                         new Vector2(602, 471), true,
                         0, 1));

            }

            // BOSS: Mt. Bloom Poison Flower
            else if (bossType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
            {
                // The same "Challenge" track as the crystal challenge room.
                bpBlueprint.sDefaultMusic = "Challenge";
                // The background sits at the origin while the bounds start at y 270.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/FlowerChallenge", new Vector2(0f, 0f)));

                // The bounds start at y 270, so the top 270 px of the background lie outside the
                // playable area. The spawn at y 610 falls inside 270 to 667.
                bpBlueprint.recLevelBounds = new Rectangle(0, 270, 640, 397);

                // The spawn x of 319 is 1 px left of the 640 px room's centre.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(319, 610);
                // No offset is passed, so the collider positions are used as stored, like the
                // background.
                LoadCollidersFromFile("Bkg/Zone015_MountBloom/FlowerChallenge.col", lxLevelObjectColliders);
                // Placed at (0, 0) like the background, not shifted to the bounds' y of 270.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/FlowerChallenge.gsf"] = new Vector2(0f, 0f);
            }


            // BOSS: Guardian (Time Temple)
            else if (bossType == EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss)
            {
                // The same track as the PhaseMan, AutumnFae and SeasonHydra rooms.
                bpBlueprint.sDefaultMusic = "MiniBossBattle03";
                // The present-time background sits at the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone01_Present", new Vector2(0f, 0f)));
                // The bounds run from y 30 to 30 + 1808 = 1838, and the spawn at y 1745 lies near
                // their bottom.
                bpBlueprint.recLevelBounds = new Rectangle(0, 30, 809, 1808);
                // The spawn at (365, 1745) is inside the 809 px width.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(365, 1745);
                // The present colliders load without an offset, so no collider set is added for
                // the past layer at y 10000.
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_Present.col", lxLevelObjectColliders);
                // The present-time sprite file, at the same origin as the background.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_Present.gsf"] = new Vector2(0f, 0f);
                // The past sprites sit 10000 px below the present ones, matching the offset used
                // in the GiantWorm branch.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_Past.gsf"] = new Vector2(0f, 10000f);
            }

            else if (bossType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm)
            {
                // The background, bounds, sprite file and collider file in this branch all carry
                // the same (0, 10000) shift.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone02_Past", new Vector2(0f, 10000f)));
                // The bounds cover y 10000 to 11527, for a room 1527 px tall.
                bpBlueprint.recLevelBounds = new Rectangle(0, 10000, 1546, 1527);
                // The spawn is the local point shifted by the same 10000 as the bounds, background
                // and colliders, giving (972, 10559).
                bpBlueprint.av2SpawnPoint[0] = new Vector2(972, 559) + new Vector2(0, 10000);
                // The sprite file is placed at the same (0, 10000) as the background.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_Past.gsf"] = new Vector2(0f, 10000f);
                // The collider offset matches the bounds' y of 10000, so the colliders land in the
                // shifted room.
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Past.col", lxLevelObjectColliders, new Vector2(0f, 10000f));
            }

            // BOSS: Mimic
            else if (bossType == EnemyCodex.EnemyTypes.TimeTemple_MimicStage1)
            {
                // The track name "Stop" replaces the default music.
                bpBlueprint.sDefaultMusic = "Stop";
                // The list is replaced with an empty one before the three stage backgrounds are
                // added. The defaults had already created an empty list, so nothing is lost.
                bpBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
                // The stage 1 background at the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_MimicRoomPast1", new Vector2(0f, 0f)));
                // The stage 2 background, 5000 px lower.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_MimicRoomPast2", new Vector2(0f, 5000f)));
                // The stage 3 background, 10000 px lower.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_MimicRoomPast3", new Vector2(0f, 10000f)));
                // The three stages are stacked 5000 px apart on y. Each one has a collider file
                // and a partition at 0, 5000 or 10000. The sprite files exist only for stages 2
                // and 3.
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_MimicRoomStage1.col", lxLevelObjectColliders, new Vector2(0f, 0f));
                // Stage 2 colliders shifted by 5000, matching its background and partition.
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_MimicRoomStage2.col", lxLevelObjectColliders, new Vector2(0f, 5000f));
                // Stage 3 colliders shifted by 10000.
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_MimicRoomStage3.col", lxLevelObjectColliders, new Vector2(0f, 10000f));
                // The stage 2 sprite file at the same 5000 shift.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_MimicStage2.gsf"] = new Vector2(0f, 5000f);
                // The stage 3 sprite file at the same 10000 shift.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_MimicStage3.gsf"] = new Vector2(0f, 10000f);
                // Covers only stage 1, from y 0 to 360.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
                // The stage 1 partition reuses the bounds rectangle just set.
                bpBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(bpBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
                // The stage 2 partition at y 5000, the same 640 by 360 size as stage 1.
                bpBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 5000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
                // The stage 3 partition at y 10000, again 640 by 360.
                bpBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
                // The spawn and the bounds cover only stage 1, at y 0.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 290);
            }

            // BOSS: MARINO 2
            else if (bossType == EnemyCodex.EnemyTypes.MarinoV2)
            {
                // The same track as the first Marino room.
                bpBlueprint.sDefaultMusic = "MarinoBattle";

                // The room origin is used only for the bounds; the background, colliders and
                // sprite file below stay at (0, 0).
                Vector2 v2MarinoRoomOrigin = new Vector2(77, 808);
                // The bounds start at (77, 808), so the spawn at (407, 1092) is inside them.
                bpBlueprint.recLevelBounds = new Rectangle((int)v2MarinoRoomOrigin.X, (int)v2MarinoRoomOrigin.Y, 640, 360);
                // The spawn is (330, 284) relative to the room origin at (77, 808).
                bpBlueprint.av2SpawnPoint[0] = new Vector2(407, 1092);
                // The Map04 background sits at the origin, so the bounds cut out a part of it
                // starting at (77, 808).
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/Map04", new Vector2(0f, 0f)));
                // No offset is passed, so the colliders keep the background's coordinates.
                LoadCollidersFromFile("Bkg/Zone017_Desert/Map04.col", lxLevelObjectColliders);
                // The sprite file is placed at (0, 0), like the background.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/Map04.gsf"] = new Vector2(0f, 0f);
            }

            // BOSS: Solem, blocked desert room
            else if (bossType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
            {
                // Only the y of this origin is used, for the bounds top.
                Vector2 v2Origin = new Vector2(0, 722);
                // The room origin is (0, 722), so the spawn at y 989 lies inside the 360 px tall
                // bounds.
                bpBlueprint.recLevelBounds = new Rectangle(0, (int)v2Origin.Y, 640, 360);

                // The spawn x is centred at 320, and y 989 is 267 px below the origin's 722.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 989);

                // The background sits at the origin, while the bounds start at y 722.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/ruin02", new Vector2(0f, 0f)));
                // No offset, matching the unshifted background.
                LoadCollidersFromFile("Bkg/Zone017_Desert/ruin02.col", lxLevelObjectColliders);
                // The sprite file is unshifted, like the background and the colliders.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/ruin02.gsf"] = new Vector2(0f, 0f);
            }

            // BOSS: 0x4 Troll A
            else if (bossType == EnemyCodex.EnemyTypes.BossTroll)
            {
                // The room sits at x 22000; the background, spawn and colliders all use this x.
                Vector2 v2Origin = new Vector2(22000, 0);
                // The background is placed with the same (22000, 0) as the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/AlchemistDestroyed", new Vector2(22000, 0f)));
                // The bounds start at y -28, which does not match the origin's y of 0.
                bpBlueprint.recLevelBounds = new Rectangle(22000, -28, 640, 360);

                // The spawn is the local point plus the origin: (418, 216) + (22000, 0) = (22418,
                // 216).
                bpBlueprint.av2SpawnPoint[0] = new Vector2(418, 216) + v2Origin;
                // The collider offset (22000, 0) matches the background.
                LoadCollidersFromFile("Bkg/Zone005_City/Husis/alchemist_destroyed.col", lxLevelObjectColliders, new Vector2(22000f, 0f));
            }

            // BOSS: GHOST SHIP, CAPTAIN BONES
            else if (bossType == EnemyCodex.EnemyTypes.GhostShip_CaptainBones)
            {
                // No music is set in this branch, so the default boss track stays.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor01_Room02BossRoom", new Vector2(0f, 0f)));
                // A 640 by 608 room; the spawn at (184, 317) lies in its left half.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 608);
                bpBlueprint.av2SpawnPoint[0] = new Vector2(184, 317);
                // No offset, matching the background at the origin.
                LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor01_Room02BossRoom.col", lxLevelObjectColliders);
            }

            // BOSS: GHOST SHIP, EVIL EYE
            else if (bossType == EnemyCodex.EnemyTypes.GhostShip_EvilEye)
            {
                // No music is set here either, so the default stays.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_EyeRoom", new Vector2(0f, 0f)));
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
                bpBlueprint.av2SpawnPoint[0] = new Vector2(297, 297);
                // The sprite file name ends in _C, while the background and the collider file use
                // the plain Floor03_EyeRoom name.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/Floor03_EyeRoom_C.gsf"] = new Vector2(0f, 0f);
                // Loaded without an offset, like the background.
                LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_EyeRoom.col", lxLevelObjectColliders);
            }

            else if (bossType == EnemyCodex.EnemyTypes.GhostShip_Dalbedex)
            {
                // Replaces the default music for this room.
                bpBlueprint.sDefaultMusic = "DalbedexBattle";
                // A 1600 by 703 room, one of the wider rooms in this method.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 1600, 703);
                // The background is placed at the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Outside_Test", new Vector2(0f, 0f)));
                // The spawn at (729, 280) lies inside the 1600 by 703 bounds.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(729, 280);
                // No offset is passed, so the colliders share the background's coordinates.
                LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor04_Outside.col", lxLevelObjectColliders);
            }

            // BOSS: LIVING PUZZLE BLOCK
            else if (bossType == EnemyCodex.EnemyTypes.LivingPuzzleBlock)
            {
                // The same track as the Frostling room.
                bpBlueprint.sDefaultMusic = "WinterTheme";
                // A single background at the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Isgrotta_BlockFight", new Vector2(0f, 0f)));
                // One 640 by 360 screen.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
                // The file name uses a lower-case "f" in Blockfight, while the background uses
                // BlockFight; both are passed as written.
                LoadCollidersFromFile("Bkg/Zone013_Winterland/Isgrotta_Blockfight.col", lxLevelObjectColliders);
                // The spawn at (317, 312) is near the bottom centre of the screen.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(317, 312);
            }

            // BOSS: GHOST SHIP, FRIDGE
            else if (bossType == EnemyCodex.EnemyTypes.GhostShip_Fridge)
            {
                // Replaces the default music with the "GhostShip" track.
                bpBlueprint.sDefaultMusic = "GhostShip";
                // A single kitchen background at the origin.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor02_Room02Kitchen", new Vector2(0f, 0f)));
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
                // The spawn at (324, 295) lies inside the 640 by 360 screen.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(324, 295);
                // No offset is passed, matching the background.
                LoadCollidersFromFile("Bkg/Zone018_GhostShip/kitchen.col", lxLevelObjectColliders);
            }

            // BOSS: MOTHER PLANT
            else if (bossType == EnemyCodex.EnemyTypes.Boss_MotherPlant)
            {
                // No music is set here, so the default boss track stays.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone012_EvergrindWest/Ladan", new Vector2(0f, 0f)));
                // A 640 by 434 room, 74 px taller than one screen.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 434);
                // The spawn is centred on x at 320.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 348);
                // No offset, matching the background at the origin.
                LoadCollidersFromFile("Bkg/Zone012_EvergrindWest/Ladan.col", lxLevelObjectColliders);
            }

            // BOSS: FROSTLING
            else if (bossType == EnemyCodex.EnemyTypes.FrostlingBoss)
            {
                // The same "WinterTheme" track as the LivingPuzzleBlock room.
                bpBlueprint.sDefaultMusic = "WinterTheme";
                // A parallax background with a 0.4 scroll factor, the same factor as the first
                // QueenBee layer.
                bpBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/parallax", new Vector2(0f, 0f), new Vector2(0.4f, 0.4f)));
                // The sprite file shares the Winter02 name with the collider file loaded below.
                bpBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone013_Winterland/Winter02.gsf"] = Vector2.Zero;
                // A 1825 by 1078 room; the spawn at (1365, 385) lies in its upper right part.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 1825, 1078);
                // No offset is passed, so the colliders line up with the sprite file at the
                // origin.
                LoadCollidersFromFile("Bkg/Zone013_Winterland/Winter02.col", lxLevelObjectColliders);
                // The spawn at (1365, 385) is inside the 1825 by 1078 bounds.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(1365, 385);
                // Only slot 0 changes to layer 3. The other five slots stay at 1.
                bpBlueprint.aiSpawnColliderLayer[0] = 3;
            }
            // BOSS: BISHOP OF DESPAIR
            else if (bossType == EnemyCodex.EnemyTypes.Boss_Bishop)
            {
                // Replaces the default with "BishopBattle".
                bpBlueprint.sDefaultMusic = "BishopBattle";
                // No background sprite is added in this branch; only music, bounds, spawn and
                // colliders are set.
                bpBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
                // The spawn at (320, 236) is centred on x.
                bpBlueprint.av2SpawnPoint[0] = new Vector2(320, 236);
                // The collider file comes from the BishopPlane folder and loads without an offset.
                LoadCollidersFromFile("Bkg/Zone019_Endgame/BishopPlane/bishopbattle.col", lxLevelObjectColliders);
            }

            #region Cleanup and convert

            // Finally: Copy the height offsets into the blueprint data structure
            int[] aiDefaultHeights = new int[] {0, 60, 120};
            // These three integers are the layer heights. The float copy below mirrors them one to
            // one, so 0, 60 and 120 become 0f, 60f and 120f.
            bpBlueprint.aiLayerDefaultHeight = aiDefaultHeights;

            // The float array is built with the same length as the int array, so adding a fourth
            // height adds a fourth float layer without changing the loop.
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];
            // If the "ArenaEncounter" lookup threw earlier, this loop is never reached and
            // afCurrentHeightLayers stays null from the reset at the top. With three entries the
            // loop runs for i = 0, 1 and 2.
            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                // Each int converts to float implicitly, so 60 becomes 60f with no loss for values
                // this small.
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // Store away the precomputed heights for this memory room encounter
            afCurrentHeightLayers = afDefaultHeights;
            #endregion

            // add the actual level objects
            bpBlueprint.lxStaticLevelObjects = lobpStaticObjects;
            // Both object lists are handed over directly as the same list instances, not copies.
            bpBlueprint.lxDynamicLevelObjects = lobpDynamicObjects;

            // The returned blueprint shares its collider list with lxCurrentSC, which still points
            // at that list after return, so AddAdvancedCollider calls made before another loader
            // reassigns the field would add to this blueprint's walls.
            return bpBlueprint;
        }
    }
}
