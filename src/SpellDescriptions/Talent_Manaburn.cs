/*
 * Sets up presentation data for a passive talent and renders its MATK bonus preview for a given
 * level. That data is the name and flavor from the Spells text category, an icon, a spell type and
 * a three-level span.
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
	public class Talent_Manaburn : SpellDescription
	{
		public Talent_Manaburn()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Manaburn_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Manaburn_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_manaburn");
			enSpellType = SpellCodex.SpellTypes._Talent_Manaburn;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_Manaburn_Name";
			sFlavorLibraryHandle = "Talent_Manaburn_Flavor";
			// GetSkillupPreview indexes element 0 only, so the array must keep at least one entry.
			abyTierSpans = new byte[]{ 3 };
		}
		
		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_Manaburn_MATKIncrease;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_MATK");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			if(iLevel== 0)
			{
				// The level-0 text hardcodes the starting 0 and shows one step of the per-level
				// value as the next bonus.
				s = sStatLabel+" "+sBonusLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				s = sStatLabel+" "+sBonusLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" % > " + (SpellVariable.Get(indexOfMessage)*(iLevel+1))+" %";
			}
			else
			{
				// Past the cap there is no next value to show, so only the total is printed; a
				// per-level value of 7 at level 3 gives "21 %".
				s = sStatLabel+" "+sBonusLabel+"\n  "+(SpellVariable.Get(indexOfMessage)*iLevel)+" %";
			}
			return s;
		}
	}
}
