/*
 * Describes a passive talent for the skill menu. The constructor fills in its localized name,
 * flavor text, icon, spell type and tier span, and GetSkillupPreview turns a level into the
 * two-line stat text shown before levelling up. The preview scales one per-level value read from
 * SpellVariable by the level.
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
	public class Talent_ArcaneCharge : SpellDescription
	{
		public Talent_ArcaneCharge()
		{
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_ArcaneCharge_Name");
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_ArcaneCharge_Flavor");
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_arcanecharge");
			enSpellType = SpellCodex.SpellTypes._Talent_ArcaneCharge;
			sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			bEquippable = false;
			bImplemented = true;
			sNameLibraryHandle = "Talent_ArcaneCharge_Name";
			sFlavorLibraryHandle = "Talent_ArcaneCharge_Flavor";
			// The single entry is the level cap that GetSkillupPreview compares against: levels 1
			// and 2 still show a next value, while level 3 and up show only the current bonus.
			abyTierSpans = new byte[]{ 3 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_ArcaneCharge_ATKIncreasePerCharge;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_DMG");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			if(iLevel== 0)
			{
				s = sStatLabel+" "+sBonusLabel+"\n  0 % > "+SpellVariable.Get(indexOfMessage)+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				// With a per-level value of 5 at level 2, the line reads "10 % > 15 %": the
				// current bonus, then the bonus after one more level.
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
