/*
 * Builds a room interior at the offset v2TopLeft. It loads background sprites, furniture, animated
 * figures and box colliders, and hands them to one Ghostship_FX_RunThroughHouseControlBagman. That
 * bagman is created first and every later step adds to it. Each sprite position and collider
 * rectangle is a fixed offset added to v2TopLeft, so the whole layout moves with that one vector.
 * Furniture that is present from the start only joins the bagman's lrcToDesaturate list, while
 * staged items are queued through AddAppearingThing in source order, each with an integer derived
 * from iFrameRate. Each of the five animated figures is queued twice and has its alpha set to
 * zero.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using static SoG.CAS;

namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// v2TopLeft is the room origin and is not range-checked. The method returns nothing: its
        /// results are the effects, render components and colliders it registers, plus the entries
        /// queued on the bagman.
        /// </summary>
        public void _LevelLoading_DoStuff_GhostShip_SetUpSpookingtonPlayerHome_CoolVersion_Standard(Vector2 v2TopLeft)
        {
            // The bagman has to exist before anything else, because every later step writes to its
            // xClock field, its lrcToDesaturate list or its AddAppearingThing queue. The returned
            // value is cast back to the concrete type so those members can be reached. The 5 is
            // passed through as given.
            Bagmen.Ghostship_FX_RunThroughHouseControlBagman xCoolSpookingtonPlayerHomeBagman = (Bagmen.Ghostship_FX_RunThroughHouseControlBagman)_EntityMaster_AddBagman(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman(), 5);


            // One variable is reused for every static object, so it only ever holds the most
            // recently loaded one. Each component must be handed to the bagman before the variable
            // is overwritten.
            StaticEnvironment xNolo;
            //Clock Animation
            Animation xAnimeNo = new Animation(0, 0, RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/Clock"), new Vector2(10, 43), 4, 16, 20, 48, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
            // The clock is kept on the bagman's xClock field, so the bagman keeps a reference to
            // it after this method returns. With v2TopLeft at (0,0) it sits at (411,164).
            xCoolSpookingtonPlayerHomeBagman.xClock = SortedAnimated.CreateChameleon(v2TopLeft + new Vector2(411, 164), xAnimeNo);
            Program.game._EffectMaster_AddEffect(xCoolSpookingtonPlayerHomeBagman.xClock);
            // The time warp on the clock's animated render component is zeroed right after the
            // clock is added as an effect.
            xCoolSpookingtonPlayerHomeBagman.xClock.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0;
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xCoolSpookingtonPlayerHomeBagman.xClock.xRenderComponent);

            // The room background uses a zero origin, so (183,15) is its top-left corner relative
            // to v2TopLeft.
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/bkg", v2TopLeft + new Vector2(183, 15), new Vector2(0, 0));
            // The component is taken out of wherever the loader registered it and registered again
            // as background. Every later Unregister and RegisterBackground pair does the same for
            // its item.
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);

            // From here on, furniture keeps the loader's own registration and is only added to the
            // desaturate list, not to the appearance queue.
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/stoloool", v2TopLeft + new Vector2(425, 204), new Vector2(7, 17));
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);

            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/chess", v2TopLeft + new Vector2(249, 257), new Vector2(10, 23));
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/pall", v2TopLeft + new Vector2(272, 252), new Vector2(7, 14));
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/pall", v2TopLeft + new Vector2(230, 259), new Vector2(7, 14));
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/StartVillage/Hus03/skituppe", v2TopLeft + new Vector2(198, 120), new Vector2(8, 18));
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/chair01", v2TopLeft + new Vector2(403, 247), new Vector2(9, 26));
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/bench", v2TopLeft + new Vector2(452, 230), new Vector2(6, 9));
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);

			// This is declared without a value and first assigned at the figure setup below. C#
			// requires that assignment before the variable can be passed to the Animation
			// constructor.
			int iIndexOfFirstPart;

            // The first staged group uses 30. The variable is changed to 20 before the step1
            // items.
            int iFrameRate = 30;
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/train", v2TopLeft + new Vector2(262, 280), new Vector2(6, 16));
            // The collider offsets are truncated to int before being added. For example, with
            // v2TopLeft at (100.7, 50.2) this box starts at (354,323) and is 43 by 9.
            BoxCollider xCollidy = new BoxCollider(254 + (int)v2TopLeft.X, 273 + (int)v2TopLeft.Y, 43, 9);
            // The collider is registered with the collision master before its entry is queued, so
            // it takes part in collision from load time whatever the bagman later does.
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            // The train is queued with the literal 1 instead of iFrameRate, and it passes the
            // extra false argument on its first and only entry.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy, false), 1);

            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/toybox", v2TopLeft + new Vector2(366, 277), new Vector2(5, 17));
            xCollidy = new BoxCollider(359 + (int)v2TopLeft.X, 273 + (int)v2TopLeft.Y, 42, 18);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            // The toybox is queued with iFrameRate, which is still 30 here.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy, false), iFrameRate);



            // This variable is replaced by each new figure. Every later entry built with the extra
            // false argument refers to whichever figure was created most recently.
            SortedAnimated xChameleonRuse;

            // Both indices are zero, so this Animation gets the same values that the later figures
            // pass as literal zeros.
            iIndexOfFirstPart = 0;
            int iSecondaryIndex = 0;
            //Psyko
            Animation xAnimeDume = new Animation(0, 0, RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Psykosington/BreakDown/Reading"), new Vector2(9, 32), 8, 10, 26, 32, iIndexOfFirstPart, iSecondaryIndex, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 20, 40)));
            // The animation built above has one instruction that fires at frame 1 and raises
            // FreezeFrameRandomly with the parameters 20 and 40.
            xChameleonRuse = SortedAnimated.CreateChameleon(v2TopLeft + new Vector2(236, 256), xAnimeDume);
            // Each of the five figures gets a virtual height of 20.
            xChameleonRuse.xRenderComponent.fVirtualHeight = 20;
            _EffectMaster_AddEffect(xChameleonRuse);
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xChameleonRuse.xRenderComponent);
            // This first entry for the figure uses the two-argument constructor and iFrameRate 30.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null), iFrameRate);

            // From here on the value is 20, so the derived integers are iFrameRate+40 = 60,
            // iFrameRate-10 = 10 and iFrameRate+10 = 30.
            iFrameRate = 20;
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step1_book", v2TopLeft + new Vector2(222, 182), new Vector2(0, 0));
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            // The step1 book is queued with 60. The papers that follow get 20.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate + 40);
            //Papers
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step1_papers", v2TopLeft + new Vector2(425, 140), new Vector2(0, 0));
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);

            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step2_tablescrolls", v2TopLeft + new Vector2(374, 138), new Vector2(0, 0));
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate + 40);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step2_floorscroll", v2TopLeft + new Vector2(236, 260), new Vector2(0, 0));
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);


            // This entry, which passes the extra false argument, refers to the reading figure
            // created above and comes after the step1 and step2 items.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null, false), iFrameRate);
            // Alpha is zeroed after both entries are queued, so the figure is fully transparent
            // when loading ends.
            xChameleonRuse.xRenderComponent.fAlpha = 0;


            // From here on, the trailing loader argument varies per item (-100, 0, 25, 9). Items
            // registered as background pass it before being re-registered.
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step3_bedtable", v2TopLeft + new Vector2(203, 178), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate + 40);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step3_tablebooks", v2TopLeft + new Vector2(413, 234), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step3_floorbooks", v2TopLeft + new Vector2(259, 160), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            // The floor scrolls are loaded here but queued only after their collider is built, so
            // the collider's rectangle goes into the same entry.
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step3_floorscrolls", v2TopLeft + new Vector2(236, 261), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);

            xCollidy = new BoxCollider(258 + (int)v2TopLeft.X, 156 + (int)v2TopLeft.Y, 17, 20);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate + 40);
            // Unlike the train, this collider is registered after its entry is queued. Both calls
            // finish before the method returns.
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            // The map keeps the loader's registration, with trailing argument 25, and is queued
            // with 20.
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/map", v2TopLeft + new Vector2(241, 236), new Vector2(0, 0), 25);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);


            //Psyko
            xAnimeDume = new Animation(0, 0, RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Psykosington/BreakDown/Writing"), new Vector2(13, 23), 8, 8, 26, 31, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
            // The writing figure stands at (425,204). That is the offset of the stoloool static,
            // and the second writing figure below uses it too.
            xChameleonRuse = SortedAnimated.CreateChameleon(v2TopLeft + new Vector2(425, 204), xAnimeDume);
            xChameleonRuse.xRenderComponent.fVirtualHeight = 20;
            _EffectMaster_AddEffect(xChameleonRuse);
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xChameleonRuse.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null), iFrameRate);


            
            // iFrameRate is already 20, so this reassignment leaves every derived value for the
            // step4 group unchanged.
            iFrameRate = 20;
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step4_B", v2TopLeft + new Vector2(341, 138), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            // step4_B is queued with 60, and the other step4 pieces with 20.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate + 40);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step4_C", v2TopLeft + new Vector2(458, 139), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step4_D", v2TopLeft + new Vector2(415, 209), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step4_topleft", v2TopLeft + new Vector2(190, 37), new Vector2(0, 0), 0);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);

            // This entry, with the extra false argument, refers to the writing figure created just
            // above and follows the step4 items.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null, false), iFrameRate);
            // The writing figure starts fully transparent, like the first reading figure.
            xChameleonRuse.xRenderComponent.fAlpha = 0;
            //Psyko Reading
            xAnimeDume = new Animation(0, 0, RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Psykosington/BreakDown/Reading"), new Vector2(17, 32), 8, 10, 26, 32, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
            // The texture is the same as the first reading figure's, but mirrored horizontally.
            // Its origin of (17,32) differs from the earlier (9,32).
            xAnimeDume.enSpriteEffect = SpriteEffects.FlipHorizontally;
            // This figure gets no frame instruction, unlike the reading figure at the start.
            xChameleonRuse = SortedAnimated.CreateChameleon(v2TopLeft + new Vector2(444, 245), xAnimeDume);
            xChameleonRuse.xRenderComponent.fVirtualHeight = 20;
            _EffectMaster_AddEffect(xChameleonRuse);
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xChameleonRuse.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null), iFrameRate);



            // The same bookpile texture is loaded four times at different offsets. Each call makes
            // its own component and entry.
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/SmallStuff/SmallStuff_Bookpile", v2TopLeft + new Vector2(272, 245), new Vector2(5, 14), 9);
            // The bookpile is queued with 60.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate + 40);

            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_A", v2TopLeft + new Vector2(412, 205), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_B", v2TopLeft + new Vector2(437, 138), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_D", v2TopLeft + new Vector2(411, 204), new Vector2(0, 0), -100);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_C", v2TopLeft + new Vector2(198, 91), new Vector2(0, 0), 0);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            // step5_C and the following pieces pass a trailing 0 instead of -100.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_E", v2TopLeft + new Vector2(226, 231), new Vector2(0, 0), 0);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step5_F", v2TopLeft + new Vector2(328, 161), new Vector2(0, 0), 0);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            // step5_F is the only step5 piece queued with 60.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate + 40);
           
            // This entry, with the extra false argument, refers to the mirrored reading figure and
            // follows the step5 items.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null, false), iFrameRate);
            xChameleonRuse.xRenderComponent.fAlpha = 0;
            //Psyko
            iIndexOfFirstPart = 0;
            iSecondaryIndex = 0;
            xAnimeDume = new Animation(0, 0, RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Psykosington/BreakDown/Crying"), new Vector2(8, 23), 8, 14, 26, 26, iIndexOfFirstPart, iSecondaryIndex, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 20, 40)));
            // The crying figure repeats the frame-1 FreezeFrameRandomly instruction with 20 and
            // 40.
            xChameleonRuse = SortedAnimated.CreateChameleon(v2TopLeft + new Vector2(410, 241), xAnimeDume);
            xChameleonRuse.xRenderComponent.fVirtualHeight = 20;
            _EffectMaster_AddEffect(xChameleonRuse);
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xChameleonRuse.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null), iFrameRate);

            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step6_A", v2TopLeft + new Vector2(199, 86), new Vector2(0, 0), 0);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step6_B", v2TopLeft + new Vector2(404, 80), new Vector2(0, 0), 0);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            // The collider's rectangle is given independently of the sprite's draw offset,
            // (404,80). Moving either one does not move the other.
            xCollidy = new BoxCollider(186 + (int)v2TopLeft.X, 80 + (int)v2TopLeft.Y, 30, 39);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate);
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step6_C", v2TopLeft + new Vector2(389, 207), new Vector2(0, 0), 0);
            xNolo.xRenderComponent.Unregister();
            xRenderMaster.RegisterBackground(xNolo.xRenderComponent);
            // step6_C is drawn at (389,207), while its box starts at (226,88). Only the numbers
            // given here tie them together.
            xCollidy = new BoxCollider(226 + (int)v2TopLeft.X, 88 + (int)v2TopLeft.Y, 15, 20);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate);
            

            // The below-sorted loader returns the render component directly, so no Unregister or
            // RegisterBackground step is needed. None of these components are added to the
            // desaturate list.
            RenderComponent xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step7_A", v2TopLeft + new Vector2(202, 261), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/multiuse_3Papers", v2TopLeft + new Vector2(260, 271), new Vector2(0, 0));
            // This entry gets iFrameRate-10, which is 10.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate-10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step7_C", v2TopLeft + new Vector2(194, 205), new Vector2(0, 0));
            // With v2TopLeft at (0,0), this box covers x 180 to 222 and y 169 to 221.
            xCollidy = new BoxCollider(180 + (int)v2TopLeft.X, 169 + (int)v2TopLeft.Y, 42, 52);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, xCollidy), iFrameRate);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step7_D", v2TopLeft + new Vector2(230, 197), new Vector2(0, 0));
            xCollidy = new BoxCollider(228 + (int)v2TopLeft.X, 197 + (int)v2TopLeft.Y, 20, 19);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, xCollidy), iFrameRate-10);
            //bookpile 3
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/SmallStuff/SmallStuff_Bookpile", v2TopLeft + new Vector2(256, 184), new Vector2(5, 14));
            xCollidy = new BoxCollider(227 + (int)v2TopLeft.X, 135 + (int)v2TopLeft.Y, 36, 51);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate-10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step7_E", v2TopLeft + new Vector2(204, 231), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate-10);


            // This entry, with the extra false argument, refers to the crying figure and follows
            // the step7 items.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null, false), iFrameRate);
            xChameleonRuse.xRenderComponent.fAlpha = 0;
            //Psyko Writing
            xAnimeDume = new Animation(0, 0, RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Psykosington/BreakDown/Writing"), new Vector2(13, 23), 8, 8, 26, 31, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
            // This writing figure is a new instance at the same offset as the one created for
            // step4, with the same animation parameters.
            xChameleonRuse = SortedAnimated.CreateChameleon(v2TopLeft + new Vector2(425, 204), xAnimeDume);
            xChameleonRuse.xRenderComponent.fVirtualHeight = 20;
            _EffectMaster_AddEffect(xChameleonRuse);
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xChameleonRuse.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null), iFrameRate);


            // The same 3Papers texture is loaded again at a new position and queued with
            // iFrameRate+10, which is 30.
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/multiuse_3Papers", v2TopLeft + new Vector2(358, 168), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate+10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/multiuse_redscroll", v2TopLeft + new Vector2(342, 166), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate-10);
            //bookpile
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/SmallStuff/SmallStuff_Bookpile", v2TopLeft + new Vector2(395, 174), new Vector2(5, 14));
            xCollidy = new BoxCollider(389 + (int)v2TopLeft.X, 146 + (int)v2TopLeft.Y, 12, 30);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate - 10);
            //scrollpile
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/scrollpile", v2TopLeft + new Vector2(321, 183), new Vector2(13, 10));
            xCollidy = new BoxCollider(310 + (int)v2TopLeft.X, 178 + (int)v2TopLeft.Y, 16, 10);
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate - 10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step8_A", v2TopLeft + new Vector2(333, 194), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate-10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/multiuse_envelope", v2TopLeft + new Vector2(388, 203), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate-10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step8_B", v2TopLeft + new Vector2(355, 249), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate-10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step8_C", v2TopLeft + new Vector2(423, 167), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate-10);
            //scrollpile
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Indoors/scrollpile", v2TopLeft + new Vector2(465, 195), new Vector2(13, 10));
            xCollidy = new BoxCollider(455 + (int)v2TopLeft.X, 192 + (int)v2TopLeft.Y, 16, 10);
            xCoolSpookingtonPlayerHomeBagman.lrcToDesaturate.Add(xNolo.xRenderComponent);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate - 10);


            // This entry, with the extra false argument, refers to the second writing figure. It
            // is the last figure to be queued.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xChameleonRuse.xRenderComponent, null, false), iFrameRate);
            // The figure starts fully transparent, like the other four.
            xChameleonRuse.xRenderComponent.fAlpha = 0;

            // The wall notes are queued in call order (2, 3, 1, 4, 0, 5), not by the number in
            // their names, and each is queued with 10.
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/wallnotes_2", v2TopLeft + new Vector2(391, 126), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate - 10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/wallnotes_3", v2TopLeft + new Vector2(421, 127), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate - 10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/wallnotes_1", v2TopLeft + new Vector2(371, 127), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate - 10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/wallnotes_4", v2TopLeft + new Vector2(432, 128), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate - 10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/wallnotes_0", v2TopLeft + new Vector2(361, 135), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate - 10);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/wallnotes_5", v2TopLeft + new Vector2(449, 126), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate - 10);
            // step8_C is loaded a second time, at (352,81), and queued with 20.
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step8_C", v2TopLeft + new Vector2(352, 81), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate);
            // The static loader is used here, with origin (21,45), instead of the below-sorted
            // call that loaded step7_C earlier, so this copy can carry a collider.
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step7_C", v2TopLeft + new Vector2(440, 101), new Vector2(21, 45));
            xCollidy = new BoxCollider(420 + (int)v2TopLeft.X, 94 + (int)v2TopLeft.Y, 28, 9);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate);
            //bookpile 2
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/SmallStuff/SmallStuff_Bookpile", v2TopLeft + new Vector2(314, 87), new Vector2(5, 14));
            xCollidy = new BoxCollider(304 + (int)v2TopLeft.X, 72 + (int)v2TopLeft.Y, 17, 17);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/multiuse_3Papers", v2TopLeft + new Vector2(262, 98), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/multiuse_redscroll", v2TopLeft + new Vector2(271, 90), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate);

            //green book
            xNolo = _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/SmallStuff/SmallStuff_BookGreen", v2TopLeft + new Vector2(272, 254 - 9), new Vector2(5, 10));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, null), iFrameRate);

            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step9_A", v2TopLeft + new Vector2(343, 160), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate);
            xRenderBelow = _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step9_B", v2TopLeft + new Vector2(417, 157), new Vector2(0, 0));
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xRenderBelow, null), iFrameRate);
            //paper 2
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step9_C", v2TopLeft + new Vector2(226, 226), new Vector2(5, 27));
            xCollidy = new BoxCollider(219 + (int)v2TopLeft.X, 222 + (int)v2TopLeft.Y, 25, 6);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate);
            //paper 1
            xNolo = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/step9_D", v2TopLeft + new Vector2(197, 261), new Vector2(6, 21));
            // The collider repeats the paper 2 rectangle, so a second collider is registered over
            // the same area.
            xCollidy = new BoxCollider(219 + (int)v2TopLeft.X, 222 + (int)v2TopLeft.Y, 25, 6);
            xCollisionMaster.RegisterStaticCollider(xCollidy);
            // This is the final queue entry. The method ends here without returning anything.
            xCoolSpookingtonPlayerHomeBagman.AddAppearingThing(new Bagmen.Ghostship_FX_RunThroughHouseControlBagman.AppearanceOrDisapperance(xNolo.xRenderComponent, xCollidy), iFrameRate);
        }
    }
}
