/*
 * Builds a boss-refight arena around the single encounter stored on the local player's entity. It
 * reads the encounter, points game-over zoning at the arena reception zone and refreshes the
 * players' HP. A long if/else chain keyed by enemy type then lays out the chosen room: static
 * colliders, scenery, effects, sounds and camera overrides. The same branch spawns the boss or
 * bosses, adjusts their HP and hooks up encounter-specific bagmen and named entities. One
 * BossRefightBagman is shared by most branches: it is registered, given the bosses through
 * AttachEnemy and given two teleport spawn points. After the chain, every enemy in that bag's
 * lxEnemiesToDie has loot turned off, and every player switches to a victory pose.
 */
#region U S I N G S
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;
#endregion
namespace SoG
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Everything here works through side effects on the game's masters and the level; nothing
        /// is returned. bStaticOnly is read only in the GhostShip_Fridge branch, where passing
        /// false adds two kitchen props as dynamic environment. If no branch matches the encounter,
        /// only the shared steps run: zoning, HP refresh, the final loot loop over an unregistered
        /// bag, and the player animation switch to 0.
        /// </summary>
        public void _LevelLoading_DoStuff_BossRefight(bool bStaticOnly = true)
        {
            // The encounter is kept as a number in the entity's temporary value table under
            // "ArenaEncounter" and cast back to the enum. It must equal exactly one of the enemy
            // types tested below, or no arena gets built.
            EnemyCodex.EnemyTypes enArenaEncounter = (EnemyCodex.EnemyTypes)CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"];
            float fScaling = CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"];

            // This is set before any branch runs, so on game over every refight encounter sends
            // players to EvergrindArenaReception with the arguments 2 and 0.
            xStateMaster.xGameOverControl.SetGameOverZoning(Level.ZoneEnum.EvergrindArenaReception, 2, 0);
            // Player HP and reusables are refreshed before anything is spawned, so each refight
            // starts from the same player state.
            _Players_RefreshHPAndReusables(false);

            // Victory pose index applied to every player at the very end. It stays 0 unless a
            // branch overrides it: the ferret, troll and giant worm fights, Captain Bones and
            // Dalbedex.
            ushort enPlayerEndAnimationBossDefeat = 0;
            // This is the shared refight bag. Each branch registers it with
            // _EntityMaster_AddBagman, with a second argument of 0, 1, 2 or 10 that differs per
            // branch. The branch then hands it the boss enemies through AttachEnemy and sets its
            // two teleport spawn points. The closing loop of the method walks this instance's
            // lxEnemiesToDie.
            Bagmen.BossRefightBagman xRogueLikeBag = new Bagmen.BossRefightBagman();

            if (enArenaEncounter == EnemyCodex.EnemyTypes.Vilya)
            {
                // The viewport is pinned to (1301, 356) with -1 as the second argument, the same
                // form every camera override in this method uses.
                CAS.Camera.OverrideViewPort(new Vector2(1301, 356), -1);
                
                // The bag is registered before the boss exists. AttachEnemy is the last step of
                // this branch, after ScaleEnemy and the teleport points.
                _EntityMaster_AddBagman(xRogueLikeBag, 0);
                // 20 * 60 = 1200 par time. The other branches use the same field with values from
                // 1200 up to 18000.
                xRogueLikeBag.iParTime = 20 * 60;
                // Most branches set this pair or part of it. The Vilya, both PapaSlime, PhaseMan,
                // Crystal, Gundam, Marino, EnragedToyMachine, WinterFae and QueenBee branches
                // block zoning and play _RogueLike_FightBegin. AutumnFae blocks zoning but plays a
                // different cutscene, and SeasonHydra blocks zoning with no cutscene. Several
                // later branches set only the cutscene, and some set neither.
                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                // The order here is spawn, activate behaviour, start animation 7 unless it is
                // already playing, then ScaleEnemy. The refight scaling therefore works on the
                // freshly spawned stats.
                Enemy ENEMIE = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(1349, 370), 1, 0);
                ENEMIE.xBehaviour.bActive = true;
                ENEMIE.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                Bagmen.BossRefightBagman.ScaleEnemy(ENEMIE);
                // The two teleport points sit at the same height, on either side of the boss spawn
                // at x 1349: x 1193 and x 1385.
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(1193, 363), new Vector2(1385, 363));
                xRogueLikeBag.AttachEnemy(ENEMIE);

                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(961, 227, 120, 302)); // left bos wall collider
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1518, 227, 120, 302)); // right bos wall collider

                // Eleven blockade effects are placed on each side, at y 312, 322, … up to 412.
                // Each x gets a small random jitter from RandomInVisual, so the two columns at
                // 1068 and 1529 do not look perfectly straight.
                for (int i = 0; i < 11; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1068 + CAS.RandomInVisual.Next(3), 312 + 10 * i), RogueLikeMode.GetBlockadeEffect(Level.WorldRegion.PillarMountains)));
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1529 + CAS.RandomInVisual.Next(3), 312 + 10 * i), RogueLikeMode.GetBlockadeEffect(Level.WorldRegion.PillarMountains)));
                }
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.PapaSlime)
            {
                // The arena crowd overlay and audience texture come from the region content with
                // the arguments 11 and 10. It gets a virtual height of 999 and is registered as a
                // sorted render component; the ElderBoar branch sets it up the same way.
                ArenaCrowdRC xCrowd = new ArenaCrowdRC(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone006_Arena/Arena_crowdoverlay"), xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone006_Arena/Audience"), 11, 10);
                xCrowd.fVirtualHeight = 999;
                xRenderMaster.RegisterSortedRenderComponent(xCrowd);
                // The cheering loop cue is positioned at (516, 516) in the arena, the same
                // position the ElderBoar branch uses.
                xSoundSystem.PlayCue("Crowd_cheering_loop", new Vector2(516, 516));
                // The five door effects use the Unregistered sub-render layer and the NotLoaded
                // region argument. The left pair sits at x 283, the right pair at x 750 and the
                // top door at (516, 243).
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(283, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(283, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(750, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(750, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(516, 243), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                // The only static collider in this branch is a 79×26 box at (477, 218). It is
                // built with an angle of MathHelper.ToRadians(0), which is 0 radians.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(477, 218, 79, 26), MathHelper.ToRadians(0)));

                // Named-entity slots 02, 03 and 04 hold a black fade, the death lights and the
                // death explosion, all created at the origin. Slot 01 gets the boss further down.
                // The RedPapaSlime branch repeats the same four slots, and WinterFae does too but
                // with positions.
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign02, _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.MagicBlackFade)));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign03, _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathEffectLights)));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign04, _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathExplosion)));

                // This bag is registered with 10, the same value as in the RedPapaSlime and Marino
                // branches. The par time 2600 matches RedPapaSlime and the Crystal fight.
                _EntityMaster_AddBagman(xRogueLikeBag, 10);
                xRogueLikeBag.iParTime = 2600;
                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                Enemy ENEMIE = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PapaSlime, new Vector2(516, 322), 1, 0);
                Bagmen.BossRefightBagman.ScaleEnemy(ENEMIE);
                // Teleport points are directly below (516, 430) and above (515, 298) the slime's
                // spawn at (516, 322).
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(516, 430), new Vector2(515, 298));
                ENEMIE.xBehaviour.bActive = true;
                ENEMIE.bDropsAnyLoot = false;
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign01, ENEMIE);

                // The `as Boss` cast yields null if the spawned enemy is not a Boss, so this bag
                // relies on PapaSlime spawning as a Boss.
                Bagmen.RogueLikePapaSlimeBag xPapaSlimeRogueBag = new Bagmen.RogueLikePapaSlimeBag(ENEMIE as Boss);
                _EntityMaster_AddBagman(xPapaSlimeRogueBag, 0);
                // The scene trigger is tied to this enemy and carries
                // FlagCodex.FlagID.RogueLike_BossDeathTrigger with 0 and false as its other
                // arguments.
                xLevelMaster.lxSceneTriggers.Add(new EnemyDeadFlagTrigger(false, FlagCodex.FlagID.RogueLike_BossDeathTrigger, 0, ENEMIE));
                xRogueLikeBag.AttachEnemy(ENEMIE);
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.RedPapaSlime)
            {
                // Every position in this branch is shifted 8000 to the right. Some calls add
                // v8CorrectMapOffset, while others write the sum out directly, for example the
                // collider at x 8273 and the boss at 321 + 8000 + 2 = 8323.
                Vector2 v8CorrectMapOffset = new Vector2(8000, 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/CellarTopWall", new Vector2(260, 000) + v8CorrectMapOffset, new Vector2(0, 0), 111);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/CellarBL", new Vector2(117, 311) + v8CorrectMapOffset, new Vector2(0, 0), 1000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/Mansion/Stuff/CellarBR", new Vector2(504, 309) + v8CorrectMapOffset, new Vector2(0, 0), 1000);

                // Three dark rectangles with the colour (33, 35, 30) are drawn above sorted
                // objects. The first is x 8001, y 0, size 121×360. The second is x 8034, y 322,
                // size 582×100. The third is x 8518, y 11, size 219×349, since its width is
                // written as 737 - 518.
                RectangleRenderComponent xRoof = new RectangleRenderComponent(new Rectangle((int)v8CorrectMapOffset.X + 1, 000, 121, 360 - 000), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRoof);
                xRoof = new RectangleRenderComponent(new Rectangle((int)v8CorrectMapOffset.X + 034, 322, 582, 100), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRoof);
                xRoof = new RectangleRenderComponent(new Rectangle((int)v8CorrectMapOffset.X + 518, 011, 737 - 518, 349), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xRoof);

                // The collider and the seven small spear-fence pieces that follow sit at the same
                // spot. The fences run from x 8298 to 8340 in steps of 7 at y 116, inside the
                // collider's x range 8273–8368.
                BoxCollider xCollider = new BoxCollider(8273, 85, 95, 31); Program.game.xCollisionMaster.RegisterStaticCollider_Outline(xCollider);
                for (int i = 0; i < 7; i++)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(298 + i * 7, 116) + v8CorrectMapOffset, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }

                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign02, _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.MagicBlackFade)));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign03, _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathEffectLights)));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign04, _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathExplosion)));

                _EntityMaster_AddBagman(xRogueLikeBag, 10);
                xRogueLikeBag.iParTime = 2600;
                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                // 445 - 302 puts the boss at y 143, and 321 + 8000 + 2 puts it at x 8323.
                Enemy ENEMIE = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedPapaSlime, new Vector2(321 + 8000 + 2, 445 - 302), 1, 0);
                Bagmen.BossRefightBagman.ScaleEnemy(ENEMIE);
                // The teleport points are mirrored around the boss at x 8211 and x 8430, both at y
                // 205.
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(211 + 8000, 205), new Vector2(430 + 8000, 205));
                ENEMIE.xBehaviour.bActive = true;
                ENEMIE.bDropsAnyLoot = false;
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign01, ENEMIE);
                Bagmen.RogueLikePapaSlimeBag xPapaSlimeRogueBag = new Bagmen.RogueLikePapaSlimeBag(ENEMIE as Boss);
                _EntityMaster_AddBagman(xPapaSlimeRogueBag, 0);
                xLevelMaster.lxSceneTriggers.Add(new EnemyDeadFlagTrigger(false, FlagCodex.FlagID.RogueLike_BossDeathTrigger, 0, ENEMIE));
                xRogueLikeBag.AttachEnemy(ENEMIE);
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.PhaseMan)
            {
                // The PhaseMan fight registers the bag with 1 and sets par to 30 * 60 = 1800. The
                // boss is switched to animation 2 right after it spawns, before its behaviour is
                // activated.
                _EntityMaster_AddBagman(xRogueLikeBag, 1);
                xRogueLikeBag.iParTime = 30 * 60;
                Enemy xPhaseMan = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PhaseMan, new Vector2(1014f, 239f), 1, 0);
                xPhaseMan.xRenderComponent.SwitchAnimation(2);
                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                // The viewport is pinned at (1014, 330), 91 below PhaseMan's spawn point of (1014,
                // 239).
                CAS.Camera.OverrideViewPort(new Vector2(1014, 330), -1);
                xPhaseMan.xBehaviour.bActive = true;
                xPhaseMan.bDropsAnyLoot = false;
                Bagmen.BossRefightBagman.ScaleEnemy(xPhaseMan);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(899, 354), new Vector2(1130, 354));
                xRogueLikeBag.AttachEnemy(xPhaseMan);

                // The only static outline collider is a 106×75 box at (938, 473).
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(938, 473, 106, 75));

                // The wind ambience is played as a trackable interface cue, not as a positioned
                // cue like the crowd loops.
                xSoundSystem.PlayTrackableInterfaceCue("FlyingFortress_WindAmbience");
                // Fifteen parallax cloud layers are built from the TypeA, TypeB and TypeE
                // textures, all with the same (0.5, 0.5) factor and different start offsets. A
                // literal such as 040 is plain decimal 40 in C#.
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeE"), new Vector2(100, 100), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"), new Vector2(240, 40), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeB"), new Vector2(040, 240), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"), new Vector2(300, 300), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeE"), new Vector2(440, 200), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"), new Vector2(560, 70), new Vector2(0.5f, 0.5f)));

                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"), new Vector2(340, 120), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeB"), new Vector2(600, 200), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeE"), new Vector2(050, 440), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"), new Vector2(500, 500), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeB"), new Vector2(850, 470), new Vector2(0.5f, 0.5f)));

                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeE"), new Vector2(700, 270), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"), new Vector2(960, 040), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"), new Vector2(840, 140), new Vector2(0.5f, 0.5f)));
                xRenderMaster.RegisterParallax(new RC_ParallaxWaveCloud(xLevelMaster.contRegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeB"), new Vector2(1100, 300), new Vector2(0.5f, 0.5f)));
                // The whole temple floor is one texture drawn below sorted objects from the
                // origin. Its v2Offset is zeroed, so the texture's top-left corner lands at (0,
                // 0).
                StaticRenderComponent xTemple = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/F2Miniboss"), new TransformComponent(Vector2.Zero));
                xTemple.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(xTemple);

                // The two roof statics are given 200 as their last argument. The tree statics
                // below, which are kept as named entities, use 0.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone009_FlyingTemple/Inside/Unique/minibossmap_leftroof", new Vector2(0, 316), Vector2.Zero, 200);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone009_FlyingTemple/Inside/Unique/minibossmap_rightroof", new Vector2(820, 547), Vector2.Zero, 200);

                // The trees go into named-entity slots 05 and 06, so they can be found by key
                // later; slot 01 is given to PhaseMan at the end of this branch.
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] = _LoadObject_LoadArbitraryStatic("Sprites/Environment/Ancient Temple/Trees/01b", new Vector2(1276, 318), new Vector2(48, 92), 0); // right treeoverlap
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] = _LoadObject_LoadArbitraryStatic("Sprites/Environment/Ancient Temple/Trees/03a", new Vector2(806, 456), new Vector2(44, 78), 0); // left treeoverlap
                // Twelve rank effects are grouped into three clusters: five near x 834–852, three
                // near x 894–915 and four near x 1142–1175.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(834, 476), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankBig));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(838, 478), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankMedium));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(843, 480), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankSmall));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(847, 482), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankBig));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(852, 484), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankMedium));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(894, 493), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankSmall));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(905, 497), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankBig));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(915, 499), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankMedium));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1142, 491), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankSmall));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1150, 492), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankBig));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1160, 491), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankMedium));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1175, 486), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RankSmall));


                // PhaseMan's own battle bagman takes the enemy in its constructor and is
                // registered with 0, after the shared bag was registered with 1.
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = xPhaseMan;
                Bagmen.RoguelikePhasemanBattleBagman xPhaseManStuff = new Bagmen.RoguelikePhasemanBattleBagman(xPhaseMan);
                _EntityMaster_AddBagman(xPhaseManStuff, 0);
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.FlyingTempleChallengeCrystal)
            {
                // The Crystal challenge starts the wall-effect cue as a trackable interface cue
                // before building anything else.
                xSoundSystem.PlayTrackableInterfaceCue("FlyingFortress_WallEffect");

                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(148, 315, 355, 47));
                // The gate is spawned here but is handed only to the crystal bagman as its
                // xLockedGate. The `as Gate` cast gives null if the object type is not a Gate.
                Gate xGate = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FencebarrierFlLongYel, new Vector2(296, 52)) as Gate;

                _EntityMaster_AddBagman(xRogueLikeBag, 1);
                xRogueLikeBag.iParTime = 2600;
                // The sentry is scaled right after it spawns. It is activated only near the end of
                // the branch, after its HP bar and the zoning settings are in place.
                Enemy xSentry = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FlyingTempleChallengeCrystal, new Vector2(325, 203), 1, 0);
                Bagmen.BossRefightBagman.ScaleEnemy(xSentry);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(210, 208), new Vector2(439, 208));


                // The crystal bag is fully prepared before registration: first Init, then the
                // locked gate, then OnInstruction(0).
                Bagmen.CrystalChallengeBagman xCrystalRogueBag = new Bagmen.CrystalChallengeBagman(xSentry as Boss);
                xCrystalRogueBag.Init();
                xCrystalRogueBag.xLockedGate = xGate;
                xCrystalRogueBag.OnInstruction(0);
                _EntityMaster_AddBagman(xCrystalRogueBag, 0);

                // The glow-trail effect uses the map texture at (166, 95) with the colour (52,
                // 254, 230) and the arguments 0.16, 1 and 200. It is stored in slot GuestOrSign01
                // and read back out of that slot on the next line to set iReverseCounterOverride
                // to 130 on its render component.
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = _EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/glowtrailmap2"), new Vector2(166, 095), new Color(052, 254, 230), 0.16f, 1, 200));
                ((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as _Effect_GlowTrailAfterglow).xRenderComponent as GlowTrailConPostRenderComponent).iReverseCounterOverride = 130;
                // A single empty high pillar is placed at (475, 430) as dynamic environment.
                _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PillarHighEmpty, new Vector2(475, 430));

                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                xSentry.xBehaviour.bActive = true;

                // The sentry gets its own mini-boss HP bar, passed 211, and it is registered as a
                // GUI render component rather than through the Boss class.
                MiniBossHPRenderComponent xBHPRC = new MiniBossHPRenderComponent(xSentry, Program.GetTheGame().xLevelMaster.contRegionContent, 211);
                string strName = CAS.GetLibraryText("Enemies", "TheSentry_Name"); //will hide background if there is a translation for the name, due to background sometimes not fitting the translated word lenght.
                // A translated name turns on bNameOverrideTranslated. The name string is assigned
                // in both cases, so an untranslated name still overrides the bar's label.
                if (CAS.TranslationExists("Enemies", "TheSentry_Name"))
                {
                    xBHPRC.bNameOverrideTranslated = true;
                }
                xBHPRC.sNameOverride = strName;
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xBHPRC);

                xRogueLikeBag.AttachEnemy(xSentry);
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.GundamMain)
            {
                // The Gundam memory fight has the longest par here apart from the 18000 branches:
                // 120 * 60 = 7200.
                _EntityMaster_AddBagman(xRogueLikeBag, 1);
                xRogueLikeBag.iParTime = 120 * 60;
                // The HuburtTalking flag is added, and the "GundamBoi" string flag is removed,
                // before the memory-battle bagman runs its first script step.
                xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.FlyingTemple_HuburtTalking);

                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(111, 400, 413, 67));

                xCamera.OverrideViewPort(new Vector2(322, 250), -1);
                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                // The boss name display for GundamMain is preloaded before any Gundam enemy is
                // spawned.
                BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.GundamMain);

                // The returned texture is discarded. The call only makes the region content
                // manager load and cache the screen-numbers texture now.
                xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/BossRoom/Screen/Numbers");
                xGameSessionData.hsActiveStringFlags.Remove("GundamBoi");

                // The one-argument AddBagman overload is used here, and its return value is cast
                // back to the concrete bagman type.
                Bagmen.GundamMemoryBattleBagman xGundamMemoryBattle = _EntityMaster_AddBagman(new Bagmen.GundamMemoryBattleBagman()) as Bagmen.GundamMemoryBattleBagman;
                xGundamMemoryBattle.Init();
                // Intro part 1 runs before the head and hands exist. Intro part 2 and the two
                // attack-script instructions run only after the hands and head are wired up and
                // the players have been moved.
                xGundamMemoryBattle.OnInstruction((int)Bagmen.GundamMemoryBattleBagman.GundamBoyScript.RogueLike_Intro_Part1);
                {
                    // Six laser-fence pieces form a shallow arc, with x from 295 to 345 in steps
                    // of 10 and y running 407, 404, 401, 401, 404, 407.
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(295, 407), SortedAnimated.SortedAnimatedEffects._Blocks_ArcadeModeLaserfence));
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(305, 404), SortedAnimated.SortedAnimatedEffects._Blocks_ArcadeModeLaserfence));
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(315, 401), SortedAnimated.SortedAnimatedEffects._Blocks_ArcadeModeLaserfence));
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(325, 401), SortedAnimated.SortedAnimatedEffects._Blocks_ArcadeModeLaserfence));
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(335, 404), SortedAnimated.SortedAnimatedEffects._Blocks_ArcadeModeLaserfence));
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(345, 407), SortedAnimated.SortedAnimatedEffects._Blocks_ArcadeModeLaserfence));
                }

                // Both hands get a virtual height of -100 when they spawn. They start 40 below the
                // start positions given to their AIs, y 336 against 296.
                Enemy xLeftHand = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamHand, new Vector2(229, 336), 1, 0);
                xLeftHand.xRenderComponent.fVirtualHeight = -100;
                Enemy xRightHand = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamHand, new Vector2(414, 336), 1, 0);
                xRightHand.xRenderComponent.fVirtualHeight = -100;
                Enemy xHead = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamMain, new Vector2(318f, 195f), 1, 0);
                (xHead.xCollisionComponent).ChangeColliderLayer(Utility.CreateIntMask(2));
                // Every collider group on both hands is switched off here and switched back on
                // only after the three OnInstruction calls that follow the player move. The intro
                // instructions therefore run while the hands cannot collide.
                xLeftHand.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xRightHand.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                // The hands are tinted dark grey (55, 55, 55), and bAllowColorChange is set on
                // them.
                xLeftHand.xRenderComponent.cColor = new Color(55, 55, 55);
                xRightHand.xRenderComponent.cColor = new Color(55, 55, 55);
                xLeftHand.bAllowColorChange = true;
                xRightHand.bAllowColorChange = true;
                // The bagman holds the three AI objects, not the enemies. The `as` casts give null
                // if a behaviour is of another type, and the start-position writes just after
                // would then fail.
                xGundamMemoryBattle.xHead = xHead.xBehaviour as Behaviours.GundamHeadAI;
                xGundamMemoryBattle.xLeftHand = xLeftHand.xBehaviour as Behaviours.GundamHandAI;
                xGundamMemoryBattle.xRightHand = xRightHand.xBehaviour as Behaviours.GundamHandAI;
                xGundamMemoryBattle.xRightHand.v2StartPos = new Vector2(414, 296);
                xGundamMemoryBattle.xLeftHand.v2StartPos = new Vector2(229, 296);
                // Dynamic IDs 8 and 9 are reserved for the left and right hands.
                // DynamicEnvironment.iIDPool is set to 10 later in this branch.
                xGundamMemoryBattle.xLeftHand.iPhasePlateReservedDynamicID = 8;
                xGundamMemoryBattle.xRightHand.iPhasePlateReservedDynamicID = 9;
                xLeftHand.xBehaviour.bActive = true;
                xRightHand.xBehaviour.bActive = true;
                xHead.xBehaviour.bActive = true;
                // The same viewport point (322, 250) is set a second time here.
                xCamera.OverrideViewPort(new Vector2(322, 250), -1);
                // Every player is placed on the same spot, (324, 380), below the head, before
                // intro part 2 runs.
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    xPlayer.xEntity.xTransform.SetBoth(new Vector2(324, 380));
                }
                xGundamMemoryBattle.OnInstruction((int)Bagmen.GundamMemoryBattleBagman.GundamBoyScript.RogueLike_Intro_Part2);
                xGundamMemoryBattle.OnInstruction((int)Bagmen.GundamMemoryBattleBagman.GundamBoyScript.HandsOnlyExpectYouDead);
                xGundamMemoryBattle.OnInstruction((int)Bagmen.GundamMemoryBattleBagman.GundamBoyScript.YouGonnaBePunchedUpHard3Times);
                xLeftHand.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xRightHand.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                // Two game-over hint keys are set for this fight only.
                xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBGund4m01", "GameOverHintBGund4m02");
                (xHead.xBehaviour as Behaviours.GundamHeadAI).xLeftHand = xLeftHand.xBehaviour as Behaviours.GundamHandAI;
                (xHead.xBehaviour as Behaviours.GundamHeadAI).xRightHand = xRightHand.xBehaviour as Behaviours.GundamHandAI;
                (xRightHand.xBehaviour as Behaviours.GundamHandAI).xHead = xHead.xBehaviour as Behaviours.GundamHeadAI;
                (xLeftHand.xBehaviour as Behaviours.GundamHandAI).xHead = xHead.xBehaviour as Behaviours.GundamHeadAI;
                (xLeftHand.xBehaviour as Behaviours.GundamHandAI).bIsRightHand = false;
                // The left hand is switched to animation 1 unless it is already playing it. It
                // then takes the right hand's xBaseStats, and that stats object gets its level set
                // to the head's level.
                xLeftHand.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xLeftHand.xBaseStats = xRightHand.xBaseStats;
                xLeftHand.xBaseStats.iLevel = xHead.xBaseStats.iLevel;

                DynamicEnvironment xDe;
                // Two GundamHoles objects are placed 140 apart at x 249 and x 389, y 185. They are
                // set to animation 4 and alpha 0.
                xDe = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GundamHoles, new Vector2(249 + 0, 185)); xDe.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying); xDe.xRenderComponent.fAlpha = 0;
                xDe = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GundamHoles, new Vector2(249 + 140, 185)); xDe.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying); xDe.xRenderComponent.fAlpha = 0;
                // Each of the two small trigger boxes covering the crystals is 71×47 wide, written
                // as 500 + 71 - 500 and 394 + 47 - 394. They switch the collider layer to mask 2,
                // while the wide 370×136 box switches to mask 1.
                xLevelMaster.lxSceneTriggers.Add(new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2), new BoxCollider(new Rectangle(209, 161, 500 + 71 - 500, 394 + 47 - 394))));// crystal lookat
                xLevelMaster.lxSceneTriggers.Add(new ColliderLayerSwitchTrigger(Utility.CreateIntMask(2), new BoxCollider(new Rectangle(354, 164, 500 + 71 - 500, 394 + 47 - 394))));// crystal lookat
                xLevelMaster.lxSceneTriggers.Add(new ColliderLayerSwitchTrigger(Utility.CreateIntMask(1), new BoxCollider(new Rectangle(135, 283, 370, 136))));//player surface masks
                JumpDown xCombat;
                // Two JumpDown objects share the settings mask 1, 0, 310 and 2. Their 30×20 areas
                // sit at x 235 and x 375, and the head's AI keeps them as its left and right
                // jump-downs.
                xCombat = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GundamJumpdownStuff, Vector2.Zero) as JumpDown; xCombat.SetInfo(new Rectangle(235, 199, 30, 20), Utility.CreateIntMask(1), 0f /*sync local origin*/, 310, 2);
                (xHead.xBehaviour as Behaviours.GundamHeadAI).xLeftJumpDown = xCombat;

                xCombat = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GundamJumpdownStuff, Vector2.Zero) as JumpDown; xCombat.SetInfo(new Rectangle(235 + 140, 199, 30, 20), Utility.CreateIntMask(1), 0f /*sync local origin*/, 310, 2);
                (xHead.xBehaviour as Behaviours.GundamHeadAI).xRightJumpDown = xCombat;

                // The 85×35 pillar collider is put on layer mask 2, the same mask given to the
                // head's collider after it spawned.
                BoxCollider xcolPillar = new BoxCollider(new Rectangle(275, 170, 085, 035)); xcolPillar.ibitLayers = Utility.CreateIntMask(2); xCollisionMaster.RegisterStaticCollider(xcolPillar);

                DynamicEnvironment.iIDPool = 10; // for handleft dyanmicenv 8 and handright dyanmicenv 9
                // The enemy ID pool is reset to 10 along with the dynamic environment pool.
                Enemy.iIDPool = 10;


                // Init runs a second time, now after the head and both hands are assigned.
                xGundamMemoryBattle.Init();
                xRogueLikeBag.AttachEnemy(xHead);
                // ScaleEnemy is called on the head and the right hand; the left hand shares the
                // right hand's stats object from earlier in this branch.
                Bagmen.BossRefightBagman.ScaleEnemy(xHead);
                Bagmen.BossRefightBagman.ScaleEnemy(xRightHand);
                // Both teleport points are the same spot, (225, 287).
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(225, 287), new Vector2(225, 287));
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.Marino)
            {
                // The Marino fight registers the bag with 10 and sets par to 50 * 60 = 3000.
                _EntityMaster_AddBagman(xRogueLikeBag, 10);
                xRogueLikeBag.iParTime = 50 * 60;
                CAS.Camera.OverrideViewPort(new Vector2(1024, 498), -1);
                // The four outline colliders frame the mansion courtyard. The bottom box is
                // 442×106 at (808, 580), there is a tall box on each side at x 1178 and x 720, and
                // a wide top box sits at (752, 302).
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(808, 580, 442, 106));
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1178, 406, 149, 248));
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(720, 406, 149, 248));
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(752, 302, 574, 152));

                // Seven spear-fence pieces at y 453 run from x 997 to x 1045 in steps of 8.
                for (int i = 0; i < 7; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(997 + i * 8, 453), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                }

                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/mansionmur", new Vector2(979, 582), new Vector2(121, 28), 0); // the big wall
                // The mansion static uses (091, 260) as its second vector; 091 is decimal 91 in
                // C#.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/mansion", new Vector2(897, 376), new Vector2(091, 260), 0);

                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1014, 580), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindSouth_MarinoGate, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                // Marino is the only boss here with bDropsAnyLoot set to true. The closing loop of
                // the method sets it back to false for any enemy that is in the bag's
                // lxEnemiesToDie.
                Enemy xBoss = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Marino, new Vector2(949, 503), 1, 0);
                Bagmen.BossRefightBagman.ScaleEnemy(xBoss);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(929, 498), new Vector2(1123, 498));
                xBoss.xBehaviour.bActive = true;
                xBoss.bDropsAnyLoot = true;
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign01, xBoss);
                xRogueLikeBag.AttachEnemy(xBoss);

                // The water-edge effects are placed on the Unregistered sub-layer with the
                // NotLoaded region, like the arena doors in the PapaSlime branch.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1272, 624), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindSouth_WaterEdge01_BotLeftBot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1227, 510), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindSouth_WaterEdge02_BotLong, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1644, 623), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindSouth_WaterEdge03_BotRightBot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1665, 491), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindSouth_WaterEdge04_BotRightTop, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1288, 313), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindSouth_WaterEdge05_Mid, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1286, 99), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindSouth_WaterEdge06_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                // Each waterfall is a start piece with virtual height 60, three middle pieces 21
                // apart and an end piece. The upper fall runs start 253, middles 255, 276 and 297,
                // end 313. The lower fall runs start 471, middles 473, 494 and 515, end 531, with
                // rings at 536.
                IEffect xFall = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1289, 253), SortedAnimated.SortedAnimatedEffects.WaterFallStart));
                xFall.xRenderComponent.fVirtualHeight = 60;
                for (int i = 0; i < 3; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1289, 255 + i * 21), SortedAnimated.SortedAnimatedEffects.WaterFallMid));
                }
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1289, 313), SortedAnimated.SortedAnimatedEffects.WaterFallEnd));

                xFall = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1289, 471), SortedAnimated.SortedAnimatedEffects.WaterFallStart));
                xFall.xRenderComponent.fVirtualHeight = 60;
                for (int i = 0; i < 3; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1289, 473 + i * 21), SortedAnimated.SortedAnimatedEffects.WaterFallMid));
                }
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1289, 531), SortedAnimated.SortedAnimatedEffects.WaterFallEnd));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1281, 536), SortedAnimated.SortedAnimatedEffects.WaterFallEndRings));

                // The sparkle effects come in three groups of animation and are spread over the
                // pond area, roughly x 1236–1649 and y 153–673.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1649, 539), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group01));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1573, 541), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group01));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1598, 622), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group01));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1306, 555), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group01));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1287, 646), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group01));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1500, 582), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1445, 547), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1366, 544), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1335, 609), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1296, 385), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1290, 198), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1291, 333), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1236, 551), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1287, 153), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1535, 673), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1460, 638), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1571, 596), SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));

            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.EnragedToyMachine)
            {
                // A fresh shared bag replaces the one made at the top of the method before it is
                // registered. The closing loop then walks this new instance.
                xRogueLikeBag = new Bagmen.BossRefightBagman();

                _EntityMaster_AddBagman(xRogueLikeBag, 1);
                // 150 * 60 = 9000 par time.
                xRogueLikeBag.iParTime = 150 * 60;

                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // The roof rectangle is 437×37, written as 529 - 92 by 037 - 0. It is placed
                // through a transform at (130, 39), given virtual height 50 and registered as a
                // sorted component rather than above sorted.
                RectangleRenderComponent xBkgRoof = new RectangleRenderComponent(new Rectangle(0 + 92, 0, 529 - 92, 037 - 0), new Color(33, 35, 30)); xBkgRoof.xTransform = new TransformComponent(new Vector2(130, 039)); xBkgRoof.fVirtualHeight = 50; Program.game.xRenderMaster.RegisterSortedRenderComponent(xBkgRoof);
                StaticRenderComponent xBkg = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Toy Factory/rum05"), new TransformComponent(Vector2.Zero)); xBkg.v2Offset = Vector2.Zero; xRenderMaster.RegisterBelowSorted(xBkg);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/rum05_topwall", new Vector2(114, 116), new Vector2(0, 79), 2); // roof

                // -100 + 000 is just -100, the last argument for the top-floor static.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/Machine Room Window/Floor", new Vector2(384, 056), new Vector2(0, 0), -100 + 000); // topfloor

                // These rectangles are written as (left, top, right - left, bottom - top), so
                // their corners can be read straight off the numbers. For example, (044, 027, 289
                // - 044, 116 - 027) spans x 44–289 and y 27–116, and the leading zeros are decimal
                // in C#.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(265, 328, 384 - 265, 359 - 328)));// trainthing

                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(044, 027, 289 - 044, 116 - 027)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(333, 027, 593 - 333, 116 - 027)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(210, 017, 455 - 210, 106 - 017)));


                // The two side walls are 30 wide and run from y 37 to 348, at x 34 and x 576.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(034, 037, 064 - 034, 348 - 037)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(576, 037, 606 - 576, 348 - 037)));

                // The bottom walls stop at x 296 and start again at x 344. That gap lines up with
                // the seven small spear fences at x 296–338 and with the ZoneSouth zoning field at
                // x 294–346.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(051, 328, 296 - 051, 358 - 328)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(344, 328, 589 - 344, 358 - 328)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(278, 352, 360 - 278, 382 - 352)));


                for (int i = 0; i < 7; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(296 + 7 * i, 330), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }

                // The window effect is kept as GuestOrSign01 and drawn with virtual height 19.
                SortedAnimated xSide = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(377, 100), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomWindow));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = xSide;
                xSide.xRenderComponent.fVirtualHeight = 19;

                Enemy xToyMachine = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.EnragedToyMachine, new Vector2(313, 150), 1, 0);
                // The toy machine is marked to update during cutscenes and is stored as
                // GuestOrSign02 for lookup.
                xToyMachine.bUpdateInCutscene = true;
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = xToyMachine;
                // The toy-factory bag is registered with 99 and is given the boss's AI object, not
                // the enemy.
                Bagmen.RogueToyFactoryBossRoomBagman xToyBag = _EntityMaster_AddBagman(new Bagmen.RogueToyFactoryBossRoomBagman(), 99) as Bagmen.RogueToyFactoryBossRoomBagman;
                xToyBag.xBoss = xToyMachine.xBehaviour as Behaviours.EnragedToyMachineAI;
                // Base and current HP are both set to players × (60000 + 40000 when
                // DifficultySetting > 1). For example, 2 players on difficulty 2 get 2 × 100000 =
                // 200000.
                xToyMachine.xBaseStats.iBaseMaxHP = xToyMachine.xBaseStats.iHP = CAS.NumberOfPlayers * (60000 + (CAS.DifficultySetting > 1 ? 40000 : 0));
                // fInitHp records the max HP before ScaleEnemy, so its change can be measured
                // afterwards.
                float fInitHp = xToyMachine.xBaseStats.iMaxHP;
                Bagmen.BossRefightBagman.ScaleEnemy(xToyMachine);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(149, 268), new Vector2(477, 268));
                // chom is the factor by which ScaleEnemy changed the max HP; it is 1 if the max HP
                // was left as it was.
                float chom = (float)(xToyMachine.xBaseStats.iMaxHP / fInitHp);
                // Train damage follows the same scaling: players × 3000 × chom + 100. For example,
                // 2 players with chom 1.5 give 9100.
                xToyBag.iTrainDamage = (int)(CAS.NumberOfPlayers * 3000 * chom + 100);
                xToyMachine.xRenderComponent.SwitchAnimation(0);
                xToyMachine.xBehaviour.bActive = true;
                (xToyMachine as Boss).EnterBattle();
                xRogueLikeBag.AttachEnemy(xToyMachine);
                // The rail-line instruction is sent only after the boss has been activated,
                // entered battle and been attached to the refight bag.
                xToyBag.OnInstruction((int)Bagmen.RogueToyFactoryBossRoomBagman.ToyMachineBossScript.BigTable_AddRailLine);

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(384, 056), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomMachinery));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(424, 093), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomMachinery_Small));

                // Two zoning fields are added to the level: the top field (286–336, 104–116) leads
                // to RogueLike_Transfer with 0, and the bottom field (294–346, 342–353) leads to
                // RogueLike_ZoneSouth with 1.
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(286, 104, 336 - 286, 116 - 104), Level.ZoneEnum.RogueLike_Transfer, 0));
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 342, 346 - 294, 353 - 342), Level.ZoneEnum.RogueLike_ZoneSouth, 1));

            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.AutumnFae)
            {
                // A 142×53 outline collider at (259, 486) closes the entrance, and seven small
                // fences at x 298–340 cover it.
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(259, 486, 142, 53));
                for (int i = 0; i < 7; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(298 + 7 * i, 483), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }
                // The season bag is registered with the one-argument overload. The start season is
                // written to three places: the static render pass, the session's season for the
                // current zone, and the bag.
                Bagmen.SeasonChangeBagman xBag = new Bagmen.SeasonChangeBagman();
                _EntityMaster_AddBagman(xBag);
                RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Season_Winter;
                xGameSessionData.dSeasons[CAS.CurrentZone] = RenderMaster.enPlayfieldPassOne;
                xBag.enCurrentSeason = RenderMaster.enPlayfieldPassOne;
                // The bush static gets the same winter texture as its alternate for two render
                // passes. It is taken out of reflections and registered again as a sorted
                // component.
                StaticEnvironment xEnv = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1faeminiboss_bushes_summer", new Vector2(157, 481), new Vector2(018, 091), 0);
                xEnv.xRenderComponent.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)4] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f1faeminiboss_bushes_winter");
                xEnv.xRenderComponent.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)3] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f1faeminiboss_bushes_winter");
                xEnv.xRenderComponent.bDoNotRenderReflection = true;
                xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
                // The ice background gets txNullTex for two render passes, so it draws nothing
                // under them. It is used as the only surface of a new ReflectionControl.
                StaticRenderComponent xBkg = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f1faebattle_ice"), new TransformComponent(new Vector2(065, 243)));
                xBkg.v2Offset = Vector2.Zero;
                xBkg.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)2] = RenderMaster.txNullTex;
                xBkg.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)3] = RenderMaster.txNullTex;
                xRenderMaster.xReflections = new RenderMaster.ReflectionControl(xBkg);
                SlipperySurface xSlipSlide;
                // Four slippery surfaces are spawned at the same point, (320, 243), and only their
                // debuff colliders differ. Two are 50×339 vertical strips at x 67 and x 522; two
                // are 168×59 bottom strips at x 118 and x 354.
                xSlipSlide = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BrinicleSliding, new Vector2(320, 243)) as SlipperySurface;
                xSlipSlide.colDebuffCollider = new BoxCollider(067, 243, 050, 339); xSlipSlide.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1/*entitylayer*/);
                xSlipSlide.iDeath = Int32.MaxValue;
                // Each surface stays active only while the bag's season is Season_Winter; here the
                // season was just set to winter, so all four stay active. Each is then registered
                // in the bag under the current season.
                if (xBag.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter) { xSlipSlide.bActivated = false; } xBag.dxenAffectedEntities.Add(xSlipSlide, xBag.enCurrentSeason);

                xSlipSlide = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BrinicleSliding, new Vector2(320, 243)) as SlipperySurface;
                xSlipSlide.colDebuffCollider = new BoxCollider(522, 243, 050, 339); xSlipSlide.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1/*entitylayer*/);
                xSlipSlide.iDeath = Int32.MaxValue;
                if (xBag.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter) { xSlipSlide.bActivated = false; } xBag.dxenAffectedEntities.Add(xSlipSlide, xBag.enCurrentSeason);

                xSlipSlide = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BrinicleSliding, new Vector2(320, 243)) as SlipperySurface;
                xSlipSlide.colDebuffCollider = new BoxCollider(118, 522, 168, 59); xSlipSlide.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1/*entitylayer*/);
                xSlipSlide.iDeath = Int32.MaxValue;
                if (xBag.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter) { xSlipSlide.bActivated = false; } xBag.dxenAffectedEntities.Add(xSlipSlide, xBag.enCurrentSeason);

                xSlipSlide = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BrinicleSliding, new Vector2(320, 243)) as SlipperySurface;
                xSlipSlide.colDebuffCollider = new BoxCollider(354, 522, 168, 59); xSlipSlide.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1/*entitylayer*/);
                xSlipSlide.iDeath = Int32.MaxValue;
                if (xBag.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter) { xSlipSlide.bActivated = false; } xBag.dxenAffectedEntities.Add(xSlipSlide, xBag.enCurrentSeason);


                // Two surface maps are added: a base map at (65, 243) and a winter map at (1, 82)
                // for the render pass given as the extra argument.
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - FaeMiniBoss Surfacemap"), new Point(065, 243));
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - FaeMiniBoss Surfacemap_winter"), new Point(001, 082), (RenderMaster.PlayfieldRenderPass)4);

                // Shallow water is added with its stencil and then switched off at once, because
                // the season was set to winter above.
                xBag.AddShallowWater(CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/ShallowWaters/F1 - FaeBattle"), CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/ShallowWaters/F1 - FaeBattleStencil"), new Vector2(065, 243));
                if (xBag.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter) { xBag.DisableWaterSurfaces(); }

                // The parallax's base texture is txNullTex. It shows a picture only under the
                // three passes that have alternate textures.
                ParallaxRenderComponent xParr = new ParallaxRenderComponent(RenderMaster.txNullTex, Vector2.Zero, new Vector2(1, 1));
                xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)2] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - Fae MiniBossS");
                xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)4] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - Fae MiniBossW");
                xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)3] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - Fae MiniBossF");
                xRenderMaster.RegisterBackground(xParr);

                // Par is 3000, raised by half on difficulty above 1: 3000 + 1500 = 4500.
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 3000;
                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                // This fight uses its own two-fae cutscene instead of _RogueLike_FightBegin.
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_SummerAndAutumnFightBegin);


                // 320 + 000 - 31 and 320 + 050 - 31 put Summer at x 289 and Autumn at x 339, both
                // at y 250.
                Boss xSummer = (Boss)_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SummerFae, new Vector2(320 + 000 - 31, 200 + 50), 1, 0);
                Boss xAutumn = (Boss)_EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.AutumnFae, new Vector2(320 + 050 - 31, 200 + 50), 1, 0);
                xSummer.xRenderComponent.SwitchAnimation(0);
                xAutumn.xRenderComponent.SwitchAnimation(0);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn] = xAutumn;
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Summer] = xSummer;

                // Summer's base HP is multiplied by 1.4 + 0.3 × difficulty. On difficulty 1 that
                // is 1.7, so 10000 becomes 17000.
                xSummer.xBaseStats.iBaseMaxHP = (int)(xSummer.xBaseStats.iBaseMaxHP * (1.4f + CAS.DifficultySetting * 0.3f));
                xSummer.xBaseStats.iBaseMaxHP = xSummer.xBaseStats.iHP = xSummer.xBaseStats.iBaseMaxHP;
                // Autumn takes Summer's already-scaled base HP, so both fae always start with
                // equal HP.
                xAutumn.xBaseStats.iBaseMaxHP = xAutumn.xBaseStats.iHP = xSummer.xBaseStats.iBaseMaxHP;

                if (CAS.DifficultySetting > 1)
                {
                    xRogueLikeBag.iParTime += xRogueLikeBag.iParTime / 2;
                }

                if (CAS.NumberOfPlayers > 1)
                {
                    // In co-op both fae are multiplied by 0.15 + 0.85 × players. For 2 players
                    // that is 1.85, so 17000 becomes 31450.
                    int intk = (int)(xSummer.xBaseStats.iBaseMaxHP * (0.15f + 0.85f * CAS.NumberOfPlayers));
                    xSummer.xBaseStats.iBaseMaxHP = xSummer.xBaseStats.iHP = intk;
                    xAutumn.xBaseStats.iBaseMaxHP = xAutumn.xBaseStats.iHP = intk;
                }

                // Only Summer is passed to ScaleEnemy.
                Bagmen.BossRefightBagman.ScaleEnemy(xSummer);

                // The teleport points share x 316 and are 202 apart vertically, at y 250 and y
                // 452.
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(320 + 27 - 31, 200 + 50), new Vector2(320 + 27 - 31, 200 + 252));
                // The elder-battle bag gets the two behaviours, Autumn first, and is registered
                // with 1.
                _EntityMaster_AddBagman(new Bagmen.RogueFaeElderBattleBagman(xAutumn.xBehaviour, xSummer.xBehaviour), 1);

                xRogueLikeBag.AttachEnemy(xSummer);
                xRogueLikeBag.AttachEnemy(xAutumn);

            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry)
            {
                // The hydra fight starts in the summer pass. Unlike the AutumnFae branch, it does
                // not write the season into the session's season table.
                Bagmen.SeasonChangeBagman xBag = new Bagmen.SeasonChangeBagman();
                _EntityMaster_AddBagman(xBag);
                RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Season_Summer;
                xBag.enCurrentSeason = RenderMaster.enPlayfieldPassOne;

                // Eight candle-top statics form two columns at x 264–275 and x 371–376, sharing
                // the origin (5, 25).
                _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_candletop", new Vector2(275, 452), new Vector2(5, 25), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_candletop", new Vector2(267, 415), new Vector2(5, 25), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_candletop", new Vector2(264, 386), new Vector2(5, 25), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_candletop", new Vector2(267, 362), new Vector2(5, 25), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_candletop", new Vector2(374, 362), new Vector2(5, 25), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_candletop", new Vector2(376, 388), new Vector2(5, 25), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_candletop", new Vector2(374, 415), new Vector2(5, 25), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_candletop", new Vector2(371, 452), new Vector2(5, 25), 0);

                // The shadow map is loaded as a normal static, then taken out of normal rendering
                // and handed to a new ShadowLayerControl sized to the level bounds. The WinterFae,
                // Captain Bones, Dalbedex and Fridge branches use the same pattern.
                RenderComponent xSh = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/F1 - Entrance_shadowmap", Vector2.Zero, Vector2.Zero, 0).xRenderComponent;
                xRenderMaster.UnregisterRenderComponenent(xSh);
                xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xSh);

                StaticRenderComponent xBkg = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f1entrance_ice"), new TransformComponent(new Vector2(177, 144)));
                xBkg.v2Offset = Vector2.Zero;
                xBkg.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)2] = RenderMaster.txNullTex;
                xBkg.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)3] = RenderMaster.txNullTex;
                // The ice texture's two null-texture alternates are set before it becomes the
                // reflection surface, as in the AutumnFae branch.
                xRenderMaster.xReflections = new RenderMaster.ReflectionControl(xBkg);

                SlipperySurface xSlipSlide;
                // The season is summer here, so this slippery surface is deactivated as soon as it
                // is created; it is still registered in the bag under summer.
                xSlipSlide = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BrinicleSliding, new Vector2(320, 243)) as SlipperySurface;
                xSlipSlide.colDebuffCollider = new BoxCollider(177, 145, 463 - 177, 237 - 145); xSlipSlide.colDebuffCollider.ibitLayers = Utility.CreateIntMask(1/*entitylayer*/);
                xSlipSlide.iDeath = Int32.MaxValue;
                if (xBag.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter) { xSlipSlide.bActivated = false; } xBag.dxenAffectedEntities.Add(xSlipSlide, xBag.enCurrentSeason);


                ParallaxRenderComponent xParr = new ParallaxRenderComponent(RenderMaster.txNullTex, Vector2.Zero, new Vector2(1, 1));
                xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)2] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - EntranceS");
                xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)3] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - EntranceF");
                xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)4] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - EntranceW");
                // The pass-4 alternate assigned just above is overwritten with the pre-boss
                // picture when the session lacks the BossEncountered_SeasonHydra_Autumn flag.
                if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.BossEncountered_SeasonHydra_Autumn))
                {
                    xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)4] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - EntranceW_preboss");
                }
                xRenderMaster.RegisterBackground(xParr);

                // The parallax is wrapped in a carrier entity so it can be stored under the
                // named-entity key GuestOrSign01.
                RenderComponentCarryEntity xCarrier = new RenderComponentCarryEntity();
                xCarrier.xRenderComponent = xParr;
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = xCarrier;

                // The water-shadow component is added straight to lxBackground instead of through
                // RegisterBackground. An UpdateRenderComponent watcher for it is registered, and
                // txNullTex is set as its pass-4 alternate.
                SuperDuperWaterRC xWater = new SuperDuperWaterRC(base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F1 - Entrance_watershadow_summer"), new Vector2(177, 141));
                xRenderMaster.lxBackground.Add(xWater);
                xWater.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)4] = RenderMaster.txNullTex;
                xWater.v2Offset = Vector2.Zero;
                xWater.fLoopLength = 160;
                xWater.fWaveWidth = 40;
                _EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(xWater));

                StaticEnvironment xsTaticEnv;
                // The upper wall is registered again as sorted and gets an autumn texture and a
                // null texture for two passes; the (byte) cast before the enum cast does not
                // change the value.
                xsTaticEnv = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f1entrance_upperwall_summer", new Vector2(177, 126), Vector2.Zero, 0); xRenderMaster.RegisterSortedRenderComponent(xsTaticEnv.xRenderComponent);
                xsTaticEnv.xRenderComponent.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)(byte)3] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f1entrance_upperwall_autumn");
                xsTaticEnv.xRenderComponent.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)(byte)4] = RenderMaster.txNullTex;

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(176, 143), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_WaterBorders_EntranceSummer));


                // Par is 150 * 60 = 9000, and it becomes 13500 on difficulty above 1 (see below).
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 150 * 60;
                xLevelMaster.xZoningHelper.bDisallowZoning = true;

                Enemy xSumm = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Summer, new Vector2(289 + 33, 200 + 10), 1, 0);
                Behaviours.SeasonHydraAI xHydraSumm = xSumm.xBehaviour as Behaviours.SeasonHydraAI;
                // Each head is set up in the same order: InitBallzAndStuff at its spawn position,
                // registration with the season bag, and its season entry then overwritten with
                // render pass 2.
                xHydraSumm.InitBallzAndStuff(xSumm.xTransform.v2Pos);
                xBag.AddAffectedEntity(xSumm);
                xBag.dxenAffectedEntities[xSumm] = (RenderMaster.PlayfieldRenderPass)2;
                // The heads get Underwater values of 0, 40 and 80, one per head.
                xHydraSumm.Underwater(0);
                ((xSumm as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(0, 0);

                // check1 and check2 stay 0 unless Summer's name has a translation and the
                // "SmallTitle" font exists. In that case Summer's bar is shifted right by half the
                // name width plus 10, and check1 and check2 mark ±(half width + 50). For example,
                // a 90 px name gives 100, a Summer offset of 50, check1 = -100 and check2 = 100.
                int check1 = 0; int check2 = 0;
                if (CAS.TranslationExists("Enemies", xSumm.xEnemyDescription.sNameLibraryHandle)
                    && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    int summleghti = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", xSumm.xEnemyDescription.sNameLibraryHandle)).X + 10;
                    ((xSumm as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(summleghti / 2, 0);
                    ((xSumm as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 100;
                    check1 = -summleghti / 2 - 50;
                    check2 = 50 + summleghti / 2;
                }

                // The combat colliders of each head are switched off, and none of the three is
                // instantiated over the network.
                xSumm.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xSumm.bInstantiateInNetwork = false;

                Enemy xAutum = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Autumn, new Vector2(224, 206), 1, 0);
                Behaviours.SeasonHydraAI xHydraAutu = xAutum.xBehaviour as Behaviours.SeasonHydraAI;
                xHydraAutu.InitBallzAndStuff(xAutum.xTransform.v2Pos);
                xBag.AddAffectedEntity(xAutum);
                xBag.dxenAffectedEntities[xAutum] = (RenderMaster.PlayfieldRenderPass)2;
                xHydraAutu.Underwater(40);
                ((xAutum as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(-200, 0);

                if (CAS.TranslationExists("Enemies", xAutum.xEnemyDescription.sNameLibraryHandle)
                    && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    // Autumn's bar is placed at check1 - 80. With the example above that is -100 -
                    // 80 = -180; without Summer's translation it is -80 instead of the default
                    // -200.
                    int autuleghti = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", xAutum.xEnemyDescription.sNameLibraryHandle)).X;
                    ((xAutum as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(check1 - 30 - 50, 0);
                    ((xAutum as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 100;
                }

                xAutum.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xAutum.bInstantiateInNetwork = false;

                Enemy xWinte = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Winter, new Vector2(420, 206), 1, 0);
                Behaviours.SeasonHydraAI xHydraWinte = xWinte.xBehaviour as Behaviours.SeasonHydraAI;
                xHydraWinte.InitBallzAndStuff(xWinte.xTransform.v2Pos);
                xBag.AddAffectedEntity(xWinte);
                xBag.dxenAffectedEntities[xWinte] = (RenderMaster.PlayfieldRenderPass)2;
                xHydraWinte.Underwater(80);
                ((xWinte as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(200, 0);

                if (CAS.TranslationExists("Enemies", xWinte.xEnemyDescription.sNameLibraryHandle)
                    && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    // Winter's bar is placed at check2 + 80 + its own name width + 10. With check2
                    // = 100 and a 70 px name that is 100 + 80 + 80 = 260, against the default 200.
                    int winteleghti = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", xWinte.xEnemyDescription.sNameLibraryHandle)).X + 10;
                    ((xWinte as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(check2 + 50 + 30 + winteleghti, 0);
                    ((xWinte as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 100;
                }

                xWinte.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xWinte.bInstantiateInNetwork = false;

                // Each head's base HP is multiplied by 1.15 + 0.3 × difficulty, and current HP is
                // set to match. On difficulty 2 the factor is 1.75, so 8000 becomes 14000.
                xSumm.xBaseStats.iBaseMaxHP = (int)(xSumm.xBaseStats.iBaseMaxHP * (1.15f + CAS.DifficultySetting * 0.3f));
                xSumm.xBaseStats.iHP = xSumm.xBaseStats.iBaseMaxHP;
                xAutum.xBaseStats.iBaseMaxHP = (int)(xAutum.xBaseStats.iBaseMaxHP * (1.15f + CAS.DifficultySetting * 0.3f));
                xAutum.xBaseStats.iHP = xAutum.xBaseStats.iBaseMaxHP;
                xWinte.xBaseStats.iBaseMaxHP = (int)(xWinte.xBaseStats.iBaseMaxHP * (1.15f + CAS.DifficultySetting * 0.3f));
                xWinte.xBaseStats.iHP = xWinte.xBaseStats.iBaseMaxHP;

                if (CAS.DifficultySetting > 1)
                {
                    xRogueLikeBag.iParTime += xRogueLikeBag.iParTime / 2;
                }

                // All three heads are scaled after their difficulty multipliers, so ScaleEnemy
                // works on the raised base HP.
                Bagmen.BossRefightBagman.ScaleEnemy(xSumm);
                Bagmen.BossRefightBagman.ScaleEnemy(xAutum);
                Bagmen.BossRefightBagman.ScaleEnemy(xWinte);

                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(318, 141), new Vector2(117, 288)); // in regard to the hydra offsets

                // The hydra bag gets the season bag and the three behaviours and is registered. It
                // then gets instruction 0, followed by the winter-voice and summer-stuff script
                // steps in that order.
                Bagmen.SeasonHydraBagman xMegaMan = new Bagmen.SeasonHydraBagman(xBag, xSumm.xBehaviour, xAutum.xBehaviour, xWinte.xBehaviour);
                _EntityMaster_AddBagman(xMegaMan, 1);
                xMegaMan.OnInstruction(0);
                xMegaMan.OnInstruction((int)Bagmen.SeasonHydraBagman.MegamanScript.MegaScene_WinterVoiceAppears);
                xMegaMan.OnInstruction((int)Bagmen.SeasonHydraBagman.MegamanScript.SummerStuff_HonourTheAngel);

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(177, 145), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_WaterBorders_EntranceWinter));

                // 320 - 0 and 200 - 20 pin the viewport at (320, 180).
                CAS.Camera.OverrideViewPort(new Vector2(320 - 0, 200 - 20), -1);
                DynamicEnvironment xObj;
                // The two orbs are placed at x 144 and x 492 at y 218 and given to the hydra bag
                // as its left and right orbs; the casts give null for other types.
                xObj = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MegamanOrb, new Vector2(320 - 176, 218)); xMegaMan.xLeftOrb = xObj as SeasonChangeOrb;
                xObj = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MegamanOrb, new Vector2(320 + 172, 218)); xMegaMan.xRightOrb = xObj as SeasonChangeOrb;
                xRogueLikeBag.AttachEnemy(xSumm);
                xRogueLikeBag.AttachEnemy(xAutum);
                xRogueLikeBag.AttachEnemy(xWinte);
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.WinterFae)
            {

                Bagmen.SeasonChangeBagman xBag = new Bagmen.SeasonChangeBagman();
                _EntityMaster_AddBagman(xBag);
                // The winter fight starts in the Standard pass.
                RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Standard;
                xBag.enCurrentSeason = RenderMaster.enPlayfieldPassOne;

                // The winter surface map covers the room from the origin, and txNullTex is added
                // as the surface map for render pass 1.
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/F4 - BossRoom Surfacemap_winter"), new Point(0, 0));
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(RenderMaster.txNullTex, new Point(0, 0), (RenderMaster.PlayfieldRenderPass)1);


                StaticEnvironment xsTaticEnv;
                // The darkness static is also registered above sorted objects.
                xsTaticEnv = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/F4 - BossRoom Darkness", new Vector2(0, 0), Vector2.Zero, 0); xRenderMaster.RegisterAboveSorted(xsTaticEnv.xRenderComponent);


                // Four statue statics at x 289 (y 405, 443, 552 and 590) share one texture and one
                // spring alternate for render pass 1.
                xsTaticEnv = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f4boss_statues", new Vector2(289, 405), new Vector2(9, 26), 0); xsTaticEnv.xRenderComponent.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)1] = CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f4boss_statues_spring");
                xsTaticEnv = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f4boss_statues", new Vector2(289, 443), new Vector2(9, 26), 0); xsTaticEnv.xRenderComponent.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)1] = CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f4boss_statues_spring");
                xsTaticEnv = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f4boss_statues", new Vector2(289, 552), new Vector2(9, 26), 0); xsTaticEnv.xRenderComponent.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)1] = CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f4boss_statues_spring");
                xsTaticEnv = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/Unique/f4boss_statues", new Vector2(289, 590), new Vector2(9, 26), 0); xsTaticEnv.xRenderComponent.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)1] = CAS.RegionContent.Load<Texture2D>("Bkg/Zone014_SeasonChange/Unique/f4boss_statues_spring");


                // The boss-room parallax has a base texture plus alternates for passes 1 and 4.
                ParallaxRenderComponent xParr = new ParallaxRenderComponent(base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F4 - Boss Room"), Vector2.Zero, new Vector2(1, 1));
                xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)1] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F4 - Boss RoomS");
                xParr.dentxAlternateTextures[(RenderMaster.PlayfieldRenderPass)4] = base.Content.Load<Texture2D>("Bkg/Zone014_SeasonChange/F4 - Boss RoomW");
                xRenderMaster.RegisterBackground(xParr);
                new RectangleRenderComponent(new Rectangle(59, 122, 522, 247), Color.White);
                new RectangleRenderComponent(new Rectangle(292, 348, 61, 44), Color.White);
                // The boss-room shadow map at (59, 134) goes through the same
                // unregister-and-hand-over pattern as the hydra entrance.
                StaticEnvironment xsh = _LoadObject_LoadArbitraryStatic("Bkg/Zone014_SeasonChange/F4 - BossRoom_shadowmap", new Vector2(59, 134), Vector2.Zero, 0); RenderComponent xSh = xsh.xRenderComponent;
                xRenderMaster.UnregisterRenderComponenent(xSh);
                xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xSh);




                // The viewport set here, (320, 220), is set again further down at (320, 224) after
                // the bags are in place.
                CAS.Camera.OverrideViewPort(new Vector2(320 - 0, 176 + 44), -1);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                // 150 * 60 * 2 = 18000, the same par most of the later branches use directly.
                xRogueLikeBag.iParTime = 150 * 60 * 2;
                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                Boss xBoss = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.WinterFae, new Vector2(320 + 00, 175), 1, 0) as Boss;

                // The Winter Fae's behaviour is replaced by a StaticBehaviour before the
                // elder-battle bag sees the boss. The bag gets instructions 0 and 2 before it is
                // registered.
                xBoss.xBehaviour = new Behaviours.StaticBehaviour();
                xBoss.bInstantiateInNetwork = false;

                xBoss.xRenderComponent.SwitchAnimation(4);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Winter] = xBoss;
                Bagmen.WinterElderBattleBagman xWinteBattleBag = new Bagmen.WinterElderBattleBagman(xBoss);
                xWinteBattleBag.OnInstruction(0);
                xWinteBattleBag.OnInstruction(2);
                _EntityMaster_AddBagman(xWinteBattleBag, 1);
                Bagmen.BossRefightBagman.ScaleEnemy(xBoss);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(322, 168), new Vector2(157, 265));
                CAS.Camera.OverrideViewPort(new Vector2(320 + 00, 176 + 44 + 4), -1);



                // The same fade, light and explosion slots as in the PapaSlime fight are used
                // here, but the lights and explosion sit at the boss position instead of the
                // origin.
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign02, _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.MagicBlackFade)));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign03, _EffectMaster_AddEffect(new SortedAnimated(new Vector2(323, 197), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathEffectLights)));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign04, _EffectMaster_AddEffect(new SortedAnimated(new Vector2(323, 185), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathExplosion)));

                xRogueLikeBag.AttachEnemy(xBoss);


                // The loop runs i = 0 to 13 inclusive, so fourteen small fences are placed at x
                // 281–359 in steps of 6.
                for (int i = 0; i <= 13; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(281 + i * 6, 371), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.QueenBee)
            {
                // The QueenBee fight registers the bag with 2 and sets par to 18000.
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                xLevelMaster.xZoningHelper.bDisallowZoning = true;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                // The sign gets the PathDown sign texture and the brown chat tiles; the cast gives
                // null if the object is not a Sign.
                var dyn = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MtBloomSignA, new Vector2(1679, 483)) as Sign; dyn.SetSign(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Sign2"), ChatbubbleRendercomponent.ChatTileSet.BrownSign);
                _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FlowerBush3, new Vector2(1594, 311));
                // The bush counters 054, 120, 020 and 170 are decimal 54, 120, 20 and 170, so each
                // bush starts at a different point of its counter.
                FloatingThingy infostuff; infostuff = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FlowerBush2, new Vector2(1634, 294)) as FloatingThingy; infostuff.iCounter = 054;
                infostuff = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FlowerBush1, new Vector2(1730, 370)) as FloatingThingy; infostuff.iCounter = 120;
                infostuff = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FlowerBush3, new Vector2(490, 472)) as FloatingThingy; infostuff.iCounter = 020;
                infostuff = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FlowerBush2, new Vector2(462, 509)) as FloatingThingy; infostuff.iCounter = 170;

                // The right-hand water uses the same loop length 160 and wave width 40 as the
                // other SuperDuperWaterRC setups.
                SuperDuperWaterRC xWater = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/PathDown/Mid/rightwaterwater"), new Vector2(1703, 332));
                xRenderMaster.lxBackground.Add(xWater);
                xWater.fLoopLength = 160;
                xWater.fWaveWidth = 40;
                _EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(xWater));

                // The right half of the map background is added straight to lxBackground at (1024,
                // 0).
                StaticRenderComponent xBkg = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/PathDown/Mid/Right"), new TransformComponent(new Vector2(1024, 000))); xBkg.v2Offset = Vector2.Zero; xRenderMaster.lxBackground.Add(xBkg);
                // The three shadow maps are loaded as statics, taken out of normal rendering and
                // combined into one 640×360 shadow layer, whose top-left is then moved to (256,
                // 0).
                RenderComponent xDarkWater = _LoadObject_LoadArbitraryStatic("Bkg/PathDown/Mid/shadowmap_bridge", new Vector2(919, 468), Vector2.Zero, 0).xRenderComponent;
                RenderComponent xShadowLeftBase = _LoadObject_LoadArbitraryStatic("Bkg/PathDown/Mid/shadowmap_left", new Vector2(312, 356), Vector2.Zero, 0).xRenderComponent;
                RenderComponent xShadowRightBase = _LoadObject_LoadArbitraryStatic("Bkg/PathDown/Mid/shadowmap_right", new Vector2(1157, 001), Vector2.Zero, 0).xRenderComponent;
                xRenderMaster.UnregisterRenderComponenent(xDarkWater);
                xRenderMaster.UnregisterRenderComponenent(xShadowLeftBase);
                xRenderMaster.UnregisterRenderComponenent(xShadowRightBase);
                xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(640, 360, xDarkWater, xShadowLeftBase, xShadowRightBase);
                xRenderMaster.xShadowLayerControl.ChangeTopLeft(new Vector2(256, 000));


                // The waterfall cue is positioned at (684, 404).
                xSoundSystem.PlayCue("WaterfallEnd", new Vector2(684, 404));

                // Bird chirps are played by an interval bagman with 160 and 220 as its arguments,
                // registered with 0.
                _EntityMaster_AddBagman(new Bagmen.PlayCueOnIntervals("RandomBirdchirp", 160 + 0, 220 + 0), 0);

                // Recall is called on the QueenBee AI right after the spawn, and once more just
                // after.
                Enemy boss = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.QueenBee, new Vector2(1555, 528f), 1, 0); (boss.xBehaviour as Behaviours.QueenBeeAI).Recall();
                (boss.xBehaviour as Behaviours.QueenBeeAI).Recall();
                xRogueLikeBag.AttachEnemy(boss);
                Bagmen.BossRefightBagman.ScaleEnemy(boss);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(1401, 444 - 3), new Vector2(1839, 446));

                // Written out, the widths and heights come to 125×164 for the pond, 146×154 for
                // the upper-right wall and 64×72 for the small left box.
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1056, 465, 181 - 056, 629 - 465)); // bargirl hook pond
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1883, 035, 030 - 000 + 1999 - 1883, 189 - 035)); // upper right wall
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1413, 043, 064, 115 - 043)); // left small thing

                // The fences are six vertical pieces at x 1176 (y 480–520, step 8), eight pieces
                // at y 186 (x 1935–1984, step 7) and four small pieces at y 113 (x 1438–1459).
                for (int i = 0; i < 6; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1176, 480 + 8 * i), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                }

                for (int i = 0; i < 8; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1935 + 7 * i, 186), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                }
                for (int i = 0; i < 4; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1438 + 7 * i, 113), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }



            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.BlackFerrets01_DisplayOnly)
            {
                // The ferret fight sets par 18000 and changes the final player pose. It sets only
                // the load cutscene, not bDisallowZoning.
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;

                enPlayerEndAnimationBossDefeat = Animation.AnimationIndexInstructions.Item1DisplayDefeat;


                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                /*Fences*/ xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(330, 093, 453 - 330, 130 - 093));

                //interaction props
                List<MultiDestructi> lxvase = new List<MultiDestructi>();
                // Vases that share a list also share their time-since-break state: the four front
                // groups use lxvase and the two back groups use lxtot.
                List<MultiDestructi> lxtot = new List<MultiDestructi>();

                //door
                SortedAnimated flipmap = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(387, 130), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQ_MasterDoor)); xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign09] = flipmap; flipmap.xRenderComponent.AsAnimated().SwitchAnimation(9);
                SortedAnimated skibidi = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(387, 130), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQ_MasterDoor_Left)); xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign08] = skibidi; skibidi.xRenderComponent.AsAnimated().SwitchAnimation(3);

                //8 multis
                MultiDestructi xMulit;
                // Every vase group is moved to collider layer mask 15 before being added to its
                // shared list.
                xMulit = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.VaseGroup1_CameraVases, new Vector2(265, 135)) as MultiDestructi; xMulit.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(15)); xMulit.lxSharedTimeSinceBreak = lxvase; lxvase.Add(xMulit);
                xMulit = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.VaseGroup1_CameraVases, new Vector2(510, 135)) as MultiDestructi; xMulit.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(15)); xMulit.lxSharedTimeSinceBreak = lxvase; lxvase.Add(xMulit);
                xMulit = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.VaseGroup2_CameraVases, new Vector2(347, 139)) as MultiDestructi; xMulit.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(15)); xMulit.lxSharedTimeSinceBreak = lxvase; lxvase.Add(xMulit);
                xMulit = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.VaseGroup3_CameraVases, new Vector2(429, 139)) as MultiDestructi; xMulit.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(15)); xMulit.lxSharedTimeSinceBreak = lxvase; lxvase.Add(xMulit);
                xMulit = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.VaseGroup4_CameraVases, new Vector2(297, 116)) as MultiDestructi; xMulit.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(15)); xMulit.lxSharedTimeSinceBreak = lxtot; lxtot.Add(xMulit);
                xMulit = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.VaseGroup4_CameraVases, new Vector2(478, 116)) as MultiDestructi; xMulit.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(15)); xMulit.lxSharedTimeSinceBreak = lxtot; lxtot.Add(xMulit); // right back

                // Four more static boxes are written as right - left and bottom - top, for example
                // 271 - 259 by 137 - 120, which is 12×17.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(259, 120, 271 - 259, 137 - 120))); // left vase group one
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(339, 121, 353 - 339, 138 - 121))); // right vase group one
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(422, 121, 436 - 422, 138 - 121))); // left vase group threea
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(506, 123, 514 - 506, 138 - 123))); // right vase barrel



                // The black-ferret battle bag is registered with 1 before the three fighters
                // exist. Their AIs are handed to it after all three have spawned.
                Bagmen.FestivalBlackFerretsBattleBagman xFreTedBattle = new Bagmen.FestivalBlackFerretsBattleBagman();
                _EntityMaster_AddBagman(xFreTedBattle, 1);
                // Freddy and Teddy get fresh TediBrawler_MK2 behaviours, are stored under their
                // own named-entity keys, are kept off the network and start in animation 4.
                Enemy xfreds = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Freddy, new Vector2(417, 236), 1, 0);
                xfreds.xBehaviour = new Behaviours.TediBrawler_MK2(xfreds);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fred] = xfreds;
                xfreds.bInstantiateInNetwork = false;
                xfreds.xRenderComponent.SwitchAnimation(4);
                xRogueLikeBag.AttachEnemy(xfreds);
                Enemy xtdys = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Teddy, new Vector2(357, 236), 1, 0);
                xtdys.xBehaviour = new Behaviours.TediBrawler_MK2(xtdys);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Teddy] = xtdys;
                xtdys.bInstantiateInNetwork = false;
                xtdys.xRenderComponent.SwitchAnimation(4);
                xRogueLikeBag.AttachEnemy(xtdys);
                // Vilya gets a VilyaTheSecond behaviour and is the only one of the three left
                // inactive.
                Enemy xViyla = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(387, 216), 1, 0);
                xViyla.xBehaviour = new Behaviours.VilyaTheSecond(xViyla);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Vilya] = xViyla;
                xViyla.xBehaviour.bActive = false;
                xViyla.bInstantiateInNetwork = false;
                xViyla.xRenderComponent.SwitchAnimation(4);
                xRogueLikeBag.AttachEnemy(xViyla);
                xFreTedBattle.xFreddyAI = xfreds.xBehaviour as Behaviours.TediBrawler_MK2;
                xFreTedBattle.xTeddyAI = xtdys.xBehaviour as Behaviours.TediBrawler_MK2;
                xFreTedBattle.xVilyaAI = xViyla.xBehaviour as Behaviours.VilyaTheSecond;
                // The stones and colliders are added at once, and then RogueLikeActivateBroStuff
                // is sent.
                xFreTedBattle.AddStonesAndCollidersInstantly();
                xFreTedBattle.OnInstruction((int)Bagmen.FestivalBlackFerretsBattleBagman.BlackFerretScript.RogueLikeActivateBroStuff);


                // All three fighters share an HP multiplier of 0.4 + 0.6 × players: 1.0 for one
                // player, 2.2 for three.
                float fServerMultiplier = 0.4f + 0.6f * CAS.NumberOfPlayers;
                xtdys.xBaseStats.fMaxHPMultiplier = xViyla.xBaseStats.fMaxHPMultiplier = xfreds.xBaseStats.fMaxHPMultiplier = fServerMultiplier;
                // All three are set to level 17 before ScaleEnemy, so the refight scaling starts
                // from the same level for each.
                xfreds.xBaseStats.iLevel = 17; xtdys.xBaseStats.iLevel = 17; xViyla.xBaseStats.iLevel = 17;
                Bagmen.BossRefightBagman.ScaleEnemy(xfreds);
                Bagmen.BossRefightBagman.ScaleEnemy(xtdys);
                Bagmen.BossRefightBagman.ScaleEnemy(xViyla);

                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(290, 182), new Vector2(482, 182));
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
            {
                // The flower fight registers the shared bag with 2 and its own challenge bag with
                // 0.
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                Bagmen.MtBloomFlowerChallenge xFLoro = new Bagmen.MtBloomFlowerChallenge();
                _EntityMaster_AddBagman(xFLoro, 0);

                // The home rectangle's width is written as 151 - 151 + 486 - 151 = 335, and its
                // height as 597 - 414 = 183, from (151, 414).
                Enemy xFloroBoss = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge, new Vector2(316, 515), 1, 0);
                (xFloroBoss.xBehaviour as Behaviours.PoisonFlowerAI).recHomeRectangle = new Rectangle(151, 414, 151 - 151 + 486 - 151, 597 - 414);
                xFloroBoss.xBehaviour.bActive = true;
                xFloroBoss.bInstantiateInNetwork = false;
                // The flower starts in animation 500 and is kept off the network.
                xFloroBoss.xRenderComponent.SwitchAnimation(500);
                xRogueLikeBag.AttachEnemy(xFloroBoss);
                // Each extra player adds 0.9 to the HP multiplier: one player leaves it unchanged,
                // four players add 2.7. Current HP is then set to the new max.
                xFloroBoss.xBaseStats.fMaxHPMultiplier += 0.9f * (CAS.NumberOfPlayers - 1);
                xFloroBoss.xBaseStats.iHP = xFloroBoss.xBaseStats.iMaxHP;
                Bagmen.BossRefightBagman.ScaleEnemy(xFloroBoss);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(320, 435), new Vector2(237, 544));

                xFLoro.xBossAI = xFloroBoss.xBehaviour as Behaviours.PoisonFlowerAI;
                xCamera.OverrideViewPort(new Vector2(317, 486), -1);
                // The challenge bag is forced part-way into its start-up: Activate, state 2,
                // counter 79. The boss then enters battle through the bag's AI owner.
                xFLoro.Activate(); xFLoro.iActivateState = 2; xFLoro.iActivatingCounter = 79; (xFLoro.xBossAI.xOwner as Boss).EnterBattle();

                //blockade
                xRogueLikeBag.AddBlockadeEffect(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294, 375), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingVinesGate)));
                // Five blockade stones start at (293, 630), 14 apart. Each is picked as big or
                // small at random and given a random vertical offset added to -2, and all of them
                // are registered with the shared bag as blockade effects.
                Vector2 v2LeftPos = new Vector2(293, 630);
                for (int i = 0; i < 5; i++)
                {
                    SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneSmall;
                    if (CAS.RandomInVisual.Next(2) == 0) { enEffect = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneBig; }
                    xRogueLikeBag.AddBlockadeEffect(Program.game._EffectMaster_AddEffect(new SortedAnimated(v2LeftPos + new Vector2(i * 14, -2 + CAS.RandomInVisual.Next(5)), enEffect)));
                }
                //darkness blobs
                StaticEnvironment xst = _LoadObject_LoadArbitraryStatic("Bkg/Zone015_MountBloom/Walls/FlowerChallenge_darklol", new Vector2(082, 539), new Vector2(000, 000), 1000);
                // The darkness static loaded with 1000 is registered again as a sorted component.
                xRenderMaster.RegisterSortedRenderComponent(xst.xRenderComponent);

            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss)
            {
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(309, 1770, 121, 68));

                // fscyal ends as -1000 and is passed as the last argument for the two statics
                // stored as GuestOrSign08 and GuestOrSign09. The other statics in this branch use
                // 0.
                float fscyal = 0;
                fscyal = -1000;

                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign08] =
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/vakthus", new Vector2(502, 1589), new Vector2(86, 246), fscyal);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign09] =
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/weaponrack_bot", new Vector2(509, 1606), new Vector2(13, 39), fscyal);
                // The props and fences of the present-day room are plain statics that need no
                // references, each with its own origin offset.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/bigbjolk_black", new Vector2(579, 1603), new Vector2(21, 13), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/smallbjolk_black", new Vector2(608, 1680), new Vector2(16, 20), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/botentrance_remains", new Vector2(321, 1774), new Vector2(13, 24), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/trainingfence_top", new Vector2(626, 1585), new Vector2(14, 19), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/trainingfence_botleft", new Vector2(617, 1702), new Vector2(5, 19), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/trainingfence_bot", new Vector2(628, 1746), new Vector2(16, 15), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/dummy_botleft", new Vector2(658, 1715), new Vector2(18, 35), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/dummy_botright", new Vector2(731, 1715), new Vector2(18, 35), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/dummy_midleft", new Vector2(658, 1667), new Vector2(18, 33), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/dummy_midright", new Vector2(731, 1667), new Vector2(18, 35), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/dummy_topleft", new Vector2(658, 1617), new Vector2(18, 38), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/dummy_topright", new Vector2(731, 1617), new Vector2(11, 27), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/dummy_midright_hat", new Vector2(743, 1674), new Vector2(10, 11), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Past/zenstone01", new Vector2(709, 1425), new Vector2(12, 14), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Past/zenstone01", new Vector2(476, 1010), new Vector2(12, 14), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Past/zenstone02", new Vector2(587, 1008), new Vector2(011, 11), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Past/zenstone02", new Vector2(730, 1402), new Vector2(011, 11), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/house_unclejoe", new Vector2(605, 1301), new Vector2(004, 90), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/stenmur", new Vector2(505, 1246), new Vector2(48, 74), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/stenutanblomma", new Vector2(636, 1561), new Vector2(18, 25), 0);

                {
                    // v2Move is (0, 0), so the three wall statics are placed at the coordinates
                    // written in the calls.
                    Vector2 v2Move = new Vector2(0, 0);
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Past/Walls/botwall", new Vector2(096, 1714) + v2Move, new Vector2(000, 000), 1000);
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Past/Walls/botright02", new Vector2(732, 1522) + v2Move, new Vector2(007, 187), 000);
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Past/Walls/botright01", new Vector2(770, 1609) + v2Move, new Vector2(020, 117), 000);
                }

                // Thirteen small fences at y 1771 run from x 333 to x 405 in steps of 6, over the
                // 121-wide outline collider that starts at x 309.
                for (int i = 0; i < 13; i++)
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(333 + 6 * i, 1771), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));

                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                // The guardian drops no loot, is activated and enters battle before it is attached
                // and scaled.
                Enemy xEnge = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss, new Vector2(368, 1618), 1, 0);
                xEnge.bDropsAnyLoot = false;
                xEnge.xBehaviour.bActive = true;
                (xEnge as Boss).EnterBattle();
                xRogueLikeBag.AttachEnemy(xEnge);
                // In co-op the base HP is multiplied by 0.3 + 0.7 × players; two players give 1.7.
                // With one player the factor would be 1.0, so the branch is skipped.
                if (CAS.NumberOfPlayers > 1)
                {
                    xEnge.xBaseStats.iBaseMaxHP = (int)(xEnge.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * CAS.NumberOfPlayers));
                    xEnge.xBaseStats.iHP = xEnge.xBaseStats.iBaseMaxHP;
                }
                Bagmen.BossRefightBagman.ScaleEnemy(xEnge);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(368 - 1, 1615), new Vector2(273 + 0, 1656));

            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm)
            {
                // The worm fight uses victory pose 1.
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                enPlayerEndAnimationBossDefeat = 1;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);


                // Everything in this branch is shifted down by 10000. Some coordinates add the
                // offset, and others write it out, such as 10443 or 10534.
                Vector2 v2CorrectMapOffset = new Vector2(0, 10000);
                CAS.Camera.OverrideViewPort(new Vector2(969, 575) + v2CorrectMapOffset, -1);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Walls/BotWall", new Vector2(000, 1055) + v2CorrectMapOffset, new Vector2(000, 000), 10000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Walls/LeftWall", new Vector2(000, 039) + v2CorrectMapOffset, new Vector2(000, 000), 10000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Walls/GraveyardRight", new Vector2(460, 149) + v2CorrectMapOffset, new Vector2(000, 000), 10000);

                // - water
                SuperDuperWaterRC xWater = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/Mid"), new Vector2(393, 1059) + v2CorrectMapOffset);
                // Four water-shadow layers (Mid, Mana, Embassy, TopLeft) are set up the same way:
                // added straight to lxBackground, zero offset, loop 160, wave 40, and an update
                // watcher for each.
                xRenderMaster.lxBackground.Add(xWater);
                xWater.v2Offset = Vector2.Zero;
                xWater.fLoopLength = 160;
                xWater.fWaveWidth = 40;
                _EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(xWater));
                xWater = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/Mana"), new Vector2(857, 1236) + v2CorrectMapOffset);
                xRenderMaster.lxBackground.Add(xWater);
                xWater.v2Offset = Vector2.Zero;
                xWater.fLoopLength = 160;
                xWater.fWaveWidth = 40;
                _EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(xWater));
                xWater = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/Embassy"), new Vector2(220, 696) + v2CorrectMapOffset);
                xRenderMaster.lxBackground.Add(xWater);
                xWater.v2Offset = Vector2.Zero;
                xWater.fLoopLength = 160;
                xWater.fWaveWidth = 40;
                _EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(xWater));
                xWater = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/TopLeft"), new Vector2(114, 511) + v2CorrectMapOffset);
                xRenderMaster.lxBackground.Add(xWater);
                xWater.v2Offset = Vector2.Zero;
                xWater.fLoopLength = 160;
                xWater.fWaveWidth = 40;
                _EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(xWater));

                // The four water-edge effects sit 1–5 px from their matching water-shadow
                // positions.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(115, 508) + v2CorrectMapOffset, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterEdgeMap2_Top));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(218, 693) + v2CorrectMapOffset, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterEdgeMap2_TopStairs));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(394, 1057) + v2CorrectMapOffset, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterEdgeMap2_Mid));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(856, 1231) + v2CorrectMapOffset, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterEdgeMap2_Mana));

                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/HQHouse", new Vector2(744, 475) + v2CorrectMapOffset, new Vector2(050, 249), 0);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/HQWallBot", new Vector2(743, 737) + v2CorrectMapOffset, new Vector2(14, 34), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/GateGrass", new Vector2(1091, 805) + v2CorrectMapOffset, new Vector2(2, 5), 0);
                // The second gate-grass static is mirrored horizontally; the chained call changes
                // its render component after loading.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/GateGrass", new Vector2(1135, 805) + v2CorrectMapOffset, new Vector2(2, 5), 0).xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                StaticEnvironment xSti;
                // The sand cover is unregistered and registered again below sorted, so it is drawn
                // under the sorted objects. The building keeps its normal registration with 50.
                xSti = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/Building", new Vector2(000, 000) + new Vector2(857, 10443), Vector2.Zero, 50);
                xSti = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/SandCover", new Vector2(-80, 164) + new Vector2(857, 10443), Vector2.Zero, 000); xSti.xRenderComponent.Unregister(); Program.game.xRenderMaster.RegisterBelowSorted(xSti.xRenderComponent);

                // The clearing area spans x 746–1195 and y 10504–10723. It is written as -80 + 826
                // and 10443 + 61 with size 449×219.
                Rectangle recToRemoveCrap = new Rectangle(-80 + 826, 10443 + 61, 449 - 000, 219 - 000);
                // Only whole TaiMing barrels and crates inside the area are marked. They are
                // flagged with bToBeDestroyed rather than removed, because removing them from the
                // dictionary while enumerating its Values would throw.
                foreach (var xEnv in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (xEnv.enType == DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMingWhole || xEnv.enType == DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMingWhole)
                    {
                        if (recToRemoveCrap.Contains(Utility.Vector2ToPoint(xEnv.xTransform.v2Pos)))
                        {
                            xEnv.bToBeDestroyed = true;
                        }
                    }
                }
                // v2Add repeats the 10000 vertical offset used by the debris placements that
                // follow.
                Vector2 v2Add = new Vector2(0, 10000);

                // The ambient crates and doll parts are added as non-referential dynamic
                // environment, all with 0 and 2 as their last arguments.
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateBlackA, new Vector2(820, 538) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateBlackB, new Vector2(1156, 544) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedA, new Vector2(768, 551) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedB, new Vector2(780, 541) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedC, new Vector2(806, 530) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedD, new Vector2(837, 551) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedE, new Vector2(869, 540) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedF, new Vector2(1067, 545) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateYellowB, new Vector2(784, 558) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateYellowC, new Vector2(840, 538) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateYellowD, new Vector2(1082, 557) + v2Add, 0, 2);

                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartA, new Vector2(814, 636) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartB, new Vector2(801, 649) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartC, new Vector2(787, 665) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartD, new Vector2(800, 672) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartE, new Vector2(778, 681) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(801, 691) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartG, new Vector2(825, 665) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartD, new Vector2(854, 647) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartB, new Vector2(835, 679) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(851, 669) + v2Add, 0, 2);

                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartA, new Vector2(1027, 656) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartG, new Vector2(1039, 670) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(1074, 648) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartC, new Vector2(1091, 633) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartE, new Vector2(1096, 651) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartG, new Vector2(1100, 662) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartA, new Vector2(1099, 681) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartC, new Vector2(1122, 682) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(1122, 656) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartD, new Vector2(1114, 644) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartB, new Vector2(1159, 675) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartB, new Vector2(1154, 695) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartC, new Vector2(1155, 617) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(1175, 609) + v2Add, 0, 2);
                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartA, new Vector2(1162, 599) + v2Add, 0, 2);

                Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartD, new Vector2(881, 665) + v2Add, 0, 2);



                // Each iteration places one large fence (x 934–1011, step 11, y 10534) and one
                // small fence (x 949–991, step 6, y 10735).
                for (int i = 0; i < 8; i++)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(934 + 11 * i, 10534), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(949 + 6 * i, 10735), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small)); //fenceleft
                }

                //collider
                foreach (Collider xColly in xCollisionMaster.lxStaticColliders) xColly.ibitLayers = 1;
                // The foreach just above puts every static collider registered so far on layer
                // bits 1. The four outline colliders registered after it are not affected by that
                // loop.
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(881, 10477, 178, 63));
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(918, 10725, 114, 61));
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(606, 10453, 143, 317)); // topleft left, near stairs
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(711, 10727, 493, 118));

                // The enemy ID pool is moved to 100 before the mask boss is spawned with an
                // explicit ID taken from its bag.
                Enemy.iIDPool = 100;

                Bagmen.Arcade_MaskBossBagman xBossBag = _EntityMaster_AddBagman(new Bagmen.Arcade_MaskBossBagman()) as Bagmen.Arcade_MaskBossBagman;
                // This overload takes the bag's iWormAEnemyID, the enemy type 78, a layer mask 1,
                // height 0 and no spawn effect; the result is cast to Boss.
                Boss xFrontMask = Program.game._EntityMaster_AddEnemy(xBossBag.iWormAEnemyID, (EnemyCodex.EnemyTypes)78, new Vector2(1108, 594) + new Vector2(0, 10000), Utility.CreateIntMask(1), 0f, Enemy.SpawnEffectType.None) as Boss;
                // The home rectangle (764, 10527, 414×191) is set on the behaviour, and the HP bar
                // is nudged 6 px down.
                xFrontMask.xBehaviour.recHomeRectangle = new Rectangle(764, 10527, 414, 191);
                xFrontMask.xRenderComponent.SwitchAnimation(3);
                xFrontMask.xHPRenderComponent.v2OffsetRenderPos = new Vector2(0f, 6f);
                xBossBag.xWORM1 = xFrontMask;
                xBossBag.bInWormBattle = true;
                // The mask's base HP is multiplied by 1.15 + 0.3 × difficulty, and current HP is
                // set from iMaxHP. On difficulty 0 the factor is 1.15.
                xFrontMask.xBaseStats.iBaseMaxHP = (int)(xFrontMask.xBaseStats.iBaseMaxHP * (1.15f + CAS.DifficultySetting * 0.3f));
                xFrontMask.xBaseStats.iHP = xFrontMask.xBaseStats.iMaxHP;
                Bagmen.BossRefightBagman.ScaleEnemy(xFrontMask);

                // 10670 + 18 puts the second teleport point at y 10688.
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(971, 10547), new Vector2(969 + 0, 10670 + 18));
                xFrontMask.xBehaviour.bActive = true;
                xFrontMask.EnterBattle();
                xRogueLikeBag.AttachEnemy(xFrontMask);
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.TimeTemple_MimicStage1)
            {
                // The mimic fight spans three copies of the arena stacked at y offsets 0, 5000 and
                // 10000, one per mimic stage.
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                {
                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(242, 319, 170, 40));
                    // C# integer literals with leading zeros are decimal, so 010319 is 10319 and
                    // 05323 is 5323. They are the same collider and fence row moved down by 10000
                    // and 5000.
                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(242, 010319, 170, 40));

                    // Each of the ten iterations places one small fence in each stage copy, at x
                    // 287–350 in steps of 7.
                    for (int i = 0; i < 10; i++)
                    {
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(287 + i * 7, 323), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(287 + i * 7, 05323), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(287 + i * 7, 10323), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                    }

                    //main battle enemy thingamer
                    Bagmen.TaiMing_MimicBattle xMimicBattle = _EntityMaster_AddBagman(new Bagmen.TaiMing_MimicBattle(), 1) as Bagmen.TaiMing_MimicBattle; {
                        // The sound system is set to outdoor music levels and to switch indoor
                        // volume automatically.
                        xSoundSystem.AdjustMusicForOutdoors();
                        xSoundSystem.bAutoSwitchIndoorVolume = true;
                        // The returned descriptions are discarded; these loops only ask for the
                        // item description of every item the third mimic stage can spit out.
                        foreach (ItemCodex.ItemTypes enItemlol in Behaviours.MimicStageC_AI.lenCommonSpewItems) { ItemCodex.GetItemDescription(enItemlol); }
                        foreach (ItemCodex.ItemTypes enItemlol in Behaviours.MimicStageC_AI.lenValuableSpewItems) { ItemCodex.GetItemDescription(enItemlol); }
                        foreach (ItemCodex.ItemTypes enItemlol in Behaviours.MimicStageC_AI.lenSmallSpewItems) { ItemCodex.GetItemDescription(enItemlol); }
                        // The boss mix is started only if it is not already playing. The crossfade
                        // is then reset to 0 with fade direction 0.
                        if (!xSoundSystem.AreTheseMixCuesPlaying("BossBattle01_Mix", "BossBattle01_MusicBox"))
                        {
                            Program.game.xSoundSystem.PlayMixCues("BossBattle01_Mix", "BossBattle01_MusicBox");
                            Program.game.xSoundSystem.fMixTrackCrossfade = 0f; Program.game.xSoundSystem.iMixTrackFadeDirection = 0;
                        }
                    }
                    // Stage one is stored twice, under the string key "mimic1" and as
                    // GuestOrSign01. Its counter starts at -60.
                    Enemy xMimic1 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_MimicStage1, new Vector2(320, 136), 1, 0);
                    xMimic1.xBehaviour.recHomeRectangle = new Rectangle(142, 136, 340, 156);
                    xLevelMaster.dsxNamedEntities["mimic1"] = xMimic1;
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = xMimic1;
                    xMimic1.xBehaviour.bActive = true;
                    // The stage-one and stage-two HP multiplier is 0.3 + 0.7 × players; two
                    // players give 1.7. Current HP is set to the resulting max.
                    xMimic1.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * CAS.NumberOfPlayers;
                    xMimic1.xBaseStats.iHP = xMimic1.xBaseStats.iMaxHP;
                    xMimic1.xRenderComponent.SwitchAnimation(2);
                    (xMimic1 as Boss).EnterBattle();
                    (xMimic1.xBehaviour as Behaviours.MimicStageA_AI).iCounter = -60;
                    Bagmen.BossRefightBagman.ScaleEnemy(xMimic1);
                    // Stage one and stage two both get fHPCantGoBelow = 0.1.
                    xMimic1.xBaseStats.fHPCantGoBelow = 0.1f;
                    xMimicBattle.bInBattle = true;

                    // Stage two spawns at y 5144 in the second copy. It is inactive, ignores
                    // damage, is immune to freezing and starts asleep in animation 100.
                    Enemy xMimic2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_MimicStage2, new Vector2(320, 005144), 1, 0);
                    xMimic2.xBehaviour.recHomeRectangle = new Rectangle(112 + 1, 147 + 5000, 414, 147);
                    xLevelMaster.dsxNamedEntities["mimic2"] = xMimic2;
                    xMimic2.xBehaviour.bActive = false;
                    xMimic2.xBaseStats.bDamageIneffective = true;
                    xMimic2.xBaseStats.bFreezeImmunity = true;
                    xMimic2.xRenderComponent.SwitchAnimation(100);
                    xMimic2.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * CAS.NumberOfPlayers;
                    xMimic2.xBaseStats.fHPCantGoBelow = 0.1f;
                    xMimic2.xBaseStats.iHP = xMimic2.xBaseStats.iMaxHP;
                    (xMimic2.xBehaviour as Behaviours.MimicStageB_AI).enCurrentAction = Behaviours.MimicStageB_AI.Action.Sleeping;
                    // bDefeated is cleared explicitly on stage two before it is scaled.
                    xMimic2.bDefeated = false;
                    Bagmen.BossRefightBagman.ScaleEnemy(xMimic2);

                    // The boss-name displays of all three stages are preloaded.
                    BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.TimeTemple_MimicStage1);
                    BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.TimeTemple_MimicStage2);
                    BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.TimeTemple_MimicStage3);

                    // Stage three spawns at y 10144 in the third copy and gets the same inactive,
                    // damage-ineffective, freeze-immune and sleeping setup as stage two.
                    Enemy xMimic3 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_MimicStage3, new Vector2(319, 010144), 1, 0);
                    xMimic3.xBehaviour.recHomeRectangle = new Rectangle(104, 142 + 10000, 424, 191 - 26);
                    xLevelMaster.dsxNamedEntities["mimic3"] = xMimic3;
                    xMimic3.xBehaviour.bActive = false;
                    xMimic3.xBaseStats.bDamageIneffective = true;
                    xMimic3.xBaseStats.bFreezeImmunity = true;
                    xMimic3.xRenderComponent.SwitchAnimation(100);
                    (xMimic3.xBehaviour as Behaviours.MimicStageC_AI).enCurrentAction = Behaviours.MimicStageC_AI.Action.Sleeping;
                    // Stage three's multiplier is 0 + 0.7 × players, so one player gets 0.7.
                    xMimic3.xBaseStats.fMaxHPMultiplier = 0f + 0.7f * CAS.NumberOfPlayers;
                    Bagmen.BossRefightBagman.ScaleEnemy(xMimic3);

                    // Only stage three is attached to the refight bag, and both teleport points
                    // are in the third copy at y 10187.
                    xRogueLikeBag.AttachEnemy(xMimic3);
                    xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(192, 142 + 45 + 10000), new Vector2(431 - 000 + 0, 142 + 45 + 10000));
                    // The 126×255 box at (257, 9898) is marked as a static outline collider,
                    // registered, and kept by the mimic bag as its last-stage collider.
                    BoxCollider xOutside = new BoxCollider(257, 9898, 383 - 257, 10153 - 9898); xOutside.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider); xCollisionMaster.RegisterStaticCollider(xOutside);
                    xMimicBattle.colLastStageCollider = xOutside;
                }

                // PreLoadMany receives a list of dynamic environment types that includes
                // default(ObjectTypes), the enum's zero value.
                DynamicEnvironmentCodex.PreLoadMany
                    (
                    DynamicEnvironmentCodex.ObjectTypes.BombA,
                    DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrison, DynamicEnvironmentCodex.ObjectTypes.DebuffSporeBall,
                    default(DynamicEnvironmentCodex.ObjectTypes),
                    DynamicEnvironmentCodex.ObjectTypes.Barrel, DynamicEnvironmentCodex.ObjectTypes.Crate,
                    DynamicEnvironmentCodex.ObjectTypes.HealthCrystal, DynamicEnvironmentCodex.ObjectTypes.CyberJar,
                    DynamicEnvironmentCodex.ObjectTypes.PumpkinA, DynamicEnvironmentCodex.ObjectTypes.PumpkinB, DynamicEnvironmentCodex.ObjectTypes.PumpkinC, DynamicEnvironmentCodex.ObjectTypes.PumpkinD, DynamicEnvironmentCodex.ObjectTypes.PumpkinE,
                    DynamicEnvironmentCodex.ObjectTypes.Bush_Winter,
                    DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMingWhole, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMingWhole
                    );
                // Three spell types and one animated effect are preloaded the same way.
                SpellCodex.PreLoadMany(SpellCodex.SpellTypes._EnemySkill_Mimic_Coin_Regular, SpellCodex.SpellTypes._EnemySkill_Mimic_FireSpit, SpellCodex.SpellTypes._EnemySkill_GundamRocket);
                SortedAnimated.PreLoadMany(SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore_Red);



                // The enemy instances are requested and discarded for the PillarMountains region.
                // The last one is PapaSlime on difficulty 1 or below, and RedPapaSlime above.
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.Boar, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.GreenSlime, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.RedSlime, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.BlueSlime, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.Guardian, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.LivingPuzzleBlock, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.TimeTemple_Echo, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.TimeTemple_Worm, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.TimeTemple_Moss, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.Pumpkin, Level.WorldRegion.PillarMountains);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.PyroPumpkin, Level.WorldRegion.PillarMountains);
                if (CAS.DifficultySetting <= 1) { EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.PapaSlime, Level.WorldRegion.PillarMountains); }
                else { EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.RedPapaSlime, Level.WorldRegion.PillarMountains); }
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.MarinoV2)
            {
                // MarinoV2 uses (77, 808) as its offset for the boss and clones. Colliders and
                // scenery in this branch use written-out coordinates instead.
                Vector2 v2CorrectMapOffset = new Vector2(077, 808);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                //colliders
                BoxCollider xHmm;
                // Each collider is registered first and given the StaticOutlineCollider special
                // layer afterwards.
                xHmm = new BoxCollider(370, 921, 90, 23); Program.game.xCollisionMaster.RegisterStaticCollider(xHmm); xHmm.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                xHmm = new BoxCollider(350, 1105, 97, 44); Program.game.xCollisionMaster.RegisterStaticCollider(xHmm); xHmm.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                xHmm = new BoxCollider(575, 938, 115, 182); Program.game.xCollisionMaster.RegisterStaticCollider(xHmm); xHmm.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                // Integer division groups i into fours: i / 4 * 7 gives x offsets 0, 7, 14, 21 and
                // 28. Each of the five fence spots per row therefore gets four overlapping pieces;
                // for example, i = 5 gives 397 + 7 = 404.
                for (int i = 0; i < 20; i++)
                {
                    Vector2 v2Pos = new Vector2(397 + i / 4 * 7, 940);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                    v2Pos = new Vector2(383 + i / 4 * 7, 1107);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }

                _LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/tent", new Vector2(621, 943), new Vector2(34, 30), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/map4_leftfence", new Vector2(339, 582), new Vector2(8, 16), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/map4_rightfence", new Vector2(458, 582), new Vector2(9, 16), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/map4_botfence", new Vector2(357, 940), new Vector2(12, 15), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/Cliffsides/map4_MarinoLeft", new Vector2(186, 889), new Vector2(000, 000), 1000);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/Cliffsides/map4_BotOverlay", new Vector2(177, 1225), new Vector2(000, 000), 300);

                //superwater
                SuperDuperWaterRC xWater;
                // The water shadow goes into lxBackground with an update watcher. Its surface
                // animation is added as a chameleon effect built from an Animation with the frame
                // arguments 6, 10, 66, 32, 0, 0 and 10.
                xWater = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Water/Map04/ShadowBot"), new Vector2(494, 907)); xWater.v2Offset = new Vector2(0, 0); xRenderMaster.lxBackground.Add(xWater);
                xWater.fLoopLength = 160;
                xWater.fWaveWidth = 40;
                _EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(xWater));
                Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(494, 907), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Water/Map04/Bot"), Vector2.Zero, 6, 10, 066, 032, 000, 000, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault)));

                //marino footprints
                List<Vector2> lxStep = new List<Vector2>(){ new Vector2(186, 644), new Vector2(753, 331) };
                List<Vector2> lxStepChecker = new List<Vector2>() { new Vector2(932, 196) };
                List<Vector2> lxRockPos = new List<Vector2>() { new Vector2(781, 346), new Vector2(506, 918), };
                List<Vector2> lxPlantPos = new List<Vector2>() { new Vector2(233, 704), new Vector2(266, 724), };
                // Pass i picks one list (0 steps, 1 step checker, 2 rocks, 3 plants). The effect
                // type is 3341 + i, so each list gets its own consecutive effect type, all on the
                // Sorted sub-layer.
                for (int i = 0; i < 4; i++)
                {
                    List<Vector2> lxUseCount = lxStep;
                    if (i == 1) { lxUseCount = lxStepChecker; }
                    else if (i == 2) { lxUseCount = lxRockPos; }
                    else if (i == 3) { lxUseCount = lxPlantPos; }

                    foreach (Vector2 lol in lxUseCount)
                    {
                        SortedAnimated.SortedAnimatedEffects enEffect = (SortedAnimated.SortedAnimatedEffects)(3341 + i);
                        SortedAnimated _efek = Program.game._EffectMaster_AddEffect(new SortedAnimated(lol, enEffect, RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                    }
                }


                // The home rectangle is (220, 944, 355×161), and the boss is stored as Main_Rival
                // and kept off the network.
                Enemy ENEMIE = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoV2, new Vector2(320, 167) + v2CorrectMapOffset, 1, 0);
                ENEMIE.xBehaviour.recHomeRectangle = new Rectangle(220 + 000, 944, 355 - 000, 105 + 056 - 000);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] = ENEMIE;
                ENEMIE.bInstantiateInNetwork = false;


                // The enemy ID pool is set to 101 before the shadow-clone instance and clone
                // effects are preloaded.
                Enemy.iIDPool = 101;
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.MarinoShadowClone, Level.WorldRegion.NotLoaded);
                SortedAnimated.PreLoadMany(SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv3, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1);
                // The boss's base HP is multiplied by 0.8 + 0.3 × difficulty; on difficulty 2 that
                // is 1.4.
                ENEMIE.xBaseStats.iBaseMaxHP = (int)(ENEMIE.xBaseStats.iBaseMaxHP * (0.8f + CAS.DifficultySetting * 0.3f));
                ENEMIE.xBaseStats.iHP = ENEMIE.xBaseStats.iBaseMaxHP;

                ENEMIE.xBehaviour.bActive = true;
                (ENEMIE as Boss).EnterBattle();
                xRogueLikeBag.AttachEnemy(ENEMIE);

                // Four shadow clones are placed around the boss at offsets (-17, -11), (17, -11),
                // (34, -22) and (-34, -22). Each is added to the boss AI's living-clone list,
                // activated, given 0.6 as its HP multiplier and scaled.
                Enemy ENEMIE2 = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(320, 167) + new Vector2(-17, -11) + v2CorrectMapOffset, 1, 0);
                (ENEMIE.xBehaviour as Behaviours.MarinoOneAI).lxLivingShadowClones.Add(ENEMIE2);
                ENEMIE2.xBehaviour.bActive = true;
                ENEMIE2.xBaseStats.fMaxHPMultiplier = 0.6f;
                ENEMIE2.xBaseStats.iHP = ENEMIE2.xBaseStats.iMaxHP;
                Bagmen.BossRefightBagman.ScaleEnemy(ENEMIE2);

                ENEMIE2 = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(320, 167) + new Vector2(17, -11) + v2CorrectMapOffset, 1, 0);
                (ENEMIE.xBehaviour as Behaviours.MarinoOneAI).lxLivingShadowClones.Add(ENEMIE2);
                ENEMIE2.xBehaviour.bActive = true;
                ENEMIE2.xBaseStats.fMaxHPMultiplier = 0.6f;
                ENEMIE2.xBaseStats.iHP = ENEMIE2.xBaseStats.iMaxHP;
                Bagmen.BossRefightBagman.ScaleEnemy(ENEMIE2);

                ENEMIE2 = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(320, 167) + new Vector2(17, -11) * 2 + v2CorrectMapOffset, 1, 0);
                (ENEMIE.xBehaviour as Behaviours.MarinoOneAI).lxLivingShadowClones.Add(ENEMIE2);
                ENEMIE2.xBehaviour.bActive = true;
                ENEMIE2.xBaseStats.fMaxHPMultiplier = 0.6f;
                ENEMIE2.xBaseStats.iHP = ENEMIE2.xBaseStats.iMaxHP;
                Bagmen.BossRefightBagman.ScaleEnemy(ENEMIE2);

                ENEMIE2 = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(320, 167) + new Vector2(-17, -11) * 2 + v2CorrectMapOffset, 1, 0);
                (ENEMIE.xBehaviour as Behaviours.MarinoOneAI).lxLivingShadowClones.Add(ENEMIE2);
                ENEMIE2.xBehaviour.bActive = true;
                ENEMIE2.xBaseStats.fMaxHPMultiplier = 0.6f;
                ENEMIE2.xBaseStats.iHP = ENEMIE2.xBaseStats.iMaxHP;
                Bagmen.BossRefightBagman.ScaleEnemy(ENEMIE2);

                // The boss's co-op multiplier is applied after the clones. ScaleEnemy for the boss
                // comes last, so it sees the final base HP.
                if (CAS.NumberOfPlayers > 1)
                {
                    ENEMIE.xBaseStats.iBaseMaxHP = (int)(ENEMIE.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * CAS.NumberOfPlayers));
                    ENEMIE.xBaseStats.iHP = ENEMIE.xBaseStats.iBaseMaxHP;
                }
                Bagmen.BossRefightBagman.ScaleEnemy(ENEMIE);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(317, 1020), new Vector2(512, 1020));

            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
            {
                // 548 + 174 shifts the Solgem boss down by 722, so it spawns at (320, 889).
                Vector2 v2CorrectMapOffset = new Vector2(0, 548 + 174);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                //building
                {
                    // Nine small fences at x 295–343 in steps of 6 sit on the 118×49 collider at
                    // (264, 1026).
                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(223, 778, 212, 80));
                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(264, 1026, 382 - 264, 1075 - 1026));
                    for (int i = 0; i < 9; i++)
                    {
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(295 + 6 * i, 1028), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                    }
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/Ruin/dragonarch_paj", new Vector2(250, 855), new Vector2(016, 139), 0);
                    _LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/Ruin/Boulder/Boulder", new Vector2(317, 851), new Vector2(80, 152), 0);
                }

                //enemy
                Enemy xSklem = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Desert_SolemBossSolgem, new Vector2(320, 167) + v2CorrectMapOffset, 1, 0);

                // The HP multiplier is 0.8 × players + 0.2: one player gets 1.0, three get 2.6.
                xSklem.xBaseStats.fMaxHPMultiplier = 0.8f * CAS.NumberOfPlayers + 0.2f;
                xSklem.xBaseStats.iHP = xSklem.xBaseStats.iMaxHP;
                xSklem.bDropsAnyLoot = false;
                xSklem.xBehaviour.bActive = true;
                (xSklem as Boss).EnterBattle();
                xRogueLikeBag.AttachEnemy(xSklem);
                Bagmen.BossRefightBagman.ScaleEnemy(xSklem);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(000 + 183, 172 + 724), new Vector2(454, 155 + 722));
                // The home rectangle is (111, 859, 415×164), set after ScaleEnemy and the teleport
                // points. The falling-rocks area is (171, 898, 299×86).
                xSklem.xBehaviour.recHomeRectangle = new Rectangle(0 + 111, 159 + 700, 415 - 000, 323 - 159);
                (xSklem.xBehaviour as Behaviours.SolemAI).recFallingRocksRec = new Rectangle(171, 898, 299 - 000, 984 - 898);

                //colliders, the dumb one is unreachable but needed to not give an unclosed loop
                List<Collider> lxBros = new List<Collider>();
                // For example, (084 - 000, 1055 - 028, 582 - 084, 1107 - 1055) is the box at (84,
                // 1027) with size 498×52.
                lxBros.Add(new BoxCollider(531, 838, 618 - 531, 1049 - 838));
                lxBros.Add(new BoxCollider(510, 1013, 550 - 510, 1039 - 1013));
                lxBros.Add(new BoxCollider(084 - 000, 1055 - 028, 582 - 084, 1107 - 1055));
                lxBros.Add(new BoxCollider(077, 1013, 128 - 077, 1037 - 1013));
                lxBros.Add(new BoxCollider(070, 813, 107 - 070, 1037 - 813));

                // All five boxes go to layer mask 15 before registration.
                foreach (Collider xC in lxBros) { xC.ibitLayers = Utility.CreateIntMask(15); xCollisionMaster.RegisterStaticCollider(xC); }
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.BossTroll)
            {
                // The troll fight is shifted 22000 to the right, and 22_000 uses the C# digit
                // separator.
                Vector2 v2CorrectMapOffset = new Vector2(22_000, 0);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                enPlayerEndAnimationBossDefeat = Animation.AnimationIndexInstructions.TheTrollDiedInBossFight;

                Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone005_City/Husis/alchemist_botblock", new Vector2(22_000 + 288, 00000 + 274), new Vector2(05, 14), 0);


                BoxCollider xstonewall;
                // 022_435 and 000_196 are 22435 and 196. The width 435 - 435 + 483 - 435 comes to
                // 48, and the height to 37.
                xstonewall = new BoxCollider(022_435, 000_196, 435 - 435 + 483 - 435, 233 - 196); Program.game.xCollisionMaster.RegisterStaticCollider_Outline(xstonewall); // the stone wall block before the trap
                Vector2 v2CorrectMapOffset2 = new Vector2(22_000, 0);
                List<Vector2> lxSpearpositions64 = new List<Vector2>()
                {
                    new Vector2(436, 210), new Vector2( 435, 214), new Vector2(435, 218), new Vector2(435, 222), new Vector2( 436, 225),  //left up
                };
                // Five spear fences follow the listed points, all moved by the same 22000 offset.
                for (int i = 0; i < 5; i++)
                {
                    Vector2 v2Pos = lxSpearpositions64[i] + v2CorrectMapOffset2;
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                }

                //enemy
                Enemy xSklem = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BossTroll, new Vector2(244f, 197f) + v2CorrectMapOffset, 1, 0);

                // The home rectangle starts at x 22222 with size 119×110. The allowed-death area
                // starts at x 22219 with size 180×56.
                xSklem.xBehaviour.recHomeRectangle = new Rectangle(22_222, 149, 341 - 222, 259 - 149);
                (xSklem.xBehaviour as Behaviours.TrollBossAI).recAllowedDeath = new Rectangle(22_219, 158, 399 - 219, 214 - 158);
                xSklem.bDropsAnyLoot = false;
                xSklem.xBehaviour.bActive = true;
                (xSklem as Boss).EnterBattle();
                xRogueLikeBag.AttachEnemy(xSklem);
                Bagmen.BossRefightBagman.ScaleEnemy(xSklem);
                xRogueLikeBag.SetTeleportSpawnLocations(v2CorrectMapOffset + new Vector2(232, 149), v2CorrectMapOffset + new Vector2(408, 171));
                // A chicken is spawned far outside the arena at (30000, 30000) and kept as the
                // troll AI's replacement chicken, with its name hidden on hit.
                Enemy xChikn = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(30000, 30000), 1, 0);
                (xSklem.xBehaviour as Behaviours.TrollBossAI).xReplacementChicken = xChikn;
                xChikn.bDisplayNameOnHit = false;

                if (CAS.NumberOfPlayers > 1)
                {
                    xSklem.xBaseStats.iBaseMaxHP = (int)(xSklem.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * CAS.NumberOfPlayers));
                    xSklem.xBaseStats.iHP = xSklem.xBaseStats.iBaseMaxHP;
                }
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.GhostShip_CaptainBones)
            {
                // Every player is put into twilight mode before the Captain Bones arena is built.
                foreach (var lol in dixPlayers.Values) EnterTwilightMode(lol);

                enPlayerEndAnimationBossDefeat = 1;
                Vector2 v2CorrectMapOffset = new Vector2(0, 0);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;

                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                BoxCollider xo;
                // The five outline boxes are written as right - left by bottom - top. For example,
                // (050, 266, 172 - 050, 337 - 266) is 122×71.
                xo = new BoxCollider(050, 266, 172 - 050, 337 - 266); xCollisionMaster.RegisterStaticCollider_Outline(xo);
                xo = new BoxCollider(050, 446, 172 - 050, 517 - 446); xCollisionMaster.RegisterStaticCollider_Outline(xo);
                xo = new BoxCollider(468, 446, 590 - 468, 517 - 446); xCollisionMaster.RegisterStaticCollider_Outline(xo);
                xo = new BoxCollider(470, 256, 574 - 470, 382 - 256); xCollisionMaster.RegisterStaticCollider_Outline(xo);
                xo = new BoxCollider(213, 118, 461 - 213, 209 - 118); xCollisionMaster.RegisterStaticCollider_Outline(xo);

                // Each iteration places four small fences, one in each of the columns at x 166 and
                // x 471, at y 300–330 and y 471–501.
                for (int i = 0; i < 7; i++)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(471, 300 + 5 * i), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(166, 300 + 5 * i), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(166, 471 + 5 * i), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(471, 471 + 5 * i), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }

                // The gate is drawn with virtual height -200 and its collider is switched off, so
                // it does not block movement.
                Gate xGate = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GhostShipCaptainGate, new Vector2(320, 209)) as Gate; xGate.xRenderComponent.fVirtualHeight = -200; xGate.DeActivateCollider();

                // The home rectangle is set once before the AI runs OnUpdate once. It is then
                // replaced by (169, 209, 303×152) before scaling.
                Enemy xSklem = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_CaptainBones, new Vector2(367, 296) + v2CorrectMapOffset, 1, 0);
                xSklem.xBehaviour.recHomeRectangle = new Rectangle(190, 135, 451 - 190, 284 - 135);
                (xSklem.xBehaviour as Behaviours.CaptainBonesAI).AddSwordCollider(1);
                xEntityMaster.xTwilightControl.lxAffectedThings.Add(xSklem);
                xSklem.xBehaviour.OnUpdate();
                xSklem.bDropsAnyLoot = false;
                xSklem.xBehaviour.recHomeRectangle = new Rectangle(169, 209, 472 - 169, 361 - 209);
                Bagmen.BossRefightBagman.ScaleEnemy(xSklem);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(209, 341), new Vector2(437, 341));
                // The bag holds the captain as a Boss. The two anti-colliders get the same 346×53
                // box, are made flat and are registered as static colliders.
                Bagmen.GhostShip_F1_BossBagman xBagi = _EntityMaster_AddBagman(new Bagmen.GhostShip_F1_BossBagman(), 1) as Bagmen.GhostShip_F1_BossBagman; xBagi.xCaptainBones = xSklem as Boss;
                (xSklem.xBehaviour as Behaviours.CaptainBonesAI).colLeftAntiCol = new BoxCollider(149, 362, 495 - 149, 415 - 362); (xSklem.xBehaviour as Behaviours.CaptainBonesAI).colRightAntiCol = new BoxCollider(149, 362, 495 - 149, 415 - 362);
                (xSklem.xBehaviour as Behaviours.CaptainBonesAI).colLeftAntiCol.bIsFlatCollider = true; (xSklem.xBehaviour as Behaviours.CaptainBonesAI).colRightAntiCol.bIsFlatCollider = true;
                xCollisionMaster.RegisterStaticCollider(((xSklem.xBehaviour as Behaviours.CaptainBonesAI).colLeftAntiCol)); xCollisionMaster.RegisterStaticCollider((xSklem.xBehaviour as Behaviours.CaptainBonesAI).colRightAntiCol);
                (xSklem.xBehaviour as Behaviours.CaptainBonesAI).bStandWithSheet = false;
                // The captain is activated and enters battle only after its sheet flag is cleared
                // and its colliders are registered.
                xSklem.xBehaviour.bActive = true; (xSklem as Boss).EnterBattle();
                xRogueLikeBag.AttachEnemy(xSklem);
                if (CAS.NumberOfPlayers > 1)
                {
                    xSklem.xBaseStats.iBaseMaxHP = (int)(xSklem.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * CAS.NumberOfPlayers));
                    xSklem.xBaseStats.iHP = xSklem.xBaseStats.iBaseMaxHP;
                }

                //twilight castle
                StaticRenderComponent xCom = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/Floor01_Room02BossRoomDarkness", new Vector2(000, 000), new Vector2(000, 000), 000).xRenderComponent;
                // The darkness static is registered below sorted. Its texture is moved into
                // txTwilightRender, and txNullTex_ForceRender takes its place as the normal
                // texture.
                xCom.Unregister(); xRenderMaster.RegisterBelowSorted(xCom);
                xCom.txTwilightRender = xCom.txTexture; xCom.txTexture = RenderMaster.txNullTex_ForceRender;
                // Two chameleon effects share one water animation. The first keeps its texture and
                // gets txNullTex as its twilight texture. The second moves its texture into the
                // twilight slot, takes txNullTex_ForceRender as the normal texture and is tinted
                // gray.
                SortedAnimated xa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(177, 355), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Water/Floor1/Bossroom"), Vector2.Zero, 006, 010, 288, 013, 000, 000, 2, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault)));
                xa.xRenderComponent.Unregister(); xa.xRenderComponent.AsAnimated().dixAnimations[0].txTwilightTexture = RenderMaster.txNullTex; xRenderMaster.RegisterBelowSorted(xa.xRenderComponent);
                xa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(177, 355), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Water/Floor1/Bossroom"), Vector2.Zero, 006, 010, 288, 013, 000, 000, 2, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault)));
                xa.xRenderComponent.Unregister(); xa.xRenderComponent.AsAnimated().dixAnimations[0].txTwilightTexture = xa.xRenderComponent.AsAnimated().dixAnimations[0].txTexture; xa.xRenderComponent.AsAnimated().dixAnimations[0].txTexture = RenderMaster.txNullTex_ForceRender; xa.xRenderComponent.cColor = Color.Gray; xRenderMaster.RegisterBelowSorted(xa.xRenderComponent);
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(447, 438), SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_Snake01));
                // The boss-room floor mask serves both as a surface map and, after unregistering
                // its static, as the shadow layer.
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Floormasks/Floor01_Room02BossRoom"), new Point(128, 209));
                RenderComponent xRenderSurface = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/Floormasks/Floor01_Room02BossRoom", new Vector2(128, 209), Vector2.Zero, 0).xRenderComponent;
                xRenderMaster.UnregisterRenderComponenent(xRenderSurface);
                xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xRenderSurface);

                // Two spider animations are given the same texture swap into the twilight slot;
                // the second is flipped vertically and placed at (283, 169).
                Animation xl1 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/TwilightEffects/Vertical Slice/Spider"), new Vector2(13, 12), 4, 7, 26, 23, 0, 0, 100, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xl1.txTwilightTexture = xl1.txTexture; xl1.txTexture = RenderMaster.txNullTex_ForceRender;
                SortedAnimated xMyDessossyjl = SortedAnimated.CreateChameleon(new Vector2(431, 177), xl1);
                _EffectMaster_AddEffect(xMyDessossyjl);
                xl1 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/TwilightEffects/Vertical Slice/Spider"), new Vector2(13, 12), 4, 7, 26, 23, 0, 0, 100, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying) { enSpriteEffect = SpriteEffects.FlipVertically };
                xl1.txTwilightTexture = xl1.txTexture; xl1.txTexture = RenderMaster.txNullTex_ForceRender;
                xMyDessossyjl = SortedAnimated.CreateChameleon(new Vector2(283, 169), xl1);
                _EffectMaster_AddEffect(xMyDessossyjl);


                // The door skull static gets the same swap: its texture moves to txTwilightRender
                // and txNullTex_ForceRender takes its place.
                StaticEnvironment xenv = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/PropsF1/BossRoom_DoorSkull", new Vector2(309, 160), new Vector2(0, 0), 0);
                xenv.xRenderComponent.txTwilightRender = xenv.xRenderComponent.txTexture; xenv.xRenderComponent.txTexture = RenderMaster.txNullTex_ForceRender;
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.GhostShip_EvilEye)
            {
                // The true-darkness colour is set with alpha 0, so cDark = colour × 0, which makes
                // every component of the resulting colour zero.
                xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor = new Color(7, 18, 53); xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha = 0; xLevelMaster.xCurrentLevel.cDark = xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor * xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha;
                Vector2 v2CorrectMapOffset = new Vector2(0, 0);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;

                // The fences match the two outline colliders: nine small pieces at y 310 over the
                // bottom box, and six at x 111 along the left box.
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(225, 306, 375 - 225, 353 - 306));
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(014, 112, 115 - 014, 308 - 112)); // left

                for (int i = 0; i < 9; i++)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(273 + i * 6, 310), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }
                for (int i = 0; i < 6; i++)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(111, 200 + i * 6), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                }
                // The eye bag and the eye's AI point at each other: the bag holds the boss, and
                // the AI holds the bag. Both links are set before the bag is registered.
                Bagmen.Ghostship_F3_EyeBossBagman xEyeBagma = new Bagmen.Ghostship_F3_EyeBossBagman();
                Enemy Fugin = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_EvilEye, new Vector2(123 + 176, 223 - 72), 1, 0);
                xEyeBagma.xEyeBoss = Fugin as Boss;
                Fugin.xBehaviour.recHomeRectangle = new Rectangle(112 + 2, 165, 479 - 113, 304 - 165);
                (Fugin.xBehaviour as Behaviours.EvilEyeAI).xBagman = xEyeBagma;
                Fugin.bInstantiateInNetwork = false;
                _EntityMaster_AddBagman(xEyeBagma, 1);
                Bagmen.BossRefightBagman.ScaleEnemy(Fugin);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(176, 184), new Vector2(423, 184));

                xRogueLikeBag.AttachEnemy(Fugin);
                // In co-op the eye's base HP is multiplied by 0.3 + 0.7 × players after ScaleEnemy
                // has already run.
                if (CAS.NumberOfPlayers > 1)
                {
                    Fugin.xBaseStats.iBaseMaxHP = (int)(Fugin.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * CAS.NumberOfPlayers));
                    Fugin.xBaseStats.iHP = Fugin.xBaseStats.iBaseMaxHP;
                }
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.GhostShip_Dalbedex)
            {
                Vector2 v2CorrectMapOffset = new Vector2(0, 0);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                xRogueLikeBag.iParTime = 18000;
                // The Dalbedex fight uses victory pose 1 and adds a rain watcher and a rain
                // overlay effect.
                enPlayerEndAnimationBossDefeat = 1;
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                _EntityMaster_AddWatcher(new Watchers.RainEffectInDalbedexBattleWatcher());
                _EffectMaster_AddEffect(new Effect_RainOverlay());
                // The camera bounds are limited to 1600×500 from the origin.
                CAS.Camera.OverrideBounds(new Rectangle(0, 0, 1_600, 500));
                _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/BrokenMastBot", new Vector2(1111, 374), new Vector2(24, 92), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/BrokenMastTop", new Vector2(1033, 196), new Vector2(10, 35), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/skrotA", new Vector2(1197, 288), new Vector2(6, 18), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/skrotB", new Vector2(1214, 304), new Vector2(5, 16), 0);
                // broy is only a path prefix for the railing static.
                string broy = "Bkg/ZoneX_RogueLike/GhostShip/";
                _LoadObject_LoadArbitraryStatic(broy + "Stuff/DalbedexRailingBot", new Vector2(335, 374), new Vector2(000, 000), 200);
                CAS.Camera.OverrideViewPort(new Vector2(910, 237), -1);
                // The deck surface map also becomes the shadow layer through the
                // unregister-and-hand-over pattern.
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/DalbedexBattle/surfacemap"), new Point(335, 183));
                RenderComponent xRenderSurface = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/surfacemap", new Vector2(335, 183), Vector2.Zero, 0).xRenderComponent;
                xRenderMaster.UnregisterRenderComponenent(xRenderSurface);
                xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xRenderSurface);

                // fake reflections
                if (Program.game.xRenderMaster.xReflections == null)
                {
                    Program.game.xRenderMaster.xReflections = new RenderMaster.ReflectionControl();
                }
                // The reflection control is created only if none exists, and then made blurry. The
                // white 869×191 rectangle is marked as registered by hand and added as a
                // reflective surface.
                xRenderMaster.xReflections.bBlurry = true;
                RectangleRenderComponent xRef1 = new RectangleRenderComponent(new Rectangle(324, 183, 869, 374 - 183), Color.White); xRef1.bRegistered = true;
                Program.game.xRenderMaster.xReflections.lxReflexiveSurfaces.Add(xRef1);

                //fixed mast blockade
                StaticEnvironment xBlokcade = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/LeftMastMid_Blockade", new Vector2(631, 358), new Vector2(5, 181), 0);
                // After loading, the blockade's position is set again to (631, 358) and its render
                // offset is zeroed. An 87×260 outline collider at (576, 155) follows.
                xBlokcade.xRenderComponent.fVirtualHeight = -200;
                xBlokcade.xTransform.v2Pos = new Vector2(631, 358);
                xBlokcade.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(576, 155, 087, 260));

                // The home rectangle is (659, 179, 526×203). Hit effects are subtle, and the boss
                // is kept off the network and stored as Main_Polarn.
                Enemy xLuka = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Dalbedex, new Vector2(982, 280), 1, 0);
                xLuka.xBehaviour.recHomeRectangle = new Rectangle(659, 177 + 2, 526, 203);
                xLuka.bSubtleHitEffects = true;
                xLuka.bInstantiateInNetwork = false;
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] = xLuka;
                (xLuka as Boss).EnterBattle();
                Bagmen.Ghostship_F4_OutOnDeckBagman_RogueLike xLuksBag = _EntityMaster_AddBagman(new Bagmen.Ghostship_F4_OutOnDeckBagman_RogueLike(), 1) as Bagmen.Ghostship_F4_OutOnDeckBagman_RogueLike;
                xLuksBag.xDalbedex = xLuka;
                // Only the server passes the worst client frame delay to Dalbedex's AI.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) { (xLuka.xBehaviour as Behaviours.DalbedexBattleAI).SetWorstClientDelay(CAS.FrameDelayOfWorstClient); }
                // Unlike the toy machine, Dalbedex does not update during cutscenes.
                xLuka.bUpdateInCutscene = false;
                xLuka.xBehaviour.bActive = true;
                xRogueLikeBag.AttachEnemy(xLuka);
                Bagmen.BossRefightBagman.ScaleEnemy(xLuka);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(704 + 25, 276), new Vector2(1127, 276));



                if (CAS.NumberOfPlayers > 1)
                {
                    xLuka.xBaseStats.iBaseMaxHP = (int)(xLuka.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * CAS.NumberOfPlayers));
                    xLuka.xBaseStats.iHP = xLuka.xBaseStats.iBaseMaxHP;
                }
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.LivingPuzzleBlock)
            {
                // The puzzle-block fight sets neither the cutscene nor the zoning flag.
                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                BoxCollider xHmm;
                // Two flat colliders are stacked at the pit: one on ibitLayers 2, one on
                // CreateIntMask(3).
                xHmm = new BoxCollider(326, 165, 31, 26) { ibitLayers = 2, bIsFlatCollider = true }; xCollisionMaster.RegisterStaticCollider(xHmm);
                xHmm = new BoxCollider(332, 171, 20, 15) { ibitLayers = Utility.CreateIntMask(3), bIsFlatCollider = true }; xCollisionMaster.RegisterStaticCollider(xHmm);
                // Every player's collider layer is changed to mask (1, 2), and the block's to mask
                // (1, 3).
                foreach (PlayerView xPlayer in dixPlayers.Values) { xPlayer.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1, 2)); }
                Enemy xFlatboyBlockbro = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.LivingPuzzleBlock, new Vector2(267, 177), 1, 0);
                xFlatboyBlockbro.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1, 3)); // the normal collider and the specific private other level 2 one
                (xFlatboyBlockbro.xBehaviour as Behaviours.LivingPuzzleBlockAI).ibitColliderLayerChangeAtDeath = 1;
                (xFlatboyBlockbro.xBehaviour as Behaviours.LivingPuzzleBlockAI).v2FallDownAt = new Vector2(341, 178);
                // The block-room bag is registered with 0, after the block's AI is given its
                // layer-at-death of 1 and its fall point of (341, 178).
                _EntityMaster_AddBagman(new Bagmen.WinterlandBlockRoomBagman(), 0);

                xRogueLikeBag.AttachEnemy(xFlatboyBlockbro);
                Bagmen.BossRefightBagman.ScaleEnemy(xFlatboyBlockbro);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(241, 127), new Vector2(241 + 173, 127));

                // Ten small fences at x 284–356 in steps of 8 sit on the 153×40 outline collider.
                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(251, 320, 404 - 251, 360 - 320));
                for (int i = 0; i < 10; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(284 + 8 * i, 322), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small));
                }
                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/blockfightcave_walls_bot", new Vector2(111, 218), Vector2.Zero, 1000);

            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.GhostShip_Fridge)
            {
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);

                // The kitchen background has a darkness texture as its twilight render.
                ParallaxRenderComponent von = new ParallaxRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Floor02_Room02Kitchen"), Vector2.Zero, new Vector2(1f, 1));
                von.txTwilightRender = base.Content.Load<Texture2D>("Bkg/Zone018_GhostShip/Floor02_Room02KitchenDarkness");
                xRenderMaster.RegisterBackground(von);


                Bagmen.GhostShip_F2_KitchenFightBagman xKioshan = (_EntityMaster_AddBagman(new Bagmen.GhostShip_F2_KitchenFightBagman(), 0) as Bagmen.GhostShip_F2_KitchenFightBagman);

                // The fridge cannot be hurt or targeted at first: ultimate guard, untargetable,
                // combat colliders inactive, behaviour off and kept off the network. Its AI is
                // linked to the kitchen bag.
                Enemy xFrigh = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Fridge, new Vector2(167 + 127, 100 + 31), 1, 0f);
                xFrigh.xBaseStats.bUltimateGuard = true;
                xFrigh.xBaseStats.bUntargetable = true;
                xFrigh.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Combat, CollisionComponent.ColliderProperty.Inactive);
                xFrigh.xBehaviour.bActive = false;
                xFrigh.bInstantiateInNetwork = false;
                (xFrigh.xBehaviour as Behaviours.LivingFridgeAI).xBag = xKioshan;
                // Current and base HP are both set to 3_500 before ScaleEnemy.
                xFrigh.xBaseStats.iHP = xFrigh.xBaseStats.iBaseMaxHP = 3_500;
                xRogueLikeBag.AttachEnemy(xFrigh);
                Bagmen.BossRefightBagman.ScaleEnemy(xFrigh);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(241, 127), new Vector2(414, 127));
                xKioshan.xFridge = xFrigh;
                // The kitchen bag gets the fridge and starts at intro state 10.
                xKioshan.iIntroState = 10;

                // With the default bStaticOnly = true, the journal and misc kitchen props are not
                // added.
                if (!bStaticOnly)
                {
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.JornalKitchen, new Vector2(434, 210));
                    _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.KitchenMisc04, new Vector2(194 + 220, 230));
                }

                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Floormasks/Floor02_Room02Kitchen"), new Point(135, 125));
                RenderComponent xRenderSurface = _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/Floormasks/Floor02_Room02Kitchen", new Vector2(135, 125), Vector2.Zero, 0).xRenderComponent;
                xRenderMaster.UnregisterRenderComponenent(xRenderSurface);
                xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xRenderSurface);

                //global props
                _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/PropsF2/Beams_KitchenBot", new Vector2(131, 306), new Vector2(000, 000), 500);
                // A dark 379×21 beam rectangle at (131, 339) with the colour (33, 35, 30) is drawn
                // above sorted objects.
                RectangleRenderComponent xF2Beam = new RectangleRenderComponent(new Rectangle(131, 339, 510 - 131, 360 - 339), new Color(33, 35, 30));
                xRenderMaster.RegisterAboveSorted(xF2Beam);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/PropsF2/Kitchen_RightTable", new Vector2(443, 163), new Vector2(7, 24), 0);

            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.Boss_MotherPlant)
            {
                _EntityMaster_AddBagman(xRogueLikeBag, 2);

                // The barn spawner bag supplies the boss itself: its xMotherPlant is cast to Boss,
                // attached and scaled. The cast throws if it is not a Boss.
                Bagmen.BarnSpawnerBagman xBagner = _EntityMaster_AddBagman(new Bagmen.BarnSpawnerBagman()) as Bagmen.BarnSpawnerBagman;
                Boss xBarn = (Boss)xBagner.xMotherPlant;
                xRogueLikeBag.AttachEnemy(xBarn);
                Bagmen.BossRefightBagman.ScaleEnemy(xBarn);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(211, 190), new Vector2(436, 200));
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.FrostlingBoss)
            {
                _EntityMaster_AddBagman(xRogueLikeBag, 2);

                // The Winterland map background is registered as the background, and its surface
                // map is added at (0, 178).
                xLevelMaster.xCurrentLevel.xSurfaceMap.AddSurfaceMap(CAS.RegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Map02_surfacemap"), new Point(0, 178));
                StaticRenderComponent xBkg = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Map02"), new TransformComponent(Vector2.Zero));
                xBkg.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBackground(xBkg);

                // The enum is converted to int and back, which gives the same Frostling value.
                int frosty = (int)EnemyCodex.EnemyTypes.Frostling;
                Vector2 v2Pos = new Vector2(1381, 295);
                // The Frostling spawns on layer mask 3 at virtual height 120, so the bag's
                // teleports are set to the same layer and a height of 120.
                Enemy xFrost = _EntityMaster_AddEnemy((EnemyCodex.EnemyTypes)frosty, v2Pos, Utility.CreateIntMask(3), 120);
                xRogueLikeBag.AttachEnemy(xFrost);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(1337, 250), new Vector2(1513, 299));
                xRogueLikeBag.ibitTeleportLayer = Utility.CreateIntMask(3);
                xRogueLikeBag.fTeleportVirtualHeight = 120;
                Bagmen.BossRefightBagman.ScaleEnemy(xFrost);

                BoxCollider xCol = new BoxCollider(1303, 432, 259, 84); xCol.ibitLayers = Utility.CreateIntMask(3); xCollisionMaster.RegisterStaticCollider_Outline(xCol);

                // Six small fences at x 1311–1346 sit on the layer-3 outline collider. Each is
                // given virtual height 115.
                for (int i = 0; i < 6; i++) { _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1311 + 7 * i, 434), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small)).xRenderComponent.fVirtualHeight = 115; }
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.Special_ElderBoar)
            {
                ArenaCrowdRC xCrowd = new ArenaCrowdRC(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone006_Arena/Arena_crowdoverlay"), xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone006_Arena/Audience"), 11, 10);
                xCrowd.fVirtualHeight = 999;
                xRenderMaster.RegisterSortedRenderComponent(xCrowd);
                xSoundSystem.PlayCue("Crowd_cheering_loop", new Vector2(516, 516));

                _EntityMaster_AddBagman(xRogueLikeBag, 2);
                // The enemy instance for EvergrindCity is requested and discarded before the
                // elder-boar bag is registered.
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.Special_ElderBoar, Level.WorldRegion.EvergrindCity);
                Bagmen.ElderBoarBattleBagman xBagner = _EntityMaster_AddBagman(new Bagmen.ElderBoarBattleBagman()) as Bagmen.ElderBoarBattleBagman;

                _LoadObject_LoadArbitraryStatic("Bkg/Zone006_Arena/LeftBanner_CollectiTech", new Vector2(344, 148), new Vector2(000, 000), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone006_Arena/RightBanner_CollectiTech", new Vector2(637, 148), new Vector2(000, 000), 0);
                // This branch attaches no enemy to the shared bag and sets bAllowFinish to false.
                xRogueLikeBag.bAllowFinish = false;
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(516, 430), new Vector2(515, 298));
            }
            else if (enArenaEncounter == EnemyCodex.EnemyTypes.Boss_Bishop)
            {
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                _EntityMaster_AddBagman(xRogueLikeBag, 2);

                // "bossphase" is added to the server helper's temporary connect guards.
                xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("bossphase");
                Bagmen.EndGame_BishopBattleBagman xBagner = _EntityMaster_AddBagman(new Bagmen.EndGame_BishopBattleBagman()) as Bagmen.EndGame_BishopBattleBagman;

                // The bishop spawns at x -1000 with its counter at -120. The home rectangle is
                // (100, 131, 438×179).
                Enemy xBish = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boss_Bishop, new Vector2(-1000, 150), 1, 0);
                xBish.xBehaviour.recHomeRectangle = new Rectangle(100, 152 - 21, 438, 179);
                (xBish.xBehaviour as Behaviours.BishopAI).iCounter = -120;
                xBagner.InitBishopPool(xBish);

                // The first light-ray instruction is sent twice, with 0 and with 1. The
                // root-removal instruction follows.
                xBagner.OnInstruction((int)Bagmen.EndGame_BishopBattleBagman.PhasePlaneScript.BishopFight03_LightRay_1, 0f);
                xBagner.OnInstruction((int)Bagmen.EndGame_BishopBattleBagman.PhasePlaneScript.BishopFight03_LightRay_1, 1f);
                xBagner.OnInstruction((int)Bagmen.EndGame_BishopBattleBagman.PhasePlaneScript.BishopTogether_RemoveRoots);

                // Each player is switched to the grabbed-by-bishop animation. The closing loop of
                // the method then asks for the victory pose, with IgnoreIfPlaying.
                foreach (var xP in dixPlayers.Values) { xP.xEntity.xRenderComponent.SwitchAnimation(Animation.AnimationIndexInstructions.GrabbedByBishop, Animation.CancelOptions.IgnoreIfPlaying); }


                //background plants
                _LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/BishopPlane/botbush_big", new Vector2(222 + 1, 300 + 14), new Vector2(17, 33), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/BishopPlane/botbush_small", new Vector2(284, 297 + 13), new Vector2(04, 09), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/BishopPlane/botbush_small", new Vector2(438, 293), new Vector2(04, 09), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/BishopPlane/botbush_medium", new Vector2(317, 306), new Vector2(09, 15), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/BishopPlane/botbush_medium", new Vector2(416, 301), new Vector2(09, 15), 0);

                xRogueLikeBag.AttachEnemy(xBish);
                xRogueLikeBag.SetTeleportSpawnLocations(new Vector2(328, 145 + 6), new Vector2(194 + 27, 180 + 27));
            }

            // This runs after every branch. It turns off loot for each enemy in the shared bag's
            // lxEnemiesToDie and marks its experience as already awarded.
            foreach (Enemy xEnemy in xRogueLikeBag.lxEnemiesToDie)
            {
                xEnemy.bDropsAnyLoot = false;
                xEnemy.bExpAwarded = true;
            }
            foreach (PlayerView xPlayer in dixPlayers.Values)
            {
                // The pose is 0 unless a branch changed it. IgnoreIfPlaying leaves a player alone
                // if that animation is already playing.
                xPlayer.xEntity.xRenderComponent.SwitchAnimation(enPlayerEndAnimationBossDefeat, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
    }
}
