/*
 * Instruction 0 loads the Zone009 zone-title texture, using CAS's translated version when there is
 * one. It sets that texture as the HUD zone title and resets the title counter. It does this only
 * when the texture differs from the current one, so repeating the instruction does not restart the
 * display.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class CutsceneTrashman : Bagman
    {
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Texture2D newZoneTitle = CAS.GetTranslatedTextureIfAny("zt_ff", Program.game.Content.Load<Texture2D>("Bkg/Zone009_FlyingTemple/zontetitle_flyingfortress"));
                if (newZoneTitle != Program.game.xHUD.txZoneTitle)
                {
                    Program.game.xHUD.txZoneTitle = newZoneTitle;
                    Program.game.xHUD.iZoneTitleCounter = 0;
                }
            }
        }
    }
}
