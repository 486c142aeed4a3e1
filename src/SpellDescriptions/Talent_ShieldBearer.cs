/*
 * Describes the three-level Shield Bearer talent, previewed as a percentage SPD bonus that grows
 * by one SpellVariable step per level. The constructor loads the localized texts and icon, marks
 * the talent as not equippable and sets one tier span of 3. GetSkillupPreview depends only on the
 * level and that step, not on xPlayer.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_ShieldBearer : SpellDescription
	{
		public Talent_ShieldBearer()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_ShieldBearer_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_ShieldBearer_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_shieldbearer");
			this.enSpellType = SpellCodex.SpellTypes._Talent_ShieldBearer;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_ShieldBearer_Name";
			this.sFlavorLibraryHandle = "Talent_ShieldBearer_Flavor";
			this.abyTierSpans = new byte[]
			{
				3
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_SPD");
			string libraryText2 = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
			// Level 0 shows 0 % rising to one step. Levels 1 and 2 show level times step against
			// the next total, so a step of 5 at level 1 gives 5 % > 10 %. Level 3 or higher shows
			// just level times step.
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					" ",
					libraryText2,
					"\n  0 % > ",
					SpellVariable.Get(SpellVariable.Handle.Talent_ShieldBearer_SpeedPenaltyReductionPL),
					" %"
				});
			}
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					" ",
					libraryText2,
					"\n  ",
					SpellVariable.Get(SpellVariable.Handle.Talent_ShieldBearer_SpeedPenaltyReductionPL) * iLevel,
					" % > ",
					SpellVariable.Get(SpellVariable.Handle.Talent_ShieldBearer_SpeedPenaltyReductionPL) * (iLevel + 1),
					" %"
				});
			}
			return string.Concat(new object[]
			{
				libraryText,
				" ",
				libraryText2,
				"\n  ",
				SpellVariable.Get(SpellVariable.Handle.Talent_ShieldBearer_SpeedPenaltyReductionPL) * iLevel,
				" %"
			});
		}
	}
}
