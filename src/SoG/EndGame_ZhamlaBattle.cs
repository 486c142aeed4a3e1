using System.Collections.Generic;
using System.Linq;
using SoG;

namespace Bagmen
{
    /// <summary>
    /// Runs the final Zhamla fight around the boss AI: the summon stage and its fiesta states
    /// (3 to 9 bring ice winds, 5 the vines, 10 means it is over), the arena fires and the reasons they are
    /// dimmed for, clearing the field, and the hold in the death cutscene (iPauseInDeathCutsceneState
    /// turns 1 when the field has settled after instruction 3).
    /// </summary>
    public class EndGame_ZhamlaBattle : Bagman
    {
        public int iSummonFiestaState;
        public int iPauseInDeathCutsceneState;
        public List<string> lsFireDimReasons = new List<string>();
        public List<SortedAnimated> lxAllFires = new List<SortedAnimated>();
        public EndGame_ZhamlaTombBagman xTombBag;

        private int iFiestaCounter;
        private int iDeathCounter = -1;

        /// <summary>Frames each fiesta state lasts before the next one starts.</summary>
        private const int iFiestaStateLength = 600;

        public override void OnAdd()
        {
            xTombBag = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaTombBagman>();
        }

        public void EnterSummonStage()
        {
            iSummonFiestaState = 1;
            iFiestaCounter = 0;
        }

        public void ExitSummonStage()
        {
            iSummonFiestaState = 10;
            ClearPlayfield(false);
        }

        /// <summary>Braazlet leaves the field: the summon stage is over for good.</summary>
        public void BraazletGo()
        {
            iSummonFiestaState = 10;
            lsFireDimReasons.Clear();
        }

        /// <summary>Removes every enemy spell; with bEnemiesToo also every enemy that is not a boss.</summary>
        public void ClearPlayfield(bool bEnemiesToo)
        {
            EntityMaster xMaster = Program.game.xEntityMaster;
            foreach (ISpellInstance xSpell in xMaster.dixActiveSpellInstances.Values.Concat(xMaster.lxNonReferentialSpellInstances))
                if (xSpell.enType.ToString().StartsWith("_Enemy"))
                    xSpell.bToBeDestroyed = true;
            if (!bEnemiesToo)
                return;
            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
                if (xEnemy.xEnemyDescription == null || xEnemy.xEnemyDescription.enCategory != EnemyDescription.Category.Boss)
                    xEnemy.bToBeDestroyed = true;
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 3)
            {
                iPauseInDeathCutsceneState = 0;
                iDeathCounter = 0;
                iSummonFiestaState = 10;
                lsFireDimReasons.Clear();
            }
        }

        public override void Update()
        {
            if (iSummonFiestaState > 0 && iSummonFiestaState < 9 && ++iFiestaCounter % iFiestaStateLength == 0)
                iSummonFiestaState++;
            if (iDeathCounter >= 0 && ++iDeathCounter == 60)
            {
                iPauseInDeathCutsceneState = 1;
                iDeathCounter = -1;
            }
        }
    }
}
