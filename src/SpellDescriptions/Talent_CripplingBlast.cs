/*
 * Provides menu data for a passive talent whose preview is a percentage bonus. The constructor
 * sets its texts, icon and a five-level tier span, and GetSkillupPreview formats the bonus for one
 * level, adding the next level's value while below the cap.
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
	public class Talent_CripplingBlast : SpellDescription
	{
		public Talent_CripplingBlast()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_CripplingBlast_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_CripplingBlast_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_cripplingblast");
			enSpellType = SpellCodex.SpellTypes._Talent_CripplingBlast;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_CripplingBlast_Name";
			sFlavorLibraryHandle = "Talent_CripplingBlast_Flavor";
			abyTierSpans = new byte[]{ 5 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease;
			// The BONUS text alone serves as the heading here, with no stat name in front of it.
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			if(iLevel== 0)
			{
				s = sStatLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// With a per-level value of 10 at level 2 this prints "20 % > 30 %"; at level 5
				// the else branch prints "50 %" instead.
				s = sStatLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" % > " + (SpellVariable.Get(indexOfMessage)*(iLevel+1))+" %";
			}
			else
			{
				s = sStatLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" %";
			}
			return s;
		}
	}
}
