using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
	/// <summary>
	/// Base class for functions designed to activate spells.
	/// Classes that derive from this class can be assigned
	/// to a SpellCastMelee skill button (on player ster). When 
	/// cast, the TryActivate will verify if all prerequisities are met.
	/// When everything is fine (mana cost, required wand being worn, etc...)
	/// the spell can be cast. 
	/// 
	/// Overriding can allow for flexibility in how to check for prerequisites, 
	/// how to activate the spell, how many times its activated (once per cast? Continuously while button is being held?)
	/// </summary>
	public class ISpellActivation
	{
		public enum PrereqConditionsMet
		{
			NotEligible_NeedTwoHand,
			NotEligible_NeedOneHand,
			NotEligible_NeedBow,
			NotEnoughMana,
			Eligible,
			InvalidState,
			OnCooldown,
			NotEligible_NeedTwoHands = NotEligible_NeedTwoHand
		}

		#region Boost System

		public const int iStandardLevel3Charge = 5;
		public const int iStandardLevel4Charge = 10;
		public const int iStandardLevel5Charge = 15;

		#endregion

		#region Propreties

		public int iSPCost;

		public int iCastingTime;

		public int iCancelTier = 10;

		public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;

		public PlayerView xOwnerView;

		#endregion

		#region Virtual Functions

		public virtual PrereqConditionsMet ComparePrerequisites(PlayerView xView)
		{
            // By default every cast reports not enough mana, so a derived class must override this
            // before its spell can ever be cast.
            return PrereqConditionsMet.NotEnoughMana;
		}

		public virtual PrereqConditionsMet TryActivate()
		{
			return ComparePrerequisites(xOwnerView);
		}

		public virtual void SuccessfulActivation()
		{
			// Deducts the full cost once per successful activation.
			xOwnerView.xEntity.xBaseStats.RemoveEP(iSPCost);
		}

        public void SuccessfulActivation(int iBoostState)
        {
            // The energy cost is always paid before any boost, and it is paid even when no spell
            // charge is active.
            SuccessfulActivation();

            // Without an active spell charge there is nothing to boost, so the state and badge are
            // ignored.
            if (xOwnerView.xEntity.xCurrentSpellCharge != null)
            {
                // Only states above 1 count as a boost; 0 or 1 falls through to the badge check,
                // so an explicit boost always wins over the badge.
                if (iBoostState > 1)
                {
                    xOwnerView.xEntity.xCurrentSpellCharge.ActivateBoost(iBoostState);
                }
                else
                {
                    if (xOwnerView.xEquipment.HasBadge(PinCodex.PinType.SpellsInstaChargeSilverButCantGetToGold))
                    {
                        // The badge sets the charge straight to the current charge's maximum level
                        // rather than to a fixed tier.
                        xOwnerView.xEntity.xCurrentSpellCharge.ActivateBoost(xOwnerView.xEntity.xCurrentSpellCharge.iMaxChargeLevel);
                    }
                }
            }
        }

        public virtual void AnimationActivationCallback(string leString)
        {

        }

        #endregion

        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;
	};
}
