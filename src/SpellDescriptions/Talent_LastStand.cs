/*
 * Describes the three-level Last Stand talent, previewed as a DEF percentage bonus that grows by
 * one SpellVariable step per level. The constructor loads the localized texts and icon, marks the
 * talent as not equippable and sets a single tier span of 3. GetSkillupPreview builds a label
 * line, then a current-to-next value line.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_LastStand : SpellDescription
	{
		public Talent_LastStand()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_LastStand_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_LastStand_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_laststand");
			this.enSpellType = SpellCodex.SpellTypes._Talent_LastStand;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_LastStand_Name";
			this.sFlavorLibraryHandle = "Talent_LastStand_Flavor";
			this.abyTierSpans = new byte[]
			{
				3
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_LastStand_DEFIncreasePercentPL;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_DEF");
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
			// Levels 1 and 2 show the accumulated bonus and the next level's, so a step of 5 at
			// level 2 gives 10 % > 15 %. Level 3 or more shows only the accumulated bonus.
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
