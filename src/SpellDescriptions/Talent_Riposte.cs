/*
 * Supplies the menu entry of a passive talent previewed as a DMG percentage. The constructor
 * assigns the handles first and derives the name and flavor from them. GetSkillupPreview formats
 * the current and next values for up to three levels.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

//passive 

namespace SpellDescriptions{
	public class Talent_Riposte : SpellDescription
	{
		public Talent_Riposte()
		{
			sNameLibraryHandle = "Talent_Riposte_Name";
			sFlavorLibraryHandle = "Talent_Riposte_Flavor";
			enSpellType = SpellCodex.SpellTypes._Talent_Melee_Riposte;
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_riposte");
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
			bEquippable = false;
			bImplemented = true;
			abyTierSpans = new byte[]{ 3 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_Riposte_DamageInPCTOfATK;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_DMG");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			// The percent sign goes on the heading line, so the value line below carries bare
			// numbers.
			sStatLabel += " %";
			// The current value is truncated and the next one adds one raw step, so a step of 20
			// at level 2 gives "40 > 60".
			int iChange = (int)(SpellVariable.Get(indexOfMessage)*iLevel);
			if(iLevel== 0)
			{
				s = sStatLabel+"\n  "+iChange+" > "+(iChange+SpellVariable.Get(indexOfMessage));
			}
			else if(iLevel<abyTierSpans[0])
			{
				s = sStatLabel+"\n  "+iChange+" > " + (iChange+SpellVariable.Get(indexOfMessage));
			}
			else
			{
				// At level 3 and above only the total appears, e.g. "60".
				s = sStatLabel+"\n  "+iChange;
			}
			return s;
		}
	}
}
