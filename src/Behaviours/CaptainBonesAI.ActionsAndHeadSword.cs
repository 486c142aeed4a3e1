/*
 * Defines the boss's action states and, on each update, keeps its sword and detachable head drawn
 * in step with the body. UpdateHeadAndSword first advances the weapon and layers it just in front
 * of the owner. During set frame windows of certain weapon animations it pushes the weapon one
 * step behind instead. While the head is attached, the head copies the owner's position, depth and
 * animation, and its draw offset comes from a table keyed by animation and frame. All of this
 * reads state held on the class: xWeapon, xHead, xOwner, bHeadSeparated, bBarCutscene and
 * dilv2HatOffsets.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;
using Lidgren.Network;

namespace Behaviours
{
    public partial class CaptainBonesAI : EnemyBehaviour
    {
        /// <summary>
        /// Every value is given explicitly, so reordering members does not renumber them.
        /// Queue_MagicFIRST (19) and Queue_MagicLAST (31) sit on either side of the magic queue
        /// entries, which run from 20 to 30.
        /// </summary>
        public enum Action : int
        {
            Chillin = 0,
            Walkin = 1,
            NormalAttack = 2,
            TakingDamage = 3,
            SpecialAttack = 4,
            TurningLeft = 5,
            TurningRight = 6,
            MagicCast = 7,
            GoingForAttack = 8,
            DashAttack = 9,
            SetupMidAttack = 10,
            DuringMidAttack = 11,
            LosingHead_GoingMid = 12,
            LosingHead_IsMid = 13,
            DefeatCutscene_GoingToMid = 14,
            DefeatCutscene_InCutscene = 15,
            DefeatCutscene_InRogueLike = 16,

            Queue_MeleeNormal = 17,
            Queue_MeleeDash = 18,
            Queue_MagicFIRST = 19,
            Queue_MagicCannonballOnlyOne = 20,
            Queue_MagicCannonballOnlyTwo = 21,
            Queue_MagicCannonballThree = 22,
            Queue_MagicCannonballFour = 23,
            Queue_MagicCannonballFive = 24,
            Queue_MagicSkullSummon = 25,
            Queue_MagicWaterball = 26,
            Queue_MagicWaterballTimesThree = 27,
            Queue_MagicGhostSkulls = 28,
            Queue_MagicMolotov = 29,
            Queue_MagicMolotovTimesFour = 30,
            Queue_MagicLAST = 31,

            Queue_ShortMove = 32,
            Queue_Wait15 = 33,
            Queue_Wait30 = 34,
            Queue_Wait60 = 35,
            Queue_Wait120 = 36,
        }

        public void UpdateHeadAndSword()
        {
            //The weapon
            if (xWeapon != null)
            {
                // The weapon is updated first; the depth rules below then read its current
                // animation and rendered frame.
                xWeapon.Update();

                //Move it to the front.
                xWeapon.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1.0f;

                //Sword special hack to get it BEHIND the enemy
                if (xWeapon.iActiveAnimation >= 2 && xWeapon.iActiveAnimation <= 3)
                {
                    // For weapon animations 2 and 3, rendered frames in the 18 to 26 window (as
                    // Utility.IsWithinRange judges the bounds) drop the sword to one below the
                    // owner so it draws behind the body. Every other frame keeps the +1 set above.
                    if (Utility.IsWithinRange(xWeapon.GetCurrentAnimation().iRenderedFrame, 18, 26))
                    {
                        xWeapon.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 1;
                    }
                }
                if (xWeapon.iActiveAnimation >= 20 && xWeapon.iActiveAnimation <= 21)
                {
                    if (Utility.IsWithinRange(xWeapon.GetCurrentAnimation().iRenderedFrame, 18, 26))
                    {
                        xWeapon.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 1;
                    }
                }
                if (xWeapon.iActiveAnimation == 31) //This attack has 2 back sword frames
                {
                    // The sword goes behind on frames in the 1 to 2 window and on any frame 4 or
                    // later, so frames 0 and 3 stay in front.
                    if (Utility.IsWithinRange(xWeapon.GetCurrentAnimation().iRenderedFrame, 1, 2) || xWeapon.GetCurrentAnimation().iRenderedFrame >= 4)
                    {
                        xWeapon.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 1;
                    }
                }
                if (xWeapon.iActiveAnimation == 32)
                {
                    if (Utility.IsWithinRange(xWeapon.GetCurrentAnimation().iRenderedFrame, 18, 26))
                    {
                        xWeapon.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 1;
                    }
                }
            }

            // Once bHeadSeparated is set, this method leaves the head's position, depth and offset
            // alone.
            if (xHead != null && !this.bHeadSeparated)
            {
                xHead.xTransform.v2Pos = xOwner.xTransform.v2Pos;
                xHead.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                if (this.bBarCutscene)
                {
                    // During the bar cutscene the head sits 30 depth units further in front of the
                    // body than usual.
                    xHead.xRenderComponent.fVirtualHeight += 30;
                }

                // The table is keyed by the owner's animation id, and each entry must cover every
                // rendered frame index of that animation, or the lookup below throws.
                if (dilv2HatOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation))
                {
                    Vector2 v2RelativePosAdjust = dilv2HatOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame];
                    // The head's offset first cancels the body animation's own position offset. It
                    // then adds the per-frame adjustment plus a fixed (5,2), and finally only the
                    // Y part of the owner's render offset.
                    xHead.xRenderComponent.v2OffsetRenderPos = -xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset;
                    xHead.xRenderComponent.v2OffsetRenderPos += v2RelativePosAdjust + new Vector2(5, 2);
                    xHead.xRenderComponent.v2OffsetRenderPos.Y += xOwner.xRenderComponent.v2OffsetRenderPos.Y;

                    if (!this.bBarCutscene)
                    {
                        // Outside the bar cutscene the head switches to the body's animation id.
                        // During the cutscene the head keeps whatever animation it already has.
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation);
                    }
                }
                else
                {
                    // Animations without table entries use a fixed (27,6) adjustment and leave the
                    // head's animation unchanged. For example, with a body position offset of
                    // (10,4) and an owner render Y of 3, the offset is (-10,-4)+(32,8) = (22,4),
                    // and then Y becomes 7.
                    Vector2 v2RelativePosAdjust = new Vector2(27, 6);
                    xHead.xRenderComponent.v2OffsetRenderPos = -xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset;
                    xHead.xRenderComponent.v2OffsetRenderPos += v2RelativePosAdjust + new Vector2(5, 2);
                    xHead.xRenderComponent.v2OffsetRenderPos.Y += xOwner.xRenderComponent.v2OffsetRenderPos.Y;
                }
            }
        }
    }
}
