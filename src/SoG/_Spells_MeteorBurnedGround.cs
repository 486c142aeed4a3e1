/*
 * Keeps an optional enemy-side attack phase alive on the ground for iDestroyAt updates. It clears
 * the phase's hit list every 30 updates so entities standing in the area can be hit again. The
 * phase is unregistered when the lifetime ends and again in OnDestroy. The server-side position is
 * copied from the local position every update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _Spells_MeteorBurnedGround : ISpellInstance
    {
        public int iRefreshRate = 8;

        public AttackPhase xAttackPhaseEnemy = null;

        /// <summary>
        /// Lifetime in updates; the default 300 is 5 seconds at 60 updates per second.
        /// </summary>
        public int iDestroyAt = 300;

        public int iExistTimer = 0;

     

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            
        }

        public override void Update()
        {
            // Keeps the server position equal to the local one, since nothing in this class moves
            // the instance.
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            iExistTimer++;
            // With the default lifetime, the list is cleared 10 times, at updates 30, 60 and so on
            // up to 300.
            if (xAttackPhaseEnemy != null && iExistTimer % 30 == 0)
            {
                xAttackPhaseEnemy.lxHitEntities.Clear();
            }
              if (iExistTimer >= iDestroyAt)
            {
                if (xAttackPhaseEnemy != null)
                {
                    xAttackPhaseEnemy.UnregisterCurrent();
                }
                this.bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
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
                // Only hits that report stats set the monster-hit flag.
                this.bDidHitMonster = true;
            }


        }

        public override void OnDestroy()
        {
            // The null check allows the instance to exist without any attack phase attached.
            if (xAttackPhaseEnemy != null)
            {
                xAttackPhaseEnemy.UnregisterCurrent();
            }
            base.OnDestroy();
        }
    }

}
