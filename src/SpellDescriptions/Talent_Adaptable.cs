/*
 * Describes the Adaptable talent, which the preview shows as an equal percentage bonus to both ATK
 * and MATK that grows linearly over the five levels of its single tier span. The constructor loads
 * the localized texts and icon and marks the talent as not equippable. GetSkillupPreview builds a
 * two-stat text from one per-level SpellVariable value.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_Adaptable : SpellDescription
	{
		public Talent_Adaptable()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Adaptable_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Adaptable_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_adaptable");
			this.enSpellType = SpellCodex.SpellTypes._Talent_Adaptable;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_Adaptable_Name";
			this.sFlavorLibraryHandle = "Talent_Adaptable_Flavor";
			this.abyTierSpans = new byte[]
			{
				5
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_Adaptable_ATKandMATKIncreasePL;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_ATK");
			string libraryText2 = CAS.GetLibraryText("Menus", "InGameMenu_Stats_MATK");
			string libraryText3 = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
			// There are three cases. Level 0 shows 0 % rising to one step. Levels below the tier
			// span show level times step against the next level's total. The top level shows only
			// the current total. With a step of 2 at level 3, each stat reads 6 % > 8 %.
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					" ",
					libraryText3,
					"\n  0 % > ",
					SpellVariable.Get(handle),
					" %\n\n",
					libraryText2,
					" ",
					libraryText3,
					"\n  0 % > ",
					SpellVariable.Get(handle),
					" %"
				});
			}
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					" ",
					libraryText3,
					"\n  ",
					SpellVariable.Get(handle) * iLevel,
					" % > ",
					SpellVariable.Get(handle) * (iLevel + 1),
					" %\n\n",
					libraryText2,
					" ",
					libraryText3,
					"\n  ",
					SpellVariable.Get(handle) * iLevel,
					" % > ",
					SpellVariable.Get(handle) * (iLevel + 1),
					" %"
				});
			}
			return string.Concat(new object[]
			{
				libraryText,
				" ",
				libraryText3,
				"\n  ",
				SpellVariable.Get(handle) * iLevel,
				" %\n\n",
				libraryText2,
				" ",
				libraryText3,
				"\n  ",
				SpellVariable.Get(handle) * iLevel,
				" %"
			});
		}
	}
}
