/*
 * Builds a furnished room interior at a given top-left offset, adding more decorations as a
 * version number rises. One method loads each static sprite at v2TopLeft plus a fixed pixel
 * offset. It moves many of these sprites out of their load-time render registration into
 * xRenderMaster's background layer, and registers box colliders in xCollisionMaster for a few
 * solid pieces. The version checks mostly stack, so each `iVersion >= n` block adds to the ones
 * below it. The train and toybox are the exception: they only appear at low versions and drop out
 * later.
 */
#region Using statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Media;
using Steamworks;
using Lidgren.Network;
#endregion

namespace SoG {
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Game1 : Game {
        /// <summary>
        /// iVersion selects cumulative stages. Version 0 gets the train and the toybox, version 1
        /// gets the toybox plus stage 1, and versions 2 to 6 get neither toy plus every stage up to
        /// their number. Any value above 6 builds the same room as 6. A negative value fails `== 0`
        /// but passes `&lt;= 1`, so it yields only the toybox over the base furniture.
        /// </summary>
        public void _LevelLoading_DoStuff_GhostShip_SetUpSpookingtonPlayerHome(Vector2 v2TopLeft, int iVersion) {
            // The base backdrop, like every other piece later moved to the background, passes
            // (0,0) as its second vector. The furniture left in normal rendering passes nonzero
            // values instead, with the stage 3 map as the only exception.
            StaticEnvironment gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/bkg", v2TopLeft + new Vector2(183, 15), new Vector2(0, 0), 0);
            // Unregistering first takes the component out of the list the loader put it in, so the
            // background registration becomes its only one. Skipping this step would leave the
            // sprite registered in both places.
            gameObjectPlayerHome_BG.xRenderComponent.Unregister();
            this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);

            // The variable is reused, and these furniture results are dropped, so these pieces
            // keep their load-time render registration. Positions are plain sums: with v2TopLeft
            // (1000, 500), the chair on the next lines lands at (1403, 756).
            gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/stoloool", v2TopLeft + new Vector2(425, 204), new Vector2(7, 17), 0);
            gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/chess", v2TopLeft + new Vector2(249, 257), new Vector2(10, 23), 0);
            gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/pall", v2TopLeft + new Vector2(272, 252), new Vector2(7, 14), 0);
            gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/pall", v2TopLeft + new Vector2(230, 259), new Vector2(7, 14), 0);
            gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/StartVillage/Hus03/skituppe", v2TopLeft + new Vector2(198, 120), new Vector2(8, 18), 0);
            gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/chair01", v2TopLeft + new Vector2(403, 256), new Vector2(9, 26), 0);
            gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/bench", v2TopLeft + new Vector2(452, 230), new Vector2(6, 9), 0);
            // The train exists only at version 0. Its collider starts at (254, 273), slightly up
            // and left of the sprite's (262, 280), and is 43 wide by 9 tall. The (int) cast
            // truncates the offset, so an X of 10.7 contributes 10.
            if (iVersion == 0) {
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/train", v2TopLeft + new Vector2(262, 280), new Vector2(6, 16), 0);
                this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(254 + (int)v2TopLeft.X, 273 + (int)v2TopLeft.Y, 43, 9));
            }
            // The toybox stays for every version up to 1, including negatives. Its box spans
            // offsets 359 to 401 across and 273 to 291 down.
            if (iVersion <= 1) {
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/toybox", v2TopLeft + new Vector2(366, 277), new Vector2(5, 17), 0);
                this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(359 + (int)v2TopLeft.X, 273 + (int)v2TopLeft.Y, 42, 18));
            }
            // Stage 1 only adds flat background art (a book and papers) with no colliders, so it
            // changes how the room looks but not where the player can walk.
            if (iVersion >= 1) {
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step1_book", v2TopLeft + new Vector2(222, 182), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step1_papers", v2TopLeft + new Vector2(425, 140), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
            }
            // Stage 2 also adds only background art. The floor scroll here sits at (236, 260), and
            // stage 3 later adds floor scrolls at (236, 261), one pixel lower.
            if (iVersion >= 2) {
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step2_tablescrolls", v2TopLeft + new Vector2(374, 138), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step2_floorscroll", v2TopLeft + new Vector2(236, 260), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
            }
            // From stage 3 on, most background pieces pass -100 as the last loader argument
            // instead of 0. Each one still goes through the same unregister and
            // background-registration step.
            if (iVersion >= 3) {
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step3_bedtable", v2TopLeft + new Vector2(203, 178), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step3_tablebooks", v2TopLeft + new Vector2(413, 234), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step3_floorbooks", v2TopLeft + new Vector2(259, 160), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step3_floorscrolls", v2TopLeft + new Vector2(236, 261), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                // This 17 by 20 box at offset (258, 156) sits just around the floor books loaded
                // at (259, 160), making that pile solid. It is the only stage 3 collider.
                this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(258 + (int)v2TopLeft.X, 156 + (int)v2TopLeft.Y, 17, 20));
                // The map is not moved to the background, so it keeps its load-time registration.
                // It passes 25 as the last argument.
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/map", v2TopLeft + new Vector2(241, 236), new Vector2(0, 0), 25);
            }
            // Stage 4 mixes three pieces with -100 and one with 0 as the last argument. It adds no
            // colliders.
            if (iVersion >= 4) {
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step4_B", v2TopLeft + new Vector2(341, 138), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step4_C", v2TopLeft + new Vector2(458, 139), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step4_D", v2TopLeft + new Vector2(415, 209), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step4_topleft", v2TopLeft + new Vector2(190, 37), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                // The book pile is left in normal rendering with a nonzero second vector (5, 14)
                // and a last argument of 9. It matches the standing furniture near the top rather
                // than the background pieces of its own stage.
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/SmallStuff/SmallStuff_Bookpile", v2TopLeft + new Vector2(272, 245), new Vector2(5, 14), 9);
            }
            // Stage 5 registers six background pieces and no colliders. Pieces A and D sit one
            // pixel apart, at (412, 205) and (411, 204).
            if (iVersion >= 5) {
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_A", v2TopLeft + new Vector2(412, 205), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_B", v2TopLeft + new Vector2(437, 138), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_D", v2TopLeft + new Vector2(411, 204), new Vector2(0, 0), -100);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_C", v2TopLeft + new Vector2(198, 91), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_E", v2TopLeft + new Vector2(226, 231), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_F", v2TopLeft + new Vector2(328, 161), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
            }
            // Stage 6 adds four background pieces and three colliders across the upper-left area,
            // near where step6_A is drawn at (199, 86). The colliders span offsets 186 to 273
            // across and 80 to 119 down.
            if (iVersion >= 6) {
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step6_A", v2TopLeft + new Vector2(199, 86), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step6_B", v2TopLeft + new Vector2(404, 80), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step6_C", v2TopLeft + new Vector2(389, 207), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                gameObjectPlayerHome_BG = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step6_D", v2TopLeft + new Vector2(318, 127), new Vector2(0, 0), 0);
                gameObjectPlayerHome_BG.xRenderComponent.Unregister();
                this.xRenderMaster.RegisterBackground(gameObjectPlayerHome_BG.xRenderComponent);
                // Each box is (x, y, width, height) relative to v2TopLeft. With v2TopLeft at (100,
                // 50), this first box covers x 286 to 316 and y 130 to 169.
                this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(186 + (int)v2TopLeft.X, 80 + (int)v2TopLeft.Y, 30, 39));
                // The second and third boxes continue the blocked strip to the right, leaving gaps
                // between them. This one covers offsets 226 to 241 across and 88 to 108 down.
                this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(226 + (int)v2TopLeft.X, 88 + (int)v2TopLeft.Y, 15, 20));
                // The last box spans offsets 247 to 273 across and 83 to 106 down. Together with
                // the two boxes above, it blocks the area around the stage 6 pieces in the upper
                // left.
                this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(247 + (int)v2TopLeft.X, 83 + (int)v2TopLeft.Y, 26, 23));
            }
        }
    }
}
