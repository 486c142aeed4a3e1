/*
 * Builds an ordered list of load objects for the region and zone being entered, then works through
 * that list one item at a time while publishing progress. The region picks one branch of a long
 * if/else-if chain. Inside that branch, entries for the whole region are queued first, and zone
 * comparisons and session flags then add or skip more groups. The rest of the game coordinates
 * with this work through LevelMaster state: bInPreContentLoad and IsPreLoaderThread mark it as
 * running, bPleaseExitPreContentLoading stops it between items, bIsUnloading holds it, and
 * PreLoadProgress reports how much is done.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using Lidgren.Network;



namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        //[thread] Ran in the preloading thread, prepares to preload stuffs.
        public void __LevelLoading_StartPrePreAssetLoading_Thread(object enNewZone, object enNewRegion)
        {
            // This is set before anything else runs. It is reached through the LevelMaster type
            // rather than through xLevelMaster, so it is one static value shared by the whole
            // process, not state of a single LevelMaster instance. The empty-list exit and the end
            // of the load loop both set it back to false.
            LevelMaster.IsPreLoaderThread = true;
            
            // When LevelMaster.NeverUnloadNeverSurrender is true, nothing is preloaded. The method
            // clears bInPreContentLoad and returns before it casts the arguments, looks up a
            // content manager or creates a PreContentLoader. That leaves bInPreContentLoad reading
            // false, the same value it holds after a completed run.
            if (LevelMaster.NeverUnloadNeverSurrender)
            {
                this.xLevelMaster.bInPreContentLoad = false;

                return;
            }
            
            // The return value of this call is ignored. The same call with the same argument
            // appears again near the end, where its result decides whether a chat message is sent.
            CAS.DebugAssert(true);

            // Marks the pre-load as running before any list is built. The empty-list exit and the
            // end of the load loop both set it back to false. Those are the only two places after
            // this point where it is changed.
            this.xLevelMaster.bInPreContentLoad = true;


            // Both arguments arrive typed as object and are unboxed to the two enums here. A null
            // argument throws NullReferenceException. A boxed value that can't be unboxed to the
            // enum throws InvalidCastException. Either exception is raised after bInPreContentLoad
            // was set true, and nothing in this method catches it.
            Level.ZoneEnum enMyNewZone = (Level.ZoneEnum)(enNewZone);
            // The region chooses the top-level branch below. It is also passed to every enemy,
            // NPC, effect, dynamic-object and portrait load object. The zone is used only to
            // narrow choices inside a branch.
            Level.WorldRegion enMyNewRegion = (Level.WorldRegion)(enNewRegion);
            // Looks up the content manager for this region in denxRegionContent, and every
            // LoadObject_Texture below receives it. The Dictionary indexer throws
            // KeyNotFoundException if the region has no entry. So even a region that queues
            // nothing, such as Winterland, needs a key here to reach the empty-list exit.
            ContentManager contRegionContent = this.xLevelMaster.denxRegionContent[enMyNewRegion];

            //Create a PreContentLoader for the current loading operation
            LevelMaster.PreContentLoader Preloader = new LevelMaster.PreContentLoader(this.xLevelMaster._contRegionContent);
            // Every Add below targets this list. The final loop indexes it with
            // Preloader.iLoadedIndex, so insertion order is load order. Nothing filters repeats: a
            // path or type added twice produces two load objects, two DoTheLoad calls and two
            // steps of progress.
            List<LevelMaster.PreContentLoader.LoadObject> PreloadingList = Preloader.lxStuffToLoad;
            // A scratch variable for folder scan results. Each scan replaces it before the copy
            // loop that follows, so results never carry from one folder to the next. On every path
            // it is assigned before it is read.
            List<string> lstPaths;






            // Pillar Mountains region. The Generic region that follows runs for every zone in this
            // region. After it, three separate zone checks follow: the mountain chain, the starter
            // village and the bishop arena. Because enMyNewZone holds a single value, at most one
            // of them matches. For example, FirstVillage_Outside first gets the shared enemies,
            // dynamic objects, parallax texture and folder scans, and then the village block.
            if (enMyNewRegion == Level.WorldRegion.PillarMountains)
            {
                #region Generic
                //Enemies (to help with zone 3/4)
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.GreenSlime));
                // The three shared enemy types are each wrapped in their own load object with the
                // region. The generic block puts them first in the list for every zone of this
                // region.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Rabbi));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Bee));

                //Dynamic Objects
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.NeutralPuzzleBox));
                // The generic dynamic objects are also keyed by region. NeutralPuzzleBox and
                // PuzzleStopBlock01 are queued again in the time temple and ghost ship branches,
                // each time with that branch's own region value. Jar, Crate, Barrel and
                // MultiplayerChest have region-specific variants in those branches instead.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.PuzzleStopBlock01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.PuzzleRuneBlock01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Bush));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Jar));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.MultiplayerChest));


                //Paralaxie for everything default (should always be loaded?)
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Paralaxie", contRegionContent));


                //Sprites
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Forest");
                // This folder scan has a filter: a path is skipped when it contains the substring
                // Tree0 anywhere. String.Contains compares ordinally and is case-sensitive. So a
                // path ending in Tree01 or Tree09 is skipped, while one ending in Tree10, tree01
                // or TREE01 is still queued. Every other Forest path becomes a texture load in the
                // region's content manager.
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    if (!lstPaths[i].Contains("Tree0"))
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }
                }
                // The Village folder is queued unfiltered for every Pillar Mountains zone. The
                // FirstVillage_Outside block below scans the same folder again. In that zone, each
                // Village path is therefore queued twice, once here and once there, and each copy
                // counts as its own step.
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Village");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }



                //Effects
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Effects/Ambient/Clouds");
                // Cloud textures go through LoadObject_Texture by path, the same way as the sprite
                // folders. The animated effects elsewhere in this method use LoadObject_Effect,
                // which takes a SortedAnimatedEffects value and the region rather than a path and
                // a content manager.
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                #endregion
                #region Pillar Mountain Stuffs
                // Zone-specific mountain entries come after the generic block. Top, Mid and Bot
                // form one if/else-if chain on the zone. A zone that matches none of them adds
                // nothing here, but it is still tested against the village and bishop conditions
                // that follow.
                if (enMyNewZone == Level.ZoneEnum.FirstPillarMountainTop)
                {
                    // Each of these backgrounds is a single texture path under the PathDown Top
                    // folder, queued individually rather than through a folder scan. Only the
                    // exact paths written here are loaded for this zone.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Sign", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Environment/Teleport/Standard/Grass", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/Left", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/Right", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/Water/Cave", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/Water/Left", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/Water/Right", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/bridgerope", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/bridgerope_left", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/bridgerope_right", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/Waterfall Rocks", contRegionContent));
                    // Animated effects are identified by enum value plus the region. WaterFallEnd
                    // and WaterFallEndRings are also queued by the Mid zone, and the six
                    // WaterDetailed entries are also queued by the Bot zone. Entering either of
                    // those zones queues its own copies.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterFallEnd));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterFallEndRings));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterFallMid));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterFallStart));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed01));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed01_Variant));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed02));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed02_Variant));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed03));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed03_Variant));
                    // This NPC, the sprout puzzle object and three unique water effects complete
                    // the Top list. The three _Unique_PillarMountainTop effects are queued only by
                    // this zone.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.PillarMountains_Mumrik));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.PuzzleThingy_Sprout));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainTop_WaterCave));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainTop_WaterLeft));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainTop_WaterRight));
                }
                else if (enMyNewZone == Level.ZoneEnum.FirstPillarMountainMid)
                {
                    // The Mid zone queues no enemies of its own beyond the generic ones. It adds
                    // one NPC, three water leaves, two fish types, four water effects and its
                    // backgrounds. All of them are queued by individual path or type, with no
                    // folder scan.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.PillarMountains_FisherDude));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.WaterLeaf01));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.WaterLeaf02));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.WaterLeaf03));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainMid_WaterLeft));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainMid_WaterRight));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterFallEnd));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterFallEndRings));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientFish_Big));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientFish_Small));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Sign2", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/rightwaterwater", contRegionContent));
                    // This path lies in the Top folder, not the Mid folder. Entering either the
                    // Top or the Mid zone therefore queues it.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Top/bridgerope", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Left", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Right", contRegionContent));
                    // Three numbered parallax textures for the Mid zone. Each is queued
                    // separately, in numeric order, after the left and right backgrounds.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Paralaxie01", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Paralaxie02", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Paralaxie03", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/shadowmap_left", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/shadowmap_right", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/shadowmap_bridge", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Cave/BG", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Cave/koala", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Cave/kokos1", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Cave/kokos2", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Water/edge_left01", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Water/edge_left02", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Water/edge_right", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Water/Pond", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Mid/Water/Water", contRegionContent));
                }
                else if (enMyNewZone == Level.ZoneEnum.FirstPillarMountainBot)
                {
                    // The enemies, stone-block effects and portraits inside this block are queued
                    // only while the session's active flag set lacks
                    // xTalkedToWedgetableLastQuest1. Once that flag is present, entering this zone
                    // loads only the backgrounds and water effects that follow. The flag is read
                    // through Program.game. The Evergrind City festival-end check uses the same
                    // route.
                    if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTalkedToWedgetableLastQuest1))
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Vilya));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Freddy));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Teddy));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig));
                        // One portrait load object carries the whole name array. However many
                        // names it holds, it is a single entry in the list, a single DoTheLoad
                        // call and a single increment of PreLoadProgress. This array of three
                        // names therefore adds one item.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DialoguePortraits(enMyNewRegion, new string[] { "Freddy", "Teddy", "Vilya" } ));

                    }
                    // The Bottom backgrounds and the six detailed water effects that follow are
                    // queued whether or not the quest flag above is set.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Right", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Left", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Tri/bas1", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Tri/bas4", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Tri/krona1", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Tri/krona2", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Tri/krona3", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Tri/krona4", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Water/Bridge", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Water/BridgeUnder", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Water/Left", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Water/Right", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/PathDown/Bottom/Water/zon03kant", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed01));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed01_Variant));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed02));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed02_Variant));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed03));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed03_Variant));
                }
                #endregion
                #region Starter Village Stuffs
                // The starter village exterior. This is a separate if statement, not part of the
                // mountain chain, so it is evaluated even when the chain above did not match. It
                // only runs for FirstVillage_Outside, after every generic Pillar Mountains entry.
                if (enMyNewZone == Level.ZoneEnum.FirstVillage_Outside)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/mist_left", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/mist_right", contRegionContent));

                    // A single enemy type for the village. It is queued after the three generic
                    // enemy types that every Pillar Mountains zone already received.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Chicken));

                    // Eight NPC types, each queued as its own load object with the region. The
                    // first of them, Father, is also queued by the Collectors HQ main hall and by
                    // the festival zone.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Father));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.StarterTownWoman02));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.StarterTownWoman01));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.StarterTownUncle01));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.StarterTownOldMan01));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.StarterTownKid02));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.StarterTownKid01));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.MrBag));

                    //Exclusives
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Quest_SuperChickenCoop));
                    // One load object for the six village portrait names. It comes right after the
                    // coop object and before the village background textures.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DialoguePortraits(enMyNewRegion, new string[] { "Dad", "Jonathan", "Nysbruden", "Grampa Joe", "Uncle Vev", "Mrs Wourie" } ));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Balkongen/table", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Balkongen/stool", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Balkongen/tablecloth", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus01/base", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus02/base", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus03/base01", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus03/base02", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus04/base", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Storagecave/storagecave", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Storagecave/bottom_walls", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Paral05", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Paral08", contRegionContent));
                    // Paral08 is added by two consecutive Add calls. Each call creates its own
                    // load object, so this texture is loaded and counted twice in PreLoadProgress
                    // for this zone.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Paral08", contRegionContent));


                    //Sprites
                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Indoors");
                    // The village exterior also scans three folders: indoor sprites, the Village
                    // environment folder and the village buildings folder. Each copy loop appends
                    // paths in the order the scan returns them. An empty result adds nothing.
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }

                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Village");
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }

                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Buildings/Village");
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }
                }
                #endregion
                #region Bishop
                // The bishop arena is tested inside the Pillar Mountains branch. That means it
                // receives every generic entry above, the shared enemies, objects, parallax and
                // folder scans, before its two backgrounds and the boss enemy.
                if (enMyNewZone == Level.ZoneEnum.Endgame_BishopBattleArena)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone019_Endgame/BishopPlane/BishopPlane", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone019_Endgame/BishopPlane/Firestarter", contRegionContent));

                    // The boss is queued after its two backgrounds. It is the last item in the
                    // list for this zone.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Boss_Bishop));
                }
                #endregion
            }
            else if (enMyNewRegion == Level.WorldRegion.EvergrindCity)
            {
                #region Evergrind City Stuffs
                // Only EvergrindArena01 queues this roster of sixteen enemy types. Every other
                // Evergrind City zone goes straight to the shared city entries below, and every
                // zone in the region gets those entries.
                if (enMyNewZone == Level.ZoneEnum.EvergrindArena01)
                {
                    //Enemies
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.BlueSlime));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.RedSlime));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Bee));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Special_ElderBoar));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.RabbyWhite));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Halloweed));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Boar));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Blomma));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.GreenSlime));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Rabbi));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.MtBloom_Larva));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.MtBloom_Shroom));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Moss));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.MtBloom_FireShroom));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                }

                //Paralaxie
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/zonetitle_evergrindcity", contRegionContent));
                // The session's festival-end flag picks one of two city background variants. If
                // the flag is present, evergrind is queued. If it is absent, evergrind_littered is
                // queued. Exactly one of the two is loaded per run.
                bool bFestHasEnded = Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTalkedToNokkeFestivalEndFlag);
                if (bFestHasEnded)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/evergrind", contRegionContent));
                }
                else
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/evergrind_littered", contRegionContent));
                }

                //Effects
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group01));
                // Three sparkle groups, one detailed water effect and four balloon clusters, all
                // unconditional within the region. The EvergrindFestival region queues this same
                // set of eight in the same order.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.WaterDetailed01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonCluster_A));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonCluster_B));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonCluster_C));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonCluster_D));


                //Sprites
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone005_City/Husis");
                // Five folder scans follow: houses, stuff, water, Evergrind buildings and
                // Evergrind City sprites. The festival region repeats the same five scans in the
                // same order. Paths that contain spaces are passed to the scan unchanged.
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone005_City/Stuff");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone005_City/Water");
                for (int i = 0; i < lstPaths.Count; i++) 
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Buildings/Evergrind");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Evergrind City");  
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }



                //Dyn Env any maps w/ default enemies
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Dummy01));
                // These are queued for every zone of the region, not only for maps with default
                // enemies. The group is the two dummies, the school bell, one duck, six
                // butterflies, two birds and the sky temple teleporter, thirteen load objects in
                // all. The festival region queues the same thirteen.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Dummy02));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.SchoolBell));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientDuck_Yellow));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Blue));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Green));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_White));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Pink));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Purple));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Yellow));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Teleporter_SkyTemple));

                // Four individual textures, each named by full path and queued for every zone of
                // the region. The festival region queues the same four right after its dynamic
                // objects.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/NPC/Evergrind/Stonecutter/StoneRabby", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/NPC/HQ/WindowClean/ConstructionLong", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Environment/Buildings/Evergrind/evergrind_library_door", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Environment/Buildings/Evergrind/evergrind_school_door", contRegionContent));

                //Festival Exclusives
                if ( true
                    && xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTalkedToNokkeFestivalStartFlag) 
                    && !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTalkedToNokkeFestivalEndFlag)
                    )
                {
                    // This block is reached only while the festival has started but not ended:
                    // xTalkedToNokkeFestivalStartFlag must be present and
                    // xTalkedToNokkeFestivalEndFlag absent. The leading true in the condition does
                    // not change the result. For example, with the start flag set and the end flag
                    // unset, five preparation textures and two decoration effects are queued. With
                    // both flags set, the block is skipped, and bFestHasEnded has already chosen
                    // the plain background.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/Festival/PreFestival/biglogs", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/Festival/PreFestival/torchholders", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/Festival/PreFestival/verticalplanks", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/Festival/PreFestival/pillow", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/Festival/PreFestival/diagonalplanks", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_Festival_GuyFixingHangdecor));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_Festival_TheHangdecorFixedByGuy));
                }
               





                //NPCs *This is a lot*
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_AccessoryGirl_Ruby));
                // Forty NPC types for the city, each added unconditionally. The EvergrindFestival
                // branch repeats this exact list in the same order, so changing one list without
                // the other makes the two regions diverge.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Main_Rival));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Main_Polarn));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Guard01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_ReadingGirl));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_StoneCutter));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Gardener));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Griddle));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Smithy));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_OldLady));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Edward));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Silvia));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Madeleine));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Alchemist));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Hatter));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Harry));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Emily));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_MasterJi));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Ryu));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Ichi));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Ni));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_San));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Bella));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_SchoolBoy_Tim));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Smugface));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_RedheadGuy));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_CityWitch));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Haddock));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Stylist));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Simon));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_MysteryDude));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Teacher));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_SchoolGirl_Albertina));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_SchoolBoy_Nicodemus));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_SchoolGirl_Pernilla));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Wyll));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Anne));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Loretta));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Bartender));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Hipster));
                // The city's portrait names share one load object at the very end of the list. It
                // is always the last item loaded for any Evergrind City zone, and it counts as a
                // single step of progress.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DialoguePortraits(enMyNewRegion, new string[] {"Mr Plott","Mrs. Pidgy","Lin Mei","Dalbedex","Marino","Quinton","Ledge","Miranda","Receptionist","Morgan","Remedi","Bella","Biggs","Mr Fabulous","Harry","Astrid","Guard","Griddle","Luigi","Rudd","Haddock","Master Ji","Ryu","San","Ni","Ichi","Banc","Cammy","Wedge","Loretta","Stella","Teacher","Francisco","Madeleine","Silvia","Bragg","Simon","Albertina","Pernilla","Nicodemus","Tim","Sally","Edward","Samly","Carpenter","Belmont","Anne","Wyl","Smith","Bikke","Mumrik","Emily","Shady Merchant","Paige"}));
                #endregion
                
            }
            else if (enMyNewRegion == Level.WorldRegion.EvergrindWest)
            {
                #region Evergrind Fields
                // Evergrind West queues anything only for EvergrindFields_Barn, which gets eight
                // enemy types. Any other zone in this region leaves the list empty and takes the
                // early exit at the bottom of the method.
                if (enMyNewZone == Level.ZoneEnum.EvergrindFields_Barn)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Blomma));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.MtBloom_FireShroom));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Moss));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Pumpkin));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.MtBloom_Shroom));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Halloweed));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Desert_Cacute));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                }
                #endregion
            }
            else if (enMyNewRegion == Level.WorldRegion.EvergrindHQ)
            {
                #region Evergrind HQ
                // The portrait array and the three NPCs queued next apply to every Evergrind HQ
                // zone. Because they are added before the zone check, they are the first items
                // loaded in this region.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DialoguePortraits(enMyNewRegion,new string[] { "Dalbedex","Marino","Quinton","Ledge","Miranda","Morgan","Biggs","Guard","Wedge","Sally","Dad","Bikke","Oldman","Bob","Kim","Matt","Linn","GrandMaster","Amulet","Bag" }));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Main_Rival));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Main_Polarn));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Guard01));
                // Only the main hall has zone-specific entries. Any other HQ zone stops after the
                // four items above.
                if (enMyNewZone == Level.ZoneEnum.CollectorsHQ_MainHall)
                {
                    // True only while xTalkedToNokkeFestivalStartFlag is present and
                    // xOpenedLibrary is absent. It gates the dragon cutscene group at the end of
                    // this block. For example, after the festival start but before the library
                    // flag, that group is queued. Once xOpenedLibrary is set, it is not queued
                    // again.
                    bool bOpenedLibrary = xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTalkedToNokkeFestivalStartFlag) && !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xOpenedLibrary);
                    // True while xReturnedFromLibrary is present and the festival-end flag is
                    // absent. It gates the group of boss enemies, portraits, textures and boss
                    // effects below.
                    bool bPostAlan2 = xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xReturnedFromLibrary) && !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTalkedToNokkeFestivalEndFlag);
                    // True while xPolarnBecameDog is present and the festival-end flag is absent.
                    // Its only effect is to choose which master room background path is queued.
                    bool bDogPolarn = xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xPolarnBecameDog) && !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTalkedToNokkeFestivalEndFlag);
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/insidehq", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/Lab/bkg_basic", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/Memory Room/memoryroom", contRegionContent));
                    // Exactly one of masterroom_messy or masterroom is queued. With the dog flag
                    // set and the festival not ended, it is masterroom_messy. Otherwise it is
                    // masterroom.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(bDogPolarn ? "Bkg/Zone010_CollectorsHQ/masterroom_messy" : "Bkg/Zone010_CollectorsHQ/masterroom", contRegionContent));
                    // This path was already added at the start of this block. Adding it again
                    // gives it a second load object and a second step in the loop.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/insidehq", contRegionContent));
                    // Three folder scans run after the single textures. Their results are appended
                    // in scan order: Masterroom, then Lab, then Memory Room. The Lab and Memory
                    // Room folders also contain the two texture paths queued individually above.
                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone010_CollectorsHQ/Masterroom");
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }
                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone010_CollectorsHQ/Lab");
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }
                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone010_CollectorsHQ/Memory Room");
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/dooropen", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/rail_botleft", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/rail_topleft", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/rail_mid", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/zonetitle_collectorsheadquarters", contRegionContent));
                    // Sixteen NPC types for the main hall. Main_Polarn and Main_Rival were already
                    // queued for the whole region, so in this zone each of them appears twice in
                    // the list.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Father));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.FakeFather));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_Biggs));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_Quintus));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_Tjockis));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_Wedge));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Polarn));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Rival));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_LedgeDude));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Scientist_Bob));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Scientist_Chemist));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Scientist_Document));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Scientist_Pad));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_FilePerson));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_CartPerson));
                    // Eight unique animated effects for the master door, the lab and the master
                    // room. They are queued unconditionally for the main hall, after its NPCs.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQ_MasterDoor));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQ_MasterDoor_Left));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQLab_FloorLight));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQLab_Machine));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQLab_ScreenA));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQLab_ScreenB));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQMaster_Skull));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQMaster_Sword));
                    
                    // Queued only when bPostAlan2 holds. The group adds portraits, three enemy
                    // types, one folder scan, a drop texture, an NPC and fourteen boss effects.
                    if (bPostAlan2)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DialoguePortraits(enMyNewRegion, new string[] { "Gauntlet Artifact", "Amulet", "Charlotte", "YoungDad" }));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Freddy));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Teddy));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.Vilya));
                        // The folder name is passed with its spaces and dot exactly as written.
                        // The copy loop appends whatever paths the scan returns.
                        lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone010_CollectorsHQ/Black Ferrets 2.0");
                        for (int i = 0; i < lstPaths.Count; i++)
                        {
                            PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                        }
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Items/DropAppearance/bakingsoda", contRegionContent));
                        // Main_Collector_MasterIvy is already in the unconditional main hall list.
                        // When this group runs, it is queued a second time.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                        // The first two effects are the same enum value, so that effect gets two
                        // load objects. The remaining twelve are distinct Vilya and TeddyFreddy
                        // boss effects.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_SuperSpinIndicator));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_SuperSpinIndicator));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_ZigzagSpecial));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Zigzag));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Sheepman));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Revive));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Pass));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Line));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SuperSpinIndicator));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_TeddyDropLoot));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SuperSpinDamage));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SmokeBombMid));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SmokeBombEnd));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_FreddyDropLoot));
                    }
                    // These are independent if statements, and both conditions can hold at once.
                    // In that case, the bPostAlan2 group is queued first and this dragon cutscene
                    // group after it, so it loads last.
                    if (bOpenedLibrary)
                    {
                        lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone010_CollectorsHQ/DragonCutscene");
                        for (int i = 0; i < lstPaths.Count; i++)
                        {
                            PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                        }
                        // cavebkg is named by a full path inside the DragonCutscene folder and is
                        // queued after that folder's scan. Only the scan's result decides whether
                        // the same path also appears earlier.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone010_CollectorsHQ/DragonCutscene/cavebkg", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Main_FatDragon));
                    }
                }
                #endregion
            }
            else if (enMyNewRegion == Level.WorldRegion.EvergrindFestival)
            {
                // In the festival region, the portrait array is the first item queued. Evergrind
                // City does the reverse and queues its portraits last. The array names one entry
                // twice, but it is still a single load object and a single step.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DialoguePortraits(enMyNewRegion, new string[] {"Mr Plott","Mrs. Pidgy","Dalbedex","Marino","Quinton","Ledge","Miranda","Bella","Biggs","Harry","Guard","Rudd","Haddock","Master Ji","Ryu","San","Ni","Ichi","Cammy","Wedge","Loretta","Stella","Madeleine","Silvia","Bragg","Albertina","Pernilla","Nicodemus","Tim","Sally","Edward","Samly","Carpenter","Belmont","Anne","Wyl","Smith","Bikke","Mumrik","Emily","Shady Merchant","Paige","Candy","Dad","Robin","Naniva","Nanana","Lalala","Oak","Trip","Chika","Mumrik" }));
                // These eight effects are unconditional for the region and match the Evergrind
                // City set one for one.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects.WaterDetailed01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonCluster_A));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonCluster_B));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonCluster_C));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonCluster_D));
                // The same five city folder scans that Evergrind City runs, in the same order,
                // each using the region's content manager.
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone005_City/Husis");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone005_City/Stuff");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone005_City/Water");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Buildings/Evergrind");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Evergrind City");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                // The same thirteen region-wide dynamic objects as Evergrind City, queued for
                // every festival-region zone.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Dummy01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Dummy02));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.SchoolBell));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientDuck_Yellow));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Blue));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Green));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_White));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Pink));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Purple));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Yellow));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Teleporter_SkyTemple));
                // The same four individual textures that Evergrind City queues, again named by
                // full path.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/NPC/Evergrind/Stonecutter/StoneRabby", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/NPC/HQ/WindowClean/ConstructionLong", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Environment/Buildings/Evergrind/evergrind_library_door", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Environment/Buildings/Evergrind/evergrind_school_door", contRegionContent));
                // The forty city NPC types, repeated unchanged from the Evergrind City branch and
                // added for every zone in the festival region.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_AccessoryGirl_Ruby));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Main_Rival));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Main_Polarn));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Guard01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_ReadingGirl));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_StoneCutter));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Gardener));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Griddle));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Smithy));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_OldLady));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Edward));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Silvia));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Madeleine));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Alchemist));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Hatter));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Harry));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Emily));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_MasterJi));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Ryu));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Ichi));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Ni));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_San));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Bella));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_SchoolBoy_Tim));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Smugface));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_RedheadGuy));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_CityWitch));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Haddock));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Stylist));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Simon));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_MysteryDude));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Teacher));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_SchoolGirl_Albertina));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_SchoolBoy_Nicodemus));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_SchoolGirl_Pernilla));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Wyll));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Anne));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Loretta));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Bartender));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.Evergrind_Hipster));
                // Only EvergrindCity_Festival adds the festival background, the Festival folder
                // scan, a hero trail texture, twenty effects and twenty-one visiting NPC types.
                // Other zones in this region stop after the shared list.
                if (enMyNewZone == Level.ZoneEnum.EvergrindCity_Festival)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone005_City/evergrind_festival", contRegionContent));
                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone005_City/Festival");
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Heroes/TwoHanded/Smash/Level 4/HitEffects/Trail", contRegionContent));
                    // Twelve festival-unique effects come first, then eight candle effects. All
                    // twenty are keyed by the festival region and queued for this zone only.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_PettingZoo_Rabby));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_PettingZoo_Boar));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_BalloonRabby));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_BalloonSlimeBlue));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_BalloonSlimeGreen));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_BalloonSlimeRed));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_BalloonStandBalloons));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_PunchingMachine));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_PunchingMachine_Bell));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_PunchingMachine_FlyingBag));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_Torch));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Unique_Festival_Volcano));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Stuff_Candle_BigA));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Stuff_Candle_Flame));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidA));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidB));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidC));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallA));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallB));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion,SortedAnimated.SortedAnimatedEffects._Stuff_Candle_StandWithFlame));
                    // Twenty-one visiting NPC types. Evergrind_Emily is also in the region-wide
                    // list above, so in this zone it is queued twice.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Photographer));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Fields_FarmerGirl));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.StarterTownKid02));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.PillarMountains_FisherDude));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Winterland_FisherGirl));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Fields_FarmerOak));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_Biggs));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_Wedge));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Sally));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Commentator));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Father));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_Tjockis));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Fields_RobinHood));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Halloween_CandyWitch));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Fae_Naniva));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Fae_Nanana));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Fae_Winter_Spectator));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Main_Collector_Quintus));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_Emily));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion,NPCCodex.NPCTypes.Evergrind_MerchantTrip));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.PillarMountains_Mumrik));
                }
            }
            else if (enMyNewRegion == Level.WorldRegion.Winterland)
            {
                
            }
            else if (enMyNewRegion == Level.WorldRegion.TimeTemple)
            {
                // TimeTemple and TimeTempleInner queue the same region-wide set: five enemy types,
                // five textures, fifteen dynamic objects, four effects and two folder scans. Only
                // their zone-specific parts differ.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Worm));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Statue));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Moss));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Monkey));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Echo));

                // Both texture paths sit at the content root, with no folder in the name. The
                // ghost ship branch queues the same two paths.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("distortiontest", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("distortiontest5", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("GUI/InGameMenu/CharBackground/bg12_taiming_past", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("GUI/InGameMenu/CharBackground/bg12_taiming_present", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("GUI/InGameMenu/CharBackground/bg12_taiming_indoor", contRegionContent));

                // Fifteen dynamic objects, the same fifteen in the same order as the
                // TimeTempleInner branch. The jars, crates and barrels come in present, past and
                // worn variants.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.NeutralPuzzleBox));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.PuzzleStopBlock01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.TimeRift));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.TaiMingShakeDummy));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Jar_TaiMingPresent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Jar_TaiMingPast));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMingWhole));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldD));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldC));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldB));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldA));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMingWhole));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMing_OldC));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMing_OldB));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMing_OldA));

                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftTravelLights));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleBig));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleSmall));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Ice));

                //Sprites
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Tai Ming");
                // The Tai Ming sprites and the Bamboo containers folder are scanned for every zone
                // of this region, after the effects and before any zone check.
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Containers/Bamboo");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }

                //Zones Specified
                if (enMyNewZone == Level.ZoneEnum.TimeTown_Map01)
                {
                    // Map01 queues its zone title and four unique effects before any flag check.
                    // FaitaSword and RiftFirstSpawn are among those four.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/zonetitle_taiming", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftFirstSpawn));
                    
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FisherRod));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FaitaSword));

                    // Past-era backgrounds are queued only while xTaiMingTalkedToMonyFirst is
                    // absent from CAS.Flags. The NPC block further down tests the same flag
                    // through xGameSessionData.henActiveFlags. SizousHouse is added twice inside
                    // this block, so it gets two load objects.
                    if (!CAS.Flags.Contains(FlagCodex.FlagID.xTaiMingTalkedToMonyFirst))
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Zone01_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/SizousHouse", contRegionContent));

                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Barracks_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/BarracksF0_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/SizousHouse", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/TopLeftHouseF2_Past", contRegionContent));
                    }
                    // The rift transition, painter bucket and flashback textures are queued
                    // regardless of any flag.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Puzzles/Time Rift/Transition", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/NPC/Tai Ming/Zone 1/Painter/Bucket", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/DistortionMask4", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Flashback01A", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Flashback01B", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Flashback01C", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Flashback02", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Flashback02_sak00ra", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Sphere/Blob", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Sphere/Highlight", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Sphere/Sphere", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Sphere/Shadow", contRegionContent));

                    // Present-era backgrounds are always queued for this zone, unlike the past-era
                    // set above, which depends on the flag.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Zone01_Present", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/SizousHouse_Present", contRegionContent));

                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Barracks_Present", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/BarracksF0_Present", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/BarracksF2_Present", contRegionContent));

                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/TopRightHouse", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/TopLeftHouseF1", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/TopLeftHouseF2_Present", contRegionContent));
                    if (!CAS.Flags.Contains(FlagCodex.FlagID.xTaiMingTalkedToMonyFirst))
                    {
                        // The Zone01_Past folder scan sits behind the same flag test as the past
                        // textures above, so both are queued or skipped together.
                        lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone016_TimeTemple/Zone01_Past");
                        for (int i = 0; i < lstPaths.Count; i++)
                        {
                            PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                        }
                    }
                    // The Zone01_Present folder scan is unconditional, matching the single
                    // present-era textures above.
                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone016_TimeTemple/Zone01_Present");
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }

                    // Six butterfly types and both chest variants, queued for this zone with no
                    // flag check.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Blue));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Green));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_White));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Pink));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Purple));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.AmbientButterfly_Yellow));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.MultiplayerChest_TaiMingPast));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.MultiplayerChest));


                    //Enemies
                    if (!xLocalPlayer.bInitializedToServer || !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTaiMingTalkedToQuestmasterSecond))
                    {
                        // The guardian group is skipped only when the local player is initialized
                        // to the server and xTaiMingTalkedToQuestmasterSecond is set. If the
                        // player is not yet initialized, it is queued even with the flag set.
                        // FaitaSword and RiftFirstSpawn were already queued unconditionally for
                        // this zone, so when this group runs they appear twice.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FaitaSword));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftFirstSpawn));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_RiftSpawnParticles));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Puzzles/Time Rift/Appear/Start", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Puzzles/Time Rift/Appear/Mid", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Sprites/Puzzles/Time Rift/Appear/End", contRegionContent));
                    }


                    //NPCs
                    if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTaiMingTalkedToMonyFirst))
                    {
                        // Twenty-four NPC types and one portrait array are queued while
                        // xTaiMingTalkedToMonyFirst is absent from the session's active flags.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_ZhamlaYoung));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_TessenYoung  ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Rake            ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_ReadingGuy     ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_ReceptionistA   ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_ReceptionistB   ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Sizou           ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_StatueMaster    ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_PriestessPreia  ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Painter         ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_PadawanLuck     ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_PadawanAnkin     ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Mana            ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Guard           ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Fisher          ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_FamilyMom       ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_FamilyKid       ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_FamilyGrandpa    ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Faita           ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_EmbassyKid      ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_EmbassyDad       ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Mundi           ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Artifact_Shield ));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Artifact_PaoZhi ));
                        // The whole portrait list is a single load object and the last item queued
                        // for Map01 when the flag check above passes.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DialoguePortraits(enMyNewRegion, new string[] { "Zhamla", "CursedSpirit", "Tessen", "Sizou", "TaiMingGuard", "Faita", "Mana", "Koiken", "Reiko", "Verment", "Vernor", "Ankin", "Luck", "Paiez", "Dwout", "Preia", "Dennis", "Denise", "Dudley", "Penta", "Honda", "Mundi", "Braazlet", "Shiidu", "Pao Zhi", "Katar"}));
                    }

                }
            }
            else if (enMyNewRegion == Level.WorldRegion.TimeTempleInner)
            {
                #region Enemies
                // Inner region enemies. These are the same five types, in the same order, as the
                // outer TimeTemple region.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Worm));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Statue));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Moss));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Monkey));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_Echo));
                #endregion

                #region Global Stuffs
                // The same five textures as the outer region. The two root-level paths are shared
                // with the ghost ship branch.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("distortiontest", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("distortiontest5", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("GUI/InGameMenu/CharBackground/bg12_taiming_past", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("GUI/InGameMenu/CharBackground/bg12_taiming_present", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("GUI/InGameMenu/CharBackground/bg12_taiming_indoor", contRegionContent));

                // The same fifteen dynamic objects as the outer region, keyed here by
                // TimeTempleInner.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.NeutralPuzzleBox));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.PuzzleStopBlock01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.TimeRift));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.TaiMingShakeDummy));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Jar_TaiMingPresent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Jar_TaiMingPast));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMingWhole));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldD));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldC));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldB));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldA));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMingWhole));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMing_OldC));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMing_OldB));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMing_OldA));

                // The same four effects as the outer region.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftTravelLights));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleBig));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleSmall));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Ice));

                //Sprites
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Tai Ming");
                // The same two folder scans as the outer region, Tai Ming sprites and Bamboo
                // containers.
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Containers/Bamboo");
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                #endregion

                #region Zone-Specific
                //Zones Specified
                if (enMyNewZone == Level.ZoneEnum.TimeTown_Map02)
                {
                    // Present-era backgrounds are always queued for Map02. The past-era set right
                    // after them depends on xTaiMingFirstFlashbackComplete.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/zonetitle_innercity", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Zone02_Present", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Zone02_PresentHighwater", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Govhouse_Present", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Granny_Present", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/InnF1_Present", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/InnF0_Present", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Aplabb_Present", contRegionContent));

                    // Queued only while xTaiMingFirstFlashbackComplete is absent. This zone tests
                    // the flag three times: for these textures, for the past and puzzle cave
                    // folder scans, and for the adult NPCs. All three groups are therefore queued
                    // or skipped together.
                    if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTaiMingFirstFlashbackComplete))
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Zone02_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Zone02_PastHighwater", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Govhouse_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Granny_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/TessensHouse_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/InnF0_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/InnF1_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/HQ_Past", contRegionContent));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Aplabb_Past", contRegionContent));
                    }
                    // The surface maps, a flashback and a drop appearance texture are queued with
                    // no flag condition.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Zone02_SurfaceMap", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Zone02_SurfaceMap2", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/Zone016_TimeTemple/Flashbacks/Flashback03", contRegionContent));

                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Items/DropAppearance/Tai Ming/bottleA", contRegionContent));

                    //Dyanmic Crap
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowPile_BotLeft));
                    // Five puzzle objects for throwing piles, a keg and floating blocks. They are
                    // queued for Map02 regardless of any flag.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowPile_Right));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_PushableBeerKeg));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_PushableFloatingBlock));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_PushableFloatingBlock_Present));
                    if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTaiMingFirstFlashbackComplete))
                    {
                        // Both past-era folder scans append their results one after the other, and
                        // they do so only under the flashback flag test.
                        lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone016_TimeTemple/Zone02_Past");
                        for (int i = 0; i < lstPaths.Count; i++)
                        {
                            PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                        }
                        lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave");
                        for (int i = 0; i < lstPaths.Count; i++)
                        {
                            PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));

                        }
                    }
                    // The present-era folder scan always runs for Map02.
                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone016_TimeTemple/Zone02_Present");
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }

                    // This works the same way as the guardian check in Map01. The worm effect and
                    // both giant worm enemy types are skipped only once the player is initialized
                    // to the server and xTaiMingWormStompedArtifact is present.
                    if (!xLocalPlayer.bInitializedToServer || !xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTaiMingWormStompedArtifact))
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Effect(enMyNewRegion, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_GiantWorm));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor));
                    }

                    if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.xTaiMingFirstFlashbackComplete))
                    {
                        // Twenty-four NPC types queued while the first flashback is incomplete.
                        // RogueLike_MayorHobo is included here by its own type.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_ZhamlaAdult));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_TessenAdult));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_BranDi));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_QuestMaster));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_PapaGuard));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_PriestFeit));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Igor));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_PetMonkey));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Montbel));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Maya));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_CollectorCKrono));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_CollectorBShin));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_CollectorASaya));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.RogueLike_MayorHobo));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_EmbassyKid_Adult));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_AccessoryJin));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Min));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_MotherNana));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Tannie));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Kailan));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Nolea));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_BallgirlMiki));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_WeaponshopHikaru));
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_NPC(enMyNewRegion, NPCCodex.NPCTypes.TaiMing_Tonique));
                        // The portrait array repeats several names, but it is still one load
                        // object and one progress step. Only LoadObject_DialoguePortraits decides
                        // what the repeats do.
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DialoguePortraits(enMyNewRegion, new string[] { "Papa Guard", "Montbel", "Min", "Jin", "Kinton", "Feith", "Shinsai", "Tonique", "Nana", "Maya", "Rikku", "Igor", "Ronin", "Bran", "Miki", "Saya", "Shin", "Krono", "Kailan", "Tannie", "Monyplix", "Ronin", "Igor", "Rikku", "Maya", "Nana", "Tonique", "Shinsai", "Hikaru", "Mana", "Zhamla", "Tessen", "Sizou", "TaiMingGuard", "Faita" }));
                    }
                }
                #endregion
            }
            #region Ghostly
            else if (enMyNewRegion == Level.WorldRegion.GhostShip)
            {
                #region Enemies
                // Five enemy types for the ghost ship, queued for every zone of the region before
                // anything else.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.GhostShip_Crabby));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.GhostShip_Hauntie));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.GhostShip_LivingSkull));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.GhostShip_Skeleton));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Enemy(enMyNewRegion, EnemyCodex.EnemyTypes.GhostShip_Wizard));
                #endregion

                #region Global Stuffs
                // Two root-level distortion textures and one menu background for the ghost ship.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("distortiontest", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("distortiontest5", contRegionContent));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("GUI/InGameMenu/CharBackground/bg14_ghostshipA", contRegionContent));

                // Eight dynamic objects. The shared puzzle box and stop block come first, then the
                // ghost ship variants of the rune block, crates, barrel and chest.
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.NeutralPuzzleBox));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.PuzzleStopBlock01));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.PuzzleRuneBlock01_GhostShip));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.GhostShip_LivingPainting));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_GhostShip));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Crate_GhostShipB));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.Barrel_GhostShip));
                PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_DynEnvironment(enMyNewRegion, DynamicEnvironmentCodex.ObjectTypes.MultiplayerChest_GhostShip_GhostChest));

                //Sprites
                lstPaths = __LevelLoading_FindAssetsInSubfolder("Sprites/Environment/Ghost Ship");
                // The Ghost Ship sprites folder is scanned for every zone of the region.
                for (int i = 0; i < lstPaths.Count; i++)
                {
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                }
                // This list holds subfolder names rather than full paths. Each name is appended to
                // the Bkg/Zone018_GhostShip/ prefix before scanning. For example, Water becomes
                // Bkg/Zone018_GhostShip/Water. The scans run in list order, and each one's paths
                // are appended before the next begins.
                List<string> lstInputPaths = new List<string>() { "PropsF1", "Water", "TwilightEffects" };

                foreach (string sstring in lstInputPaths)
                {
                    lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone018_GhostShip/" + sstring);
                    for (int i = 0; i < lstPaths.Count; i++)
                    {
                        PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                    }
                }
                #endregion

                #region Zone-Specific
                // F2Entrance reuses lstInputPaths with a new two-name list and then runs the same
                // prefix-and-scan loop.
                if (enMyNewZone == Level.ZoneEnum.GhostShip_F2Entrance)
                {
                    lstInputPaths = new List<string>() { "Stuff", "PropsF2" };

                    foreach (string sstring in lstInputPaths)
                    {
                        lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone018_GhostShip/" + sstring);
                        for (int i = 0; i < lstPaths.Count; i++)
                        {
                            PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                        }
                    }
                }
                else if (enMyNewZone == Level.ZoneEnum.GhostShip_F3EntranceHub)
                {
                    // F3EntranceHub scans four subfolders in the order listed.
                    lstInputPaths = new List<string>() { "MouthDoor", "PropsF3", "SkullSpawner", "RopeLadders" };

                    foreach (string sstring in lstInputPaths)
                    {
                        lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone018_GhostShip/" + sstring);
                        for (int i = 0; i < lstPaths.Count; i++)
                        {
                            PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                        }
                    }
                }
                else if (enMyNewZone == Level.ZoneEnum.GhostShip_FXStartingtonOutside)
                {
                    // The outside zone queues start-village house and parallax textures by path.
                    // It does not run the village folder scans that the Pillar Mountains branch
                    // uses. Paralaxie, Paral05 and Paral08 are the same paths the Pillar Mountains
                    // branch queues.
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus01/Hus01Spook", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus01/Hus01_Worn", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus02/Hus02", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus02/Hus02_Worn", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus03/Hus03", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Hus03/Hus03_Worn", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Paralaxie", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Paral05", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/Paral08", contRegionContent));
                    PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture("Bkg/StartVillage/paralparal-oxy", contRegionContent));
                    // A one-element list, so the loop below makes a single scan of the ZoneX
                    // subfolder.
                    lstInputPaths = new List<string>() { "ZoneX" };

                    foreach (string sstring in lstInputPaths)
                    {
                        lstPaths = __LevelLoading_FindAssetsInSubfolder("Bkg/Zone018_GhostShip/" + sstring);
                        for (int i = 0; i < lstPaths.Count; i++)
                        {
                            PreloadingList.Add(new LevelMaster.PreContentLoader.LoadObject_Texture(lstPaths[i], contRegionContent));
                        }
                    }
                }
                #endregion
            }
            #endregion

            // This exit is reached when no branch added anything: Winterland always, Evergrind
            // West outside the barn zone, and any region with no branch in the chain. Both flags
            // are cleared and the method returns before the load loop. PreLoadProgress is not
            // written on this path and keeps its last value.
            if (PreloadingList.Count == 0)
            {
                // The chat message is sent only when CAS.DebugAssert(true) returns true. String
                // concatenation calls ToString on the boxed zone argument, so the text ends with
                // the zone's enum name.
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Nothing to preload for " + enNewZone);
                }
                this.xLevelMaster.bInPreContentLoad = false;
                LevelMaster.IsPreLoaderThread = false;
                return;
            }


            // The loop resumes from whatever Preloader.iLoadedIndex holds and runs until that
            // index reaches the list's count, or until bPleaseExitPreContentLoading is set. Both
            // conditions are checked only at the top of each pass. An item already inside
            // DoTheLoad therefore finishes before an exit request takes effect.
            while (!this.xLevelMaster.bPleaseExitPreContentLoading && Preloader.iLoadedIndex < PreloadingList.Count)
            {
                // While bIsUnloading is true, the body does nothing and the loop tests its
                // conditions again straight away. The index and progress stay where they are until
                // unloading ends or an exit is requested.
                if (!this.xLevelMaster.bIsUnloading)
                {
                    // Items are loaded strictly in list order, one per pass. No try block
                    // surrounds this call, so an exception from DoTheLoad leaves the method with
                    // bInPreContentLoad and IsPreLoaderThread still true.
                    PreloadingList[Preloader.iLoadedIndex].DoTheLoad();
                    // The index moves forward only after DoTheLoad returns. Progress therefore
                    // counts completed items, not started ones.
                    Preloader.iLoadedIndex++;
                    // The float cast avoids integer division, which would give 0 until the last
                    // item. For example, with 40 items, after the tenth load the progress is 10/40
                    // = 0.25, and it reaches 1.0 only after the fortieth. An exit request leaves
                    // it below 1.
                    LevelMaster.PreLoadProgress = (float)Preloader.iLoadedIndex / PreloadingList.Count;
                }
            }
            
            // Reached both after a full run and after an exit request. Both flags are cleared
            // either way, so bInPreContentLoad alone does not tell callers whether every item was
            // loaded.
            this.xLevelMaster.bInPreContentLoad = false;
            LevelMaster.IsPreLoaderThread = false;
            CAS.DebugAssert(true);
        }
    }
}
