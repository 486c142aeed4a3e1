/*
 * Describes the five-level Multitasking talent, previewed as a percentage SPD bonus built from one
 * per-level SpellVariable value. The constructor loads the localized texts and icon, marks the
 * talent as not equippable and sets one tier span of 5. GetSkillupPreview depends only on the
 * level and that value, not on the player.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_MultiTasking : SpellDescription
	{
		public Talent_MultiTasking()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Multitasking_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Multitasking_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_multitask");
			this.enSpellType = SpellCodex.SpellTypes._Talent_Multitasking;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_Multitasking_Name";
			this.sFlavorLibraryHandle = "Talent_Multitasking_Flavor";
			this.abyTierSpans = new byte[]
			{
				5
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_SPD");
			string libraryText2 = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					" ",
					libraryText2,
					"\n  0 % > ",
					SpellVariable.Get(SpellVariable.Handle.Talent_Multitasking_SpeedPenaltyReductionPL),
					" %"
				});
			}
			// Levels 1 to 4 show level times step against the next level's total, so a step of 4
			// at level 4 gives 16 % > 20 %. Level 5 or above shows only the current total, which
			// is 20 % at level 5.
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					" ",
					libraryText2,
					"\n  ",
					SpellVariable.Get(SpellVariable.Handle.Talent_Multitasking_SpeedPenaltyReductionPL) * iLevel,
					" % > ",
					SpellVariable.Get(SpellVariable.Handle.Talent_Multitasking_SpeedPenaltyReductionPL) * (iLevel + 1),
					" %"
				});
			}
			return string.Concat(new object[]
			{
				libraryText,
				" ",
				libraryText2,
				"\n  ",
				SpellVariable.Get(SpellVariable.Handle.Talent_Multitasking_SpeedPenaltyReductionPL) * iLevel,
				" %"
			});
		}
	}
}
