/*
 * Starts spells, skills and quick-slot items for a player and keeps the roles of a networked game
 * in step. Input handlers check the slot and record the press or release for a replay when the
 * local player acts. Spells then go through _Skill_ActivateSkill, which compares the entity's
 * current spell charge before and after activation to detect a new one. A client runs the cast
 * locally and sends its input to the host in a player movement message started by
 * __Input_CreateSpellInputMessage. A server relays new charges and blinks to the other initialized
 * players, and revive code rebuilds charges remembered at death.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Spell casting

        /// <summary>
        /// Both the magical and the physical cast entry points forward their arguments unchanged to
        /// the same shared routine.
        /// </summary>
        public void _Player_MagicalSpellCast(PlayerView xView, int iCharge, SpellCodex.SpellTypes enType)
        {
            _Player_SpellOrSkillCast(xView, iCharge, enType);
        }

        /// <summary>
        /// Same forwarding as the magical cast.
        /// </summary>
        public void _Player_PhysicalSpellCast(PlayerView xView, int iCharge, SpellCodex.SpellTypes enType)
        {
            _Player_SpellOrSkillCast(xView, iCharge, enType);
        }

        /// <summary>
        /// Runs an activation that passed its prerequisites. A server tells the other clients
        /// about the new charge with message 64.
        /// </summary>
        public void _Skill_ActivateSkill(PlayerView xView, ISpellActivation xActivation, SpellCodex.SpellTypes enType, int iSpellCastState)
        {
            // __Input_ActivateSpellslot has already run this check once; any result other than
            // Eligible ends the call here, with no charge and no message.
            if (xActivation.TryActivate() != ISpellActivation.PrereqConditionsMet.Eligible)
                return;

            // The charge held before activation is kept so a new charge can be told apart from one
            // already running. If SuccessfulActivation leaves the same object, or none, nothing is
            // broadcast.
            SpellCharge xPrevious = xView.xEntity.xCurrentSpellCharge;
            xActivation.SuccessfulActivation(iSpellCastState);

            SpellCharge xCharge = xView.xEntity.xCurrentSpellCharge;
            if (xCharge == null || xCharge == xPrevious || xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
                return;

            // Each remote player that has finished initializing to the server gets its own copy.
            // The host's own view is skipped, and so is the caster, whose client already ran the
            // activation before sending its input.
            foreach (PlayerView xOther in dixPlayers.Values)
            {
                if (xOther == xLocalPlayer || xOther == xView || !xOther.bInitializedToServer)
                    continue;

                OutMessage xMessage = _Network_CreateMessage();
                // Written in the order _Spells_EnterSpellCharge_Client reads it back: the caster's
                // 64-bit connection identifier, the spell type as a ushort, the cast state as one
                // byte, then the animation direction byte.
                xMessage.Write((byte)64);
                xMessage.Write(xView.iConnectionIdentifier);
                xMessage.Write((ushort)enType);
                xMessage.Write((byte)iSpellCastState);
                xMessage.Write(xView.xEntity.byAnimationDirection);
                _Network_SendMessage(xMessage, xOther, SequenceChannel.Spellcharges_18, NetDeliveryMethod.ReliableOrdered);
            }
            // Called once after the loop, even when no player was sent a message.
            xCharge.AfterServerCreationMessageSent();
        }

        /// <summary>
        /// Message 64: another player entered a spell charge on the server.
        /// </summary>
        public void _Spells_EnterSpellCharge_Client(InMessage msg)
        {
            // All four fields are read before the lookup, so a message naming an unknown player is
            // still consumed in full before it is dropped.
            long lnr = msg.ReadInt64();
            SpellCodex.SpellTypes enType = (SpellCodex.SpellTypes)msg.ReadUInt16();
            byte byCastState = msg.ReadByte();
            byte byDirection = msg.ReadByte();
            if (!dixPlayers.ContainsKey(lnr))
                return;

            PlayerView xView = dixPlayers[lnr];
            // The direction is set before activation, so the charge starts facing the way the
            // caster faced.
            xView.xEntity.byAnimationDirection = byDirection;
            // A fresh activation is built for the remote view, and TryActivate is not run, so
            // prerequisites are not checked again on this side.
            ISpellActivation xActivation = SpellCodex.GetSpellDescription(enType).GetActivation();
            xActivation.xOwnerView = xView;
            xActivation.SuccessfulActivation(byCastState);
        }

        /// <summary>
        /// Dispatches on the slot's type tag. Any other type returns false, meaning nothing was
        /// activated.
        /// </summary>
        public bool _Input_ActivateQuickSlot(PlayerView xView, Equipment.QuickSlot xSlot)
        {
            if (xSlot.enType == Equipment.QuickSlot.Type.Spell)
                return __Input_ActivateSpellslot(xView, xSlot as Equipment.SpellSlot);
            if (xSlot.enType == Equipment.QuickSlot.Type.Item)
                return __Input_ActivateItemslot(xView, xSlot as Equipment.ItemSlot);
            return false;
        }

        public bool __Input_ActivateSpellslot(PlayerView xView, Equipment.SpellSlot xSlot)
        {
            PlayerEntity xEntity = xView.xEntity;
            // A spell can start only while the current attack or the current spell can be
            // cancelled; with both flags false, the press is refused.
            if (!xEntity.bAttackCancelable && !xEntity.bSpellCancelable)
                return false;

            // Read before activation and sent later as an int, Null when no buffer weapon is set.
            ItemCodex.ItemTypes enWeapon = __Input_BufferWeaponType(xView);
            ISpellActivation xActivation = SpellCodex.GetSpellDescription(xSlot.enSpellType).GetActivation();
            xActivation.xOwnerView = xView;
            if (xActivation.TryActivate() != ISpellActivation.PrereqConditionsMet.Eligible)
                return false;

            if (xInput_Game.xRecordingReplay != null && xView == xLocalPlayer)
                xInput_Game.xRecordingReplay.RecordSpellPressed(xSlot.enSpellType);

            // Cast state 1 is the normal cast. A stored perfect guard bonus turns it into state 3,
            // is set back to 0 and flashes the entity, so one bonus affects one spell.
            int iSpellCastState = 1;
            if (xEntity.xBaseStats.iPerfectGuardBonus > 0)
            {
                xEntity.xBaseStats.bPerfectGuardBonusActivated = true;
                iSpellCastState = 3;
                xEntity.xBaseStats.iPerfectGuardBonus = 0;
                xEntity.SetWhateverFlash(15, 5);
            }

            _Skill_ActivateSkill(xView, xActivation, xSlot.enSpellType, iSpellCastState);

            // A client has already started the charge locally. It then tags the charge with the
            // next client spell ID and sends input code 14.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // The ID is drawn and sent even when activation left no current charge to store it
                // on.
                byte byClientID = xEntity.GetNextClientSpellID();
                if (xEntity.xCurrentSpellCharge != null)
                    xEntity.xCurrentSpellCharge.byClientIDForTemporarySpell = byClientID;

                OutMessage xMessage = __Input_CreateSpellInputMessage(xEntity, 14);
                xMessage.Write((ushort)xSlot.enSpellType);
                xMessage.Write((int)enWeapon);
                xMessage.Write(byClientID);
                _Network_SendMessage(xMessage, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
            }
            return true;
        }

        public void __Input_ReleaseSpellslot(PlayerView xView, Equipment.SpellSlot xSlot)
        {
            // A release only applies to the charge started from this same slot; a charge of
            // another spell, or no charge, ignores it.
            SpellCharge xCharge = xView.xEntity.xCurrentSpellCharge;
            if (xCharge == null || xCharge.enBaseSpell != xSlot.enSpellType)
                return;

            if (xInput_Game.xRecordingReplay != null && xView == xLocalPlayer)
                xInput_Game.xRecordingReplay.RecordSpellReleased(xSlot.enSpellType);

            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage xMessage = __Input_CreateSpellInputMessage(xView.xEntity, 15);
                xMessage.Write((ushort)xSlot.enSpellType);
                xMessage.Write((byte)xCharge.iChargeLevel);
                xMessage.Write((int)__Input_BufferWeaponType(xView));
                // The fields after the weapon depend on the spell: a wind slice adds its rotation
                // float, and a two-handed throw adds the target effect's position as two ushorts,
                // or (0,0) without a target effect.
                if (xSlot.enSpellType == SpellCodex.SpellTypes._Magic_Wind_WindSlice)
                    xMessage.Write((xCharge as WindSliceSpellCharge).fRotation);
                else if (xSlot.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_Throw)
                {
                    Vector2 v2Target = Vector2.Zero;
                    if ((xCharge as ThrowSpellCharge).xTargetEffect != null)
                        v2Target = (xCharge as ThrowSpellCharge).xTargetEffect.xRenderComponent.xTransform.v2Pos;
                    // The cast drops the fraction, e.g. an X of 120.7 is sent as 120.
                    xMessage.Write((ushort)v2Target.X);
                    xMessage.Write((ushort)v2Target.Y);
                }
                _Network_SendMessage(xMessage, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
            }

            // If the charge's startup is over it releases at once; otherwise the release is only
            // flagged on the charge through bButtonReleased.
            if (xCharge.bStartupOver)
                xCharge.Release();
            else
                xCharge.bButtonReleased = true;
        }

        public bool __Input_ActivateItemslot(PlayerView xView, Equipment.ItemSlot xSlot)
        {
            // With zero or fewer of the item in the inventory, the press is refused before it is
            // recorded for a replay.
            if (xView.xInventory.GetAmount(xSlot.enItemType) <= 0)
                return false;

            if (xInput_Game.xRecordingReplay != null && xView == xLocalPlayer)
                xInput_Game.xRecordingReplay.RecordItemPressed(xSlot.enItemType);

            _Item_Use(xSlot.enItemType, xView);
            return true;
        }

        public void __Input_ReleaseItemslot(PlayerView xView, Equipment.ItemSlot xSlot)
        {
            if (xInput_Game.xRecordingReplay != null && xView == xLocalPlayer)
                xInput_Game.xRecordingReplay.RecordItemReleased(xSlot.enItemType);

            // Letting go of a readied bow puts it down and shoots it: a client sends bow action 1 (the
            // ready is its action 0, _Item_Use), which the host answers in its bow branch; the host or
            // a local game shoots as that branch does and spends an arrow (as a client does on CoopCode 10, 0).
            if (!xView.xEntity.bBowReady || !ItemCodex.GetItemDescription(xSlot.enItemType).lenCategory.Contains(ItemCodex.ItemCategories.Bow))
                return;
            xView.xEntity.bBowReady = false;
            // The animation index is 304 offset by the direction byte, and with IgnoreIfPlaying it
            // is not switched again if it is already playing.
            xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(304 + xView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // After this message the client returns, leaving the arrow cost and the shot to
                // the host.
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write((byte)255);
                xOut.Write((byte)10);
                xOut.Write((byte)1);
                _Network_SendMessage(xOut, 3, NetDeliveryMethod.ReliableOrdered);
                return;
            }
            xView.xInventory.RemoveItem(ItemCodex.ItemTypes._Bow_Arrows, 1);
            ISpellActivation xActivation = SpellCodex.GetSpellDescription(SpellCodex.SpellTypes._Skill_Bow_ShootArrow).GetActivation();
            xActivation.xOwnerView = xView;
            // The shot is fired by calling the shoot-arrow activation's animation callback
            // directly with an empty string, without running TryActivate.
            xActivation.AnimationActivationCallback("");
        }

        /// <summary>
        /// A player movement message from a client carrying an input code (0-13 a game button's
        /// press or release, 14/15 a spell's), laid out as the server's parser reads it.
        /// </summary>
        private OutMessage __Input_CreateSpellInputMessage(PlayerEntity xEntity, byte bySubMessage)
        {
            // Starts with the entity's position as two 16-bit values, signed unless the current
            // level asks for unsigned, then the sub-message code and facing direction. Callers
            // append their code-specific fields after this.
            OutMessage xMessage = _Network_CreateMessage(NetworkMessage.MessageTypes.PlayerMovementMessage);
            Vector2 v2Pos = xEntity.xTransform.v2Pos;
            if (!xLevelMaster.xCurrentLevel.bUseUshortForClientPositions)
            {
                xMessage.Write((short)v2Pos.X);
                xMessage.Write((short)v2Pos.Y);
            }
            else
            {
                xMessage.Write((ushort)v2Pos.X);
                xMessage.Write((ushort)v2Pos.Y);
            }
            xMessage.Write(bySubMessage);
            xMessage.Write(xEntity.byAnimationDirection);
            return xMessage;
        }

        private ItemCodex.ItemTypes __Input_BufferWeaponType(PlayerView xView)
        {
            // Null stands for no buffered weapon, so callers always have a weapon value to write.
            if (xView.xEquipment.xBufferWeapon == null)
                return ItemCodex.ItemTypes.Null;
            return xView.xEquipment.xBufferWeapon.enItemType;
        }

        /// <summary>
        /// Moves a blinking player to the target, leaving the particle trail. The owner's client
        /// asks the host (message 155); the host takes the EP and tells the others (message 118).
        /// </summary>
        public void _Player_PerformBlink(PlayerView xView, Vector2 v2Destination, int ibitLayers, float fVirtualHeight, int iEPCost)
        {
            PlayerEntity xEntity = xView.xEntity;
            Vector2 v2Origin = xEntity.xTransform.v2Pos;
            // On every role, the move, collider layers and virtual height are applied before any
            // message is sent. The trail watcher gets the origin captured before the move.
            xEntity.xTransform.SetBoth(v2Destination);
            xEntity.xCollisionComponent.ChangeColliderLayer(ibitLayers);
            xEntity.xRenderComponent.fVirtualHeight = fVirtualHeight;
            _EntityMaster_AddWatcher(new Watchers.BlinkEffectWatcher(xView, v2Origin, v2Destination), true);

            // A client does not spend EP itself: only the local player's own blink is sent to the
            // host, and a remote player's blink is just applied.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (xView == xLocalPlayer)
                {
                    OutMessage xMessage = _Network_CreateMessage(NetworkMessage.MessageTypes.PlayerWantsToBlink);
                    // Position and height travel as shorts, so fractions are dropped; the EP cost
                    // is narrowed to one byte.
                    xMessage.Write((short)v2Destination.X);
                    xMessage.Write((short)v2Destination.Y);
                    xMessage.Write(ibitLayers);
                    xMessage.Write((short)fVirtualHeight);
                    xMessage.Write((byte)iEPCost);
                    _Network_SendMessage(xMessage, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                }
                return;
            }

            // Both a server and a local game spend the EP here; only a server goes on to relay.
            xEntity.xBaseStats.RemoveEP(iEPCost);
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
                return;

            foreach (PlayerView xOther in dixPlayers.Values)
            {
                if (xOther == xLocalPlayer || xOther == xView || !xOther.bInitializedToServer)
                    continue;

                OutMessage xMessage = _Network_CreateMessage();
                xMessage.Write((byte)118);
                // Unlike message 64, this identifies the player by its player number on the
                // server, not by connection identifier.
                xMessage.Write(xEntity.byPlayerNumberOnServer);
                xMessage.Write((short)v2Destination.X);
                xMessage.Write((short)v2Destination.Y);
                xMessage.Write(ibitLayers);
                xMessage.Write((short)fVirtualHeight);
                xMessage.Write((byte)iEPCost);
                _Network_SendMessage(xMessage, xOther, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Summons and stances that were active when the player died come back at the power level
        /// they had, as if their charge had just been cast.
        /// </summary>
        public void _Player_RecastSpellsAfterRevive(PlayerView xView)
        {
            // Each entry maps a spell to the charge level it had. Spell types other than the four
            // listed are skipped, yet still removed by the Clear at the end.
            foreach (KeyValuePair<SpellCodex.SpellTypes, int> kvp in xView.xEntity.deniSpellsActiveOnDeath)
            {
                SpellCharge xCharge = null;
                if (kvp.Key == SpellCodex.SpellTypes._Unique_FrostySpecial)
                    xCharge = new FrostyFriendSpellCharge(kvp.Value);
                else if (kvp.Key == SpellCodex.SpellTypes._TEMP_Cloud)
                    xCharge = new CloudSpellCharge(kvp.Value);
                else if (kvp.Key == SpellCodex.SpellTypes._Skill_ShadowClone)
                    xCharge = new ShadowCloneSpellCharge(kvp.Value, kvp.Value, 1f, ItemCodex.ItemTypes.Null, ItemCodex.ItemTypes.Null);
                else if (kvp.Key == SpellCodex.SpellTypes._Skill_Berserk)
                    xCharge = new BerserkSpellCharge(kvp.Value, kvp.Value, 1f);
                if (xCharge == null)
                    continue;

                xCharge.xOwnerView = xView;
                // The charge level is written again after construction, and the spell level comes
                // from the player's current skill level.
                xCharge.bLocalOrServer = true;
                xCharge.iChargeLevel = kvp.Value;
                xCharge.iSpellLevel = xView.xViewStats.GetSkillLevel(xCharge.enBaseSpell);
                float fMod = xCharge.GetCostMod(xView);
                // SP costs are scaled by the owner's cost modifier and truncated, e.g. a cost of
                // 15 with a modifier of 0.9 becomes 13.
                for (int i = 0; i < xCharge.liSPCosts.Count; i++)
                    xCharge.liSPCosts[i] = (int)(xCharge.liSPCosts[i] * fMod);
                xCharge.ExecuteSpellCallback();
            }
            // Cleared after the loop, so a later revive does not recast the same spells.
            xView.xEntity.deniSpellsActiveOnDeath.Clear();
        }

        #endregion
    }
}
