/*
 * Describes the five-level Lady Luck talent, previewed as an effect chance that rises by a fixed
 * percentage step each level. The constructor sets the texts from the library handles, the icon,
 * spell type and single tier span. GetSkillupPreview needs only the level and one SpellVariable
 * value.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_LadyLuck : SpellDescription
	{
		public Talent_LadyLuck()
		{
			this.sNameLibraryHandle = "Talent_LadyLuck_Name";
			this.sFlavorLibraryHandle = "Talent_LadyLuck_Flavor";
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_ladyluck");
			this.enSpellType = SpellCodex.SpellTypes._Talent_General_LadyLuck;
			this.bEquippable = false;
			this.bImplemented = true;
			this.abyTierSpans = new byte[]
			{
				5
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_LadyLuck_ChanceToDodgeInPCT;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_EffectChance");
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  0 % > ",
					SpellVariable.Get(handle),
					" %"
				});
			}
			// Below level 5, the text pairs the current total with the next, so a step of 2 at
			// level 4 gives 8 % > 10 %. From level 5 on, only the current total remains.
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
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
				"\n  ",
				SpellVariable.Get(handle) * iLevel,
				" %"
			});
		}
	}
}
