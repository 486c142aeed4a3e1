/*
 * Tracks beehive enemies added through AddHive and, outside the client role, drops dead ones in
 * Update; when a hive dies with two still listed, a queen bee spawns there and instruction 0,
 * which adds a session flag, runs locally and is sent over the network.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Bagmen {
    public class BeeHiveFiestaInPillarMountainsBagman : Bagman {
        public SoG.Enemy xQueenBee;
        /// <summary>
        /// Holds hives not yet removed as dead; its count decides when the queen appears.
        /// </summary>
        public List<SoG.Enemy> lxLivingBeehives = new List<SoG.Enemy>();

        public void AddHive(Vector2 v2Pos) {
            lxLivingBeehives.Add(SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.BeeHive, v2Pos, 1, 0f, false, 0, new float[0]));
        }

        public override void Update() {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client) return;
            for (int i = 0; i < this.lxLivingBeehives.Count; i++) {
                if (this.lxLivingBeehives[i].xBaseStats.iHP <= 0) {
                    // Two entries before removal means one hive remains: with three hives, the
                    // second death spawns the queen at that hive's position.
                    if (lxLivingBeehives.Count == 2) {
                        xQueenBee = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.QueenBee, lxLivingBeehives[i].xTransform.v2Pos, 1, 0f, false, 0, new float[0]);
                        xQueenBee.lxLootTable.Add(new SoG.DropChance(100000, SoG.ItemCodex.ItemTypes._Special_RoyalJelly, 1));
                        (xQueenBee.xBehaviour as Behaviours.QueenBeeAI).Recall();
                        (xQueenBee.xBehaviour as Behaviours.QueenBeeAI).Recall();
                        OnInstruction(0);
                        SendNetworkInstruction(0);
                    }
                    // The post-decrement keeps i on the element shifted into the removed slot, so
                    // no hive is skipped.
                    lxLivingBeehives.RemoveAt(i--);
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams) {
            switch (byInstructionID) {
                case 0: {
                    SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID.BeeHive173RingingQueenbeeSong);
                    break;
                }
            }
        }
    }
}
