/*
 * Spell instance that waits iDelay updates, then counts down iExistFor and, on non-client roles,
 * registers its player attack phase and any environment phase once. Hits can be forwarded to an
 * owning Enemy's behaviour, and destruction unregisters both phases. Clients only apply pushes to
 * the position.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;


namespace SoG
{
    public class _EnemySpells_ArbitraryCircularExplosion : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer, xAttackPhaseEnvironment;

        public Vector2 v2Position;
        public bool bTriggerOwnerOnAttackHit;
        /// <summary>
        /// iExistFor defaults to 1, so the spell is flagged for destruction on its first update
        /// after the delay.
        /// </summary>
        public int iDelay, iPhase, iExistFor = 1;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            bSendNetworkUpdates = false;
            bToBeDestroyed = true;
        }

        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            var rand = Program.game.randomInVisual;

            if (iDelay > 0)
            {
                iDelay--;
                return;
            }
            else
            {
                iExistFor--;
                if (iExistFor <= 0)
                    bToBeDestroyed = true;

                // The bRegistered check makes registration happen once; clients never register.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xAttackPhasePlayer.bRegistered == false)
                {
                    // The hit list is copied before RegisterCurrent and reassigned afterwards, so
                    // entities already in it stay counted as hit.
                    var lxList = xAttackPhasePlayer.lxHitEntities.ToList();

                    xAttackPhasePlayer.RegisterCurrent();
                    xAttackPhasePlayer.lxHitEntities = lxList;

                    if (xAttackPhaseEnvironment != null)
                        xAttackPhaseEnvironment.RegisterCurrent();
                }
            }

            // Mirrors the position into the server position each update.
            xTransform.v2ServerPos = xTransform.v2Pos;
        }
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1f);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Forwarding happens only when the flag is set and the owner is an Enemy.
            if (bTriggerOwnerOnAttackHit && xSpellOwner is Enemy)
                (xSpellOwner as Enemy).xBehaviour.OnAttackHit(xAtColData, xBaseStats);
        }
        public override void OnDestroy()
        {
            // Both phases may be null, so each is checked before being unregistered.
            if (xAttackPhasePlayer != null)
                xAttackPhasePlayer.UnregisterCurrent();
            if (xAttackPhaseEnvironment != null)
                xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }

    }
}
