/*
 * Describes a talent that is shown with the locked-skill name and flavor texts, an icon and the
 * spell type _Talent_OBSOLETE1. Its preview reads one value from SpellVariable and prints it under
 * the EP label, without percent signs.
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
	public class Talent_OBSOLETE : SpellDescription
	{
		public Talent_OBSOLETE()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_secondbreath");
			enSpellType = SpellCodex.SpellTypes._Talent_OBSOLETE1;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			// The handles name the same keys used for the lookups above; keep the two in step when
			// changing either.
			sNameLibraryHandle = "LockedSkill";
			sFlavorLibraryHandle = "LockedSkillFlavor";
			abyTierSpans = new byte[]{ 5 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_Concentration_Increase;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_EP");
			if(iLevel== 0)
			{
				s = sStatLabel+"\n  0"+" > "+SpellVariable.Get(indexOfMessage)+" ";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// Middle levels print the current and next totals, so a per-level value of 4 at
				// level 2 gives "8  > 12 ".
				s = sStatLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+"  > " + (SpellVariable.Get(indexOfMessage)*(iLevel+1))+" ";
			}
			else
			{
				// From level 5 on, only the total is shown.
				s = sStatLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" ";
			}
			return s;
		}
	}
}
