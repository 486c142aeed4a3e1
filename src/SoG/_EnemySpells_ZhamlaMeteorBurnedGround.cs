/*
 * Keeps a stationary damaging area alive for iDestroyAt ticks, 300 by default, counting with
 * iExistTimer in Update. Every 30 ticks it clears the attack phase's hit list so entities still
 * inside can be hit again. At iDestroyAt it unregisters the phase and marks itself for
 * destruction. OnDestroy unregisters the phase again, and each use of the phase allows it to be
 * null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_ZhamlaMeteorBurnedGround : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;

        public int iExistTimer;
        public int iRefreshRate = 8;
        public int iDestroyAt = 300;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {

        }

        public override void Update()
        {
            // The server position follows the local position each tick.
            xTransform.v2ServerPos = xTransform.v2Pos;
            iExistTimer++;

            if (xAttackPhasePlayer != null && iExistTimer % 30 == 0)
            {
                xAttackPhasePlayer.lxHitEntities.Clear();
            }

            if (iExistTimer >= iDestroyAt)
            {
                if (xAttackPhasePlayer != null)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {

        }

        public override void Recall()
        {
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
            if (xAttackPhasePlayer != null)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            base.OnDestroy();
        }
    }
}
