/*
 * Applies simulated latency, loss and duplication to this machine's network peer while the watcher
 * is active, then sets fixed values back when it is removed. OnAdd and OnRemove pick the server or
 * client configuration from the network role; any other role is left alone. Update only counts
 * frames and flags the watcher for removal after iDuration.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class LagSpikeSimulatorWatcher : Watcher
    {
        public int iCounter;
        public int iDuration;
        public float fPower = 50f;
        public float fAveragePingOneWay = 0.2f;

        public LagSpikeSimulatorWatcher(int iDuration,float fPower, float fAveragePing)
        {
            this.iDuration = iDuration;
            this.fPower = fPower;
            // Stored as a one-way time: the given round-trip ping is halved.
            this.fAveragePingOneWay = fAveragePing / 2.0f;
        }

        public override void OnAdd()
        {

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                // Latency is spread around the one-way value. With fAveragePing 0.4, one-way is
                // 0.2, minimum latency is 0.18 and random latency adds up to 0.04, so delays run
                // from about 0.18 to 0.22.
                SoG.Program.game.xNetworkInfo.server.Configuration.SimulatedMinimumLatency = this.fAveragePingOneWay - this.fAveragePingOneWay * 0.1f;
                SoG.Program.game.xNetworkInfo.server.Configuration.SimulatedRandomLatency = this.fAveragePingOneWay * 0.2f;
                // Loss is set straight from fPower, with no scaling.
                SoG.Program.game.xNetworkInfo.server.Configuration.SimulatedLoss = this.fPower;
                SoG.Program.game.xNetworkInfo.server.Configuration.SimulatedDuplicatesChance = 0.002f;
            }
            else if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                SoG.Program.game.xNetworkInfo.client.Configuration.SimulatedMinimumLatency = this.fAveragePingOneWay - this.fAveragePingOneWay * 0.1f;
                SoG.Program.game.xNetworkInfo.client.Configuration.SimulatedRandomLatency = this.fAveragePingOneWay * 0.2f;
                SoG.Program.game.xNetworkInfo.client.Configuration.SimulatedLoss = this.fPower;
                SoG.Program.game.xNetworkInfo.client.Configuration.SimulatedDuplicatesChance = 0.002f;
            }
        }

        public override void OnRemove()
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                // Removal restores these fixed values, not whatever was configured before OnAdd.
                SoG.Program.game.xNetworkInfo.server.Configuration.SimulatedMinimumLatency = 0.03f;
                SoG.Program.game.xNetworkInfo.server.Configuration.SimulatedRandomLatency = 0.02f;
                SoG.Program.game.xNetworkInfo.server.Configuration.SimulatedLoss = 0.03f;
                SoG.Program.game.xNetworkInfo.server.Configuration.SimulatedDuplicatesChance = 0.001f;
            }
            else if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                SoG.Program.game.xNetworkInfo.client.Configuration.SimulatedMinimumLatency = 0.03f;
                SoG.Program.game.xNetworkInfo.client.Configuration.SimulatedRandomLatency = 0.02f;
                SoG.Program.game.xNetworkInfo.client.Configuration.SimulatedLoss = 0.03f;
                SoG.Program.game.xNetworkInfo.client.Configuration.SimulatedDuplicatesChance = 0.001f;
            }
        }


        public override void Update()
        {
            this.iCounter++;
            // With iDuration 0 or 1, removal is flagged on the first Update.
            if (this.iCounter >= this.iDuration)
            {
                this.bToBeDestroyed = true;
            }
        }
    }
}
