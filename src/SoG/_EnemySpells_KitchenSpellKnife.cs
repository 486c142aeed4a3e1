/*
 * Moves a thrown knife in two stages: it flies toward a first target point, then after a set
 * number of updates it travels along a fixed direction at a higher speed. Clients run the same
 * Update, and on clients UpdatePosition pushes the transform. A hit on something with stats only
 * marks that a monster was hit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Lidgren.Network;

using SoG.Scripting;

namespace SoG
{
    public class _EnemySpells_KitchenSpellKnife : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;

        public float fFirstVelocity = 3;
        public float fSecondVelocity = 6;

        public Vector2 v2FirstTarget;
        public Vector2 v2DirectionAfterPause;
        /// <summary>
        /// Update count at which the straight second stage begins.
        /// </summary>
        public int iGoSecondAtCounter;

        public        int iCounter;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {

        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }

            // Fly towards the target first part.
            if (iCounter < iGoSecondAtCounter && Vector2.Distance(xTransform.v2Pos, v2FirstTarget) > fFirstVelocity)
            {
                // Steps of fFirstVelocity approach the point, and the knife snaps onto it once it
                // is within one step. From 10 units away at speed 3, it moves 3, 3, 3 and then
                // snaps the last 1.
                xTransform.v2Pos += Utility.Normalize(v2FirstTarget - xTransform.v2Pos) * fFirstVelocity;
            }
            else if (iCounter < iGoSecondAtCounter)
            {
                xTransform.v2Pos = v2FirstTarget;
            }

            // Second part
            iCounter++;

            if (iCounter >= iGoSecondAtCounter)
            {
                xTransform.v2Pos += v2DirectionAfterPause * fSecondVelocity;
            }

        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            xTransform.DoPush(1);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }


    }
}
