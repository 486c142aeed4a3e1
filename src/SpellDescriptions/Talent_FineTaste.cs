/*
 * Describes the three-level Fine Taste talent, previewed as a percentage bonus that grows by a
 * fixed step per level. The constructor sets the localized name and flavor from the library
 * handles, then the icon, spell type and single tier span. The text from GetSkillupPreview depends
 * only on the level and one SpellVariable value.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_FineTaste : SpellDescription
	{
		public Talent_FineTaste()
		{
			this.sNameLibraryHandle = "Talent_FineTaste_Name";
			this.sFlavorLibraryHandle = "Talent_FineTaste_Flavor";
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_FineTaste_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_FineTaste_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_finetaste");
			this.enSpellType = SpellCodex.SpellTypes._Talent_FineTaste;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.abyTierSpans = new byte[]
			{
				3
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
			xPlayer.xEntity.xBaseStats.GetStatByEnum(EquipmentInfo.StatEnum.MaxEP);
			// Level 0 shows 0 % rising to one step. Levels 1 and 2 show level times step against
			// the next level, so a step of 5 at level 2 gives 10 % > 15 %. Level 3 and up show
			// only level times step.
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  0 % > ",
					SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect),
					" %"
				});
			}
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  ",
					SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) * iLevel,
					" % > ",
					SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) * (iLevel + 1),
					" %"
				});
			}
			return string.Concat(new object[]
			{
				libraryText,
				"\n  ",
				SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) * iLevel,
				" %"
			});
		}
	}
}
