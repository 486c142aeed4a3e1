/*
 * Handles a player's movement collisions and a few state changes that may be sent over the
 * network: phase-shift crashes, the push animation, phasing fields, leaving the chicken form and
 * potion recharging. A phase-shift crash on the local player sends a message to the other side and
 * ends collision handling before any push checks run. Otherwise up to three collider checks in
 * turn can set or clear bIsPushing, and a later match overwrites an earlier one. FillPotion works
 * only on the first entry of the owner's recharging-potion list and removes that entry once it
 * becomes usable.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;
using Lidgren.Network;

using NetworkHelperInterface = SoG.NetworkHelperInterface;

namespace SoG
{
    public partial class PlayerEntity : WorldActor
    {
        /// <summary>
        /// Runs for each movement collision, with the other entity and its collider described by
        /// xCollisionData.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            IEntity xCollider = xCollisionData.xOtherEntity;
            // Collisions with no entity are ignored.
            if (xCollider == null)
            {
                return;
            }


            if (bInTeleportMode)
            {
                bool bImmune = false;
                if (bImmune == false)
                {
                    // The crash happens only for the local player and only when the shift
                    // direction is not Teleport; in any other case the push checks below still
                    // run.
                    if (byLightShiftDir != (byte)Phasing.ShiftDirection.Teleport && Owner == CAS.LocalPlayer)
                    {

                        this.PhaseShiftCrash();
                        // The server sends the owner's connection identifier before the position
                        // so receivers can tell which player crashed, on the player channel.
                        if(Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            OutMessage xOut = Program.game._Network_CreateMessage();
                            xOut.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                            xOut.Write((Byte)NetworkSpecialMessageType.PHASE_SHIFT_CHANGE);                            
                            xOut.Write(Owner.iConnectionIdentifier);
                            xOut.Write(base.xTransform.v2Pos.X);
                            xOut.Write(base.xTransform.v2Pos.Y);
                            Program.game._Network_SendMessage(xOut, SequenceChannel.PlayerStuff_7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                        else if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            // A client sends only its position, on the input channel, with no
                            // connection identifier.
                            OutMessage xOut = Program.game._Network_CreateMessage();
                            xOut.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                            xOut.Write((Byte)NetworkSpecialMessageType.PHASE_SHIFT_CHANGE);
                            xOut.Write(base.xTransform.v2Pos.X);
                            xOut.Write(base.xTransform.v2Pos.Y);
                            Program.game._Network_SendMessage(xOut, SequenceChannel.Input_2, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                        // Returning here means a crashing player never starts or stops pushing on
                        // this collision.
                        return;
                    }
                }
            }
            if (xCollider.enEntityType == IEntity.EntityType.DynamicEnvironment)
            {
                DynamicEnvironment xEnv = (xCollider as DynamicEnvironment);
                if (xEnv.bPuzzlePart)
                {
                    // Assumes every puzzle-part environment is a PuzzleBox; the cast gives null
                    // otherwise.
                    PuzzleBox xBox = (xEnv as PuzzleBox);
                    if (this.bHasDirection && xBox.bIsMovable)
                    {
                        // Pushing needs the shield down and the closest animation direction from
                        // the player to the box to equal the facing direction. For example, a box
                        // directly above a player facing another way clears the flag.
                        if (!this.bShieldUp && Utility.ConvertV2DirectionToClosestAnimationDirection(xCollider.xTransform.v2Pos - this.xTransform.v2Pos) == this.byAnimationDirection)
                        {
                            this.bIsPushing = true;
                        }
                        else
                        {
                            this.bIsPushing = false;
                        }
                    }

                }
            }
            if (xCollider.enEntityType == IEntity.EntityType.Enemy)
            {
                Enemy xOtherEnemy = xCollider as Enemy;
                // An incapacitated living puzzle block can be pushed the same way as a movable
                // puzzle box.
                if (xOtherEnemy.enType == EnemyCodex.EnemyTypes.LivingPuzzleBlock && (xOtherEnemy.xBehaviour as Behaviours.LivingPuzzleBlockAI).bIncapacitated && this.bHasDirection)
                {
                    if (!bShieldUp && Utility.ConvertV2DirectionToClosestAnimationDirection(xCollider.xTransform.v2Pos - this.xTransform.v2Pos) == this.byAnimationDirection)
                    {
                        this.bIsPushing = true;
                    }
                    else
                    {
                        bIsPushing = false;
                    }
                }
            }
            // Colliders marked to trigger the push animation use the negated collision normal
            // instead of the entity offset, so the facing test also works for walls with no
            // central position.
            if (xCollisionData.colOtherCollider.bTriggerPushAnimation && this.bHasDirection)
            {
                if (!bShieldUp && Utility.ConvertV2DirectionToClosestAnimationDirection(-xCollisionData.v2CollisionNormal) == this.byAnimationDirection)
                {
                    this.bIsPushing = true;
                }
                else
                {
                    bIsPushing = false;
                }
                return;
            }
        }

        public void SetPhasing(Level.PhasingField p_xPhasingField)
        {
            // Turns phasing on and records which field caused it.
            iPhasing = 1;
            xActivePhasingField = p_xPhasingField;
        }

        public void TurnIntoChicken(int iDuration)
        {
        }

        /// <summary>
        /// Designed to break the player out of the chicken transform state.
        /// </summary>
        public void ReturnFromChicken()
        {
            // The counter is set to 1, not cleared.
            iChickenTransformCounter = 1;
            // Only the server broadcasts the revert, identified by the player's number on the
            // server; clients send nothing.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = Program.game._Network_CreateMessage( NetworkMessageType.SENDSPECIAL, false);
                xOut.Write((Byte)NetworkSpecialMessageType.REVERT_PLAYER_CHICKEN);
                xOut.Write(byPlayerNumberOnServer);
                Program.game._Network_SendMessage(xOut, SequenceChannel.PlayerStuff_7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        public void FillPotion(float fAmount)
        {
            float fFillAmount = fAmount;
            // Does nothing when no potion is recharging.
            if (Owner.xInventory.lxPotionsRecharging.Count > 0)
            {
                // In RogueLike mode a refill needs a positive recharge pool; in other modes it
                // always applies.
                if (iPotionRechargePool > 0 || CAS.GameMode != StateMaster.GameModes.RogueLike)
                {
                    // The visual counter grows by a third of the pool, capped at 3, or by 1 when
                    // the pool is empty. For example, a pool of 12 gives min(3, 4) = 3, a pool of
                    // 5 gives 1, and a pool of 2 gives 0.
                    Owner.xInventory.lxPotionsRecharging[0].iRechargeVisualCounter += iPotionRechargePool > 0 ? Math.Min(3, iPotionRechargePool / 3) : 1;
                    // Only the first recharging potion is reduced; any amount larger than what it
                    // still needs is not passed on to later potions.
                    Owner.xInventory.lxPotionsRecharging[0].fLeftOnRecharge -= fFillAmount;
                    if (Owner.xInventory.lxPotionsRecharging[0].CanUse)
                    {
                        // Sound and notice effects are shown only to the local player, but the
                        // potion is removed from the list for every owner.
                        if (Owner == CAS.LocalPlayer)
                        {
                            Program.GetTheGame().xSoundSystem.PlayCue("BuffUp", this.xTransform);




                            Texture2D tx_Icon = RenderMaster.xLocalizedTextures.txNotice_BuffExpired;
                            Texture2D tx_Backdrop_Icon = Owner.xInventory.lxPotionsRecharging[0].xDescription.txDisplayImage;
                            Texture2D tx_BuffIconBg = HudRenderComponent.txBufftimerFrame;
                            tx_Icon = RenderMaster.txNullTex;
                            tx_BuffIconBg = RenderMaster.txNullTex;

                            // Each potion notice adds 40, which raises later notices by 4 units of
                            // virtual height (40 / 10), so they stack instead of overlapping.
                            iBuffNoticeMos += 40;
                            int iPotionBuffOffsetMod = 5;

                            // Three notice images share the player's transform so they follow the
                            // player, all 23 pixels above it: the first sits right of centre, the
                            // second sits left of centre by half the potion image's width, and the
                            // third, the potion image itself, is centred.
                            NoticeImage xItemNoticeImage = Program.game._EffectMaster_AddEffect(new NoticeImage(this.xTransform.v2Pos, tx_Icon, NoticeImage.ItemNoticeType.TreasureChest));
                            xItemNoticeImage.xRenderComponent.xTransform = this.xTransform;
                            xItemNoticeImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                            xItemNoticeImage.xRenderComponent.v2OffsetRenderPos.X = (tx_Icon.Width / 2) + 3;
                            // Virtual height is the player's height plus 100 plus the stacking
                            // offset. For example, with iBuffNoticeMos at 40 this adds 104.
                            xItemNoticeImage.xRenderComponent.fVirtualHeight = (this.xRenderComponent.fVirtualHeight) + 100 + (iBuffNoticeMos / 10f);
                            xItemNoticeImage.fMoveSpeed = -2f;
                            xItemNoticeImage.iFrameCount = 30;
                            // Fade and finish frames are both delayed by 5 frames, so the notice
                            // lasts longer without changing its fade length.
                            xItemNoticeImage.iFadeFrame += iPotionBuffOffsetMod;
                            xItemNoticeImage.iFinishFrame += iPotionBuffOffsetMod;



                            xItemNoticeImage = Program.game._EffectMaster_AddEffect(new NoticeImage(this.xTransform.v2Pos, tx_BuffIconBg, NoticeImage.ItemNoticeType.TreasureChest));
                            xItemNoticeImage.xRenderComponent.xTransform = this.xTransform;
                            xItemNoticeImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                            xItemNoticeImage.xRenderComponent.v2OffsetRenderPos.X = -(tx_Backdrop_Icon.Width / 2) + 3;
                            xItemNoticeImage.xRenderComponent.fVirtualHeight = (this.xRenderComponent.fVirtualHeight) + 100 + (iBuffNoticeMos / 10f);
                            xItemNoticeImage.fMoveSpeed = -2f;
                            xItemNoticeImage.iFrameCount = 30;
                            xItemNoticeImage.iFadeFrame += iPotionBuffOffsetMod;
                            xItemNoticeImage.iFinishFrame += iPotionBuffOffsetMod;

                            xItemNoticeImage = Program.game._EffectMaster_AddEffect(new NoticeImage(this.xTransform.v2Pos, tx_Backdrop_Icon, NoticeImage.ItemNoticeType.TreasureChest));
                            xItemNoticeImage.xRenderComponent.xTransform = this.xTransform;
                            xItemNoticeImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                            xItemNoticeImage.xRenderComponent.fVirtualHeight = (this.xRenderComponent.fVirtualHeight) + 100 + (iBuffNoticeMos / 10f);
                            xItemNoticeImage.fMoveSpeed = -2f;
                            xItemNoticeImage.iFrameCount = 30;
                            xItemNoticeImage.iFadeFrame += iPotionBuffOffsetMod;
                            xItemNoticeImage.iFinishFrame += iPotionBuffOffsetMod;
                        }
                        // Removing the filled potion makes the next recharging potion index 0 for
                        // the following refill.
                        Owner.xInventory.lxPotionsRecharging.RemoveAt(0);
                        // Sets the flag that asks for the potion icon to be rendered again now
                        // that a potion is usable.
                        ItemDescription.ReRenderPotionIcon = true;
                    }
                }
            }
        }
    }
}
