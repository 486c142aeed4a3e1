/*
 * Runs an archery target that moves along any 2D direction vector and can reverse that vector on a
 * fixed tick period. Nothing here removes it for leaving an area; it goes away only after being
 * hit and fading out. TargetSetup chooses the tier animation and speed in the same way as the
 * horizontal target. A hit from an "Arrow" attack stops the target, switches it to the next
 * animation, disables its colliders and sends network instruction 0 so peers replay the stop. No
 * score is computed or shown here, and OnDestroy does nothing.
 */
using Microsoft.Xna.Framework;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class DE_BowgameTarget_Arbitrary : DynamicEnvironment
    {
        public int iTier;
        public Vector2 v2Dir = Vector2.Zero;
        public float fSpeed = 1f;
        public int iToDestroy;
        public Bagman xOwnerBagman;
        public bool bImmortal;
        public int iHP = 1;
        public int iMaxHP = 1;

        /// <summary>
        /// Counts the ticks since the last reversal, up to iChangeDirectionEvery.
        /// </summary>
        public int iDirectionChangeCounter;
        /// <summary>
        /// Period in ticks between flips of v2Dir; a value of 0 or below turns reversal off.
        /// </summary>
        public int iChangeDirectionEvery;

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Immortal is a fixed one
            if (bImmortal) return;
            // Once the fade has started, later arrows are ignored.
            if (iToDestroy > 0) return;

            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle == "Arrow")
            {
                // Moves to the hit animation that follows the tier's base animation 2, 4 or 6.
                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 1), Animation.CancelOptions.IgnoreIfPlaying);
                iToDestroy = 1;
                v2Dir = Vector2.Zero; // Stop
                xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                // Clearing the handle stops the same arrow from counting as "Arrow" on anything
                // else it hits.
                xAtPhase.xStats.sAttackHandle = "";

                // We nuked it.
                SendNetworkInstruction(new float[] { 0, 0 });

                // Play sound
                Program.GetTheGame().xSoundSystem.PlayCue("Itemdrop", xTransform.v2Pos);
            }

        }
        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Only opcode 0 is handled; it stops the target and starts the same 40-tick fade as a
            // local hit.
            if (p_af[0] == 0)
            {
                int iScore = (int)p_af[1];

                // We nuked it.
                iToDestroy = 1;
                v2Dir = Vector2.Zero; // Stop
                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 1), Animation.CancelOptions.IgnoreIfPlaying);

                // Play sound
                Program.GetTheGame().xSoundSystem.PlayCue("Itemdrop", xTransform.v2Pos);
            }
        }

        public void TargetSetup(int iTier, Vector2 v2Dir, ArcherGameBagman xOwnerBagman)
        {
            this.iTier = iTier;
            this.v2Dir = v2Dir;
            // The owner is stored in a field typed as the Bagman base class.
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
                // The animation start is offset by the ID pool value times 4, so tier-3 targets do
                // not blink in step.
                xRenderComponent.fPassedTicks = DynamicEnvironment.iIDPool * 4;
                fSpeed = 1.75f;
            }
        }

        public override void Update()
        {
            if (iChangeDirectionEvery > 0)
            {
                iDirectionChangeCounter += 1;
                // With a period of 60, the counter reaches 60 on the 60th Update, resets to 0 and
                // flips v2Dir, so the target swings back every 60 ticks; the equality test relies
                // on the counter starting below the period.
                if (iDirectionChangeCounter == iChangeDirectionEvery)
                {
                    iDirectionChangeCounter = 0;
                    v2Dir *= -1;
                }
            }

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
                // The vector is scaled by fSpeed, so a length other than 1 changes the pace: (2,0)
                // at tier 2 moves 6 units per tick.
                xTransform.v2Pos += fSpeed * v2Dir;
            }
            else
            {
                iToDestroy++;
                // Alpha is 1 - iToDestroy/40, for example 0.75 at 10, and the target is flagged
                // once the counter reaches 40.
                xRenderComponent.fAlpha = 1f - iToDestroy / 40f;
                if (iToDestroy >= 40)
                {
                    bToBeDestroyed = true;
                }

            }
        }


        public override void OnDestroy()
        {
        }
    }
}
