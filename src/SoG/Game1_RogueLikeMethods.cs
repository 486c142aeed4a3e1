/*
 * Builds the fight for a roguelike boss room. A long if/else chain on the current room's
 * enBossEncounter picks the set-up, and the final else builds a Papa Slime or Red Papa Slime
 * fight. Each branch creates an OpenGatesAtEnemyClear bagman, sets its par time and attaches to it
 * the enemies it spawns, plus any gate colliders and blockade effects it places; most branches
 * also set bDisallowZoning and a cutscene to play on load. Enemy health, attack and elite status
 * are scaled from iPlayersInRun, CAS.NumberOfPlayers and CAS.DifficultySetting, and loot tables,
 * bonus money, named entities and extra bagmen tie each fight into the session and level. Once the
 * branch is done, an arena-practice run sends its exits and its game-over target to
 * RogueLike_NewArcadia and empties the enemies' loot tables.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bagmen;
using Microsoft.Xna.Framework.Media;


namespace SoG 
{
    public partial class Game1
    {
        /// <summary>
        /// iMidX, iMidY, iTop, iBottom, iLeft and iRight are the arena edges and centre that the
        /// generic set-ups use to place gate colliders, blockade rows and some spawn points. iFloor
        /// is read only by the BlackFerrets branch. Every branch reads
        /// xGameSessionData.xRogueLikeSession.xCurrentRoom, so the session's current room must
        /// already be the boss room when this runs. Only the first matching encounter branch runs,
        /// and then the arena-practice block after the chain.
        /// </summary>
        public void _RogueLike_InitBossRoom(int iFloor, int iRandSeed, int iMidY, int iMidX, int iTop, int iBottom, int iLeft, int iRight)
        {
            // Bee hive fight: a Rabbi, two Green Slimes and two Bee Hives, all attached to one
            // gate bagman. Extra players turn these adds into elites one by one instead of adding
            // more enemies.
            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.BeeHive)
            {
                // The bagman is registered with the entity master before anything is attached to
                // it. Every later AttachEnemy call in this branch feeds the same instance.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                // The smallest par time in the file; the single-boss early fights use 1200, while
                // the late multi-phase fights go up to 18000.
                xBag.iParTime = 1200;

                // The room's own seed picks the rock layout. For a non-negative seed, % 4 gives 0
                // to 3; for example, seed 4711 gives 3. A negative seed would give a value from -3
                // to 0, because C# keeps the sign of the dividend.
                this._RogueLike_PillarMountainRocks(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4);

                // Zoning is blocked for the whole fight, and the fight-begin cutscene is queued to
                // play when the level finishes loading.
                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // Coin flip from the level-load generator, not the visual one. It decides which of
                // the two hives below gets the treasure drop, so exactly one of them carries it
                // whatever the result.
                bool bRabbiNotTheOriginalBoss = RogueLikeMode.randLevelLoadStuff.Next(2) == 0;
                // The Rabbi spawns near the room's centre line with animation 2 forced unless it
                // is already playing.
                Enemy eRabbi = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(325f, 217f),1,0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eRabbi.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                // Money scales with the floor: on floor 3 the Rabbi gives 45, each slime 30 and
                // each hive 80 (3 * 10 + 50).
                eRabbi.iBonusMoney = xGameSessionData.xRogueLikeSession.iCurrentFloor * 15;

                xBag.AttachEnemy(eRabbi);

                // Elite upgrades are handed out by player count: 2+ players makes the Rabbi elite,
                // 3+ the first slime, and 4+ both the second slime and the second hive. The first
                // hive is never made elite.
                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 2)
                {
                    this._Enemy_MakeElite(eRabbi);
                }
                
                Enemy eGreenSlime = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(300f, 194f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eGreenSlime.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                eGreenSlime.iBonusMoney = xGameSessionData.xRogueLikeSession.iCurrentFloor * 10;

                xBag.AttachEnemy(eGreenSlime);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 3)
                {
                    this._Enemy_MakeElite(eGreenSlime);
                }

                eGreenSlime = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(352f, 194f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eGreenSlime.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                eGreenSlime.iBonusMoney = xGameSessionData.xRogueLikeSession.iCurrentFloor * 10;

                xBag.AttachEnemy(eGreenSlime);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 4)
                {
                    this._Enemy_MakeElite(eGreenSlime);
                }

                // Each hive has its BeeHiveAI pointed at this gate bagman right after spawning;
                // the as-cast assumes the BeeHive type always gets a BeeHiveAI behaviour.
                Enemy eBeehive = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BeeHive, new Vector2(210f, 167f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eBeehive.iBonusMoney = xGameSessionData.xRogueLikeSession.iCurrentFloor * 10 + 50;
                ((eBeehive.xBehaviour as Behaviours.BeeHiveAI)).xBagMan = xBag;
                // Both hives carry the same essence entry (5000), so each hive rolls for essence
                // on its own.
                eBeehive.lxLootTable.Add(new DropChance(5000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                xBag.AttachEnemy(eBeehive);

                // When the coin flip is true, the first hive gets the treasure. Otherwise the
                // second hive gets it below, at the same 100000 chance value.
                if (bRabbiNotTheOriginalBoss)
                {
                    eBeehive.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));
                }

                eBeehive = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BeeHive, new Vector2(415f, 167f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eBeehive.iBonusMoney = xGameSessionData.xRogueLikeSession.iCurrentFloor * 10 + 50;
                ((eBeehive.xBehaviour as Behaviours.BeeHiveAI)).xBagMan = xBag;
                eBeehive.lxLootTable.Add(new DropChance(5000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                xBag.AttachEnemy(eBeehive);

                // Only the second hive can become elite, and only with four or more players.
                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 4)
                {
                    this._Enemy_MakeElite(eBeehive);
                }

                if (!bRabbiNotTheOriginalBoss)
                {
                    eBeehive.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.VilyaSolo)
            {
                // Solo Vilya fight: one boss at a fixed position. Its health is halved and it gets
                // a guaranteed-style treasure plus an optional quest item.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                xBag.iParTime = 1200;


                this._RogueLike_PillarMountainRocks(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4);

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // Vilya spawns at fixed coordinates rather than relative to the arena bounds, and
                // her behaviour is switched on at once.
                Enemy eVilala = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(380f, 150f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eVilala.xBehaviour.bActive = true;
                eVilala.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                // Halving the base max HP comes before iHP is assigned, so the fight starts at
                // whatever iMaxHP reports for the halved base. With a base of 3000, she starts at
                // the value derived from 1500.
                eVilala.xBaseStats.iBaseMaxHP /= 2;
                eVilala.xBaseStats.iHP = eVilala.xBaseStats.iMaxHP;
                eVilala.lxLootTable.Add(new DropChance(10000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                // bDropsAnyLoot is set before the treasure entry is added; the essence entry above
                // uses 10000 as its chance value.
                eVilala.bDropsAnyLoot = true;
                eVilala.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));
                // The carpenter hammer is added only while that quest is active and no quest item
                // has been completed during this run, so it stops appearing once
                // bQuestCompletedDuringRun is set.
                if (xGlobalData.xLocalRoguelikeData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_FindCarpenterHammer && !xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun)
                {
                    eVilala.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Special_CarpenterHammer, 1));
                }

                // Fixed bonus money, not scaled by floor as in the bee hive fight.
                eVilala.iBonusMoney = 100;

                xBag.AttachEnemy(eVilala);


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Halloweed)
            {
                // Halloweed fight: one plant boss with its own mini-boss HP bar, up to two elite
                // slimes for extra players, and twelve bed fires ringing the arena.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                xBag.iParTime = 1200;


                this._RogueLike_PillarMountainRocks(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4);

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // The boss spawns at the top middle. Its attack is halved and its movement speed
                // is set to a flat 1.5, replacing whatever the codex gave it.
                Enemy eHW = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Halloweed, new Vector2(320f, 100f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eHW.xBehaviour.bActive = true;
                eHW.xBaseStats.iBaseATK /= 2;
                eHW.xBaseStats.fMovementSpeed = 1.5f;
                eHW.lxLootTable.Add(new DropChance(10000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                // Hit names are turned off and a fixed display name is set instead; the HP bar
                // below has its own separate name override.
                eHW.bDisplayNameOnHit = false;
                eHW.sOverrideName = "The Helloweed";

                eHW.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));

                // The HP bar is built against the region content manager, with 211 as its third
                // argument. It is registered with the GUI renderer only after its name is set.
                MiniBossHPRenderComponent hPRenderComponent = new MiniBossHPRenderComponent(eHW, this.xLevelMaster.contRegionContent, 211);
                // The name text is fetched first. bNameOverrideTranslated is raised only when a
                // translation exists, but sNameOverride is assigned the fetched text in both
                // cases.
                string translatedname = CAS.GetLibraryText("Enemies", "Helloweed_Name");
                if (CAS.TranslationExists("Enemies", "Helloweed_Name"))
                {
                    hPRenderComponent.bNameOverrideTranslated = true;
                }
                hPRenderComponent.sNameOverride = translatedname;
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(hPRenderComponent);

                eHW.iBonusMoney = 100;

                xBag.AttachEnemy(eHW);

                
                // Player scaling here adds enemies instead of upgrading existing ones: 2 players
                // add one elite Green Slime, 3+ add a second. Both reuse the eHW variable after
                // the boss is fully set up.
                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 2)
                {
                    eHW = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(258f, 136f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                    this._Enemy_MakeElite(eHW);
                    xBag.AttachEnemy(eHW);
                }

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 3)
                {
                    eHW = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(244f, 179f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                    this._Enemy_MakeElite(eHW);
                    xBag.AttachEnemy(eHW);
                }


                // Twelve bed fires in two mirrored arcs: six on the left, between x 190 and 257,
                // and six on the right, between x 399 and 471. All are spawned as dynamic
                // environment objects and are not attached to the bagman.
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(255f, 100f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(219f, 117f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(191f, 153f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(190f, 190f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(217f, 221f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(257f, 245f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(412f, 99f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(449f, 121f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(471f, 151f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(469f, 191f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(438f, 221f));
                this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BossBedFire, new Vector2(399f, 237f));

                

            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.WhiteRabbyAndFriends)
            {
                // White Rabby fight: a boss with an elite aura plus five small enemies. All six
                // share one combined HP bar and are all attached to the gate bagman.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                // Longer par time than the single-boss fights above (1800 against 1200).
                xBag.iParTime = 1800;

                // Four gate colliders hug the arena edges. The top and bottom ones are 100 wide
                // and 50 deep, centred on iMidX; the left and right ones are 50 wide and 100 tall,
                // centred on iMidY. With iMidX 320 and iTop 40, the top collider covers x 270 to
                // 369 and y -10 to 39.
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iTop - 50, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iBottom, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iLeft - 50, iMidY - 50, 50, 100)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iRight, iMidY - 50, 50, 100)));

                

                // The top blockade row is built unconditionally: six effects at x = iMidX - 45 +
                // 15 * i, which is iMidX - 45 to iMidX + 30, each dropped 0 to 9 pixels below iTop
                // - 10. The jitter comes from CAS.RandomInVisual, so it never advances
                // RogueLikeMode.randLevelLoadStuff.
                for (int i = 0; i < 6; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iTop - 10 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // The bottom, east and west rows are added only when the room has a neighbour on
                // that side. Sides with no room get a collider but no visible blockade.
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iBottom +17 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                // East and west use five effects stacked vertically at y = iMidY - 20 + 10 * i,
                // from iMidY - 20 to iMidY + 20, with a random 0 to 9 horizontal offset.
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iRight + 5 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iLeft - 15 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // Collects every enemy of this fight so the combined HP bar at the end can track
                // them as one pool.
                List<Enemy> _lenGreenSlimePrison = new List<Enemy>();

                // The boss spawns just below the top edge (iTop + 20) and is active at once.
                Enemy _consider2 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RabbyWhite, new Vector2(iMidX, iTop + 20), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                _consider2.xBehaviour.bActive = true;
                _consider2.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                _consider2.lxLootTable.Add(new DropChance(10000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                _consider2.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));
                // An elite buff effect is spawned at the boss and given the boss's render
                // transform. A watcher then binds the effect to that enemy.
                SortedAnimated _consider3 = _EffectMaster_AddEffect(new SortedAnimated(_consider2.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BuffEffectEliteEnemy, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _consider3.xRenderComponent.xTransform = _consider2.xRenderComponent.xTransform;
                _EntityMaster_AddWatcher(new Watchers.EnemyAttachedEffectWatcher(_consider2, _consider3), true);
                _consider2.iBonusMoney = 100;
                // The boss is made elite with false as the second argument. The Clear below then
                // empties its whole loot table, including the essence and treasure entries added a
                // few lines above.
                this._Enemy_MakeElite(_consider2, false);

                _consider2.lxLootTable.Clear(); // Elite has no loot!

                xBag.AttachEnemy(_consider2);
                _lenGreenSlimePrison.Add(_consider2);


                // The five adds line up in a row 60 pixels below iTop, 25 apart: x from iMidX - 50
                // to iMidX + 50. Each carries a small essence entry (100).
                _consider2 = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(iMidX - 50, iTop + 60), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                _consider2.lxLootTable.Add(new DropChance(100, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                xBag.AttachEnemy(_consider2);
                _lenGreenSlimePrison.Add(_consider2);

                // Elite thresholds per add: the Green Slime at 2+ players, the Rabbi at 3+, the
                // Bee at 4+. The Boar and the last add are never made elite.
                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 2)
                {
                    this._Enemy_MakeElite(_consider2);
                }


                _consider2 = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(iMidX - 25, iTop + 60), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                _consider2.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                _consider2.lxLootTable.Add(new DropChance(100, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                xBag.AttachEnemy(_consider2);
                _lenGreenSlimePrison.Add(_consider2);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 3)
                {
                    this._Enemy_MakeElite(_consider2);
                }

                _consider2 = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(iMidX, iTop + 60), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                _consider2.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                _consider2.lxLootTable.Add(new DropChance(100, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                xBag.AttachEnemy(_consider2);
                _lenGreenSlimePrison.Add(_consider2);


                _consider2 = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(iMidX + 25, iTop + 60), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                _consider2.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                _consider2.lxLootTable.Add(new DropChance(100, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                xBag.AttachEnemy(_consider2);
                _lenGreenSlimePrison.Add(_consider2);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun >= 4)
                {
                    this._Enemy_MakeElite(_consider2);
                }


                _consider2 = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(iMidX + 50, iTop + 60), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                EnemyCodex.EnemyTypes ____consider = EnemyCodex.EnemyTypes.Blomma;
                _consider2 = this._EntityMaster_AddEnemy(____consider, new Vector2(iMidX, iMidY), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                _consider2.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                _consider2.lxLootTable.Add(new DropChance(100, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                xBag.AttachEnemy(_consider2);
                _lenGreenSlimePrison.Add(_consider2);

                // The combined bar takes the whole list built above, so its health total covers
                // all six enemies. Its name follows the same translate-then-override pattern as
                // the other bars.
                CombinedHealthHPRenderComponent _consider4 = new CombinedHealthHPRenderComponent(CAS.GlobalContent, _lenGreenSlimePrison);
                string translatedname = CAS.GetLibraryText("Enemies", "TheZoo_Name");
                if (CAS.TranslationExists("Enemies", "TheZoo_Name"))
                {
                    _consider4.bNameOverrideTranslated = true;
                }
                _consider4.sNameOverride = translatedname;
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(_consider4);
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.VilyaElite)
            {
                // Elite Vilya fight: Vilya with a red charge aura, raised speed and fixed HP
                // scaled per player, plus Teddy and Freddy as elite brawlers. Par time is 3000.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                xBag.iParTime = 3000;

                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iTop - 50, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iBottom, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iLeft - 50, iMidY - 50, 50, 100)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iRight, iMidY - 50, 50, 100)));



                for (int i = 0; i < 6; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iTop - 10 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iBottom + 17 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iRight + 5 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iLeft - 15 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // Unlike the solo fight, Vilya spawns relative to the arena centre, 30 pixels
                // above iMidY.
                Enemy eVilala = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(iMidX, iMidY - 30), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eVilala.xBehaviour.bActive = true;
                eVilala.bDropsAnyLoot = true;
                eVilala.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                eVilala.bDisplayNameOnHit = false;

                eVilala.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));
                // The stonecutter materials quest item is added under the same rule as the
                // carpenter hammer: quest active and nothing completed this run.
                if (xGlobalData.xLocalRoguelikeData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_FindStonecutterMaterials && !xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun)
                {
                    eVilala.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Special_StonecutterMaterials, 1));
                }


                // The red charge effect is spawned at Vilya and given her render transform; no
                // watcher is registered for it here.
                SortedAnimated _consider2 = _EffectMaster_AddEffect(new SortedAnimated(eVilala.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _consider2.xRenderComponent.xTransform = eVilala.xRenderComponent.xTransform;

                // Health is overwritten, not multiplied: 1650 + 600 per player in the run. One
                // player gives 2250, four give 4050. iHP and iBaseMaxHP get the same value in one
                // chained assignment.
                eVilala.xBaseStats.iHP = eVilala.xBaseStats.iBaseMaxHP = 1650 + 600 * xGameSessionData.xRogueLikeSession.iPlayersInRun;
                // Speed is raised by 60% first, and the boosted value is then stored in
                // VilyaTheFirst.fOriginalMoveSpeed. Swapping these two lines would record the
                // unboosted speed. The cast assumes Vilya's behaviour is VilyaTheFirst.
                eVilala.xBaseStats.fBaseMoveSpeed *= 1.6f;
                (eVilala.xBehaviour as Behaviours.VilyaTheFirst).fOriginalMoveSpeed = eVilala.xBaseStats.fBaseMoveSpeed;
                eVilala.iBonusMoney = 100;
                // The elite upgrade comes after the HP and speed changes, so it starts from the
                // values set above.
                this._Enemy_MakeElite(eVilala, false);

                xBag.AttachEnemy(eVilala);

                // Teddy gets a fresh TediBrawler behaviour before bActive is set. Setting bActive
                // first would only have touched the behaviour being thrown away.
                eVilala = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Teddy, new Vector2(iMidX - 40, iMidY - 40), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eVilala.xBehaviour = new Behaviours.TediBrawler(eVilala);
                // Fixed HP of 600 + 250 per player (1 player: 850, 4 players: 1600), flat attack 6
                // and move speed 1.2. Freddy below uses the same numbers.
                eVilala.xBaseStats.iHP = eVilala.xBaseStats.iBaseMaxHP = 600 + 250 * xGameSessionData.xRogueLikeSession.iPlayersInRun;
                eVilala.xBaseStats.iBaseATK = 6;
                eVilala.xBehaviour.bActive = true;
                eVilala.xBaseStats.fBaseMoveSpeed = 1.2f;
                eVilala.xRenderComponent.SwitchAnimation(6);
                eVilala.bDropsAnyLoot = true;
                this._Enemy_MakeElite(eVilala, false);

                xBag.AttachEnemy(eVilala);

                // Freddy mirrors Teddy 40 pixels to the right of centre, with the same brawler
                // behaviour, stats and elite upgrade.
                eVilala = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Freddy, new Vector2(iMidX + 40, iMidY - 40), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eVilala.xBehaviour = new Behaviours.TediBrawler(eVilala);
                eVilala.xBaseStats.iHP = eVilala.xBaseStats.iBaseMaxHP =  600 + 250 * xGameSessionData.xRogueLikeSession.iPlayersInRun;
                eVilala.xBaseStats.iBaseATK = 6;
                eVilala.xBehaviour.bActive = true;
                eVilala.xBaseStats.fBaseMoveSpeed = 1.2f;
                eVilala.xRenderComponent.SwitchAnimation(6);
                eVilala.bDropsAnyLoot = true;
                this._Enemy_MakeElite(eVilala, false);

                xBag.AttachEnemy(eVilala);

                

            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.RegularGigaSlime
                || xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.RedGigaSlime)
            {
                // Three effects are created at the origin and stored as named entities
                // GuestOrSign02 to 04. The boss goes under GuestOrSign01 below, so other code can
                // look all four up by these keys.
                SortedAnimated _consider2 = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.MagicBlackFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign02, _consider2);

                _consider2 = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathEffectLights, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign03, _consider2);

                _consider2 = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathExplosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign04, _consider2);

                // The gate bagman here is added with 10 as its second argument, where most
                // branches use 0, 1 or 2.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 10);

                // Par time 2600, raised to 4000 for the red variant.
                xBag.iParTime = 2600;
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.RedGigaSlime)
                {
                    xBag.iParTime = 4000;
                }
                // Gate colliders here are 200 deep instead of 50. For iTop 40, the top one runs
                // from y -160 to 39, covering a far deeper band past each edge.
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iTop - 200, 100, 200)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iBottom, 100, 200)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iLeft - 200, iMidY - 50, 200, 100)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iRight, iMidY - 50, 200, 100)));



                for (int i = 0; i < 6; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iTop - 10 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iBottom + 17 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iRight + 5 + CAS.RandomInVisual.Next(10)),(iMidY-20 + 10*i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iLeft - 15 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                
                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                Enemy eGorp;
                

                // The red variant keeps its codex behaviour but has its base HP halved; the
                // regular one gets a new PapaSlime behaviour at full codex HP. Both get base DEF
                // 15.
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.RedGigaSlime)
                {
                    eGorp = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedPapaSlime, new Vector2(iMidX, iTop + 70), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                    eGorp.xBaseStats.iBaseMaxHP /= 2;
                    eGorp.xBaseStats.iHP = eGorp.xBaseStats.iMaxHP;
                    eGorp.xBaseStats.iBaseDEF = 15;
                }
                else
                {
                    eGorp = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PapaSlime, new Vector2(iMidX, iTop + 70), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                    eGorp.xBehaviour = new Behaviours.PapaSlime(eGorp);
                    eGorp.xBaseStats.iBaseDEF = 15;
                }
                // bActive is set after the possible behaviour swap above, so it lands on the
                // behaviour that will actually run.
                eGorp.xBehaviour.bActive = true;
                eGorp.bDropsAnyLoot = true;
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign01, eGorp);

                eGorp.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));
                // The giant slime essence is added only for its quest, under the same
                // active-and-not-yet-completed rule as the other quest items.
                if (xGlobalData.xLocalRoguelikeData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_GiantsEssenceForPlott && !xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun)
                {
                    eGorp.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Special_GiantSlimeEssence, 1));
                }

                // A second bagman is created with the boss cast to Boss; the cast assumes both
                // slime types spawn as Boss instances.
                Bagmen.RogueLikePapaSlimeBag xPapaSlimeBag = new Bagmen.RogueLikePapaSlimeBag(eGorp as Boss);
                this._EntityMaster_AddBagman(xPapaSlimeBag, 0);

                // A scene trigger is tied to this one enemy and the _RogueLike_PapaSlime flag; the
                // flag is not set here.
                this.xLevelMaster.lxSceneTriggers.Add(new EnemyDeadFlagTrigger(false, FlagCodex.FlagID._RogueLike_PapaSlime, 0, new Enemy[]{ eGorp }));


                eGorp.iBonusMoney = 100;

                xBag.AttachEnemy(eGorp);
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.TerrorWeed)
            {
                // Terror Weed fight: a scaled-up plant boss with a named HP bar and two
                // Scarecrows, using the standard gates and blockades.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                xBag.iParTime = 2600;

                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iTop - 50, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iBottom, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iLeft - 50, iMidY - 50, 50, 100)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iRight, iMidY - 50, 50, 100)));



                for (int i = 0; i < 6; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iTop - 10 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iBottom + 17 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iRight + 5 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iLeft - 15 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // The boss spawns at a fixed x of 320 and 80 above iMidY.
                Enemy eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TerrorWeed, new Vector2(320f, iMidY - 80), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(20000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                // HP grows by 30% plus 20% per player, truncated to int: a 1000 base gives 1500
                // with 1 player and 2100 with 4. iHP is then set from the new base max.
                eWeed.xBaseStats.iBaseMaxHP += (int)(eWeed.xBaseStats.iBaseMaxHP * (0.30f + 0.20f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                eWeed.xBaseStats.iHP = eWeed.xBaseStats.iBaseMaxHP;

                eWeed.iBonusMoney = 500;
                // Hit names are off because the dedicated HP bar below shows the name.
                eWeed.bDisplayNameOnHit = false;

                xBag.AttachEnemy(eWeed);

                eWeed.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));


                // Built with the level master's region content, fetched through
                // Program.GetTheGame(), and registered only after the name override is set.
                MiniBossHPRenderComponent hPRenderComponent = new MiniBossHPRenderComponent(eWeed, Program.GetTheGame().xLevelMaster.contRegionContent, 211);
                string translatedname = CAS.GetLibraryText("Enemies", "Terrorweed_Name");
                if (CAS.TranslationExists("Enemies", "Terrorweed_Name"))
                {
                    hPRenderComponent.bNameOverrideTranslated = true;
                }
                hPRenderComponent.sNameOverride = translatedname;
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(hPRenderComponent);

                // Two Scarecrows flank the boss 40 pixels above iMidY, at x 300 and 340, each
                // worth 20 money and a small essence entry (1000).
                eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Scarecrow, new Vector2(300f, iMidY-40), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(1000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eWeed.iBonusMoney = 20;
                
                xBag.AttachEnemy(eWeed);

                // Scarecrows become elite only with more than three players, so in practice at
                // four.
                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 3)
                {
                    this._Enemy_MakeElite(eWeed, false);
                }


                eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Scarecrow, new Vector2(340f, iMidY - 40), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(1000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eWeed.iBonusMoney = 20;

                xBag.AttachEnemy(eWeed);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 3)
                {
                    this._Enemy_MakeElite(eWeed, false);
                }


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.PumpKing)
            {
                // Pumpking fight: the same frame as Terror Weed, but with difficulty-scaled boss
                // HP and four Pumpkin adds.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                xBag.iParTime = 2600;

                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iTop - 50, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iBottom, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iLeft - 50, iMidY - 50, 50, 100)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iRight, iMidY - 50, 50, 100)));



                for (int i = 0; i < 6; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iTop - 10 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iBottom + 17 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iRight + 5 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iLeft - 15 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                Enemy eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Pumpking, new Vector2(320f, iMidY - 60), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(20000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                // Player scaling is applied first, then a difficulty factor: ×1.28 on setting 0
                // and ×1.15 on setting 1; higher settings get no extra factor. Example: base 1000,
                // 2 players gives 1700, then ×1.28 gives 2176 at setting 0.
                eWeed.xBaseStats.iBaseMaxHP += (int)(eWeed.xBaseStats.iBaseMaxHP * (0.3f + 0.2f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                if (CAS.DifficultySetting == 0)
                {
                    eWeed.xBaseStats.iBaseMaxHP = (int)(eWeed.xBaseStats.iBaseMaxHP * 1.28f); // Normal
                }
                else if (CAS.DifficultySetting == 1)
                {
                    eWeed.xBaseStats.iBaseMaxHP = (int)(eWeed.xBaseStats.iBaseMaxHP * 1.15f); // Cursed
                }
                // iHP is set only after every multiplier, so the boss starts at full scaled
                // health.
                eWeed.xBaseStats.iHP = eWeed.xBaseStats.iBaseMaxHP;

                eWeed.iBonusMoney = 500;
                eWeed.bDisplayNameOnHit = false;

                eWeed.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));

                xBag.AttachEnemy(eWeed);


                MiniBossHPRenderComponent hPRenderComponent = new MiniBossHPRenderComponent(eWeed, Program.GetTheGame().xLevelMaster.contRegionContent, 211);
                string translatedname = CAS.GetLibraryText("Enemies", "Pumpking_Name");
                if (CAS.TranslationExists("Enemies", "Pumpking_Name"))
                {
                    hPRenderComponent.bNameOverrideTranslated = true;
                }
                hPRenderComponent.sNameOverride = translatedname;
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(hPRenderComponent);


                // Four Pumpkins in a small cluster around the boss, between x 300 and 340 and 50
                // or 60 above iMidY. Each is worth 20 money and carries a small essence entry
                // (500).
                eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Pumpkin, new Vector2(300f, iMidY - 60), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(500, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eWeed.iBonusMoney = 20;

                xBag.AttachEnemy(eWeed);


                eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Pumpkin, new Vector2(310f, iMidY - 50), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(500, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eWeed.iBonusMoney = 20;

                xBag.AttachEnemy(eWeed);


                eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Pumpkin, new Vector2(340f, iMidY - 60), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(500, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eWeed.iBonusMoney = 20;

                xBag.AttachEnemy(eWeed);


                eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Pumpkin, new Vector2(330f, iMidY - 50), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(500, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eWeed.iBonusMoney = 20;

                xBag.AttachEnemy(eWeed);



            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CrystalChallenge)
            {
                // Crystal challenge: a temple crystal boss driven by a dedicated challenge bagman
                // that wraps the gate bagman, plus forcefields and an afterglow effect.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                xBag.iParTime = 2600;

                // The crystal bagman is built and Init is called right after the spawn, before the
                // HP changes below and before the bagman is registered with the entity master.
                Enemy eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FlyingTempleChallengeCrystal, new Vector2(314f, 194f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                Bagmen.RoguelikeCrystalChallengeBagman xCrystalBagman = new Bagmen.RoguelikeCrystalChallengeBagman(eWeed as Boss, xBag);
                xCrystalBagman.Init();

                // HP scales with CAS.NumberOfPlayers rather than the run's player count: ×0.95 for
                // 1 player and ×1.65 for 2. Difficulty 0 then adds ×1.25 and difficulty 1 ×1.10.
                // Base 1000 with 1 player at difficulty 0 gives 950, then 1187.
                eWeed.xBaseStats.iBaseMaxHP = (int)(eWeed.xBaseStats.iBaseMaxHP * (0.25f + 0.7f * CAS.NumberOfPlayers));
                if (CAS.DifficultySetting == 0)
                {
                    eWeed.xBaseStats.iBaseMaxHP = (int)(eWeed.xBaseStats.iBaseMaxHP * 1.25f); // Normal
                }
                else if (CAS.DifficultySetting == 1)
                {
                    eWeed.xBaseStats.iBaseMaxHP = (int)(eWeed.xBaseStats.iBaseMaxHP * 1.10f); // Cursed
                }
                eWeed.xBaseStats.iHP = eWeed.xBaseStats.iMaxHP;
                eWeed.xBaseStats.iHP = eWeed.xBaseStats.iMaxHP;

                eWeed.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));

                // The crystal bagman is registered only after the crystal's health is final.
                _EntityMaster_AddBagman(xCrystalBagman, 1);


                // The afterglow texture is loaded from the region content and the effect is stored
                // as GuestOrSign01. Its render component is cast to
                // GlowTrailConPostRenderComponent to set the reverse counter to 130.
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = _EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/glowtrailmap2"), new Vector2(155f, 86f), new Color(52, 254, 230), 0.16f, 1, 200));
                ((this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as _Effect_GlowTrailAfterglow).xRenderComponent as GlowTrailConPostRenderComponent).iReverseCounterOverride = 130;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // Forcefield set-up receives the gate bagman here.
                this._RogueLike_FlyingFortressForcefields(0, xBag);

                eWeed.xBehaviour.bActive = true;
                // The essence entry (30000) is added after the treasure, so the table ends with
                // treasure first, then essence.
                eWeed.lxLootTable.Add(new DropChance(30000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                MiniBossHPRenderComponent hPRenderComponent = new MiniBossHPRenderComponent(eWeed, Program.GetTheGame().xLevelMaster.contRegionContent, 211);
                string translatedname = CAS.GetLibraryText("Enemies", "TheSentry_Name");
                if (CAS.TranslationExists("Enemies", "TheSentry_Name"))
                {
                    hPRenderComponent.bNameOverrideTranslated = true;
                }
                hPRenderComponent.sNameOverride = translatedname;
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(hPRenderComponent);


                this._RogueLike_FlyingFortressForcefields(0, null);


                eWeed.iBonusMoney = 250;

                xBag.AttachEnemy(eWeed);



            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Phaseman)
            {
                // Phaseman fight: the codex behaviour is swapped for RoguePhasemanAI, and a second
                // bagman drives the battle.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 1);

                xBag.iParTime = 1800;


                Enemy eWeed = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PhaseMan, new Vector2(314f, 194f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);

                // The behaviour is replaced before bActive is set further down, so activation
                // reaches the new AI.
                eWeed.xBehaviour = new Behaviours.RoguePhasemanAI(eWeed);

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // The new base max comes from iMaxHP, not iBaseMaxHP: ×1.5 for 1 player, ×1.8 for
                // 2, ×2.4 for 4. iHP is then read back from iMaxHP.
                eWeed.xBaseStats.iBaseMaxHP = (int)(eWeed.xBaseStats.iMaxHP * (1.20f + 0.30f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                eWeed.xBaseStats.iHP = eWeed.xBaseStats.iMaxHP;

                eWeed.xBehaviour.bActive = true;
                eWeed.lxLootTable.Add(new DropChance(30000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eWeed.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));



                this._RogueLike_FlyingFortressForcefields(0, xBag);


                eWeed.iBonusMoney = 250;

                xBag.AttachEnemy(eWeed);

                // Two tree sprites are loaded as statics and kept as named entities GuestOrSign05
                // and 06. The boss becomes GuestOrSign01.
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] = _LoadObject_LoadArbitraryStatic("Sprites/Environment/Ancient Temple/Trees/01b", new Vector2(570f, 162f), new Vector2(48f, 92f), 0f);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] = _LoadObject_LoadArbitraryStatic("Sprites/Environment/Ancient Temple/Trees/03a", new Vector2(107f, 293f), new Vector2(44f, 78f), 0f);
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = eWeed;

                // The battle bagman is created with the boss and added with 0, after the gate
                // bagman that was added with 1.
                Bagmen.RoguelikePhasemanBattleBagman xPhase2Bagman = new Bagmen.RoguelikePhasemanBattleBagman(eWeed);


                _EntityMaster_AddBagman(xPhase2Bagman, 0);
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Gund4m)
            {
                // Gundam fight: a head enemy and two hand enemies wired to each other and to a
                // GundamBossBagman, with crew doors, layer-switch triggers and jump-downs built
                // around them. Par time is 7200.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 1);

                xBag.iParTime = 7200;

                // A session flag is raised and the "GundamBoi" string flag is removed before any
                // boss part is created.
                xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_Gundam);

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // The boss name graphic and the screen number texture are loaded up front so they
                // are ready when the fight needs them.
                BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.GundamMain, Level.WorldRegion.NotLoaded);

                xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/BossRoom/Screen/Numbers"); // Preload!

                xGameSessionData.hsActiveStringFlags.Remove("GundamBoi");

                // The boss bagman is added first, so the hands and head below can be assigned into
                // it.
                Bagmen.GundamBossBagman eWeed = this._EntityMaster_AddBagman(new Bagmen.GundamBossBagman(), 0) as Bagmen.GundamBossBagman;

                // Both hands spawn at y 336 with a render height of -100. Their start positions
                // are set to y 296 further down.
                Enemy eHandLeft = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamHand, new Vector2(229, 336), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eHandLeft.xRenderComponent.fVirtualHeight = -100f;

                Enemy eHandRight = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamHand, new Vector2(414, 336), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eHandRight.xRenderComponent.fVirtualHeight = -100f;

                // The head is moved to collider layer 2 so its sounds stay quiet, as the trailing
                // note says, and it alone gets the treasure entry.
                Enemy eGundamMain = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamMain, new Vector2(318, 195), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eGundamMain.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 2 })); // Prevent SFX from playing
                eGundamMain.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));

                // All hand colliders are turned off and both hands are made untargetable. They are
                // tinted dark grey (55,55,55), with bAllowColorChange left on.
                eHandLeft.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                eHandRight.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                eHandLeft.xBaseStats.bUntargetable = true;
                eHandRight.xBaseStats.bUntargetable = true;

                eHandLeft.xRenderComponent.cColor = new Color(55, 55, 55);
                eHandRight.xRenderComponent.cColor = new Color(55, 55, 55);
                eHandLeft.bAllowColorChange = true;
                eHandRight.bAllowColorChange = true;

                // The boss bagman gets the head and both hand AIs; the casts assume these enemy
                // types come with GundamHeadAI and GundamHandAI. The head and hands are then
                // pointed at each other further down.
                eWeed.xHead = eGundamMain.xBehaviour as Behaviours.GundamHeadAI;
                eWeed.xLeftHand = eHandLeft.xBehaviour as Behaviours.GundamHandAI;
                eWeed.xRightHand = eHandRight.xBehaviour as Behaviours.GundamHandAI;

                eWeed.xRightHand.v2StartPos = new Vector2(414, 296);
                eWeed.xLeftHand.v2StartPos = new Vector2(229, 296);

                // Each hand reserves a dynamic ID, 8 and 9, both below the value 10 that the ID
                // pools are reset to afterwards.
                eWeed.xLeftHand.iPhasePlateReservedDynamicID = 8;
                eWeed.xRightHand.iPhasePlateReservedDynamicID = 9;

                // The game-over screen is told to prefer two Gund4m hint keys.
                Program.game.xStateMaster.xGameOverControl.SetPreferredTips(new string[] { "GameOverHintBGund4m01", "GameOverHintBGund4m02" });

                (eGundamMain.xBehaviour as Behaviours.GundamHeadAI).xLeftHand = eHandLeft.xBehaviour as Behaviours.GundamHandAI;

                (eGundamMain.xBehaviour as Behaviours.GundamHeadAI).xRightHand = eHandRight.xBehaviour as Behaviours.GundamHandAI;

                (eHandRight.xBehaviour as Behaviours.GundamHandAI).xHead = eGundamMain.xBehaviour as Behaviours.GundamHeadAI;
                (eHandLeft.xBehaviour as Behaviours.GundamHandAI).xHead = eGundamMain.xBehaviour as Behaviours.GundamHeadAI;
                (eHandLeft.xBehaviour as Behaviours.GundamHandAI).bIsRightHand = false;

                eHandLeft.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                eHandLeft.xBaseStats = eHandRight.xBaseStats;


                // Two crew doors are placed at matching spots left and right, switched to
                // animation 4 and made fully transparent.
                DynamicEnvironment deCrushDoor = this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GundamCrewDoor, new Vector2(249, 185));
                deCrushDoor.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                deCrushDoor.xRenderComponent.fAlpha = 0f;

                deCrushDoor = this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GundamCrewDoor, new Vector2(389, 185));
                deCrushDoor.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                deCrushDoor.xRenderComponent.fAlpha = 0f;




                // Three triggers switch collider layers: two mask 2 boxes near the crew doors, and
                // a large mask 1 box over the arena floor marked as the antigrav floor.
                ColliderLayerSwitchTrigger triggerd = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(new int[] { 2 }), new BoxCollider(new Rectangle(209, 161, 71, 47)));
                this.xLevelMaster.lxSceneTriggers.Add(triggerd);


                triggerd = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(new int[] { 2 }), new BoxCollider(new Rectangle(354, 164, 71, 47)));
                this.xLevelMaster.lxSceneTriggers.Add(triggerd);

                triggerd = new ColliderLayerSwitchTrigger(Utility.CreateIntMask(new int[] { 1 }), new BoxCollider(new Rectangle(135, 283, 370, 136))); // Antigrav arena floor
                this.xLevelMaster.lxSceneTriggers.Add(triggerd);





                // Two jump-downs are placed left and right with the same mask, heights and final
                // argument, and each is handed to the head AI as its left or right jump-down.
                JumpDown jDown = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.JumpDown, Vector2.Zero) as JumpDown;

                jDown.SetInfo(new Rectangle(235, 199, 30, 20), Utility.CreateIntMask(new int[] { 1 }), 0f, 310f, 2);


                (eGundamMain.xBehaviour as Behaviours.GundamHeadAI).xLeftJumpDown = jDown;

                jDown = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.JumpDown, Vector2.Zero) as JumpDown;

                jDown.SetInfo(new Rectangle(375, 199, 30, 20), Utility.CreateIntMask(new int[] { 1 }), 0f, 310f, 2);


                (eGundamMain.xBehaviour as Behaviours.GundamHeadAI).xRightJumpDown = jDown;


                // A static box on layer 2 is registered under the head, marked as stopping spew
                // from the bottom part.
                BoxCollider boxColl = new BoxCollider(new Rectangle(275, 170, 85, 35)); // Bottom part disable spew
                boxColl.ibitLayers = Utility.CreateIntMask(new int[] { 2 });
                xCollisionMaster.RegisterStaticCollider(boxColl);

                // Both ID pools are set to 10 after all scripted entities exist, so later spawns
                // continue from that value.
                DynamicEnvironment.iIDPool = 10;
                Enemy.iIDPool = 10;

                // The boss bagman is initialised only after its head, hands, start positions and
                // reserved IDs are all assigned.
                eWeed.Init();

                // Only the head is attached to the gate bagman; the hands are not.
                xBag.AttachEnemy(eGundamMain);


                this._RogueLike_FlyingFortressForcefields(0, xBag);

                // Difficulty 0 or lower raises the head's HP by 20%, for example 10000 to 12000.
                // iHP is then refilled from iMaxHP whether or not the boost applied.
                if (CAS.DifficultySetting <= 0)
                {
                    eGundamMain.xBaseStats.iBaseMaxHP = (int)(eGundamMain.xBaseStats.iBaseMaxHP * 1.2f);
                }

                eGundamMain.xBaseStats.iHP = eGundamMain.xBaseStats.iMaxHP;




            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Marino)
            {
                // Marino fight: the standard gate and blockade frame, a Marino boss with 35% more
                // HP, and a wind-spawning bagman.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 10);

                xBag.iParTime = 3000;

                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iTop - 50, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iBottom, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iLeft - 50, iMidY - 50, 50, 100)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iRight, iMidY - 50, 50, 100)));



                for (int i = 0; i < 6; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iTop - 10 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iBottom + 17 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iRight + 5 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iLeft - 15 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                Enemy eGorp;
                

                // The new base max is 1.35 times iMaxHP, truncated: 2000 becomes 2700. iHP is set
                // from iMaxHP afterwards.
                eGorp = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Marino, new Vector2(iMidX, iTop + 70), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eGorp.xBaseStats.iBaseMaxHP = (int)(eGorp.xBaseStats.iMaxHP * 1.35f);
                eGorp.xBaseStats.iHP = eGorp.xBaseStats.iMaxHP;
                eGorp.xBehaviour.bActive = true;
                eGorp.bDropsAnyLoot = true;
                // The boss is stored as GuestOrSign01 so other code can find it by that key.
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign01, eGorp);

                eGorp.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));

                eGorp.iBonusMoney = 100;



                Bagmen.SpawnWindsinRoguelikBagman.Direction windbackDir = Bagmen.SpawnWindsinRoguelikBagman.Direction.FromRight;

                int randomDir = RogueLikeMode.randLevelLoadStuff.Next(2);
                if (randomDir == 0)
                {
                    windbackDir = Bagmen.SpawnWindsinRoguelikBagman.Direction.FromTop;
                }

                windbackDir = Bagmen.SpawnWindsinRoguelikBagman.Direction.FromBothSides;

                // The wind bagman gets 180 for both iWindSpawnDelay and iDelay and is added with
                // 162 as its second argument.
                Bagmen.SpawnWindsinRoguelikBagman spawnWindcolBagman2 = new Bagmen.SpawnWindsinRoguelikBagman(windbackDir);
                spawnWindcolBagman2.iWindSpawnDelay = 180;
                spawnWindcolBagman2.iDelay = 180;

                this._EntityMaster_AddBagman(spawnWindcolBagman2, 162);


                xBag.AttachEnemy(eGorp);
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.FrostlingYeti)
            {
                // Frostling Yeti fight: a yeti boss paired with a living puzzle block. Each has
                // its own HP bar, and a watcher links the pair.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 0);

                xBag.iParTime = 4000;

                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iTop - 50, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iBottom, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iLeft - 50, iMidY - 50, 50, 100)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iRight, iMidY - 50, 50, 100)));



                for (int i = 0; i < 6; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iTop - 10 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iBottom + 17 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iRight + 5 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iLeft - 15 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);


                // The yeti spawns 50 right of centre at iTop + 20, with its attack halved and hit
                // names off.
                Enemy eForst = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.FrostlingBoss, new Vector2(iMidX + 50, iTop + 20), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eForst.xBehaviour.bActive = true;
                eForst.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                eForst.lxLootTable.Add(new DropChance(10000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eForst.bDisplayNameOnHit = false;
                eForst.xBaseStats.iBaseATK /= 2;

                // The yeti is kept in hpEnemy because eForst is reused for the puzzle block below,
                // and the pair watcher needs both.
                Enemy hpEnemy = eForst;

                // The yeti's bar is built from CAS.RegionContent and lifted 30 pixels. It is
                // registered only at the very end, after the block's bar.
                MiniBossHPRenderComponent _considerBar = new MiniBossHPRenderComponent(eForst, CAS.RegionContent, 211);
                _considerBar.v2OffsetRenderPos = new Vector2(0f, -30f);
                string _consider2 = CAS.GetLibraryText("Enemies", "Smashie_Name");
                if (CAS.TranslationExists("Enemies", "Smashie_Name"))
                {
                    _considerBar.bNameOverrideTranslated = true;
                }
                _considerBar.sNameOverride = _consider2;

                eForst.lxLootTable.Add(new DropChance(100000, xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1));

                eForst.iBonusMoney = 350;

                xBag.AttachEnemy(eForst);

                // The block spawns 50 left of centre and gets a small essence entry (100). Its
                // regular HP bar is unregistered only when one exists, so a missing bar is
                // skipped.
                eForst = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.LivingPuzzleBlock, new Vector2(iMidX - 50, iTop + 20), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eForst.lxLootTable.Add(new DropChance(100, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));
                eForst.xRenderComponent.SwitchAnimation(0);
                eForst.bDisplayNameOnHit = false;
                // No HP bar!
                if (eForst.rcRegularHPRenderComponent != null)
                {
                    eForst.rcRegularHPRenderComponent.Unregister();
                }
                xBag.AttachEnemy(eForst);

                

                // The watcher receives the yeti and the block, in that order.
                _EntityMaster_AddWatcher(new Watchers.EnemyPairMakeOtherEliteOnDefeat(hpEnemy, eForst), true);

                // The block's bar sits 5 pixels lower; together with the yeti's -30 offset, this
                // stacks the two bars.
                MiniBossHPRenderComponent _consider12 = new MiniBossHPRenderComponent(eForst, CAS.RegionContent, 211);
                _consider12.v2OffsetRenderPos = new Vector2(0f, 5f);
                string _consider22 = CAS.GetLibraryText("Enemies", "Bashie_Name");
                if (CAS.TranslationExists("Enemies", "Bashie_Name"))
                {
                    _consider12.bNameOverrideTranslated = true;
                }
                _consider12.sNameOverride = _consider22;

                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(_consider12);

                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(_considerBar);


                
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.ToyMachine)
            {
                // Toy machine room: builds the room's background, walls and window every time. The
                // machine fight itself is added only while the room is not completed.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 1);

                xBag.iParTime = 9000;

                
                // A dark rectangle of 437 by 37 is drawn at (130, 39) with virtual height 50 and
                // registered as a sorted render component.
                RectangleRenderComponent backGrounder = new RectangleRenderComponent(new Rectangle(92, 0, 437, 37), new Color(33, 35, 30));
                backGrounder.xTransform = new TransformComponent(new Vector2(130, 39));
                backGrounder.fVirtualHeight = 50f;
                Program.game.xRenderMaster.RegisterSortedRenderComponent(backGrounder);

                // The room backdrop texture is drawn below sorted components, anchored at the
                // origin.
                StaticRenderComponent staticRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/Toy Factory/rum05"), new TransformComponent(Vector2.Zero));
                staticRenderComponent.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(staticRenderComponent);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/rum05_topwall", new Vector2(114f, 116f), new Vector2(0f, 79f), 2f);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Winterland/toyfactorydoor", new Vector2(280f, 56f), Vector2.Zero, 0f);

                _LoadObject_LoadArbitraryStatic("Bkg/Zone013_Winterland/Toy Factory/Machine Room Window/Floor", new Vector2(384f, 56f), Vector2.Zero, -100f);




                // Static wall colliders close off the top band, the left and right sides, and the
                // two bottom halves around the exit. A separate box is added at y 352 below the
                // exit gap.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(44, 27, 245, 89)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(333, 27, 260, 89)));
                
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(210, 17, 245, 89)));

                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(34, 37, 30, 311)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(576, 37, 30, 311)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(51, 328, 245, 30)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(344, 328, 245, 30)));


                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(278, 352, 82, 30)));

                // The window effect is kept as GuestOrSign01 with virtual height 19; the machine
                // becomes GuestOrSign02 when the fight is built.
                SortedAnimated _consider = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(377, 100), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomWindow, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = _consider;
                _consider.xRenderComponent.fVirtualHeight = 19f;

                // A beaten machine's room is built again without its fight: the walls and exits
                // above and below stay (as the challenge rooms' set-ups keep theirs).
                if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                {
                    this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                    this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                    // The machine updates during cutscenes and is handed to the room bagman, added
                    // with 99, as an EnragedToyMachineAI.
                    Enemy eMachine = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.EnragedToyMachine, new Vector2(313f, 150f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);

                    eMachine.bUpdateInCutscene = true;

                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = eMachine;

                    Bagmen.RogueToyFactoryBossRoomBagman xBagMan = _EntityMaster_AddBagman(new Bagmen.RogueToyFactoryBossRoomBagman(), 99) as Bagmen.RogueToyFactoryBossRoomBagman;
                    xBagMan.xBoss = eMachine.xBehaviour as Behaviours.EnragedToyMachineAI;

                    // Train damage scales with CAS.NumberOfPlayers: 3000 for 1 player, 12000 for
                    // 4.
                    xBagMan.iTrainDamage = CAS.NumberOfPlayers * 3000;

                    // HP is players × 60000, plus 40000 per player when difficulty is above 1.
                    // Example: 2 players at difficulty 2 gives 2 × 100000 = 200000.
                    eMachine.xBaseStats.iBaseMaxHP = eMachine.xBaseStats.iHP = CAS.NumberOfPlayers * (60000 + (CAS.DifficultySetting > 1? 40000: 0));
                    eMachine.xRenderComponent.SwitchAnimation(0);

                    eMachine.xBehaviour.bActive = true;
                    (eMachine as Boss).EnterBattle();

                    xBag.AttachEnemy(eMachine);

                    // The room bagman gets instruction 19 after the machine is attached and has
                    // entered battle.
                    xBagMan.OnInstruction(19, new float[0]);
                }

                // Gate Windows:
                this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(384, 56), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomMachinery, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // These two machinery effects are added whether or not the room is completed.
                this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(424, 93), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomMachinery_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


               // Two exits are added in both cases: a transfer field at the top and a south field
               // at the bottom. The arena-practice block below can redirect the transfer one.
               xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(286, 104, 50, 12), Level.ZoneEnum.RogueLike_Transfer, 0));
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 342, 52, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SummerAndAutumn)
            {
                // Summer and Autumn fight: two fae bosses with equal HP, driven by a fae battle
                // bagman and sharing the level's season-change bagman.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 3000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                // Uses its own fight-begin cutscene instead of the shared roguelike one.
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_SummerAndAutumnFightBegin);

                // An existing season-change bagman is reused when there is one; a new one is added
                // only if none is registered, so there is never a second.
                Bagmen.SeasonChangeBagman xSeasonCollBag = this._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                if (xSeasonCollBag == null)
                {
                    xSeasonCollBag = new SeasonChangeBagman();
                    this._EntityMaster_AddBagman(xSeasonCollBag, 0);
                }


                // Both fae are cast to Boss right away, so these types must spawn as Boss. They
                // are stored under their fae keys in the named entities.
                Boss xSummer = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SummerFae, new Vector2(289f, 250f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]) as Boss;
                Boss xAutumn = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.AutumnFae, new Vector2(339f, 250f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]) as Boss;
                xSummer.xRenderComponent.SwitchAnimation(0);
                xAutumn.xRenderComponent.SwitchAnimation(0);

                this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn] = xAutumn;
                this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Summer] = xSummer;

                // Summer's HP is scaled by 1.40 plus 0.3 per difficulty step (×1.4 at 0, ×2.0 at
                // 2), and Autumn is set to Summer's result. A base of 5000 at difficulty 1 gives
                // 8500 for both.
                xSummer.xBaseStats.iBaseMaxHP = (int)(xSummer.xBaseStats.iBaseMaxHP * (1.40f + CAS.DifficultySetting * 0.3f));
                xSummer.xBaseStats.iBaseMaxHP = xSummer.xBaseStats.iHP = xSummer.xBaseStats.iBaseMaxHP;

                xAutumn.xBaseStats.iBaseMaxHP = xAutumn.xBaseStats.iHP = xSummer.xBaseStats.iBaseMaxHP;

                // The par time of 3000 becomes 4500 above difficulty 1, by integer halving.
                if (CAS.DifficultySetting > 1)
                {
                    // Also 50% more timerjust for cursed for the other combat
                    xBag.iParTime += xBag.iParTime / 2;
                }

                // With more than one player, both HP values are rescaled from Summer's by 0.15 +
                // 0.85 per player: ×1.85 for 2, ×2.7 for 3. Both fae always end with the same HP.
                if (CAS.NumberOfPlayers > 1)
                {
                    int _consider = (int)(xSummer.xBaseStats.iBaseMaxHP * (0.15f + 0.85f * CAS.NumberOfPlayers));

                    xSummer.xBaseStats.iBaseMaxHP = xSummer.xBaseStats.iHP = _consider;
                    xAutumn.xBaseStats.iBaseMaxHP = xAutumn.xBaseStats.iHP = _consider;
                }

                // The battle bagman takes Autumn's behaviour first, then Summer's.
                Bagmen.RogueFaeElderBattleBagman _consider3 = new RogueFaeElderBattleBagman(xAutumn.xBehaviour, xSummer.xBehaviour);
                this._EntityMaster_AddBagman(_consider3, 1);

                xBag.AttachEnemy(xSummer);
                xBag.AttachEnemy(xAutumn);
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SeasonHydras)
            {
                // Season hydras: three hydras that start underwater at staggered times, with
                // arranged HP bars, a hydra bagman, a fixed camera and two season orbs.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 9000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;

                Bagmen.SeasonChangeBagman xSeasonCollBag = this._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                if (xSeasonCollBag == null)
                {
                    xSeasonCollBag = new SeasonChangeBagman();
                    this._EntityMaster_AddBagman(xSeasonCollBag, 0);
                }

                // Each hydra is added to the season-change bagman and drawn behind dynamic
                // environment. Its combat colliders are turned off, and it is kept out of network
                // instantiation.
                Enemy eSummerHydra = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Summer, new Vector2(322f, 210f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                Behaviours.SeasonHydraAI bSummerHydraAI = eSummerHydra.xBehaviour as Behaviours.SeasonHydraAI;
                bSummerHydraAI.InitBallzAndStuff(eSummerHydra.xTransform.v2Pos);
                xSeasonCollBag.AddAffectedEntity(eSummerHydra);
                xSeasonCollBag.dxenAffectedEntities[eSummerHydra] = RenderMaster.PlayfieldRenderPass.BehindDynamicEnvironment;
                // Underwater delays are staggered 0, 40 and 80 for Summer, Autumn and Winter.
                bSummerHydraAI.Underwater(0);


                (((eSummerHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).v2OffsetRenderPos = new Vector2(0f, 0f);
                // leftPush and rightPush stay 0 unless Summer's name has a translation and the
                // SmallTitle font exists. Otherwise the bars keep the default offsets 0, -200 and
                // 200.
                int leftPush = 0;
                int rightPush = 0;
                if (CAS.TranslationExists("Enemies", eSummerHydra.xEnemyDescription.sNameLibraryHandle) && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    int compromiseFor = 10;

                    // numWidth is the measured name width plus 10. With a width of 70, numWidth is
                    // 80: Summer's bar moves 40 right, leftPush becomes -90 and rightPush 90.
                    int numWidth = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", eSummerHydra.xEnemyDescription.sNameLibraryHandle)).X + compromiseFor; // Scrambled text will likely never be longer

                    (((eSummerHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).v2OffsetRenderPos = new Vector2(numWidth / 2, 0f);
                    (((eSummerHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).iBarLength = 100;

                    leftPush = -(numWidth / 2) - 50;
                    rightPush = 50 + (numWidth / 2);
                }
                eSummerHydra.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                eSummerHydra.bInstantiateInNetwork = false;


                Enemy eAutumnHydra = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Autumn, new Vector2(224f, 206f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                Behaviours.SeasonHydraAI bAutumnHydraAI = eAutumnHydra.xBehaviour as Behaviours.SeasonHydraAI;
                bAutumnHydraAI.InitBallzAndStuff(eAutumnHydra.xTransform.v2Pos);
                xSeasonCollBag.AddAffectedEntity(eAutumnHydra);
                xSeasonCollBag.dxenAffectedEntities[eAutumnHydra] = RenderMaster.PlayfieldRenderPass.BehindDynamicEnvironment;
                // With leftPush -90 from the example above, Autumn's bar goes to -90 - 80 = -170.
                // Only its bar length, not its offset, uses its own width.
                bAutumnHydraAI.Underwater(40);
                (((eAutumnHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).v2OffsetRenderPos = new Vector2(-200f, 0f);
                if (CAS.TranslationExists("Enemies", eAutumnHydra.xEnemyDescription.sNameLibraryHandle) && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    int compromiseFor = 10;

                    int numWidth = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", eAutumnHydra.xEnemyDescription.sNameLibraryHandle)).X + compromiseFor; // Scrambled text will likely never be longer

                    (((eAutumnHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).v2OffsetRenderPos = new Vector2((float)(leftPush - 30f - 50f), 0f);
                    (((eAutumnHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).iBarLength = 100;
                }
                eAutumnHydra.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                eAutumnHydra.bInstantiateInNetwork = false;

                Enemy eWinterHydra = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Winter, new Vector2(420f, 206f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                Behaviours.SeasonHydraAI bWinterHydraAI = eWinterHydra.xBehaviour as Behaviours.SeasonHydraAI;
                bWinterHydraAI.InitBallzAndStuff(eWinterHydra.xTransform.v2Pos);
                xSeasonCollBag.AddAffectedEntity(eWinterHydra);
                xSeasonCollBag.dxenAffectedEntities[eWinterHydra] = RenderMaster.PlayfieldRenderPass.BehindDynamicEnvironment;
                // Winter's bar adds its own numWidth to rightPush + 80: with rightPush 90 and a
                // width of 80, it lands at 250.
                bWinterHydraAI.Underwater(80);
                (((eWinterHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).v2OffsetRenderPos = new Vector2(200f, 0f);
                if (CAS.TranslationExists("Enemies", eWinterHydra.xEnemyDescription.sNameLibraryHandle) && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    int compromiseFor = 10;

                    int numWidth = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", eWinterHydra.xEnemyDescription.sNameLibraryHandle)).X + compromiseFor; // Scrambled text will likely never be longer

                    (((eWinterHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).v2OffsetRenderPos = new Vector2((float)(rightPush + 50f + 30f + numWidth), 0f);
                    (((eWinterHydra as Boss).xHPRenderComponent as MiniBossHPRenderComponent)).iBarLength = 100;
                }
                eWinterHydra.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                eWinterHydra.bInstantiateInNetwork = false;

                // All three hydras get ×(1.15 + 0.3 per difficulty step), truncated, and iHP equal
                // to the new base max. At difficulty 2, 1000 becomes 1750.
                eSummerHydra.xBaseStats.iBaseMaxHP = (int)(eSummerHydra.xBaseStats.iBaseMaxHP * (1.15f + CAS.DifficultySetting * 0.3f));
                eSummerHydra.xBaseStats.iHP = eSummerHydra.xBaseStats.iBaseMaxHP;
                eAutumnHydra.xBaseStats.iBaseMaxHP = (int)(eAutumnHydra.xBaseStats.iBaseMaxHP * (1.15f + CAS.DifficultySetting * 0.3f));
                eAutumnHydra.xBaseStats.iHP = eAutumnHydra.xBaseStats.iBaseMaxHP;
                eWinterHydra.xBaseStats.iBaseMaxHP = (int)(eWinterHydra.xBaseStats.iBaseMaxHP * (1.15f + CAS.DifficultySetting * 0.3f));
                eWinterHydra.xBaseStats.iHP = eWinterHydra.xBaseStats.iBaseMaxHP;



                if (CAS.DifficultySetting > 1)
                {
                    // Also 50% more timerjust for cursed for the other combat
                    xBag.iParTime += xBag.iParTime / 2;
                }

                // The hydra bagman takes the season bagman and the three AIs, is registered, and
                // then gets instructions 0, 2 and 8 in that order.
                Bagmen.SeasonHydraBagman _seasonHydra = new SeasonHydraBagman(xSeasonCollBag, bSummerHydraAI, bAutumnHydraAI, bWinterHydraAI);
                this._EntityMaster_AddBagman(_seasonHydra, 1);
                _seasonHydra.OnInstruction(0, new float[0]);
                _seasonHydra.OnInstruction(2, new float[0]);
                _seasonHydra.OnInstruction(8, new float[0]);

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(177f, 145f), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_WaterBorders_EntranceWinter, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


                // The camera view is pinned at (320, 180) for this arena.
                xCamera.OverrideViewPort(new Vector2(320f, 180f));

                // Two season orbs are placed on the left and right and handed to the hydra bagman
                // as xLeftOrb and xRightOrb.
                DynamicEnvironment deOrb = this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SeasonChangeOrb, new Vector2(144, 218));
                _seasonHydra.xLeftOrb = deOrb as SeasonChangeOrb;

                deOrb = this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SeasonChangeOrb, new Vector2(492, 218));
                _seasonHydra.xRightOrb = deOrb as SeasonChangeOrb;


                xBag.AttachEnemy(eSummerHydra);
                xBag.AttachEnemy(eAutumnHydra);
                xBag.AttachEnemy(eWinterHydra);
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.WinterElder)
            {
                // Winter Elder fight: the Winter fae is parked with a static behaviour and handed
                // to a battle bagman. Par time is 18000.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                Bagmen.SeasonChangeBagman xSeasonCollBag = this._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                if (xSeasonCollBag == null)
                {
                    xSeasonCollBag = new SeasonChangeBagman();
                    this._EntityMaster_AddBagman(xSeasonCollBag, 0);
                }

                Enemy eWinterFae = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.WinterFae, new Vector2(320f, 175f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                // Its codex behaviour is replaced with StaticBehaviour, and it is kept out of
                // network instantiation.
                eWinterFae.xBehaviour = new Behaviours.StaticBehaviour(); // Hide a sec!
                eWinterFae.bInstantiateInNetwork = false;

                eWinterFae.xRenderComponent.SwitchAnimation(4);


                this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Winter] = eWinterFae;

                // The battle bagman gets instructions 0 and 2 before it is added to the entity
                // master.
                Bagmen.WinterElderBattleBagman xBC = new Bagmen.WinterElderBattleBagman(eWinterFae as Boss);
                xBC.OnInstruction(0, new float[0]);
                xBC.OnInstruction(2, new float[0]);
                this._EntityMaster_AddBagman(xBC, 1);

                // At difficulty 1 or below, base max HP drops to 65%, for example 10000 to 6500;
                // iHP is then refilled from iMaxHP at any difficulty.
                if (CAS.DifficultySetting <= 1)
                {
                    eWinterFae.xBaseStats.iBaseMaxHP = (int)(eWinterFae.xBaseStats.iBaseMaxHP * 0.65f);
                }
                eWinterFae.xBaseStats.iHP = eWinterFae.xBaseStats.iMaxHP;


                // Camera view pinned at (320, 224).
                xCamera.OverrideViewPort(new Vector2(320f, 224f));

                // The same three named effects as in the giga slime fight, GuestOrSign02 to 04,
                // but placed at the arena centre instead of the origin.
                SortedAnimated blackFade = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.MagicBlackFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign02, blackFade);

                blackFade = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(323, 197), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathEffectLights, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign03, blackFade);

                blackFade = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(323, 185), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathExplosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign04, blackFade);

                xBag.AttachEnemy(eWinterFae);



                // i runs from 0 to 6 inclusive, so seven blockade effects span x 299 to 341 in
                // steps of 7 at y 143.
                for (int i = 0; i <= 6; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + i*7, 143), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.BlackFerrets)
            {
                // Black Ferrets fight: Freddy, Teddy and Vilya under a festival battle bagman,
                // with fixed HP totals and a shared HP multiplier.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // Two fixed gate colliders replace the edge-based ones: one at the top and one
                // lower down.
                xBag.AddCollider(new BoxCollider(335, 70 , 99, 61));
                xBag.AddCollider(new BoxCollider(342, 239, 86, 34));

                Bagmen.FestivalBlackFerretsBattleBagman xBC = new Bagmen.FestivalBlackFerretsBattleBagman();
                this._EntityMaster_AddBagman(xBC, 1);

                // Freddy:
                Enemy eFreddy = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Freddy, new Vector2(410f, 140f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                // Both brawlers get TediBrawler_MK2 and Vilya gets VilyaTheSecond. All three are
                // kept out of network instantiation and stored under their own NPC keys.
                eFreddy.xBehaviour = new Behaviours.TediBrawler_MK2(eFreddy);
                this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fred] = eFreddy;
                eFreddy.bInstantiateInNetwork = false;
                eFreddy.xRenderComponent.SwitchAnimation(6);
                xBag.AttachEnemy(eFreddy);

                // Teddy:
                Enemy teddySniffer = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Teddy, new Vector2(370f, 140f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                teddySniffer.xBehaviour = new Behaviours.TediBrawler_MK2(teddySniffer);
                this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Teddy] = teddySniffer;
                teddySniffer.bInstantiateInNetwork = false;
                teddySniffer.xRenderComponent.SwitchAnimation(6);
                xBag.AttachEnemy(teddySniffer);

                // Vilya:
                Enemy eVilya = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(390f, 160f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eVilya.xBehaviour = new Behaviours.VilyaTheSecond(eVilya);
                eVilya.iBonusMoney = 100;
                this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Vilya] = eVilya;
                // Vilya starts inactive, unlike the two brawlers, whose bActive is left as is.
                eVilya.xBehaviour.bActive = false;
                eVilya.bInstantiateInNetwork = false;
                eVilya.xRenderComponent.SwitchAnimation(6);
                xBag.AttachEnemy(eVilya);

                // The bagman gets the three AIs before CreateColliders and instruction 101, so
                // both calls can use them.
                xBC.xFreddyAI = eFreddy.xBehaviour as Behaviours.TediBrawler_MK2;
                xBC.xTeddyAI = teddySniffer.xBehaviour as Behaviours.TediBrawler_MK2;
                xBC.xVilyaAI = eVilya.xBehaviour as Behaviours.VilyaTheSecond;
                xBC.CreateColliders();
                xBC.OnInstruction(101, new float[0]);

                // Base HP: 11000 + 2000 per difficulty step for each brawler, 20000 + 4000 per
                // step for Vilya. At difficulty 2, that is 15000 and 28000.
                teddySniffer.xBaseStats.iBaseMaxHP = eFreddy.xBaseStats.iBaseMaxHP = 11000 + CAS.DifficultySetting * 2000;
                eVilya.xBaseStats.iBaseMaxHP = 20000 + CAS.DifficultySetting * 4000;

                if (CAS.DifficultySetting > 1)
                {
                    xBag.iParTime += xBag.iParTime / 2;
                }

                // The multiplier is 0.4 + 0.6 per player, plus 0.1: 1.1 for 1 player and 1.7 for
                // 2. On floor 14 it is multiplied by 1.35, so 1 player gives 1.485.
                float _considerMulti = 0.4f + (0.6f * CAS.NumberOfPlayers);

                _considerMulti += 0.1f;

                if (iFloor == 14)
                {
                    _considerMulti *= 1.35f;
                }


                // All three share the multiplier, and only then is each iHP set from iMaxHP, so
                // health starts full at the scaled value.
                teddySniffer.xBaseStats.fMaxHPMultiplier = eVilya.xBaseStats.fMaxHPMultiplier = eFreddy.xBaseStats.fMaxHPMultiplier = _considerMulti;
                eFreddy.xBaseStats.iHP = eFreddy.xBaseStats.iMaxHP;
                teddySniffer.xBaseStats.iHP = teddySniffer.xBaseStats.iMaxHP;
                eVilya.xBaseStats.iHP = eVilya.xBaseStats.iMaxHP;


                // Nine region blockade effects (i from 0 to 8) span x 362 to 418 at y 129. Seven
                // small spear fences span x 366 to 408 at y 242.
                for (int i = 0; i <= 8; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(362 + i * 7, 129), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                for (int i = 0; i <= 6; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(366 + i * 7, 242), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.PowerFlower)
            {
                // Power Flower challenge: a huge poison flower driven by the MtBloom flower
                // challenge bagman, which is forced straight into an active state.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;

                // Two fixed gate colliders, one at the vine gate at the top and one at the bottom
                // opening.
                xBag.AddCollider(new BoxCollider(297, 374, 44, 49));
                xBag.AddCollider(new BoxCollider(273, 615, 92, 22));

                Bagmen.MtBloomFlowerChallenge xBC = new Bagmen.MtBloomFlowerChallenge();
                this._EntityMaster_AddBagman(xBC, 0);

                // Spawned through Program.game, with a home rectangle set on its PoisonFlowerAI
                // and animation 500.
                Enemy ePoison = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge, new Vector2(316f, 515), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);

                ePoison.bInstantiateInNetwork = false;

                ((ePoison.xBehaviour as Behaviours.PoisonFlowerAI)).recHomeRectangle = new Rectangle(151, 414, 335, 183);

                ePoison.xBehaviour.bActive = true;
                ePoison.xRenderComponent.SwitchAnimation(500);

                xBag.AttachEnemy(ePoison);

                // Adds 0.9 to the HP multiplier for each player beyond the first: unchanged for 1
                // player, +1.8 for 3. iHP is refilled afterwards.
                ePoison.xBaseStats.fMaxHPMultiplier = ePoison.xBaseStats.fMaxHPMultiplier+0.9f*(xGameSessionData.xRogueLikeSession.iPlayersInRun-1);
                ePoison.xBaseStats.iHP = ePoison.xBaseStats.iMaxHP;

                xBC.xBossAI = ePoison.xBehaviour as Behaviours.PoisonFlowerAI;
                xCamera.OverrideViewPort(new Vector2(317f, 486f));

                // Activate is called, then the activation state and counter are overwritten to 2
                // and 79. The owner then enters battle through the AI's xOwner cast to Boss.
                xBC.Activate();
                xBC.iActivateState = 2;
                xBC.iActivatingCounter = 79;
                (((ePoison.xBehaviour as Behaviours.PoisonFlowerAI)).xOwner as Boss).EnterBattle();

                

                xBag.AddBlockadeEffect(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294, 375), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingVinesGate, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));


                Vector2 _pos  = new Vector2(293, 630);

                // Five stones block the bottom at x 293 to 349, in steps of 14. Each is big or
                // small on a coin flip from CAS.RandomInVisual, with a vertical jitter of -2 to 2.
                for (int i = 0; i < 5; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneSmall;
                    if (CAS.RandomInVisual.Next(2) == 0)
                    {
                        _consider = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneBig;
                    }

                    xBag.AddBlockadeEffect(Program.game._EffectMaster_AddEffect(new SortedAnimated(_pos + new Vector2(i*14, -2+CAS.RandomInVisual.Next(5)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.QueenBee)
            {
                // Queen Bee fight: the same gate layout as the flower challenge, with a scaled
                // queen, an optional larva and two poison-flower spawners.
                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                xBag.AddCollider(new BoxCollider(297, 374, 44, 49));
                xBag.AddCollider(new BoxCollider(273, 615, 92, 22));

                Enemy eQB = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.QueenBee, new Vector2(319f, 489f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                (eQB.xBehaviour as Behaviours.QueenBeeAI).Recall();
                (eQB.xBehaviour as Behaviours.QueenBeeAI).Recall();
                xBag.AttachEnemy(eQB);

                // Attack is set to 35 + 10 per difficulty step. HP is ×(1.35 + 0.3 per step); at
                // difficulty 1, 1000 becomes 1650.
                eQB.xBaseStats.iBaseATK = 35 + CAS.DifficultySetting * 10;
                eQB.xBaseStats.iBaseMaxHP = (int)(eQB.xBaseStats.iBaseMaxHP * (1.35f + CAS.DifficultySetting * 0.3f));
                eQB.xBaseStats.iHP = eQB.xBaseStats.iBaseMaxHP;

                // Par time grows from 18000 to 27000 above difficulty 1.
                if (CAS.DifficultySetting > 1)
                {
                    xBag.iParTime += xBag.iParTime / 2;
                }

                // 0.75 is added to the HP multiplier per extra player, and then iHP is refilled
                // again.
                eQB.xBaseStats.fMaxHPMultiplier = eQB.xBaseStats.fMaxHPMultiplier + 0.75f * (xGameSessionData.xRogueLikeSession.iPlayersInRun - 1);
                eQB.xBaseStats.iHP = eQB.xBaseStats.iMaxHP;


                // With three or more players, a larva joins the fight and is attached to the gate
                // bagman.
                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 2)
                {
                    Enemy eSeedling = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_Larva, new Vector2(249, 476), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);

                    eSeedling.xBehaviour.recHomeRectangle = new Rectangle(212, 453, 221, 147);
                    xBag.AttachEnemy(eSeedling);
                }

                // Two add spawners are built with a rectangle, two integers, a count of 3, the
                // gate bagman and the poison flower type. Each spawner's override home rectangle
                // lies on the far side of the arena from its spawn rectangle, and bNoRewards is
                // set on both.
                Rectangle __realRec = new Rectangle(219, 447, 64, 154);
                int __woop = 270;
                int __woopy = 520;
                int __woopcount = 3;
                Bagmen.SpawnAddsInRoguelikeBagman bagman = _EntityMaster_AddBagman(new Bagmen.SpawnAddsInRoguelikeBagman(__realRec, __woop, __woopy, __woopcount, xBag, EnemyCodex.EnemyTypes.MtBloom_PoisonFlower), 14) as Bagmen.SpawnAddsInRoguelikeBagman;
                bagman.recOverrideHomeRec = new Rectangle(401, 400, 121, 261);
                bagman.bNoRewards = true;

                __realRec = new Rectangle(363, 447, 64, 154);
                __woop = 180;
                __woopy = 520;
                __woopcount = 3;
                bagman = _EntityMaster_AddBagman(new Bagmen.SpawnAddsInRoguelikeBagman(__realRec, __woop, __woopy, __woopcount, xBag, EnemyCodex.EnemyTypes.MtBloom_PoisonFlower), 15) as Bagmen.SpawnAddsInRoguelikeBagman;
                bagman.recOverrideHomeRec = new Rectangle(108, 400, 135, 261);
                bagman.bNoRewards = true;

                // An outline static collider is registered at the left edge of the arena.
                this.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(108, 515, 43, 121));



                xBag.AddBlockadeEffect(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294, 375), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingVinesGate, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));


                Vector2 _pos = new Vector2(293, 630);

                for (int i = 0; i < 5; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneSmall;
                    if (CAS.RandomInVisual.Next(2) == 0)
                    {
                        _consider = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneBig;
                    }

                    xBag.AddBlockadeEffect(Program.game._EffectMaster_AddEffect(new SortedAnimated(_pos + new Vector2(i * 14, -2 + CAS.RandomInVisual.Next(5)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CursedPriestess)
            {
                // Cursed Priestess fight: a temple guardian boss with a top gate and a bottom gate
                // whose shape depends on the room's RoomVarianceG flag.
                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                Enemy eTemple = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss, new Vector2(318f, 143f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                // Difficulty scaling first (×1.35 + 0.3 per step), then extra players rescale it
                // by 0.3 + 0.7 per player: ×1.7 for 2. Base 1000 at difficulty 0 with 2 players
                // gives 1350, then 2295.
                eTemple.xBaseStats.iBaseMaxHP = (int)(eTemple.xBaseStats.iBaseMaxHP * (1.35f + CAS.DifficultySetting * 0.3f));
                eTemple.xBaseStats.iHP = eTemple.xBaseStats.iBaseMaxHP;
                eTemple.xBehaviour.bActive = true;
                (eTemple as Boss).EnterBattle();
                xBag.AttachEnemy(eTemple);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 1)
                {
                    eTemple.xBaseStats.iBaseMaxHP = (int)(eTemple.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                    eTemple.xBaseStats.iHP = eTemple.xBaseStats.iBaseMaxHP;
                }

                // The top gate is one collider with four small spear fences at x 310 to 325.
                xBag.AddCollider(new BoxCollider(new Rectangle(287, 79, 55, 32)));

                for (int i = 0; i < 4; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(310 + 5 * i, 110), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (rm.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                {
                    // Reads the south neighbour's seed, so a room with RoomVarianceG needs xSouth
                    // set. Only a remainder of exactly 0 picks the centre gate; 1, or -1 from a
                    // negative seed, picks the left one.
                    int rand = rm.xSouth.iRandSeed % 2;

                    if (rand == 0)
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(300, 305, 35, 15)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(303, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(309, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(315, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(321, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(327, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(333, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                    else
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(163, 305, 35, 13)));

                        // left
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(166, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(178, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(184, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(190, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(196, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                else
                {
                    // Without the variance flag, a wider centre collider is used, with eight spear
                    // fences from x 294 to 343.
                    xBag.AddCollider(new BoxCollider(new Rectangle(278, 302, 72, 30)));

                    for (int i = 0; i < 8; i++)
                    {
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(294 + 7 * i, 310), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.GiantThornWorm)
            {
                // Giant Thorn Worm fight: a digging worm boss whose spawn ID is reserved through
                // an arcade mask bagman, with castle-door and lower blockades.
                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // The room bounds are reset to a plain 640 by 360 before the worm is placed.
                rm.recBounds = new Rectangle(0, 0, 640, 360); // Reset boss clamp


                // The enemy ID pool is set before the bagman is created and the worm is spawned,
                // and the worm is given the bagman's iWormAEnemyID.
                Enemy.iIDPool = 100; // Reserve pool so network is happy!
                Bagmen.Arcade_MaskBossBagman _consiMOAR = this._EntityMaster_AddBagman(new Bagmen.Arcade_MaskBossBagman(), 0) as Bagmen.Arcade_MaskBossBagman;
                // Spawned on layer mask 1 with the digging spawn effect, then given a home
                // rectangle, animation 3 and an HP bar nudged 6 pixels down.
                Boss bossWorm = this._EntityMaster_AddEnemy(_consiMOAR.iWormAEnemyID, EnemyCodex.EnemyTypes.TimeTemple_GiantWorm, new Vector2(448f, 185f), Utility.CreateIntMask(new int[] { 1 }), 0, Enemy.SpawnEffectType.Digging, false, false, new float[0]) as Boss;
                bossWorm.xBehaviour.recHomeRectangle = new Rectangle(100, 118, 440, 210);
                bossWorm.xRenderComponent.SwitchAnimation(3);
                bossWorm.xHPRenderComponent.v2OffsetRenderPos = new Vector2(0f, 6f);
                _consiMOAR.xWORM1 = bossWorm;
                _consiMOAR.bInWormBattle = true;

                // HP ×(1.15 + 0.3 per difficulty step), truncated; iHP is refilled from iMaxHP.
                bossWorm.xBaseStats.iBaseMaxHP = (int)(bossWorm.xBaseStats.iBaseMaxHP * (1.15f + CAS.DifficultySetting * 0.3f));
                bossWorm.xBaseStats.iHP = bossWorm.xBaseStats.iMaxHP;
                bossWorm.xBehaviour.bActive = true;
                bossWorm.EnterBattle();

                xBag.AttachEnemy(bossWorm);

                // Castle Door blockade!
                xBag.AddCollider(new BoxCollider(new Rectangle(262, 11, 116, 130)));

                // Twelve large spear fences from x 281 to 358 close the castle door. Eight small
                // ones from x 295 to 344 close the lower gap.
                for (int i = 0; i < 12; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(281 + 7 * i, 137), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                // CD castle cut off:
                xBag.AddCollider(new BoxCollider(new Rectangle(278, 325, 89, 135)));

                for (int i = 0; i < 8; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295 + 7 * i, 327), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.AncientMimic)
            {
                // Ancient Mimic fight: three mimic stages are placed far apart vertically in one
                // room, and assets the later stages use are loaded ahead of time.
                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // The bounds are 50000 tall so that stage 2, near y 5144, and stage 3, near y
                // 10144, both lie inside the room.
                rm.recBounds = new Rectangle(0, 0, 640, 50000); // Reset boss clamp

                // The mimic battle bagman is added with 1, and bInBattle is set on it once stage 1
                // is ready.
                Bagmen.TaiMing_MimicBattle taiBoi = this._EntityMaster_AddBagman(new Bagmen.TaiMing_MimicBattle(), 1) as Bagmen.TaiMing_MimicBattle;

                // Music is set for outdoors, and automatic indoor volume switching is turned on.
                xSoundSystem.AdjustMusicForOutdoors();

                Program.game.xSoundSystem.bAutoSwitchIndoorVolume = true;

                foreach (ItemCodex.ItemTypes _consider in Behaviours.MimicStageC_AI.lenCommonSpewItems)
                {
                    // Cache the desriptions since they might need translation to appear on screen
                    ItemCodex.GetItemDescription(_consider);
                }
                foreach (ItemCodex.ItemTypes _consider in Behaviours.MimicStageC_AI.lenValuableSpewItems)
                {
                    ItemCodex.GetItemDescription(_consider);
                }
                foreach (ItemCodex.ItemTypes _consider in Behaviours.MimicStageC_AI.lenSmallSpewItems)
                {
                    ItemCodex.GetItemDescription(_consider);
                }

                // The two boss mix cues start only if they are not already playing. The crossfade
                // and fade direction are reset only in that case.
                if (!Program.game.xSoundSystem.AreTheseMixCuesPlaying("BossBattle01_Mix", "BossBattle01_MusicBox"))
                {
                    Program.game.xSoundSystem.PlayMixCues("BossBattle01_Mix", "BossBattle01_MusicBox");
                    Program.game.xSoundSystem.fMixTrackCrossfade = 0f;
                    Program.game.xSoundSystem.iMixTrackFadeDirection = 0;
                }

                // Stage 1 is active at once, with HP multiplier 0.3 + 0.7 per player (1.0 for 1
                // player, 1.7 for 2). Its AI counter starts at -60. It is stored as "mimic1" and
                // as GuestOrSign01.
                Enemy eMimic1 = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_MimicStage1, new Vector2(320f, 136f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eMimic1.xBehaviour.recHomeRectangle = new Rectangle(142, 136, 340, 156);
                this.xLevelMaster.dsxNamedEntities["mimic1"] = eMimic1;
                this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = eMimic1;
                eMimic1.xBehaviour.bActive = true;
                eMimic1.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * CAS.NumberOfPlayers;

                eMimic1.xBaseStats.iHP = eMimic1.xBaseStats.iMaxHP;
                eMimic1.xRenderComponent.SwitchAnimation(2);
                (eMimic1 as Boss).EnterBattle();
                (eMimic1.xBehaviour as Behaviours.MimicStageA_AI).iCounter = -60;
                taiBoi.bInBattle = true;


                // Stage 2 waits far below: inactive, immune to damage and freezing, on animation
                // 100, with its AI set to Sleeping. It is not attached to the gate bagman.
                Enemy eMimic2 = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_MimicStage2, new Vector2(320f, 5144f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eMimic2.xBehaviour.recHomeRectangle = new Rectangle(113, 5147, 414, 147);
                this.xLevelMaster.dsxNamedEntities["mimic2"] = eMimic2;
                eMimic2.xBehaviour.bActive = false;
                eMimic2.xBaseStats.bDamageIneffective = true;
                eMimic2.xBaseStats.bFreezeImmunity = true;
                eMimic2.xRenderComponent.SwitchAnimation(100);
                eMimic2.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * CAS.NumberOfPlayers;

                // Stages 2 and 3 keep 65% of base max HP at difficulty 1 or below and 75% above
                // it.
                if (CAS.DifficultySetting <= 1)
                {
                    eMimic2.xBaseStats.iBaseMaxHP = (int)(eMimic2.xBaseStats.iBaseMaxHP * 0.65f);
                }
                else
                {
                    eMimic2.xBaseStats.iBaseMaxHP = (int)(eMimic2.xBaseStats.iBaseMaxHP * 0.75f);
                }

                eMimic2.xBaseStats.iHP = eMimic2.xBaseStats.iMaxHP;
                (eMimic2.xBehaviour as Behaviours.MimicStageB_AI).enCurrentAction = Behaviours.MimicStageB_AI.Action.Sleeping;


                eMimic2.bDefeated = false;



                BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.TimeTemple_MimicStage1, Level.WorldRegion.NotLoaded);
                BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.TimeTemple_MimicStage2, Level.WorldRegion.NotLoaded);
                BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.TimeTemple_MimicStage3, Level.WorldRegion.NotLoaded);



                // Stage 3 mirrors stage 2's dormant set-up but uses a multiplier of 0.7 per player
                // with no 0.3 floor, so 1 player gives 0.7. It is the only stage attached to the
                // gate bagman.
                Enemy _consider27 = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_MimicStage3, new Vector2(319f, 10144f), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                _consider27.xBehaviour.recHomeRectangle = new Rectangle(104, 10142, 424, 165);
                this.xLevelMaster.dsxNamedEntities["mimic3"] = _consider27;
                _consider27.xBehaviour.bActive = false;
                _consider27.xBaseStats.bDamageIneffective = true;
                _consider27.xBaseStats.bFreezeImmunity = true;
                _consider27.xRenderComponent.SwitchAnimation(100);
                (_consider27.xBehaviour as Behaviours.MimicStageC_AI).enCurrentAction = Behaviours.MimicStageC_AI.Action.Sleeping;
                _consider27.xBaseStats.fMaxHPMultiplier = 0.0f + 0.7f * CAS.NumberOfPlayers;
                if (CAS.DifficultySetting <= 1)
                {
                    _consider27.xBaseStats.iBaseMaxHP = (int)(_consider27.xBaseStats.iBaseMaxHP * 0.65f);
                }
                else
                {
                    _consider27.xBaseStats.iBaseMaxHP = (int)(_consider27.xBaseStats.iBaseMaxHP * 0.75f);
                }
                _consider27.xBaseStats.iHP = _consider27.xBaseStats.iMaxHP;
                xBag.AttachEnemy(_consider27);



                // Dynamic objects, spells and an effect that the later stages use are loaded in
                // bulk.
                DynamicEnvironmentCodex.ObjectTypes[] _consiMOAR3434 = new DynamicEnvironmentCodex.ObjectTypes[]{
                    DynamicEnvironmentCodex.ObjectTypes.BombA,
                    DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrison,
                    DynamicEnvironmentCodex.ObjectTypes.DebuffSporeBall,
                    default(DynamicEnvironmentCodex.ObjectTypes),
                    DynamicEnvironmentCodex.ObjectTypes.Barrel,
                    DynamicEnvironmentCodex.ObjectTypes.Crate,
                    DynamicEnvironmentCodex.ObjectTypes.HealthCrystal,
                    DynamicEnvironmentCodex.ObjectTypes.CyberJar,
                    DynamicEnvironmentCodex.ObjectTypes.PumpkinA,
                    DynamicEnvironmentCodex.ObjectTypes.PumpkinB,
                    DynamicEnvironmentCodex.ObjectTypes.PumpkinC,
                    DynamicEnvironmentCodex.ObjectTypes.PumpkinD,
                    DynamicEnvironmentCodex.ObjectTypes.PumpkinE,
                    DynamicEnvironmentCodex.ObjectTypes.Bush_Winter,
                    DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMingWhole,
                    DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMingWhole
                };
                DynamicEnvironmentCodex.PreLoadMany(_consiMOAR3434);
                SpellCodex.PreLoadMany(new SpellCodex.SpellTypes[]{
                    SpellCodex.SpellTypes._EnemySkill_Mimic_Coin_Regular,
                    SpellCodex.SpellTypes._EnemySkill_Mimic_FireSpit,
                    SpellCodex.SpellTypes._EnemySkill_GundamRocket
                });
                SortedAnimated.PreLoadMany(new SortedAnimated.SortedAnimatedEffects[]{
                    SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore_Red
                });
                // Enemy instances are fetched for the PillarMountains region to warm them up. At
                // difficulty 1 or below the Papa Slime is fetched, above that the Red Papa Slime.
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
                if (CAS.DifficultySetting <= 1)
                {
                    EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.PapaSlime, Level.WorldRegion.PillarMountains);
                }
                else
                {
                    EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.RedPapaSlime, Level.WorldRegion.PillarMountains);
                }

                // The last gate collider sits near y 9898, between the stage 2 and stage 3 areas,
                // and is flagged as a static outline collider.
                BoxCollider _consideri = new BoxCollider(257, 9898, 126, 255);
                _consideri.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                xBag.AddCollider(_consideri);
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.MarinoV2)
            {
                // Marino V2 fight: the whole arena is shifted by (77, 808), and every spawn point
                // and gate collider below adds that offset.
                Vector2 v2ShadowWorldOffset = new Vector2(77f, 808f);

                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                // Marino spawns at (397, 975), is stored as Main_Rival and is kept out of network
                // instantiation.
                Enemy eMarino1 = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoV2, new Vector2(320f, 167f) + v2ShadowWorldOffset, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                eMarino1.xBehaviour.recHomeRectangle = new Rectangle(220, 944, 355, 161);

                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] = eMarino1;
                eMarino1.bInstantiateInNetwork = false;

                // The enemy ID pool is set after Marino is spawned and before the shadow clones.
                Enemy.iIDPool = 101; // Reserve pool so network is happy!

                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.MarinoShadowClone, Level.WorldRegion.NotLoaded);

                SortedAnimated.PreLoadMany(new SortedAnimated.SortedAnimatedEffects[]{
                    SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv3,
                    SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1
                });

                // HP ×(0.8 + 0.3 per difficulty step): difficulty 0 lowers it to 80%, difficulty 2
                // raises it to 140%.
                eMarino1.xBaseStats.iBaseMaxHP = (int)(eMarino1.xBaseStats.iBaseMaxHP * (0.8f + CAS.DifficultySetting * 0.3f));
                eMarino1.xBaseStats.iHP = eMarino1.xBaseStats.iBaseMaxHP;
                eMarino1.xBehaviour.bActive = true;
                (eMarino1 as Boss).EnterBattle();

                xBag.AttachEnemy(eMarino1);


                // Four shadow clones are placed around Marino at offsets (-17,-11), (-34,-22),
                // (17,-11) and (34,-22), so at (380,964), (363,953), (414,964) and (431,953). Each
                // is added to MarinoOneAI's clone list, made active and given a 0.6 HP multiplier.
                Enemy _considershadowy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(320f, 167f) + new Vector2(-17, -11) + v2ShadowWorldOffset, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                (eMarino1.xBehaviour as Behaviours.MarinoOneAI).lxLivingShadowClones.Add(_considershadowy);
                _considershadowy.xBehaviour.bActive = true;
                _considershadowy.xBaseStats.fMaxHPMultiplier = 0.6f;
                _considershadowy.xBaseStats.iHP = _considershadowy.xBaseStats.iMaxHP;

                _considershadowy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(320f, 167f) + new Vector2(-17, -11)*2f +v2ShadowWorldOffset, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                (eMarino1.xBehaviour as Behaviours.MarinoOneAI).lxLivingShadowClones.Add(_considershadowy);
                _considershadowy.xBehaviour.bActive = true;
                _considershadowy.xBaseStats.fMaxHPMultiplier = 0.6f;
                _considershadowy.xBaseStats.iHP = _considershadowy.xBaseStats.iMaxHP;


                _considershadowy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(320f, 167f) + new Vector2(17, -11) + v2ShadowWorldOffset, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                (eMarino1.xBehaviour as Behaviours.MarinoOneAI).lxLivingShadowClones.Add(_considershadowy);
                _considershadowy.xBehaviour.bActive = true;
                _considershadowy.xBaseStats.fMaxHPMultiplier = 0.6f;
                _considershadowy.xBaseStats.iHP = _considershadowy.xBaseStats.iMaxHP;


                _considershadowy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(320f, 167f) + new Vector2(17, -11) * 2f + v2ShadowWorldOffset, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                (eMarino1.xBehaviour as Behaviours.MarinoOneAI).lxLivingShadowClones.Add(_considershadowy);
                _considershadowy.xBehaviour.bActive = true;
                _considershadowy.xBaseStats.fMaxHPMultiplier = 0.6f;
                _considershadowy.xBaseStats.iHP = _considershadowy.xBaseStats.iMaxHP;

                // Extra players rescale only Marino's HP (×1.7 for 2); the clones keep their 0.6
                // multiplier.
                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 1)
                {
                    eMarino1.xBaseStats.iBaseMaxHP = (int)(eMarino1.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                    eMarino1.xBaseStats.iHP = eMarino1.xBaseStats.iBaseMaxHP;
                }



                // Both gate colliders are shifted by the offset: (262, 869) at 267 by 75, and
                // (319, 1105) at 161 by 62.
                xBag.AddCollider(new BoxCollider(new Rectangle(185 + (int)v2ShadowWorldOffset.X, 61 + (int)v2ShadowWorldOffset.Y, 267, 75)));
                xBag.AddCollider(new BoxCollider(new Rectangle(242 + (int)v2ShadowWorldOffset.X, 297 + (int)v2ShadowWorldOffset.Y, 161, 62)));

                for (int i = 0; i < 4; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(310 + 5 * i, 110) + v2ShadowWorldOffset, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SolGem)
            {

                // Sol Gem fight: the arena is shifted 722 down, and a ring of extra static
                // colliders is set on layer 15.
                Vector2 __temppointy = new Vector2(0, 722);

                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                Enemy eSolgem = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Desert_SolemBossSolgem, new Vector2(320f, 167f) + __temppointy, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);

                // HP ×(1.35 + 0.3 per difficulty step), and ×(0.5 + 0.5 per player) beyond one
                // player: 2 players give ×1.5.
                eSolgem.xBaseStats.iBaseMaxHP = (int)(eSolgem.xBaseStats.iBaseMaxHP * (1.35f + CAS.DifficultySetting * 0.3f));
                eSolgem.xBaseStats.iHP = eSolgem.xBaseStats.iBaseMaxHP;
                eSolgem.xBehaviour.bActive = true;
                (eSolgem as Boss).EnterBattle();

                xBag.AttachEnemy(eSolgem);

                // Drops the first loot entry of the codex table, so this enemy type needs at least
                // one loot entry.
                eSolgem.lxLootTable.RemoveAt(0);

                // The home rectangle and the falling-rock area are given in shifted coordinates,
                // around y 859 to 1023.
                eSolgem.xBehaviour.recHomeRectangle = new Rectangle(111, 859, 415, 164);
                (eSolgem.xBehaviour as Behaviours.SolemAI).recFallingRocksRec = new Rectangle(171, 898, 299, 86);
                // Five box colliders wall in the shifted arena. Each has its layers set to a mask
                // of 15 and is then registered as static.
                List<Collider> bonusColl = new List<Collider> { new BoxCollider(531, 838, 87, 211), new BoxCollider(510, 1013, 40, 26), new BoxCollider(84, 1027, 498, 52), new BoxCollider(77, 1013, 51, 24), new BoxCollider(70, 813, 37, 224) };
                foreach (Collider bonusC in bonusColl)
                {
                    Collider _colliderGotta = bonusC;
                    _colliderGotta.ibitLayers = Utility.CreateIntMask(new int[]{15});

                    this.xCollisionMaster.RegisterStaticCollider(bonusC);
                }


                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 1)
                {
                    eSolgem.xBaseStats.iBaseMaxHP = (int)(eSolgem.xBaseStats.iBaseMaxHP * (0.5f + 0.5f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                    eSolgem.xBaseStats.iHP = eSolgem.xBaseStats.iBaseMaxHP;
                }



                // Gate colliders at (185, 783) and (242, 1026), the same shapes as Marino V2's but
                // with the Sol Gem offset.
                xBag.AddCollider(new BoxCollider(new Rectangle(185 + (int)__temppointy.X, 61 + (int)__temppointy.Y, 267, 75)));
                xBag.AddCollider(new BoxCollider(new Rectangle(242 + (int)__temppointy.X, 304 + (int)__temppointy.Y, 161, 62)));

                for (int i = 0; i < 4; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(310 + 5 * i, 110) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Remedi)
            {
                // Remedi fight: a troll boss with offset (0,0) and the same gate shapes as Marino
                // V2, with the lower gate at y 283.
                Vector2 __temppointy;

                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                __temppointy = new Vector2(0, 0);

                Enemy eRM = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BossTroll, new Vector2(320f, 167f) + __temppointy, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);


                // HP ×(1.2 + 0.2 per difficulty step); extra players then multiply by 0.3 + 0.7
                // per player.
                eRM.xBaseStats.iBaseMaxHP = (int)(eRM.xBaseStats.iBaseMaxHP * (1.20f + CAS.DifficultySetting * 0.20f));
                eRM.xBaseStats.iHP = eRM.xBaseStats.iBaseMaxHP;
                eRM.xBehaviour.recHomeRectangle = new Rectangle(190, 135, 261, 149);
                eRM.xBehaviour.bActive = true;
                (eRM as Boss).EnterBattle();

                xBag.AttachEnemy(eRM);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 1)
                {
                    eRM.xBaseStats.iBaseMaxHP = (int)(eRM.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                    eRM.xBaseStats.iHP = eRM.xBaseStats.iBaseMaxHP;
                }



                xBag.AddCollider(new BoxCollider(new Rectangle(185 + (int)__temppointy.X, 61 + (int)__temppointy.Y, 267, 75)));
                xBag.AddCollider(new BoxCollider(new Rectangle(242 + (int)__temppointy.X, 283 + (int)__temppointy.Y, 161, 62)));

                for (int i = 0; i < 4; i++)
                {
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(310 + 5 * i, 110) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CptBones)
            {
                // Captain Bones fight: the boss is given a sword collider and twilight control,
                // and a ghost-ship bagman takes over, with two anti-colliders registered.
                Vector2 __temppointy;

                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                __temppointy = new Vector2(0, 0);

                Enemy eRM = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_CaptainBones, new Vector2(367f, 296f) + __temppointy, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);


                // HP ×(1.2 + 0.2 per difficulty step), truncated, with iHP refilled.
                eRM.xBaseStats.iBaseMaxHP = (int)(eRM.xBaseStats.iBaseMaxHP * (1.20f + CAS.DifficultySetting * 0.20f));
                eRM.xBaseStats.iHP = eRM.xBaseStats.iBaseMaxHP;
                eRM.xBehaviour.recHomeRectangle = new Rectangle(190, 135, 261, 149);

                (eRM.xBehaviour as Behaviours.CaptainBonesAI).AddSwordCollider(1);

                // The captain is added to the twilight control's affected list. Its behaviour is
                // updated once while the first home rectangle is in place, and the rectangle is
                // then replaced.
                this.xEntityMaster.xTwilightControl.lxAffectedThings.Add(eRM);
                eRM.xBehaviour.OnUpdate();

                eRM.xBehaviour.recHomeRectangle = new Rectangle(169, 209, 303, 152);



                // The ghost-ship bagman is added with 1 and told which Boss is the captain.
                Bagmen.GhostShip_F1_BossBagman xGhostBagman = this._EntityMaster_AddBagman(new Bagmen.GhostShip_F1_BossBagman(), 1) as Bagmen.GhostShip_F1_BossBagman;
                xGhostBagman.xCaptainBones = eRM as Boss;

                (eRM.xBehaviour as Behaviours.CaptainBonesAI).colLeftAntiCol = new BoxCollider(149, 362, 346, 53);
                (eRM.xBehaviour as Behaviours.CaptainBonesAI).colRightAntiCol = new BoxCollider(149, 362, 346, 53);

                (eRM.xBehaviour as Behaviours.CaptainBonesAI).colLeftAntiCol.bIsFlatCollider = true;
                (eRM.xBehaviour as Behaviours.CaptainBonesAI).colRightAntiCol.bIsFlatCollider = true;

                // Both anti-colliders cover the same 346 by 53 strip as flat colliders and are
                // registered as static.
                xCollisionMaster.RegisterStaticCollider((eRM.xBehaviour as Behaviours.CaptainBonesAI).colLeftAntiCol);
                xCollisionMaster.RegisterStaticCollider((eRM.xBehaviour as Behaviours.CaptainBonesAI).colRightAntiCol);

                (eRM.xBehaviour as Behaviours.CaptainBonesAI).bStandWithSheet = false;

                // The boss is activated and enters battle only after the anti-colliders and the
                // stand-with-sheet flag are set.
                eRM.xBehaviour.bActive = true;
                (eRM as Boss).EnterBattle();

                xBag.AttachEnemy(eRM);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 1)
                {
                    eRM.xBaseStats.iBaseMaxHP = (int)(eRM.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                    eRM.xBaseStats.iHP = eRM.xBaseStats.iBaseMaxHP;
                }



                // A tall left gate (129 by 209) and a small top gate (84 by 54). Three fences sit
                // at y 208 and seven run down x 169 to 170 from y 302 to 332.
                xBag.AddCollider(new BoxCollider(new Rectangle(43, 185, 129, 209)));
                xBag.AddCollider(new BoxCollider(new Rectangle(275, 155, 84, 54)));

                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(316, 208) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(321, 208) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(326, 208) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(169, 302) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(170, 307) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(170, 312) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(170, 317) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(170, 322) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(170, 327) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(169, 332) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.EvilEye)
            {
                // The darkness colour is set and its alpha to 0, so cDark becomes the colour times
                // 0, which is fully transparent black.
                xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor = new Color(7, 18, 53);
                xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha = 0f;
                xLevelMaster.xCurrentLevel.cDark = xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor * xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha;

                Vector2 __temppointy;

                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                // Evil Eye fight: the eye boss and a Ghostship eye bagman are linked both ways. No
                // fight-begin cutscene is set, only bDisallowZoning.
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;

                __temppointy = new Vector2(0, 0);

                Bagmen.Ghostship_F3_EyeBossBagman xGhostBagman = new Bagmen.Ghostship_F3_EyeBossBagman();

                // The eye is kept out of network instantiation, and its AI's xBagman points at the
                // eye bagman, which is registered after the link is made.
                Enemy eRM = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_EvilEye, new Vector2(299, 151), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);

                xGhostBagman.xEyeBoss = eRM as Boss;


                eRM.xBehaviour.recHomeRectangle = new Rectangle(114, 165, 366, 139);

                (eRM.xBehaviour as Behaviours.EvilEyeAI).xBagman = xGhostBagman;

                eRM.bInstantiateInNetwork = false;

                this._EntityMaster_AddBagman(xGhostBagman, 1);

                xBag.AttachEnemy(eRM);

                // Only extra players change the eye's HP: ×(0.3 + 0.7 per player). There is no
                // difficulty factor here.
                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 1)
                {
                    eRM.xBaseStats.iBaseMaxHP = (int)(eRM.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                    eRM.xBaseStats.iHP = eRM.xBaseStats.iBaseMaxHP;
                }



                // The gate colliders are on the right top and the bottom. Nine fences span x 273
                // to 321 along y 306 to 308, with the ends a little lower.
                xBag.AddCollider(new BoxCollider(new Rectangle(352, 93, 101, 73)));
                xBag.AddCollider(new BoxCollider(new Rectangle(231, 306, 145, 54)));

                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(273, 308) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(279, 307) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(285, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(291, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(297, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(303, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(309, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(315, 307) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(321, 308) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));


            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Dalbedex)
            {
                // Dalbedex fight on the ghost-ship deck: the boss and the deck bagman are linked,
                // and the gates match the Evil Eye layout plus three fences at the top right.
                Vector2 __temppointy;

                RogueLikeMode.Room rm = xGameSessionData.xRogueLikeSession.xCurrentRoom;

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                this._EntityMaster_AddBagman(xBag, 2);

                xBag.iParTime = 18000;

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);

                __temppointy = new Vector2(0, 0);

                // Dalbedex's arena lies to the right, around x 1032. He uses subtle hit effects and is
                // kept out of network spawning.
                Enemy eRM = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Dalbedex, new Vector2(1032, 289) + __temppointy, 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);

                eRM.xBehaviour.recHomeRectangle = new Rectangle(659, 179, 526, 203);
                eRM.bSubtleHitEffects = true;
                eRM.bInstantiateInNetwork = false;

                // Stored as Main_Polarn, and entering battle before the deck bagman is added.
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] = eRM;

                (eRM as Boss).EnterBattle();




                // The deck bagman is added with 1 and given the boss as xDalbedex.
                Bagmen.Ghostship_F4_OutOnDeckBagman_RogueLike xBattleManBoy = this._EntityMaster_AddBagman(new Bagmen.Ghostship_F4_OutOnDeckBagman_RogueLike(), 1) as Bagmen.Ghostship_F4_OutOnDeckBagman_RogueLike;
                xBattleManBoy.xDalbedex = eRM;

                // Only the server passes the worst client's frame delay to Dalbedex's AI.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    (eRM.xBehaviour as Behaviours.DalbedexBattleAI).SetWorstClientDelay(CAS.FrameDelayOfWorstClient);
                }

                eRM.bUpdateInCutscene = false; // Because the camera is weird during this fight!

                eRM.xBehaviour.bActive = true;

                // Attached to the gate bagman, then HP is rescaled ×(0.3 + 0.7 per player) when
                // the run has more than one player.
                xBag.AttachEnemy(eRM);

                if (xGameSessionData.xRogueLikeSession.iPlayersInRun > 1)
                {
                    eRM.xBaseStats.iBaseMaxHP = (int)(eRM.xBaseStats.iBaseMaxHP * (0.3f + 0.7f * xGameSessionData.xRogueLikeSession.iPlayersInRun));
                    eRM.xBaseStats.iHP = eRM.xBaseStats.iBaseMaxHP;
                }



                xBag.AddCollider(new BoxCollider(new Rectangle(352, 93, 101, 73)));
                xBag.AddCollider(new BoxCollider(new Rectangle(231, 306, 145, 54)));

                // Three fences at x 402 to 414 close the top right, and nine at x 273 to 321 close
                // the bottom, as in the Evil Eye fight.
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(402, 166) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(408, 167) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(414, 166) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));


                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(273, 308) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(279, 307) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(285, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(291, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(297, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(303, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(309, 306) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(315, 307) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(321, 308) + __temppointy, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

            }
            else
            {
                // Fallback for any other encounter: a Papa Slime fight with the standard gates,
                // the three named effects at the origin and a red-slime battle bagman. No par time
                // is set here.
                SortedAnimated blackFade = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.MagicBlackFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign02, blackFade);

                blackFade = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathEffectLights, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign03, blackFade);

                blackFade = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathExplosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign04, blackFade);

                Bagmen.OpenGatesAtEnemyClear xBag = new OpenGatesAtEnemyClear();
                // The gate bagman is added with 10, as in the giga slime branch.
                this._EntityMaster_AddBagman(xBag, 10);



                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iTop - 50, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iMidX - 50, iBottom, 100, 50)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iLeft - 50, iMidY - 50, 50, 100)));
                xBag.AddCollider(new BoxCollider(new Rectangle(iRight, iMidY - 50, 50, 100)));



                for (int i = 0; i < 6; i++)
                {
                    SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iTop - 10 + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        // The south row here is placed at iBottom plus 0 to 9, without the +17
                        // used by the other branches.
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(iMidX - 45 + 15 * i, iBottom + CAS.RandomInVisual.Next(10)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iRight + 5 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects _consider = RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion);
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2((iLeft - 15 + CAS.RandomInVisual.Next(10)), (iMidY - 20 + 10 * i)), _consider, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }

                this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                // The Papa Slime trial cutscene is queued instead of the roguelike fight-begin
                // one.
                this.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_Trials_PapaSlimeBossNamePause);

                Enemy eGorp;

                // The Red Papa Slime is chosen when WorldRelevantData's active quest is the Oldman
                // Red Giga Slime quest; otherwise a Papa Slime with a new PapaSlime behaviour.
                if (xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_OldmanRedGigaSlime)
                {
                    eGorp = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.RedPapaSlime, new Vector2(iMidX, iTop + 70), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                }
                else
                {
                    eGorp = this._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PapaSlime, new Vector2(iMidX, iTop + 70), 1, 0f, false, Enemy.SpawnEffectType.Normal, new float[0]);
                    eGorp.xBehaviour = new Behaviours.PapaSlime(eGorp);
                }
                // Either slime's base max HP is halved, and iHP is set to the halved base
                // directly.
                eGorp.xBaseStats.iBaseMaxHP /= 2;
                eGorp.xBaseStats.iHP = eGorp.xBaseStats.iBaseMaxHP;

                eGorp.xBehaviour.bActive = true;

                xLevelMaster.denxNamedEntities.Add(NPCCodex.NPCTypes.GuestOrSign01, eGorp);

                eGorp.lxLootTable.Add(new DropChance(10000, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 1));

                // The battle bagman takes the slime cast to Boss. The same flag trigger as in the
                // giga slime branch is added.
                Bagmen.RedSlimeBattleBagman xPapaSlimeBag = new Bagmen.RedSlimeBattleBagman((eGorp as Boss));
                this._EntityMaster_AddBagman(xPapaSlimeBag, 0);

                this.xLevelMaster.lxSceneTriggers.Add(new EnemyDeadFlagTrigger(false, FlagCodex.FlagID._RogueLike_PapaSlime, 0, new Enemy[] { eGorp }));

                eGorp.iBonusMoney = 100;

                xBag.AttachEnemy(eGorp);
            }

            // Arena practice runs after every branch. It changes where the run goes on game over
            // and on leaving, and strips loot.
            if (xGameSessionData.xRogueLikeSession.bInArenaPractice)
            {
                // Transfer back to Arena NPCs
                xStateMaster.xGameOverControl.enZoneInstead = Level.ZoneEnum.RogueLike_NewArcadia;
                // Game over sends the player to RogueLike_NewArcadia at entry point 1, with the
                // ticket-consume special.
                xStateMaster.xGameOverControl.byZoningSpecial = RogueLikeMode.RogueLikeZoningSpecial.TicketConsumeArenaPractice;
                xStateMaster.xGameOverControl.byEntryPoint = 1;

                // Transfer fields are redirected to RogueLike_NewArcadia, spawn point 1, with the
                // same special. Every other field has its leader and team area bounds emptied.
                foreach (Level.ZoningField _consider in this.xLevelMaster.xCurrentLevel.lxZoningFields)
                {
                    if (_consider.enZoneToLoad == Level.ZoneEnum.RogueLike_Transfer)
                    {
                        _consider.enZoneToLoad = Level.ZoneEnum.RogueLike_NewArcadia;
                        _consider.bySpecial = RogueLikeMode.RogueLikeZoningSpecial.TicketConsumeArenaPractice;
                        _consider.iTargetSpawnPoint = 1;
                    }
                    else
                    {
                        _consider.recAreaLeaderBounds = Rectangle.Empty;
                        _consider.recAreaTeamBounds = Rectangle.Empty;
                    }
                }
                // Every enemy in dixEnemyList has its loot table emptied, which drops the
                // treasure, essence and quest entries added above for those enemies.
                foreach (Enemy eKV in Program.game.dixEnemyList.Values)
                {
                    eKV.lxLootTable.Clear();
                }

                // The Gund4m room gets one extra practice exit field, since its own branch adds no
                // transfer field for the loop above to redirect.
                if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Gund4m)
                {
                    Level.ZoningField _consider2 = new Level.ZoningField(new Rectangle(165, 393, 31, 16), Level.ZoneEnum.RogueLike_NewArcadia, 1);
                    _consider2.bySpecial = RogueLikeMode.RogueLikeZoningSpecial.TicketConsumeArenaPractice;
                    this.xLevelMaster.xCurrentLevel.lxZoningFields.Add(_consider2);
                }
            }
        }
    }
}
