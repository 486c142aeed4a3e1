/*
 * Checks whether the caster has enough mana for the flamethrower, then starts a charge whose top
 * power level rises with skill level. ComparePrerequisites works out the cost from a throwaway
 * charge, so the check uses the same cost a real charge would have. SuccessfulActivation replaces
 * the caster's current spell charge and enters it. AnimationActivationCallback does nothing on a
 * network client. Otherwise it spawns a _Spells_FireballInstance in front of the caster and sets
 * its direction, collision layers, damage and rendering.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    public class _Spells_FlamethrowerActivation : ISpellActivation
    {
        #region Prerequisites, and SuccessfulActivation
		
		public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
		{
			// This zero-level charge is used only to read its cost list. AdjustBaseCosts runs
			// before liSPCosts[0] is read, so any per-player adjustment is included.
			SpellCharge xDummyCharge = new FlamethrowerSpellCharge(0, 0, 0f);
			xDummyCharge.AdjustBaseCosts(xView);
            // The product is truncated, e.g. a cost of 10 with a modifier of 0.85 gives 8.5,
            // stored as 8. The result is also kept in iSPCost.
            iSPCost = (int)(xDummyCharge.liSPCosts[0] * xDummyCharge.GetCostMod(xView));

            if (xView.xEntity.xBaseStats.iEP < iSPCost)
			{
				return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
			}
			
			return ISpellActivation.PrereqConditionsMet.Eligible;
		}
		
		public override void SuccessfulActivation()
		{
			byte byMinPowerLevel = 1;
			
			int iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Flamethrower);
			byte byMaxPowerLevel = 2;
			
			// The thresholds are checked from the highest down. Skill 0–4 caps the power at 2, 5–9
			// at 3, 10–14 at 4, and 15 or more at 5. The minimum stays 1.
			if (iSkillLevel >= 15)
			{
				byMaxPowerLevel = 5;
			}
			else if (iSkillLevel >= 10)
			{
				byMaxPowerLevel = 4;
			}
			else if (iSkillLevel >= 5)
			{
				byMaxPowerLevel = 3;
			}
			
			float fModifiedRegen = 1f;
			
			Program.GetTheGame();
			
			xOwnerView.xEntity.xCurrentSpellCharge = new FlamethrowerSpellCharge(byMinPowerLevel, byMaxPowerLevel, fModifiedRegen);
			
			xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
		}
		
        #endregion
		
		 #region AnimationActivationCallbacks
		
		public override void AnimationActivationCallback(String leString)
        {
			// Clients return before anything is spawned or any sound plays.
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
			{
				return;
			}
			
			float fFireballVelocity = 4f; //the only use for whichever float we are passing in if its a fireball
			
			// This offset is used for direction 0 and for any value other than 1, 2 or 3.
			Vector2 v2StartingOffset = new Vector2(0, -8);
			
			if (xOwnerView.xEntity.byAnimationDirection == 1) //Right
			{
				v2StartingOffset = new Vector2(6, 3);
			}
			else if (xOwnerView.xEntity.byAnimationDirection == 2) //Down
			{
				v2StartingOffset = new Vector2(0, 4);
			}
			else if (xOwnerView.xEntity.byAnimationDirection == 3) //Left
			{
				v2StartingOffset = new Vector2(-6, 3);
			}
			
			_Spells_FireballInstance xIncantation = (_Spells_FireballInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(
					SpellCodex.SpellTypes._Magic_Fire_Fireball,
					xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2StartingOffset, true,
	                fFireballVelocity);
			
			Program.GetTheGame().xSoundSystem.PlayCue("Fireball", xIncantation);
				
			xIncantation.xSpellOwner = xOwnerView.xEntity;
			xIncantation.fVelocity = fFireballVelocity;
			xIncantation.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);

			// Collider 0 of both phases takes the caster's movement layers.
			xIncantation.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xIncantation.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers =
							xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;

			xIncantation.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
			xIncantation.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			
			// Players become targets only when the session has PvP enabled.
			if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
			{
				xIncantation.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
			}
			
			xIncantation.xAttackPhaseEnemy.xStats.fKnockBack = 12f;
			
			// Damage rises one-for-one with magic attack, e.g. iMATK 35 gives 115 base damage.
			xIncantation.xAttackPhaseEnemy.xStats.iBaseDamage = 80 + xOwnerView.xEntity.xBaseStats.iMATK;
			xIncantation.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xIncantation.v2Direction;
			xIncantation.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Fire;
			xIncantation.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
			
			xIncantation.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
			
			// The projectile takes the caster's virtual height and asks to be re-sorted, so it is
			// drawn at the caster's depth.
			xIncantation.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
			xIncantation.xRenderComponent.bReSortHeight = true;
			xIncantation.xRenderComponent.SwitchAnimation(
                xOwnerView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
        }

        #endregion
    }
}
