/*
 * Fills in the skill-menu entry of a passive talent and formats its MATK bonus preview in percent
 * for three levels. GetSkillupPreview reads the abyTierSpans that the constructor sets, so an
 * instance must be fully constructed before a preview is requested.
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
	public class Talent_LastSpark : SpellDescription
	{
		public Talent_LastSpark()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_LastSpark_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_LastSpark_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_lastspark");
			enSpellType = SpellCodex.SpellTypes._Talent_LastSpark;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_LastSpark_Name";
			sFlavorLibraryHandle = "Talent_LastSpark_Flavor";
			// A cap of three: levels 0 to 2 preview the next step.
			abyTierSpans = new byte[]{ 3 };
		}
		
		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_LastSpark_MATKIncrease;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_MATK");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			if(iLevel== 0)
			{
				s = sStatLabel+" "+sBonusLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// A per-level value of 6 at level 2 gives "12 % > 18 %".
				s = sStatLabel+" "+sBonusLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" % > " + (SpellVariable.Get(indexOfMessage)*(iLevel+1))+" %";
			}
			else
			{
				// At level 3 or higher the text ends after the current total, e.g. "18 %" for the
				// value above.
				s = sStatLabel+" "+sBonusLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" %";
			}
			return s;
		}
	}
}
