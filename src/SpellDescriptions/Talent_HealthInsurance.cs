/*
 * Describes the three-level Health Insurance talent, previewed as a percentage bonus that grows by
 * a fixed step each level; its SpellVariable handle ties the bonus to health orb value. The
 * constructor sets the texts from the library handles, the icon, spell type and tier span.
 * GetSkillupPreview labels the bonus with the HP and BONUS menu texts.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_HealthInsurance : SpellDescription
	{
		public Talent_HealthInsurance()
		{
			this.sNameLibraryHandle = "Talent_HealthInsurance_Name";
			this.sFlavorLibraryHandle = "Talent_HealthInsurance_Flavor";
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_healthinsurance");
			this.enSpellType = SpellCodex.SpellTypes._Talent_General_HealthInsurance;
			this.bEquippable = false;
			this.bImplemented = true;
			this.abyTierSpans = new byte[]
			{
				3
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_HealthInsurance_HealthOrbValueIncreaseInPCT;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_HP");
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
			// Levels 1 and 2 show level times step against the next level's total, so a step of 10
			// at level 1 gives 10 % > 20 %. Level 3 or more shows only the current total.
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
