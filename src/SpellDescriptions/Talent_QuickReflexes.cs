/*
 * Describes the three-level Quick Reflexes talent, previewed as a percentage bonus that grows by
 * one SpellVariable step per level. The constructor loads the localized texts and icon, marks the
 * talent as not equippable and sets one tier span of 3. GetSkillupPreview labels the value with
 * the BONUS menu text alone.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_QuickReflexes : SpellDescription
	{
		public Talent_QuickReflexes()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_QuickReflexes_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_QuickReflexes_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_quickreflex");
			this.enSpellType = SpellCodex.SpellTypes._Talent_QuickReflexes;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_QuickReflexes_Name";
			this.sFlavorLibraryHandle = "Talent_QuickReflexes_Flavor";
			this.abyTierSpans = new byte[]
			{
				3
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  0 % > ",
					SpellVariable.Get(SpellVariable.Handle.Talent_QuickReflexes_ProlongPercentPL),
					" %"
				});
			}
			// Levels 1 and 2 pair the current total with the next, so a step of 10 at level 2
			// gives 20 % > 30 %. From level 3 on, only the current total is shown.
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  ",
					SpellVariable.Get(SpellVariable.Handle.Talent_QuickReflexes_ProlongPercentPL) * iLevel,
					" % > ",
					SpellVariable.Get(SpellVariable.Handle.Talent_QuickReflexes_ProlongPercentPL) * (iLevel + 1),
					" %"
				});
			}
			return string.Concat(new object[]
			{
				libraryText,
				"\n  ",
				SpellVariable.Get(SpellVariable.Handle.Talent_QuickReflexes_ProlongPercentPL) * iLevel,
				" %"
			});
		}
	}
}
