/*
 * Gates and starts the chain lightning charge: ComparePrerequisites prices the spell from a
 * temporary charge and refuses it when EP is short, and SuccessfulActivation then creates the real
 * charge with a cap set by skill level and enters it.
 */
namespace SoG
{
	// Lightning
	public class _Spells_ChainLightningActivation : ISpellActivation
	{
		public _Spells_ChainLightningActivation()
		{
		}

		public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
		{
			SpellCharge spellCharge = new ChainLightningSpellCharge(0, 0, 0f);
			spellCharge.AdjustBaseCosts(xView);
			// The cost is the first base cost times GetCostMod, truncated and stored in iSPCost,
			// so a cost of 10 with a modifier of 0.85 becomes 8.
			this.iSPCost = (int)(spellCharge.liSPCosts[0] * spellCharge.GetCostMod(xView));
			if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
			{
				return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
			}
			return ISpellActivation.PrereqConditionsMet.Eligible;
		}

		public override void SuccessfulActivation()
		{
			byte byStartLevel = 1;
			int skillLevel = this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_ChainLightning);
			byte byMaxChargeLevel = 2;
			// Skill level sets the charge cap: below 5 gives 2, 5 to 9 gives 3, 10 to 14 gives 4,
			// and 15 or more gives 5.
			if (skillLevel >= 15)
			{
				byMaxChargeLevel = 5;
			}
			else if (skillLevel >= 10)
			{
				byMaxChargeLevel = 4;
			}
			else if (skillLevel >= 5)
			{
				byMaxChargeLevel = 3;
			}
			float fChargeSpeedModifier = 1f;
			Program.GetTheGame();
			this.xOwnerView.xEntity.xCurrentSpellCharge = new ChainLightningSpellCharge(byStartLevel, byMaxChargeLevel, fChargeSpeedModifier);
			this.xOwnerView.xEntity.xCurrentSpellCharge.Enter(this.xOwnerView);
		}

		public override void AnimationActivationCallback(string leString)
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
			{
			}
		}
	}
}
