/*
 * Describes the five-level Metabolism talent, previewed as energy regeneration. The constructor
 * sets the texts from the library handles, the icon, spell type and tier span. GetSkillupPreview
 * reads the player's EPRegen stat each time it runs, so it needs a player with an entity and base
 * stats.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Talent_Metabolism : SpellDescription
	{
		public Talent_Metabolism()
		{
			this.sNameLibraryHandle = "Talent_Metabolism_Name";
			this.sFlavorLibraryHandle = "Talent_Metabolism_Flavor";
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_metabolism");
			this.enSpellType = SpellCodex.SpellTypes._Talent_General_Metabolism;
			this.bEquippable = false;
			this.bImplemented = true;
			this.abyTierSpans = new byte[]
			{
				5
			};
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			SpellVariable.Handle handle = SpellVariable.Handle.Talent_Metabolism_EPRegenIncrease;
			string libraryText = CAS.GetLibraryText("Menus", "InGameMenu_Stats_EnergyRegen");
			// The stat is shown added to 100. Both lower cases show that value against it plus one
			// step, so a stat of 20 and a step of 10 give 120 > 130. At level 5 or more, only 120
			// is shown.
			int num = 100 + xPlayer.xEntity.xBaseStats.GetStatByEnum(EquipmentInfo.StatEnum.EPRegen);
			if (iLevel == 0)
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  ",
					num,
					" > ",
					num + SpellVariable.Get(handle)
				});
			}
			if (iLevel < this.abyTierSpans[0])
			{
				return string.Concat(new object[]
				{
					libraryText,
					"\n  ",
					num,
					" > ",
					num + SpellVariable.Get(handle)
				});
			}
			return libraryText + "\n  " + num;
		}
	}
}
