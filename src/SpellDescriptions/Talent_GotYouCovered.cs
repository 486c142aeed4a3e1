/*
 * Describes the five-level Got You Covered talent, previewed as extra duration that grows by one
 * SpellVariable step per level. The constructor sets the texts from the library handles, the icon,
 * spell type and tier span, but no detailed description. GetSkillupPreview builds a
 * current-to-next line with no unit suffix.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_GotYouCovered : SpellDescription
	{
		public Talent_GotYouCovered()
		{
			this.sNameLibraryHandle = "Talent_GotYouCovered_Name";
			this.sFlavorLibraryHandle = "Talent_GotYouCovered_Flavor";
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_gotyoucovered");
			this.enSpellType = SpellCodex.SpellTypes._Talent_General_GotYouCovered;
			this.bEquippable = false;
			this.bImplemented = true;
			this.abyTierSpans = new byte[]
			{
				5
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_GotYouCovered_ExtraTimeInSeconds;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_DurationBonus");
			xPlayer.xEntity.xBaseStats.GetStatByEnum(EquipmentInfo.StatEnum.MaxEP);
			if (iLevel == 0)
			{
				return libraryText + "\n  0 > " + SpellVariable.Get(handle);
			}
			// For levels 1 to 4, the current total is level times step and the next adds one more
			// step, so a step of 2 at level 3 gives 6 > 8.
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  ",
					SpellVariable.Get(handle) * iLevel,
					" > ",
					SpellVariable.Get(handle) * (iLevel + 1)
				});
			}
			return libraryText + "\n  " + SpellVariable.Get(handle) * iLevel;
		}
	}
}
