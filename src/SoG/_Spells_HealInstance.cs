/*
 * Holds a timed group heal driven by a per-update counter. Init marks it for destruction at once,
 * so Update returns immediately, and ClientUpdate, which only forwards to Update, does the same.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_HealInstance : ISpellInstance
    {
        public PlayerView xCastedPlayer;
        public List<PlayerView> lxAffectedPlayers = new List<PlayerView>();
        public Vector2 v2Dir;
        public int iTravelTime = 25;
        public int iExistTimer;
        public int iTimeToLive;
        public int iHealInterval;
        public ushort iHealAmount;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            bToBeDestroyed = true; //this typa instance will not recieve any updates. it is just a dummy that keeps existing until it's particle ends..

        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            // With iHealInterval 60 and iTimeToLive 300, living players are healed at ticks 60,
            // 120, 180 and 240. At 300 the instance ends before healing.
            iExistTimer++;
            if (iExistTimer >= iTimeToLive)
            {
                //done!
                bToBeDestroyed = true;
                return;
            }
            if (iExistTimer % iHealInterval == 0)
            {
                Game1 game = Program.GetTheGame();
                for (int i = 0; i < lxAffectedPlayers.Count; i++)
                {
                    // Dead players are skipped but stay in the list.
                    if (!lxAffectedPlayers[i].xViewStats.bIsDead)
                    {
                        // The random bonus from game.randomInLogic is bounded by a tenth of the
                        // base, so an amount of 50 calls Next(5).
                        ushort iPossibleBonus = (ushort)game.randomInLogic.Next(iHealAmount / 10);
                        ushort iRealHealAmount = (ushort)(iHealAmount + iPossibleBonus);
                        game._Player_Heal(lxAffectedPlayers[i], iRealHealAmount);
                    }
                }
            }
        }

        public override void UpdatePosition()
        {
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
