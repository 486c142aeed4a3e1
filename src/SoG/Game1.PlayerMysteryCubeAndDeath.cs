/*
 * Runs player-side gameplay events: mystery cube procs against an enemy, staff slime summons, the
 * bloodlust notice icon, player death with its game-over check, restoring a player's state on
 * (re)spawn, and the quest skip prompt. The methods share per-entity state kept in the entity's
 * arbitrary cooldown and temporary value dictionaries, plus the entity's collision, render and
 * stat components. Most branches are gated on the network role: the server or local-only game
 * decides outcomes and sends messages, and clients mostly act only for their own local player.
 * Death marks the view dead and then asks _Player_CheckIfAllAreDead whether a multiplayer game is
 * over, while _Player_RefreshView rebuilds the colliders and per-life counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;

namespace SoG
{
    /// <summary>
    /// A bunch of helpful functions for player and player-adjacent stuff.
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Rolls a mystery cube effect on a percent chance while not on cooldown.
        /// Each failed roll ticks up the mystery cube var, raising the chance.
        /// WARNING: This function can kill the enemy.
        /// </summary>
        /// <param name="xView"></param>
        public void _Player_RollForMysteryCube(PlayerView xView, Enemy xEnemy)
        {
            //Ignore if cooldown is ongoing
            if (xView.xEntity.dsiArbitraryCooldowns.ContainsKey("myscube"))
            {
                return;
            }
            //Obtain the chance and update the repeat adder
            float fChance = (float)SpellVariable.Get(SpellVariable.Handle.Equipment_MysteryCube_ChancePerProcInPCT);
            // The spell variable holds a percentage, so dividing by 100 gives a probability, for
            // example 5 becomes 0.05.
            fChance /= 100f;
            // The failure counter "myscubeX" is created at 0 on first use, so the increment below
            // always has a key to work on.
            if (!xView.xEntity.dsfArbitraryTemporaryValues.ContainsKey("myscubeX"))
            {
                xView.xEntity.dsfArbitraryTemporaryValues["myscubeX"] = 0;
            }
            xView.xEntity.dsfArbitraryTemporaryValues["myscubeX"]++;
            // The counter is incremented before it is used, so even the first roll is boosted.
            // With a base of 0.05, roll 1 uses 0.05 × (1/5 + 1) = 0.06 and roll 5 uses 0.05 × 2 =
            // 0.10. The counter only goes back to 0 on a success that is not refreshed.
            fChance *= (xView.xEntity.dsfArbitraryTemporaryValues["myscubeX"] / 5f) + 1f;
            //Roll against the chance
            if (CAS.RandomInLogic.NextDouble() <= (double)fChance)
            {
                // Builds the candidate effect indices 0 to 9, then removes the ones that cannot
                // apply to this enemy before picking one.
                List<int> lstPool = new List<int>();
                //gives all effects
                for (int ix = 0; ix < 10; ix++)
                {
                    lstPool.Add(ix);
                }
                //Effect 3 is never rolled
                lstPool.Remove(3);
                //Effect 6 hits hard if the enemy is massive, removing if not
                if (xEnemy.xEnemyDescription.enCategory != EnemyDescription.Category.Boss)
                {
                    lstPool.Remove(6);
                }
                //Effect 8 is a freeze, this is removed if the enemy has freeze immunity
                if (xEnemy.xBaseStats.bFreezeImmunity)
                {
                    lstPool.Remove(8);
                }
                // Picks uniformly among the remaining indices. With 3 and 6 removed, for example,
                // each of the 8 left has a 1 in 8 chance.
                int iEffect = lstPool[CAS.RandomInLogic.Next(lstPool.Count)];
                // When set, the success bookkeeping at the end is skipped: no cooldown, no counter
                // reset, no notice. The next hit can then roll again at the raised chance.
                bool bRefreshOnFail = false;
                //Heal player for 5% MaxHP
                if (iEffect == 0)
                {
                    xSoundSystem.PlayCue("Spells_Heal", xView.xEntity.xTransform);
                    // The heal amount is truncated by the ushort cast, so 250 max HP gives 12, not
                    // 12.5.
                    _Player_Heal(xView, (ushort)(xView.xEntity.xBaseStats.iMaxHP * 0.05f));
                }
                //Buff a random stat for 300 frames
                else if (iEffect == 1)
                {
                    // Picks ATK, DEF or SPD with equal odds and casts that buff for 300 frames.
                    int ix = CAS.RandomInLogic.Next(3);
                    if (ix == 0)
                    {
                        _Spells_BuffATKInstance.CastArbitrary(xView, 300, 3);
                    }
                    else if (ix == 1)
                    {
                        _Spells_BuffDEFInstance.CastArbitrary(xView, 300, 3);
                    }
                    else if (ix == 2)
                    {
                        _Spells_BuffSPDInstance.CastArbitrary(xView, 300, 3);
                    }
                }
                //Inflict death mark
                else if (iEffect == 2)
                {
                    // Applies a death mark to the struck enemy, with this player as the caster.
                    _Spells_DeathMarkInstance.CreateArbitrary(xEnemy, xView);
                }
                //Become a chicken
                else if (iEffect == 3)
                {
                    xView.xEntity.dsiArbitraryCooldowns["myscubeC"] = new Utility.CInt(30);
                    int iFrames = 180;
                    xView.xEntity.iChickenTransformCounter = iFrames;
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.PlaceboChicken, new BaseStats.EBuffFloat(iFrames, 5.0f, EquipmentInfo.StatEnum.PLACEBO), true);
                    }
                    Program.GetTheGame().xSoundSystem.PlayCue("Chicken_idle1", xView.xEntity, true, false);
                    if (xView.xEntity.byAnimationDirection == 3)
                    {
                        xView.xEntity.xRenderComponent.SwitchAnimation(2621, Animation.CancelOptions.RestartIfPlaying);
                    }
                    else
                    {
                        xView.xEntity.xRenderComponent.SwitchAnimation(2620, Animation.CancelOptions.RestartIfPlaying);
                    }
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PotionEffect_Chicken, RenderMaster.SubRenderLayer.Unregistered));
                    xEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xEffect.xParentRC = xView.xEntity.xRenderComponent;
                    xEffect.fVirtualHeightMod = 10;
                    //FEATHER TIME!
                    Random rand = Program.GetTheGame().randomInVisual;
                    Vector2 v2EffectPos = xView.xEntity.xTransform.v2Pos + new Vector2(0, -3);
                    for (int ix = 0; ix < 7; ix++)
                    {
                        Vector2 v2Dir = new Vector2(-1 + ((float)rand.NextDouble() * 2), -1 + ((float)rand.NextDouble() * 2));
                        v2Dir = v2Dir.SafeNormalized();
                        SortedAnimated.SortedAnimatedEffects enFEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WhiteFeatherParticle;
                        float fRandSpinny = (float)rand.NextDouble();
                        SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2EffectPos, enFEffect, v2Dir * (1.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 2.0f)), 35 + (int)(25f * fRandSpinny), 25, 0.9f));
                        sa.xRenderComponent.fVirtualHeight += xView.xEntity.xRenderComponent.fVirtualHeight;
                        (sa.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (fRandSpinny * 0.6f);
                    }
                }
                else if (iEffect == 4)
                {
                    // Spawns four lightning conduits for this player, each with the same argument
                    // of 600.
                    int icnt = 4;
                    for (int ix = 0; ix < icnt; ix++)
                    {
                        _Spells_BadgeLightningConduit.SpawnArbitrary(xView, 600);
                    }
                }
                else if (iEffect == 5)
                {
                    int iCount = 0;
                    int iCountMax = 5;
                    // Counts the one-arrow pickups already in the item list and stops early at the
                    // cap of 5, so the loop never counts past iCountMax.
                    foreach (Item xItem in dixItemList.Values)
                    {
                        if (xItem.enType == ItemCodex.ItemTypes._Special_OneArrow)
                        {
                            iCount++;
                            if (iCount == iCountMax)
                            {
                                break;
                            }
                        }
                    }
                    // If 5 or more such pickups already exist, no arrows drop and the proc counts
                    // as failed (see bRefreshOnFail).
                    if (iCount >= iCountMax)
                    {
                        bRefreshOnFail = true;
                    }
                    else
                    {
                        // Only one machine creates the 10 arrows. With local loot it is the owning
                        // local player; otherwise it is the server or local-only game, so a client
                        // does not create duplicates.
                        if ((EntityMaster.UseLocalLoot && xLocalPlayer == xView) || (!EntityMaster.UseLocalLoot && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client))
                        {
                            int icount = 10;
                            for (int ix = 0; ix < icount; ix++)
                            {
                                _EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow, xView.xEntity.xTransform.v2Pos, xView.xEntity.xRenderComponent.fVirtualHeight, xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer, Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                            }
                        }
                    }
                }
                else if (iEffect == 6)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(xEnemy.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike, RenderMaster.SubRenderLayer.Unregistered));
                    // Reachable only for bosses, since index 6 was removed from the pool
                    // otherwise. It deals a flat 999 arbitrary damage, which can kill the enemy.
                    _Enemy_TakeArbitraryDamage(xEnemy, 999, 0, null);
                    // Camera shake happens only on the machine where this view is the local
                    // player.
                    if (xView == xLocalPlayer)
                    {
                        CAS.Camera.SetShake(30);
                    }
                }
                //Drop coins based on the enemy level
                else if (iEffect == 7)
                {
                    // The coin budget is 10 per enemy level. Level 0 or below gives 0, which skips
                    // all drops.
                    int totalGold = xEnemy.xBaseStats.iLevel * 10;
                    if (totalGold > 0)
                    {
                        int smallCoins = 0;
                        int bigSilverCoins = 0;
                        int smallGoldCoins = 0;
                        // Greedy split: above 30, one small gold coin takes 25; above 10, one big
                        // silver takes 10; at 10 or less the remainder becomes that many small
                        // silver coins. Level 5 (50) gives 1 gold, 2 big silver and 5 small. Level
                        // 3 (30) gives 2 big silver and 10 small.
                        while (totalGold > 0)
                        {
                            if (totalGold > 30)
                            {
                                smallGoldCoins++;
                                totalGold -= 25;
                            }
                            if (totalGold > 10)
                            {
                                bigSilverCoins++;
                                totalGold -= 10;
                            }
                            if (totalGold <= 10)
                            {
                                smallCoins += totalGold;
                                totalGold = 0;
                            }
                        }
                        for (int ix = 0; ix < smallCoins; ix++)
                        {
                            // Each coin gets a random velocity with both components in [-2, 2) and
                            // iDenyGravity set to 40. All three coin loops use the same pattern.
                            _EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallSilver, xView.xEntity.xTransform.v2Pos, xView.xEntity.xRenderComponent.fVirtualHeight, xView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 40;
                        }
                        for (int ix = 0; ix < bigSilverCoins; ix++)
                        {
                            _EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver, xView.xEntity.xTransform.v2Pos, xView.xEntity.xRenderComponent.fVirtualHeight, xView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 40;
                        }
                        for (int ix = 0; ix < smallGoldCoins; ix++)
                        {
                            _EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallGold, xView.xEntity.xTransform.v2Pos, xView.xEntity.xRenderComponent.fVirtualHeight, xView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 40;
                        }
                    }
                }
                //1 to 3 enemies get frozen
                else if (iEffect == 8)
                {
                    int iTargets = 1;

                    // Starts with one target and adds one for each of two independent 1 in 3
                    // rolls, giving 1 to 3 targets. All three happen with a chance of 1/9.
                    if (CAS.RandomInLogic.Next(3) == 0)
                    {
                        iTargets += 1;
                    }
                    if (CAS.RandomInLogic.Next(3) == 0)
                    {
                        iTargets += 1;
                    }
                    for (int ix = 0; ix < iTargets; ix++)
                    {
                        // The exempt list is rebuilt for each target slot. Inside a slot, every
                        // enemy examined is added to it, so the search keeps moving outward to the
                        // next closest enemy.
                        List<Enemy> lxExempt = new List<Enemy>();
                        Enemy xTarget;
                        do
                        {
                            // Skips enemies that are freeze-immune, chill-immune or already
                            // frozen. The loop ends on the first eligible enemy, or on null when
                            // none is left within 200 of the player.
                            xTarget = _Enemies_GetClosestEnemyByDistanceToHitbox(xView.xEntity.xTransform.v2Pos, 200f, xView.xEntity.xCollisionComponent.xMovementCollider, lxExempt);
                            lxExempt.Add(xTarget);
                        } while (xTarget != null && (xTarget.xBaseStats.bFreezeImmunity || xTarget.xBaseStats.bChillImmunity || xTarget.bFrozen));
                        // A null target means no eligible enemy was in range, so that slot does
                        // nothing.
                        if (xTarget != null)
                        {
                            // Freezes the target for 420 and tags it with a fresh id taken from
                            // the shared spell id pool, which the post-increment advances.
                            Program.game._Enemy_Freeze(xTarget, 420, ISpellInstance.iIDPool++);
                        }
                    }
                }
                //Spawn a priestess fan pin effect, far or close
                else if (iEffect == 9)
                {
                    // A coin flip chooses the far or the close fan pin. Either one is created
                    // later by a watcher, not at once.
                    int iEgg = CAS.RandomInLogic.Next(2);
                    if (iEgg == 0)
                    {
                        _EntityMaster_AddWatcher(new Watchers.InstantiatePinEffectAfterDelay(xView, PinCodex.PinType.PriestessFan_Far));
                    }
                    else
                    {
                        _EntityMaster_AddWatcher(new Watchers.InstantiatePinEffectAfterDelay(xView, PinCodex.PinType.PriestessFan_Close));
                    }
                }
                //Reset the adder and show a notice icon
                if (!bRefreshOnFail)
                {
                    // On success, sets a 60 cooldown that blocks the early return at the top, and
                    // resets the failure counter, so the chance drops back to its first-roll
                    // value.
                    xView.xEntity.dsiArbitraryCooldowns["myscube"] = new Utility.CInt(60);
                    xView.xEntity.dsfArbitraryTemporaryValues["myscubeX"] = 0;
                    // iBuffNoticeMos is raised by 40 and then divided by 10 in the height below,
                    // so notices shown close together stack at different heights.
                    xView.xEntity.iBuffNoticeMos += 40;
                    int iFrames = (45);
                    float fMod = 0f;
                    Texture2D xTexture = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/mysterycube");
                    NoticeImage xInd = _EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, xTexture, NoticeImage.ItemNoticeType.TreasureChest));
                    xInd.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    xInd.xRenderComponent.v2OffsetRenderPos.Y = -23 + fMod;
                    xInd.xRenderComponent.v2OffsetRenderPos.X = 0;
                    // The height is the player's height plus 100 plus iBuffNoticeMos/10. For
                    // example, a player at height 0 with iBuffNoticeMos of 40 gives 104.
                    xInd.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100f + (xView.xEntity.iBuffNoticeMos / 10f);
                    xInd.fMoveSpeed = -2.0f;
                    xInd.iFrameCount = 30;
                    xInd.iFadeFrame += iFrames;
                    xInd.iFinishFrame += iFrames;
                    xSoundSystem.PlayCue("EndasilCubeTriggers", xView.xEntity.xTransform);
                    // Only the server sends the ack. It carries the player number and the chosen
                    // effect index as a byte, so the receiver must read them in that order.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage xOW = _Network_CreateMessage(NetworkMessageType.PlayerInformation, false);
                        xOW.Write((byte)PlayerInformationType.PlayerItemUseAck);
                        xOW.Write(xView.xEntity.byPlayerNumberOnServer);
                        xOW.Write((byte)iEffect);
                        _Network_SendMessage(xOW, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Summons the given slime from a staff
        /// 1 - Green
        /// 2 - Red
        /// 3 - Blue
        /// 4 - Orang
        /// </summary>
        /// <param name="v2Pos"></param>
        /// <param name="iVariant"></param>
        /// <param name="xView"></param>
        public void _Player_SummonStaffSlime(Vector2 v2Pos, int iVariant, ushort iID, PlayerView xView)
        {
            NPC talien = null;
            // A null view falls back to the local player, so every later xView access has an
            // owner.
            if (xView == null)
            {
                xView = xLocalPlayer;
            }
            // Variants 1 to 4 pick the slime type and its ally behaviour class. The behaviour cast
            // must match the NPC type made in the same branch.
            if (iVariant == 1)
            {
                talien = Program.game._EntityMaster_AddNPC(iID, NPCCodex.NPCTypes.CombatPet_SlimeStaff_Green, v2Pos);
                (talien.xBehaviour as Behaviours.SlimeAI_Ally).xPlayerOwner = xView;
                // The slime's HP and base ATK both come from the owner's iHybridATK50. The slime
                // also joins the owner's collider layer and is drawn half desaturated.
                talien.xBaseStats.iHP = xView.xEntity.xBaseStats.iHybridATK50;
                talien.xBaseStats.iBaseATK = xView.xEntity.xBaseStats.iHybridATK50;
                talien.xCollisionComponent.ChangeColliderLayer(xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer);
                talien.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
                talien.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.5f;
            }
            else if (iVariant == 2)
            {
                talien = Program.game._EntityMaster_AddNPC(iID, NPCCodex.NPCTypes.CombatPet_SlimeStaff_Red, v2Pos);
                (talien.xBehaviour as Behaviours.SlimeAI_Ally).xPlayerOwner = xView;
                talien.xBaseStats.iHP = xView.xEntity.xBaseStats.iHybridATK50;
                talien.xBaseStats.iBaseATK = xView.xEntity.xBaseStats.iHybridATK50;
                talien.xCollisionComponent.ChangeColliderLayer(xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer);
                talien.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
                talien.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.5f;
            }
            else if (iVariant == 3)
            {
                talien = Program.game._EntityMaster_AddNPC(iID, NPCCodex.NPCTypes.CombatPet_SlimeStaff_Blue, v2Pos);
                (talien.xBehaviour as Behaviours.BlueSlimeAI_Ally).xPlayerOwner = xView;
                talien.xBaseStats.iHP = xView.xEntity.xBaseStats.iHybridATK50;
                talien.xBaseStats.iBaseATK = xView.xEntity.xBaseStats.iHybridATK50;
                talien.xCollisionComponent.ChangeColliderLayer(xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer);
                talien.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
                talien.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.5f;
            }
            else if (iVariant == 4)
            {
                talien = Program.game._EntityMaster_AddNPC(iID, NPCCodex.NPCTypes.CombatPet_SlimeStaff_Orange, v2Pos);
                (talien.xBehaviour as Behaviours.OrangeSlimeAI_Ally).xPlayerOwner = xView;
                talien.xBaseStats.iHP = xView.xEntity.xBaseStats.iHybridATK50;
                // The orange slime gets only 35% of the owner's value as ATK, truncated, so 200
                // gives 70. Its HP is still the full value.
                talien.xBaseStats.iBaseATK = (int)(xView.xEntity.xBaseStats.iHybridATK50 * 0.35f);
                talien.xCollisionComponent.ChangeColliderLayer(xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer);
                talien.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
                talien.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.5f;
            }
            // Any variant outside 1 to 4 leaves talien null, so no NPC is spawned and this block
            // is skipped.
            if (talien != null)
            {
                talien.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight;
                // The new slime starts at the owner's height, then scales in from 0.5 to 1.0 and
                // fades in from 0 to 1 over 12.
                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(talien.xRenderComponent, 12, 0.5f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1.0f), true);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(talien.xRenderComponent, 12, 1f, 0f, 0), true);
            }
            // The payload order is type, subtype, X, Y, variant byte, id, then player number. The
            // receiving code must read the fields in exactly this order.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOW = _Network_CreateMessage();
                xOW.Write((byte)NetworkMessageType.EntityInformation);
                xOW.Write((byte)EntityInformationType.CombatPetEvent);
                xOW.Write(v2Pos.X);
                xOW.Write(v2Pos.Y);
                xOW.Write((byte)iVariant);
                xOW.Write(iID);
                xOW.Write(xView.xEntity.byPlayerNumberOnServer);
                _Network_SendMessage(xOW, SequenceChannel.Pets_10, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Plays the bloodthirst activation sound and, if buff icons are enabled, shows the boots
        /// icon rising above the local player. It always acts on the local player.
        /// </summary>
        public void _Player_CreateBloodLustStartEffect()
        {
            Program.game.xSoundSystem.PlayInterfaceCue("BerserkerBootsActivated");
            Texture2D texture = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/bootsofbloodthirst");
            PlayerView xUser = xLocalPlayer;
            // The sound always plays, but the floating icon and the iBuffNoticeMos bump happen
            // only when iShowBuffIcons is above 0.
            if (Program.game.xOptions.iShowBuffIcons > 0)
            {
                xUser.xEntity.iBuffNoticeMos += 40;
                int iFrameDelay = (45);
                NoticeImage xInd = _EffectMaster_AddEffect(new NoticeImage(xUser.xEntity.xTransform.v2Pos, texture, NoticeImage.ItemNoticeType.TreasureChest));
                xInd.xRenderComponent.xTransform = xUser.xEntity.xTransform;
                xInd.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xInd.xRenderComponent.v2OffsetRenderPos.X = 0;
                xInd.xRenderComponent.fVirtualHeight = xUser.xEntity.xRenderComponent.fVirtualHeight + 100f + (xUser.xEntity.iBuffNoticeMos / 10f);
                xInd.fMoveSpeed = -2.0f;
                xInd.iFrameCount = 30;
                xInd.iFadeFrame += iFrameDelay;
                xInd.iFinishFrame += iFrameDelay;
            }
        }

        /// <summary>
        /// Returns if any enemy excluding the given one is contained in the provided list
        /// </summary>
        /// <param name="lx"></param>
        /// <param name="xExempt"></param>
        /// <returns></returns>
        public bool _Player_HitListHasEnemy(List<IEntity> lx, Enemy xExempt = null)
        {
            // Returns on the first Enemy that is not the exempt one. An empty list gives false.
            // With no exempt enemy given, any enemy counts.
            foreach (IEntity xEntity in lx)
            {
                if (xEntity is Enemy && xEntity != xExempt)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Default kill: shows the ghost effect and is not replay-safe, so it does nothing while a
        /// replay is playing.
        /// </summary>
        public void _Player_KillPlayer(PlayerView xView)
        {
            _Player_KillPlayer(xView, true, false);
        }

        /// <summary>
        /// Kills the given player
        /// </summary>
        public void _Player_KillPlayer(PlayerView xView, bool bWithEffect, bool bReplaySafe = false)
        {
            // During replay playback, deaths are ignored unless the caller marks the call
            // replay-safe. Recording still logs the death first.
            if (xInput_Game.xPlayingReplay != null && !bReplaySafe)
            {
                return;
            }
            if (xInput_Game.xRecordingReplay != null)
            {
                xInput_Game.xRecordingReplay.RecordPlayerDeath();
            }
            // For the local player, any open in-game or generic menu is closed. The death trigger
            // fires only in networked roles, never in local-only play.
            if (xView == xLocalPlayer)
            {
                if (xInGameMenu.bInGameMenu)
                {
                    xInGameMenu.Exit();
                }
                if (xGenericMenu != null && xGenericMenu.bInMenu)
                {
                    xGenericMenu.OnTrueExit();
                }
                if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                {
                    _Trigger_HandleTriggerEvent(FlagCodex.FlagID._Trigger_LocalPlayerDeath);
                }
            }
            // Runs on the server or local-only game, or on a client for its own player. It
            // rebuilds the per-death map of which of four spell kinds this player owned and at
            // what power level.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || xLocalPlayer == xView)
            {
                // The values are copied into a list first, so the iteration works on a snapshot of
                // the active spell instances.
                List<ISpellInstance> liUs = xEntityMaster.dixActiveSpellInstances.Values.ToList();
                xView.xEntity.deniSpellsActiveOnDeath.Clear();
                foreach (ISpellInstance xISpell in liUs)
                {
                    if (xISpell.xSpellOwner == xView.xEntity)
                    {
                        if (xISpell is _Spells_FrostyFriendInstance)
                        {
                            xView.xEntity.deniSpellsActiveOnDeath[SpellCodex.SpellTypes._Unique_FrostySpecial] = xISpell.iPowerLevel;
                        }
                        else if (xISpell is _Spells_CloudInstance)
                        {
                            xView.xEntity.deniSpellsActiveOnDeath[SpellCodex.SpellTypes._TEMP_Cloud] = xISpell.iPowerLevel;
                        }
                        else if (xISpell is _Skills_ShadowCloneInstance)
                        {
                            xView.xEntity.deniSpellsActiveOnDeath[SpellCodex.SpellTypes._Skill_ShadowClone] = xISpell.iPowerLevel;
                        }
                        else if (xISpell is _Skills_BerserkInstance)
                        {
                            xView.xEntity.deniSpellsActiveOnDeath[SpellCodex.SpellTypes._Skill_Berserk] = xISpell.iPowerLevel;
                        }
                    }
                }
            }
            // The removal is reported before the entity is marked dead and its stats, collisions
            // and input are reset below.
            _Enemies_ReportWorldActorRemoval(xView.xEntity);

            xView.xViewStats.bIsDead = true;
            xSoundSystem.PlayCue("Player_Death", xView.xEntity.xTransform);
            xView.xEntity.xBaseStats.ResetAll();
            xView.xEntity.xResurrectAid.Reset();
            // Movement colliders are set to ghost and combat colliders are deactivated, so the
            // dead player neither blocks movement nor takes hits.
            xView.xEntity.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xView.xEntity.xInput.Reset();
            _Player_DoTheChokaChoka(xView);
            //Show the ghost effect if specified
            if (bWithEffect)
            {
                xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(73 + xView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying); //FrameData to death Frame enum
                xView.xEntity.iDeathLoop = 1;
                xView.xEntity.xRenderComponent.SetEffect(dsxEffects["FlashWhite"], 10);
            }
            //Check for game over
            OutMessage xOutMessage;
            // Clients never decide game over here. The server notifies each remote player and
            // checks for a full wipe. A local-only game goes straight to game over.
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                //Tell everyone the player died
                if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // Sends YouDied with the dead player's connection id to every player view
                    // except the host's own, on channel 7 reliable ordered.
                    foreach (PlayerView xOtherView in dixPlayers.Values)
                    {
                        if (xOtherView != xLocalPlayer)
                        {
                            //Everyone that is not me
                            xOutMessage = _Network_CreateMessage();
                            xOutMessage.Write((byte)NetworkMessageType.YouDied);
                            xOutMessage.Write(xView.iConnectionIdentifier);
                            _Network_SendMessage(xOutMessage, xOtherView, 7, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                    //Game over if all players are dead
                    if (xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen && !xLevelMaster.bInContentLoad && _Player_CheckIfAllAreDead())
                    {
                        // Multiplayer game over starts only if it is not already showing, no level
                        // content is loading, and every player is dead.
                        _State_GameOverMultiplayer();
                    }
                }
                else
                {
                    _State_GameOver();
                }
            }
        }

        /// <summary>
        /// Returns true if all players in the dictionary are dead, false otherwise
        /// </summary>
        /// <returns></returns>
        public bool _Player_CheckIfAllAreDead()
        {
            // Stops at the first living player. An empty player dictionary finds no one alive and
            // so returns true.
            bool bFoundAlive = false;
            foreach (PlayerView p_xView in dixPlayers.Values)
            {
                if (!p_xView.xViewStats.bIsDead)
                {
                    bFoundAlive = true;
                    break;
                }
            }
            if (!bFoundAlive)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// "Respawn" the given player by restoring the player state
        /// </summary>
        /// <param name="p_xView"></param>
        public void _Player_RefreshView(PlayerView p_xView)
        {
            // Clears per-life traversal, blink, barrier and utility counters so the player starts
            // fresh.
            p_xView.xEntity.iJumpOrClimbProgress = 0;
            p_xView.xEntity.xJumpDown = null;
            p_xView.xEntity.xClimbUp = null;
            p_xView.xEntity.iBarrierCastCooldown = 0;
            p_xView.xEntity.iSubsequentBlinkCastResetIn = 0;
            p_xView.xEntity.iSubsequentBlinkCasts = 0;
            p_xView.xEntity.iUtilityFlowCount = 0;
            // Outside roguelike mode, the potion buffs listed here are removed on refresh. In
            // roguelike mode they are kept.
            if (CAS.GameMode != StateMaster.GameModes.RogueLike)
            {
                p_xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.SpeedPotionASPD);
                p_xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.SpeedPotionCSPD);
                p_xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.LootPotion);
                p_xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.WealthPotion);
                p_xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DamagePotionATK);
                p_xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DamagePotionMATK);
                p_xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.CritPotion);
            }
            if (p_xView.xEntity.iChickenTransformCounter > 0)
            {
                // An active chicken transform is cut to a counter of 1 rather than cleared to 0.
                p_xView.xEntity.iChickenTransformCounter = 1;
            }
            p_xView.xEntity.xFullFocusGroundEffect = null;
            p_xView.xEntity.lxSpawnedSmashBalls.Clear();
            // Revert Movement collider (the old colliders leave the collision master first)
            p_xView.xEntity.xCollisionComponent.UnregisterAll();
            // UnregisterAll runs first so the old colliders leave the collision master before they
            // are replaced. The new movement sphere has radius 4.
            p_xView.xEntity.xCollisionComponent.xMovementCollider = new SphereCollider(4.0f, Vector2.Zero, p_xView.xEntity.xTransform, 10.0f, p_xView.xEntity);
            p_xView.xEntity.xCollisionComponent.xMovementCollider.bIsLarge = false;
            // Revert combat collider
            p_xView.xEntity.xCollisionComponent.lxHitboxColliders.Clear();
            // The main hitbox is the one at index 0 of the cleared list, with radius 5 and offset
            // (0, -2). Later code depends on that index.
            p_xView.xEntity.xCollisionComponent.AddHitboxCollider(new SphereCollider(5.0f, new Vector2(0, -2), p_xView.xEntity.xTransform, 10.0f, p_xView.xEntity), Collider.ColliderLayers.Players);
            // With the "wideshield" debug flag, two extra player hitboxes are added at indices 1
            // and 2, start inactive, and become the entity's shield hitboxes.
            if (CAS.IsDebugFlagSet_Release("wideshield"))
            {
                p_xView.xEntity.xCollisionComponent.AddHitboxCollider(new SphereCollider(5.0f, new Vector2(0, -2),
                 p_xView.xEntity.xTransform, 10.0f, p_xView.xEntity), Collider.ColliderLayers.Players);
                p_xView.xEntity.xCollisionComponent.AddHitboxCollider(new SphereCollider(5.0f, new Vector2(0, -2),
                 p_xView.xEntity.xTransform, 10.0f, p_xView.xEntity), Collider.ColliderLayers.Players);
                p_xView.xEntity.xCollisionComponent.lxHitboxColliders[1].bIsActive = false;
                p_xView.xEntity.xCollisionComponent.lxHitboxColliders[2].bIsActive = false;
                p_xView.xEntity.lcolShieldHitBoxes.Clear();
                p_xView.xEntity.lcolShieldHitBoxes.Add(p_xView.xEntity.xCollisionComponent.lxHitboxColliders[1]);
                p_xView.xEntity.lcolShieldHitBoxes.Add(p_xView.xEntity.xCollisionComponent.lxHitboxColliders[2]);
            }
            // Revert collider layers
            p_xView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers = Utility.CreateIntMask(1);
            // The layer masks are set before the movement collider is registered below, so it is
            // registered with its final layers.
            p_xView.xEntity.xCollisionComponent.lxHitboxColliders[0].ibitLayers = Utility.CreateIntMask(1);
            xCollisionMaster.RegisterMovementCollider(p_xView.xEntity.xCollisionComponent.xMovementCollider);
            p_xView.xEntity.enTargetable = PlayerEntity.Targetable.Full;
            p_xView.xEntity.xOnFishplate = null;
            p_xView.xEntity.bTwoHandDisabled = false;
            // This block runs once per view, guarded by bSpawnedInWorld, which is set at the end.
            if (!p_xView.bSpawnedInWorld)
            {
                if (p_xView == xLocalPlayer)
                {
                    List<ItemCodex.ItemTypes> bNewlyObtained = new List<ItemCodex.ItemTypes>();
                    foreach (ItemCodex.ItemTypes it in xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems)
                    {
                        //Exception to add bee to pets
                        if (!(it == ItemCodex.ItemTypes._KeyItem_BeeTamingFlower && CAS.GameMode == StateMaster.GameModes.Story && p_xView.xJournalInfo.denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Bee)))
                        {
                            // Only items the inventory does not already have are added, each with
                            // amount 1, so repeated refreshes cannot stack them. The bee flower is
                            // skipped in story mode when the bee pet is already owned.
                            if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(it))
                            {
                                xLocalPlayer.xInventory.SetItemAmount(it, 1);
                                bNewlyObtained.Add(it);
                            }
                        }
                    }
                    // In roguelike mode, items carried over from story mode are always set to
                    // amount 1, and they are not reported as new.
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        foreach (ItemCodex.ItemTypes it in xGlobalData.xLocalRoguelikeData.henItemsFromStoryMode)
                        {
                            xLocalPlayer.xInventory.SetItemAmount(it, 1);
                        }
                    }
                    // Outside roguelike mode, the newly granted items are given to the GUI, and
                    // the counter is started so they can be shown.
                    if (bNewlyObtained.Count > 0 && xStateMaster.enGameMode != StateMaster.GameModes.RogueLike)
                    {
                        xLocalPlayer.xGUIStuff.lenNewFromRogue = bNewlyObtained;
                        xLocalPlayer.xGUIStuff.iNewFromRogueCounter = 1;
                    }
                }
                p_xView.bSpawnedInWorld = true;
            }
        }

        /// <summary>
        /// Show prompt to skip quest, if conditions are met
        /// </summary>
        /// <param name="enQuest"></param>
        public void _Player_ShowQuestSkipPromptOfApplicable(Quests.QuestCodex.QuestID enQuest)
        {
            //Only ask for skip if in singuluar mode and forfilling criteria
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly && CAS.LocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Contains(enQuest))
            {
                // Only local-only games ask, and only for quests this character has already
                // completed. A quest not marked skippable ends the method here.
                Quests.QuestDescription xDesc = Quests.QuestCodex.GetQuestDescription(enQuest);
                if (!xDesc.bSkippable)
                {
                    return;
                }
                // The quest is stored first so the "Query SkipQuest" script on the prompt can look
                // up which quest to skip.
                CAS.LocalPlayer.xGUIStuff.enQuestToSkip = enQuest;
                xDialogueSystem.EndDialogueFinal();
                _Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText("NoticesAndTips", "QuestCanBeSkipped"), false);
                // The script is attached to the first line of the custom dialogue just entered,
                // which is the skip question.
                xDialogueSystem.xCurrentDialogue.lxDialogueLines[0].lsOnScripts.Add("Query SkipQuest");
                // Clears the popup render component after the dialogue has been set up.
                xDialogueSystem.xPopUpRenderComponent = null;
            }
        }
    }
}
