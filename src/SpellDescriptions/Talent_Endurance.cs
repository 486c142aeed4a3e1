/*
 * Describes the five-level Endurance talent, previewed as a flat Max EP increase. The constructor
 * sets the localized texts, icon and single tier span. GetSkillupPreview reads the player's
 * current Max EP from base stats and shows it against that value plus one per-level step, so it
 * needs a non-null xPlayer with an entity.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_Endurance : SpellDescription
	{
		public Talent_Endurance()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Endurance_Name");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_Endurance_Flavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_endurance");
			this.enSpellType = SpellCodex.SpellTypes._Talent_Endurance;
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
			this.bEquippable = false;
			this.bImplemented = true;
			this.sNameLibraryHandle = "Talent_Endurance_Name";
			this.sFlavorLibraryHandle = "Talent_Endurance_Flavor";
			this.abyTierSpans = new byte[]
			{
				5
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_Endurance_MaxEPIncreasePL;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_MaxEP");
			CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
			int statByEnum = xPlayer.xEntity.xBaseStats.GetStatByEnum(EquipmentInfo.StatEnum.MaxEP);
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  ",
					statByEnum,
					" > ",
					statByEnum + SpellVariable.Get(handle)
				});
			}
			// Below the tier span of 5, the preview shows the current value against the current
			// value plus one step: 100 > 110 with a step of 10. At level 5 or higher, only the
			// current value is shown.
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  ",
					statByEnum,
					" > ",
					statByEnum + SpellVariable.Get(handle)
				});
			}
			return string.Concat(new object[]
			{
				libraryText,
				"\n  ",
				statByEnum
			});
		}
	}
}
