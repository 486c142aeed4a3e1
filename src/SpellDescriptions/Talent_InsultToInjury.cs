/*
 * Supplies the skill-menu description for a passive talent previewed as an ATK bonus in percent,
 * with a three-level cap. The constructor loads the localized texts and the icon.
 * GetSkillupPreview picks one of three formats by comparing iLevel with the cap.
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
	public class Talent_InsultToInjury : SpellDescription
	{
		public Talent_InsultToInjury()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_InsultToInjury_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_InsultToInjury_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_insultinjury");
			enSpellType = SpellCodex.SpellTypes._Talent_InsultToInjury;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_InsultToInjury_Name";
			sFlavorLibraryHandle = "Talent_InsultToInjury_Flavor";
			abyTierSpans = new byte[]{ 3 };
		}


		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_InsultToInjury_MeleeDamageIncrease;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_ATK");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			if(iLevel== 0)
			{
				// At level 0 the zero is written without its own percent sign, so a per-level
				// value of 5 gives "0 > 5 %".
				s = sStatLabel+" "+sBonusLabel+"\n  0"+" > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// Levels 1 and 2 show the current and next values; a per-level value of 5 at level
				// 1 gives "5 % > 10 %", and level 3 and up fall through to the else branch.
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
