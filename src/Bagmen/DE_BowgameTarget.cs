/*
 * Runs a horizontally moving archery-game target that slides along X each tick, is knocked out by
 * an attack whose handle is "Arrow", and then fades over 40 ticks before being flagged for
 * removal. TargetSetup has to be called after creation to set the tier, direction and owner, and
 * the tier picks the starting animation and speed. On a hit the target asks the owning
 * ArcherGameBagman for the score and broadcasts it as network instruction 0, and
 * OnNetworkInstruction replays the same stop, animation, sound and score number on the receiving
 * side. When destroyed, the target removes itself from the owner's active-target list.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class DE_BowgameTarget : DynamicEnvironment
    {
        /// <summary>
        /// Tier 1 to 3 is set by TargetSetup and passed to HitTarget for scoring; any other value
        /// keeps the default animation and a speed of 1.
        /// </summary>
        public int iTier;
        /// <summary>
        /// Multiplied by fSpeed each tick, so -1 at tier 2 moves 3 units left per tick; a hit sets
        /// it to 0.
        /// </summary>
        public int iDir = 1;
        public float fSpeed = 1f;
        /// <summary>
        /// Stays 0 while the target is live; after a hit it counts up from 1 in Update, drives the
        /// fade and flags destruction at 40.
        /// </summary>
        public int iToDestroy;
        public ArcherGameBagman xOwnerBagman;
        public bool bImmortal;

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Immortal is a fixed one
            if (bImmortal) return;
            // A target that is already fading ignores further arrows, so it cannot score twice.
            if (iToDestroy > 0) return;

            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle == "Arrow")
            {
                // The hit animation is the one right after the active one, which fits the tier
                // animations 2, 4 and 6.
                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation+1),Animation.CancelOptions.IgnoreIfPlaying);
                iToDestroy = 1;
                iDir = 0; // Stop
                // Turning off every collider keeps the fading target from being struck or
                // colliding again.
                xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                // Clearing the handle means the same arrow no longer counts as "Arrow" for any
                // other target it touches.
                xAtPhase.xStats.sAttackHandle = "";

                // We nuked it.
                int iScore = xOwnerBagman.HitTarget(iTier);
                // Opcode 0 carries the score, so peers can show the same number without calling
                // HitTarget themselves.
                SendNetworkInstruction(0, iScore);

                // Play sound
                Program.GetTheGame().xSoundSystem.PlayCue("Itemdrop", xTransform.v2Pos);

                // Score effect
                Program.GetTheGame()._EffectMaster_AddEffect(new DamageNumbers(xTransform.v2Pos + new Vector2(0, -12), iScore, false, NoticeNumbers.NumberTileset.GreenNumbers, false));
            }
            
        }
        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Only opcode 0 is handled, and p_af[1] holds the score sent from OnHitByAttack.
            if (p_af[0] == 0)
            {
                int iScore = (int)p_af[1];

                // We nuked it.
                iToDestroy = 1;
                iDir = 0; // Stop
                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 1), Animation.CancelOptions.IgnoreIfPlaying);

                // Play sound
                Program.GetTheGame().xSoundSystem.PlayCue("Itemdrop", xTransform.v2Pos);

                // Score effect
                Program.GetTheGame()._EffectMaster_AddEffect(new DamageNumbers(xTransform.v2Pos + new Vector2(0, -12), iScore, false, NoticeNumbers.NumberTileset.GreenNumbers, false));
            }
        }

        public void TargetSetup(int iTier, int iDir, ArcherGameBagman xOwnerBagman)
        {
            this.iTier = iTier;
            this.iDir = iDir;
            this.xOwnerBagman = xOwnerBagman;

            if (iTier == 1)
            {
                xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                fSpeed = 1.75f;
            }
            else if (iTier == 2)
            {
                xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                fSpeed = 3;
            }
            else if (iTier == 3)
            {
                xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                // Starts the animation at an offset of the current ID pool value times 4, so
                // tier-3 targets created at different pool values do not animate in step.
                xRenderComponent.fPassedTicks = DynamicEnvironment.iIDPool * 4;
                fSpeed = 1.75f;
            }
        }

        public override void Update()
        {
            // On the tier-3 animation, rendered frames 4 to 8 switch the combat colliders off, so
            // arrows pass through during that part of the cycle.
            if (xRenderComponent.iActiveAnimation == 6)
            {
                if (Utility.IsWithinRange(xRenderComponent.GetCurrentAnimation().iRenderedFrame, 4, 8))
                {
                    xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                }
                else
                {
                    xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                }
            }

            if (iToDestroy == 0)
            {
                xTransform.v2Pos.X += fSpeed * iDir;

                // Out of bounds? o_o
                if (xTransform.v2Pos.X < 3175)
                {
                    // Leaving the X band 3175 to 3470 on either side removes the target without
                    // scoring it.
                    bToBeDestroyed = true;
                }
                if (xTransform.v2Pos.X > 3470)
                {
                    bToBeDestroyed = true;
                }
            }
            else
            {
                iToDestroy++;
                // Alpha falls in a straight line with the counter: at 20 it is 1 - 20/40 = 0.5,
                // and at 40 it reaches 0.
                xRenderComponent.fAlpha = 1f - iToDestroy / 40f;
                if (iToDestroy >= 40)
                {
                    bToBeDestroyed = true;
                }
                
            }
        }


        public override void OnDestroy()
        {
            xOwnerBagman.lxActiveTargets.Remove(this);
        }
    }
}
