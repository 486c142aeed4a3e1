/*
 * Describes the three-level Brutality talent, whose preview starts from the player's own crit
 * damage modifier rather than from the talent level. The constructor sets the localized texts,
 * icon and single tier span. GetSkillupPreview reads live player stats each time it runs, so
 * xPlayer and its entity must be non-null.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_Brutality : SpellDescription
	{
		public Talent_Brutality()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Brutality_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Brutality_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_brutality");
			this.enSpellType = SpellCodex.SpellTypes._Talent_Brutality;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_Brutality_Name";
			this.sFlavorLibraryHandle = "Talent_Brutality_Flavor";
			this.abyTierSpans = new byte[]
			{
				3
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_Brutality_CritDamageIncreasePercentPL;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_Crit");
			string libraryText2 = CAS.GetLibraryText("Menus", "InGameMenu_Stats_DMG");
			// The modifier is shown added to 100, so a modifier of 50 displays as 150 %. The
			// next-level figure adds one per-level step to that value.
			int num = xPlayer.xEntity.xBaseStats.iCritDamageModifier + 100;
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					libraryText2,
					"\n  ",
					num,
					" % > ",
					num + SpellVariable.Get(handle),
					" %"
				});
			}
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					libraryText2,
					"\n  ",
					num,
					" % > ",
					num + SpellVariable.Get(handle),
					" %"
				});
			}
			return string.Concat(new object[]
			{
				libraryText,
				libraryText2,
				"\n  ",
				num,
				" %"
			});
		}
	}
}
