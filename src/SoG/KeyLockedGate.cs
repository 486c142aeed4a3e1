/*
 * Opens a gate once, when any player stands in recTriggerRec while the local player holds a key
 * for enLockRegion. Opening spends one key and raises enFlagToSet. Only non-client machines run
 * the check in Update. The Open call there sends code 0, and clients handle it in
 * OnNetworkInstruction by spending their own key, opening and setting the same flag. Open clears
 * bActive, so the check stops after the first opening.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Gate that opens up when a player holding a key for its region steps into the trigger area
    /// </summary>
    public class KeyLockedGate : Gate
    {
        public bool bActive = true;
        public Level.WorldRegion enLockRegion;
        public Rectangle recTriggerRec;
        public FlagCodex.FlagID enFlagToSet;

        public void SetInfo(Level.WorldRegion enLockRegion, Rectangle recTriggerRec, FlagCodex.FlagID enFlagToSet)
        {
            this.enLockRegion = enLockRegion;
            this.recTriggerRec = recTriggerRec;
            this.enFlagToSet = enFlagToSet;
        }
        /// <summary>
        /// Only code 0 is handled. Other codes, including the base class's close code 1, are
        /// ignored.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                var k = Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys;
                // A missing key entry is skipped rather than decremented.
                if (k.ContainsKey(enLockRegion))
                {
                    k[enLockRegion] -= 1;
                }
                Open();
                Program.GetTheGame().xGameSessionData.henActiveFlags.Add(enFlagToSet);
            }
            
        }
        public override void Open()
        {
            base.Open();
            bActive = false;
        }

        public override void Update()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client ||
                !bActive)
            {
                return;
            }
            
            // If there is no key entry, or the count is 0, nothing is checked this frame.
            if (!Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys.ContainsKey(enLockRegion)
                || Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[enLockRegion] == 0)
            {
                return;
            }
            foreach (PlayerView p in Program.GetTheGame().dixPlayers.Values)
            {
                // Player positions are converted to points before the containment test, and the
                // first player inside opens the gate.
                if (recTriggerRec.Contains(Utility.Vector2ToPoint(p.xEntity.xTransform.v2Pos)))
                {
                    var k = Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys;
                    k[enLockRegion] -= 1;
                    Open();
                    Program.GetTheGame().xGameSessionData.henActiveFlags.Add(enFlagToSet);
                    break;
                }
            }
        }
    }
}
