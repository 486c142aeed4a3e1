/*
 * Implements a thorn that spreads in generations. iReplicateAt updates after creation, on the host
 * only, it adds itself to the entity master's recall list. Its Recall turns it back into a normal
 * thorn and spawns offspring around it. Offspring are either more replicating thorns with a
 * smaller root count, sharing one brother list, or a single final thorn. Spots are drawn on an
 * ellipse around the parent and rejected if they are near a sibling or hit static collision.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class ReplicatingThorn : DamagingCrateArchetype
    {
        /// <summary>
        /// One list object is handed to every offspring, so all generations test against the same
        /// set of thorns.
        /// </summary>
        public List<DynamicEnvironment> lxBrotherThorns = new List<DynamicEnvironment>();

        private int iRootsToCreate;
        private int iCounter;
        private int iReplicateAt;


        public ReplicatingThorn(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy)
        {

        }

        public void SetReplicationInfo(int iRootsToCreate, int iReplicateAt)
        {

            this.iRootsToCreate = iRootsToCreate;
            this.iReplicateAt = iReplicateAt;
        }

        public override void Update()
        {
            base.Update();

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            iCounter++;
            // Equality makes this fire once. The counter starts at 1, so an iReplicateAt of 0 or
            // less never triggers.
            if (iCounter == iReplicateAt)
                Program.game.xEntityMaster.lxToRecall.Add(this);

        }

        /// <summary>
        /// Plays Retract and remaps the Still, Hit and Dying slots to the Idle and Really_Hit
        /// animations. It then sends 11 so clients apply the same change.
        /// </summary>
        public void BecomeNormal()
        {
            this.xRenderComponent.SwitchAnimation((ushort)Animations.Retract);

            xRenderComponent.dixAnimations[(ushort)Animations.Still] = xRenderComponent.dixAnimations[(ushort)Animations.Idle];
            xRenderComponent.dixAnimations[(ushort)Animations.Hit] = xRenderComponent.dixAnimations[(ushort)Animations.Really_Hit];
            xRenderComponent.dixAnimations[(ushort)Animations.Dying] = xRenderComponent.dixAnimations[(ushort)Animations.Really_Hit];
            this.enHitEffect = SortedAnimated.SortedAnimatedEffects.ThornDisappear;

            this.SendNetworkInstruction(new float[] { 11f });
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 11f)
                this.BecomeNormal();
            else
                base.OnNetworkInstruction(p_af);
        }

        /// <summary>
        /// Rejects a spot within 14 pixels of any listed thorn, or one overlapping static collision
        /// within radius 8 on this thorn's collider layer.
        /// </summary>
        bool TestPosition(Vector2 v2Pos)
        {
            bool bSuccess = true;

            for (int i = 0; i < this.lxBrotherThorns.Count; i++)
                if (Vector2.Distance(v2Pos, this.lxBrotherThorns[i].xTransform.v2Pos) < 14)
                    bSuccess = false;

            if (Program.game._CollisionMaster_CheckVsStatic(v2Pos, 8f, this.xCollisionComponent.ibitCurrentColliderLayer))
                bSuccess = false;



            return bSuccess;
        }
        Vector2 GetRandomPosition()
        {
            // Offsets from the thorn by a random direction scaled 23 horizontally and 13.8
            // vertically.
            return this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 23 * new Vector2(1f, 0.6f);
        }

        public override void Recall()
        {

            this.BecomeNormal();

            Vector2 v2Pos;
            if (this.iRootsToCreate > 1)
            {
                int iAttemptCount;
                for (int i = 0; i < this.iRootsToCreate; i++)
                {
                    iAttemptCount = 0;
                    v2Pos = GetRandomPosition();
                    // After 50 failed draws, the whole Recall returns, skipping any remaining
                    // roots.
                    while (!TestPosition(v2Pos))
                    {
                        iAttemptCount++;
                        if (iAttemptCount >= 50)
                            return;
                        v2Pos = GetRandomPosition();
                    }


                    ReplicatingThorn xThorn = (ReplicatingThorn)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_AutoDelayed, v2Pos);
                    // Each child gets one root fewer, or two fewer at difficulty 0. For example, 4
                    // becomes 3, then 2, then 1 on other difficulties, but 4 becomes 2, then 0 at
                    // difficulty 0. A count of 1 or less takes the single-thorn branch.
                    xThorn.SetReplicationInfo(this.iRootsToCreate - (CAS.DifficultySetting == 0 ? 2 : 1), this.iReplicateAt);
                    xThorn.lxBrotherThorns = this.lxBrotherThorns;
                    xThorn.xAttackPhase.xStats.iBaseDamage = this.xAttackPhase.xStats.iBaseDamage;


                    // Adding each child to the list makes its later siblings avoid its spot.
                    this.lxBrotherThorns.Add(xThorn);
                }
            }
            else
            {
                int iAttemptCount = 0;
                v2Pos = GetRandomPosition();
                while (!TestPosition(v2Pos))
                {
                    iAttemptCount++;
                    if (iAttemptCount >= 50)
                        return;
                    v2Pos = GetRandomPosition();
                }
                // Ends the chain with one ordinary flashing thorn that keeps this thorn's damage.
                DamagingCrateArchetype xDam = (DamagingCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_NormalWFlashEffect, v2Pos);

                xDam.xAttackPhase.xStats.iBaseDamage = this.xAttackPhase.xStats.iBaseDamage;

            }









        }
    }
}
