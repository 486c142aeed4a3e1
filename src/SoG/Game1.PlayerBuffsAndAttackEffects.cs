/*
 * Shows the floating icons that mark a player's buff starting or ending, and applies shrine buffs
 * to every player's stats. It also folds weapon, talent, badge, card and stance bonuses into a
 * basic attack's AttackStats, and sums the hidden max-HP penalty levels. Each notice is three
 * NoticeImage effects (arrow, timer frame, icon) tied to the player's transform. Their height
 * comes from the entity's iBuffNoticeMos counter, which each notice raises, so stacked notices are
 * layered. Stat changes run only when the network role is not Client. A server tells the owning
 * client about a remote player's ended buff with a RemoteBuffEnded message.
 */
#region
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SoG
{
    public partial class Game1 : Game
    {
        #region Buffs
        /// <summary>
        /// Handles a potion or shrine buff running out for one player. The local player gets the
        /// sound and the end notice, and a server forwards the event for any other player. Sources
        /// that are not in the chain below leave the texture at txNullTex, which suppresses the
        /// local visuals but not the network message.
        /// </summary>
        public void _Player_PotionOrShrineBuffRanOut(PlayerView xView, BaseStats.StatusEffectSource enType)
        {
            // txNullTex is the "no icon" sentinel, tested again before any effect is spawned.
            Texture2D type = RenderMaster.txNullTex;
            if (enType == BaseStats.StatusEffectSource.LootPotion)
            {
                type = HudRenderComponent.txBuffPot_Loot;
            }
            else if (enType == BaseStats.StatusEffectSource.WealthPotion)
            {
                type = HudRenderComponent.txBuffPot_Wealth;
            }
            else if (enType == BaseStats.StatusEffectSource.CritPotion)
            {
                type = HudRenderComponent.txBuffPot_Crit;
            }
            else if (enType == BaseStats.StatusEffectSource.DamagePotionATK)
            {
                type = HudRenderComponent.txBuffPot_Damage;
            }
            else if (enType == BaseStats.StatusEffectSource.SpeedPotionASPD)
            {
                type = HudRenderComponent.txBuffPot_Speed;
            }
            else if (enType == BaseStats.StatusEffectSource.ShrineBuffASPD_ASPD)
            {
                // Shrine sources map to RogueLikeUniqueResources textures and potion sources to
                // HUD textures. The ATK and ASPD shrine buffs are matched only by their ATK and
                // ASPD halves, so the MATK and CSPD halves added alongside them get no end notice
                // of their own here.
                type = RogueLikeUniqueResources.txShrineBuff_ASPDUp;
            }
            else if (enType == BaseStats.StatusEffectSource.ShrineBuffATK_ATK)
            {
                type = RogueLikeUniqueResources.txShrineBuff_ATKUp;
            }
            else if (enType == BaseStats.StatusEffectSource.ShrineBuffEPReg)
            {
                type = RogueLikeUniqueResources.txShrineBuff_EPRegUp;
            }
            else if (enType == BaseStats.StatusEffectSource.ShrineBuffKnockback)
            {
                type = RogueLikeUniqueResources.txShrineBuff_KnockbackImmune;
            }
            else if (enType == BaseStats.StatusEffectSource.ShrineBuffMSPD)
            {
                type = RogueLikeUniqueResources.txShrineBuff_MSPDUp;
            }
            else if (enType == BaseStats.StatusEffectSource.ShrineBuffShield)
            {
                type = RogueLikeUniqueResources.txShrineBuff_ShieldUP;
            }

            // Visuals and sound are only produced on the machine whose local player lost the buff.
            // Other machines learn of it through the message sent below.
            if (xView == CAS.LocalPlayer)
            {
                if (type != RenderMaster.txNullTex)
                {
                    // Played only after an icon was found, so unknown sources stay silent.
                    Program.GetTheGame().xSoundSystem.PlayCue("BuffDown", xView.xEntity.xTransform);

                    Texture2D endArrow = HudRenderComponent.txBuffEndArrow;
                    Texture2D frame = HudRenderComponent.txBufftimerFrame;

                    // Each notice raises this counter by 40, which lifts fVirtualHeight by 40 / 10
                    // = 4 for every effect of this notice. A second notice on the same entity
                    // therefore sits 4 higher than the first.
                    xView.xEntity.iBuffNoticeMos += 40;

                    // Extra frames added to the fade and finish frames of each of the three
                    // images, so all three fade and vanish on the same frames.
                    int loopCount = 5;

                    // First image is the end arrow. It is shifted right by half its own width plus
                    // 3, so it sits beside the icon rather than over it.
                    NoticeImage nImage = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, endArrow, NoticeImage.ItemNoticeType.TreasureChest));
                    // Assigning the entity's transform makes the image follow the player instead
                    // of staying at the spawn position.
                    nImage.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    nImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    nImage.xRenderComponent.v2OffsetRenderPos.X = endArrow.Width / 2 + 3;
                    // Entity height + 100 keeps the notice over the player sprite. The
                    // iBuffNoticeMos / 10 term stacks repeated notices, for example 40 → +4, 80 →
                    // +8.
                    nImage.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10f);
                    // Negative move speed; the same value is used on all three images, so they
                    // drift together.
                    nImage.fMoveSpeed = -2.0f;
                    nImage.iFrameCount = 30;
                    nImage.iFadeFrame += loopCount;
                    nImage.iFinishFrame += loopCount;

                    // Timer frame drawn behind the icon. Its X offset uses the icon's width rather
                    // than the frame's, so the frame lines up with the icon spawned next.
                    nImage = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, frame, NoticeImage.ItemNoticeType.TreasureChest));
                    nImage.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    nImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    // Integer division: an icon 20 pixels wide gives -10 + 3 = -7.
                    nImage.xRenderComponent.v2OffsetRenderPos.X = -type.Width / 2 + 3;
                    nImage.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10f);
                    nImage.fMoveSpeed = -2.0f;
                    nImage.iFrameCount = 30;
                    nImage.iFadeFrame += loopCount;
                    nImage.iFinishFrame += loopCount;

                    // Buff icon itself, with the same offsets, height and timing as the frame so
                    // the two overlap exactly.
                    nImage = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, type, NoticeImage.ItemNoticeType.TreasureChest));
                    nImage.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    nImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    nImage.xRenderComponent.v2OffsetRenderPos.X = -type.Width / 2 + 3;
                    nImage.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10f);
                    nImage.fMoveSpeed = -2.0f;
                    nImage.iFrameCount = 30;
                    nImage.iFadeFrame += loopCount;
                    nImage.iFinishFrame += loopCount;
                }
            }

            // A remote player's expiry is sent only by the server. A client that sees a remote
            // player's buff end does nothing here.
            if (xView != CAS.LocalPlayer)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // Message layout is the AltCoopCode, then the source enum as a ushort. The
                    // receiver must read them in that order and width.
                    OutMessage omMessage = _Network_CreateMessage(NetworkMessageType.SoGWorldSpecific);
                    omMessage.Write(NetworkMessage.AltCoopCode.RemoteBuffEnded);
                    omMessage.Write((ushort)enType);
                    // ReliableOrdered on the player channel, so the end message cannot arrive
                    // before earlier player messages on that channel or be lost.
                    _Network_SendMessage(omMessage, xView, SequenceChannel.PlayerStuff_7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        /// <summary>
        /// Applies one shrine buff to every player in dixPlayers. For each player it adds the stat
        /// effects (unless this machine is a Client), shows a violet ghost on the local player
        /// only, and shows a start notice with sound over every player. A source outside the chain
        /// gives no stats, ghost or notice.
        /// </summary>
        public void _Player_ActivateShrineBuff(BaseStats.StatusEffectSource enType)
        {
            // Declared outside the loop, but every branch reassigns it, so each player sees the
            // same texture for a given enType.
            Texture2D type = RenderMaster.txNullTex;
            foreach (PlayerView pView in dixPlayers.Values)
            {
                if (enType == BaseStats.StatusEffectSource.ShrineBuffATK_ATK)
                {
                    type = RogueLikeUniqueResources.txShrineBuff_ATKUp;
                    // The multiplier and duration are read each time through the loop, once per
                    // player.
                    float multi = SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ATKIncrease);
                    // Duration is converted from seconds to frames at 60 per second; for example
                    // 30 s becomes 1800 frames.
                    int iLength = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_DurationInSeconds) * 60);

                    // Stats are changed only when this machine is not a Client, so clients show
                    // the visuals while stat changes stay on the server or single-player side.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // ATK and MATK each get a buff scaled to that player's current stat and
                        // truncated to int. For example, iATK 120 with a multiplier of 0.25 adds
                        // 30 ATK. Both halves are registered under separate sources so each can be
                        // tracked on its own.
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffATK_ATK, new BaseStats.EBuffFloat(iLength, (int)(pView.xEntity.xBaseStats.iATK * multi), EquipmentInfo.StatEnum.ATK));
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffATK_MATK, new BaseStats.EBuffFloat(iLength, (int)(pView.xEntity.xBaseStats.iMATK * multi), EquipmentInfo.StatEnum.MATK));
                    }

                    // Compares entities, so the ghost effect is spawned once, only for the player
                    // on this machine.
                    if (pView.xEntity == CAS.LocalPlayer.xEntity)
                    {
                        // The 0.015f is passed to the grow effect's constructor; the same value is
                        // used in every shrine branch.
                        VFX_PlayerGhostImage_Grow ghost = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(pView.xEntity.Owner, 0.015f));
                        ghost.fVirtualHeightMod = 1.0f;
                        ghost.xRenderComponent.cColor = Color.Violet;
                        // One above the player's own virtual height, so the ghost renders just
                        // over the sprite and follows its transform.
                        ghost.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 1;
                        ghost.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    }
                }
                else if (enType == BaseStats.StatusEffectSource.ShrineBuffASPD_ASPD)
                {
                    type = RogueLikeUniqueResources.txShrineBuff_ASPDUp;
                    float multi = SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ASPDIncrease);
                    int iLength = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_DurationInSeconds) * 60);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Unlike the ATK branch, the ASPD and CSPD buff amount is the configured
                        // value cast to int, not scaled by a current stat.
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffASPD_ASPD, new BaseStats.EBuffFloat(iLength, (int)multi, EquipmentInfo.StatEnum.ASPD));
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffASPD_CSPD, new BaseStats.EBuffFloat(iLength, (int)multi, EquipmentInfo.StatEnum.CSPD));
                    }
                    if (pView.xEntity == CAS.LocalPlayer.xEntity)
                    {
                        VFX_PlayerGhostImage_Grow ghost = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(pView.xEntity.Owner, 0.015f));
                        ghost.fVirtualHeightMod = 1.0f;
                        ghost.xRenderComponent.cColor = Color.Violet;
                        ghost.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 1;
                        ghost.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    }
                }
                else if (enType == BaseStats.StatusEffectSource.ShrineBuffEPReg)
                {
                    type = RogueLikeUniqueResources.txShrineBuff_EPRegUp;
                    float multi = SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_EPRegIncrease);
                    int iLength = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_DurationInSeconds) * 60);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // EP regen, move speed, shield regen and knockback resistance pass the
                        // float value unchanged as the buff amount.
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffEPReg, new BaseStats.EBuffFloat(iLength, multi, EquipmentInfo.StatEnum.EPRegen));
                    }

                    if (pView.xEntity == CAS.LocalPlayer.xEntity)
                    {
                        VFX_PlayerGhostImage_Grow ghost = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(pView.xEntity.Owner, 0.015f));
                        ghost.fVirtualHeightMod = 1.0f;
                        ghost.xRenderComponent.cColor = Color.Violet;
                        ghost.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 1;
                        ghost.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    }
                }
                else if (enType == BaseStats.StatusEffectSource.ShrineBuffMSPD)
                {
                    type = RogueLikeUniqueResources.txShrineBuff_MSPDUp;
                    float multi = SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_MSPDIncrease);
                    int iLength = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_DurationInSeconds) * 60);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffMSPD, new BaseStats.EBuffFloat(iLength, multi, EquipmentInfo.StatEnum.FlatMoveSpeed));
                    }

                    if (pView.xEntity == CAS.LocalPlayer.xEntity)
                    {
                        VFX_PlayerGhostImage_Grow ghost = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(pView.xEntity.Owner, 0.015f));
                        ghost.fVirtualHeightMod = 1.0f;
                        ghost.xRenderComponent.cColor = Color.Violet;
                        ghost.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 1;
                        ghost.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    }
                }
                else if (enType == BaseStats.StatusEffectSource.ShrineBuffShield)
                {
                    type = RogueLikeUniqueResources.txShrineBuff_ShieldUP;
                    float multi = SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ShieldRegIncrease);
                    int iLength = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_DurationInSeconds) * 60);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffShield, new BaseStats.EBuffFloat(iLength, multi, EquipmentInfo.StatEnum.ShldRegen));
                    }

                    if (pView.xEntity == CAS.LocalPlayer.xEntity)
                    {
                        VFX_PlayerGhostImage_Grow ghost = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(pView.xEntity.Owner, 0.015f));
                        ghost.fVirtualHeightMod = 1.0f;
                        ghost.xRenderComponent.cColor = Color.Violet;
                        ghost.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 1;
                        ghost.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    }
                }
                else if (enType == BaseStats.StatusEffectSource.ShrineBuffKnockback)
                {
                    type = RogueLikeUniqueResources.txShrineBuff_KnockbackImmune;
                    float multi = SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_KnockbackResIncrease);
                    int iLength = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_DurationInSeconds) * 60);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffKnockback, new BaseStats.EBuffFloat(iLength, multi, EquipmentInfo.StatEnum.KnockbackResistance));
                    }

                    if (pView.xEntity == CAS.LocalPlayer.xEntity)
                    {
                        VFX_PlayerGhostImage_Grow ghost = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(pView.xEntity.Owner, 0.015f));
                        ghost.fVirtualHeightMod = 1.0f;
                        ghost.xRenderComponent.cColor = Color.Violet;
                        ghost.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 1;
                        ghost.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    }
                }
                else if (enType == BaseStats.StatusEffectSource.ShrineBuffSRankHeal)
                {
                    type = RogueLikeUniqueResources.txShrineBuff_SRankHeal;
                    float multi = SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_KnockbackResIncrease);
                    int iLength = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_DurationInSeconds) * 60);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // This source is added with StatEnum.PLACEBO as its stat, so it can be
                        // tracked by its source.
                        pView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.ShrineBuffSRankHeal, new BaseStats.EBuffFloat(iLength, multi, EquipmentInfo.StatEnum.PLACEBO));
                    }

                    if (pView.xEntity == CAS.LocalPlayer.xEntity)
                    {
                        VFX_PlayerGhostImage_Grow ghost = Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(pView.xEntity.Owner, 0.015f));
                        ghost.fVirtualHeightMod = 1.0f;
                        ghost.xRenderComponent.cColor = Color.Violet;
                        ghost.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 1;
                        ghost.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    }
                }

                // Runs for every player, not only the local one, so all players on this machine
                // see each other's buff notices. The ghost above is local-only.
                if (type != RenderMaster.txNullTex)
                {

                    // Sound is positioned at each player's transform and played once per player.
                    Program.GetTheGame().xSoundSystem.PlayCue("BuffUp", pView.xEntity.xTransform);

                    Texture2D arrow = HudRenderComponent.txBuffStartArrow;
                    Texture2D frame = HudRenderComponent.txBufftimerFrame;

                    // Same stacking counter as the end notice; start and end notices share it, so
                    // they layer with each other too.
                    pView.xEntity.iBuffNoticeMos += 40;

                    int loopCount = 5;

                    // Start arrow uses the same offsets and timing as the end arrow in
                    // _Player_PotionOrShrineBuffRanOut, only with a different texture.
                    NoticeImage nImage = Program.game._EffectMaster_AddEffect(new NoticeImage(pView.xEntity.xTransform.v2Pos, arrow, NoticeImage.ItemNoticeType.TreasureChest));
                    nImage.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    nImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    nImage.xRenderComponent.v2OffsetRenderPos.X = arrow.Width / 2 + 3;
                    nImage.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 100 + (pView.xEntity.iBuffNoticeMos / 10f);
                    nImage.fMoveSpeed = -2.0f;
                    nImage.iFrameCount = 30;
                    nImage.iFadeFrame += loopCount;
                    nImage.iFinishFrame += loopCount;

                    nImage = Program.game._EffectMaster_AddEffect(new NoticeImage(pView.xEntity.xTransform.v2Pos, frame, NoticeImage.ItemNoticeType.TreasureChest));
                    nImage.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    nImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    // Offset is based on the icon's width so the frame sits centred behind the
                    // icon spawned next.
                    nImage.xRenderComponent.v2OffsetRenderPos.X = -type.Width / 2 + 3;
                    nImage.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 100 + (pView.xEntity.iBuffNoticeMos / 10f);
                    nImage.fMoveSpeed = -2.0f;
                    nImage.iFrameCount = 30;
                    nImage.iFadeFrame += loopCount;
                    nImage.iFinishFrame += loopCount;

                    nImage = Program.game._EffectMaster_AddEffect(new NoticeImage(pView.xEntity.xTransform.v2Pos, type, NoticeImage.ItemNoticeType.TreasureChest));
                    nImage.xRenderComponent.xTransform = pView.xEntity.xTransform;
                    nImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    nImage.xRenderComponent.v2OffsetRenderPos.X = -type.Width / 2 + 3;
                    nImage.xRenderComponent.fVirtualHeight = pView.xEntity.xRenderComponent.fVirtualHeight + 100 + (pView.xEntity.iBuffNoticeMos / 10f);
                    nImage.fMoveSpeed = -2.0f;
                    nImage.iFrameCount = 30;
                    nImage.iFadeFrame += loopCount;
                    nImage.iFinishFrame += loopCount;
                }
            }
        }

        /// <summary>
        /// Shows a buff notice with any icon. iArrow picks the arrow: 0 draws none, -1 the end
        /// arrow, any other value the start arrow. The sound plays only when iArrow is 0 or more,
        /// so -1 and other negatives are silent. For example, iArrow -2 draws a start arrow with no
        /// sound. txNullTex makes the call a no-op.
        /// </summary>
        public void _Player_ShowArbitraryBuffIcon(PlayerView xView, int iArrow, Texture2D txIcon)
        {
            if (txIcon != RenderMaster.txNullTex)
            {
                if (iArrow >= 0)
                {
                    Program.GetTheGame().xSoundSystem.PlayCue("BuffUp", xView.xEntity.xTransform);
                }

                Texture2D arrow = HudRenderComponent.txBuffStartArrow;
                Texture2D frame = HudRenderComponent.txBufftimerFrame;

                // Raised even when no arrow is drawn, so frame-and-icon-only notices still stack
                // with the others.
                xView.xEntity.iBuffNoticeMos += 40;

                int loopCount = 5;

                if (iArrow != 0)
                {
                    if (iArrow == -1)
                    {
                        arrow = HudRenderComponent.txBuffEndArrow;
                    }

                    NoticeImage nImage = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, arrow, NoticeImage.ItemNoticeType.TreasureChest));
                    nImage.xRenderComponent.xTransform = xView.xEntity.xTransform;
                    nImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    nImage.xRenderComponent.v2OffsetRenderPos.X = arrow.Width / 2 + 3;
                    nImage.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10f);
                    nImage.fMoveSpeed = -2.0f;
                    nImage.iFrameCount = 30;
                    nImage.iFadeFrame += loopCount;
                    nImage.iFinishFrame += loopCount;
                }

                NoticeImage fImage = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, frame, NoticeImage.ItemNoticeType.TreasureChest));
                fImage.xRenderComponent.xTransform = xView.xEntity.xTransform;
                fImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                // Frame offset follows the icon's width, matching the icon image below so they
                // overlap.
                fImage.xRenderComponent.v2OffsetRenderPos.X = -txIcon.Width / 2 + 3;
                fImage.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10f);
                fImage.fMoveSpeed = -2.0f;
                fImage.iFrameCount = 30;
                fImage.iFadeFrame += loopCount;
                fImage.iFinishFrame += loopCount;

                fImage = Program.game._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos, txIcon, NoticeImage.ItemNoticeType.TreasureChest));
                fImage.xRenderComponent.xTransform = xView.xEntity.xTransform;
                fImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                fImage.xRenderComponent.v2OffsetRenderPos.X = -txIcon.Width / 2 + 3;
                fImage.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 100 + (xView.xEntity.iBuffNoticeMos / 10f);
                fImage.fMoveSpeed = -2.0f;
                fImage.iFrameCount = 30;
                fImage.iFadeFrame += loopCount;
                fImage.iFinishFrame += loopCount;
            }
        }
        #endregion

        #region Player Specific Effects
        /// <summary>
        /// Finishes a basic attack's AttackStats before it is dealt. It first sets damage scaling
        /// (weapon multiplier, base stat, handedness ratio) and then applies one-shot bonuses, some
        /// of which it consumes. Last it writes burn, chill and breaking-power entries into
        /// denxSpecialEffects. The order matters: multipliers compound, the additive arrow bonus is
        /// later scaled by the card multiplier, and the Backhander percentage applies to base
        /// damage already raised by Arcane Charge.
        /// </summary>
        public void _Player_EmpowerAttackStatsWithBasicAttackEffects(PlayerView xView, AttackStats xAS, bool bUsedPerfectStance)
        {
            PlayerView pView = xView;
            PlayerEntity pEntity = xView.xEntity;
            bool bPerfectStance = bUsedPerfectStance;

            // Both start at zero and are added into the damage figures below.
            int iFlatCC = 0;
            int iFlatDamage = 0;

            if (bPerfectStance)
            {
                // A perfect stance sets the bonus crit multiplier to 100 for this attack.
                xAS.fBonusCritMultiplier = 100f;
            }

            // Called before any damage numbers are set on xAS.
            pEntity.xAttackPhase.RegisterCurrent();


            // After a perfect guard, breaking power is raised to the configured minimum but never
            // lowered. A value already above the minimum is kept.
            if (bPerfectStance && xAS.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
            {
                xAS.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
            }

            // The weapon multiplier is a percentage, so 120 scales the modifier by 1.2. The / 100f
            // keeps this a float division.
            xAS.fDamageModifier *= (pEntity.Owner.xEquipment.xWeapon.iDamageMultiplier + iFlatDamage) / 100f;

            // Weapons without an auto-attack spell hit with ATK alone. Those with one use MATK +
            // ATK, and each pairing has its own damage ratio.
            if (pEntity.Owner.xEquipment.xBufferWeapon.enAutoAttackSpell == WeaponInfo.AutoAttackSpell.None)
            {
                xAS.iBaseDamage = pEntity.xBaseStats.iATK + iFlatCC;
                // The default WeaponCategory value selects the 1H ratio; any other category takes
                // the 2H ratio.
                if (pEntity.Owner.xEquipment.xBufferWeapon.enWeaponCategory == default(WeaponInfo.WeaponCategory))
                {
                    xAS.fDamageModifier *= SpellVariable.Get(SpellVariable.Handle.PlayerStats_1HMeleeATKDamageRatio);
                }
                else
                {
                    xAS.fDamageModifier *= SpellVariable.Get(SpellVariable.Handle.PlayerStats_2HMeleeATKDamageRatio);
                }
            }
            else
            {
                xAS.iBaseDamage = pEntity.xBaseStats.iMATK + pEntity.xBaseStats.iATK + iFlatCC;
                if (pEntity.Owner.xEquipment.xBufferWeapon.enWeaponCategory == default(WeaponInfo.WeaponCategory))
                {
                    xAS.fDamageModifier *= SpellVariable.Get(SpellVariable.Handle.PlayerStats_1HWandMATKDamageRatio);
                }
                else
                {
                    xAS.fDamageModifier *= SpellVariable.Get(SpellVariable.Handle.PlayerStats_2HWandMATKDamageRatio);
                }
            }

            // Needs both the badge and the temporary key, which is set elsewhere. Removing the key
            // makes the bonus apply to this one attack only.
            if (pEntity.Owner.xEquipment.HasBadge(PinCodex.PinType.CastingSpellDoublesNextBasicAttackDamage) && pEntity.dsfArbitraryTemporaryValues.ContainsKey("PinDoubleAADMGAfterSpell"))
            {
                pEntity.dsfArbitraryTemporaryValues.Remove("PinDoubleAADMGAfterSpell");

                // Converted from percent; for example 200 gives a multiplier of 2.0.
                float fMulti = SpellVariable.Get(SpellVariable.Handle.Pin_IncreasedBasicAttackAfterSpell_DamageMultiplierInPCT) / 100;
                xAS.fDamageModifier *= fMulti;

                Watchers.BadgeOrbitParticleEffectWatcher.Detonate(pEntity.Owner, PinCodex.PinType.CastingSpellDoublesNextBasicAttackDamage);
            }

            // The key is consumed so the empowerment lasts one attack. This bonus adds 2.0 to the
            // modifier instead of multiplying, so its weight depends on the multipliers already
            // applied.
            if (pView.xEntity.dsfArbitraryTemporaryValues.ContainsKey("ArrowFireBasicAttackEmpower"))
            {
                pView.xEntity.dsfArbitraryTemporaryValues.Remove("ArrowFireBasicAttackEmpower");

                xAS.fDamageModifier += 2.0f;
                Watchers.BadgeOrbitParticleEffectWatcher.Detonate(xView, PinCodex.PinType.FireWillEmpowerNextAADamage);
            }

            // Card bonus is percent on top of 1; for example 15 gives ×1.15. It also scales the
            // additive arrow bonus above.
            if (pView.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.GhostShip_Skeleton))
            {
                xAS.fDamageModifier *= 1 + SpellVariable.Get(SpellVariable.Handle.Card_SkeletonWarrior_BasicAttackDamageIncreaseInPCT) / 100;
            }

            // Adds charges × per-charge percent × talent level to base damage. For example, base
            // 100, 2 charges, 5 per charge and level 3 give 100 × 30 / 100 = 30, so 130. The
            // charges are then cleared, so one attack uses them all.
            if (pEntity.iArcaneChargeLevelBonus > 0)
            {
                xAS.iBaseDamage += (int)((xAS.iBaseDamage * (pEntity.iArcaneChargeLevelBonus * (SpellVariable.Get(SpellVariable.Handle.Talent_ArcaneCharge_ATKIncreasePerCharge) * pEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_ArcaneCharge)) / 100f)));

                pEntity.iArcaneChargeLevelBonus = 0;
            }

            if (pEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Backhander) > 0)
            {
                // Applies only while the active animation falls in either of the two ranges tested
                // here.
                if (Utility.IsWithinRange(pEntity.xRenderComponent.iActiveAnimation, (int)(Enums.PlayerAnimationType.DuelingSwingDownAttack), (int)(Enums.PlayerAnimationType.DuelingStabDown_Finisher))
                    || Utility.IsWithinRange(pEntity.xRenderComponent.iActiveAnimation, 104, 108))
                {
                    // Percent of the current base damage, which may already include the Arcane
                    // Charge bonus, so the two compound.
                    xAS.iBaseDamage += (int)((xAS.iBaseDamage * (SpellVariable.Get(SpellVariable.Handle.Talent_Backhander_ATKIncrease) * pEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Backhander)) / 100f));
                }
            }

            // Holds the talent's burn chance, or 0 when the talent is absent, so the weapon check
            // below can compare against it.
            float fBurnChance = 0;

            if (pEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_BurningWeapon) > 0)
            {
                // Chance = per-level value × talent level, then divided by 100; for example 4 × 3
                // = 12 gives 0.12.
                float fChance = SpellVariable.Get(SpellVariable.Handle.Talent_BurningWeapon_ChanceToBurn) * pEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_BurningWeapon);
                fChance /= 100;

                // Crippling Blast raises the chance by a percentage; with 0 levels the factor is 1
                // and the chance is unchanged.
                fChance *= 1 + ((SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) * pEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast)) / 100f);

                fBurnChance = fChance;

                // Burn damage is a percent of MATK, for the whole burn.
                float fBurnDamPerTwoSeconds = pEntity.xBaseStats.iMATK * (SpellVariable.Get(SpellVariable.Handle.Talent_BurningWeapon_BurningDamagePercent) / 100f);

                int iDurationFrames = 5 * 60;

                // 300 frames / 30 = 10 ticks, so the total is split into ten parts. For example, a
                // total of 10 gives 1 per tick.
                fBurnDamPerTwoSeconds /= (iDurationFrames / 30);

                // Float array layout is chance, duration in frames, damage per tick. The indexer
                // overwrites any Burn entry already on xAS.
                xAS.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Burn, new float[] { fChance, 5 * 60, fBurnDamPerTwoSeconds });
            }

            // The weapon's burn effect uses its own chance and the same damage formula as the
            // talent.
            if (pEntity.Owner.xEquipment.xWeapon.lenSpecialEffects.Contains(EquipmentInfo.SpecialEffect.BurnChancePyre))
            {
                float fChance = SpellVariable.Get(SpellVariable.Handle.Equipment_SmashLight_BurnChance);

                float fBurnDamPerTwoSeconds = pEntity.xBaseStats.iMATK * (SpellVariable.Get(SpellVariable.Handle.Talent_BurningWeapon_BurningDamagePercent) / 100f);

                int iDurationFrames = 5 * 60;

                fBurnDamPerTwoSeconds /= (iDurationFrames / 30);

                //ONLY replace if it's better than default chance/effects
                if (fChance > fBurnChance)
                {
                    // When the talent is absent fBurnChance is 0, so any positive weapon chance is
                    // written here.
                    xAS.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Burn, new float[] { fChance, 5 * 60, fBurnDamPerTwoSeconds });
                }
            }

            // Chill chance adds the talent (per-level value × level) and the Yeti card, each
            // converted from percent. For example, 5 × 2 / 100 + 10 / 100 = 0.2.
            float fChillChance = ((SpellVariable.Get(SpellVariable.Handle.Talent_ChillyTouch_ChanceToChill) * pEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_ChillyTouch)) / 100f) + ((pEntity.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.Yeti) ? SpellVariable.Get(SpellVariable.Handle.Card_Yeti_ChillChance) : 0) / 100f);

            // A weapon with the chill effect adds its own percent on top; the sources stack by
            // addition.
            if (pEntity.Owner.xEquipment.xWeapon.lenSpecialEffects.Contains(EquipmentInfo.SpecialEffect.ChillChance))
            {
                fChillChance += SpellVariable.Get(SpellVariable.Handle.Equipment_GiantIcicle_SlowChance) / 100f;
            }

            // No chill source means no Chill entry is written, so any Chill entry already on xAS
            // stays.
            if (fChillChance > 0)
            {
                float fChance = fChillChance;

                fChance *= 1 + ((SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) * pEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast)) / 100f);

                // Stored as 1 minus the configured value; for example a value of 0.3 gives 0.7.
                float fSlowFactor = 1 - SpellVariable.Get(SpellVariable.Handle.Talent_ChillyTouch_SlowFactor);
                // The cast binds before the multiplication, so only whole seconds count; for
                // example 2.5 becomes 2 × 60 = 120 frames.
                int iSlowLengthInFrames = (int)SpellVariable.Get(SpellVariable.Handle.Talent_ChillyTouch_SlowDurationInSeconds) * 60;

                if (pEntity.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.BlueSlime))
                {
                    // Blue Slime card lengthens the slow by a percentage, truncated to whole
                    // frames; for example 120 frames with 50 gives 180.
                    iSlowLengthInFrames = (int)(iSlowLengthInFrames * (1 + (SpellVariable.Get(SpellVariable.Handle.Card_BlueSlime_FreezeAndChillProlongedDuration) / 100f)));
                }

                // Chill layout is chance, duration in frames, slow factor, after the chance has
                // been scaled by Crippling Blast.
                xAS.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill, new float[] { fChance, iSlowLengthInFrames, fSlowFactor });
            }

            if (pEntity.Owner.xEquipment.xWeapon.lenSpecialEffects.Contains(EquipmentInfo.SpecialEffect.BreakingPower))
            {
                // The BreakingPower entry carries a single value, 3, fixed here rather than read
                // from SpellVariable.
                xAS.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.BreakingPower, new float[] { 3 });
            }
        }
        #endregion

        /// <summary>
        /// Sums the two hidden penalty skills; the second counts ten per level. For example, levels
        /// 3 and 2 give 3 + 20 = 23. With neither skill learned the result is 0.
        /// </summary>
        public int _Player_GetCurrentMaxHPPenalty(PlayerView xView)
        {
            int iReturn = 0;
            iReturn += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Hidden_MaxHPPenalty1);
            iReturn += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Hidden_MaxHPPenalty10) * 10;
            return iReturn;
        }
    }
}
