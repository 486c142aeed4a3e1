/*
 * Attaches animated wings to a player, using angel or evil textures according to enVersion, and
 * keeps them placed on that player every update. The wing effect shares the player's transform, so
 * this code manages only the render offset, draw height and animation. PositionWings picks an
 * offset for each facing, follows the hat offset of the player's current animation, and keeps the
 * wing animation facing the same way. Update adds a flap every 80 updates and a slow vertical bob.
 * On destruction, the effect is marked for removal and instruction 0 is sent, which
 * InstructionsFromServer handles by destroying the receiving peer's copy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace SoG
{
    public class _Ridiculon_LaserWings : IRidiculonInstance
    {
        public enum Version
        {
            Good = 0,
            Evil = 1,
        }

        public int iExistTimer = 0;
        public bool bDying = false;
        public PlayerEntity xPlayer;
        public SortedAnimated xWingEffect;
        public Version enVersion = Version.Good;
        private Vector2 v2PreviousHatPos = Vector2.Zero;

        public Vector2 v2WantPos;
        public int iCounter;
        public int iGuppCounter;
        public bool bInstant = true;
        public Vector2 v2WantPosLastFrame = Vector2.Zero;

        public _Ridiculon_LaserWings()
        {
            this.bSendOwnerID = true;
            this.bSendNetworkUpdates = false;
            this.bPersistent = true;
        }

        /// <summary>
        /// The message carries the owner's player ID. If that player is not in dixPlayers, nothing
        /// is set up, the owner stays null, and ClientUpdate then skips updating.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            long llUniquePlayerID = msg.ReadInt64();

            if (Program.GetTheGame().dixPlayers.ContainsKey(llUniquePlayerID))
            {
                this.xSpellOwner = Program.GetTheGame().dixPlayers[llUniquePlayerID].xEntity;
                this.xPlayer = this.xSpellOwner as PlayerEntity;
                this.StartupAndRefresh();
            }
        }

        public override void RefreshPersistent()
        {
            if (this.xSpellOwner != null)
                this.StartupAndRefresh();
        }

        /// <summary>
        /// Ids 0 to 3 hold the wings still for each facing. Ids 10 to 13, which are 10 plus the
        /// facing, are flap variants that start at frame 2 and, when they end, play the still
        /// animation of the same facing. Facings 0 and 2 use the Up and Down textures, and facing 3
        /// reuses the Right textures flipped horizontally.
        /// </summary>
        public void StartupAndRefresh()
        {
            Dictionary<ushort, Animation> dixUpstreamAnimations = new Dictionary<ushort, Animation>();
            String Colour = "Angel";

            if (this.enVersion == Version.Evil)
            {
                Colour = "Evil";
            }
            dixUpstreamAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Equipment/Wings/" + Colour + "/Up"), new Vector2(27, 31), 4, 1, 54, 39, 0, 0, 9, Animation.LoopSettings.Clamp);
            dixUpstreamAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Equipment/Wings/" + Colour + "/Right"), new Vector2(33, 28), 4, 1, 54, 39, 0, 0, 9, Animation.LoopSettings.Clamp);
            dixUpstreamAnimations[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Equipment/Wings/" + Colour + "/Down"), new Vector2(27, 27), 4, 1, 54, 39, 0, 0, 9, Animation.LoopSettings.Clamp);
            dixUpstreamAnimations[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Equipment/Wings/" + Colour + "/Right"), new Vector2(21, 28), 4, 1, 54, 39, 0, 0, 9, Animation.LoopSettings.Clamp);
            dixUpstreamAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

            dixUpstreamAnimations[10] = new Animation(10, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Equipment/Wings/" + Colour + "/Up"), new Vector2(27, 31), 4, 9, 54, 39, 0, 0, 9, Animation.LoopSettings.Clamp, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)));
            dixUpstreamAnimations[11] = new Animation(11, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Equipment/Wings/" + Colour + "/Right"), new Vector2(33, 28), 4, 9, 54, 39, 0, 0, 9, Animation.LoopSettings.Clamp, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));
            dixUpstreamAnimations[12] = new Animation(12, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Equipment/Wings/" + Colour + "/Down"), new Vector2(27, 27), 4, 9, 54, 39, 0, 0, 9, Animation.LoopSettings.Clamp, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)));
            dixUpstreamAnimations[13] = new Animation(13, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Equipment/Wings/" + Colour + "/Right"), new Vector2(21, 28), 4, 9, 54, 39, 0, 0, 9, Animation.LoopSettings.Clamp, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)));
            dixUpstreamAnimations[13].enSpriteEffect = SpriteEffects.FlipHorizontally;
            this.xPlayer = this.xSpellOwner as PlayerEntity;

            this.xWingEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, this.xPlayer.byAnimationDirection, dixUpstreamAnimations));
            this.xWingEffect.bDestroyAtEnd = false;
            // Sharing the transform object makes the wings follow the player without copying
            // positions.
            this.xWingEffect.xTransform = this.xWingEffect.xRenderComponent.xTransform = this.xPlayer.xTransform;
            this.xWingEffect.xRenderComponent.fAlpha = this.xPlayer.xRenderComponent.fAlpha;
            this.xWingEffect.xRenderComponent.v2OffsetRenderPos = this.xPlayer.xRenderComponent.v2OffsetRenderPos;
            this.PositionWings();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Marks the wings for destruction when the triggering event's first value is 0.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void ClientUpdate()
        {
            if (this.xSpellOwner != null)
            {
                this.Update();
            }
        }

        public void Kill()
        {
            this.bToBeDestroyed = true;
        }

        public void PositionWings()
        {
            byte byU = this.xPlayer.byAnimationDirection;
            byte byE = this.xWingEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection;
            float fPassedTime;

            // On a change of facing, the same family of animation is kept (still animations below
            // 10, flaps at 10 plus the facing). The elapsed ticks minus one are restored and one
            // Update advances them, so the new animation carries on from the same point.
            if (byU != byE)
            {
                fPassedTime = this.xWingEffect.xRenderComponent.AsAnimated().fPassedTicks;
                if (this.xWingEffect.xRenderComponent.AsAnimated().iActiveAnimation < 10)
                {
                    this.xWingEffect.xRenderComponent.AsAnimated().SwitchAnimation(byU);
                }
                else
                {
                    this.xWingEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(10 + byU));
                }
                this.xWingEffect.xRenderComponent.AsAnimated().fPassedTicks = fPassedTime - 1;
                this.xWingEffect.xRenderComponent.AsAnimated().Update();
            }
            Vector2 v2PositionOffset;
            // Base offset per facing: 0 gives (0,−9), 1 gives (−11,−12), 2 gives (0,−14), and any
            // other value gives (11,−12).
            if (byU == 0)
            {
                v2PositionOffset = new Vector2(0, -9);
            }
            else
                if (byU == 1)
                {
                    v2PositionOffset = new Vector2(-11, -12);
                }
                else
                    if (byU == 2)
                    {
                        v2PositionOffset = new Vector2(0, -14);
                    }
                    else
                    {
                        v2PositionOffset = new Vector2(11, -12);
                    }
            // Wings of a dead player sit 4 pixels higher.
            if (this.xPlayer.Owner.xViewStats.bIsDead)
                v2PositionOffset.Y -= 4;

            // The draw height is 4 above the player's for every facing except 2, where it is 4
            // below.
            if (byU != 2)
            {
                this.xWingEffect.xRenderComponent.fVirtualHeight = this.xPlayer.xRenderComponent.fVirtualHeight + 4;
            }
            else
            {
                this.xWingEffect.xRenderComponent.fVirtualHeight = this.xPlayer.xRenderComponent.fVirtualHeight - 4;
            }
            Vector2 v2HatOffset = v2PositionOffset;
            ushort byPlayerAnimation = this.xPlayer.xRenderComponent.iActiveAnimation;
            // Only player animations that have hat data shift the wings further.
            if (HatAnimation.dixLibrary.ContainsKey(this.xPlayer.xRenderComponent.iActiveAnimation))
            {
                int iAnimationFrame = this.xPlayer.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                // For player animations 236 to 239, the stored offset moves down 2 pixels every
                // third update and keeps accumulating. Forcing the frame to 0 skips the per-frame
                // hat offsets.
                if (Utility.IsWithinRange(byPlayerAnimation, 236, 239))
                {
                    if (iCounter % 3 == 0)
                        this.v2PreviousHatPos.Y += 2;
                    v2HatOffset += this.v2PreviousHatPos;
                    iAnimationFrame = 0;
                }
                if (iAnimationFrame > 0)
                {
                    // Adds half of how far the hat has moved from frame 0: a frame 0 offset of
                    // (0,−10) and a current offset of (2,−6) give (1,2). That shift is stored in
                    // v2PreviousHatPos and reused for frames with a zero offset or while the
                    // player is rotated.
                    Vector2 OldPositionOffset = HatAnimation.dixLibrary[this.xPlayer.xRenderComponent.iActiveAnimation].av2Offsets[0];
                    Vector2 v2CurrentOffset = HatAnimation.GetOffsetSafely(this.xPlayer.xRenderComponent.iActiveAnimation, this.xPlayer.xRenderComponent.GetCurrentAnimation().iRenderedFrame);
                    Vector2 v2Diff = (v2CurrentOffset - OldPositionOffset) / 2;
                    if (v2CurrentOffset != Vector2.Zero && this.xPlayer.xRenderComponent.fRotation == 0)
                    {
                        v2HatOffset += v2Diff;
                        this.v2PreviousHatPos = v2Diff;
                    }
                    else
                    {
                        v2HatOffset += this.v2PreviousHatPos;
                    }
                }
            }
            this.v2WantPos = v2HatOffset;
            // The offset is rebuilt from the player's on every call, so the bob that Update adds
            // afterwards does not accumulate.
            this.xWingEffect.xRenderComponent.v2OffsetRenderPos = this.xPlayer.xRenderComponent.v2OffsetRenderPos + this.v2WantPos;
        }

        public override void Update()
        {
            this.iCounter++;
            // Once the owner's connection leaves dixPlayers, the wings are marked for destruction,
            // but this update still runs to the end.
            if (this.xSpellOwner != null && !Program.game.dixPlayers.ContainsKey(((this.xSpellOwner as PlayerEntity).Owner).iConnectionIdentifier))
            {
                this.bToBeDestroyed = true;
            }
            this.PositionWings();
            this.xWingEffect.xRenderComponent.fAlpha = this.xPlayer.xRenderComponent.fAlpha;
            // Every 80 updates the flap animation for the current facing starts.
            if (this.iCounter % 80 == 0)
            {
                this.xWingEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(10 + this.xPlayer.byAnimationDirection));
            }
            // The bob advances only while the wing offset stays the same as the last frame, so it
            // pauses whenever the hat offset moves.
            if (this.v2WantPos == this.v2WantPosLastFrame)
            {
                this.iGuppCounter++;
            }
            int iCycleLength = 120;
            // Adds 2·sin(2π·(iGuppCounter mod 120)/120), truncated to a whole number: an
            // iGuppCounter of 20 adds 1 and 100 adds −1.
            this.xWingEffect.xRenderComponent.v2OffsetRenderPos.Y += (int)(2 * System.Math.Sin((this.iGuppCounter % iCycleLength / (float)iCycleLength) * 2 * (float)Math.PI));
            this.v2WantPosLastFrame = this.v2WantPos;
        }

        public override void UpdatePosition()
        {
            this.xTransform.DoPush(1.0f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Besides removing the wing effect, this sends instruction 0 so peers destroy their copies
        /// too.
        /// </summary>
        public override void OnDestroy()
        {
            if (this.xWingEffect != null)
            {
                this.xWingEffect.bToBeDestroyed = true;
            }
            this.SendClientInstruction(0);
            base.OnDestroy();
        }
    }
}
