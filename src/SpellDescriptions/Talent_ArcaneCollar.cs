/*
 * Supplies the skill-menu entry for a passive talent previewed as a cost reduction. The
 * constructor sets its localized texts, icon, spell type and tier span, and GetSkillupPreview
 * prints the reduction at the given level and at the next one.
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
	public class Talent_ArcaneCollar : SpellDescription
	{
		public Talent_ArcaneCollar()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_ArcaneCollar_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_ArcaneCollar_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_arcanecollar");
			enSpellType = SpellCodex.SpellTypes._Talent_ArcaneCollar;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_ArcaneCollar_Name";
			sFlavorLibraryHandle = "Talent_ArcaneCollar_Flavor";
			// GetSkillupPreview reads this as the maximum level, so levels 0 to 4 preview a next
			// step and level 5 shows only the final value.
			abyTierSpans = new byte[]{ 5 };
		}
		
		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_ArcaneCollar_EPCostReduction;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_CostReduction");
			if(iLevel== 0)
			{
				s = sStatLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// The current reduction is the per-level value times iLevel, and the next one is
				// that value times iLevel+1; with a value of 2 at level 4 this gives "8 % > 10 %".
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
