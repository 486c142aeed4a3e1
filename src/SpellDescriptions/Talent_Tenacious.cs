/*
 * Describes the five-level Tenacious talent, previewed as a percentage Max HP bonus that grows by
 * one SpellVariable step per level. The constructor loads the localized texts and icon, marks the
 * talent as not equippable and sets one tier span of 5. GetSkillupPreview builds a label line
 * followed by a value line.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_Tenacious : SpellDescription
	{
		public Talent_Tenacious()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Tenacious_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Tenacious_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_tenacious");
			this.enSpellType = SpellCodex.SpellTypes._Talent_Tenacious;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_Tenacious_Name";
			this.sFlavorLibraryHandle = "Talent_Tenacious_Flavor";
			this.abyTierSpans = new byte[]
			{
				5
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_Tenacious_HealthIncreasePercentPL;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_MaxHP");
			string libraryText2 = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					" ",
					libraryText2,
					"\n  0 % > ",
					SpellVariable.Get(handle),
					" %"
				});
			}
			// Levels 1 to 4 show level times step against the next level's total, so a step of 2
			// at level 3 gives 6 % > 8 %. Level 5 or above shows only the current total, which is
			// 10 % for that step.
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					" ",
					libraryText2,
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
				libraryText2,
				"\n  ",
				SpellVariable.Get(handle) * iLevel,
				" %"
			});
		}
	}
}
