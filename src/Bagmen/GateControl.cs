/*
 * Runs a scripted instruction against the held gate: 0 opens it, 1 closes it, and any other ID
 * does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen {
    public class GateControl : Bagman {
        public Gate xGate;

        public override void OnInstruction(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0) xGate.Open();
            else if (byInstructionID == 1) xGate.Close();
        }
    }
}
