/*
 * Lets players reroll the current roguelike floor's boss. It keeps the region's possible bosses
 * and the ones already shown, picks a new encounter at random from the rest, and shows the pick on
 * two enemy display goblets. OnAdd must fill the boss list and CreateDisplays must create the
 * goblets before instruction 1 runs, because that branch reads both. Instruction 0 is the request:
 * non-clients resolve it locally through instruction 1, and the server then forwards the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class BossChangerInRoguelikeBagman : Bagman
    {
        // Properties.
        public List<RogueLikeMode.Room.BossEncounters> lenSkippedBosses = new List<RogueLikeMode.Room.BossEncounters>();
        public List<RogueLikeMode.Room.BossEncounters> lenAvailableBosses = new List<RogueLikeMode.Room.BossEncounters>();

        #region NewMethodology
        // Properties.
        private EnemyDisplayGoblet xDisplayGoblet_Left;
        private EnemyDisplayGoblet xDisplayGoblet_Right;
        #endregion // NewMethodology

        /// <summary>
        /// Both goblets start by showing the boss now assigned to the floor's boss room; only the
        /// left one is flipped, so the two are mirror images.
        /// </summary>
        public void CreateDisplays(Vector2 v2LeftPos, Vector2 v2RightPos)
        {
            // NewMethodology.
            this.xDisplayGoblet_Left = (EnemyDisplayGoblet)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.EnemyDisplayGoblet, v2LeftPos);
            this.xDisplayGoblet_Left.Init(ArcadeModeArenaMenu.GetTypeFromBossEncounter(Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.xBossRoom.enBossEncounter));
            this.xDisplayGoblet_Left.Flip();
            this.xDisplayGoblet_Right = (EnemyDisplayGoblet)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.EnemyDisplayGoblet, v2RightPos);
            this.xDisplayGoblet_Right.Init(ArcadeModeArenaMenu.GetTypeFromBossEncounter(Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.xBossRoom.enBossEncounter));
        }

        // Logical methods.
        public static int GetGoldCost()
        {
            // Integer division rounds down to a multiple of 50: on floor 4, 100 + 8*35 = 380,
            // which becomes 350; on floor 1, 100 + 35 = 135 becomes 100.
            return (int)((100.0 + Math.Pow(CAS.RogueLikeSession.iCurrentFloor, 1.5)*35.0))/50*50;
        }

        // Overriden methods.
        public override void OnAdd()
        {
            // Filled once when the bagman is added; every later pick draws from this region list.
            this.lenAvailableBosses = RogueLikeMode.Floor.GetPossibleBossesOfRegion(CAS.CurrentRegion);
        }

        public override void Update()
        {
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Only non-clients choose the new boss; a client sends the request over the
                // network instead of applying it.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.OnInstruction(1);
                }
                else
                {
                    this.SendNetworkInstruction(0);
                }
            }
            else if (byInstructionID == 1)
            {
                // Once all but one boss have been skipped, the cycle starts over so the choices do
                // not run dry. With bosses A to D and A current, the skips grow to A, then A B,
                // then A B C; at three entries the list is cleared before the current boss is
                // added again.
                if (this.lenSkippedBosses.Count == this.lenAvailableBosses.Count-1)
                {
                    this.lenSkippedBosses.Clear();
                }

                this.lenSkippedBosses.Add(Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.xBossRoom.enBossEncounter);

                CAS.SoundSystem.PlayInterfaceCue("BossChange");
                Program.game.xGameSessionData.hsActiveStringFlags.Add("BossChanged");

                // The region list minus every skipped boss, including the one just added, so a
                // reroll never returns the boss it replaces.
                List<RogueLikeMode.Room.BossEncounters> lenAvailableChoices = this.lenAvailableBosses.ToList();
                foreach (RogueLikeMode.Room.BossEncounters enBoss in this.lenSkippedBosses)
                {
                    lenAvailableChoices.Remove(enBoss);
                }

                Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.xBossRoom.enBossEncounter = lenAvailableChoices[RogueLikeMode.randLevelLoadStuff.Next(lenAvailableChoices.Count)];

                // New method.
                this.xDisplayGoblet_Left.ChangeDisplayedEnemy(ArcadeModeArenaMenu.GetTypeFromBossEncounter(Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.xBossRoom.enBossEncounter));
                this.xDisplayGoblet_Right.ChangeDisplayedEnemy(ArcadeModeArenaMenu.GetTypeFromBossEncounter(Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.xBossRoom.enBossEncounter));

                // Replays record the resolved instruction 1, not the request.
                if (CAS.RecordingReplay != null)
                {
                    CAS.RecordingReplay.RecordRunInstructionOnBagman(byID, byInstructionID, afParams);
                }

                // The server sends the same instruction 1 on to clients after applying it.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction(1);
                }
            }
        }
    }
}
