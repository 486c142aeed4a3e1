/*
 * Works out and spawns what a dying enemy leaves behind: roguelike curse effects, a badge watcher,
 * elite stat gains, loot-table items, a gift box, coins, arrows, health orbs and a monster card.
 * One method runs these sections in a fixed order, and its early returns cut off everything after
 * them, so where a drop is added decides which modes and network roles reach it. Potion, earring
 * and Fine Taste values found midway feed the item, gold and card rolls below, and bDropper
 * decides the closing drop sound. Clients without EntityMaster.UseLocalLoot stop after the elite
 * stats, and the server sends messages so clients can mirror slimes and cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;


namespace SoG
{
    public partial class Game1
    {
        #region Loot

        /// <summary>
        /// Called for a dead enemy. It reads the enemy's killer, loot table, level and flags, and
        /// changes player stats, session counters and the entity lists. The flags set midway
        /// (bLootPotion, bWealthPotion, bGoldenEarrings) and bDropper are read by later sections,
        /// so they must stay above the drop loops that use them.
        /// </summary>
        public void _Enemy_DropLoot(Enemy xEnemy)
        {
            // Roguelike-only block. In any other mode, execution falls straight through to the
            // badge section.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                #region Roguelike gimmicks

                // Kills inside the RogueLike_NewArcadia zone produce nothing at all. This return
                // leaves the whole method, skipping the kill counter, badges, loot, gold and
                // cards, not just the roguelike extras.
                if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
                {
                    return;
                }

                // Add kills
                xGlobalData.xLocalRoguelikeData.xStats.iMonstersSlain++;

                // Curse effects are rolled only where the network role is not Client, so one
                // machine decides them. Enemies of any category other than Normal are skipped.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xLevelMaster.xCurrentLevel.enZone != Level.ZoneEnum.RogueLike_NewArcadia && xEnemy.xEnemyDescription.enCategory == EnemyDescription.Category.Normal)
                {
                    if (xGlobalData.WorldRelevantData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_DefeatedEnemiesLeaveShit))
                    {
                        // Chickens never trigger the curse, even with it equipped.
                        if (xEnemy.enType != EnemyCodex.EnemyTypes.Chicken)
                        {
                            // Next(3) yields 0, 1 or 2 with equal odds, choosing among two bombs,
                            // a slime or a patch of mushrooms.
                            int iChance = CAS.RandomInLogic.Next(3);

                            if (iChance == 0)
                            {
                                int iAmount = 2;
                                for (int i = 0; i < iAmount; i++)
                                {
                                    Vector2 v2Dir = new Vector2(0, -1);
                                    // A random angle in [0, 2π) rotates the upward unit vector,
                                    // giving a uniformly random throw direction.
                                    float fAngle =
                                        (float)(CAS.RandomInLogic.NextDouble() *
                                        (Math.PI * 2));
                                    v2Dir = Utility.RotateDirectionVector(v2Dir, fAngle);
                                    // Scales the direction to a speed between 0.5 and 2.0. For
                                    // example, NextDouble 0.5 gives 0.5 + 0.75 = 1.25.
                                    v2Dir *= 0.5f +
                                        (float)(CAS.RandomInLogic.NextDouble() * 1.5f);

                                    // Passed to SetInfo_Bounce together with the direction. The
                                    // bomb is created at the enemy's position, virtual height and
                                    // current collider layer, so it starts where the enemy died
                                    // and collides on the same layer.
                                    int iTimeToTimeBombExplosion = 90;

                                    Bomb xBombTrap =
                                        Program.game._EntityMaster_AddDynamicEnvironment(
                                        DynamicEnvironmentCodex.ObjectTypes.Bomb,
                                        xEnemy.xTransform.v2Pos,
                                        xEnemy.xRenderComponent.fVirtualHeight,
                                        xEnemy.xCollisionComponent.ibitCurrentColliderLayer) as Bomb;
                                    xBombTrap.SetInfo_Bounce(v2Dir, iTimeToTimeBombExplosion);
                                }
                            }
                            else if (iChance == 1)
                            {
                                // Spawn a slime
                                var xSlime = Program.GetTheGame().
                                    _EntityMaster_AddDynamicEnvironment(
                                    DynamicEnvironmentCodex.ObjectTypes.BlueSlime,
                                    xEnemy.xTransform.v2Pos) as SlowSlime;

                                #region Send to client

                                // Only the Server role sends a message. Any other non-client role
                                // spawns the slime locally and sends nothing.
                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    var xNetMessage = _Network_CreateMessage();

                                    xNetMessage.Write(NetworkMessage.MessageTypes.CoopCode);
                                    xNetMessage.Write((Byte)XNA_NetMessages.RogueLike_CreateItem);

                                    // The client receives the server's entity ID, the type
                                    // narrowed to UInt16, and the position, in that order. The
                                    // reading side must consume the fields in the same sequence.
                                    xNetMessage.Write(xSlime.iID);
                                    xNetMessage.Write((UInt16)xSlime.enType);

                                    xNetMessage.Write(xSlime.xTransform.v2Pos);

                                    // Reliable ordered delivery on DynamicAdvanced_13 keeps this
                                    // spawn in sequence with earlier messages on that channel and
                                    // stops it from being dropped.
                                    _Network_SendMessage(xNetMessage, SequenceChannel.DynamicAdvanced_13,
                                        NetDeliveryMethod.ReliableOrdered);
                                }

                                #endregion
                            }
                            else if (iChance == 2)
                            {
                                // Holds the accepted mushroom spots. It is used both to keep new
                                // spots apart and as the list handed to the mushroom watcher.
                                List<Vector2> a_v2MushroomPositions = new List<Vector2>();
                                int iCollisionLayer = xEnemy.xCollisionComponent.ibitCurrentColliderLayer;

                                // Up to six mushrooms are attempted. Each can fail, so the list
                                // may end up shorter or empty.
                                int iNumberMushroomsTotal = 6;

                                for (int i = 0; i < iNumberMushroomsTotal; i++)
                                {
                                    int j = 0;
                                    Vector2 v2GoodMushroomPosition = Vector2.Zero;

                                    // Each mushroom gets at most eight random candidates before it
                                    // is given up.
                                    int iMaxTryIntents = 8;
                                    while (j < iMaxTryIntents)
                                    {
                                        // A candidate lies in a random direction, 5 to 20 units
                                        // from the enemy (5 plus up to 15).
                                        Vector2 v2MushroomPosition =
                                            xEnemy.xTransform.v2Pos + new Vector2(0, 0) +
                                            Utility.RandomizeVector2Direction(CAS.RandomInLogic) *
                                            (5 + (15 * (float)CAS.RandomInLogic.NextDouble()));

                                        // A candidate is rejected if it is closer than 12 units to
                                        // any spot already accepted. The OR keeps the flag set
                                        // once any match is found.
                                        bool bPositionOccupied = false;
                                        for (int m = 0; m < a_v2MushroomPositions.Count; m++)
                                        {
                                            bPositionOccupied = bPositionOccupied ||
                                                Vector2.Distance(a_v2MushroomPositions[m],
                                                v2MushroomPosition) <
                                                12f;
                                        }

                                        if (!bPositionOccupied)
                                        {
                                            // A candidate is also rejected if a radius-5 probe at
                                            // the spot hits static collision on the enemy's layer.
                                            // The first candidate that passes both checks ends the
                                            // attempt loop.
                                            if (!Program.game._CollisionMaster_CheckVsStatic(
                                                v2MushroomPosition, 5, iCollisionLayer))
                                            {
                                                v2GoodMushroomPosition = v2MushroomPosition;
                                                break;
                                            }
                                        }

                                        j++;
                                    }

                                    // Vector2.Zero marks failure after all eight tries. A valid
                                    // spot that falls exactly on the world origin is therefore
                                    // dropped too.
                                    if (v2GoodMushroomPosition != Vector2.Zero)
                                    {
                                        a_v2MushroomPositions.Add(v2GoodMushroomPosition);
                                    }
                                }

                                // The watcher is added even when the list is empty. It receives
                                // the enemy position, the spots, the collider layer and the
                                // height, with 400 and 20 as its two numeric arguments.
                                Program.game._EntityMaster_AddWatcher(
                                new Watchers.GrowSomeDamnMushrooms_MtBloom(
                                    xEnemy.xTransform.v2Pos,
                                    a_v2MushroomPositions, xEnemy.xCollisionComponent.ibitCurrentColliderLayer,
                                    xEnemy.xRenderComponent.fVirtualHeight,
                                    400, 20
                                    ), true);
                            }
                            else if (iChance == 3)
                            {
                                // Ice ground

                                int iIceDuration = 300;
                                Vector2 v2CenterPos = xEnemy.xTransform.v2Pos;

                                int iIceSize = 4;

                                for (int i = 0; i < iIceSize; i++)
                                {
                                    Vector2 v2MushroomPosition =
                                        Utility.RandomizeVector2Direction(CAS.RandomInVisual) *
                                        (18 * (float)CAS.RandomInVisual.NextDouble()) + v2CenterPos;

                                    // Visual stuff
                                    Program.game._EntityMaster_AddWatcher(
                                        new Watchers.PeriodicalAnimationSwitch(
                                            Program.game._EffectMaster_AddEffect(
                                            new SortedAnimated(v2MushroomPosition,
                                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium,
                                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                                            ).xRenderComponent.AsAnimated(), 2,
                                            iIceDuration, new ushort[0])
                                            , true);
                                    Program.game._EntityMaster_AddWatcher(
                                        new Watchers.PeriodicalAnimationSwitch(
                                            Program.game._EffectMaster_AddEffect(
                                            new SortedAnimated(v2MushroomPosition,
                                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Small,
                                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                                            ).xRenderComponent.AsAnimated(), 2,
                                            iIceDuration, new ushort[0])
                                            , true);
                                    Program.game._EntityMaster_AddWatcher(
                                        new Watchers.PeriodicalAnimationSwitch(
                                            Program.game._EffectMaster_AddEffect(
                                            new SortedAnimated(v2MushroomPosition,
                                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Small,
                                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                                            ).xRenderComponent.AsAnimated(), 2,
                                            iIceDuration, new ushort[0])
                                            , true);
                                }

                                // The slippy ground thingy
                                var xDebuffCircle = Program.game.
                                    _EntityMaster_AddDynamicEnvironment(
                                    DynamicEnvironmentCodex.ObjectTypes.SlipperySurface,
                                    v2CenterPos) as SlipperySurface;

                                xDebuffCircle.colDebuffCollider = new SphereCollider(18, Vector2.Zero,
                                    xDebuffCircle.xTransform, 0f, xDebuffCircle);
                                xDebuffCircle.colDebuffCollider.ibitLayers =
                                    xEnemy.xCollisionComponent.ibitCurrentColliderLayer;
                                xDebuffCircle.iDeath = iIceDuration;
                                xDebuffCircle.CreateInNetwork();

                                #region Send to client

                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    var xNetMessage = _Network_CreateMessage();

                                    xNetMessage.Write(NetworkMessage.MessageTypes.CoopCode);
                                    xNetMessage.Write((Byte)XNA_NetMessages.RogueLike_IceCirclePuddle_CreateDebuff);
                                    xNetMessage.Write(xEnemy.xTransform.v2Pos);

                                    _Network_SendMessage(xNetMessage, SequenceChannel.DynamicAdvanced_13,
                                        NetDeliveryMethod.ReliableOrdered);
                                }

                                #endregion
                            }
                        }
                    }
                }

                #endregion
            }

            #region Special tags on friends

            // This runs before the bDropsAnyLoot check, so it applies even to enemies that drop
            // nothing. Once a player killer is known, the loop stops at the first badge holder in
            // dixPlayers order, so at most one RoomStartDeathMarkSpawnWatcher is added per kill,
            // bound to that holder's view.
            foreach (PlayerView xVieww in dixPlayers.Values)
            {
                if (xVieww.xEquipment.HasBadge(PinCodex.PinType.KillingAnEnemyCastsReapersBladeOnAnother))
                {
                    if (xEnemy.xKilledByPlayer != null)
                    {
                        // Clients still break out of the loop, but they leave the watcher to the
                        // host.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            _EntityMaster_AddWatcher(
                                new Watchers.RoomStartDeathMarkSpawnWatcher(xVieww), true);
                        }
                        break;
                    }
                }
            }

            #endregion

            // Enemies flagged as dropping no loot end here. The roguelike and badge effects have
            // already run, but elite stats, score and all drops are skipped.
            if (!xEnemy.bDropsAnyLoot)
            {
                return;
            }

            #region Statistics tags for player killer

            // Every player wearing this badge gains ATK and MATK from an elite kill, whoever
            // landed the blow. Enemies with bSuppressEliteDropBonus give nothing.
            foreach (PlayerView xVieww in dixPlayers.Values)
            {
                if (xVieww.xEquipment.HasBadge(PinCodex.PinType.ElitesIncreaseATKMATKPermanentlyButAlsoStronger))
                {
                    if (xEnemy.xBehaviour.bIsElite && !xEnemy.bSuppressEliteDropBonus)
                    {
                        var xValue = Program.game._RogueLike_GetEnemyThreatValueAndMaxOf(xEnemy.enType);
                        float fThreatPowerMult = (0.4f + xValue.iThreat * 0.15f);

                        // The gain is the enemy's level times (0.4 + 0.15 per threat point),
                        // truncated. For example, level 10 with threat 2 gives 10 × 0.7 = 7.
                        int iStatsAdded = (int)(xEnemy.xEnemyDescription.iLevel * fThreatPowerMult);

                        // The gain is clamped to 2..10 before the curse halving. With
                        // Curse_MoreElites the integer division lowers it to between 1 (2 / 2) and
                        // 5.
                        if (iStatsAdded < 2)
                        {
                            iStatsAdded = 2;
                        }
                        else if (iStatsAdded > 10)
                        {
                            iStatsAdded = 10;
                        }

                        if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_MoreElites))
                        {
                            iStatsAdded /= 2;
                        }

                        // The running total is kept per entity in dsfArbitraryTemporaryValues
                        // under this key. It is created at 0 on that entity's first elite kill.
                        if (!xVieww.xEntity.dsfArbitraryTemporaryValues.ContainsKey("StatsGainedFromEliteKillings"))
                        {
                            xVieww.xEntity.dsfArbitraryTemporaryValues["StatsGainedFromEliteKillings"] = 0;
                        }

                        float fGainedSoFar = xVieww.xEntity.dsfArbitraryTemporaryValues["StatsGainedFromEliteKillings"];
                        // The cap grows with depth: 8 plus 2 per floor, so floor 3 allows 14.
                        int iMaxStatsToAdd = 8 + Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor * 2;
                        // If this kill would reach or pass the cap, only the remainder is granted.
                        // For example, cap 14 with 10 gained and 6 rolled grants 4. Once the total
                        // is at or over the cap, each later elite still grants exactly 1, so the
                        // stored total keeps rising past the cap.
                        if (fGainedSoFar + iStatsAdded >= iMaxStatsToAdd)
                        {
                            if (fGainedSoFar >= iMaxStatsToAdd)
                            {
                                iStatsAdded = 1;
                            }
                            else
                            {
                                iStatsAdded = (int)(iMaxStatsToAdd - fGainedSoFar);
                            }
                        }

                        fGainedSoFar += iStatsAdded;
                        xVieww.xEntity.dsfArbitraryTemporaryValues["StatsGainedFromEliteKillings"] = fGainedSoFar;

                        // Records the amount on the badge's pin variable as well as on the stats
                        // below. Both must receive the same iStatsAdded.
                        xVieww.xEntity.AddToPinVariable(PinCodex.PinType.ElitesIncreaseATKMATKPermanentlyButAlsoStronger,
                            iStatsAdded);

                        // Dont forget chk
                        xVieww.xEntity.xBaseStats.iBaseATK += iStatsAdded;
                        xVieww.xEntity.xBaseStats.iBaseMATK += iStatsAdded;

                        // The _ichk fields move by twice the stat change. They must be updated
                        // together with iBaseATK and iBaseMATK, never separately.
                        xVieww.xEntity.xBaseStats._ichkBaseATK += iStatsAdded * 2;
                        xVieww.xEntity.xBaseStats._ichkBaseMATK += iStatsAdded * 2;
                    }
                }
            }

            #endregion

            // If this is the client side, we don't need anything that isn't for visual effects.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client &&
                EntityMaster.UseLocalLoot == false)
            {
                // Clients without local loot return here. Every roll below is left to the host in
                // that mode.
                return;
            }

            // Unlike iMonstersSlain above, this runs only on the host or on a local-loot client.
            // The kill adds 50 score per enemy level, so level 8 gives 400.
            if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike && xEnemy.bDropsAnyLoot)
            {
                xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.ui16EnemiesKilled++;
                _RogueLike_AddScore(xEnemy.xBaseStats.iLevel * 50, "Kill");
            }

            #region ITEM BORN

            // Records whether a loot-table item, a health orb or a card appeared, and gates the
            // drop sound at the end. Coins, arrows and gift boxes do not set it.
            bool bDropper = false;
            // The "Guarantee Loot" debug flag forces every loot-table roll to succeed.
            bool bGuarantee = CAS.IsDebugFlagSet("Guarantee Loot");

            bool bLootPotion = false;
            int iTalentFineTasteLootPotion = 0;

            // With local loot, the potion counts only when the local player made the kill.
            // Otherwise a non-client reads the buff and talent from whoever killed the enemy. The
            // Fine Taste level read here is reused by the gold and card sections.
            if (EntityMaster.UseLocalLoot &&
                xLocalPlayer.xEntity == xEnemy.xKilledByPlayer &&
                xLocalPlayer.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.LootPotion))
            {
                bLootPotion = true;
                iTalentFineTasteLootPotion = xLocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);
            }
            else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                xEnemy.xKilledByPlayer != null &&
                xEnemy.xKilledByPlayer.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.LootPotion))
            {
                bLootPotion = true;
                iTalentFineTasteLootPotion =
                    xEnemy.xKilledByPlayer.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);
            }

            // Same two-path check for the wealth potion. It overwrites iTalentFineTasteLootPotion
            // with the same skill read from the same player.
            bool bWealthPotion = false;
            if (EntityMaster.UseLocalLoot &&
                xLocalPlayer.xEntity == xEnemy.xKilledByPlayer &&
                xLocalPlayer.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.WealthPotion))
            {
                bWealthPotion = true;
                iTalentFineTasteLootPotion = xLocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);
            }
            else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                xEnemy.xKilledByPlayer != null &&
                xEnemy.xKilledByPlayer.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.WealthPotion))
            {
                bWealthPotion = true;
                iTalentFineTasteLootPotion =
                    xEnemy.xKilledByPlayer.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);
            }

            // Golden earrings follow the same rule, but are found in the active equipment effects
            // list rather than among the buffs.
            bool bGoldenEarrings = false;

            if (EntityMaster.UseLocalLoot &&
                xLocalPlayer.xEntity == xEnemy.xKilledByPlayer &&
                xLocalPlayer.xEquipment.lenActiveEquipmentEffects.Contains(
                    EquipmentInfo.SpecialEffect.Equipment_GoldenEarrings))
            {
                bGoldenEarrings = true;
            }
            else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                xEnemy.xKilledByPlayer != null &&
                xEnemy.xKilledByPlayer.Owner.xEquipment.lenActiveEquipmentEffects.Contains(
                    EquipmentInfo.SpecialEffect.Equipment_GoldenEarrings))
            {
                bGoldenEarrings = true;
            }

            // bDropsNoRegularLoot skips only the loot table and the gift box. Gold, arrows and
            // health still run, and the card award below checks this flag again.
            if (!xEnemy.bDropsNoRegularLoot)
            {
                #region Regular item drops

                // Each loot entry is rolled iRolls times independently, so one entry can drop
                // several copies.
                for (int i = 0; i < xEnemy.lxLootTable.Count; i++)
                {
                    for (int j = 0; j < xEnemy.lxLootTable[i].iRolls; j++)
                    {
                        // Chances are out of 100000, so an iChance of 1000 is a 1% roll.
                        int iChance = xEnemy.lxLootTable[i].iChance;
                        // The loot potion adds a percentage of the base chance, boosted by Fine
                        // Taste, on top of the base itself. For example, base 1000 with a 50%
                        // increase and no talent gives 500 + 1000 = 1500. The int casts truncate
                        // after each step.
                        if (bLootPotion)
                        {
                            float fLevelMult = 1 +
                                (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) * iTalentFineTasteLootPotion / 100f);

                            iChance = (int)(iChance * (SpellVariable.Get(SpellVariable.Handle.Misc_PotionLoot_ChanceIncrease) / 100f));
                            iChance = (int)(iChance * fLevelMult);
                            iChance += xEnemy.lxLootTable[i].iChance;
                        }

                        // For MonkeyCardAffects items, the chance computed so far gains
                        // Card_Monkey_FoodDropRateInPCT percent when the killer's owner has the
                        // monkey card. This bonus stacks on top of the potion bonus.
                        if (ItemCodex.GetItemDescription(
                            xEnemy.lxLootTable[i].enItemToDrop).lenCategory.Contains(
                            ItemCodex.ItemCategories.MonkeyCardAffects))
                        {
                            if (xEnemy.xKilledByPlayer != null)
                            {
                                if (xEnemy.xKilledByPlayer.Owner.xJournalInfo.
                                    henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Monkey))
                                {
                                    int iAddedChance =
                                        (int)(((SpellVariable.Get(SpellVariable.Handle.Card_Monkey_FoodDropRateInPCT))
                                        / 100f) * iChance);
                                    iChance += iAddedChance;
                                }
                            }
                        }

                        // Seed items are multiplied by the PlantBlade value directly, with no
                        // division by 100, when the killer wears it. Because this step comes last,
                        // it also scales any potion and monkey bonus.
                        if (ItemCodex.GetItemDescription(
                            xEnemy.lxLootTable[i].enItemToDrop).lenCategory.Contains(
                            ItemCodex.ItemCategories.Seed))
                        {
                            if (xEnemy.xKilledByPlayer != null)
                            {
                                if (xEnemy.xKilledByPlayer.Owner.xEquipment.lenActiveEquipmentEffects.Contains(
                                    EquipmentInfo.SpecialEffect.Equipment_PlantBlade))
                                {
                                    iChance = (int)(iChance * SpellVariable.Get(SpellVariable.Handle.Equipment_PlantBlade_DropChanceMultiplier));
                                }
                            }
                        }

                        // Next(100000) returns 0..99999, so a chance of 100000 or more always
                        // drops. Each drop gets a random velocity in [-1, 1) on both axes, at the
                        // enemy's position, height and movement-collider layers.
                        if (randomInLogic.Next(100000) < iChance || bGuarantee)
                        {
                            bDropper = true;
                            _EntityMaster_AddItem(xEnemy.lxLootTable[i].enItemToDrop,
                                xEnemy.xTransform.v2Pos,
                                xEnemy.xRenderComponent.fVirtualHeight,
                                xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)(randomInLogic.NextDouble() * 2.0d - 1.0d),
                                (float)(randomInLogic.NextDouble() * 2.0d - 1.0d)));
                        }
                    }
                }

                // Gift box
                float fGiftBoxChanceSummed = 0;
                // Each player holding the GiftBoxRanged card adds their percentage to the sum, so
                // two holders double it. One roll is made per kill, whoever the killer was.
                foreach (PlayerView xVieww in dixPlayers.Values)
                {
                    if (xVieww.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.GiftBoxRanged))
                    {
                        fGiftBoxChanceSummed +=
                            SpellVariable.Get(SpellVariable.Handle.Card_Present_GiftBoxDropChance);
                    }
                }
                // The sum is a percentage. For example, two holders adding 2 each give 4, and a
                // NextDouble below 0.04 spawns one box.
                if (fGiftBoxChanceSummed > 0)
                {
                    if (CAS.RandomInLogic.NextDouble() <
                    fGiftBoxChanceSummed / 100f)
                    {
                        _EntityMaster_AddItem(ItemCodex.ItemTypes._Misc_GiftBox_Consumable,
                                xEnemy.xTransform.v2Pos,
                                xEnemy.xRenderComponent.fVirtualHeight,
                                xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)(randomInLogic.NextDouble() * 2.0d - 1.0d),
                                (float)(randomInLogic.NextDouble() * 2.0d - 1.0d)));
                    }
                }

                #endregion
            }

            #region Gold

            // Gold is rolled in rounds: one normally, five for bFilthyRich enemies, and none in
            // roguelike mode. iBonusMoney below still pays out in every mode.
            int iRolls = 1;
            if (xEnemy.xEnemyDescription.bFilthyRich) // Gabbers drops absurd amounts of money
            {
                iRolls = 5;
            }

            // Applied to every rolled coin. The bonus coins further down get twice this.
            int iDenyGravity = 20;

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                iRolls = 0;
            }

            int iMoneySpawnedInTotal = 0;
            for (int i = 0; i < iRolls; i++)
            {
                // Each round drops 1 to 3 coins plus the truncated money multiplier. For example,
                // a multiplier of 1.5 adds 1, giving 2 to 4 coins.
                for (int j = 0, iCoins = 1 + CAS.RandomInLogic.Next(3) + (int)xEnemy.fMoneyMultiplier; j < iCoins; j++)
                {
                    // Coin tier value: a random number below the level (the bound is kept at least
                    // 1), scaled by the multiplier, plus a third of the level, minus the coin
                    // index. Later coins in a round therefore lean cheaper. For example, level 12,
                    // multiplier 1, roll 5, first coin gives 5 + 4 − 0 = 9, a small gold.
                    int iRand = (int)(randomInLogic.Next(Math.Max(1, xEnemy.xBaseStats.iLevel)) * xEnemy.fMoneyMultiplier) + xEnemy.xBaseStats.iLevel / 3 - j;

                    ItemCodex.ItemTypes enMoney = ItemCodex.ItemTypes._Coin_SmallSilver;

                    // Tiers: 3 or less is small silver, 4–6 big silver, 7–11 small gold, above 11
                    // big gold. A negative value from a large coin index lands in small silver.
                    if (iRand <= 3)
                    {
                        enMoney = ItemCodex.ItemTypes._Coin_SmallSilver;
                        iMoneySpawnedInTotal += SpellVariable.GetInt(SpellVariable.Handle.Misc_CoinValue_SmallSilver);
                    }
                    else if (iRand <= 6)
                    {
                        enMoney = ItemCodex.ItemTypes._Coin_BigSilver;
                        iMoneySpawnedInTotal += SpellVariable.GetInt(SpellVariable.Handle.Misc_CoinValue_BigSilver);
                    }
                    else if (iRand <= 11)
                    {
                        enMoney = ItemCodex.ItemTypes._Coin_SmallGold;
                        iMoneySpawnedInTotal += SpellVariable.GetInt(SpellVariable.Handle.Misc_CoinValue_SmallGold);
                    }
                    else
                    {
                        enMoney = ItemCodex.ItemTypes._Coin_BigGold;
                        iMoneySpawnedInTotal += SpellVariable.GetInt(SpellVariable.Handle.Misc_CoinValue_BigGold);
                    }

                    var xCoin = _EntityMaster_AddItem(enMoney,
                        xEnemy.xTransform.v2Pos,
                        xEnemy.xRenderComponent.fVirtualHeight,
                        xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                        new Vector2((float)(randomInLogic.NextDouble() * 2.0d - 1.0d),
                        (float)(randomInLogic.NextDouble() * 2.0d - 1.0d)));
                    xCoin.iDenyGravity = iDenyGravity;

                    // The wealth potion gives each coin a chance to spawn a copy of the same tier.
                    // The chance is boost + boost × (Fine Taste bonus / 100) × talent level, as a
                    // percentage. For example, boost 30, bonus 10 and level 2 give 30 + 6 = 36, so
                    // 0.36.
                    if (bWealthPotion)
                    {
                        float fChance = 0;
                        {
                            float fBoost = (SpellVariable.Get(SpellVariable.Handle.Misc_PotionWealth_GoldIncrease));
                            fChance = fBoost;
                            fChance +=
                            (fBoost * (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100f) * iTalentFineTasteLootPotion);
                            fChance /= 100;
                        }

                        if (CAS.RandomInLogic.NextDouble() < fChance)
                        {
                            var xCoin2 = _EntityMaster_AddItem(enMoney,
                                xEnemy.xTransform.v2Pos,
                                xEnemy.xRenderComponent.fVirtualHeight,
                                xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)(randomInLogic.NextDouble() * 2.0d - 1.0d),
                                (float)(randomInLogic.NextDouble() * 2.0d - 1.0d)));
                            xCoin2.iDenyGravity = iDenyGravity;
                        }
                    }

                    // Golden earrings roll separately for each coin, so with both effects active
                    // one rolled coin can become three.
                    if (bGoldenEarrings)
                    {
                        float fChance =
                            SpellVariable.Get(SpellVariable.Handle.Equipment_GoldenEarrings_GoldDropIncreaseInPCT) / 100f;
                        if (CAS.RandomInLogic.NextDouble() < fChance)
                        {
                            var xCoin2 = _EntityMaster_AddItem(enMoney,
                                xEnemy.xTransform.v2Pos,
                                xEnemy.xRenderComponent.fVirtualHeight,
                                xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)(randomInLogic.NextDouble() * 2.0d - 1.0d),
                                (float)(randomInLogic.NextDouble() * 2.0d - 1.0d)));
                            xCoin2.iDenyGravity = iDenyGravity;
                        }
                    }
                }
            }

            // iBonusMoney is paid on top of the rolled gold, split into coin counts by the loop
            // below.
            int iMoneyBonus = xEnemy.iBonusMoney;
            if (iMoneyBonus > 0)
            {
                int SmallSilver = 0;
                int BigSilver = 0;
                int SmallGold = 0;

                // Each pass takes one small gold if the amount is over 25 (subtracting 20), then
                // one big silver if it is still over 10 (subtracting 10), and turns a remainder of
                // 10 or less into that many small silvers. For example, 37 gives 1 small gold, 1
                // big silver and 7 small silvers. 25 needs two passes and gives 2 big silvers and
                // 5 small silvers.
                while (iMoneyBonus > 0)
                {
                    if (iMoneyBonus > 25)
                    {
                        SmallGold++;
                        iMoneyBonus -= 20;
                    }
                    if (iMoneyBonus > 10)
                    {
                        BigSilver++;
                        iMoneyBonus -= 10;
                    }
                    if (iMoneyBonus <= 10)
                    {
                        SmallSilver += iMoneyBonus;
                        iMoneyBonus = 0;
                    }
                }

                // Bonus coins scatter faster, with velocity in [-2, 2) per axis, and use double
                // iDenyGravity. Only these three tiers are produced here.
                for (int i = 0; i < SmallSilver; i++)
                {
                    Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallSilver,
                    xEnemy.xTransform.v2Pos,
                    xEnemy.xRenderComponent.fVirtualHeight,
                    xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                    new Vector2((float)(CAS.RandomInLogic.NextDouble() * 4.0d - 2.0d),
                    (float)(CAS.RandomInLogic.NextDouble() * 4.0d - 2.0d))).iDenyGravity = iDenyGravity * 2;
                }
                for (int i = 0; i < BigSilver; i++)
                {
                    Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver,
                    xEnemy.xTransform.v2Pos,
                    xEnemy.xRenderComponent.fVirtualHeight,
                    xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                    new Vector2((float)(CAS.RandomInLogic.NextDouble() * 4.0d - 2.0d),
                    (float)(CAS.RandomInLogic.NextDouble() * 4.0d - 2.0d))).iDenyGravity = iDenyGravity * 2;
                }
                for (int i = 0; i < SmallGold; i++)
                {
                    Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallGold,
                    xEnemy.xTransform.v2Pos,
                    xEnemy.xRenderComponent.fVirtualHeight,
                    xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                    new Vector2((float)(CAS.RandomInLogic.NextDouble() * 4.0d - 2.0d),
                    (float)(CAS.RandomInLogic.NextDouble() * 4.0d - 2.0d))).iDenyGravity = iDenyGravity * 2;
                }

            }
            #endregion

            #region Arrow (if wooden bow)

            // Keyed only on the local player's inventory, even when a host is processing another
            // player's kill.
            if (xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Bow_WoodenBow))
            {
                int iAmount = 0;
                // Counts single arrows already lying in the item list for the current loot mode.
                // At five or more, no new arrow is rolled.
                var xInventory = dixItemList;
                if (EntityMaster.UseLocalLoot == true)
                {
                    xInventory = dixLocalItemList;
                }
                foreach (var xItem in xInventory.Values)
                {
                    if (xItem.enType == ItemCodex.ItemTypes._Special_OneArrow)
                    {
                        iAmount++;
                    }
                }

                if (iAmount < 5)
                {
                    int iTalentAmmoScavLevel = 0;
                    // Takes the highest Ammo Scavenger level among player entities in lxDamagedBy,
                    // not just the killer's level.
                    foreach (var xDamager in xEnemy.lxDamagedBy)
                    {
                        var enOwner = xDamager as PlayerEntity;
                        if (enOwner != null)
                        {
                            if (enOwner.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_AmmoScavenger) >
                                iTalentAmmoScavLevel)
                            {
                                iTalentAmmoScavLevel = enOwner.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_AmmoScavenger);
                            }
                        }
                    }

                    // The chance is a percentage: 40 plus the talent's per-level bonus, plus the
                    // ArrowDrops perk in roguelike. The perk is read from CAS.LocalPlayer.
                    int iChance = (int)(40 + (SpellVariable.Get(SpellVariable.Handle.Talent_AmmoScavenger_AddedChanceInPCT)) * iTalentAmmoScavLevel);
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        if (CAS.LocalPlayer.xViewStats.lenActivatedPerks.Contains(
                            RogueLikeMode.Perks.ArrowDrops))
                        {
                            iChance += SpellVariable.GetInt(SpellVariable.Handle.Perks_ArrowDrops_ChanceIncrease);
                        }
                    }

                    bool bFiftyFifty = false;
                    // Next(100) gives 0..99 and the test uses <=, so a chance of 40 passes on 41
                    // of 100 values. If a first arrow drops on a draw of 25 or less, a second roll
                    // at the same chance follows.
                    int iNumber = CAS.RandomInLogic.Next(100);
                    if (iNumber <= iChance)
                    {
                        _EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow,
                                xEnemy.xTransform.v2Pos,
                                xEnemy.xRenderComponent.fVirtualHeight,
                                xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)(randomInLogic.NextDouble() * 2.0d - 1.0d),
                                (float)(randomInLogic.NextDouble() * 2.0d - 1.0d)));
                        if (iNumber <= 25)
                        {
                            bFiftyFifty = true;
                        }
                    }
                    // This second draw is taken on every path, so the number of values pulled from
                    // RandomInLogic does not depend on the first result.
                    iNumber = CAS.RandomInLogic.Next(100);
                    if (bFiftyFifty)
                    {
                        if (iNumber <= iChance)
                        {
                            _EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow,
                                xEnemy.xTransform.v2Pos,
                                xEnemy.xRenderComponent.fVirtualHeight,
                                xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)(randomInLogic.NextDouble() * 2.0d - 1.0d),
                                (float)(randomInLogic.NextDouble() * 2.0d - 1.0d)));
                        }
                    }
                }
            }
            #endregion

            #region Health

            // Both sums start at 1, so the ratio stays defined when every player is dead. In that
            // case it equals 1, which blocks orbs. HP of living players is pooled, so one healthy
            // player offsets a hurt one.
            float fMax = 1, fCur = 1;
            foreach (PlayerView xViewww in dixPlayers.Values)
            {
                if (xViewww.xViewStats.bIsDead)
                {
                    continue;
                }

                fCur += xViewww.xEntity.xBaseStats.iHP;
                fMax += xViewww.xEntity.xBaseStats.iMaxHP;
            }

            float fPercentage = fCur / fMax;

            // Orbs need pooled health under 90%, a level that allows them, an enemy that can drop
            // them, and a mode other than roguelike.
            if (fPercentage < 0.9f &&
                xLevelMaster.xCurrentLevel.bDisableHealthGlobeSpawn == false &&
                xEnemy.bDropsHealthOrbs &&
                xStateMaster.enGameMode != StateMaster.GameModes.RogueLike)
            {
                // Base chance by pooled health: under 20% gives 0.4, under 40% gives 0.3, under
                // 60% gives 0.15, and anything else gives 0.04.
                double dblRand = 0.04d;
                if (fPercentage < 0.2f)
                {
                    dblRand = 0.4d;
                }
                else if (fPercentage < 0.4f)
                {
                    dblRand = 0.3d;
                }
                else if (fPercentage < 0.6f)
                {
                    dblRand = 0.15d;
                }

                //Now check how many health globes already exists in the world.
                //And decrease equally based on that amount.
                //That creates a wave-effect.
                foreach (Item xItem in dixItemList.Values)
                {
                    if (xItem.enType == ItemCodex.ItemTypes._Orb_Health_Medium)
                    {
                        // Each medium health orb already in dixItemList lowers the chance by 0.2
                        // split across the player count, so with two players each orb removes 0.1.
                        // The value can go negative, which makes the roll below fail.
                        dblRand -= (0.2d / this.dixPlayers.Count);
                    }
                }
                // Any base difficulty above zero cuts the chance by a quarter.
                if (GameSessionData.iBaseDifficulty > 0)
                {
                    dblRand *= 0.75d;
                }

                // The final probability is 2.5 times the value. For example, two players at 50%
                // with one orb out give (0.15 − 0.1) × 2.5 = 0.125. A result of 1 or more always
                // spawns an orb.
                if (randomInLogic.NextDouble() < dblRand * 2.5f)
                {
                    _EntityMaster_AddItem(ItemCodex.ItemTypes._Orb_Health_Medium,
                        xEnemy.xTransform.v2Pos,
                        xEnemy.xRenderComponent.fVirtualHeight,
                        xEnemy.xCollisionComponent.xMovementCollider.ibitLayers,
                        new Vector2((float)(randomInLogic.NextDouble() * 2.0d - 1.0d),
                        (float)(randomInLogic.NextDouble() * 2.0d - 1.0d)));

                    bDropper = true;
                }
            }

            #endregion

            #region Card

            // Prime bosses at index 45->50
            bool bPrimes = xEnemy.xEnemyDescription.enType >= EnemyCodex.EnemyTypes.Prime_vs_Slicer_DefOn
                && xEnemy.xEnemyDescription.enType <= EnemyCodex.EnemyTypes.Prime_vs_Forsaken_AttOff_Turret;

            // Enemies with bSuppressEliteDropBonus are handled like the primes, so their elite
            // status adds no extra card tries.
            if (xEnemy.bSuppressEliteDropBonus)
            {
                bPrimes = true;
            }

            // A unique enemy has no card override and no entry in lxSortedCardEntries. Its chance
            // is still computed, but the award below is skipped.
            bool bUniqueEnemy =
                xEnemy.xEnemyDescription.enCardTypeOverride == EnemyCodex.EnemyTypes.Null
                && !EnemyCodex.lxSortedCardEntries.Contains(xEnemy.xEnemyDescription);

            int iDropChance = xEnemy.xEnemyDescription.iCardDropChance;

            double dblChance = 0;

            // iCardDropChance acts as a 1-in-N base rate. Zero or less leaves the chance at 0
            // before the try and hyper-elite steps.
            if (iDropChance > 0)
            {
                int iKillCount = 0;

                // The kill count comes from the local player's journal, even when a host is
                // computing the chance for another player's kill.
                if (CAS.LocalPlayer.xJournalInfo.deniMonstersKilled.ContainsKey(xEnemy.enType))
                {
                    iKillCount = CAS.LocalPlayer.xJournalInfo.deniMonstersKilled[xEnemy.enType];
                }

                // The curve term is 0 below N/2 kills. From there it grows exponentially with
                // kills and reaches exactly 1 at N/2 + 3N kills, where the exponent is 0. For
                // example, with N = 100 there is no curve below 50 kills, and at 350 kills the
                // chance is 0.01 + 1, capped to 0.7.
                int iKillsNeededAtExactly = iDropChance * 3;
                int iLiteralKillsNeededBeforeCurve = iDropChance / 2;

                double dblCurve = 0;
                if (iKillCount >= iLiteralKillsNeededBeforeCurve)
                {
                    dblCurve = Math.Exp(0.0110392568938781d *
                        (iKillCount - iLiteralKillsNeededBeforeCurve - iKillsNeededAtExactly)
                        / (iKillsNeededAtExactly / 600f));
                }

                // The chance is the base 1/N plus the curve, at most 0.7 at this point. Later
                // steps can still raise it.
                dblChance = (1d / iDropChance) + dblCurve;

                if (dblChance > 0.7d)
                {
                    dblChance = .7d;
                }
            }

            if (dblChance > 0)
            {
                // The loot potion multiplies the chance by 1 + (increase / 100 × Fine Taste
                // factor). For example, 0.01 with a 50% increase and no talent becomes 0.015.
                if (bLootPotion)
                {
                    float fLevelMult =
                        SpellVariable.Get(SpellVariable.Handle.Misc_PotionLoot_ChanceIncrease) / 100f;
                    fLevelMult *= 1 +
                        (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) * iTalentFineTasteLootPotion / 100f);

                    dblChance *= (1 + fLevelMult);
                }
            }

            {
                // The chance is treated as independent tries: 1 normally, plus 10 for a non-prime
                // elite, plus 10 in roguelike, combined as 1 − (1 − p)^tries. For example, p =
                // 0.01 for an elite in roguelike (21 tries) gives about 0.19.
                int iTimes = 1;

                if (xEnemy.xBehaviour.bIsElite && !bPrimes)
                {
                    iTimes += 10;
                }

                if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    iTimes += 10;
                }

                dblChance = (1d - Math.Pow((1d - dblChance), iTimes));
            }

            // Hyper elites get a card chance of 1. The roguelike, unique-enemy, intro-flag and
            // album checks below still decide whether a card is actually awarded.
            if (xEnemy.bHyperElite)
            {
                dblChance = 1d;
            }

            // The "trackcard" debug flag prints the final chance as a percentage in chat.
            if (CAS.IsDebugFlagSet("trackcard"))
            {
                CAS.AddChatMessage("Card chance: " + Math.Round(dblChance * 100, 2) + " %");
            }

            bool bCard = randomInLogic.NextDouble() < dblChance;
            if (CAS.IsDebugFlagSet("GuaranteeCards"))
            {
                bCard = true;
            }

            // In roguelike, a successful card roll is cancelled in rooms with bLoodSpawned set or
            // when the floor has a proposed bet. Hyper elites are exempt. Because this runs after
            // the GuaranteeCards flag, it overrides that flag too.
            if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                if (!xEnemy.bHyperElite)
                {
                    if (CAS.CurrentRoom.bLoodSpawned ||
                        xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet !=
                        RogueLikeMode.RoomBaseBets.None)
                    {
                        bCard = false;
                    }
                }
            }

            // Cards are awarded only for non-unique enemies that have regular loot, and only after
            // the FinishedIntro flag is set.
            if (!bUniqueEnemy && !xEnemy.bDropsNoRegularLoot && xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.FinishedIntro))
            {
                if (bCard)
                {
                    // Who killed it to receive this card?
                    List<PlayerView> lxValidViews = new List<PlayerView>();
                    // The card type is the override when one is set, otherwise the enemy's own
                    // type. This type is checked against albums and sent to clients.
                    var enRealType = xEnemy.xEnemyDescription.enCardTypeOverride == EnemyCodex.EnemyTypes.Null ? xEnemy.enType :
                        xEnemy.xEnemyDescription.enCardTypeOverride;

                    // Without local loot, every player missing this card is a candidate; with
                    // local loot, only the local player can be. Owners of the card are never
                    // picked. If nobody qualifies, no card spawns and bDropper stays unchanged.
                    if (EntityMaster.UseLocalLoot == false)
                    {
                        foreach (PlayerView xPlayer in dixPlayers.Values)
                        {
                            if (!xPlayer.xJournalInfo.henCardAlbum.Contains(enRealType))
                            {
                                lxValidViews.Add(xPlayer);
                            }
                        }
                    }
                    else
                    {
                        if (!xLocalPlayer.xJournalInfo.henCardAlbum.Contains(enRealType))
                        {
                            lxValidViews.Add(xLocalPlayer);
                        }
                    }

                    if (lxValidViews.Count > 0)
                    {
                        // A random candidate is picked first. It is replaced by the true owner of
                        // the last attacker when that owner is a player who is also a candidate.
                        PlayerView xRightPlayer = lxValidViews[randomInLogic.Next(lxValidViews.Count)];

                        // Last attacked by a player that deserves this card?
                        if (xEnemy.xBehaviour.xLastAttackedBy != null)
                        {
                            if (xEnemy.xBehaviour.xLastAttackedBy.GetTrueOwner().enEntityType ==
                                IEntity.EntityType.Player)
                            {
                                if (lxValidViews.Contains((xEnemy.xBehaviour.xLastAttackedBy.GetTrueOwner() as PlayerEntity).Owner))
                                {
                                    xRightPlayer = (xEnemy.xBehaviour.xLastAttackedBy.GetTrueOwner() as PlayerEntity).Owner;
                                }
                            }
                        }

                        // The card itself is a CardWatcher bound to the recipient's entity, at the
                        // enemy's position.
                        _EntityMaster_AddWatcher(new CardWatcher(xRightPlayer.xEntity,
                            xEnemy.xTransform.v2Pos, enRealType), true);

                        if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        {
                            xGlobalData.xLocalRoguelikeData.xStats.iCardsFound++;
                        }

                        #region Send to client

                        // The server sends one message to each other view already initialized to
                        // it. With local loot nothing is sent.
                        if (EntityMaster.UseLocalLoot == false)
                        {
                            if (xNetworkInfo.enCurrentRole ==
                                NetworkHelperInterface.NetworkRole.Server)
                            {
                                foreach (PlayerView xView in dixPlayers.Values)
                                {
                                    if (xView != xLocalPlayer && xView.bInitializedToServer == true)
                                    {
                                        OutMessage msgOut;

                                        // Card spawn
                                        msgOut = _Network_CreateMessage();

                                        // Payload order is message type, the recipient's
                                        // connection identifier, X, Y, then the card type as
                                        // Int32. It is sent reliably ordered on channel 17, and
                                        // readers must match this order.
                                        msgOut.Write(NetworkMessage.MessageTypes.CardMessages);

                                        msgOut.Write(xRightPlayer.iConnectionIdentifier);

                                        msgOut.Write(xEnemy.xTransform.v2Pos.X);
                                        msgOut.Write(xEnemy.xTransform.v2Pos.Y);
                                        msgOut.Write((Int32)enRealType);

                                        _Network_SendMessage(msgOut, xView, 17,
                                            NetDeliveryMethod.ReliableOrdered);
                                    }
                                }
                            }
                        }

                        #endregion

                        bDropper = true;
                    }
                }
            }

            // One drop sound per kill at the enemy's position, played only if a loot-table item, a
            // health orb or a card was produced.
            if (bDropper)
            {
                xSoundSystem.PlayCue("Itemdrop", xEnemy.xTransform.v2Pos);
            }

            #endregion

            #endregion
        }

        #endregion
    }
}
