/*
 * Fills the Marino Mansion main zone with its contents when that level loads: the bagman, fountain
 * sound cues, animated effects, static props, NPCs, an enemy, scene triggers and dark overlay
 * rectangles. The rooms sit side by side along the x axis, 2000 units apart. A single offset
 * vector v is reassigned before each room, so every position is written in room-local coordinates
 * and shifted by it. Much of what gets placed depends on quest state and flags read from CAS at
 * load time, so one load can give different rooms at different points in the story. Entities that
 * other code must find later go into xLevelMaster.denxNamedEntities, keyed by an NPC type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Does nothing unless enLevel is MarinoMansion_Main. bStaticOnly is read in one place: it
        /// stops the aggressive salad enemy from spawning in the plant room.
        /// </summary>
        public void _LevelLoading_DoStuff_MarinoMansion(Level.ZoneEnum enLevel, bool bStaticOnly)
        {
            // Any other zone skips the whole body, so the method returns without changing
            // anything.
            if (enLevel == Level.ZoneEnum.MarinoMansion_Main)
            {
                // Setup and load Marino Mansion Bagman
                Bagmen.MarinoMansionBagman xThisBagman = _EntityMaster_AddBagman(new Bagmen.MarinoMansionBagman()) as Bagmen.MarinoMansionBagman;

                // The entrance hall uses an offset of zero, so its positions are absolute world
                // coordinates. Each later room reassigns v before placing anything.
                Vector2 v = Vector2.Zero;

                // Two positional ambience cues, each placed a few units from one of the two
                // fountain effects created below (207,179 near 205,167 and 437,179 near 436,167).
                xSoundSystem.PlayCue("fountain_ambience", new Vector2(207, 179) + v);
                xSoundSystem.PlayCue("fountain_ambience", new Vector2(437, 179) + v);

                // Load Stuff per map
                Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/BeeFountain"), new Vector2(31, 30), 4, 6, 62, 73, 0, 0, 6, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                // Places the first fountain on the right side at x 436, using the animation built
                // just above.
                SortedAnimated xFountain1 = SortedAnimated.CreateChameleon(new Vector2(436, 167) + v, xAnimation);
                _EffectMaster_AddEffect(xFountain1);
                // A fresh Animation is built here for the second fountain and flipped horizontally
                // on the next line. It mirrors the first fountain at x 205 against x 436.
                xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/BeeFountain"), new Vector2(31, 30), 4, 6, 62, 73, 0, 0, 6, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xAnimation.enSpriteEffect = SpriteEffects.FlipHorizontally;
                SortedAnimated xFountain2 = SortedAnimated.CreateChameleon(new Vector2(205, 167) + v, xAnimation);
                _EffectMaster_AddEffect(xFountain2);

                // Each static prop takes a content path, a world position shifted by v, and a
                // second vector whose value depends on the sprite. The fence and plant sprites
                // repeat in symmetric pairs around the hall.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/BlueBenchDown", new Vector2(195, 352) + v, new Vector2(5, 21));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/BlueBenchUp", new Vector2(195, 409) + v, new Vector2(5, 19));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/BlueFence", new Vector2(152, 241) + v, new Vector2(5, 14));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/BlueFence", new Vector2(379, 241) + v, new Vector2(5, 14));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/BlueFence", new Vector2(379, 308) + v, new Vector2(5, 14));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/BlueFence", new Vector2(152, 308) + v, new Vector2(5, 14));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/EntranceTable", new Vector2(197, 379), new Vector2(10, 22));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantA", new Vector2(393, 322) + v, new Vector2(8, 23));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantA", new Vector2(460, 322) + v, new Vector2(8, 23));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantA", new Vector2(460, 440) + v, new Vector2(8, 23));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantA", new Vector2(393, 440) + v, new Vector2(8, 23));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(246, 325) + v, new Vector2(11, 36));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(166, 325) + v, new Vector2(11, 36));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(166, 439) + v, new Vector2(11, 36));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(246, 439) + v, new Vector2(11, 36));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/SolemStatue", new Vector2(430, 394) + v, new Vector2(32, 81));

                // The maid Vivi stands in the entrance hall, at (404, 403).
                NPC xMaid03 = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_Maid03_Vivi, new Vector2(404, 403) + v);

                // Second room. Everything from here to the next reassignment sits 2000 units to
                // the right of its local coordinates.
                v = new Vector2(2000, 0);

                // A solid rectangle in the dark colour (33, 35, 30), registered to draw above the
                // sorted layer. Its x runs from 132 + 2000 = 2132 to 2215, and its y from 108 to
                // 493.
                RectangleRenderComponent xRenderRecM = new RectangleRenderComponent(new Rectangle(132 + (int)v.X, 108, 83, 385), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRenderRecM);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(225, 439) + v, new Vector2(12, 35));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(225, 274) + v, new Vector2(12, 35));
                // The right-hand plants at x 450 are flipped so they mirror the left-hand pair at
                // x 225.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(450, 274) + v, new Vector2(12, 35)).xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(450, 439) + v, new Vector2(12, 35)).xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Mancave_BigDesk", new Vector2(296, 231) + v, new Vector2(3, 22));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Mancave_DisplayDeskDown", new Vector2(388, 336) + v, new Vector2(4, 36));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Mancave_DisplayDeskUp", new Vector2(388, 426) + v, new Vector2(4, 36));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Mancave_Shelf", new Vector2(219, 358) + v, new Vector2(4, 32));

                // Mamarino gets a virtual height of 22 and an interaction radius widened to 40.
                // The cast expects the interact collider to be a SphereCollider; with any other
                // type the as-cast yields null and the assignment throws.
                NPC xMamarino = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_Mamarino, new Vector2(337, 210) + v);
                xMamarino.xRenderComponent.fVirtualHeight = 22;
                (xMamarino.colInteractCollider as SphereCollider).fRadius = 40;

                // Third room, at 4000. Two dark overlay rectangles follow, one spanning x 4138 to
                // 4178 and one spanning x 4460 to 4515.
                v = new Vector2(4000, 0);

                RectangleRenderComponent xRenderRecR = new RectangleRenderComponent(new Rectangle((int)v.X + 138, 35, 40, 231), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRenderRecR);

                xRenderRecR = new RectangleRenderComponent(new Rectangle((int)v.X + 460, 27, 55, 456), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRenderRecR);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_BotDesk", new Vector2(203, 433) + v, new Vector2(6, 24));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(194, 332) + v, new Vector2(12, 35));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantB", new Vector2(260, 332) + v, new Vector2(12, 35));

                // These two pieces use the overload with a fourth argument, here 1000, and a zero
                // second vector. The cellar corner pieces use 1000 as well, the cellar top wall
                // uses 111 and the throne blade uses -20.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_AboveAllRight", new Vector2(442, 126) + v, new Vector2(0, 0), 1000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_AboveAllLeft", new Vector2(180, 130) + v, new Vector2(0, 0), 1000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_Right01", new Vector2(359, 410) + v, new Vector2(4, 44));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_Right02", new Vector2(359, 327) + v, new Vector2(4, 44));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_Right03", new Vector2(358, 258) + v, new Vector2(3, 44));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_Right04", new Vector2(358, 175) + v, new Vector2(3, 47));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_Left01", new Vector2(201, 317) + v, new Vector2(4, 44));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_Left02", new Vector2(183, 256) + v, new Vector2(3, 47));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Library_Left03", new Vector2(200, 174) + v, new Vector2(2, 44));

                // Mimi is placed in exactly one room per load. Once OneMeaslySlime is completed
                // she stands here in the library, playing animation 100. Until then she stands in
                // the kitchen instead (see the matching negated check there).
                if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime))
                {
                    NPC xMaid01 = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_Maid01_Mimi, new Vector2(308, 253) + v);
                    xMaid01.xRenderComponent.SwitchAnimation(100);
                }

                // Fourth room, at 6000: a looping fireplace effect, five stools, a table and the
                // cook.
                v = new Vector2(6000, 0);

                // xAnimation is reused as a variable for the new fireplace animation. The fountain
                // effects were already created from their own Animation objects.
                xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/!BigStuff_Fireplace"), new Vector2(20, 60), 4, 8, 40, 72, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                SortedAnimated xDeskFire = SortedAnimated.CreateChameleon(new Vector2(394, 147) + v, xAnimation);
                _EffectMaster_AddEffect(xDeskFire);

                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_StoolWood", new Vector2(253, 206) + v, new Vector2(7, 14));
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_StoolWood", new Vector2(257, 225) + v, new Vector2(7, 14));
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_StoolWood", new Vector2(292, 245) + v, new Vector2(7, 14));
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_StoolWood", new Vector2(333, 253) + v, new Vector2(7, 14));
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_StoolWood", new Vector2(377, 201) + v, new Vector2(7, 14));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/kitchentable", new Vector2(269, 186) + v, new Vector2(4, 10));

                // Kitchy's virtual height is set to 8.
                NPC xKitchy = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_Kitchy, new Vector2(301, 181) + v);
                xKitchy.xRenderComponent.fVirtualHeight = 8;

                // This is the complement of the library check: before the slime quest is
                // completed, Mimi is spawned here and registered by name so later code can reach
                // her.
                if (!CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime))
                {
                    NPC xMaid01 = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_Maid01_Mimi, new Vector2(424, 244) + v);
                    xMaid01.xRenderComponent.SwitchAnimation(2);
                    xMaid01.bLookAtPlayerAtInteraction = true;
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MarinoMansion_Maid01_Mimi] = xMaid01;

                    // While the quest is active, Mimi stands at (6405, 240) playing animation 1,
                    // instead of at (6424, 244) playing animation 2.
                    if (CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime))
                    {
                        xMaid01.xTransform.SetBoth(new Vector2(405, 240) + v);
                        xMaid01.xRenderComponent.SwitchAnimation(1);
                    }
                }

                // Fifth room, the cellar, at 8000. The wall and corner sprites use the
                // fourth-argument overload with zero offsets.
                v = new Vector2(8000, 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/CellarTopWall", new Vector2(260, 0) + v, new Vector2(0, 0), 111);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/CellarBL", new Vector2(117, 311) + v, new Vector2(0, 0), 1000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/CellarBR", new Vector2(504, 309) + v, new Vector2(0, 0), 1000);

                // Three dark rectangles frame the cellar. The left one spans x 8001 to 8122. The
                // bottom one spans x 8034 to 8616 and y 322 to 422. The right one spans x 8518 to
                // 8737.
                RectangleRenderComponent xRenderRecL = new RectangleRenderComponent(new Rectangle((int)v.X + 1, 0, 121, 360), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRenderRecL);
                RectangleRenderComponent xRenderRecD = new RectangleRenderComponent(new Rectangle((int)v.X + 34, 322, 582, 100), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRenderRecD);
                xRenderRecR = new RectangleRenderComponent(new Rectangle((int)v.X + 518, 11, 219, 349), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRenderRecR);

                // Until OneMeaslySlime is completed, the cellar holds the boss setup: three
                // effects and the red papa slime, all stored under fixed keys. After completion
                // none of this is created.
                if (!CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime))
                {
                    // Each effect is created at the origin and stored with Add under its own
                    // GuestOrSign key (02, 03, 04), so it can be fetched by that key later.
                    SortedAnimated xMossFade = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.MagicBlackFade));
                    xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign02, xMossFade);

                    SortedAnimated xLightning = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathEffectLights));
                    xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign03, xLightning);
                    SortedAnimated xExplosion = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathExplosion));
                    xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign04, xExplosion);

                    // The slime starts with its behaviour inactive, is not instantiated over the
                    // network and drops no loot.
                    Enemy xRedSlime = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedPapaSlime, new Vector2(323, 242) + v);
                    xRedSlime.xBehaviour.bActive = false;
                    xRedSlime.bInstantiateInNetwork = false;
                    xRedSlime.bDropsAnyLoot = false;
                    // Only hosts and offline games register the trigger that links this slime's
                    // death to the _Boss_MarinoMansion_RedClaudeFountain flag. Clients skip it.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        xLevelMaster.lxSceneTriggers.Add(new EnemyDeadFlagTrigger(false, FlagCodex.FlagID._Boss_MarinoMansion_RedClaudeFountain, 0, xRedSlime));
                    // The same slime is stored under two keys, GuestOrSign01 and Slimy.
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = xRedSlime;
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Slimy] = xRedSlime;

                    // The bagman keeps a reference to the slime. When the quest is already
                    // completed this method never assigns xGigaSlime.
                    xThisBagman.xGigaSlime = xRedSlime;
                }

                // The room at 10000 holds only the butler. Writing v first in the sum gives the
                // same position, (10283, 111).
                v = new Vector2(10000, 0);

                NPC xButler = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_ButlerAlfred, v + new Vector2(283, 111));

                // Dining room at 12000: a clock, a candlestick and the tabletop.
                v = new Vector2(12000, 0);

                // The two instructions play the "Clock" sound when the animation reaches frame 1
                // and frame 8 of each loop.
                xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Clock"), new Vector2(10, 44), 4, 16, 20, 49, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new Single[] { 1 }), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Clock", new Single[] { 0 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new Single[] { 8 }), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Clock", new Single[] { 0 })));
                SortedAnimated xClock = SortedAnimated.CreateChameleon(new Vector2(338, 202) + v, xAnimation);
                _EffectMaster_AddEffect(xClock);
                xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/!SmallStuff_CandleStick"), new Vector2(16, 27), 4, 5, 32, 36, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                SortedAnimated xCandle = SortedAnimated.CreateChameleon(new Vector2(338, 307) + v, xAnimation);
                _EffectMaster_AddEffect(xCandle);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/DiningRoom_TableTop", new Vector2(301, 272) + v, new Vector2(5, 27));

                // Throne room at 14000. The left statue is flipped to mirror the right one, at x
                // 240 and x 392.
                v = new Vector2(14000, 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/SolemStatue", new Vector2(240, 293) + v, new Vector2(35, 79)).
                    xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/SolemStatue", new Vector2(392, 293) + v, new Vector2(35, 79));
                // The box at absolute (14445, 131), sized 29 by 36, is registered here when
                // WordFromBoss is unset. It is registered again further down when the flag is set
                // and AWordFromOurSponsors is not completed. Only when the flag is set and that
                // quest is completed does it not exist.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_WordFromBoss))
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(14445, 131, 29, 36));

                // Mladimir is spawned unless he has already been met and WordFromBoss is still
                // unset. In that in-between case his place holds an empty chair sprite and a
                // collider of 35 by 9 at (302 + 14000, 120 + 0) = (14302, 120).
                if (!CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_MetMladimir) || CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_WordFromBoss))
                {
                    NPC xMladamir = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_Mladimir, new Vector2(321, 128) + v);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MarinoMansion_Mladimir] = xMladamir;
                }
                else
                {
                    _LoadObject_LoadArbitraryStatic("Sprites/NPC/Marino Mansion/Pamarino/Sitting/Chair", new Vector2(320, 127) + v, new Vector2(16, 41));
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider((302 + (int)v.X), (120 + (int)v.Y), 35, 9));
                }

                // After WordFromBoss is set, the throne props and Miss Biz depend on the sponsor
                // quest.
                if (CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_WordFromBoss))
                {
                    if (!CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors))
                    {
                        // The boxes, the blade on the floor and two blocking colliders stay until
                        // the sponsor quest is completed. The second box is the same one
                        // registered above when the flag was unset.
                        _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Throne_Box", new Vector2(452, 134) + v, new Vector2(5, 12));
                        _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Throne_Boxes", new Vector2(444, 115) + v, new Vector2(27, 19));
                        _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/Throne_BladeOnFloor", new Vector2(457, 113) + v, new Vector2(0, 0), -20);
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(14415, 110, 44, 34));
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(14445, 131, 29, 36));
                    }

                    // Miss Biz is spawned whenever the sponsor quest is not active, and she plays
                    // animation 3.
                    if (!CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors))
                    {
                        NPC xBiz = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_MissBiz, new Vector2(431, 167) + v);
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MarinoMansion_MissBiz] = xBiz;
                        xBiz.xRenderComponent.SwitchAnimation(3);
                    }
                }

                // Plant room at 16000. The cactus loops continuously.
                v = new Vector2(16000, 0);
                xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/CacuteNoShadow"), new Vector2(16, 31), 4, 24, 33, 36, 0, 0, 30, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                SortedAnimated xPOne = SortedAnimated.CreateChameleon(new Vector2(228, 321) + v, xAnimation);
                xPOne.xRenderComponent.fVirtualHeight = 4;
                _EffectMaster_AddEffect(xPOne);
                // The moss animation clamps instead of looping. It plays "PlanteaHostilis_Idle" at
                // its start and stops the sound at its end.
                xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/MossNoShadow"), new Vector2(23, 22), 4, 7, 45, 30, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "PlanteaHostilis_Idle", new Single[] { 0 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.StopSound, new Single[] { 0 })));
                SortedAnimated xPTwo = SortedAnimated.CreateChameleon(new Vector2(433, 254) + v, xAnimation);
                xPTwo.xRenderComponent.fVirtualHeight = 4;
                _EffectMaster_AddEffect(xPTwo);

                // The chest's main drop and flag id are both set before CheckAgainstFlag runs with
                // that same flag.
                BasicChest xSewerChest = (BasicChest)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Chest_MarinoMansion_FertilizerMapChest, new Vector2(427, 213) + v, 0f, Utility.CreateIntMask(new int[] { 1 }));
                xSewerChest.enMainDrop = ItemCodex.ItemTypes._TreasureMap_009_Fertilizer;
                xSewerChest.enFlagID = FlagCodex.FlagID._Chest_MarinoMansion_FertilizerMapChest;
                xSewerChest.CheckAgainstFlag(FlagCodex.FlagID._Chest_MarinoMansion_FertilizerMapChest);

                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/BigStuff/FlowerCrate", new Vector2(446, 231) + v, new Vector2(9, 23));
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/BigStuff/FlowerCrateOLD", new Vector2(229, 250) + v, new Vector2(14, 27)).xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantRoom_PlantInWhitePot", new Vector2(228, 282) + v, new Vector2(14, 31));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantRoom_MossPot", new Vector2(418, 255) + v, new Vector2(9, 13));
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/Containers/Jar/Jar_taimingPresent", new Vector2(228, 324) + v, new Vector2(9, 14));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantRoom_BotRow", new Vector2(233, 368) + v, new Vector2(15, 38));
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_SeasonneStool", new Vector2(404, 210) + v, new Vector2(9, 9));

                // This is true only when a TheRemedy quest instance exists and its objective at
                // index 1 is not finished. A null instance leaves it false. The index assumes the
                // quest has at least two objectives.
                bool bRememberToPutSaladCup = false;

                Quests.Quest xRemedyQuest = CAS.GetQuestInstanceIfAny(Quests.QuestCodex.QuestID._SideQuest_TheRemedy);
                if (xRemedyQuest != null && !xRemedyQuest.lxObjectives[1].bFinished)
                    bRememberToPutSaladCup = true;

                // There are three outcomes. Without a pending salad objective the salad jar is
                // drawn. With one and the salad not yet triggered, a broken pot is drawn below the
                // sorted layer. With one and the salad already triggered, neither is drawn.
                if (!bRememberToPutSaladCup)
                {
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantRoom_SaladJar", new Vector2(253, 225) + v, new Vector2(8, 11));
                }
                else if (!CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_PlantRoom_SaladTriggered))
                {
                    _LoadObject_LoadArbitraryBelowSorted("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/PlantRoom_BrokenPot", new Vector2(232, 213) + v, Vector2.Zero);
                }

                // The maid Bibi is always spawned here and registered by name. The salad setup
                // below may move her.
                NPC xMaidAmara = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MarinoMansion_Maid02_Bibi, v + new Vector2(278, 227));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MarinoMansion_Maid02_Bibi] = xMaidAmara;

                // The removal runs on every load, before any check, so the string flag exists only
                // when the pending-salad branch below adds it back.
                xGameSessionData.hsActiveStringFlags.Remove("juS37"); // Reset for plant room

                // Once the salad trigger flag is set, none of the salad setup or salad-cup
                // variants are created.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_PlantRoom_SaladTriggered))
                {
                    if (bRememberToPutSaladCup)
                    {
                        xGameSessionData.hsActiveStringFlags.Add("juS37");

                        // The trigger area starts at x 241 + 16000 = 16241 and spans 300 by 138,
                        // covering x 16241 to 16541 and y 212 to 350. It sets the salad flag to 1
                        // when a player enters, runs on clients, and disables itself after firing.
                        // On later loads the flag skips this whole block.
                        GroundFlagTrigger _ = new GroundFlagTrigger(FlagCodex.FlagID._MarinoMansion_PlantRoom_SaladTriggered, 1, new BoxCollider(241 + (int)v.X, 212, 300, 138), new List<Collider>(), false);
                        _.bCheckVsPlayers = true;
                        _.bRunOnClients = true;
                        _.bGatherFriends = false;
                        _.bDisableOnTrigger = true;
                        xLevelMaster.lxSceneTriggers.Add(_);

                        // During the salad event Bibi moves to (16404, 207), plays animation 100
                        // and cannot be interacted with.
                        xMaidAmara.xTransform.SetBoth(v + new Vector2(404, 207));
                        xMaidAmara.xRenderComponent.fVirtualHeight = 4;
                        xMaidAmara.xRenderComponent.SwitchAnimation(100);
                        xMaidAmara.bIsInteractable = false;

                        // The salad enemy spawns already aggressive, and only when more than
                        // static content is being loaded.
                        if (!bStaticOnly)
                        {
                            Enemy xSuperSalad = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Special_SuperSalad, v + new Vector2(295, 230));
                            xSuperSalad.xBehaviour.MakeAgressive();
                        }
                    }
                    else if (!CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_Chest01_Taken))
                    {
                        // With no salad objective pending, flags pick the cup sprite. SuperSaladA
                        // is used before Chest01_Taken is set. SuperSaladB is used after that but
                        // before WordFromBoss. SuperSaladC is used once both are set.
                        xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/SuperSaladA"), new Vector2(10, 18), 4, 6, 21, 19, 0, 0, 21, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        SortedAnimated xSCupT = SortedAnimated.CreateChameleon(new Vector2(253, 221) + v, xAnimation);
                        xSCupT.xRenderComponent.fVirtualHeight = 5;
                        _EffectMaster_AddEffect(xSCupT);
                    }
                    else if (!CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_WordFromBoss))
                    {
                        xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/SuperSaladB"), new Vector2(10, 18), 4, 6, 21, 19, 0, 0, 21, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        SortedAnimated xSCup = SortedAnimated.CreateChameleon(new Vector2(253, 222) + v, xAnimation);
                        xSCup.xRenderComponent.fVirtualHeight = 5;
                        _EffectMaster_AddEffect(xSCup);
                    }
                    else
                    {
                        xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/SuperSaladC"), new Vector2(11, 21), 4, 6, 23, 22, 0, 0, 21, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        SortedAnimated xSCupEmpty = SortedAnimated.CreateChameleon(new Vector2(253, 222) + v, xAnimation);
                        xSCupEmpty.xRenderComponent.fVirtualHeight = 5;
                        _EffectMaster_AddEffect(xSCupEmpty);
                    }
                }

                // Master bedroom at 18000: two identical desks at x 18236 and x 18370.
                v = new Vector2(18000, 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/MasterBedroom_Desk", new Vector2(236, 245) + v, new Vector2(9, 29));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/MasterBedroom_Desk", new Vector2(370, 245) + v, new Vector2(9, 29));

                // Marino's room at 20000. The globe sprite is loaded from another zone's content
                // folder.
                v = new Vector2(20000, 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/Playerhome/globe", v + new Vector2(428, 267), new Vector2(18, 30));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/MarinoRoom_Bed", new Vector2(402, 191) + v, new Vector2(4, 16));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/MarinoRoom_BedTable", new Vector2(443, 223) + v, new Vector2(4, 13));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/MarinoRoom_BotDesks", new Vector2(262, 283) + v, new Vector2(3, 27));

                // The empty rapier display is drawn only once the rapier-taken flag is set.
                if (CAS.Flags.Contains(FlagCodex.FlagID._MarinoMansion_RapierTaken))
                {
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/MarinoRoom_EmptyRapier", new Vector2(280, 110) + v, new Vector2(0, 0));
                }
            }
        }
    }
}
