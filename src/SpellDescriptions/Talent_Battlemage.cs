/*
 * Builds the menu description of a passive talent whose preview shows a cost reduction in percent.
 * The localized name and flavor, icon and spell type are set once in the constructor, and
 * GetSkillupPreview formats the reduction for a given level.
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

namespace SpellDescriptions{
	public class Talent_Battlemage : SpellDescription
	{
		public Talent_Battlemage()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Battlemage_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Battlemage_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_battlemage");
			enSpellType = SpellCodex.SpellTypes._Talent_Battlemage;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_Battlemage_Name";
			sFlavorLibraryHandle = "Talent_Battlemage_Flavor";
			// One tier of five levels; the preview's middle branch runs while iLevel is below this
			// value.
			abyTierSpans = new byte[]{ 5 };
		}
		
		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_Battlemage_EPCostReduction;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_CostReduction");
			if(iLevel== 0)
			{
				// Level 0 writes the current bonus as a literal 0, which equals the per-level
				// value times zero, and then shows one per-level step as the next value.
				s = sStatLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				s = sStatLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" % > " + (SpellVariable.Get(indexOfMessage)*(iLevel+1))+" %";
			}
			else
			{
				// At or past level 5 there is no further step, so only the accumulated value is
				// printed; five levels of 3 give "15 %".
				s = sStatLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" %";
			}
			return s;
		}
	}
}
