/*
 * Sets up the contents of a roguelike challenge room when it loads. A long if/else-if chain on the
 * current room's enChallengeEncounter picks one branch, and a second, separate chain then handles
 * the Simon Says and archery rooms. A typical branch registers a challenge bagman and gives it a
 * reward point and a par time, which _RogueLike_CalculateChallengeTimeBasedOnPerks then adjusts.
 * It then raises blockades or rock layouts tied to that bagman, and spawns enemies, hazards and
 * scenery that refer back to it. The room, the player dictionary, the network role and the room
 * seed are all read from shared game state, not passed in. The MtBloom kill-in-order branch and
 * the TaiMing statue branch return early while their room is uncleared, and some scenery is loaded
 * outside the bCompleted guards so it comes back in cleared rooms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Builds the challenge-room contents for the current roguelike room, picked by its
        /// enChallengeEncounter. Most branches check bCompleted, so re-entering a cleared room
        /// rebuilds only the scenery placed outside those checks. The bounds arguments feed
        /// DimensionHolder for blockades and a few spawn rectangles. Many branches draw from
        /// RogueLikeMode.randLevelLoadStuff, so adding or removing a draw changes every later draw
        /// in the same load. Visual-only scatter uses CAS.RandomInVisual so it does not shift that
        /// stream.
        /// </summary>
        public void _RogueLike_InitChallengeRoom(int iFloor, int iRandSeed, int iMidY, int iMidX, int iTop, int iBottom, int iLeft, int iRight)
        {
            // Init roguelike event rooms with set monsters and sruff here.
            #region Chicken Chases

            #region Old Chicken Chase

            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar01)
            {
                // The coop is created even when the room is already cleared, but it only gets a
                // flag, chickens and activation inside the bCompleted check below.
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(325, 149)) as SuperChickenCoop;

                // This guard and the next one test the same flag. The bagman and rocks are set up
                // before the coop and chickens, so the challenge object exists before its coop is
                // filled.
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // A new challenge object is built on every load of an uncleared room, and
                    // nothing is copied from an earlier visit. The next lines set its coop and
                    // par. This first pillar room never sets v2SpawnItemAt, so the reward point
                    // keeps whatever value the class starts with. Every other chicken room in this
                    // method sets it.
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    // Registers the challenge under bagman id 0. Most single-challenge rooms here
                    // also use 0. The exceptions are the season survival rooms (10), the two
                    // defeat-enemies rooms (2), the destroy-rock room (1, because its spinsect
                    // bagman takes 0), and the Simon Says and archery rooms, which use each
                    // player's server number.
                    _EntityMaster_AddBagman(xBagman, 0);
                    // The bagman keeps this coop reference to follow the herding state. It must be
                    // the same instance that receives the chickens below.
                    xBagman.xChickenCoop = xCoop;
                    // The par shrinks as players join: 1 player gives 600 - 60 = 540, and 4
                    // players give 600 - 240 = 360. The result is then adjusted by the perk
                    // calculation on the next line.
                    xBagman.iParTime = 600 - (dixPlayers.Count * 60);
                    // Perks are applied after the player-count scaling, so they act on the
                    // already-reduced value.
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // The pillar rocks use a fixed layout index of 0 here. Other pillar rooms pass
                    // 1 or 2, and several later rooms take the index from the room seed modulo 4.
                    // This room therefore shows the same arrangement whatever seed it was
                    // generated with.
                    _RogueLike_PillarMountainRocks(0);
                }

                // Both guards read the same bCompleted value and nothing between them changes it.
                // A cleared room therefore skips both blocks and keeps only the empty coop made at
                // the top of this branch, with no bagman, rocks, chickens or drop-off area.
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The rectangle is the coop's drop-off area, given in room coordinates next to
                    // the coop position above. All chicken rooms in this method use the same clear
                    // flag.
                    xCoop.SetInfo(new Rectangle(313, 147, 23, 19), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);
                    // The chickens start at four fixed points around the coop at (325, 149). Two
                    // are on the left near x 250 and two on the right near x 400 to 435, with one
                    // above and one below the coop's row on each side. Creating them only adds
                    // them to the entity list; the coop does not track them until AddChickens.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(246, 104));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(435, 126));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(256, 202));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(397, 192));

                    // Only chickens passed to AddChickens count toward the coop. Any extra chicken
                    // spawned but not added would not be tracked by it.
                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4);
                    // Activation comes last, after the chickens are registered, so the coop starts
                    // with its full list.
                    xCoop.bActivated = true;
                }               
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar02)
            {
                // This coop sits at (323, 185), the same spot ChickenChasePillar05 uses, and the
                // two rooms share its drop-off rectangle and reward point. As in the first pillar
                // room, the coop is created even when the room is cleared.
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(323, 185)) as SuperChickenCoop;
                // These two rocks sit on both sides of the coop, mirrored by the sprite flip, and
                // are placed even when the room is cleared.
                Program.game._LevelLoading_LoadLevelItem(LevelItem.ItemType.PillarMountains_BigRock_02, new Vector2(291, 190), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, true);
                // The second rock sits 63 units right of the first, both at y 190, just below the
                // coop's row. They are loaded outside the bCompleted checks, so they appear on
                // every visit, and they frame the reward point at (324, 191) from either side.
                Program.game._LevelLoading_LoadLevelItem(LevelItem.ItemType.PillarMountains_BigRock_02, new Vector2(354, 190), Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // This is where the reward appears, just below the coop at (323, 185).
                    xBagman.v2SpawnItemAt = new Vector2(324, 191);
                    xBagman.xChickenCoop = xCoop;                   
                    // 1 player gives 1100 - 100 = 1000, and 4 players give 700.
                    xBagman.iParTime = 1100 - (dixPlayers.Count * 100);
                    // The perk calculation receives the par after player scaling, and its return
                    // value replaces it. For 2 players the input is 1100 - 200 = 900, and whatever
                    // the calculation makes of 900 is the par the bagman uses.
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Rock layout 1 is passed here. The first and fourth pillar rooms pass 0 and
                    // the third passes 2, so each of these rooms always gets the same arrangement
                    // regardless of its seed.
                    _RogueLike_PillarMountainRocks(1);                    
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The drop-off rectangle starts 11 left of and 3 above the coop point (323,
                    // 185) and is 22 by 19, so it covers x 312..334 and y 182..201. The reward
                    // point set earlier, (324, 191), lies inside it.
                    xCoop.SetInfo(new Rectangle(312, 182, 22, 19), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);                    
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(248, 169));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(395, 169));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(366, 256));

                    // Two Blomma stand at y 232, one on each side of the coop and 133 units apart.
                    // They spawn with the chickens but are never passed to AddChickens or added to
                    // lxNPCTargets, so the coop and the target list hold only the three chickens.
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(253, 232));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(386, 232));

                    // The chickens are also added to the NPC target list, so other monsters here
                    // can pick them as targets. The Blomma spawned above are the only non-chicken
                    // enemies in this room.
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);

                    // This call passes all three chickens at once. The list-based rooms further
                    // down call AddChickens once per chicken in a loop instead, which registers
                    // the chickens in list order.
                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar03)
            {
                // The third pillar room and MK2_ChickenHerderF1 both place the coop at (355, 124)
                // and use the drop-off (344, 119, 23, 19) and reward point (355, 130). They differ
                // in chicken count: ten fixed chickens here, one per player there.
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(355, 124)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // The reward appears 6 units below the coop point, inside the drop-off set
                    // further down, which covers x 344..367 and y 119..138.
                    xBagman.v2SpawnItemAt = new Vector2(355, 130);
                    xBagman.xChickenCoop = xCoop;
                    // 1 player gives 1250 - 150 = 1100, and 4 players give 650.
                    xBagman.iParTime = 1250 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Rock layout 2 is shared with MK2_ChickenHerderF1, which also uses this coop
                    // position, so the two rooms look alike apart from their chickens.
                    _RogueLike_PillarMountainRocks(2);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The drop-off starts 11 left of and 5 above the coop point (355, 124) and
                    // covers x 344..367 and y 119..138, so it contains the reward point at (355,
                    // 130).
                    xCoop.SetInfo(new Rectangle(344, 119, 23, 19), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);
                    // Ten fixed chickens regardless of player count. Each is created and added to
                    // the list in one step.
                    List<Enemy> lxChickens = new List<Enemy>() 
                    {
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(205, 152)),                               
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(223, 169)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(245, 134)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(255, 191)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(302, 219)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(324, 178)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 202)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(401, 158)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(442, 201)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(450, 143)),
                    };
                    // Each chicken is registered with its own AddChickens call, in list order,
                    // which is also the order the initializer spawned them. Any entry added to the
                    // list above is therefore both spawned and tracked by the coop.
                    foreach (Enemy xChicken in lxChickens)
                    {
                        xCoop.AddChickens(xChicken);
                    }
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar04)
            {
                // The coop is at (326, 135). The eight rocks below are loaded before either
                // bCompleted check, so they are rebuilt on every visit and their random draws are
                // made whether or not the room is cleared. The level stream therefore advances by
                // the same amount each time this room loads.
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(326, 135)) as SuperChickenCoop;
                // Eight rock decorations use a random tree variant and a coin-flip horizontal
                // flip. Both draws come from the level stream, two per rock.
                Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), new Vector2(284, 134), RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);
                Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), new Vector2(369, 135), RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);
                Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), new Vector2(207, 169), RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);
                Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), new Vector2(278, 199), RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);
                Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), new Vector2(385, 177), RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);
                Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), new Vector2(445, 165), RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);
                Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), new Vector2(227, 234), RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);
                Program.game._LevelLoading_LoadLevelItem(RogueLikeMode.GetRandomTree("PillarMountainsRock"), new Vector2(346, 226), RogueLikeMode.randLevelLoadStuff.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, true);


                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // The reward appears 9 units below the coop point, inside the drop-off
                    // rectangle set further down.
                    xBagman.v2SpawnItemAt = new Vector2(325, 144);
                    xBagman.xChickenCoop = xCoop;
                    // Same formula as the third pillar room: 2 players give 1250 - 300 = 950 and 3
                    // players give 800, before perks.
                    xBagman.iParTime = 1250 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Layout 0, the same fixed layout as the first pillar room, not one chosen
                    // from the room seed.
                    _RogueLike_PillarMountainRocks(0);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The drop-off (314, 132, 24, 20) reaches 12 units either side of the coop's x
                    // of 326 (x 314..338), and runs from 3 above to 17 below its y of 135 (y
                    // 132..152).
                    xCoop.SetInfo(new Rectangle(314, 132, 24, 20), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);
                    // Five chickens placed toward the room's edges: two on the far left around x
                    // 185, one low at (387, 233), one on the right at (467, 193) and one high at
                    // (433, 106). The initializer spawns all five, in this order, before any of
                    // them is registered with the coop.
                    List<Enemy> lxChickens = new List<Enemy>()
                    {
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(185, 130)),                        
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(183, 217)),                        
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(387, 233)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(467, 193)),
                        _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(433, 106)),
                    };
                    foreach (Enemy xChicken in lxChickens)
                    {
                        xCoop.AddChickens(xChicken);
                    }
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar05)
            {
                // Coop position, drop-off and reward point match ChickenChasePillar02 exactly.
                // This room differs in its chickens, its three extra monsters, and in choosing the
                // rock layout from the room seed instead of a fixed index.
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(323, 185)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(324, 191);
                    xBagman.xChickenCoop = xCoop;
                    xBagman.iParTime = 1250 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Takes the room seed modulo 4 to choose one of the rock layouts 0..3, so the
                    // same room always gets the same layout.
                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    // The layout index comes from the seed, so rooms of this type with different
                    // seeds can show different rocks. The same seed gives the same layout on every
                    // visit, and on any machine that builds the room from that seed.
                    _RogueLike_PillarMountainRocks(iWhichStump);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(312, 182, 22, 19), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);                   
                    // Three chickens start to the upper left, lower left and upper right of the
                    // coop at (323, 185), about 71 to 99 units from its point.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(236, 138));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(269, 231));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(404, 158));

                    // A Bee, a Rabbi and a GreenSlime are added as ordinary monsters. Unlike the
                    // chickens, they are not put in lxNPCTargets or given to the coop, so both
                    // hold only the three chickens.
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(434, 143));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(260, 122));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(281, 252));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF1)
            {
                // From this room on, the MK2 herder rooms spawn one chicken per player from a set
                // of candidate points instead of a fixed list, and their par grows with player
                // count instead of shrinking.
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(355, 124)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(355, 130);
                    xBagman.xChickenCoop = xCoop;
                    // Unlike the older chicken rooms, this par grows with player count, since each
                    // player herds one chicken. 1 player gives (360 + 120) / 2 = 240, and 4
                    // players give (360 + 480) / 2 = 420.
                    xBagman.iParTime = (360 + (dixPlayers.Count * 2 * 60)) / 2;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_PillarMountainRocks(2);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(344, 119, 23, 19), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);
                    // lxChickens is filled in draw order below and then handed to the coop one
                    // chicken at a time.
                    List<Enemy> lxChickens = new List<Enemy>();
                    // Five candidate points. Only as many are used as there are players, chosen in
                    // the loop below.
                    List<Vector2> v2Spawnpoints = new List<Vector2>() 
                    {
                        new Vector2(205, 152),
                        new Vector2(245, 134),
                        new Vector2(302, 219),
                        new Vector2(384, 202),
                        new Vector2(442, 201),
                    };
                    // Index list used to draw slots without replacement.
                    List<int> iPossibleSpawns = new List<int>();

                    // Fills iPossibleSpawns with the indices 0..4, one per candidate point, so the
                    // draw loop can pick slots by index and remove them as they are used.
                    for(int i=0;i<v2Spawnpoints.Count;i++)
                    {
                        iPossibleSpawns.Add(i);
                    }

                    // Collects the slot indices in the order they are drawn. That order decides
                    // both the spawn order and the order the chickens are registered with the
                    // coop.
                    List<int> iSpawns = new List<int>();

                    // Picks one spawn slot per player without replacement, so no two chickens
                    // share a point. dixPlayers.Count must not exceed the five slots: with the
                    // list empty, Next(0) returns 0 and indexing the empty list throws. With 2
                    // players, two distinct indices from 0..4 are kept.
                    for(int i=0;i<dixPlayers.Count;i++)
                    {
                        // Maps a random position in the remaining-slot list to the slot index it
                        // holds, then removes that index so it cannot be drawn again.
                        int iIndex = iPossibleSpawns[RogueLikeMode.randLevelLoadStuff.Next(iPossibleSpawns.Count)];
                        // List.Remove deletes by value. Each index appears only once in
                        // iPossibleSpawns, so this removes exactly the drawn slot, and the list
                        // shrinks by one, narrowing the range of the next Next call.
                        iPossibleSpawns.Remove(iIndex);
                        iSpawns.Add(iIndex);
                    }

                    // Spawns in the order the indices were drawn. That order is the order the
                    // chickens join the coop.
                    for(int i=0;i<iSpawns.Count;i++)
                    {
                        // iSpawns[i] maps draw order back to a fixed point. If the draws were 3
                        // and then 0, the first chicken goes to (384, 202) and the second to (205,
                        // 152).
                        lxChickens.Add(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, v2Spawnpoints[iSpawns[i]]));
                    }

                    foreach (Enemy xChicken in lxChickens)
                    {
                        xCoop.AddChickens(xChicken);
                    }
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG01)
            {
                // From this room through ChickenChaseWinter02, every chicken room places the coop
                // at (320, 188) and uses the drop-off (310, 191, 21, 13). Most of them also put
                // the reward at (320, 212).
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // The reward appears 24 units below the coop point, just above the boulder
                    // placed further down at (320, 213).
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.xChickenCoop = xCoop;
                    xBagman.iParTime = 1250 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // This modulo result is not passed anywhere in this branch. The blockades are
                    // built from the room dimensions instead.
                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    // Blockades take the bagman so they can stay up while the challenge runs, with
                    // the room's mid, edge and bound values packed into a DimensionHolder.
                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The drop-off starts 10 left of and 3 below the coop point (320, 188) and is
                    // 21 by 13, covering x 310..331 and y 191..204. Every chicken room at this
                    // coop position reuses this rectangle.
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // This boulder sits at (320, 213), right under the coop at (320, 188).
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(320, 213));

                    // Seventeen more boulders stand at fixed points between x 183 and 439 and
                    // between y 129 and 268. All of them are inside the uncleared branch, so a
                    // cleared room has none.
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(206, 129));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(183, 199));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(203, 268));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(241, 173));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(221, 213));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(282, 152));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(274, 197));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(269, 240));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(319, 255));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(358, 154));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(359, 201));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(360, 239));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(393, 175));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(415, 213));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(416, 134));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(439, 190));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(431, 268));

                    // The three chickens start left of, right of and above the coop, 60 to 69
                    // units from its point (320, 188).
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(254, 215));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(380, 215));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(319, 119));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3);
                    xCoop.bActivated = true;
                }
            }            
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG02)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.xChickenCoop = xCoop;
                    // 1 player gives 1360 - 100 = 1260, and 4 players give 960.
                    xBagman.iParTime = 1360 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    // Blockades are raised only in the uncleared branch and are given the bagman,
                    // so a cleared room of this type gets none from this method.
                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // Eight red slimes ring the coop. They are not NPC targets, only obstacles and
                    // threats.
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(320, 124));
                    // Measured from the coop point, the slimes sit between about 41 units away
                    // (the one at (321, 229)) and about 75 units away (the one at (395, 181)).
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(377, 141));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(269, 141));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(246, 181));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(395, 181));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(375, 218));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(259, 218));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(321, 229));

                    // The four chicken points lie 77 to 87 units from the coop. ChickenChaseEG03,
                    // ChickenChaseHalloween01 and ChickenChaseWinter01 reuse the same four points,
                    // and the F2 and F3 herder rooms use them as their candidate slots.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(247, 141));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 141));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 237));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(260, 237));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy4);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG03)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.xChickenCoop = xCoop;
                    // 1 player gives 1040 - 120 = 920, and 4 players give 560.
                    xBagman.iParTime = 1040 - (dixPlayers.Count * 120);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // Fills the room bounds with rocks on a 20-wide, 9-tall grid. Each rock is
                    // jittered by 0..3 on each axis, two level-stream draws per cell.
                    for (int i = xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Left; i < xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Right; i += 20)
                    {
                        // x steps by 20 and y by 9. For bounds 100..540 by 100..300 that gives 22
                        // columns and 23 rows, 506 cells. Both jitter draws for a cell are made
                        // before the distance test, so cells skipped near the coop still use up
                        // their draws.
                        for (int j = xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Top; j < xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Bottom; j += 9)
                        {                           
                            // The distance test reads xCoop's position, so the coop has to exist
                            // before this loop runs. A spot exactly 30 units away gets no rock,
                            // because the comparison is strictly greater than 30.
                            Vector2 v2RockSpot = new Vector2(i + RogueLikeMode.randLevelLoadStuff.Next(4), j + RogueLikeMode.randLevelLoadStuff.Next(4));
                            // Cells within 30 units of the coop stay empty so the drop-off remains
                            // reachable.
                            if (Vector2.Distance(v2RockSpot, xCoop.xTransform.v2Pos) > 30)
                            {
                                // The new rock is returned as a DynamicEnvironment, which lets its
                                // loot table be emptied right after it is created.
                                DynamicEnvironment xEnv = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Rock, v2RockSpot);
                                // Loot is cleared so breaking the filler rocks yields nothing.
                                xEnv.lxLootTable.Clear();
                            }
                        }
                    }

                    // Same four chicken points as ChickenChaseEG02, but in this room none of the
                    // chickens is added to lxNPCTargets; they are only registered with the coop.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(247, 141));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 141));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 237));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(260, 237));

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF2)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.xChickenCoop = xCoop;
                    // 1 player gives (540 + 120) / 2 = 330, and 4 players give (540 + 480) / 2 =
                    // 510.
                    xBagman.iParTime = (540 + (dixPlayers.Count * 2 * 60)) / 2;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // This rock fill matches ChickenChaseEG03 and runs before the chicken slots
                    // are drawn. The slot choice below therefore depends on how many draws the
                    // fill used, and that count depends on the room bounds.
                    for (int i = xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Left; i < xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Right; i += 20)
                    {
                        for (int j = xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Top; j < xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Bottom; j += 9)
                        {
                            Vector2 v2RockSpot = new Vector2(i + RogueLikeMode.randLevelLoadStuff.Next(4), j + RogueLikeMode.randLevelLoadStuff.Next(4));
                            if (Vector2.Distance(v2RockSpot, xCoop.xTransform.v2Pos) > 30)
                            {
                                DynamicEnvironment xEnv = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Rock, v2RockSpot);
                                xEnv.lxLootTable.Clear();
                            }
                        }
                    }

                    List<Enemy> lxChickens = new List<Enemy>();
                    // Four slots here, so at most four players can be served by the draw loop
                    // below.
                    List<Vector2> v2Spawnpoints = new List<Vector2>() 
                    {
                        new Vector2(247, 141),                        
                        new Vector2(384, 141),
                        new Vector2(384, 237),
                        new Vector2(260, 237),                       
                    };
                    List<int> iPossibleSpawns = new List<int>();

                    for(int i=0;i<v2Spawnpoints.Count;i++)
                    {
                        iPossibleSpawns.Add(i);
                    }

                    List<int> iSpawns = new List<int>();

                    // Same draw-without-replacement as the forest variant. Player count must not
                    // exceed the four slots.
                    for (int i = 0; i < dixPlayers.Count; i++)
                    {
                        // With four players all four slots are used and only their order varies.
                        // With one player, a single slot out of the four is chosen.
                        int iIndex = iPossibleSpawns[RogueLikeMode.randLevelLoadStuff.Next(iPossibleSpawns.Count)];
                        iPossibleSpawns.Remove(iIndex);
                        iSpawns.Add(iIndex);
                    }

                    for (int i = 0; i < iSpawns.Count; i++)
                    {
                        lxChickens.Add(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, v2Spawnpoints[iSpawns[i]]));
                    }

                    foreach (Enemy xChicken in lxChickens)
                    {
                        xCoop.AddChickens(xChicken);
                    }
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseHalloween01)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.xChickenCoop = xCoop;
                    // 1 player gives 1350 - 150 = 1200, and 4 players give 750.
                    xBagman.iParTime = 1350 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // Only a non-client role adds the thorn spawner. The rectangle (168, 118, 294,
                    // 160) bounds where thorns appear, and 80 is passed as the spawner's rate
                    // argument. A client never runs this branch.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Registered under bagman id 7, apart from the challenge bagman at 0.
                        _EntityMaster_AddBagman(new Bagmen.SpawnTrapsInRoguelikeBagman(xBagman, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Halloween_Delayed,
                            new Rectangle(168, 118, 294, 160), 80), 7);
                    }
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // The fire stump sits just below-left of the coop at (310, 207).
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FireTreeStump, new Vector2(310, 207));

                    // Same four chicken points as ChickenChaseEG02, and as there they are also
                    // added to lxNPCTargets.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(247, 141));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 141));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 237));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(260, 237));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy4);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseHalloween02)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.xChickenCoop = xCoop;
                    // 1 player gives 900, and 4 players give 600.
                    xBagman.iParTime = 1000 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // Two Halloweed stand level with the coop's y of 188, 70 units to its left and
                    // 66 to its right. Neither is an NPC target or one of the coop's chickens.
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Halloweed, new Vector2(250, 188));
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Halloweed, new Vector2(386, 188));

                    // Only two chickens here, both at y 155 above the coop, 50 units left and 46
                    // units right of its x of 320.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(270, 155));                    
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(366, 155));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);                    

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF3)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.xChickenCoop = xCoop;
                    // 1 player gives (480 + 120) / 2 = 300, and 4 players give 420.
                    xBagman.iParTime = (480 + (dixPlayers.Count * 2 * 60)) / 2;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // As in the first Halloween room, thorns are added only when this machine is
                    // not a client.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _EntityMaster_AddBagman(new Bagmen.SpawnTrapsInRoguelikeBagman(xBagman, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Halloween_Delayed,
                            new Rectangle(168, 118, 294, 160), 80), 7);
                    }
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    List<Enemy> lxChickens = new List<Enemy>();
                    List<Vector2> v2Spawnpoints = new List<Vector2>() 
                    {
                        new Vector2(247, 141),                        
                        new Vector2(384, 141),
                        new Vector2(384, 237),
                        new Vector2(260, 237),                       
                    };
                    List<int> iPossibleSpawns = new List<int>();

                    for (int i = 0; i < v2Spawnpoints.Count; i++)
                    {
                        iPossibleSpawns.Add(i);
                    }

                    List<int> iSpawns = new List<int>();

                    for (int i = 0; i < dixPlayers.Count; i++)
                    {
                        int iIndex = iPossibleSpawns[RogueLikeMode.randLevelLoadStuff.Next(iPossibleSpawns.Count)];
                        iPossibleSpawns.Remove(iIndex);
                        iSpawns.Add(iIndex);
                    }

                    for (int i = 0; i < iSpawns.Count; i++)
                    {
                        lxChickens.Add(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, v2Spawnpoints[iSpawns[i]]));
                    }

                    foreach (Enemy xChicken in lxChickens)
                    {
                        xCoop.AddChickens(xChicken);
                    }

                    // Here the stump is placed after the chickens. Its position matches the other
                    // Halloween rooms.
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FireTreeStump, new Vector2(310, 207));
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseWinter01)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.xChickenCoop = xCoop;
                    xBagman.iParTime = 1350 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(247, 141));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 141));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(384, 237));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(260, 237));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy4);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4);
                    xCoop.bActivated = true;

                    // One slippery area covers the whole room through its debuff collider, set to
                    // the room bounds. It is not limited to its own spawn position.
                    SlipperySurface xSurface = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlipperyArea, new Vector2(319, 297)) as SlipperySurface;
                    xSurface.colDebuffCollider = new BoxCollider(xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds);
                    // The mask is built from layer 1, the same layer players are given in the
                    // per-player rooms below.
                    xSurface.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                    // int.MaxValue is used as iDeath so the area effectively never expires while
                    // in the room.
                    xSurface.iDeath = int.MaxValue;

                    // Frost decals on a 16 by 10 grid spaced 22 by 18: x runs 158..488 and y runs
                    // 119..281. Each point is nudged up to 6 units. RandomInVisual is used here,
                    // so this decoration leaves the level stream untouched.
                    for (int x = 0; x < 16; ++x)
                        for (int y = 0; y < 10; ++y)
                        {
                            Vector2 v2Gpos = new Vector2(158 + x * 22, 119 + y * 18);
                            v2Gpos += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6f;
                            // Two effects per point give the frost a part drawn below and a part
                            // drawn above sorted entities.
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium));
                            // The grid has 16 by 10 points with two effects each, so it adds 320
                            // effects on every load of an uncleared room.
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium));
                        }
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseWinter02)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 188)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // The reward point (320, 186) is 2 units above the coop point here, while the
                    // other rooms at this coop position use (320, 212), 24 units below it.
                    xBagman.v2SpawnItemAt = new Vector2(320, 186);
                    xBagman.xChickenCoop = xCoop;
                    xBagman.iParTime = 1350 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(310, 191, 21, 13), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // These rock rows form walls the two chickens must be herded around. The lists
                    // are coordinates only.
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(155, 158));
                    // The first rock row runs diagonally from (155, 158) up to (211, 125) in the
                    // upper left of the room.
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(165, 154));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(179, 150));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(196, 142));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(205, 130));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(211, 125));

                    // The second row runs from (419, 267) up to (482, 224) in the lower right. The
                    // two rocks after it continue straight down from there at x 419, as far as y
                    // 294.
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(419, 267));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(424, 254));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(432, 244));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(446, 236));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(462, 228));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(482, 224));

                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(419, 280));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(419, 294));

                    // Six rocks spaced 20 apart along y = 233, from x = 152 to x = 252.
                    for (int i = 0; i < 6; ++i)
                        _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MountainRock_Smaller, new Vector2(152 + 20 * i, 233));

                    // One chicken starts in the upper-left corner, above the first rock row, and
                    // the other at the lower right, beside the second row.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(163, 110));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(489, 270));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2);
                    xCoop.bActivated = true;

                    // The slippery ground and frost grid repeat ChickenChaseWinter01, and as there
                    // they are added after the coop is activated.
                    SlipperySurface xSurface = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlipperyArea, new Vector2(319, 297)) as SlipperySurface;
                    xSurface.colDebuffCollider = new BoxCollider(xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds);
                    xSurface.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                    xSurface.iDeath = int.MaxValue;
                    for (int x = 0; x < 16; ++x)
                        for (int y = 0; y < 10; ++y)
                        {
                            Vector2 v2Gpos = new Vector2(158 + x * 22, 119 + y * 18);
                            v2Gpos += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6f;
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium));
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium));
                        }
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason01)
            {
                // The season rooms move the coop up to (320, 138); the reward point (320, 186) is
                // 48 units below it.
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 138)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 186);
                    xBagman.xChickenCoop = xCoop;
                    xBagman.iParTime = 1350 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Season rooms pick one of three spear-blockade layouts from the seed modulo
                    // 3.
                    _RogueLike_SeasonChangeSpearBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 3, xBagman);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The drop-off (309, 143, 23, 11) covers x 309..332 and y 143..154, starting 5
                    // units below the coop point.
                    xCoop.SetInfo(new Rectangle(309, 143, 23, 11), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // Three summer mages, each made elite, guard the chickens. The same variable
                    // is reused for each.
                    Enemy xMage = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Summer, new Vector2(154, 205));
                    _Enemy_MakeElite(xMage, true);

                    xMage = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Summer, new Vector2(476, 207));
                    _Enemy_MakeElite(xMage, true);

                    // The third mage stands at (318, 172), 34 units below the coop point and just
                    // above the reward point at (320, 186).
                    xMage = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Summer, new Vector2(318, 172));
                    _Enemy_MakeElite(xMage, true);

                    // Five chickens spread across nearly the whole width, from x 131 to 513. All
                    // of them are NPC targets as well as coop chickens.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(131, 171));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(207, 237));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(324, 220));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(421, 179));
                    Enemy xChickenEnemy5 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(513, 255));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy4);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy5);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4, xChickenEnemy5);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason02)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 138)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 186);
                    xBagman.xChickenCoop = xCoop;
                    // 1 player gives 850, and 4 players give 400.
                    xBagman.iParTime = 1000 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_SeasonChangeSpearBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 3, xBagman);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    xCoop.SetInfo(new Rectangle(309, 143, 23, 11), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // Fills x 101..531 and y 155..295 in steps of 10. Each spot gets one of five
                    // consecutive object types starting at enum value 60, and is jittered by
                    // -3..+2 per axis.
                    for(int i=101;i<540;i+=10)
                    {
                        // i takes 44 values and j 15, so 660 objects are placed. j starts at 155,
                        // so with a jitter of -3..+2 the first row lands between y 152 and 157,
                        // against the drop-off's lower edge at y 154.
                        for (int j = 155; j < 297; j += 10)
                        {
                            // The object type comes from RandomInVisual but the position comes
                            // from the level stream, two draws per cell.
                            DynamicEnvironment xEnv = Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)(60+CAS.RandomInVisual.Next(5)), new Vector2(i-3 + RogueLikeMode.randLevelLoadStuff.Next(6), j-3 + RogueLikeMode.randLevelLoadStuff.Next(6)));
                        }
                    }

                    // The chickens start inside the filled grid, between y 168 and 240.
                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(162, 168));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(198, 240));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(397, 238));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(450, 185));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy4);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseMtBloom01)
            {
                // MtBloom coop at (320, 123); the reward point (320, 186) is 63 units below it.
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 123)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 186);
                    xBagman.xChickenCoop = xCoop;
                    xBagman.iParTime = 1000 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // MtBloom blockades choose one of twelve layouts from the seed modulo 12.
                    _RogueLike_CreateMtBloomBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 12, xBagman);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The drop-off (308, 133, 24, 11) starts 12 left of and 10 below the coop
                    // point and covers x 308..332 and y 133..144.
                    xCoop.SetInfo(new Rectangle(308, 133, 24, 11), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    // A single crystal beetle stands at (320, 205), below the coop and between the
                    // upper chickens at y 160 and the lower ones at y 270.
                    Enemy xBeetle = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, new Vector2(320, 205));
                    // Base attack is overridden to 5 for this beetle only.
                    xBeetle.xBaseStats.iBaseATK = 5;

                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(238, 160));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(411, 160));
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(411, 270));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(226, 270));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy4);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4);
                    xCoop.bActivated = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseTaiMing01)
            {
                SuperChickenCoop xCoop = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Coop_Roaming, new Vector2(320, 145)) as SuperChickenCoop;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeChickenChallange xBagman = new Bagmen.RogueLikeChickenChallange();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 186);
                    xBagman.xChickenCoop = xCoop;
                    xBagman.iParTime = 1000 - (dixPlayers.Count * 150);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // TaiMing blockades take only the bagman and no layout index.
                    _RogueLike_CreateTaiMingBlockades(xBagman);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // As in the MtBloom room, the drop-off starts 12 left of and 10 below the coop
                    // point (320, 145), covering x 308..332 and y 155..166.
                    xCoop.SetInfo(new Rectangle(308, 155, 24, 11), FlagCodex.FlagID._Roguelike_ChickenCoop01Clear);

                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(181, 143));
                    // The moss's home rectangle is widened to the whole room so it roams
                    // everywhere.
                    _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(320, 210)).xBehaviour.recHomeRectangle = xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds;
                    // The monkey is kept in a variable because its MonkeyAI is given both throwing
                    // piles and an extra pickup chance below. The as casts there assume its
                    // behaviour is a MonkeyAI.
                    Enemy xMonkey = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Monkey, new Vector2(447, 160));


                    // The cast requires ThrowingPile_Rock to create a MonkeyThrowPile. The pile's
                    // pickup settings are filled in before it is offered to the monkey.
                    MonkeyThrowPile xPile = (MonkeyThrowPile)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowingPile_Rock, new Vector2(132, 300));
                    // The pickup direction and offset place the monkey's pickup point next to each
                    // pile's sprite. The two piles use different offsets.
                    xPile.byPickupDir = 2;
                    // The pickup spot is 6 right of and 14 above the rock pile at (132, 300),
                    // which gives (138, 286).
                    xPile.v2PickupSpot = xPile.xTransform.v2Pos + new Vector2(6, -14);
                    // Each pile offers only rocks to throw, though the second pile object is a
                    // grass pile.
                    xPile.lenAvailableThrowThings.Add(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_Rock);

                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).lxPilesAvailable.Add(xPile);

                    // xPile is reused for the second pile; after this, the first pile is reachable
                    // only through the monkey's list.
                    xPile = (MonkeyThrowPile)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowingPile_Grass, new Vector2(509, 300));
                    xPile.byPickupDir = 2;
                    // For the grass pile the pickup spot is 25 straight above it, which gives
                    // (509, 275).
                    xPile.v2PickupSpot = xPile.xTransform.v2Pos + new Vector2(0, -25);
                    xPile.lenAvailableThrowThings.Add(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_Rock);

                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).lxPilesAvailable.Add(xPile);
                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).fExtraPickupChance = 0.35f;

                    Collider xCol;
                    // Static colliders outline the corner scenery in the lower room. The last one
                    // is rotated 28.08 degrees to match a slanted edge. Each is marked as a static
                    // outline collider.
                    xCollisionMaster.RegisterStaticCollider(xCol = new BoxCollider(478, 286, 72, 30));
                    xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    xCollisionMaster.RegisterStaticCollider(xCol = new BoxCollider(85, 283, 38, 42));
                    xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    xCollisionMaster.RegisterStaticCollider(xCol = new BoxCollider(116, 303, 46, 21));
                    xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    // MathHelper.ToRadians turns 28.08 degrees into about 0.49 radians before the
                    // value reaches the collider.
                    xCollisionMaster.RegisterStaticCollider(xCol = new BoxCollider(new Rectangle(111, 290, 47, 30), MathHelper.ToRadians(28.08f)));
                    xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);

                    Enemy xChickenEnemy1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(238, 160));
                    Enemy xChickenEnemy2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(411, 160));
                    // Chicken 3 spawns at the same point as chicken 1.
                    Enemy xChickenEnemy3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(238, 160));
                    Enemy xChickenEnemy4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(450, 253));

                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy1);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy2);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy3);
                    xEntityMaster.lxNPCTargets.Add(xChickenEnemy4);

                    xCoop.AddChickens(xChickenEnemy1, xChickenEnemy2, xChickenEnemy3, xChickenEnemy4);
                    xCoop.bActivated = true;
                }
            }
            #endregion

            #endregion

            #region Digsite Boar Dodges
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BoarDodging01)
            {
                // The boar-dodge rooms create nothing outside their two bCompleted guards. A
                // cleared room of this type gets no bagman, blockades, enemies or boulders from
                // this method.
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // This challenge class is shared by the BoarDodging and BulletHell rooms and
                    // by the Halloween, Winter, Season, MtBloom and TaiMing survival rooms. The
                    // MK2 dodge rooms use RogueLikeNoDamageChallengeMK2 instead.
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 1100 - 100 = 1000 and 4 players give 700, before perks.
                    xBagman.iParTime = 1100 - (dixPlayers.Count * 100);
                    // The extra true argument is passed by every no-damage and survival room and
                    // by none of the herding, kill-in-order, guard or puzzle rooms.
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Enemy xBoar1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(195, 170));
                    // Every enemy in dodge rooms goes through this setup right after spawning.
                    _RogueLike_SetupEnemyForDodge(xBoar1);

                    Enemy xBoar2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(435, 170));
                    _RogueLike_SetupEnemyForDodge(xBoar2);

                    Enemy xSlime1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(321, 242));
                    _RogueLike_SetupEnemyForDodge(xSlime1);

                    Enemy xSlime2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(392, 150));
                    _RogueLike_SetupEnemyForDodge(xSlime2);

                    Enemy xSlime3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(232, 136));
                    _RogueLike_SetupEnemyForDodge(xSlime3);

                    Enemy xBlomma1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(241, 237));
                    _RogueLike_SetupEnemyForDodge(xBlomma1);

                    Enemy xBlomma2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(399, 237));
                    _RogueLike_SetupEnemyForDodge(xBlomma2);

                    // Thirteen boulders: four around the inner corners, five in an X centred on
                    // (320, 190), and four at the outer corners near y 110 and 288.
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(206, 136));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(206, 271));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(438, 271));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(438, 136));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(320, 190));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(300, 172));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(340, 172));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(300, 208));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(340, 208));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(174, 110));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(459, 110));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(462, 288));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Boulder, new Vector2(176, 288));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BoarDodging02)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 900 and 4 players give 600, before perks.
                    xBagman.iParTime = 1000 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // This room has only boars, five of them, and each goes through the dodge
                    // setup as soon as it spawns.
                    Enemy xBoar1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(249, 148));
                    _RogueLike_SetupEnemyForDodge(xBoar1);

                    Enemy xBoar2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(394, 157));
                    _RogueLike_SetupEnemyForDodge(xBoar2);

                    Enemy xBoar3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(220, 228));
                    _RogueLike_SetupEnemyForDodge(xBoar3);
                    
                    Enemy xBoar4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(357, 198));
                    _RogueLike_SetupEnemyForDodge(xBoar4);

                    Enemy xBoar5 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(405, 247));
                    _RogueLike_SetupEnemyForDodge(xBoar5);          
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_DontGetHitBoar)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallengeMK2 xBagman = new Bagmen.RogueLikeNoDamageChallengeMK2();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // A flat par of 360, not scaled by player count.
                    xBagman.iParTime = 360;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // Spell instance ids start at 7789 and increase per spell, so these five get
                    // 7789..7793.
                    ushort Ids = 7789;
                    // The spawn area is the room inset by 30 on the left and right and by 20 on
                    // the top and bottom. Example: bounds 100..540 by 100..300 give (130, 120,
                    // 380, 160).
                    Rectangle recSpawn = new Rectangle(iLeft+30, iTop+20,iRight-iLeft-60,iBottom-iTop-40 );
                    for(int i =0;i<5;i++)
                    {
                        // Each spit's position is drawn from randLevelLoadStuff inside recSpawn,
                        // so these five positions depend on every draw made earlier in the same
                        // load.
                        Vector2 v2Spawn = Utility.RandomizePositionInsideRectangle(recSpawn, RogueLikeMode.randLevelLoadStuff);
                        // A new IEntity is passed as the caster. The as cast requires this spell
                        // type to create an _EnemySpells_MimicFireSpit, because its fields are
                        // written directly below.
                        _EnemySpells_MimicFireSpit xSpell = Program.game._EntityMaster_AddSpellInstance(Ids++, SpellCodex.SpellTypes._EnemySpells_MimicFireSpit, new IEntity(), v2Spawn) as _EnemySpells_MimicFireSpit;
                        // Origin and target are both set to the spawn point, so each spit lands
                        // where it starts. Its target indicator marks that spot.
                        xSpell.v2Origin = xSpell.v2Target = v2Spawn;
                        // The burn, height and travel values are all set before
                        // CreateTargetIndicator, so the indicator is made only after the spell's
                        // target and timing have their final values.
                        xSpell.iBurnDurationOverride = 600;
                        xSpell.iBurnDamage = 10;
                        xSpell.fMaxHeight = 60;
                        xSpell.iTravelTime = 80;
                        xSpell.CreateTargetIndicator();
                        // These spells persist through cutscenes.
                        xSpell.bSurviveCutscenes = true;
                    }

                    foreach(PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        // Every player gets a temporary damage-immunity watcher as the room
                        // starts.
                        _EntityMaster_AddWatcher(new Watchers.MakeTemporarilyDamageImmuneWatcher(xView.xEntity.xBaseStats), true);
                    }

                    Enemy xBoar1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(249, 148));
                    _RogueLike_SetupEnemyForDodge(xBoar1);

                    bool bCharge = true;

                    // The extra arguments pass bCharge = true for boars 2 and 4 only. The others
                    // use the default overload.
                    Enemy xBoar2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(394, 157),1,0f,bCharge);
                    _RogueLike_SetupEnemyForDodge(xBoar2);

                    Enemy xBoar3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(220, 228));
                    _RogueLike_SetupEnemyForDodge(xBoar3);

                    bCharge = true;
                    Enemy xBoar4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(357, 198), 1, 0f, bCharge);
                    _RogueLike_SetupEnemyForDodge(xBoar4);
                    
                    Enemy xBoar5 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(405, 247));
                    _RogueLike_SetupEnemyForDodge(xBoar5);          
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_DontGetHitPillar)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallengeMK2 xBagman = new Bagmen.RogueLikeNoDamageChallengeMK2();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(324, 176);
                    // A flat par of 310, 50 below the boar version of this room, and not scaled by
                    // player count.
                    xBagman.iParTime = 310;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    // Same starting id as the boar room.
                    ushort ids = 7789;
                    // recSpawn covers x 189..458 and y 114..252.
                    Rectangle recSpawn = new Rectangle(189, 114, 269, 138);
                    // i is decremented whenever the random spot hits static collision within
                    // radius 9. The loop therefore ends only after 5 + DifficultySetting free
                    // spots are found.
                    for(int i=0;i<5+CAS.DifficultySetting;i++)
                    {
                        Vector2 v2Spot = Utility.RandomizePositionInsideRectangle(recSpawn, RogueLikeMode.randLevelLoadStuff);
                        // Rejected spots still use up level-stream draws, so the number of draws
                        // this loop makes depends on how often the random spots hit static
                        // collision.
                        if (_CollisionMaster_CheckVsStatic(v2Spot, 9, 1))
                            --i;
                        else
                        {
                            // This overload takes an explicit id. ids++ gives the first slime 7789
                            // and each later slime the next value.
                            SlowSlime xSlowSlime = Program.game._EntityMaster_AddDynamicEnvironment(ids++, DynamicEnvironmentCodex.ObjectTypes.SlowSlime, v2Spot) as SlowSlime;
                            // The slow grows with difficulty: 0 gives 0.45, and 2 gives 0.45 -
                            // 0.10 = 0.35.
                            xSlowSlime.fMoveSpeedDebuff = 0.45f - 0.05f * CAS.DifficultySetting;
                        }
                    }

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;
                    // The pillar rocks are loaded only after the slime loop has finished its
                    // static checks.
                    _RogueLike_PillarMountainRocks(iWhichStump);

                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        _EntityMaster_AddWatcher(new Watchers.MakeTemporarilyDamageImmuneWatcher(xView.xEntity.xBaseStats), true);
                    }

                    Enemy xBee1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(316, 188));
                    _RogueLike_SetupEnemyForDodge(xBee1);

                    bool bCharge = true;
                    Enemy xBee2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(281, 172),1,0f,bCharge);
                    _RogueLike_SetupEnemyForDodge(xBee2);

                    Enemy xBee3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(355, 165));
                    _RogueLike_SetupEnemyForDodge(xBee3);

                    bCharge = true;
                    // bCharge is toggled before each call and is read only by the overloads that
                    // take it.
                    Enemy xRabbi = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(284, 207),1,0f,bCharge);
                    _RogueLike_SetupEnemyForDodge(xRabbi);

                    bCharge = false;
                    Enemy xSlime = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(387, 154), 1, 0f ,bCharge);
                    _RogueLike_SetupEnemyForDodge(xSlime);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BulletHell01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // The bullet-hell controller gets the room's encounter value and the challenge
                    // bagman, and is added as bagman 1.
                    Bagmen.RogueLikeBullethellControl xBullet = new Bagmen.RogueLikeBullethellControl(xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter, xBagman);
                    // The controller takes id 1, apart from the challenge at id 0. It can only be
                    // built after that challenge exists, because its constructor receives it.
                    _EntityMaster_AddBagman(xBullet, 1);
                    xBagman.v2SpawnItemAt = new Vector2(320, 150);
                    // A flat par of 980 in all three bullet-hell rooms, not scaled by player
                    // count.
                    xBagman.iParTime = 980;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    // Flying Fortress force-field layouts come from the seed modulo 8.
                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8;

                    _RogueLike_FlyingFortressForcefields(iWhichStump, xBagman);

                    // An extra static box spans (-100, -100) to (900, -25), above the room's top
                    // edge.
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(-100 + 0, -100 + 0 , 1000, 75))); 
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BulletHell02)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    Bagmen.RogueLikeBullethellControl xBullet = new Bagmen.RogueLikeBullethellControl(xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter, xBagman);
                    _EntityMaster_AddBagman(xBullet, 1);
                    xBagman.v2SpawnItemAt = new Vector2(320, 150);
                    xBagman.iParTime = 980;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);
                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8;

                    _RogueLike_FlyingFortressForcefields(iWhichStump, xBagman);

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(-100 + 0, -100 + 0 , 1000, 75))); 
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BulletHell03)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    Bagmen.RogueLikeBullethellControl xBullet = new Bagmen.RogueLikeBullethellControl(xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter, xBagman);
                    _EntityMaster_AddBagman(xBullet, 1);
                    xBagman.v2SpawnItemAt = new Vector2(320, 150);
                    xBagman.iParTime = 980;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);
                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8;

                    _RogueLike_FlyingFortressForcefields(iWhichStump,xBagman);                                               

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(-100 + 0, -100 + 0 , 1000, 75))); 
                }
            }
            #endregion

            #region Halloween
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.HalloweenSurvival01_GhostyAndThorns)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // A flat par of 900 in the first two Halloween survival rooms; the third uses
                    // 1000.
                    xBagman.iParTime = 900;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // The same client check as the Halloween chicken rooms, but here the thorn
                    // area comes from the room bounds and 30 is passed as the spawner's last
                    // argument.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The thorn area is the room inset 5 on every side. The spawner's id is 7.
                        Bagmen.SpawnTrapsInRoguelikeBagman xEvil = (_EntityMaster_AddBagman(new Bagmen.SpawnTrapsInRoguelikeBagman(xBagman, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Halloween_Delayed,
                            new Rectangle(iLeft + 5, iTop + 5, (iRight - iLeft) - 10, (iBottom - iTop) - 10), 30), 7)) as Bagmen.SpawnTrapsInRoguelikeBagman;
                        // Starting the counter at -40 instead of 0 is the only shown difference
                        // from a fresh spawner.
                        xEvil.iCounter = -40;
                    }
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // Two ghosts at y 148, 120 units apart.
                    Enemy xGhosty = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(300, 148));
                    // The dodge setup returns the enemy, so ultimate guard is set on that same
                    // instance.
                    _RogueLike_SetupEnemyForDodge(xGhosty).xBaseStats.bUltimateGuard = true;     
                    
                    Enemy xGhosty2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(420, 148));
                    _RogueLike_SetupEnemyForDodge(xGhosty2).xBaseStats.bUltimateGuard = true;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.HalloweenSurvival02_Bats)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.iParTime = 900;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // Bats are added on every network role, unlike the thorns. 210 and the par
                    // time are passed to the bat spawner.
                    Bagmen.SpawnBatsInRoguelikeBagman xEvil = (_EntityMaster_AddBagman(new Bagmen.SpawnBatsInRoguelikeBagman(xBagman, 210,xBagman.iParTime), 7)) as Bagmen.SpawnBatsInRoguelikeBagman;
                    // The bat spawner's counter also starts at -40, like the thorn spawners in
                    // these rooms.
                    xEvil.iCounter = -40;
                }

                // The well sprite and its collider are outside the bCompleted check, so they stay
                // after the room is cleared.
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/Halloween Forest/well",
                new Vector2(320,180), new Vector2(27,38), 0.0f);

                // A 38 by 12 box is centered on the well at (320, 180).
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(38,12,0f,new Vector2(320,180),null,0f,null));
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.HalloweenSurvival03_BatsAndThorns)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.iParTime = 1000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // The third room passes 315 instead of 210 to the bat spawner, again along
                    // with the perk-adjusted par.
                    Bagmen.SpawnBatsInRoguelikeBagman xEvil = (_EntityMaster_AddBagman(new Bagmen.SpawnBatsInRoguelikeBagman(xBagman, 315,xBagman.iParTime), 7)) as Bagmen.SpawnBatsInRoguelikeBagman;
                    xEvil.iCounter = -40;

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Thorns here use bagman id 8, because 7 already holds the bat spawner.
                        Bagmen.SpawnTrapsInRoguelikeBagman xThorns = (_EntityMaster_AddBagman(new Bagmen.SpawnTrapsInRoguelikeBagman(xBagman, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Halloween_Delayed,
                            new Rectangle(iLeft + 5, iTop + 5, (iRight - iLeft) - 10, (iBottom - iTop) - 10), 50), 8)) as Bagmen.SpawnTrapsInRoguelikeBagman;
                        xThorns.iCounter = -40;
                    }
                }

                // The well sprite and collider repeat the second Halloween room, and likewise stay
                // after the room is cleared.
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/Halloween Forest/well",
                new Vector2(320, 180), new Vector2(27, 38), 0.0f);

                xCollisionMaster.RegisterStaticCollider(new BoxCollider(38, 12, 0f, new Vector2(320, 180), null, 0f, null));
            }
            #endregion

            #region Winter
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.WinterSurvival01_IceAndWinds)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 800, and 4 players give 500.
                    xBagman.iParTime = 900 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // FromBothSides is the only wind direction passed to
                    // SpawnWindsinRoguelikBagman anywhere in this method.
                    Bagmen.SpawnWindsinRoguelikBagman.Direction enWindDir = Bagmen.SpawnWindsinRoguelikBagman.Direction.FromBothSides;
                    Bagmen.SpawnWindsinRoguelikBagman xWindMaker = new Bagmen.SpawnWindsinRoguelikBagman(enWindDir);
                    // The spawn delay is set before the wind maker is registered.
                    xWindMaker.iWindSpawnDelay = 90;
                    // The wind maker uses bagman id 162 and fires from both sides. Its spawn delay
                    // is 90.
                    _EntityMaster_AddBagman(xWindMaker, 162);

                    // The slippery ground and frost grid are the same as in the winter chicken
                    // rooms and cover the whole room bounds.
                    SlipperySurface xSurface = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlipperyArea, new Vector2(319, 297)) as SlipperySurface;
                    xSurface.colDebuffCollider = new BoxCollider(xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds);
                    xSurface.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                    xSurface.iDeath = int.MaxValue;

                    for (int x = 0; x < 16; ++x)
                        for (int y = 0; y < 10; ++y)
                        {
                            Vector2 v2Gpos = new Vector2(158 + x * 22, 119 + y * 18);
                            v2Gpos += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6f;
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium));
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium));
                        }
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.WinterSurvival02_IceAndIceThorns)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 650, and 4 players give 500.
                    xBagman.iParTime = 700 - (dixPlayers.Count * 50);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The ice thorns use the room inset by 5 on each side, like the Halloween
                        // thorn rooms, with 20 as the last argument.
                        Bagmen.SpawnTrapsInRoguelikeBagman xThorns = (_EntityMaster_AddBagman(new Bagmen.SpawnTrapsInRoguelikeBagman(xBagman, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_Delayed,
                            new Rectangle(iLeft + 5, iTop + 5, (iRight - iLeft) - 10, (iBottom - iTop) - 10), 20), 7)) as Bagmen.SpawnTrapsInRoguelikeBagman;
                        xThorns.iCounter = -40;
                    }
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    SlipperySurface xSurface = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlipperyArea, new Vector2(319, 297)) as SlipperySurface;
                    xSurface.colDebuffCollider = new BoxCollider(xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds);
                    xSurface.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                    xSurface.iDeath = int.MaxValue;

                    for (int x = 0; x < 16; ++x)
                        for (int y = 0; y < 10; ++y)
                        {
                            Vector2 v2Gpos = new Vector2(158 + x * 22, 119 + y * 18);
                            v2Gpos += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6f;
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium));
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium));
                        }
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.WinterSurvival03_BombsAndTrains)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 850 and 4 players give 700, before perks.
                    xBagman.iParTime = 900 - (dixPlayers.Count * 50);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                // Track and coop sprites are loaded even in cleared rooms. Only the train and bomb
                // bagmen depend on bCompleted.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Winterland/traintracks", new Vector2(166, 78), new Vector2(0, 0), 0f);
                // Two down-facing coops at y 93 and two right-facing ones at x 125, all with
                // origin (17, 51) and the same last argument of 5.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Winterland/traincoop_down", new Vector2(257, 93), new Vector2(17, 51), 5f);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Winterland/traincoop_down", new Vector2(353, 93), new Vector2(17, 51), 5f);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Winterland/traincoop_right", new Vector2(125, 161), new Vector2(17, 51), 5f);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Winterland/traincoop_right", new Vector2(125, 227), new Vector2(17, 51), 5f);

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The train and bomb makers take ids 50 and 51. The as casts keep typed
                    // references so their fields can be set below.
                    Bagmen.RogueToyTrainChallenge xTrainMaker = _EntityMaster_AddBagman(new Bagmen.RogueToyTrainChallenge(), 50) as Bagmen.RogueToyTrainChallenge;
                    Bagmen.ToyFactoryFallingBombsBagman xBombMaker = _EntityMaster_AddBagman(new Bagmen.ToyFactoryFallingBombsBagman(), 51) as Bagmen.ToyFactoryFallingBombsBagman;
                    // The train challenge starts in state -1 rather than its default.
                    xTrainMaker.iState = -1;

                    // Fills a 3 by 3 grid of bomb zones, with the first index as column and the
                    // second as row. Rows sit near y 120, 189 and 255.
                    xBombMaker.av2BombZones[0, 0] = new Vector2(220, 120);
                    xBombMaker.av2BombZones[1, 0] = new Vector2(322, 120);
                    xBombMaker.av2BombZones[2, 0] = new Vector2(423, 120);
                    xBombMaker.av2BombZones[0, 1] = new Vector2(219, 189);
                    xBombMaker.av2BombZones[1, 1] = new Vector2(320, 189);
                    xBombMaker.av2BombZones[2, 1] = new Vector2(418, 189);
                    xBombMaker.av2BombZones[0, 2] = new Vector2(210, 259);
                    // The bottom row is uneven, with y ranging from 253 to 260.
                    xBombMaker.av2BombZones[1, 2] = new Vector2(323, 253);
                    xBombMaker.av2BombZones[2, 2] = new Vector2(428, 260);
                }
            }
            #endregion

            #region Season Change
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.SeasonSurvival01_IceMaze)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    // Season survival rooms register the challenge bagman under id 10, not 0.
                    _EntityMaster_AddBagman(xBagman, 10);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 740 and 4 players give 560, before perks.
                    xBagman.iParTime = 800 - (dixPlayers.Count * 60);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_SeasonChangeSpearBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 3, xBagman);                    
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The wind direction defaults to north and is taken from the first existing
                    // neighbor, checked in the order east, south, west.
                    Bagmen.IceMazeChallengeBagman.Direction enWindDir = Bagmen.IceMazeChallengeBagman.Direction.FromNorth;

                    // Only the first non-null neighbour counts, so a room with both east and south
                    // neighbours gets FromEast.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        enWindDir = Bagmen.IceMazeChallengeBagman.Direction.FromEast;

                    else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        enWindDir = Bagmen.IceMazeChallengeBagman.Direction.FromSouth;
                    
                    else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        enWindDir = Bagmen.IceMazeChallengeBagman.Direction.FromWest;

                    // The maze maker takes id 162, the same id the wind spawners use in other
                    // rooms.
                    Bagmen.IceMazeChallengeBagman xMazeMaker = new Bagmen.IceMazeChallengeBagman(enWindDir);
                    _EntityMaster_AddBagman(xMazeMaker, 162);
                    // The maze gets its own Random seeded from the level stream. Its layout is
                    // fixed by that one draw, and later level draws are not affected by its size.
                    xMazeMaker.rand = new Random(RogueLikeMode.randLevelLoadStuff.Next());
                    xMazeMaker.iDynamicIDPool = 1000;
                    // The static id pool is set to 30000 before GenerateMaze, apart from the maze
                    // maker's own pool starting at 1000.
                    DynamicEnvironment.iIDPool = 30000;
                    // GenerateMaze runs last, after its Random and both id pools have been set.
                    xMazeMaker.GenerateMaze();
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.SeasonSurvival02_GreenThornsAndWind)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 10);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 800 and 4 players give 500, before perks.
                    xBagman.iParTime = 900 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    Bagmen.SpawnWindsinRoguelikBagman.Direction enWindDir = Bagmen.SpawnWindsinRoguelikBagman.Direction.FromBothSides;
                    Bagmen.SpawnWindsinRoguelikBagman xWindMaker = new Bagmen.SpawnWindsinRoguelikBagman(enWindDir);
                    xWindMaker.iWindSpawnDelay = 90;
                    // The wind maker at id 162 and the thorn spawner at id 163 sit alongside the
                    // challenge at id 10.
                    _EntityMaster_AddBagman(xWindMaker, 162);

                    // The thorn area (82, 131, 479, 181) is fixed, not derived from the room
                    // bounds.
                    Bagmen.SpawnTrapsInRoguelikeBagman xThorns = new Bagmen.SpawnTrapsInRoguelikeBagman(xBagman, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Spawner,
                            new Rectangle(82, 131, 479, 181), 180);
                    _EntityMaster_AddBagman(xThorns, 163);

                    // Here the spear blockades come after the hazards, while the first season room
                    // adds them right after the par.
                    _RogueLike_SeasonChangeSpearBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 3, xBagman);    
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.SeasonSurvival03_SummerHydraFireAndThorns)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 10);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.iParTime = 900 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    Bagmen.SpawnTrapsInRoguelikeBagman xThorns = new Bagmen.SpawnTrapsInRoguelikeBagman(xBagman, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Delayed,
                            new Rectangle(82, 131, 479, 181), 70);
                    _EntityMaster_AddBagman(xThorns, 163);

                    _RogueLike_SeasonChangeSpearBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 3, xBagman);

                    // The hydra pit texture is registered for the sorted pass and also set as the
                    // alternate for Below1 and Below2.
                    StaticRenderComponent mRendComp = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Summer"),
                        new TransformComponent(new Vector2(275, 124)));
                    mRendComp.v2Offset = Vector2.Zero;
                    // The component is registered before its alternate textures are filled in; all
                    // three loads name the same asset.
                    xRenderMaster.RegisterSortedRenderComponent(mRendComp);
                    mRendComp.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Below1] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Summer");
                    mRendComp.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Below2] = xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/SeasonChange/Water/HydraPitB_Summer");

                    EnemyCodex.EnemyTypes xSolo = EnemyCodex.EnemyTypes.SoloHydra_Summer;
                    // The hydra spawns at (320, 161), inside the pit box registered at the end of
                    // this branch, which covers x 281..359 and y 101..187.
                    Enemy xEnemy = _EntityMaster_AddEnemy(xSolo, new Vector2(320, 161));

                    // The as cast requires SoloHydra_Summer to use a SoloHydraAI, because xAI is
                    // used directly below.
                    Behaviours.SoloHydraAI xAI = xEnemy.xBehaviour as Behaviours.SoloHydraAI;
                    // Two lists of seven breath targets, alternating from side to side across the
                    // room, one list per sweep.
                    xAI.lv2IceBreathTargetsFirstGo = new List<Vector2>() { new Vector2(537, 145), new Vector2(488, 286), new Vector2(399, 142), new Vector2(318, 290), new Vector2(235, 150), new Vector2(158, 279), new Vector2(95, 148) };
                    xAI.lv2IceBreathTargetsSecondGo = new List<Vector2>() { new Vector2(95, 275), new Vector2(170, 151), new Vector2(246, 282), new Vector2(324, 204), new Vector2(397, 290), new Vector2(468, 155), new Vector2(543, 285) };
                    // bActive is set and the ball setup receives the hydra's spawn position,
                    // before the hydra is attached to the thorn spawner.
                    xAI.bActive = true;
                    xAI.InitBallzAndStuff(xEnemy.xTransform.v2Pos);
                    // The hydra is attached to the thorn spawner. Its combat colliders are turned
                    // off and it is not instantiated over the network.
                    xThorns.xRoomClear.AttachEnemy(xEnemy);
                    xEnemy.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xEnemy.bInstantiateInNetwork = false;

                    // bAlwaysBreath is set before the four OnUpdate calls, so the AI starts
                    // already advanced four ticks.
                    xAI.bAlwaysBreath = true;
                    xAI.OnUpdate();
                    xAI.OnUpdate();
                    xAI.OnUpdate();
                    xAI.OnUpdate();

                    // Layer-5 walls on the left (x 0..68), bottom (y 324..360) and right (x
                    // 571..640) of a 640 by 360 area.
                    BoxCollider xBox = new BoxCollider(0, 0, 68, 360);
                    xBox.ibitLayers = Utility.CreateIntMask(5);
                    xCollisionMaster.RegisterStaticCollider(xBox);

                    xBox = new BoxCollider(0, 324, 640, 36);
                    xBox.ibitLayers = Utility.CreateIntMask(5);
                    xCollisionMaster.RegisterStaticCollider(xBox);

                    xBox = new BoxCollider(571, 0, 69, 360);
                    xBox.ibitLayers = Utility.CreateIntMask(5);
                    xCollisionMaster.RegisterStaticCollider(xBox);

                    // This box has no layer mask set and covers the pit around the hydra.
                    xBox = new BoxCollider(281, 101, 78, 86);                  
                    // No ibitLayers change is made, so this box keeps the mask BoxCollider starts
                    // with, unlike the three walls.
                    xCollisionMaster.RegisterStaticCollider(xBox);
                }
            }
            #endregion

            #region MountMushroom

            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival01_RedSpinsectsAndMushroom)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 690 and 4 players give 510, before perks.
                    xBagman.iParTime = 750 - (dixPlayers.Count * 60);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateMtBloomBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 12, xBagman);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // Three beetles stand in a row at y 139, and a fourth is at (324, 240), below
                    // the mushroom.
                    Enemy xBeetle1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, new Vector2(241, 139));
                    _RogueLike_SetupEnemyForDodge(xBeetle1);

                    Enemy xBeetle2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, new Vector2(311, 139));
                    _RogueLike_SetupEnemyForDodge(xBeetle2);

                    Enemy xBeetle3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, new Vector2(395, 139));
                    _RogueLike_SetupEnemyForDodge(xBeetle3);

                    Enemy xBeetle4 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, new Vector2(324, 240));
                    _RogueLike_SetupEnemyForDodge(xBeetle4);
                    
                    Enemy xMushroom1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(324, 206));
                    _RogueLike_SetupEnemyForDodge(xMushroom1);
                    // Max and current HP are both set to 99998. The mushroom is also slowed to
                    // 0.75 speed.
                    xMushroom1.xBaseStats.iBaseMaxHP = xMushroom1.xBaseStats.iHP = 99998;
                    xMushroom1.xBaseStats.fCurrentMoveSpeedMod = 0.75f;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // The item and pin spawns sit far below the usual y range, near y 590.
                    xBagman.v2SpawnItemAt = new Vector2(312, 589);
                    // This is the only room in this method that sets v2PinSpawnOverride.
                    xBagman.v2PinSpawnOverride = new Vector2(344, 593);
                    xBagman.iParTime = 500;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    // 100 is passed here instead of a seed modulo 12.
                    _RogueLike_CreateMtBloomBlockades(100, xBagman);

                    // The mimic bagman receives the room seed, so its pattern depends on the room.
                    _EntityMaster_AddBagman(new Bagmen.MirrorBounceSurvivalMimicInRoguelikeBagman(xBagman, xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed), 1);
                }
            }
            #endregion

            #region TaiMing
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.TaiMingSurvival01_MimicShockwaveDontGetHit)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 150);
                    // A flat par of 420.
                    xBagman.iParTime = 420;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateTaiMingBlockades(xBagman);

                    RogueLikeMode.Room xRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
                    // The jump bagman is also seeded from the room seed.
                    Bagmen.SurvivalChallenge_UltraJumpFiestaBagman xBagMan = new Bagmen.SurvivalChallenge_UltraJumpFiestaBagman(xBagman,xRoom.iRandSeed );
                    // The jump bagman takes id 5, the same id as the fire-spitting mimic in the
                    // next room.
                    _EntityMaster_AddBagman(xBagMan, 5);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.TaiMingSurvival02_BarrelsAndFireSpit)
            {
                // The alias is taken outside the bCompleted check because the overlay code at the
                // end of this branch also reads the room.
                RogueLikeMode.Room xRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBagman = new Bagmen.RogueLikeNoDamageChallange_OBSOLETE();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 180);
                    // 1 player gives 840 and 4 players give 660, before perks.
                    xBagman.iParTime = 900 - (dixPlayers.Count * 60);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime, true);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_CreateTaiMingBlockades(xBagman);



                    Bagmen.SurvivalChallenge_FireSpittingMiniMimicInRoguelikeBagman xBagMan = new Bagmen.SurvivalChallenge_FireSpittingMiniMimicInRoguelikeBagman(xBagman, xRoom.iRandSeed);
                    // Interval 140 between fire-spitting spawns.
                    xBagMan.iSpawnStuffInterval = 140;
                    _EntityMaster_AddBagman(xBagMan, 5);

                    // Six barrels, each cast to MonkeyThrowThing_BouncingBarrel, with a fly
                    // direction of either (0, -1) or (0, 1).
                    MonkeyThrowThing_BouncingBarrel xThing = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_BouncingBarrelA, new Vector2(165, 190));
                    xThing.v2FlyDir = new Vector2(0, -1);
                    // Each barrel is started with OnLand after its fly direction is set, so it
                    // begins bouncing along that vertical axis.
                    xThing.OnLand();

                    xThing = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_BouncingBarrelA, new Vector2(210, 300));
                    xThing.v2FlyDir = new Vector2(0, 1);
                    xThing.OnLand();

                    xThing = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_BouncingBarrelB, new Vector2(252, 150));
                    xThing.v2FlyDir = new Vector2(0, 1);
                    xThing.OnLand();

                    xThing = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_BouncingBarrelB, new Vector2(393, 150));
                    xThing.v2FlyDir = new Vector2(0, -1);
                    xThing.OnLand();

                    xThing = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_BouncingBarrelA, new Vector2(440, 190));
                    xThing.v2FlyDir = new Vector2(0, 1);
                    xThing.OnLand();

                    xThing = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_BouncingBarrelA, new Vector2(481, 300));
                    xThing.v2FlyDir = new Vector2(0, 1);
                    xThing.OnLand();
                }

                // Bit test on the room's property flags. The overlay is drawn only with
                // RoomVarianceC, and RoomVarianceK then picks the Past folder over Present.
                if(((int)xRoom.enPropertyFlags & (int)RogueLikeMode.Room.RoomProperties.RoomVarianceC) != 0)
                {
                    // For a past room the loaded asset is Bkg/ZoneX_RogueLike/Tai
                    // Ming/Past/mimickant; otherwise Present takes the place of Past.
                    string sModilessPath = "Bkg/ZoneX_RogueLike/Tai Ming/";
                    bool bIsPast = ((int)xRoom.enPropertyFlags & (int)RogueLikeMode.Room.RoomProperties.RoomVarianceK) != 0;
                    string sVarianceStr = bIsPast ? "Past" : "Present";

                    // This load is outside the bCompleted check, so the overlay also appears in
                    // cleared rooms.
                    _LoadObject_LoadArbitraryStatic(sModilessPath + sVarianceStr + "/mimickant",
                new Vector2(564, 307), new Vector2(0, 0), 0.0f);
                }
            }
            #endregion

            #region Kill Kill in Order

            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderPillar01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // A flat par of 900 in both pillar kill-in-order rooms.
                    xBagman.iParTime = 900;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_PillarMountainRocks(iWhichStump);

                    // The order of AddMonsterToDefeatOrder calls is the required kill order.
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(279, 183)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(326, 172)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(290, 156)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(366, 155)));

                    // Extra targets are appended for each additional player: 2 players add one
                    // bee, 4 players add three enemies in total.
                    if (CAS.NumberOfPlayers >= 2)
                        xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(360, 155)));

                    if (CAS.NumberOfPlayers >= 3)
                        xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(356, 175)));

                    if (CAS.NumberOfPlayers >= 4)
                        xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(360, 180)));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderPillar02)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.iParTime = 900;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;

                    _RogueLike_PillarMountainRocks(iWhichStump);
                    
                    // In this room the second-player bee is added first, so with 2 or more players
                    // it leads the order.
                    if (CAS.NumberOfPlayers >= 2)
                        xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(360, 155)));

                    // With one player, the Blomma leads the order.
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(330, 185)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(289, 168)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(308, 201)));

                    if (CAS.NumberOfPlayers >= 3)
                        xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(356, 175)));

                    if (CAS.NumberOfPlayers >= 4)
                        xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(360, 180)));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderEG01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 800 and 4 players give 500.
                    xBagman.iParTime = 900 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // The order here is the central Blomma, then the left and right slimes, then
                    // the boar just below the centre.
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(319, 185)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(238, 185)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(397, 185)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(320, 206)));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderEG02)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 1400 and 4 players give 1100.
                    xBagman.iParTime = 1500 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(320, 186)));
                    // Each hive's BeeHiveAI is given the challenge before the hive joins the
                    // order; the cast assumes that AI type.
                    Enemy xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BeeHive, new Vector2(220, 186));
                    (xEnemy.xBehaviour as Behaviours.BeeHiveAI).xBagMan = xBagman;
                    xBagman.AddMonsterToDefeatOrder(xEnemy);
                    xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BeeHive, new Vector2(420, 186));
                    (xEnemy.xBehaviour as Behaviours.BeeHiveAI).xBagMan = xBagman;
                    xBagman.AddMonsterToDefeatOrder(xEnemy);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderHalloween01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.iParTime = 1000 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // The trailing numbers repeat each spawn's y.
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(196, 185)));//185
                    // The order runs left to right by x, from 196 to 431, with y swinging between
                    // about 162 and 194.
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(218, 163)));//163
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(266, 184)));//184
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(319, 162)));//162
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(363, 191)));//191
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(397, 165)));//165
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Ghosty, new Vector2(431, 194)));//194

                    // The grave sprites and nine 35 by 10 colliders are added only while the room
                    // is uncleared.
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone008_HalloForest/Stufz/topgraves", new Vector2(209, 174), new Vector2(16, 31), 0f);
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone008_HalloForest/Stufz/botgraves", new Vector2(209, 241), new Vector2(16, 31), 0f);


                    // Five boxes in the top row at y 168 and four in the bottom row at y 236, each
                    // 35 by 10. The top row has a gap between x 315 and 369.
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(191, 168, 35, 10)));
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(236, 168, 35, 10)));

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(280, 168, 35, 10)));

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(369, 168, 35, 10)));

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(414, 168, 35, 10)));

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(191, 236, 35, 10)));

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(280, 236, 35, 10)));

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(363, 236, 35, 10)));

                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(414, 236, 35, 10)));
                }
            }

            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderHalloween02)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.iParTime = 1000 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));

                    // The order is the right pumpkin, then the central Halloweed, then the left
                    // pumpkin.
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, new Vector2(362, 179)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Halloweed, new Vector2(320, 186)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, new Vector2(266, 179)));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderFF01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    // 1 player gives 1100 and 4 players give 800.
                    xBagman.iParTime = 1200 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Pecko, new Vector2(321, 217)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Wisp, new Vector2(381, 183)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Wisp, new Vector2(267, 243)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Wisp, new Vector2(381, 243)));

                    // The force-field layout comes from the seed modulo 8 and is added after the
                    // enemies.
                    _RogueLike_FlyingFortressForcefields(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8, xBagman);
                }
            }

            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderFF02)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(320, 212);
                    xBagman.iParTime = 1000 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Four BrawlerBots at the corners of a box, in clockwise order from the upper
                    // left.
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BrawlerBot, new Vector2(215, 146)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BrawlerBot, new Vector2(429, 146)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BrawlerBot, new Vector2(429, 284)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BrawlerBot, new Vector2(213, 284)));

                    _RogueLike_FlyingFortressForcefields(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8, xBagman);
                }
            }

            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderWinter01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // The winter and MtBloom kill-in-order rooms and the statue room never set
                    // v2SpawnItemAt, so it keeps whatever value the challenge starts with.
                    xBagman.iParTime = 1200 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, new Vector2(219, 171)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(427, 225)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(427, 143)));

                    // Blockades are added after the kill order is filled.
                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderWinter02)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.iParTime = 1200 - (dixPlayers.Count * 100);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GiftBoxMelee, new Vector2(202, 141)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(260, 221)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, new Vector2(398, 153)));
                    // This scoundrel spawns at the same point as the one two lines up.
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, new Vector2(260, 221)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GiftBoxRanged, new Vector2(411, 225)));

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The same slippery ground and frost grid as the winter chicken rooms, added
                    // after the kill order is set.
                    SlipperySurface xSurface = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlipperyArea, new Vector2(319, 297)) as SlipperySurface;
                    xSurface.colDebuffCollider = new BoxCollider(xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds);
                    xSurface.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1);
                    xSurface.iDeath = int.MaxValue;

                    for (int x = 0; x < 16; ++x)
                        for (int y = 0; y < 10; ++y)
                        {
                            Vector2 v2Gpos = new Vector2(158 + x * 22, 119 + y * 18);
                            v2Gpos += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6f;
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium));
                            _EffectMaster_AddEffect(new SortedAnimated(v2Gpos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium));
                        }
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderMtBloom01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillInOrderChallenge xBagman = new Bagmen.RogueLikeKillInOrderChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // 1 player gives 525 and 4 players give 300.
                    xBagman.iParTime = 600 - (dixPlayers.Count * 75);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(162, 232)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, new Vector2(483, 154)));
                    xBagman.AddMonsterToDefeatOrder(_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_Larva, new Vector2(322, 199)));

                    Enemy xThing = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, new Vector2(282, 158));
                    // Each poison flower's home is widened to the room bounds before it is added
                    // to the order.
                    xThing.xBehaviour.recHomeRectangle = xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds;
                    xBagman.AddMonsterToDefeatOrder(xThing);
                    xThing = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, new Vector2(220, 251));
                    xThing.xBehaviour.recHomeRectangle = xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds;
                    xBagman.AddMonsterToDefeatOrder(xThing);

                    _RogueLike_CreateMtBloomBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 12, xBagman);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // Returns early while uncleared, which skips the separate Simon Says check
                    // after this chain.
                    return;
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.TaiMingKillAtSameTime01_Statues)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeKillStatuesAtSameTimeChallenge xBagman = new Bagmen.RogueLikeKillStatuesAtSameTimeChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);
                    // 1 player gives 825 and 4 players give 600.
                    xBagman.iParTime = 900 - (dixPlayers.Count * 75);
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Each statue spawns inactive first. The first wakes at once, while the second
                    // is passed 50 through WakeUpSoon, so the two do not start together.
                    Enemy xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Statue, new Vector2(203, 194));
                    (xEnemy.xBehaviour as Behaviours.BasicStatueAI).SpawnAsInactive();
                    (xEnemy.xBehaviour as Behaviours.BasicStatueAI).WakeUp();
                    // AttachEnemy links each statue to the challenge after its wake state has been
                    // set.
                    xBagman.AttachEnemy(xEnemy);

                    xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Statue, new Vector2(438, 194));
                    (xEnemy.xBehaviour as Behaviours.BasicStatueAI).SpawnAsInactive();
                    (xEnemy.xBehaviour as Behaviours.BasicStatueAI).WakeUpSoon(50);
                    xBagman.AttachEnemy(xEnemy);

                    _RogueLike_CreateTaiMingBlockades(xBagman);
                }

                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    return;
                }
            }
            #endregion

            #region Elite Guard
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardBee)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikePerfectGuardChallange_AgainstEnemies xBagman = new Bagmen.RogueLikePerfectGuardChallange_AgainstEnemies();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(322, 187);
                    // A par of 50000 is large compared to other rooms.
                    xBagman.iParTime = 50000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Master Ji stands at a fixed point here, while the boar and pumpkin rooms
                    // place him relative to the room bounds.
                    NPC xMasterJi = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_MasterJi, new Vector2(363, 126));
                    xMasterJi.bIsInteractable = false;
                    xBagman.xMasterJi = xMasterJi;

                    // Players are sorted by number, so index i and layer i + 2 map the same way on
                    // every machine.
                    List<PlayerView> lxPlayers = _Players_GetPlayersSortedByNumber();
                    for (int i = 0; i < lxPlayers.Count; ++i)
                    {
                        // Every player's bee spawns at the same point, (339, 180).
                        Enemy xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(339, 180));
                        xEnemy.xBaseStats.bUltimateGuard = true;
                        xEnemy.bDisplayDamageNumbers = false;
                        xEnemy.bDropsAnyLoot = false;
                        xEnemy.bExpAwarded = true;
                        // Player i collides on layers 1 and i + 2, while its bee sits only on i +
                        // 2. Each enemy therefore meets only its own player. Example: player 0
                        // gets mask {1, 2}, and its bee gets {2}.
                        lxPlayers[i].xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1, i + 2 }));
                        xEnemy.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { i + 2 }));

                        // Other players' enemies are drawn at 0.1 alpha on this machine.
                        if(lxPlayers[i] != xLocalPlayer)
                            xEnemy.xRenderComponent.fAlpha = 0.1f;

                        // Pairs each enemy with its player before attaching it to the challenge.
                        xBagman.RegisterEnemyToPlayer(lxPlayers[i], xEnemy);
                        xBagman.AttachEnemy(xEnemy);                        
                    }
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        _EntityMaster_AddWatcher(new Watchers.MakeTemporarilyDamageImmuneWatcher(xView.xEntity.xBaseStats), true);
                    }

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;
                    _RogueLike_PillarMountainRocks(iWhichStump);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardBoar)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikePerfectGuardChallange_AgainstEnemies xBagman = new Bagmen.RogueLikePerfectGuardChallange_AgainstEnemies();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(322, 187);
                    xBagman.iParTime = 50000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Master Ji stands midway between the left edge and the center, 10 below the
                    // top.
                    NPC xMasterJi = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_MasterJi, new Vector2((iMidX + iLeft) / 2, iTop + 10));
                    xMasterJi.bIsInteractable = false;
                    xBagman.xMasterJi = xMasterJi;

                    List<PlayerView> lxPlayers = _Players_GetPlayersSortedByNumber();
                    for (int i = 0; i < lxPlayers.Count; ++i)
                    {
                        Enemy xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(339, 180));
                        (xEnemy.xBehaviour as Behaviours.BoarAI).bOnlyCharge = true;
                        xEnemy.xBaseStats.bUltimateGuard = true;
                        xEnemy.bDisplayDamageNumbers = false;
                        xEnemy.bDropsAnyLoot = false;
                        xEnemy.bExpAwarded = true;
                        lxPlayers[i].xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1, i + 2 }));
                        xEnemy.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { i + 2 }));

                        if (lxPlayers[i] != xLocalPlayer)
                            xEnemy.xRenderComponent.fAlpha = 0.1f;

                        xBagman.RegisterEnemyToPlayer(lxPlayers[i], xEnemy);
                        xBagman.AttachEnemy(xEnemy);
                    }
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        _EntityMaster_AddWatcher(new Watchers.MakeTemporarilyDamageImmuneWatcher(xView.xEntity.xBaseStats), true);
                    }

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardJackoLantern)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikePerfectGuardChallange_AgainstEnemies xBagman = new Bagmen.RogueLikePerfectGuardChallange_AgainstEnemies();
                    _EntityMaster_AddBagman(xBagman, 0);
                    xBagman.v2SpawnItemAt = new Vector2(322, 187);
                    xBagman.iParTime = 50000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    NPC xMasterJi = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_MasterJi, new Vector2((iMidX + iLeft) / 2, iTop + 10));
                    xMasterJi.bIsInteractable = false;
                    xBagman.xMasterJi = xMasterJi;

                    List<PlayerView> lxPlayers = _Players_GetPlayersSortedByNumber();
                    for (int i = 0; i < lxPlayers.Count; ++i)
                    {
                        // Same per-player pairing as the bee room, with a PyroPumpkin as each
                        // player's enemy.
                        Enemy xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, new Vector2(339, 180));
                        xEnemy.xBaseStats.bUltimateGuard = true;
                        // This enemy's ultimate guard switches off once a perfect guard lands.
                        xEnemy.xBaseStats.bDisableUltimateGuardOnPerfectGuard = true;
                        xEnemy.bDisplayDamageNumbers = false;
                        xEnemy.bDropsAnyLoot = false;
                        xEnemy.bExpAwarded = true;
                        lxPlayers[i].xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1, i + 2 }));
                        xEnemy.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { i + 2 }));

                        if (lxPlayers[i] != xLocalPlayer)
                            xEnemy.xRenderComponent.fAlpha = 0.1f;

                        xBagman.RegisterEnemyToPlayer(lxPlayers[i], xEnemy);
                        xBagman.AttachEnemy(xEnemy);
                    }
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        _EntityMaster_AddWatcher(new Watchers.MakeTemporarilyDamageImmuneWatcher(xView.xEntity.xBaseStats), true);
                    }

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }
            }

            #endregion

            #region PerfectGuard _RIR





            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.PerfectGuardFlying01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // This guard room uses a machine instead of enemies and sets no player layers
                    // or immunity watchers.
                    Bagmen.RogueLikePerfectGuardChallange xBagman = new Bagmen.RogueLikePerfectGuardChallange();
                    _EntityMaster_AddBagman(xBagman, 0);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/PerfectGuardFloorLine",
                new Vector2(280, 225), Vector2.Zero, 0f);

                    // The as cast requires Machine_Jumpy to create a
                    // Unique_PerfectGuardRoguelikeChallenge, which is then stored on the
                    // challenge.
                    Unique_PerfectGuardRoguelikeChallenge xMachine = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Machine_Jumpy, new Vector2(383, 228)) as Unique_PerfectGuardRoguelikeChallenge;
                    // The machine fires 6 shots.
                    xMachine.iNumberOfShots = 6;
                    xBagman.xMachine = xMachine;



                    xBagman.v2SpawnItemAt = new Vector2(329, 239);
                    xBagman.iParTime = 10000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8;

                    _RogueLike_FlyingFortressForcefields(iWhichStump, xBagman);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.PerfectGuardSeason01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // A defeat-enemies challenge at id 2 drives this room; the mages are attached
                    // to it one at a time.
                    Bagmen.RogueLikeDefeatEnemiesChallenge xBagman = new Bagmen.RogueLikeDefeatEnemiesChallenge();
                    _EntityMaster_AddBagman(xBagman, 2);

                    xBagman.v2SpawnItemAt = new Vector2(320, 200);
                    xBagman.iParTime = 700;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Four winter mages stand at y 144..152, from left to right. The first gets no
                    // delay and the others get SetHardUpdateDelay values of 120, 240 and 360.
                    Enemy xMage = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Winter, new Vector2(212, 147));
                    xMage.xBaseStats.bUltimateGuard = true;
                    (xMage.xBehaviour as Behaviours.WinterMageAI).bPerfectGuardedProjectileOnly = true;
                    xMage.xBaseStats.iBaseATK = 10;
                    xBagman.AttachEnemy(xMage);

                    xMage = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Winter, new Vector2(267, 149));
                    xMage.xBaseStats.bUltimateGuard = true;
                    (xMage.xBehaviour as Behaviours.WinterMageAI).bPerfectGuardedProjectileOnly = true;
                    xMage.xBaseStats.iBaseATK = 10;
                    (xMage.xBehaviour as Behaviours.WinterMageAI).SetHardUpdateDelay(120);
                    xBagman.AttachEnemy(xMage);

                    xMage = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Winter, new Vector2(349, 152));
                    xMage.xBaseStats.bUltimateGuard = true;
                    (xMage.xBehaviour as Behaviours.WinterMageAI).bPerfectGuardedProjectileOnly = true;
                    xMage.xBaseStats.iBaseATK = 10;
                    (xMage.xBehaviour as Behaviours.WinterMageAI).SetHardUpdateDelay(240);
                    xBagman.AttachEnemy(xMage);

                    xMage = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Winter, new Vector2(437, 144));
                    xMage.xBaseStats.bUltimateGuard = true;
                    (xMage.xBehaviour as Behaviours.WinterMageAI).bPerfectGuardedProjectileOnly = true;
                    xMage.xBaseStats.iBaseATK = 10;
                    (xMage.xBehaviour as Behaviours.WinterMageAI).SetHardUpdateDelay(360);
                    xBagman.AttachEnemy(xMage);

                    _RogueLike_SeasonChangeSpearBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 3, xBagman);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.TaiMingPerfectGuard01_MonkeyThrows)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.RogueLikeDefeatEnemiesChallenge xBagman = new Bagmen.RogueLikeDefeatEnemiesChallenge();
                    _EntityMaster_AddBagman(xBagman, 2);

                    xBagman.v2SpawnItemAt = new Vector2(320, 200);
                    xBagman.iParTime = 1100;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // Grass pile on the right at (509, 296) and rock pile on the left at (132,
                    // 296). Both are 4 units above the TaiMing chicken room's piles and use the
                    // same pickup offsets.
                    MonkeyThrowPile xPile = (MonkeyThrowPile)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowingPile_Grass, new Vector2(509, 296));
                    xPile.byPickupDir = 2;
                    xPile.v2PickupSpot = xPile.xTransform.v2Pos + new Vector2(0, -25);
                    xPile.lenAvailableThrowThings.Add(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_Rock);

                    MonkeyThrowPile xPile2 = (MonkeyThrowPile)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ThrowingPile_RockAlt, new Vector2(132, 296));
                    xPile2.byPickupDir = 2;
                    xPile2.v2PickupSpot = xPile2.xTransform.v2Pos + new Vector2(6, -14);
                    xPile2.lenAvailableThrowThings.Add(DynamicEnvironmentCodex.ObjectTypes.ThrowThing_Rock);

                    Enemy xMonkey = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Monkey, new Vector2(242, 171));
                    xMonkey.xBaseStats.iBaseATK = 10;
                    xBagman.AttachEnemy(xMonkey);

                    // 70000 HP. Passive monkeys are attached to a defeat-enemies challenge.
                    xMonkey.xBaseStats.iBaseMaxHP = xMonkey.xBaseStats.iHP = 70000;
                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).bPassiveMonkey = true;
                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).fExtraPickupChance = 0.35f;
                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).lxPilesAvailable.Add(xPile2);
                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).lxPilesAvailable.Add(xPile);

                    // The second monkey has the same settings but starts its AI counter at -30.
                    xMonkey = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Monkey, new Vector2(378, 251));
                    xMonkey.xBaseStats.iBaseATK = 10;
                    xMonkey.xBaseStats.iBaseMaxHP = xMonkey.xBaseStats.iHP = 70000;
                    xBagman.AttachEnemy(xMonkey);

                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).bPassiveMonkey = true;
                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).fExtraPickupChance = 0.35f;
                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).lxPilesAvailable.Add(xPile2);
                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).lxPilesAvailable.Add(xPile);

                    (xMonkey.xBehaviour as Behaviours.MonkeyAI).iCounter = -30;

                    // The same four outline colliders as ChickenChaseTaiMing01.
                    Collider xCol;
                    xCollisionMaster.RegisterStaticCollider(xCol = new BoxCollider(478, 286, 72, 30));
                    xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    xCollisionMaster.RegisterStaticCollider(xCol = new BoxCollider(85, 283, 38, 42));
                    xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    xCollisionMaster.RegisterStaticCollider(xCol = new BoxCollider(116, 303, 46, 21));
                    xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    xCollisionMaster.RegisterStaticCollider(xCol = new BoxCollider(new Rectangle(111, 290, 47, 30), MathHelper.ToRadians(28.08f)));
                    xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);

                    _RogueLike_CreateTaiMingBlockades(xBagman);
                }
            }


            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BlockPuzzle01)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The three block puzzles use this challenge class, with pars of 2000, 2000
                    // and 3000 before perks.
                    Bagmen.ArbitraryTimedRoguelikeChallenge xBagman = new Bagmen.ArbitraryTimedRoguelikeChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);

                    xBagman.v2SpawnItemAt = new Vector2(329, 214);
                    xBagman.iParTime = 2000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The puzzle is loaded after the bagman, and only while uncleared.
                    _LevelLoading_LoadPuzzle(IPuzzle.PuzzleID.MK2_RogueLikeChallengeBlock_01);
                }
            }


            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BlockPuzzle02)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.ArbitraryTimedRoguelikeChallenge xBagman = new Bagmen.ArbitraryTimedRoguelikeChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);

                    xBagman.v2SpawnItemAt = new Vector2(320, 231);
                    xBagman.iParTime = 2000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    _LevelLoading_LoadPuzzle(IPuzzle.PuzzleID.MK2_RogueLikeChallengeBlock_02);
                }
            }


            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BlockPuzzle03)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.ArbitraryTimedRoguelikeChallenge xBagman = new Bagmen.ArbitraryTimedRoguelikeChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);

                    xBagman.v2SpawnItemAt = new Vector2(320, 231);
                    xBagman.iParTime = 3000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateBlockades(xBagman, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight));
                }
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    _LevelLoading_LoadPuzzle(IPuzzle.PuzzleID.MK2_RogueLikeChallengeBlock_03);
                }
            }

            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.REMOVEDDestroyRock01_DestroyRock)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.ArbitraryTimedRoguelikeChallenge xBagman = new Bagmen.ArbitraryTimedRoguelikeChallenge();
                    // This challenge bagman uses id 1, since the spinsect bagman below takes id 0.
                    _EntityMaster_AddBagman(xBagman, 1);

                    xBagman.v2SpawnItemAt = new Vector2(326, 136);
                    xBagman.iParTime = 800;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    _RogueLike_CreateMtBloomBlockades(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 12, xBagman);
                }
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    // The spinsect bagman is added after the challenge at id 1 and cast back to
                    // its own class so OnInstruction can be called.
                    Bagmen.RoguelikeSpinsectChallengeBagman xSpinMonkey = (Bagmen.RoguelikeSpinsectChallengeBagman)_EntityMaster_AddBagman(new Bagmen.RoguelikeSpinsectChallengeBagman(), 0);
                    // Instructions 0 then 1 are issued immediately, in that order.
                    xSpinMonkey.OnInstruction(0);
                    xSpinMonkey.OnInstruction(1);

                    // The crystal's movement collider gets the static outline layer, and its
                    // default hit sound is set by name.
                    SpinsectChallengeCrystal xCrystal = (SpinsectChallengeCrystal)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SpinCrystal, new Vector2(320, 115));
                    xCrystal.xCollisionComponent.xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    xCrystal.sDefaultSound = "GiantBoulderHit";

                    // The crystal is linked to the spinsect bagman once both exist.
                    xSpinMonkey.xCrystal = xCrystal;
                }
            }

            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    Bagmen.ArbitraryTimedRoguelikeChallenge xBagman = new Bagmen.ArbitraryTimedRoguelikeChallenge();
                    _EntityMaster_AddBagman(xBagman, 0);

                    xBagman.v2SpawnItemAt = new Vector2(310, 187);
                    xBagman.iParTime = 1000;
                    xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                    // 100 is passed again here, as in the electric barrel room.
                    _RogueLike_CreateMtBloomBlockades(100, xBagman);

                    BasicChest xChest = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MysteryChest_SpinBarrel, new Vector2(310, 179)) as BasicChest;
                    // The chest has no main drop and sets the arbitrary-challenge clear flag. Its
                    // contents go to the server.
                    xChest.enMainDrop = ItemCodex.ItemTypes.Null;
                    xChest.enFlagID = FlagCodex.FlagID._Roguelike_ArbitraryChallengeClear;
                    xChest.bGiveToServer = true;
                    // On clients the chest does not run the flag itself.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        xChest.bDoNotRunFlag = true;
                    }

                }

            }

            // This is a separate if, not part of the chain above, so it is also tested after any
            // earlier branch that does not return.
            if(xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_SimonSaysGame)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {

                        Bagmen.RogueLikeSimonSaysChallenge xBagman = new Bagmen.RogueLikeSimonSaysChallenge();
                        // One bagman per player, using the player's server number as bagman id.
                        _EntityMaster_AddBagman(xBagman,xView.xEntity.byPlayerNumberOnServer);
                        xBagman.v2SpawnItemAt = new Vector2(320, 212);
                        // A par of 900000 before perks; the archery room uses the same value.
                        xBagman.iParTime = 900000;
                        xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                        // The same per-player layering as the guard rooms: the player gets {1, 2 +
                        // n} and their glockenspiels get {2 + n}.
                        xView.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1, 2 + xView.xEntity.byPlayerNumberOnServer }));

                        // Every player's glockenspiels are placed at (216, 164) and (359, 164),
                        // each set on that player's own layer.
                        xBagman.PlaceGlockenSpiels(new Vector2(216, 164), new Vector2(359, 164), xView, Utility.CreateIntMask(new int[] { 2 + xView.xEntity.byPlayerNumberOnServer }));
                        // A 7-step sequence is drawn from the level stream for each player in
                        // dictionary order, so that order affects every sequence.
                        xBagman.GenerateSequence(RogueLikeMode.randLevelLoadStuff, 7);

                        // On this machine, other players' avatars and glockenspiels are hidden.
                        if (xView != xLocalPlayer)
                        {
                            xView.xEntity.xRenderComponent.Unregister();
                            xBagman.HideGlockenSpiels();
                        }
                    }

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;
                    _RogueLike_PillarMountainRocks( iWhichStump);
                }
            }

            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_ArcheryGame)
            {
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        Bagmen.RogueLikeArcheryChallenge xBagman = new Bagmen.RogueLikeArcheryChallenge();
                        _EntityMaster_AddBagman(xBagman, xView.xEntity.byPlayerNumberOnServer);
                        xBagman.v2SpawnItemAt = new Vector2(320, 212);
                        xBagman.iParTime = 900000;
                        xBagman.iParTime = _RogueLike_CalculateChallengeTimeBasedOnPerks(xBagman.iParTime);

                        // Each player starts with one arrow, given as an inventory item as well.
                        xBagman.iArrowsLeft = 1;
                        xBagman.xOwnerView = xView;
                        xView.xInventory.AddItem(ItemCodex.ItemTypes._Bow_Arrows, 1);


                        // The same layer pattern as Simon Says: player n gets layers 1 and 2 + n.
                        xView.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1, 2 + xView.xEntity.byPlayerNumberOnServer }));

                        // Four boxes cage the player's current spot. For a player at (100, 100): a
                        // left wall at x 70..95, a top wall at y 70..95, a right wall at x
                        // 105..130, and a bottom wall at y 105..135.
                        xBagman.RegisterCageCollider(new BoxCollider((int)xView.xEntity.xTransform.v2Pos.X - 30, (int)xView.xEntity.xTransform.v2Pos.Y - 30, 25, 60), xView);
                        xBagman.RegisterCageCollider(new BoxCollider((int)xView.xEntity.xTransform.v2Pos.X - 30, (int)xView.xEntity.xTransform.v2Pos.Y - 30, 60, 25), xView);

                        xBagman.RegisterCageCollider(new BoxCollider((int)xView.xEntity.xTransform.v2Pos.X + 5, (int)xView.xEntity.xTransform.v2Pos.Y - 30, 25, 60), xView);
                        xBagman.RegisterCageCollider(new BoxCollider((int)xView.xEntity.xTransform.v2Pos.X - 30, (int)xView.xEntity.xTransform.v2Pos.Y + 5, 60, 30), xView);

                        // v2Loc defaults to (1, 0) and is overwritten for entry 2, entry 3 and any
                        // other entry; only entry 1 keeps the default.
                        Vector2 v2Loc = new Vector2(1, 0);
                        Vector2 v2SpawnPoint;

                        // The target spawns 120 units inward from the entry point used, and moves
                        // perpendicular to the entry. Entry 1 moves along x, 2 along y, 3 along
                        // -x, and any other along -y from spawn point 4.
                        if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 1)
                        {
                            // Entry 1: spawn point 1 moved 120 units in +y.
                            v2SpawnPoint = xLevelMaster.xCurrentLevel.av2SpawnPoint[1] + new Vector2(0, 1) * 120;
                        }
                        else if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 2)
                        {
                            // Entry 2: spawn point 2 moved 120 units in -x.
                            v2SpawnPoint = xLevelMaster.xCurrentLevel.av2SpawnPoint[2] + new Vector2(-1, 0) * 120;
                            v2Loc = new Vector2(0, 1);
                        }
                        else if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
                        {
                            // Entry 3: spawn point 3 moved 120 units in -y.
                            v2SpawnPoint = xLevelMaster.xCurrentLevel.av2SpawnPoint[3] + new Vector2(0, -1) * 120;
                            v2Loc = new Vector2(-1, 0);
                        }
                        else
                        {
                            // Any other entry, including 0, uses spawn point 4 moved 120 units in
                            // +x, so av2SpawnPoint needs at least five entries.
                            v2SpawnPoint = xLevelMaster.xCurrentLevel.av2SpawnPoint[4] + new Vector2(1, 0) * 120;
                            v2Loc = new Vector2(0, -1);
                        }

                        Bagmen.DE_BowgameTarget_Arbitrary xBowgameTarget = (Bagmen.DE_BowgameTarget_Arbitrary)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BowgameTarget, v2SpawnPoint);
                        xBowgameTarget.v2Dir = v2Loc;
                        xBowgameTarget.iChangeDirectionEvery = 90;
                        // The counter starts halfway, at 45 of 90, so the first turn comes after
                        // half a period.
                        xBowgameTarget.iDirectionChangeCounter = xBowgameTarget.iChangeDirectionEvery / 2;
                        xBowgameTarget.fSpeed = 2f;

                        xBagman.AddTarget(xBowgameTarget);

                        if (xView != xLocalPlayer)
                        {
                            xView.xEntity.xRenderComponent.Unregister();

                            // The target and cage belonging to other players are hidden on this
                            // machine.
                            xBagman.HideArcheryStuff();
                        }
                    }

                    int iWhichStump = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4;
                    _RogueLike_PillarMountainRocks(iWhichStump);

                }
            }

            #endregion
        }
    }
}
