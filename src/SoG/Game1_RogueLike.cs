/*
 * Places seed-driven hazards in the room the roguelike session is currently on, and registers
 * enemies with the room's gate bagman. The methods read the current room and floor from
 * xGameSessionData.xRogueLikeSession, so those must be set before either spawning method runs.
 * Fixed layouts are chosen from the room's iRandSeed, so a given seed always gives the same
 * layout. Random offsets and thorn removals draw from the shared RogueLikeMode.randLevelLoadStuff
 * generator, so the order of these calls changes later draws. _RogueLike_AddTraps spawns hazards
 * by region, and _RogueLike_AddThorns builds a pattern of thorn positions, thins it by difficulty
 * and spawns what is left.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region rLike member objects

        /// <summary>
        /// Sets up an enemy for a dodge room: its base attack becomes -100, it drops no loot and
        /// bExpAwarded is set to true. It is then added to the enemy list of the first bagman, so
        /// that bagman tracks it. The same instance is returned so the call can wrap a spawn call
        /// inline.
        /// </summary>
        public Enemy _RogueLike_SetupEnemyForDodge(Enemy x)
        {
            x.xBaseStats.iBaseATK = -100;
            x.bDropsAnyLoot = false;
            x.bExpAwarded = true;
            (xEntityMaster.dbyxBagmen[0] as Bagmen.OpenGatesAtRoomClear).lxEnemies.Add(x);
            return x;
        }

        /// <summary>
        /// Adds region-specific hazards to the current room. Flying Fortress gets paired rocket
        /// launchers, Mt Bloom gets a buffed beetle at a random spot, and Time Temple floor 8 gets
        /// a monkey encounter bagman or thrown objects. Any other region, or Time Temple on another
        /// floor, adds nothing.
        /// </summary>
        public void _RogueLike_AddTraps()
        {
            RogueLikeMode.Room r = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            RogueLikeMode.Floor f = xGameSessionData.xRogueLikeSession.xCurrentFloor;

            if (f.enRegion == Level.WorldRegion.FlyingFortress)
            {
                // These timing and priority values are shared by every launcher placed below.
                // Unflipped launchers get iTimeUp and mirrored ones get iTimeDown, except where a
                // layout says otherwise.
                int iTimeUp = 60;
                int iTimeDown = 180;
                int iPriority = 300;

                // Rooms without RoomVarianceA use one of eight inner layouts chosen by iRandSeed %
                // 8. For example, seed 21 gives 5. A negative seed would give a negative remainder
                // in C#, and then no branch places anything.
                if (!r.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                {
                    int iVar = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8;

                    if (iVar == 0)
                    {
                        // Each launcher in a layout is given the same rectangle array instance, so
                        // both launchers share one set of areas.
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(170,136,80,164),
                            new Rectangle(392,137,80,164),
                            new Rectangle(252,129,135,37),
                            new Rectangle(252,271,135,37),
                        };
                        // The direct cast throws InvalidCastException unless the created object is
                        // a RocketLauncher, so the object type and the cast must stay in step.
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(176, 130));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(464 + 1, 130));
                        // The second launcher is mirrored with FlipHorizontally and gets
                        // iTimeDown, which offsets its timing from the first.
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iVar == 1)
                    {
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(210,139,219,171)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(176+218,125));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(464 - 219,125));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iVar == 2)
                    {
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(221,164,204,138)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(291,146));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(258,146));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iVar == 3)
                    {
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(185,190,279,94)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(178 + 6,177));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(464 - 2, 177));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iVar == 4)
                    {
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(184,185,269,109)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(364,174));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(338, 174));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iVar == 5)
                    {
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(176,132,282,168)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(176 + 2,118));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(464 - 9, 118));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iVar == 6)
                    {
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(126,119,385,188+1)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(178 + 6,105));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(464 - 12, 105));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iVar == 7)
                    {
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(94,151,454,158+1)
                        };
                        // This layout places four launchers. The two left ones are unflipped and
                        // use iTimeUp, and the two right ones are flipped and use iTimeDown.
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(176-76,143));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(176+ 11, 142));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(464 - 11, 142));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(464+76, 143));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                }
                else
                {
                    // Rooms with RoomVarianceA use a second set of five layouts that also load
                    // island props.
                    int iLoc = xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8;
                    // Reducing seed % 8 by % 5 maps 0–4 to themselves and 5, 6, 7 to 0, 1, 2.
                    // Layouts 0–2 are therefore each reached by two residues, and 3 and 4 by one.
                    // For example, seed 14 gives 6, then 1.
                    iLoc %= 5;
                    if (iLoc == 0)
                    {
                        // Layout 0 loads one island prop, layouts 1–3 load two and layout 4 loads
                        // four. Each prop is loaded before that layout's launchers.
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland",new Vector2(123,77));
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(192,124,260,138+1)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(176-33,97));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(464+21,128));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iLoc == 1)
                    {
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(123 + 35, 77));
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(442, 83));
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(213+15,122,183,150+1)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(179,98));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(463,103));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iLoc == 2)
                    {
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(123 +17, 77-19));
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(442 + 43, 83+10));
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(251,129,200,114)
                        };
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(161,78));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(443 + 63, 125-10));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iLoc == 3)
                    {
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(123 - 2, 77+24));
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(442 + 67+2, 83+19));
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(206+1,138,264+2,189+2)
                        };
                        // In this layout the unflipped iTimeUp launcher is on the right, at x 532,
                        // and the flipped iTimeDown launcher is on the left, at x 141.
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(532, 104+17));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(141, 121));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                    }
                    else if (iLoc == 4)
                    {
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(150, 77-25));
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(442+220+1, 83-13));
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(154, 233));
                        this._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/Props/outside_rocketisland", new Vector2(227, 299));
                        // Two rectangles are given here, and all four launchers of this layout
                        // share them.
                        Rectangle[] recs = new Rectangle[]{
                            new Rectangle(310,132,313,138),
                            new Rectangle(227,123,86,88)
                        };
                        // Three of the four launchers in this layout are unflipped and use
                        // iTimeUp. Only the one at x 684 is flipped and uses iTimeDown.
                        RocketLauncher temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(178-6, 104-34));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(684, 125 -36));
                        temp.SetInfo(iTimeDown, iPriority, SpriteEffects.FlipHorizontally, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(178-3, 104+148));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                        temp = (RocketLauncher)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Landmine_Rockets, new Vector2(248, 316));
                        temp.SetInfo(iTimeUp, iPriority, SpriteEffects.None, recs);
                    }
                }
            }
            else if (f.enRegion == Level.WorldRegion.MtBloom)
            {
                // With iNumSpawns set to 1, the loop body runs exactly once.
                int iNumSpawns = 1;
                for (int i = 0; i < iNumSpawns; i++)
                {
                    // The position is the spawn rectangle's top-left corner plus offsets drawn
                    // from the shared generator, bounded by the rectangle's width and height.
                    Vector2 v2PosToUse = new Vector2(r.recSpawnRectangle.Left + RogueLikeMode.randLevelLoadStuff.Next(r.recSpawnRectangle.Width),
                        r.recSpawnRectangle.Top + RogueLikeMode.randLevelLoadStuff.Next(r.recSpawnRectangle.Height));

                    // The beetle is spawned with no loot, and its base stats are then changed in
                    // place.
                    Enemy xThis = _EntityMaster_AddEnemy_NoLoot(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, v2PosToUse);
                    // The base move speed is scaled by 1.5. For example, 2.0 becomes 3.0.
                    xThis.xBaseStats.fBaseMoveSpeed *= 1.5f;
                    xThis.xBaseStats.bUltimateGuard = true;
                }
            }
            else if (f.enRegion == Level.WorldRegion.TimeTemple && xGameSessionData.xRogueLikeSession.iCurrentFloor == 8)
            {
                // The gate bagman is fetched here and passed to whichever encounter bagman is
                // created below.
                Bagmen.OpenGatesAtEnemyClear xGates = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();
                Vector2 v2MonkeyDir;
                // The branches are checked in order, so the Priestess encounter wins over Giant
                // Worms, and either one wins over the mimic and the thrown objects.
                if (xGameSessionData.xRogueLikeSession.lenEncounteredBosses.Contains(RogueLikeMode.Room.BossEncounters.Monkey_Priestess))
                {
                    // Entry point 2 sends the fans in direction (-1, 0) and entry point 4 sends
                    // them in direction (+1, 0).
                    if (xLevelMaster.xZoningHelper.iEntryPoint == 2)
                    {
                        v2MonkeyDir = new Vector2(-1, 0);
                    }
                    else if (xLevelMaster.xZoningHelper.iEntryPoint == 4)
                    {
                        v2MonkeyDir = new Vector2(+1, 0);
                    }
                    else
                    {
                        // For any other entry point, seed parity decides: an even seed gives +1
                        // and an odd seed gives -1. For example, seed 7 gives (-1, 0).
                        v2MonkeyDir = (r.iRandSeed % 2 == 0) ? new Vector2(+1, 0) : new Vector2(-1, 0);
                    }
                    _EntityMaster_AddBagman(new Bagmen.PriestessFansInRoguelikeBagman(xGates, v2MonkeyDir, r.iRandSeed), 5);
                }
                else if (xGameSessionData.xRogueLikeSession.lenEncounteredBosses.Contains(RogueLikeMode.Room.BossEncounters.Monkey_GiantWorms))
                {
                    _EntityMaster_AddBagman(new Bagmen.GiantWormTailsInRoguelikeBagman(xGates, r.iRandSeed), 5);
                }
                else if (r.iRandSeed % 10 >= 4 && !r.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC) && r.v2Pos.Y < 9)
                {
                    // This branch needs three things: seed % 10 must be 4 to 9 (six of ten
                    // residues), the room must not have RoomVarianceC, and v2Pos.Y must be below
                    // 9. For example, seed 23 gives 3 and falls through to the thrown objects.
                    _EntityMaster_AddBagman(new Bagmen.FireSpittingMiniMimicInRoguelikeBagman(xGates, r.iRandSeed), 5);
                }
                else
                {
                    // An even seed places four barrels and an odd seed places two swords.
                    if (r.iRandSeed % 2 == 0)
                    {
                        // The barrels sit at x 165, 252, 393 and 481, all at y 190, and their fly
                        // directions alternate between up (0, -1) and down (0, +1).
                        MonkeyThrowThing_BouncingBarrel temp = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Monkeys_Barrel, new Vector2(173 - 8, 176 + 14));
                        temp.v2FlyDir = new Vector2(0, -1);
                        // v2FlyDir is assigned before OnLand is called, so OnLand runs with the
                        // chosen direction.
                        temp.OnLand();

                        temp = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Monkeys_Barrel, new Vector2(260 - 8, 176 + 14));
                        temp.v2FlyDir = new Vector2(0, +1);
                        temp.OnLand();

                        temp = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Monkeys_Barrel, new Vector2(401 - 8, 176 + 14));
                        temp.v2FlyDir = new Vector2(0, -1);
                        temp.OnLand();

                        temp = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Monkeys_Barrel, new Vector2(489 - 8, 176 + 14));
                        temp.v2FlyDir = new Vector2(0, +1);
                        temp.OnLand();
                    }
                    else
                    {
                        // Sword objects are cast to MonkeyThrowThing_BouncingBarrel, so
                        // Monkeys_Sword must create that type or a subclass, or the cast throws.
                        MonkeyThrowThing_BouncingBarrel temp = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Monkeys_Sword, new Vector2(260 - 8, 176 + 14));
                        temp.v2FlyDir = new Vector2(0, +1);
                        temp.OnLand();

                        temp = (MonkeyThrowThing_BouncingBarrel)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Monkeys_Sword, new Vector2(401 - 8, 176 + 14));
                        temp.v2FlyDir = new Vector2(0, -1);
                        temp.OnLand();
                    }
                }
            }
        }
        #endregion

        #region rLike helper

        /// <summary>
        /// Spawns a thorn pattern chosen by iVariant, relative to the given bounds and midpoint.
        /// The midpoint is passed in rather than computed from the bounds, so the caller must keep
        /// the two consistent. The thorn type comes from the floor region, and difficulty then
        /// removes some positions at random.
        /// </summary>
        public void _RogueLike_AddThorns(int iVariant, int iFloor, int iMidY, int iMidX, int iTop, int iBottom, int iLeft, int iRight)
        {
            RogueLikeMode.Room r = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            RogueLikeMode.Floor f = xGameSessionData.xRogueLikeSession.xCurrentFloor;

            // This is the default thorn type. Halloween Forest and Winterland swap in their own
            // variants.
            DynamicEnvironmentCodex.ObjectTypes enThornType = DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_AutoDelayed;
            if (f.enRegion == Level.WorldRegion.HalloweenForest)
            {
                enThornType = DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Halloween_AutoDelayed;
            }
            else if (f.enRegion == Level.WorldRegion.Winterland)
            {
                enThornType = DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_AutoDelayed;
                // In Winterland, variant 2 is turned into variant 3, so the ring pattern is never
                // used there.
                if (iVariant == 2)
                {
                    iVariant++;
                }
            }

            List<Vector2> lv2Spawns = new List<Vector2>();

            if (iVariant == 0)
            {
                // Variant 0 places three thorns in an L-shape in each of the four corners, twelve
                // in all. It needs at least 170 units of height.
                if (iBottom - iTop >= 170)
                {
                    lv2Spawns.Add(new Vector2(iLeft + 40, iTop + 40));
                    lv2Spawns.Add(new Vector2(iLeft + 65, iTop + 40));
                    lv2Spawns.Add(new Vector2(iLeft + 40, iTop + 65));

                    lv2Spawns.Add(new Vector2(iRight - 40, iTop + 40));
                    lv2Spawns.Add(new Vector2(iRight - 65, iTop + 40));
                    lv2Spawns.Add(new Vector2(iRight - 40, iTop + 65));

                    lv2Spawns.Add(new Vector2(iRight - 40, iBottom - 30));
                    lv2Spawns.Add(new Vector2(iRight - 65, iBottom - 30));
                    lv2Spawns.Add(new Vector2(iRight - 40, iBottom - 55));

                    lv2Spawns.Add(new Vector2(iLeft + 40, iBottom - 30));
                    lv2Spawns.Add(new Vector2(iLeft + 65, iBottom - 30));
                    lv2Spawns.Add(new Vector2(iLeft + 40, iBottom - 55));
                }
                else
                {
                    // Rooms shorter than 170 fall back to variant 1. This works because the next
                    // test is a separate if, not an else-if. For example, top 100 and bottom 260
                    // give a height of 160, so the room gets variant 1's eight thorns.
                    iVariant = 1;
                }
            }

            if (iVariant == 1)
            {
                // Variant 1 places eight thorns around the midpoint, two near each diagonal
                // corner. Each pair is offset 35 on one axis and 55 on the other.
                const int iSide = 35;
                lv2Spawns.Add(new Vector2(iMidX - iSide, iMidY - 55));
                lv2Spawns.Add(new Vector2(iMidX - 55, iMidY - iSide));

                lv2Spawns.Add(new Vector2(iMidX - iSide, iMidY + 55));
                lv2Spawns.Add(new Vector2(iMidX - 55, iMidY + iSide));

                lv2Spawns.Add(new Vector2(iMidX + iSide, iMidY - 55));
                lv2Spawns.Add(new Vector2(iMidX + 55, iMidY - iSide));

                lv2Spawns.Add(new Vector2(iMidX + iSide, iMidY + 55));
                lv2Spawns.Add(new Vector2(iMidX + 55, iMidY + iSide));
            }
            else if (iVariant == 2)
            {
                // Variant 2 forms a ring of eight. Four axis points sit at distance 30, and four
                // diagonal points at 21 on each axis, about 29.7 away, so the ring is nearly
                // round.
                const int iDelta = 30;
                lv2Spawns.Add(new Vector2(iMidX - iDelta, iMidY));
                lv2Spawns.Add(new Vector2(iMidX + iDelta, iMidY));
                lv2Spawns.Add(new Vector2(iMidX, iMidY + iDelta));
                lv2Spawns.Add(new Vector2(iMidX, iMidY - iDelta));

                const int iDelta2 = 21;
                lv2Spawns.Add(new Vector2(iMidX - iDelta2, iMidY - iDelta2));
                lv2Spawns.Add(new Vector2(iMidX + iDelta2, iMidY - iDelta2));
                lv2Spawns.Add(new Vector2(iMidX + iDelta2, iMidY + iDelta2));
                lv2Spawns.Add(new Vector2(iMidX - iDelta2, iMidY + iDelta2));
            }
            else if (iVariant == 3)
            {
                // Variant 3 lays out two rows at iMidY ± 35. Each row has three columns stepping
                // 25 inward from each side wall, which makes twelve thorns.
                for (int i = 0; i < 3; i++)
                {
                    lv2Spawns.Add(new Vector2(iRight - 30-i*25, iMidY - 35));
                    lv2Spawns.Add(new Vector2(iRight - 30 - i * 25, iMidY + 35));

                    lv2Spawns.Add(new Vector2(iLeft + 30 + i * 25, iMidY - 35));
                    lv2Spawns.Add(new Vector2(iLeft + 30 + i * 25, iMidY + 35));
                }
                // Rooms wider than 340 get a thirteenth thorn at the midpoint.
                if (iRight - iLeft > 340)
                {
                    lv2Spawns.Add(new Vector2(iMidX, iMidY));
                }

            }
            else if (iVariant == 4)
            {
                // Variant 4 places eight thorns around the midpoint. Any variant not handled above
                // leaves the list empty, so nothing spawns.
                lv2Spawns.Add(new Vector2(iMidX - 70, iMidY - 25));
                lv2Spawns.Add(new Vector2(iMidX - 70, iMidY + 25));
                lv2Spawns.Add(new Vector2(iMidX + 70, iMidY - 25));
                lv2Spawns.Add(new Vector2(iMidX + 70, iMidY + 25));
                lv2Spawns.Add(new Vector2(iMidX - 45, iMidY - 50));
                lv2Spawns.Add(new Vector2(iMidX + 45, iMidY - 50));
                lv2Spawns.Add(new Vector2(iMidX - 45, iMidY + 50));
                lv2Spawns.Add(new Vector2(iMidX + 45, iMidY + 50));
            }

            List<int> lMissingIndices = new List<int>();
            int iMissingCount = 0;
            // Difficulty 0 removes half the positions and difficulty 1 removes a third, both with
            // integer division. For example, twelve positions lose 6 or 4, and thirteen lose 6 or
            // 4. Any other setting keeps every position.
            if (CAS.DifficultySetting == 0)
            {
                iMissingCount = lv2Spawns.Count / 2;
            }
            else if (CAS.DifficultySetting == 1)
            {
                iMissingCount = lv2Spawns.Count / 3;
            }

            // Indices to remove are drawn without replacement from a shrinking pool, so no index
            // is picked twice. The count is always below the list size, so the pool never runs
            // empty.
            if (iMissingCount > 0)
            {
                List<int> lAllIndices = new List<int>();
                for (int i = 0; i < lv2Spawns.Count; i++)
                {
                    lAllIndices.Add(i);
                }
                for (int i = 0; i < iMissingCount; i++)
                {
                    int iIndex = RogueLikeMode.randLevelLoadStuff.Next(lAllIndices.Count);
                    lMissingIndices.Add(lAllIndices[iIndex]);
                    lAllIndices.RemoveAt(iIndex);
                }
            }

            // Every position whose index was not drawn for removal gets a thorn of the chosen
            // type.
            for (int i = 0; i < lv2Spawns.Count; i++)
            {
                if (!lMissingIndices.Contains(i))
                {
                    _EntityMaster_AddDynamicEnvironment(enThornType, lv2Spawns[i]);
                }
            }
        }
        #endregion
    }
}
