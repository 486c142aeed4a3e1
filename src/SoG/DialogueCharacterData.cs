/*
 * Holds a dialogue character's expression textures and display name. The name is looked up under a
 * canonical key, where the two young variants map to their adult names, while sAssetName keeps the
 * name passed in. The first texture in the dictionary becomes the fallback expression.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SoG;

namespace SoG
{
    public class DialogueCharacterData
    {
        public Texture2D txFallbackExpression;
        public string sName;
        public string sAssetName;
        public Dictionary<string, Texture2D> dstxExpressions = new Dictionary<string, Texture2D>();
        public bool bNameTranslated;

        public DialogueCharacterData(Dictionary<string, Texture2D> p_dstxExpressions, string p_sName)
        {
            dstxExpressions = p_dstxExpressions;

            string sFix = p_sName;
            if (p_sName == "YoungerDad")
            {
                sFix = "Dad";
            }
            else if (p_sName == "YoungCharlotte")
            {
                sFix = "Charlotte";
            }

            sName = Program.game.MiscTextLibrary_GetText("NPCNames", sFix);
            // bNameTranslated becomes true only if a translation exists for the canonical key;
            // otherwise it stays false.
            if (CAS.TranslationExists("NPCNames", sFix))
            {
                bNameTranslated = true;
            }
            sAssetName = p_sName;

            // Takes the first value in the dictionary's enumeration order. An empty dictionary
            // leaves the fallback null.
            foreach (Texture2D tx in dstxExpressions.Values)
            {
                txFallbackExpression = tx;
                break;
            }

        }
    }
}
