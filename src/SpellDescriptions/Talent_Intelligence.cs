/*
 * Holds the menu texts, icon and tier span of a passive talent, and formats its level preview as a
 * percentage under the MATK and BONUS labels. The percentage grows linearly: the per-level value
 * from SpellVariable times the level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

///passive
///increase the MATK

namespace SpellDescriptions{
	public class Talent_Intelligence : SpellDescription
	{
		public Talent_Intelligence()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Intelligence_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Intelligence_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_intelligence");
			enSpellType = SpellCodex.SpellTypes._Talent_Intelligence;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_Intelligence_Name";
			sFlavorLibraryHandle = "Talent_Intelligence_Flavor";
			// Five levels in one tier; GetSkillupPreview reads only element 0.
			abyTierSpans = new byte[]{ 5 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_Intelligence_MATKIncrease;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_MATK");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			if(iLevel== 0)
			{
				s = sStatLabel+" "+sBonusLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// A per-level value of 4 at level 3 gives "12 % > 16 %"; at level 5 the else
				// branch prints just "20 %".
				s = sStatLabel+" "+sBonusLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" % > " + (SpellVariable.Get(indexOfMessage)*(iLevel+1))+" %";
			}
			else
			{
				s = sStatLabel+" "+sBonusLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" %";
			}
			return s;
		}
	}
}
