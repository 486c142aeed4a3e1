/*
 * Applies everything that follows from one player drinking a potion of a given type. Pins that
 * react to any drink are handled first, then the branch for the potion type, then the cross-potion
 * lightning reaction, recharge bookkeeping and buff notices, and finally a server broadcast. In
 * most branches, gameplay changes such as heals, status effects and spawned spells are gated on
 * the network role not being Client, and sounds and visuals are gated on the view being the local
 * player. Every peer can therefore run the same method and split the work by role. The texture
 * chosen by a buff branch carries through to the final block, where it decides whether buff
 * notices appear.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Game
    {
        /// <summary>
        /// There's just really no good spot to put this so it's here. This is called when a potion's activated.
        /// </summary>
        public void _Player_ActivatePotion(PlayerView xView, ItemCodex.ItemTypes enPotionType)
        {
            // Only the speed, damage, crit, wealth and loot branches replace this null texture.
            // The recharge block later compares against it, so only those five types get the buff
            // sound and the three rising notice images.
            Texture2D txAssociatedPotionIcon = RenderMaster.txNullTex;

            // Pin reactions run before the potion type is examined, so they fire for every potion
            // type, including the arcade health potion. Four conduit spells are queued through
            // watchers that create each spell on the next frame, and only when this peer is not a
            // Client.
            if (xView.xEquipment.HasBadge(PinCodex.PinType.DrinkingAPotionGrantsLightningConduits) &&
                CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                for (int i = 0; i < 4; ++i)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.CreateSpellNextFrameWatcher(
                       xView.xEntity, SpellCodex.SpellTypes._Misc_BadgeLightningConduit));
                }
            }

            if (xView.xEquipment.HasBadge(PinCodex.PinType.PotionDrinkFreezesClosestEnemy) &&
                CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The loop skips freeze-immune enemies. Each pass asks for the closest enemy
                // within 200 of the player's movement collider, excluding every enemy returned so
                // far. Example: if the nearest enemy A is immune and the next one B is not, the
                // first pass returns A, the second returns B, and B is frozen. If no enemy is in
                // range, the search returns null and nothing is frozen.
                Enemy xClosest;
                List<Enemy> lxEnemiesToAvoid = new List<Enemy>();
                do
                {
                    xClosest = _Enemies_GetClosestEnemyByDistanceToHitbox(xView.xEntity.xTransform.v2Pos, 200,
                        xView.xEntity.xCollisionComponent.xMovementCollider, lxEnemiesToAvoid);
                    // The result is added to the exclusion list even when it is null or not
                    // immune. Only the loop condition decides whether another pass happens.
                    lxEnemiesToAvoid.Add(xClosest);
                } while (xClosest != null && xClosest.xBaseStats.bFreezeImmunity);
                if (xClosest != null)
                {
                    // The freeze duration is the pin variable multiplied by 60 and passed as a
                    // ushort, so a variable of 2 gives 120. The freeze takes the current value of
                    // ISpellInstance.iIDPool and advances the pool by one.
                    Program.game._Enemy_Freeze(xClosest, (ushort)(SpellVariable.Get(
                        SpellVariable.Handle.Pin_FreezeOnPotionDrink_Duration) * 60), ISpellInstance.iIDPool++);
                }
            }

            if (xView.xEquipment.HasBadge(PinCodex.PinType.DrinkingPotionGuaranteesCritNextSpell) &&
               CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The bonus is assigned rather than added, so drinking again while it is still set
                // leaves it at 100 instead of stacking it.
                xView.xEntity.xBaseStats.iSpellTemporaryCritChanceBonus = 100;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The orbit particle watcher for this view and pin is reused if one already
                    // exists. A new one is registered only when the lookup returns null, so
                    // repeated drinks keep a single orbit effect.
                    var BadgeWatcher = Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated(xView, PinCodex.PinType.DrinkingPotionGuaranteesCritNextSpell);

                    if (BadgeWatcher == null)
                        BadgeWatcher = (Watchers.BadgeOrbitParticleEffectWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(xView, PinCodex.PinType.DrinkingPotionGuaranteesCritNextSpell));
                }
            }

            if (xView.xEquipment.HasBadge(PinCodex.PinType.DrinkingPotionSpawnsArrows))
            {
                // Who spawns the pin's arrows depends on the loot mode. With local loot, only the
                // peer whose local player drank spawns them. Otherwise, any peer that is not a
                // Client spawns them. Either way, exactly one side creates the items.
                if ((EntityMaster.UseLocalLoot && xLocalPlayer == xView) ||
                    (!EntityMaster.UseLocalLoot && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client))
                {
                    int iArrows = SpellVariable.GetInt(SpellVariable.Handle.Pin_ArrowsOnPotionDrink_ArrowAmount);

                    // Each arrow is a separate one-arrow item dropped at the player's position,
                    // height and current collider layer. It is flung in a random direction drawn
                    // from RandomInLogic, the generator this method uses for gameplay spawns,
                    // while particles further down draw from the visual generator.
                    for (int i = 0; i < iArrows; i++)
                    {
                        Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow,
                                                           xView.xEntity.xTransform.v2Pos, xView.xEntity.xRenderComponent.fVirtualHeight,
                                                           xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer,
                                                           Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                    }
                }
            }


            #region Consumable Potions
            // The heal is a percentage of max HP, then scaled by FineTaste. Example: iMaxHP 200
            // and 30 percent give 60. A FineTaste bonus of 10 at skill level 2 multiplies by 1 +
            // 0.1 * 2 = 1.2, giving 72. Each step truncates to int.
            if (enPotionType == ItemCodex.ItemTypes._PotionType_Health)
            {
                int iHeal = (int)(xView.xEntity.xBaseStats.iMaxHP * (SpellVariable.Get(
                        SpellVariable.Handle.Misc_PotionHealth_HealthGainedFromPotionInPCT) / 100.0f));
                iHeal = (int)(iHeal * (1 +
                      (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100.0f) *
                       xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste)));

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Only a non-client applies the heal. The amount is passed as a ushort.
                    Program.game._Player_Heal(xView.xEntity.Owner, (ushort)iHeal);
                }

                if (xView.xEntity == CAS.LocalPlayer.xEntity)
                {
                    // The effect is created at Vector2.Zero and then given the player's transform
                    // and render component as parent. Its placement therefore comes from the
                    // player, not from the constructor position.
                    var xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Health,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;
                    xEffect.xRenderComponent.fAlpha = 0.85f;

                    Program.game.xSoundSystem.PlayCue("Spells_Heal", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._Consumable_HealthPotion)
            {
                // The arcade potion starts from the with-catalyst percentage. Below two equipped
                // catalysts, it replaces that with the no-catalyst percentage. Example: with one
                // catalyst and iMaxHP 200 at 25 percent, the base heal is 50 before FineTaste
                // scaling.
                int iHeal = (int)(xView.xEntity.xBaseStats.iMaxHP * (SpellVariable.Get(
                        SpellVariable.Handle.Misc_PotionHealth_HealthGainedFromPotionInPCT_ArcadeModeWithCatalyst) / 100.0f));
                if (CAS.WorldRogueLikeData.byCatalystsEquipped < 2)
                    iHeal = (int)(xView.xEntity.xBaseStats.iMaxHP * (SpellVariable.Get(
                         SpellVariable.Handle.Misc_PotionHealth_HealthGainedFromPotionInPCT_ArcadeModeNoCatalyst) / 100.0f));

                iHeal = (int)(iHeal * (1 +
                      (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100.0f) *
                       xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste)));

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.game._Player_Heal(xView.xEntity.Owner, (ushort)iHeal);
                }

                if (xView.xEntity == CAS.LocalPlayer.xEntity)
                {
                    // The item is removed from the inventory only on the peer whose local player
                    // drank it. The recharge block skips this type, so it is used up rather than
                    // put on cooldown.
                    xView.xInventory.RemoveItem(ItemCodex.ItemTypes._Consumable_HealthPotion, 1);

                    var xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Health,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;
                    xEffect.xRenderComponent.fAlpha = 0.85f;

                    Program.game.xSoundSystem.PlayCue("Spells_Heal", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Spirit)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Energy is restored as a percentage of max EP, scaled by FineTaste the same
                    // way as healing. Example: iMaxEP 100 at 40 percent gives 40, and a 1.2
                    // FineTaste factor gives 48. Only non-client peers add it.
                    int iEP = (int)(xView.xEntity.xBaseStats.iMaxEP * (SpellVariable.Get(
                            SpellVariable.Handle.Misc_PotionEnergy_EPGainedFromPotionInPCT) / 100.0f));
                    iEP = (int)(iEP * (1 +
                         (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100.0f) *
                          xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste)));

                    xView.xEntity.xBaseStats.AddEP(iEP);
                }

                if (xView.xEntity == CAS.LocalPlayer.xEntity)
                {
                    SortedAnimated xEffect;
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Spirit,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;

                    // A second glimmer layer is stacked on the same transform. The violet ghost
                    // image below sits one unit above the player's current virtual height.
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_SpiritGlimmer,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;

                    VFX_PlayerGhostImage_Grow xEffect2;
                    xEffect2 = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(
                        xView.xEntity.Owner, 0.015f));
                    xEffect2.fVirtualHeightMod = 1f;
                    xEffect2.xRenderComponent.cColor = Color.Violet;
                    xEffect2.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                    xEffect2.xRenderComponent.xTransform = xView.xEntity.xTransform;

                    Program.game.xSoundSystem.PlayCue("Consume_potion", xView.xEntity.xTransform);
                }
            }
            #endregion

            #region Temporary Buff Potions
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Speed)
            {
                txAssociatedPotionIcon = HudRenderComponent.txBuffPot_Speed;

                // The speed amount is the variable itself, not a percentage of a stat. After
                // FineTaste scaling it is truncated by the int cast. Example: 15 at a 1.1 factor
                // gives 16.5, which becomes 16.
                float fBuffValue = SpellVariable.Get(SpellVariable.Handle.Misc_PotionSpeed_Increase);
                int iBuffTimeLimit = (int)(SpellVariable.Get(
                            SpellVariable.Handle.Misc_PotionSpeed_BaseDuration) * 60.0f);

                // The doubled-duration pin doubles the tick count after the multiply by 60.
                // Example: a base duration of 8 gives 480, and the pin raises it to 960. This
                // happens before FineTaste scaling, which affects only the amount, never the
                // duration.
                if (xView.xEquipment.HasBadge(PinCodex.PinType.PotionEffectsHaveDoubledDuration))
                {
                    iBuffTimeLimit *= 2;
                }

                fBuffValue *= 1 +
                      (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100.0f) *
                       xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // ASPD and CSPD each get their own status effect source, so the two halves of
                    // the speed buff are registered independently with the same duration and
                    // amount.
                    xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.SpeedPotionASPD,
                        new BaseStats.EBuffFloat(iBuffTimeLimit, (int)fBuffValue, EquipmentInfo.StatEnum.ASPD));
                    xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.SpeedPotionCSPD,
                        new BaseStats.EBuffFloat(iBuffTimeLimit, (int)fBuffValue, EquipmentInfo.StatEnum.CSPD));
                }

                if (xView.xEntity == CAS.LocalPlayer.xEntity)
                {
                    SortedAnimated xEffect;
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Gale,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;
                    xEffect.xRenderComponent.fAlpha = 0.85f;

                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_GaleGlimmer,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;

                    VFX_PlayerGhostImage_Grow xEffect2;
                    xEffect2 = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(
                        xView.xEntity.Owner, 0.015f));
                    xEffect2.fVirtualHeightMod = 1f;
                    xEffect2.xRenderComponent.cColor = Color.Violet;
                    xEffect2.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                    xEffect2.xRenderComponent.xTransform = xView.xEntity.xTransform;

                    Program.game.xSoundSystem.PlayCue("Consume_potion", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Damage)
            {
                txAssociatedPotionIcon = HudRenderComponent.txBuffPot_Damage;

                // The percentage becomes a fraction here, so 20 becomes 0.2. FineTaste then scales
                // the fraction itself, not the final stat amount.
                float fBuffValue = SpellVariable.Get(SpellVariable.Handle.Misc_PotionDamage_DMGIncreaseInPCT) / 100.0f;
                int iBuffTimeLimit = (int)(SpellVariable.Get(
                          SpellVariable.Handle.Misc_PotionDamage_BaseDuration) * 60.0f);

                if (xView.xEquipment.HasBadge(PinCodex.PinType.PotionEffectsHaveDoubledDuration))
                {
                    iBuffTimeLimit *= 2;
                }

                fBuffValue *= 1 +
                      (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100.0f) *
                       xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The bonus is taken from the player's current ATK and MATK at the moment of
                    // drinking. Example: iATK 50 with a fraction of 0.24 gives a 12 ATK buff,
                    // truncated by the int cast. Later stat changes do not alter a buff already
                    // granted.
                    xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.DamagePotionATK,
                        new BaseStats.EBuffFloat(iBuffTimeLimit, (int)(xView.xEntity.xBaseStats.iATK * fBuffValue),
                                                 EquipmentInfo.StatEnum.ATK));
                    xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.DamagePotionMATK,
                        new BaseStats.EBuffFloat(iBuffTimeLimit, (int)(xView.xEntity.xBaseStats.iMATK * fBuffValue),
                                                 EquipmentInfo.StatEnum.MATK));
                }

                if (xView.xEntity == CAS.LocalPlayer.xEntity)
                {
                    SortedAnimated xEffect;
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Attack,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;

                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_AttackGlimmer,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;

                    VFX_PlayerGhostImage_Grow xEffect2;
                    xEffect2 = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(
                        xView.xEntity.Owner, 0.015f));
                    xEffect2.fVirtualHeightMod = 1f;
                    xEffect2.xRenderComponent.cColor = Color.Violet;
                    xEffect2.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                    xEffect2.xRenderComponent.xTransform = xView.xEntity.xTransform;

                    Program.game.xSoundSystem.PlayCue("Consume_potion", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Lightning)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The spark count is the variable scaled by FineTaste and truncated. Example:
                    // 3 sparks at a 1.2 factor gives 3.6, which becomes 3. Each spark gets the
                    // lightning base duration multiplied by 60. The doubled-duration pin is not
                    // consulted in this branch.
                    int SparkToSpawn = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_PotionLightning_SparksToSpawn) * (1 +
                        (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100.0f) *
                         xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste)));
                    for (int i = 0; i < SparkToSpawn; ++i)
                        _Spells_BadgeLightningConduit.SpawnArbitrary(xView, SpellVariable.GetInt(
                            SpellVariable.Handle.Misc_PotionLightning_BaseDuration) * 60);
                }

                // Visuals here are gated on the view being xLocalPlayer. The effect is drawn one
                // unit below the player, through the negative height modifier, and the player
                // flashes between the two given colours.
                if (xLocalPlayer == xView)
                {
                    SortedAnimated xEffect;
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Lightning,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;
                    xEffect.xRenderComponent.fAlpha = 0.85f;
                    xEffect.fVirtualHeightMod = -1f;

                    _EntityMaster_AddWatcher(new Watchers.PlayerFlashInColorsEffectWatcher(
                        xView, new Color(49, 113, 200), new Color(236, 255, 242)));

                    Program.game.xSoundSystem.PlayCue("Consume_potion", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Arrow)
            {
                // The same loot-mode rule as the arrow pin decides which peer creates the items,
                // so the potion's arrows and any pin arrows come from the same side.
                if ((EntityMaster.UseLocalLoot && xLocalPlayer == xView) ||
                    (!EntityMaster.UseLocalLoot && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client))
                {
                    int ArrowsToSpawn = SpellVariable.GetInt(SpellVariable.Handle.Misc_PotionArrow_ArrowsGained);
                    // The arrow count is scaled by FineTaste and truncated. Example: 10 arrows at
                    // a 1.15 factor gives 11.5, which becomes 11.
                    ArrowsToSpawn = (int)(ArrowsToSpawn * (1 +
                        (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100.0f) *
                         xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste)));

                    for (int i = 0; i < ArrowsToSpawn; i++)
                    {
                        Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow,
                                                           xView.xEntity.xTransform.v2Pos, xView.xEntity.xRenderComponent.fVirtualHeight,
                                                           xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer,
                                                           Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                    }
                }

                if (xLocalPlayer == xView)
                {
                    SortedAnimated xEffect;
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Arrow,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;
                    xEffect.xRenderComponent.fAlpha = 0.85f;

                    _EntityMaster_AddWatcher(new Watchers.PlayerFlashInColorsEffectWatcher(
                        xView, new Color(108, 38, 38), new Color(156, 78, 40)));

                    Program.game.xSoundSystem.PlayCue("Consume_potion", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Crit)
            {
                txAssociatedPotionIcon = HudRenderComponent.txBuffPot_Crit;

                // Crit follows the speed pattern. The variable is used directly as the amount,
                // doubled in duration by the pin, scaled by FineTaste and truncated to int when
                // the status effect is built.
                float fBuffValue = SpellVariable.Get(SpellVariable.Handle.Misc_PotionCrit_Increase);
                int iBuffTimeLimit = (int)(SpellVariable.Get(
                            SpellVariable.Handle.Misc_PotionCrit_BaseDuration) * 60.0f);

                if (xView.xEquipment.HasBadge(PinCodex.PinType.PotionEffectsHaveDoubledDuration))
                {
                    iBuffTimeLimit *= 2;
                }

                fBuffValue *= 1 +
                      (SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100.0f) *
                       xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.CritPotion,
                        new BaseStats.EBuffFloat(iBuffTimeLimit, (int)fBuffValue, EquipmentInfo.StatEnum.Crit));
                }

                if (xView.xEntity == CAS.LocalPlayer.xEntity)
                {
                    SortedAnimated xEffect;
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Precision,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;
                    xEffect.xRenderComponent.fAlpha = 0.85f;

                    VFX_PlayerGhostImage_Grow xEffect2;
                    xEffect2 = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(
                        xView.xEntity.Owner, 0.015f));
                    xEffect2.fVirtualHeightMod = 1f;
                    xEffect2.xRenderComponent.cColor = Color.Violet;
                    xEffect2.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                    xEffect2.xRenderComponent.xTransform = xView.xEntity.xTransform;

                    // Five star particles burst from a point offset by (0, 20) from the player,
                    // each at speed 2.5 in a random direction. The first particle uses the B
                    // variant and the rest use A. Directions come from RandomInVisual, so these
                    // particles do not advance RandomInLogic.
                    for (int i = 0; i < 5; i++)
                    {
                        Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                        var enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleA;
                        if (i == 0)
                            enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleB;

                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            xView.xEntity.xTransform.v2Pos + new Vector2(0, 20),
                            enEffect, v2Dir * 2.5f, 30, 10, 0.93f, RenderMaster.SubRenderLayer.AboveSorted));
                    }
                    Program.game.xSoundSystem.PlayCue("Consume_potion", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Wealth)
            {
                txAssociatedPotionIcon = HudRenderComponent.txBuffPot_Wealth;

                // Unlike speed, damage and crit, this buff has no FineTaste scaling. It carries a
                // fixed amount of 5 on the PLACEBO stat, and only its duration varies with the
                // pin.
                int iBuffTimeLimit = (int)(SpellVariable.Get(
                            SpellVariable.Handle.Misc_PotionWealth_BaseDuration) * 60.0f);

                if (xView.xEquipment.HasBadge(PinCodex.PinType.PotionEffectsHaveDoubledDuration))
                {
                    iBuffTimeLimit *= 2;
                }

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.WealthPotion,
                        new BaseStats.EBuffFloat(iBuffTimeLimit, 5, EquipmentInfo.StatEnum.PLACEBO));
                }

                if (xView.xEntity == CAS.LocalPlayer.xEntity)
                {
                    SortedAnimated xEffect;
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Wealth,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;

                    // This flash watcher is built with only the view and no colours, unlike the
                    // lightning and arrow branches.
                    _EntityMaster_AddWatcher(new Watchers.PlayerFlashInColorsEffectWatcher(xView));

                    Program.game.xSoundSystem.PlayCue("Consume_potion", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Loot)
            {
                txAssociatedPotionIcon = HudRenderComponent.txBuffPot_Loot;

                // Loot mirrors wealth: a fixed amount of 5 on the PLACEBO stat, no FineTaste
                // scaling, and only the duration doubled by the pin.
                int iBuffTimeLimit = (int)(SpellVariable.Get(
                            SpellVariable.Handle.Misc_PotionLoot_BaseDuration) * 60.0f);

                if (xView.xEquipment.HasBadge(PinCodex.PinType.PotionEffectsHaveDoubledDuration))
                {
                    iBuffTimeLimit *= 2;
                }

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.LootPotion,
                        new BaseStats.EBuffFloat(iBuffTimeLimit, 5, EquipmentInfo.StatEnum.PLACEBO));
                }

                if (xView.xEntity == CAS.LocalPlayer.xEntity)
                {
                    SortedAnimated xEffect;
                    xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects.PotionEffect_Loot,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;
                    xEffect.xRenderComponent.fAlpha = 0.85f;

                    // The loot effect watcher is registered only on the local player's peer,
                    // alongside the visual effects.
                    _EntityMaster_AddWatcher(new Watchers.LootPotionEffectWatcher(xView));

                    VFX_PlayerGhostImage_Grow xEffect2;
                    xEffect2 = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(
                        xView.xEntity.Owner, 0.015f));
                    xEffect2.fVirtualHeightMod = 1f;
                    xEffect2.xRenderComponent.cColor = Color.Violet;
                    xEffect2.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                    xEffect2.xRenderComponent.xTransform = xView.xEntity.xTransform;

                    Program.game.xSoundSystem.PlayCue("Consume_potion", xView.xEntity.xTransform);
                }
            }
            else if (enPotionType == ItemCodex.ItemTypes._PotionType_Chicken)
            {
                int iBuffTimeLimit = (int)(SpellVariable.Get(
                            SpellVariable.Handle.Misc_PotionChicken_BaseDuration) * 60.0f);

                if (xView.xEquipment.HasBadge(PinCodex.PinType.PotionEffectsHaveDoubledDuration))
                {
                    iBuffTimeLimit *= 2;
                }

                // The chicken transform counter is set on every peer before the role check, so
                // each peer counts down the transform locally. Only non-client peers register the
                // matching status effect.
                xView.xEntity.iChickenTransformCounter = iBuffTimeLimit;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ChickenPotion,
                        new BaseStats.EBuffFloat(iBuffTimeLimit, 5, EquipmentInfo.StatEnum.PLACEBO));
                }

                // Unlike the other branches, the chicken sound, animation switch and feathers are
                // not gated on the local player, so every peer that runs this method shows them.
                Program.GetTheGame().xSoundSystem.PlayCue("Chicken_idle1", xView.xEntity);

                // A player facing direction 3 switches to animation 2621, and every other
                // direction uses 2620. The animation restarts even if it is already playing.
                if (xView.xEntity.byAnimationDirection == 3)
                {
                    xView.xEntity.xRenderComponent.SwitchAnimation(2621, Animation.CancelOptions.RestartIfPlaying);
                }
                else
                {
                    xView.xEntity.xRenderComponent.SwitchAnimation(2620, Animation.CancelOptions.RestartIfPlaying);
                }

                SortedAnimated xEffect;
                // This effect is constructed at the player's position, not at Vector2.Zero, and is
                // then attached to the player's transform. Its height modifier of 10 lifts it
                // above the player.
                xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xView.xEntity.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects.PotionEffect_Chicken,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                xEffect.xParentRC = xView.xEntity.xRenderComponent;
                xEffect.fVirtualHeightMod = 10f;

                System.Random xRand = Program.GetTheGame().randomInVisual;
                Vector2 v2Spawn2 = xView.xEntity.xTransform.v2Pos + new Vector2(0, -3f);

                for (int i = 0; i < 7; i++)
                {
                    // Each direction starts as a random point in the square from -1 to 1 on both
                    // axes and is then normalized. Example: (0.6, -0.8) already has length 1 and
                    // stays unchanged.
                    Vector2 dir = new Vector2(-1.0f + (float)xRand.NextDouble() * 2.0f, -1.0f + (float)xRand.NextDouble() * 2.0f);
                    dir = dir.SafeNormalized();
                    SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WhiteFeatherParticle;

                    // One random draw, r, drives both the particle's fourth constructor argument
                    // and its animation speed, so the two move together. r = 0 gives 35 and a time
                    // warp of 0.7. r = 0.5 gives 47 and 1.0. Values just under 1 give 59 and
                    // nearly 1.3.
                    float fCasterVelRand = (float)xRand.NextDouble();
                    // The launch speed uses a separate draw and ranges from 1.5 to 3.5. The
                    // particles spawn 3 units above the player's position.
                    SortedAnimated xEffect3 = Program.GetTheGame()._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(v2Spawn2, enEffect,
                            dir * (1.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 2.0f)),
                            35 + (int)(25.0f * fCasterVelRand), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                    // The player's virtual height is added to the particle's own height, so the
                    // feathers start at the player's current height rather than ground level.
                    xEffect3.xRenderComponent.fVirtualHeight += xView.xEntity.xRenderComponent.fVirtualHeight;
                    (xEffect3.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (fCasterVelRand * 0.6f);
                }
            }
            #endregion

            #region Other
            // While any Lightning potion is recharging, drinking a different potion on a
            // non-client peer spawns extra conduit sparks. The loop stops at the first recharging
            // Lightning potion in every case, so at most one batch of sparks is spawned per drink.
            foreach (var Potion in xView.xInventory.lxPotionsRecharging)
            {
                if (Potion.enType == ItemCodex.ItemTypes._PotionType_Lightning)
                {
                    if (enPotionType == ItemCodex.ItemTypes._PotionType_Lightning ||
                        CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        break;
                    }
                    else
                    {
                        // This spark count is read as a plain integer with no FineTaste scaling,
                        // unlike the Lightning potion's own sparks.
                        int SparkToSpawn = SpellVariable.GetInt(SpellVariable.Handle.Misc_PotionLightning_SparksToSpawn_OnOtherPotion);
                        for (int i = 0; i < SparkToSpawn; ++i)
                            _Spells_BadgeLightningConduit.SpawnArbitrary(xView, SpellVariable.GetInt(
                            SpellVariable.Handle.Misc_PotionLightning_BaseDuration) * 60);

                        break;
                    }
                }
            }

            // The arcade health potion is excluded because it is used up. Every other type drunk
            // by the local player goes on cooldown.
            if (xView == xLocalPlayer && enPotionType != ItemCodex.ItemTypes._Consumable_HealthPotion)
            {
                // The potion is added to the recharging list only after the lightning loop above
                // has finished enumerating it. Adding to a List<T> during a foreach over that list
                // makes the enumerator throw.
                xView.xEntity.Owner.xInventory.lxPotionsRecharging.Add(xView.xEntity.xPotionToDrink);
                xView.xEntity.xPotionToDrink.iRechargeVisualCounter = 0;
                // The cooldown is looked up per potion type for the owning player. The visual
                // counter is reset so the recharge display starts from zero.
                xView.xEntity.xPotionToDrink.fLeftOnRecharge = Inventory.EquippedPotion.GetPotionCooldownByType(xView.xEntity.Owner, enPotionType);

                ItemDescription.ReRenderPotionIcon = true;

                if (txAssociatedPotionIcon != RenderMaster.txNullTex)
                {
                    // Reaching here means a buff branch set an icon. The sound and three notices
                    // appear only for speed, damage, crit, wealth and loot.
                    Program.GetTheGame().xSoundSystem.PlayCue("BuffUp", xView.xEntity.xTransform);

                    var txStartArrow = HudRenderComponent.txBuffStartArrow;
                    var frameimg = HudRenderComponent.txBufftimerFrame;

                    // Each buff notice raises the player's counter by 40, and the notices' virtual
                    // height includes a tenth of it. Example: from 0, the first buff puts its
                    // notices at the player's height + 100 + 4, and a second buff puts its notices
                    // at + 8, above the first.
                    xView.xEntity.iBuffNoticeMos += 40;
                    // The fade and finish frames are both pushed back by 5, so the notices stay
                    // fully visible that much longer before fading.
                    int iStayFrames = 5;

                    NoticeImage xNotice;
                    // The arrow image is offset right by half its width plus 3 and 23 units up. It
                    // moves at speed -2 over 30 frames of its count.
                    xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, txStartArrow, NoticeImage.ItemNoticeType.TreasureChest));
                    xNotice.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    xNotice.xRenderComponent.v2OffsetRenderPos.X = (txStartArrow.Width / 2) + 3;
                    xNotice.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10.0f);
                    xNotice.fMoveSpeed = -2;
                    xNotice.iFrameCount = 30;
                    xNotice.iFadeFrame += iStayFrames;
                    xNotice.iFinishFrame += iStayFrames;
                    // The timer frame is centred using the potion icon's width, so it lines up
                    // with the icon drawn next at the same height, offset and motion.
                    xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, frameimg, NoticeImage.ItemNoticeType.TreasureChest));
                    xNotice.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    xNotice.xRenderComponent.v2OffsetRenderPos.X = -txAssociatedPotionIcon.Width / 2 + 3;
                    xNotice.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10.0f);
                    xNotice.fMoveSpeed = -2;
                    xNotice.iFrameCount = 30;
                    xNotice.iFadeFrame += iStayFrames;
                    xNotice.iFinishFrame += iStayFrames;
                    // The potion icon shares the frame's offset, height, speed and timing, so the
                    // icon and frame rise together as one notice.
                    xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, txAssociatedPotionIcon, NoticeImage.ItemNoticeType.TreasureChest));
                    xNotice.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    xNotice.xRenderComponent.v2OffsetRenderPos.X = -txAssociatedPotionIcon.Width / 2 + 3;
                    xNotice.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10.0f);
                    xNotice.fMoveSpeed = -2;
                    xNotice.iFrameCount = 30;
                    xNotice.iFadeFrame += iStayFrames;
                    xNotice.iFinishFrame += iStayFrames;
                }
            }
            #endregion

            // Only the server broadcasts the drink. Clients learn which player used which potion
            // from this message.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // The message is a spell event with a fixed layout: the PotionUsed subtype byte,
                // the drinker's player number, then the potion type as an int. A receiver must
                // read these fields in the same order.
                OutMessage xMessage = _Network_CreateMessage(NetworkMessageType.Internal_SpellEvent);
                xMessage.Write((byte)SpellMessageTypes.PotionUsed);
                xMessage.Write(xView.xEntity.byPlayerNumberOnServer);
                xMessage.Write((int)enPotionType);

                // ReliableOrdered on this channel delivers every potion-use message, in the order
                // the server sent it.
                _Network_SendMessage(xMessage, SequenceChannel.PlayerStuff_7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }
    }
}
