/*
 * Checks whether a player can afford the barrier support spell and, on successful activation, puts
 * a new BarrierSpellCharge on the player's entity. ComparePrerequisites builds a temporary charge
 * only to work out the cost, which it stores in iSPCost. SuccessfulActivation then creates the
 * real charge and calls Enter on it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SoG
{
	public class _Spells_BarrierActivation : ISpellActivation
	{
		public _Spells_BarrierActivation()
		{
			
		}

		public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
		{
			// This zero-argument charge exists only to read the adjusted cost. AdjustBaseCosts
			// must run before liSPCosts is read, and GetCostMod scales the result, which is then
			// truncated to an int (a base of 20 with a mod of 0.75 gives 15).
			SpellCharge xCharge = new BarrierSpellCharge(0, 0, 0);
			xCharge.AdjustBaseCosts(xView);
			this.iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));
			// The cost is checked against iEP, and having exactly the cost is enough.
			if (xView.xEntity.xBaseStats.iEP < iSPCost)
			{
				return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
			}
			return ISpellActivation.PrereqConditionsMet.Eligible;
		}

		public override void SuccessfulActivation()
		{
			byte byPowerLevel = 1;
			byte byBonusSmallMana = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Barrier);

			byte byMovementAnimation = 1;
			float fChargeAmount = 1;
			Game1 program = Program.GetTheGame();

			// Power level, movement animation and charge amount are all fixed at 1, whatever the
			// skill level is.
			xOwnerView.xEntity.xCurrentSpellCharge = new BarrierSpellCharge(byPowerLevel, byMovementAnimation, fChargeAmount);
			xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
		}
		public override void AnimationActivationCallback(string leString)
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
			{
				return;
			}
		}
	}
}
