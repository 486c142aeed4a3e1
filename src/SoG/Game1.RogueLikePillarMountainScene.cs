/*
 * Builds one of four hand-made layouts for a roguelike Pillar Mountains room, as part of the Game1
 * class. A single method chooses the layout from iVariant and sets the room's spawn area. It draws
 * the pillar, and for each neighbour the current room has it adds an exit zoning field with a
 * matching stairs or bridge graphic. It then fills three lists of candidate spots for trees, rocks
 * and bushes, and a random pass over each list decides which spots get scenery. All of those
 * choices, and the horizontal flips, draw from RogueLikeMode.randLevelLoadStuff, so the result
 * depends on that generator's state when the method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Windows.Forms;



namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        
        
        /// <summary>
        /// Expects xGameSessionData.xRogueLikeSession to hold a current room and
        /// xLevelMaster.xCurrentLevel to be loaded, because both are used without null checks. The
        /// steps run in a fixed order: the bagman, then the layout and its exits, then the scenery
        /// passes. Because of that order, every random scenery draw happens after all exits are
        /// decided. Nothing here clears zoning fields or render components added earlier.
        /// </summary>
        public void _RogueLike_SetupPillarMountainScene(int iVariant)
        {
            // The bagman is created and registered before the switch, so it is added for every
            // iVariant, including values that match no case.
            Bagmen.OpenGatesAtEnemyClear bagman = new Bagmen.OpenGatesAtEnemyClear();
            this._EntityMaster_AddBagman(bagman, 0);
            // Each list collects hand-placed candidate positions for one kind of scenery. The
            // switch fills them, and the passes after it pick which entries are actually used. For
            // an iVariant that matches no case they stay empty.
            List<Vector2> trees = new List<Vector2>();
            List<Vector2> rocks = new List<Vector2>();
            List<Vector2> bushes = new List<Vector2>();

            // current is the same room object that the exit checks below reach through
            // xGameSessionData.xRogueLikeSession.xCurrentRoom. Here it is used only to store the
            // spawn rectangle.
            RogueLikeMode.Room current = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            RogueLikeMode.Floor currentFloor = xGameSessionData.xRogueLikeSession.xCurrentFloor;

            // Each case sets the spawn rectangle, draws the pillar, adds exits for the neighbours
            // that exist and fills the three lists. There is no default, so any other value goes
            // straight to the scenery passes with empty lists and places nothing.
            switch (iVariant)
            {
                case 0:
                    {
                        // The spawn area runs from x 193 to 472 (193 plus width 279) and from y
                        // 118 to 210 (118 plus height 92).
                        current.recSpawnRectangle = new Rectangle(193, 118, 279, 92);
                        // The pillar texture comes from the region content manager and is placed
                        // with its transform at (63, 49). The exit rectangles and scenery spots
                        // below use the same room coordinates.
                        StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/pillar01"), new TransformComponent(new Vector2(63, 49)));
                        // Every render component in this method has v2Offset set to zero right
                        // after it is built. A new piece should do the same, so that its transform
                        // position matches the coordinates used here.
                        rcRender.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(rcRender);

                        // The north-neighbour check comes first. A boss room that also has a north
                        // neighbour therefore gets an ordinary north exit, not the transfer exit.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // The north exit strip covers x 288 to 358 and y 35 to 51. The
                            // up-stairs graphic is registered with RegisterBackground, while the
                            // pillar, bridges and down-stairs use RegisterBelowSorted.
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(288, 35, 70, 16), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsup"), new TransformComponent(new Vector2(150, 0)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBackground(rcRender);
                        }
                        else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
                        {
                            // With no north neighbour, a boss room reuses the same rectangle and
                            // stairs graphic but tags the field RogueLike_Transfer. Rooms that
                            // have no north neighbour and are not boss rooms get neither a north
                            // field nor the up-stairs.
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(288, 35, 70, 16), Level.ZoneEnum.RogueLike_Transfer, 0));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsup"), new TransformComponent(new Vector2(150, 0)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBackground(rcRender);
                        }

                        // An east exit is a narrow vertical strip, here x 569 to 586 and y 142 to
                        // 204. It is paired with the sidebridge graphic at (548, 102).
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(569, 142, 17, 62), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/sidebridge"), new TransformComponent(new Vector2(548, 102)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        // The south zoning field depends only on a south neighbour existing.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(282, 285, 68, 16), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }

                        // The down-stairs graphic is drawn when there is a south neighbour or the
                        // room is the starting room. A starting room without a south neighbour
                        // therefore shows stairs with no zoning field on them.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.StartingRoom)
                        {
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsdown"), new TransformComponent(new Vector2(278, 268)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }


                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(59, 167, 17, 65), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                            // The west bridge reuses the sidebridge texture at a negative x, so
                            // its position lies left of x 0, beyond the west strip at x 59 to 76.
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/sidebridge"), new TransformComponent(new Vector2(-185, 154)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        // Twelve tree spots. Order matters, because the pass below walks the list
                        // by index offsets, so inserting or reordering entries changes which spots
                        // a given random sequence picks.
                        trees.Add(new Vector2(114, 157));
                        trees.Add(new Vector2(137, 132));
                        trees.Add(new Vector2(155, 108));
                        trees.Add(new Vector2(188, 93));
                        trees.Add(new Vector2(225, 84));
                        trees.Add(new Vector2(262, 72));
                        trees.Add(new Vector2(376, 61));
                        trees.Add(new Vector2(415, 69));
                        trees.Add(new Vector2(453, 79));
                        trees.Add(new Vector2(491, 88));
                        trees.Add(new Vector2(519, 104));
                        trees.Add(new Vector2(534, 127));

                        // Four rock spots. With four entries the rock pass places between one and
                        // three rocks.
                        rocks.Add(new Vector2(121, 231));
                        rocks.Add(new Vector2(192, 261));
                        rocks.Add(new Vector2(417, 248));
                        rocks.Add(new Vector2(489, 224));

                        // Bush spots go to _RogueLike_PillarMountainAddGroundDeco rather than
                        // being loaded as level items. With the 36 entries listed here, the bush
                        // pass places between 11 and 33 of them.
                        bushes.Add(new Vector2(127, 183));
                        bushes.Add(new Vector2(162, 157));
                        bushes.Add(new Vector2(160, 204));
                        bushes.Add(new Vector2(189, 123));
                        bushes.Add(new Vector2(214, 147));
                        bushes.Add(new Vector2(208, 180));
                        bushes.Add(new Vector2(218, 229));
                        bushes.Add(new Vector2(251, 119));
                        bushes.Add(new Vector2(245, 155));
                        bushes.Add(new Vector2(277, 144));
                        bushes.Add(new Vector2(258, 207));
                        bushes.Add(new Vector2(261, 252));
                        bushes.Add(new Vector2(277, 144));
                        bushes.Add(new Vector2(289, 177));
                        bushes.Add(new Vector2(298, 222));
                        bushes.Add(new Vector2(306, 95));
                        bushes.Add(new Vector2(318, 130));
                        bushes.Add(new Vector2(331, 168));
                        bushes.Add(new Vector2(333, 202));
                        bushes.Add(new Vector2(336, 254));
                        bushes.Add(new Vector2(354, 77));
                        bushes.Add(new Vector2(354, 109));
                        bushes.Add(new Vector2(366, 139));
                        bushes.Add(new Vector2(383, 176));
                        bushes.Add(new Vector2(380, 215));
                        bushes.Add(new Vector2(404, 110));
                        bushes.Add(new Vector2(416, 142));
                        bushes.Add(new Vector2(429, 187));
                        bushes.Add(new Vector2(445, 216));
                        bushes.Add(new Vector2(447, 113));
                        bushes.Add(new Vector2(453, 147));
                        bushes.Add(new Vector2(474, 181));
                        bushes.Add(new Vector2(485, 126));
                        bushes.Add(new Vector2(504, 154));
                        bushes.Add(new Vector2(516, 189));
                        bushes.Add(new Vector2(532, 163));

                        break;
                    }
                case 1:
                    {
                        // Layout 1 spawns in x 214 to 436 and y 139 to 243.
                        current.recSpawnRectangle = new Rectangle(214, 139, 222, 104);
                        StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/pillar02"), new TransformComponent(new Vector2(137, 75)));
                        rcRender.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(rcRender);

                        // Same exit rules as layout 0 with this layout's coordinates. The north
                        // strip and the up-stairs at (211, 0) serve either the north neighbour or,
                        // in a boss room, the transfer.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(349, 61, 70, 16), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsup"), new TransformComponent(new Vector2(211, 0)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBackground(rcRender);
                        }
                        else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(349, 61, 70, 16), Level.ZoneEnum.RogueLike_Transfer, 0));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsup"), new TransformComponent(new Vector2(211, 0)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBackground(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The east strip is x 493 to 508 and y 167 to 239, with its bridge at
                            // (478, 134).
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(493, 167, 15, 72), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/sidebridge"), new TransformComponent(new Vector2(478, 134)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(277, 311, 68, 15), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        // As in layout 0, the starting room gets the down-stairs graphic even when
                        // it has no south exit.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.StartingRoom)
                        {
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsdown"), new TransformComponent(new Vector2(272, 294)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(128, 151, 16, 67), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                            // The west bridge sits at x -118, left of the west strip at x 128 to
                            // 144.
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/sidebridge"), new TransformComponent(new Vector2(-118, 139)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        // Only five tree spots, so the tree pass places between one and four
                        // trees.
                        trees.Add(new Vector2(186, 136));
                        trees.Add(new Vector2(220, 95));
                        trees.Add(new Vector2(259, 85));
                        trees.Add(new Vector2(307, 86));
                        trees.Add(new Vector2(459, 154));

                        // Five rock spots, so between one and four rocks are placed.
                        rocks.Add(new Vector2(192, 235));
                        rocks.Add(new Vector2(226, 277));
                        rocks.Add(new Vector2(255, 294));
                        rocks.Add(new Vector2(402, 278));
                        rocks.Add(new Vector2(448, 250));

                        // 36 bush spots, so between 11 and 33 bushes are placed.
                        bushes.Add(new Vector2(175, 163));
                        bushes.Add(new Vector2(184, 193));
                        bushes.Add(new Vector2(207, 173));
                        bushes.Add(new Vector2(227, 127));
                        bushes.Add(new Vector2(237, 156));
                        bushes.Add(new Vector2(228, 197));
                        bushes.Add(new Vector2(240, 231));
                        bushes.Add(new Vector2(270, 120));
                        bushes.Add(new Vector2(262, 151));
                        bushes.Add(new Vector2(277, 190));
                        bushes.Add(new Vector2(266, 221));
                        bushes.Add(new Vector2(274, 258));
                        bushes.Add(new Vector2(286, 292));
                        bushes.Add(new Vector2(305, 111));
                        bushes.Add(new Vector2(302, 138));
                        bushes.Add(new Vector2(304, 171));
                        bushes.Add(new Vector2(303, 219));
                        bushes.Add(new Vector2(311, 253));
                        bushes.Add(new Vector2(319, 287));
                        bushes.Add(new Vector2(345, 95));
                        bushes.Add(new Vector2(337, 121));
                        bushes.Add(new Vector2(344, 154));
                        bushes.Add(new Vector2(335, 185));
                        bushes.Add(new Vector2(342, 213));
                        bushes.Add(new Vector2(347, 250));
                        bushes.Add(new Vector2(355, 279));
                        bushes.Add(new Vector2(386, 110));
                        bushes.Add(new Vector2(379, 134));
                        bushes.Add(new Vector2(393, 172));
                        bushes.Add(new Vector2(382, 205));
                        bushes.Add(new Vector2(401, 238));
                        bushes.Add(new Vector2(427, 144));
                        bushes.Add(new Vector2(433, 173));
                        bushes.Add(new Vector2(425, 197));
                        bushes.Add(new Vector2(463, 187));
                        bushes.Add(new Vector2(453, 219));

                        break;
                    }
                case 2:
                    {
                        // Layout 2 spawns in a thin band, x 225 to 456 and y 152 to 187, only 35
                        // units tall.
                        current.recSpawnRectangle = new Rectangle(225, 152, 231, 35);
                        StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/pillar03"), new TransformComponent(new Vector2(116, 100)));
                        rcRender.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(rcRender);

                        // The north strip is x 217 to 287 and y 85 to 101, with the up-stairs at
                        // (84, 0).
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(217, 85, 70, 16), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsup"), new TransformComponent(new Vector2(84, 0)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBackground(rcRender);
                        }
                        else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(217, 85, 70, 16), Level.ZoneEnum.RogueLike_Transfer, 0));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsup"), new TransformComponent(new Vector2(84, 0)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBackground(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(520, 135, 16, 64), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/sidebridge"), new TransformComponent(new Vector2(508, 98)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(335, 260, 70, 16), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        // The down-stairs at (331, 242) sit just above the south strip at y 260 to
                        // 276.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.StartingRoom)
                        {
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsdown"), new TransformComponent(new Vector2(331, 242)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(114, 138, 16, 67), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                            rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/sidebridge"), new TransformComponent(new Vector2(-132, 127)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        // Six tree spots, so between one and five trees are placed.
                        trees.Add(new Vector2(162, 133));
                        trees.Add(new Vector2(200, 118));
                        trees.Add(new Vector2(330, 111));
                        trees.Add(new Vector2(385, 114));
                        trees.Add(new Vector2(440, 109));
                        trees.Add(new Vector2(485, 124));

                        // Three rock spots, so one or two rocks are placed. After the first pick,
                        // only a step of 1 keeps the offset below 2.
                        rocks.Add(new Vector2(177, 203));
                        rocks.Add(new Vector2(247, 234));
                        rocks.Add(new Vector2(438, 242));

                        // 47 bush spots. The pass runs while the offset is below 44, placing
                        // between 15 and 44 bushes.
                        bushes.Add(new Vector2(157, 154));
                        bushes.Add(new Vector2(164, 171));
                        bushes.Add(new Vector2(183, 159));
                        bushes.Add(new Vector2(191, 141));
                        bushes.Add(new Vector2(200, 177));
                        bushes.Add(new Vector2(231, 122));
                        bushes.Add(new Vector2(220, 149));
                        bushes.Add(new Vector2(230, 167));
                        bushes.Add(new Vector2(222, 186));
                        bushes.Add(new Vector2(228, 204));
                        bushes.Add(new Vector2(208, 215));
                        bushes.Add(new Vector2(263, 119));
                        bushes.Add(new Vector2(258, 145));
                        bushes.Add(new Vector2(269, 169));
                        bushes.Add(new Vector2(260, 191));
                        bushes.Add(new Vector2(273, 219));
                        bushes.Add(new Vector2(298, 118));
                        bushes.Add(new Vector2(294, 139));
                        bushes.Add(new Vector2(317, 158));
                        bushes.Add(new Vector2(304, 182));
                        bushes.Add(new Vector2(309, 213));
                        bushes.Add(new Vector2(306, 241));
                        bushes.Add(new Vector2(354, 115));
                        bushes.Add(new Vector2(346, 139));
                        bushes.Add(new Vector2(343, 168));
                        bushes.Add(new Vector2(353, 195));
                        bushes.Add(new Vector2(346, 222));
                        bushes.Add(new Vector2(351, 242));
                        bushes.Add(new Vector2(387, 143));
                        bushes.Add(new Vector2(381, 167));
                        bushes.Add(new Vector2(393, 195));
                        bushes.Add(new Vector2(384, 213));
                        bushes.Add(new Vector2(385, 238));
                        bushes.Add(new Vector2(414, 113));
                        bushes.Add(new Vector2(413, 138));
                        bushes.Add(new Vector2(427, 161));
                        bushes.Add(new Vector2(422, 181));
                        bushes.Add(new Vector2(430, 206));
                        bushes.Add(new Vector2(417, 217));
                        bushes.Add(new Vector2(461, 131));
                        bushes.Add(new Vector2(459, 160));
                        bushes.Add(new Vector2(476, 182));
                        bushes.Add(new Vector2(466, 204));
                        bushes.Add(new Vector2(469, 226));
                        bushes.Add(new Vector2(507, 130));
                        bushes.Add(new Vector2(495, 154));
                        bushes.Add(new Vector2(498, 182));

                        break;
                    }
                case 3:
                    {
                        // Layout 3 spawns in x 249 to 414 and y 159 to 206.
                        current.recSpawnRectangle = new Rectangle(249, 159, 165, 47);
                        // Here the pillar is drawn only when the current level's zone is
                        // RogueLike_TestMoset. In any other zone this layout still gets its spawn
                        // area, exits and scenery, but no pillar texture.
                        if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset)
                        {
                            StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/pillar04"), new TransformComponent(new Vector2(157, 110)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }
                        // The pillar's render component lives inside the if above, so each block
                        // in this case declares its own rcRender instead of reusing one.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(276, 97, 70, 16), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsup"), new TransformComponent(new Vector2(142, 0)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBackground(rcRender);
                        }
                        else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(276, 97, 70, 16), Level.ZoneEnum.RogueLike_Transfer, 0));
                            StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsup"), new TransformComponent(new Vector2(142, 0)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBackground(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(474, 156, 16, 64), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                            StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/sidebridge"), new TransformComponent(new Vector2(462, 118)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(314, 257, 70, 16), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        // The starting-room rule for the down-stairs applies here too, at (309,
                        // 248).
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.StartingRoom)
                        {
                            StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/stairsdown"), new TransformComponent(new Vector2(309, 248)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(161, 147, 16, 67), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                            // The west bridge sits at x -90, left of the west strip at x 161 to
                            // 177.
                            StaticRenderComponent rcRender = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/sidebridge"), new TransformComponent(new Vector2(-90, 137)));
                            rcRender.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(rcRender);
                        }

                        // Four tree spots, so between one and three trees are placed.
                        trees.Add(new Vector2(206, 143));
                        trees.Add(new Vector2(251, 127));
                        trees.Add(new Vector2(378, 124));
                        trees.Add(new Vector2(438, 139));

                        // Three rock spots, so one or two rocks are placed, as in layout 2.
                        rocks.Add(new Vector2(214, 213));
                        rocks.Add(new Vector2(288, 245));
                        rocks.Add(new Vector2(409, 231));

                        // 43 bush spots. The pass runs while the offset is below 40, placing
                        // between 14 and 40 bushes.
                        bushes.Add(new Vector2(192, 161));
                        bushes.Add(new Vector2(188, 176));
                        bushes.Add(new Vector2(199, 189));
                        bushes.Add(new Vector2(211, 170));
                        bushes.Add(new Vector2(230, 138));
                        bushes.Add(new Vector2(235, 159));
                        bushes.Add(new Vector2(228, 185));
                        bushes.Add(new Vector2(261, 147));
                        bushes.Add(new Vector2(256, 173));
                        bushes.Add(new Vector2(259, 197));
                        bushes.Add(new Vector2(253, 222));
                        bushes.Add(new Vector2(280, 127));
                        bushes.Add(new Vector2(286, 158));
                        bushes.Add(new Vector2(279, 183));
                        bushes.Add(new Vector2(287, 206));
                        bushes.Add(new Vector2(280, 221));
                        bushes.Add(new Vector2(312, 122));
                        bushes.Add(new Vector2(303, 143));
                        bushes.Add(new Vector2(314, 171));
                        bushes.Add(new Vector2(310, 196));
                        bushes.Add(new Vector2(317, 219));
                        bushes.Add(new Vector2(318, 243));
                        bushes.Add(new Vector2(331, 136));
                        bushes.Add(new Vector2(339, 160));
                        bushes.Add(new Vector2(335, 185));
                        bushes.Add(new Vector2(346, 211));
                        bushes.Add(new Vector2(343, 236));
                        bushes.Add(new Vector2(354, 122));
                        bushes.Add(new Vector2(358, 144));
                        bushes.Add(new Vector2(369, 173));
                        bushes.Add(new Vector2(363, 199));
                        bushes.Add(new Vector2(372, 228));
                        bushes.Add(new Vector2(388, 152));
                        bushes.Add(new Vector2(394, 178));
                        bushes.Add(new Vector2(384, 204));
                        bushes.Add(new Vector2(414, 132));
                        bushes.Add(new Vector2(415, 160));
                        bushes.Add(new Vector2(426, 183));
                        bushes.Add(new Vector2(417, 203));
                        bushes.Add(new Vector2(444, 162));
                        bushes.Add(new Vector2(461, 157));
                        bushes.Add(new Vector2(454, 188));
                        bushes.Add(new Vector2(439, 211));

                        break;
                    }
            }

            // The Count check keeps an empty list, such as the one left by an unknown variant,
            // away from the modulo below, which would otherwise divide by zero.
            if (trees.Count > 0)
            {
                int _pos = 0;
                // _pos1 starts in the range 1 to Count. _base keeps that value as the fixed
                // rotation for every later pick.
                int _pos1 = RogueLikeMode.randLevelLoadStuff.Next(trees.Count) + 1;
                int _base = _pos1;
                // The first index is twice _base modulo Count. For 12 trees and a first draw of 4,
                // _base is 5 and the first tree uses index 10.
                _pos1 = (_base + _pos1) % trees.Count;

                // _pos is a running offset that grows by at least one each round, and a tree is
                // placed for each offset reached below Count - 1. That gives one to Count - 1
                // trees, and a one-entry list gives none. Continuing the 12-tree trace: a step of
                // 3 makes _pos 3 and the index 8, then a step of 9 makes _pos 12 and ends the loop
                // after two trees.
                while (_pos < trees.Count - 1)
                {
                    // A tree model is chosen per spot through GetRandomTree with the
                    // "PillarMountainsTree" key. A further draw of 0 or 1 mirrors about half of
                    // them horizontally. Every draw uses randLevelLoadStuff, so adding or removing
                    // a draw here shifts all later picks.
                    Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsTree"), trees[_pos1], RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, true, 1, 0f, true);
                    // The step is 1 to Count, so one large step can end the pass early, while
                    // several small ones place many trees.
                    _pos += RogueLikeMode.randLevelLoadStuff.Next(trees.Count) + 1;
                    // Later indices are _base plus the running offset, wrapped by Count, so the
                    // walk through the list starts from a random rotation.
                    _pos1 = (_base + _pos) % trees.Count;
                }
            }

            // Rocks use the same selection walk as trees, with their own _base drawn from the same
            // generator after all tree draws.
            if (rocks.Count > 0)
            {
                int _pos = 0;
                int _pos1 = RogueLikeMode.randLevelLoadStuff.Next(rocks.Count) + 1;
                int _base = _pos1;
                _pos1 = (_base + _pos1) % rocks.Count;

                while (_pos < rocks.Count - 1)
                {
                    // Rock models come from GetRandomTree with the "PillarMountainsRock" key. They
                    // get the same fifty-fifty flip draw as trees.
                    Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), rocks[_pos1], RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, true, 1, 0f, true);
                    _pos += RogueLikeMode.randLevelLoadStuff.Next(rocks.Count) + 1;
                    _pos1 = (_base + _pos) % rocks.Count;
                }
            }

            // Bushes use the same start rule but walk with smaller steps and a tighter end bound,
            // so they cover their list more densely.
            if (bushes.Count > 0)
            {
                int _pos = 0;
                int _pos1 = RogueLikeMode.randLevelLoadStuff.Next(bushes.Count) + 1;
                int _base = _pos1;
                _pos1 = (_base + _pos1) % bushes.Count;

                // The loop runs while the offset is below Count - 3, so a list needs more than
                // three entries for any bush to appear. With 36 entries it runs for offsets 0 to
                // 32.
                while (_pos < bushes.Count - 3)
                {
                    // Only the position is passed for each bush. Unlike trees and rocks, no flip
                    // draw is made here.
                    this._RogueLike_PillarMountainAddGroundDeco(bushes[_pos1]);
                    // Steps of 1 to 3 average 2, so roughly every second spot gets a bush. Trees
                    // and rocks can skip up to Count spots per step.
                    _pos += RogueLikeMode.randLevelLoadStuff.Next(3) + 1;
                    _pos1 = (_base + _pos) % bushes.Count;
                }
            }
        }
    }
}
