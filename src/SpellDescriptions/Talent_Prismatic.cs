/*
 * Gives a passive talent its menu name, flavor, icon, spell type and five-level span, and turns a
 * level into a cost-reduction preview in percent. Each level adds the same step read from
 * SpellVariable.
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
	public class Talent_Prismatic : SpellDescription
	{
		public Talent_Prismatic()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Prismatic_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Prismatic_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_prismatic");
			enSpellType = SpellCodex.SpellTypes._Talent_Prismatic;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_Prismatic_Name";
			sFlavorLibraryHandle = "Talent_Prismatic_Flavor";
			// Only element 0 is read by GetSkillupPreview, as the last level that has no next
			// step.
			abyTierSpans = new byte[]{ 5 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_Prismatic_EPCostReduction;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_CostReduction");
			if(iLevel== 0)
			{
				s = sStatLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// A step of 3 at level 1 gives "3 % > 6 %".
				s = sStatLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" % > " + (SpellVariable.Get(indexOfMessage)*(iLevel+1))+" %";
			}
			else
			{
				// Level 5 and above print the total with no arrow, e.g. "15 %".
				s = sStatLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" %";
			}
			return s;
		}
	}
}
