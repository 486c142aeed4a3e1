/*
 * Activation for the speed buff spell. ComparePrerequisites prices the spell from a throwaway
 * BuffSPDSpellCharge and compares the player's EP against that cost. SuccessfulActivation gives
 * the owner's entity a new level 1, single-charge, power 1 charge and enters it.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
	public class _Spells_BuffSPDActivation : ISpellActivation
	{
		#region ISpellActivation Members

		public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
		{
			SpellCharge xTemp = new BuffSPDSpellCharge(0, 0, 0);
			xTemp.AdjustBaseCosts(xView);
			// The cost is the first base cost times the player's cost modifier, truncated to an
			// int.
			iSPCost = (int)(xTemp.liSPCosts[0] * xTemp.GetCostMod(xView));

			if (xView.xEntity.xBaseStats.iEP < iSPCost)
				return PrereqConditionsMet.NotEnoughMana;
			else
				return PrereqConditionsMet.Eligible;
		}

		public override void SuccessfulActivation()
		{
			byte byLevel = 1;
			int i = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_BuffSPD);

			byte byCharges = 1;
			float fPower = 1;
			Program.GetTheGame();

			xOwnerView.xEntity.xCurrentSpellCharge = new BuffSPDSpellCharge(byLevel, byCharges, fPower);
			xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
		}

		public override void AnimationActivationCallback(string leString)
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
			}
		}

		#endregion
	}
}
