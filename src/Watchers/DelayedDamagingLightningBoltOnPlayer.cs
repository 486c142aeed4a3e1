/*
 * Strikes a player with a lightning effect after a frame delay. Damage is dealt only where the
 * game is not a client. On a server with bSend set, OnAdd also sends a watcher message carrying
 * the target's player number and the delay.
 */
using SoG;
using Lidgren.Network;

namespace Watchers
{
    public class DelayedDamagingLightningBoltOnPlayer : Watcher
    {
        public bool bSend;
        public PlayerView xTarget;
        public int iDelay, iDamage;
        public bool bUseDefense;
        public SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike;

        public DelayedDamagingLightningBoltOnPlayer(PlayerView xTarget, int iDamage, bool bUseDefense, int iDelay, bool bSend)
        {
            this.bSend = bSend;
            this.xTarget = xTarget;
            this.iDelay = iDelay;
            this.iDamage = iDamage;
            this.bUseDefense = bUseDefense;
        }

        public override void OnAdd()
        {
            // A zero delay fires the strike at once, inside OnAdd.
            if (iDelay == 0)
                this.Update();

            if (bSend && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMessage = Program.game._Network_CreateMessage((NetworkMessageType)255, true);
                xMessage.Write((byte)40);
                xMessage.Write(xTarget.xEntity.byPlayerNumberOnServer);
                xMessage.Write((ushort)iDelay);
                Program.game._Network_SendMessage(xMessage, SequenceChannel.WatcherStuff_11, NetDeliveryMethod.ReliableOrdered);
            }
        }

        public override void Update()
        {
            // The decrement comes before the check, so a delay of N fires on Update N+1.
            iDelay--;

            if (iDelay < 0)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xTarget.xEntity.xTransform.v2Pos, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Clients show only the effect. Every other role applies the damage, first
                // overwriting iDamage with the defense-reduced value when bUseDefense is set.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (this.bUseDefense)
                        iDamage = Program.game._AttackStats_CalculateDefenseReduction(iDamage, xTarget.xEntity.xBaseStats, 0f, false, false);
                    Program.game._Player_TakeDamage(xTarget, iDamage, 0);
                }

                this.bToBeDestroyed = true;
            }
        }
    }
}
