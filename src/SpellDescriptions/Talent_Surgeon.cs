/*
 * Describes the five-level Surgeon talent, previewed as a percentage crit bonus that grows by one
 * SpellVariable step per level. The constructor loads the localized texts and icon, marks the
 * talent as not equippable and sets one tier span of 5. GetSkillupPreview labels the value with
 * the Crit and BONUS menu texts.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_Surgeon : SpellDescription
	{
		public Talent_Surgeon()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Surgeon_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Surgeon_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_surgeon");
			this.enSpellType = SpellCodex.SpellTypes._Talent_Surgeon;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_Surgeon_Name";
			this.sFlavorLibraryHandle = "Talent_Surgeon_Flavor";
			this.abyTierSpans = new byte[]
			{
				5
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_Surgeon_CritChanceIncreasePercentPL;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_Crit");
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
			// Levels 1 to 4 pair the current total with the next, so a step of 3 at level 4 gives
			// 12 % > 15 %. At level 5 or more, only the current total is shown.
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
