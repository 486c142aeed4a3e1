/*
 * Builds level blueprints for two Halloween forest zones: an outdoor forest zone and a small
 * cellar zone. Each builder resets the loader's shared static fields and creates fresh object and
 * collider lists. It points lxCurrentSC at the collider list, fills in zone identity, art, music,
 * bounds and spawn data, loads colliders from .col files into that list, and returns the filled
 * blueprint. The forest builder also reads the session's active flags to decide whether an eastern
 * exit exists and which background tint to use. It also holds a separate interior area placed at x
 * 5000, outside its main bounds, linked to the outdoor map by a pair of phasing fields.
 */
using LevelLoading;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Builds the outdoor forest zone. The result depends on game state at the moment of the
        /// call: AltarCursedBossDefeated is read from the session's active flags twice, once for
        /// the east exit and once for the tint. The blueprint therefore reflects the flags as they
        /// stand when it is built, and a flag change made later is not seen by a blueprint built
        /// before it.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_HalloweenForest02()
		{
			// These shared static fields are reset before anything else, so no value set by a
			// previously built zone remains in them while this zone is built.
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;
            SoG.LevelBlueprint levelbpRet = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lStaticLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lDynamicLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lInvWalls = new List<SoG.Collider>();
			// lxCurrentSC and lxInvisibleWalls, assigned below, refer to this same list object, so
			// colliders added through either reference are seen through both.
			lxCurrentSC = lInvWalls;
            levelbpRet.enZone = SoG.Level.ZoneEnum.HalloweenForestEast;
            levelbpRet.sDialogueFiles = "Halloween";
            levelbpRet.enRegion = SoG.Level.WorldRegion.HalloweenForest;
            levelbpRet.sMenuBackground = "bg05_halloween";
			levelbpRet.sDefaultMusic = "HalloweenForest";
			levelbpRet.sZoneName = "Bkg/Zone008_HalloForest/zonetitle_pumpkin";
			levelbpRet.sZoneNameTranslationHandle = "zt_pw";
			levelbpRet.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            // The first sprite is the outdoor map at the origin. The second sits at x 5000, far
            // right of the 2045-wide bounds, and stays aligned with the collider offset, the
            // second partition rectangle and the phasing-field coordinates that use the same 5000
            // offset. Moving the interior means changing all of them together.
            levelbpRet.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone008_HalloForest/Map02", new Vector2(0f, 0f)));
            levelbpRet.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone008_HalloForest/tricktreathouse", new Vector2(5000f, 0f)));
            levelbpRet.lxInvisibleWalls = lInvWalls;
            
            // 0x7fd by 0x4f8 is 2045 by 1272. The west exit starts at x 0, and the east exit below
            // spans x 2038 to 2045, ending exactly on the right edge.
            levelbpRet.recLevelBounds = new Rectangle(0, 0, 0x7fd, 0x4f8);
            // West exit trigger: x 0 to 7, y 482 to 612. Spawn point 0 at (24, 545) lies just east
            // of it, within that y range.
            levelbpRet.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(0, 482, 7, 130), new Rectangle(0, 482, 14, 130), SoG.Level.ZoneEnum.HalloweenForestWest, 1));
            // The exit to FlyingTempleEntrance exists only once AltarCursedBossDefeated is active.
            // Before that, the zone has just the west exit.
            if (SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.AltarCursedBossDefeated))
			{
				// This rectangle covers y 863 to 975, and spawn point 1 at (2026, 924) sits just
				// left of it, inside that range.
				levelbpRet.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(2038, 863, 7, 112), new Rectangle(2031, 863, 14, 112), SoG.Level.ZoneEnum.FlyingTempleEntrance, 0));
			}
            // XNA's Color times a float scales all four channels, alpha included: (7, 18, 53, 255)
            // * 0.4 gives roughly (3, 7, 21, 102).
            Color clrBackgroundTintSpookyForest = new Color(7, 0x12, 0x35)*0.4f;	//New region-specific background tint
			// This is the same flag test as the exit above, negated, so the exit and the tint
			// always agree. Before the boss flag is set, the tint becomes (6, 14, 32, 255) * 0.6,
			// roughly (4, 8, 19, 153): darker colour channels with a higher alpha.
			if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.AltarCursedBossDefeated))
			{
				clrBackgroundTintSpookyForest = new Color(0x06, 0x0e, 0x20)*0.6f;	//New region-specific background tint
			}
            // The first partition covers the whole outdoor bounds and carries the flag-dependent
            // tint. The second covers the 640 by 360 interior at x 5000, passes true as its second
            // argument, and uses a transparent tint instead of the forest tint.
            levelbpRet.lxLevelPartitions.Add(new SoG.Level.LevelPartition(levelbpRet.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, clrBackgroundTintSpookyForest));
			levelbpRet.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(5000, 0, 640, 360), true, SoG.Level.LevelPartition.ReverbSetting.Normal, Color.Transparent)); //Ghosthouse 
			// The 25 by 5 trigger at (1807, 198) targets (5000 + 324, 282) = (5324, 282) inside
			// the interior. That point is just above the return field's rectangle, which spans y
			// 287 to 293, rather than inside it.
			levelbpRet.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(1807, 198, 25, 5), new Vector2(5000f, 0f) + new Vector2(324f, 282f), 1)); //Cellar
			// The return field targets (1820, 210). That point lies inside the first field's x
			// range of 1807 to 1832 and just below its rectangle, which spans y 198 to 203.
			levelbpRet.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(5300, 287, 49, 6), new Vector2(1820f, 210f), 1)); //Grave entrance
            // Spawn 0 sits beside the west exit and spawn 1 beside the east exit, matching the two
            // zoning fields above.
            levelbpRet.av2SpawnPoint = new Vector2[2];
            levelbpRet.av2SpawnPoint[0] = new Vector2(24f, 545f);
            levelbpRet.av2SpawnPoint[1] = new Vector2(2026f, 924f);
            // All four entries are set to layer 1.
            levelbpRet.aiSpawnColliderLayer = new int[4];
            levelbpRet.aiSpawnColliderLayer[0] = 1;
            levelbpRet.aiSpawnColliderLayer[1] = 1;
            levelbpRet.aiSpawnColliderLayer[2] = 1;
            levelbpRet.aiSpawnColliderLayer[3] = 1;
            // A single entry, left at the int default of zero.
            levelbpRet.aiLayerDefaultHeight = new int[1];
			// The outdoor colliders load at the origin. The interior's colliders load at offset
			// (5000, 0), the same offset as its sprite. Both files append to lInvWalls.
			LoadCollidersFromFile("Bkg/Zone008_HalloForest/Map02.col", lInvWalls, Vector2.Zero, 0);
			LoadCollidersFromFile("Bkg/Zone008_HalloForest/tricktreathouse.col", lInvWalls, new Vector2(5000f, 0f), 0);
            #region StaticLevelObjects
            // Static objects come in this order: unique set pieces, then bushes, ghost trees and
            // lanterns. Every object here passes true and a last argument of 1, and only the
            // lanterns pass a nonzero fourth argument.
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Halloween_Map02Tree, new Vector2(0f, 0f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Halloween_GiantLog, new Vector2(1614, 817f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Halloween_ShrineFenceBot, new Vector2(771f, 1141f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Halloween_ShrineGravesTop, new Vector2(759f, 1006f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Halloween_ShrineGravesBot, new Vector2(759f, 1072f), true, 0f, 1));
            #endregion
            #region BigBushes
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(380f, 427f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(897f, 504f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1166f, 482f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1160f, 629f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1798, 892f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1107f, 103f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1411f, 256f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1741, 194f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1898, 197f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1915, 226f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(347, 818f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(312, 927f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(424, 1088f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(550, 1214f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(602, 1236f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(610, 1125f), true, 0f, 1));
            #endregion
            #region GhostTrees
            // Ghost trees use three variants (01, 05 and 02), and the lanterns below cluster
            // around these trees.
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_GhostTree01, new Vector2(487f, 356f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_GhostTree01, new Vector2(1633, 626f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_GhostTree01, new Vector2(389, 790f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_GhostTree05, new Vector2(510, 825f), true, 0f, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_GhostTree02, new Vector2(880, 1158f), true, 0f, 1));
            #endregion
            #region Lanterns
            // Lanterns are the only objects given a nonzero fourth argument, ranging from 10 to
            // 32. The first four lie within about 35 units of the ghost tree at (487, 356), and
            // the others group near the trees at (389, 790), (510, 825), (880, 1158) and (1633,
            // 626). The last lantern, at (547, 161), stands alone.
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(503, 342), true, 14, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(504, 328), true, 30, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(463, 356), true, 10, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(478, 341), true, 20, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(401, 768), true, 23, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(391, 780), true, 15, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(372, 761), true, 32, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(493, 808), true, 18, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(890, 1139f), true, 19, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(864, 1140f), true, 19, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(1616, 597), true, 30, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(1570, 548), true, 16, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(1638, 668), true, 16, 1));
            lStaticLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Halloween_Lantern, new Vector2(547, 161), true, 18, 1));
            #endregion
            #region DynamicLevelObjects
            // Pumpkins use StaticObject values with a _Dynamic_ prefix and go into
            // lDynamicLevelObjects, which becomes lxDynamicLevelObjects at the end. There are nine
            // of type A, seven of B and seven of C.
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(87f, 501), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(684, 86), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(414, 503), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(360, 836), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(872, 963), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(1139, 414), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(1640, 423), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(1958, 880), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(1842, 901), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(176, 459), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(502, 863), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(836, 962), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(1892, 888), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(987, 220), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(1866, 215), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(1154, 421), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(426, 388), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(713, 961), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(860, 1169), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(1833, 888), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(1734, 217), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(560, 195), true, 0f, 1));
            lDynamicLevelObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(1137, 425), true, 0f, 1));
            #endregion
            #region LotsOfBushes
            // Each helper call receives both object lists, so whatever it appends reaches the
            // blueprint through the assignments at the end. These calls pass explicit positions:
            // three per cluster, and four in the last one.
            AddLotsOfBushes_Orange(1, lStaticLevelObjects, lDynamicLevelObjects, new Vector2[]
            {
                new Vector2(532f, 413f),
                new Vector2(558f, 398f),
                new Vector2(584f, 386f)
            });
            AddLotsOfBushes_Orange(1, lStaticLevelObjects, lDynamicLevelObjects, new Vector2[]
            {
                new Vector2(1702f, 845f),
                new Vector2(1723f, 865f),
                new Vector2(1754f, 873f)
            });
            AddLotsOfBushes_Orange(1, lStaticLevelObjects, lDynamicLevelObjects, new Vector2[]
            {
                new Vector2(848f, 1235f),
                new Vector2(871f, 1220f),
                new Vector2(890f, 1200f)
            });
            AddLotsOfBushes_Orange(1, lStaticLevelObjects, lDynamicLevelObjects, new Vector2[]
            {
                new Vector2(335f, 981f),
                new Vector2(339f, 1007f),
                new Vector2(351f, 1031f),
                new Vector2(371f, 1054f)
            });
            // The row helpers take an origin, two counts and the same leading 1 that the cluster
            // helpers receive. The first count is 3 or 2, and the second count is 2 in every call.
            AddBushRows_Orange(new Vector2(586f, 209f), 3, 2, 1, lStaticLevelObjects, lDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(708f, 306f), 2, 2, 1, lStaticLevelObjects, lDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(910f, 331f), 2, 2, 1, lStaticLevelObjects, lDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(975f, 277f), 2, 2, 1, lStaticLevelObjects, lDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(775f, 188f), 3, 2, 1, lStaticLevelObjects, lDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(1062f, 619f), 3, 2, 1, lStaticLevelObjects, lDynamicLevelObjects);
            #endregion
            // The lists are stored by reference, so everything the helpers appended is already in
            // them. The invisible-wall list was stored earlier in the same way.
            levelbpRet.lxStaticLevelObjects = lStaticLevelObjects;
            levelbpRet.lxDynamicLevelObjects = lDynamicLevelObjects;
            return levelbpRet;
		}
        /// <summary>
        /// Builds the cellar interior as its own zone with bounds of 0x280 by 0x168, or 640 by 360.
        /// That is the same size as the interior area at x 5000 in the forest builder, but here the
        /// sprite and colliders sit at the origin. This builder sets no zoning fields, partitions,
        /// phasing fields, zone title or spawn-layer data, and its object lists stay empty.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_HalloweenForestGhostCellar01()
		{
			// This is the same reset as in the forest builder. It is repeated because these static
			// fields are shared by every builder in the class.
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;
			SoG.LevelBlueprint levelbpRet = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lStaticLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lDynamicLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
			List<SoG.Collider> lInvWalls = new List<SoG.Collider>();
			// As in the forest builder, lxCurrentSC and lxInvisibleWalls end up sharing this one
			// list.
			lxCurrentSC = lInvWalls;
			levelbpRet.enZone = SoG.Level.ZoneEnum.HalloweenForestCellar01;
			levelbpRet.sDialogueFiles = "Halloween";
			levelbpRet.enRegion = SoG.Level.WorldRegion.HalloweenForest;
			levelbpRet.sMenuBackground = "bg05_halloween";
			levelbpRet.sDefaultMusic = "HalloweenForest";
			levelbpRet.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
			levelbpRet.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone008_HalloForest/Map02_Ghosthouse", new Vector2(0f, 0f)));
			levelbpRet.lxInvisibleWalls = lInvWalls;
			levelbpRet.recLevelBounds = new Rectangle(0, 0, 0x280, 0x168);
			levelbpRet.av2SpawnPoint = new Vector2[1];
			// This is the only spawn point, index 0, at (420, 166), well inside the 640 by 360
			// bounds.
			levelbpRet.av2SpawnPoint[0] = new Vector2(420f, 166f);
			// The colliders load at offset zero into lInvWalls, so they line up with the sprite
			// drawn at the origin.
			LoadCollidersFromFile("Bkg/Zone008_HalloForest/Map02_Ghosthouse.col", lInvWalls, Vector2.Zero, 0);
			// Both lists are still empty here. The blueprint nevertheless receives list objects
			// rather than null.
			levelbpRet.lxStaticLevelObjects = lStaticLevelObjects;
			levelbpRet.lxDynamicLevelObjects = lDynamicLevelObjects;
			return levelbpRet;
		}
    }
}
