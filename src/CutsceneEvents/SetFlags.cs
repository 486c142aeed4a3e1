/*
 * Cutscene steps that change game flags. They fire a flag trigger with a sub-flag, set or clear a
 * flag, or add an arcade flag to both the world and the local roguelike data.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;
using System.Collections.Generic;

namespace CutsceneEvents
{
    public class ActivateFlagTrigger : CutsceneEvent
    {
        FlagCodex.FlagID enFlagID;
        byte bySubFlag;

        public ActivateFlagTrigger(FlagCodex.FlagID enFlagID, byte bySubFlag)
        {
            this.enFlagID = enFlagID;
            this.bySubFlag = bySubFlag;
        }

        public override void OnEnter()
        {
            Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlagID, bySubFlag);
        }
    }

    public class ToggleFlagEvent : CutsceneEvent
    {
        FlagCodex.FlagID enFlagID;
        bool bFlagSet = true;

        public ToggleFlagEvent(FlagCodex.FlagID enFlagID, bool bSetToActive = true)
        {
            this.enFlagID = enFlagID;
            this.bFlagSet = bSetToActive;
        }

        public override void OnEnter()
        {
            // The flag always changes in CAS.Flags. In roguelike mode the same change is mirrored
            // into the world data's active flags, so both stay in step.
            if (bFlagSet)
            {
                CAS.Flags.Add(enFlagID);
            }
            else
            {
                CAS.Flags.Remove(enFlagID);
            }

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (bFlagSet)
                {
                    Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(enFlagID);
                }
                else
                {
                    Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Remove(enFlagID);
                }
            }
        }
    }

    /// <summary>
    /// Sets an arcade flag in the world data and in the local data, as Arcadia's loading does for
    /// the Trunk's flags.
    /// </summary>
    public class SetArcadeFlagEvent : CutsceneEvent
    {
        FlagCodex.FlagID enFlagID;

        public SetArcadeFlagEvent(FlagCodex.FlagID enFlagID)
        {
            this.enFlagID = enFlagID;
        }

        public override void OnEnter()
        {
            // Added to both sets whatever the game mode, unlike ToggleFlagEvent.
            Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(enFlagID);
            Program.game.xGlobalData.xLocalRoguelikeData.henActiveFlags.Add(enFlagID);
        }
    }
}
