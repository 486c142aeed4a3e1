/*
 * Describes the Taunt support spell for the skill menu. The constructor loads the localized texts
 * and icon, sets the spell type, tags and a single tier span of 3, and fills a detailed
 * description from SpellVariable values. The overrides supply the upgrade cost, the per-level
 * preview text and a new activation object on each call.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
	public class Support_Taunt : SpellDescription
	{
		public Support_Taunt()
		{
			this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "TauntName");
			this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "TauntFlavor");
			this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_utility_taunt");
			this.enSpellType = SpellCodex.SpellTypes._Magic_Support_Taunt;
			this.abyTierSpans = new byte[]
			{
				3
			};
			this.sNameLibraryHandle = "TauntName";
			this.sFlavorLibraryHandle = "TauntFlavor";
			this.lenDescriptionTags.Add(SpellDescription.DescriptionTag.Utility);
			this.lenDescriptionTags.Add(SpellDescription.DescriptionTag.Control);
			// Each placeholder in the library template is replaced by a SpellVariable value.
			// [DURATION] and [MAX] add one per-level step to the base, so they quote level-1
			// figures: a base of 5 s and a step of 1 s gives 6, while [LVLDURATION] gives 1.
			this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "TauntBasic").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_Taunt_EPCost).ToString()).Replace("[PLAYERBONUS]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_DamageIncreaseOnEnemyInPCT).ToString()).Replace("[ENEMYBONUS]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_DamageIncreaseOnPlayerInPCT).ToString()).Replace("[DURATION]", (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_BaseDurationInSeconds) + SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_PerLevelDurationInSeconds)).ToString()).Replace("[LVLDURATION]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_PerLevelDurationInSeconds).ToString()).Replace("[MAX]", (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_BaseMaxTargets) + SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_PerLevelMaxTargets)).ToString()).Replace("[LVLMAX]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_PerLevelMaxTargets).ToString());
			this.bEquippable = true;
			this.sPictureName = "taunt";
			this.bImplemented = true;
		}

		public override int GetCostToLevel(int iCurrentLevel)
		{
			// The cost grows by one per level, so moving up from level 0 costs 1 and from level 2
			// costs 3.
			return iCurrentLevel + 1;
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			// Level 0 reuses the shared first-level text. Higher levels list a cost line, then the
			// duration and max-target gains per level, wrapped in the brace tags as written.
			if (iLevel == 0)
			{
				return SpellDescription.sStandardFirst;
			}
			return string.Concat(new object[]
			{
				"{c=location}",
				Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver"),
				"{/} \n\n{c=green}",
				Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDuration"),
				" +",
				SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_PerLevelDurationInSeconds),
				"s{/}\n{c=green}",
				Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseMaxTargets"),
				" +",
				SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_PerLevelMaxTargets),
				"{/}"
			});
		}

		public override ISpellActivation GetActivation()
		{
			return new _Spells_TauntActivation();
		}
	}
}
