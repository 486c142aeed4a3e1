/*
 * Holds the menu texts and icon of a passive talent and formats its preview under the DEF and
 * BONUS labels. The preview shows the current percentage and, while below five levels, the
 * percentage one level up.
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
///increase the DEF

namespace SpellDescriptions{
	public class Talent_Turtle : SpellDescription
	{
		public Talent_Turtle()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Turtle_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Turtle_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_turtle");
			enSpellType = SpellCodex.SpellTypes._Talent_Turtle;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			// These handles mirror the keys passed to the lookups above; keep them in sync when
			// renaming either.
			sNameLibraryHandle = "Talent_Turtle_Name";
			sFlavorLibraryHandle = "Talent_Turtle_Flavor";
			abyTierSpans = new byte[]{ 5 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_Turtle_DEFIncrease;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_DEF");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			if(iLevel== 0)
			{
				s = sStatLabel+" "+sBonusLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// A step of 2 at level 4 gives "8 % > 10 %"; level 5 goes to the else branch and
				// prints "10 %".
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
