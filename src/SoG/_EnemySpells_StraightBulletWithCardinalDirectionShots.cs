using System;
using System.Collections.Generic;

namespace SoG
{
    /// <summary>
    /// Straight bullet that also fires extra waves in fixed directions until iMaxShots is reached.
    /// </summary>
    public class _EnemySpells_StraightBulletWithCardinalDirectionShots : _EnemySpells_GenericStraightBullet
    {
        /// <summary>
        /// If this is 20, the bullets will send out a new wave of bullets every 20 frames.
        /// </summary>
        public int iShootExtraBulletsEvery;

        /// <summary>
        /// The delay until the spell fires its own shots.
        /// </summary>
        public int iStartDelay;

        /// <summary>
        /// This is a buffer variable that contains angles in which the bullet is going to shoot.
        /// Use SetInfo() to set it manually.
        /// </summary>
        public List<float> lfShotDirections = new List<float>();

        /// <summary>
        /// The new velocity that the off shoots of bullets will travel at.
        /// </summary>
        public float fNewShotVelocity;

        /// <summary>
        /// New ID for the spell.
        /// </summary>
        public ushort iNewIDStartAt;

        /// <summary>
        /// The spell will stop working after executing set amount of shots.
        /// </summary>
        public int iMaxShots;

        /// <summary>
        /// The current amount of shots the spell sent out.
        /// </summary>
        public int iShotsFired;

        private int iCounter;

        /// <summary>
        /// Injects some important data in this spell.
        /// </summary>
        /// <param name="iNewIDStartAt">The new ID for the spell.</param>
        /// <param name="fNewShotVelocity">The new velocity for the bullets to travel at.</param>
        /// <param name="iMaxShots">The maximum amount of shots the spell will execute before stopping.</param>
        /// <param name="iShootExtraBulletsEvery">How many frames between cooling of off shoots of bullets.</param>
        /// <param name="iStartDelay">The delay until the magic happens.</param>
        /// <param name="lfShotDirections">The new shot directions.</param>
        public void SetInfo(ushort iNewIDStartAt, int iMaxShots, int iShootExtraBulletsEvery, int iStartDelay, float fNewShotVelocity, List<float> lfShotDirections)
        {
            this.iShootExtraBulletsEvery = iShootExtraBulletsEvery;
            this.iStartDelay = iStartDelay;
            this.lfShotDirections = lfShotDirections;
            this.fNewShotVelocity = fNewShotVelocity;
            this.iNewIDStartAt = iNewIDStartAt;
            this.iMaxShots = iMaxShots;
        }

        /// <summary>
        /// Fire a generic bullet in this direction at specified velocity.
        /// </summary>
        public void FireGenericBullet(Microsoft.Xna.Framework.Vector2 v2Direction, float fVelocity, float fAcceleration)
        {
            Game1 xGame = Program.GetTheGame();

            // Each spawned bullet takes the next ID, so iNewIDStartAt must leave enough room for
            // iMaxShots IDs.
            _EnemySpells_GenericStraightBullet xBlt = (_EnemySpells_GenericStraightBullet)xGame._EntityMaster_AddSpellInstance(iNewIDStartAt++, SpellCodex.SpellTypes._Enemy_GenericStraightBullet, this, xTransform.v2Pos, false,
                                                             fVelocity, fAcceleration, v2Direction.X, v2Direction.Y);
            xBlt.bSendNetworkUpdates = false;
            xBlt.bSendNetworkUpdates = false;
            xBlt.bHomeInOnReflect = true;
            xBlt.xSpellOwner = this;
            xBlt.fVelocity = fVelocity;
            xBlt.v2Direction = v2Direction;

            // The child copies this bullet's collider layers but gets a 3 px radius, 20 knockback,
            // and damage of 40 plus twice the difficulty modifier.
            SphereCollider col = (SphereCollider)xBlt.xAttackPhasePlayer.lxCurrentColliders[0];
            col.fRadius = 3;
            xBlt.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers;
            xBlt.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBlt.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xBlt.xAttackPhasePlayer.xStats.fKnockBack = 20f;
            xBlt.xAttackPhasePlayer.xStats.iBaseDamage = 40 + Program.game._Enemy_GetDifficultyModifier() * 2;
            xBlt.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBlt.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            // A 600-frame life, with static walls ignored for all of it.
            xBlt.iDestroyAt = 600;
            xBlt.iRegisterAgainstStaticAt = 600;
            xBlt.fAcceleration = fAcceleration;
            xBlt.xRenderComponent.SwitchAnimation(0);
        }

        public override void Recall()
        {
            // A wave can be cut short mid-loop once the total shot cap is reached.
            for (int i = 0; i < lfShotDirections.Count; i++)
            {
                float angle = lfShotDirections[i];

                if (iShotsFired >= iMaxShots)
                {
                    return;
                }

                iShotsFired++;

                FireGenericBullet(Utility.RadiansToVector2(angle), fNewShotVelocity, 1);
            }
        }

        public override void Update()
        {
            base.Update();
            if (iStartDelay > 0)
            {
                iStartDelay--;
                return;
            }
            iCounter++;
            // The remainder of 1 makes the first wave fire on the first frame after the delay.
            // With a period of 20, waves fire on frames 1, 21, 41 and so on.
            // iShootExtraBulletsEvery must not be 0.
            if (iCounter % iShootExtraBulletsEvery == 1)
            {
                // Firing is deferred to Recall, through the recall list, rather than spawning
                // during Update.
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
        }
    }
}
