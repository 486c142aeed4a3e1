/*
 * Defines the skill-menu entry for a passive talent previewed as a Crit bonus. The constructor
 * loads its texts and icon, and GetSkillupPreview returns the label line plus the current and next
 * bonus. The values end in a trailing space rather than a percent sign.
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
	public class Talent_ComboStarter : SpellDescription
	{
		public Talent_ComboStarter()
		{
			sNameLibraryHandle = "Talent_ComboStarter_Name";
			sFlavorLibraryHandle = "Talent_ComboStarter_Flavor";
			enSpellType = SpellCodex.SpellTypes._Talent_Melee_ComboStarter;
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_combostarter");
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
			bEquippable = false;
			bImplemented = true;
			abyTierSpans = new byte[]{ 3 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_Crit");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			// The bonus word is appended to the stat label once, so every branch below reuses the
			// combined text.
			sStatLabel += " "+sBonusLabel;
			int iChange = (int)(SpellVariable.Get(indexOfMessage)*iLevel);
			// Level 0 and the levels below the span format identically, since iChange is 0 at
			// level 0; a per-level value of 4 at level 0 gives "0 > 4 ".
			if(iLevel== 0)
			{
				s = sStatLabel+"\n  "+iChange+" > "+(iChange+SpellVariable.Get(indexOfMessage))+" ";
			}
			else if(iLevel<abyTierSpans[0])
			{
				s = sStatLabel+"\n  "+iChange+" > " + (iChange+SpellVariable.Get(indexOfMessage))+" ";
			}
			else
			{
				// From level 3 on, only the truncated total is shown; three levels of 4 give "12
				// ".
				s = sStatLabel+"\n  "+iChange+" ";
			}
			return s;
		}
	}
}
