/*
 * Fires a bow arrow in two steps. SuccessfulActivation starts the owner's directional shooting
 * animation, scaled by cast speed. AnimationActivationCallback runs when a bound animation frame
 * is reached, and it does the actual firing. It consumes minigame arrows, turns the stored bow
 * charge into a charge level and spawns the arrow instance. It then sets the arrow's colliders,
 * damage, knockback, cooldown and trail. Its state is read from the owner entity: iBowCharge,
 * byAnimationDirection, BowLevel and the dsfArbitraryTemporaryValues dictionary, whose
 * "ArcheryCharges" entry is consumed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Bagmen;
using Watchers;
using static SoG.Animation;
using static SoG.SpellCodex;

namespace SoG
{
	public class _Spells_ArrowActivation : ISpellActivation
	{
		#region Constructors (1) 

		/// <summary>
		/// Default Ctor
		/// </summary>
		public _Spells_ArrowActivation()
		{
			// The activation is set to cost nothing.
			this.iSPCost = 0;
		}

		#endregion Constructors 

		#region Methods (2) 

		// Public Methods (2) 
		            
		public override void SuccessfulActivation()
		{
			// Cast speed is a percentage, so an iCastSPD of 150 plays the animation at scale 1.5.
			float fAnimationScale = xOwnerView.xEntity.xBaseStats.iCastSPD / 100f;

			// The animation handle is 500 plus the facing direction, so directions 0 to 3 select
			// handles 500 to 503; a shot already playing is restarted.
			this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation( (ushort)(500 + this.xOwnerView.xEntity.byAnimationDirection), CancelOptions.RestartIfPlaying, fAnimationScale);

			base.SuccessfulActivation();

		}
		            

		/// <summary>
		/// Used to execute the bound method out of the entity's animation.
		/// </summary>
		/// <param name="leString">the string which was bound to the frame causing the activation call.</param>
		public override void AnimationActivationCallback(string leString)
		{
			// Clients stop here, so the arrow is spawned and configured only on the non-client
			// side.
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
				return;

			if( Program.GetTheGame().xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindFields_South)
			{
				// This assumes bagman 0 in this zone is an ArcherGameBagman. While its game is
				// active, a shot with zero arrows left fires nothing; otherwise one arrow is
				// taken.
				if ( (Program.GetTheGame().xEntityMaster.dbyxBagmen[0] as ArcherGameBagman).bGameActive )
				{
					if ( (Program.GetTheGame().xEntityMaster.dbyxBagmen[0] as ArcherGameBagman).iArrowsLeft == 0)
						return;
					else 
						(Program.GetTheGame().xEntityMaster.dbyxBagmen[0] as ArcherGameBagman).RemoveArrow();
				}
			} 

			// If the owner has a rogue-like archery challenge bagman, one arrow is taken from it
			// before firing.
			RogueLikeArcheryChallenge bag = Program.game._EntityMaster_GetBagmanOfIDAndType<RogueLikeArcheryChallenge>(this.xOwnerView.xEntity.byPlayerNumberOnServer);
			if ( bag != null ) {
				bag.RemoveArrow();
			}

			// Integer division gives the charge level; for example, a charge of 45 with a stretch
			// time of 20 gives 2, which is then capped at BowMaxCharge.
			int iCharge = xOwnerView.xEntity.iBowCharge / xOwnerView.xEntity.BowStretchTime;
			if (iCharge > xOwnerView.xEntity.BowMaxCharge) iCharge = xOwnerView.xEntity.BowMaxCharge;

			float fVelocity = 16;
			// The spawn offset follows the facing: 0 gives (0,-4), 1 gives (6,0), 2 gives (0,4)
			// and 3 gives (-6,0); any other value keeps (0,-4).
			Vector2 v2StartPos = new Vector2(0, -4);
			if (xOwnerView.xEntity.byAnimationDirection == 1)
			{
				v2StartPos = new Vector2(6, 0);
			}
			else if (xOwnerView.xEntity.byAnimationDirection == 2)
			{
				v2StartPos = new Vector2(0, 4);
			}
			else if (xOwnerView.xEntity.byAnimationDirection == 3)
			{
				v2StartPos = new Vector2(-6, 0);
			}

			// Shots by the local player add to the run's fired-arrow count, which stops rising at
			// 40000.
			if (this.xOwnerView == CAS.LocalPlayer && Program.game.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.iArrowsFiredTemp < 40000) {
				Program.game.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.iArrowsFiredTemp++;
			}

			// The badge flag empowers the next basic attack, and its orbit watcher is added only
			// when none is already associated.
			if (xOwnerView.xEquipment.HasBadge(PinCodex.PinType.FiringArrowIncreasesNextBasicAttackDamage) && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
				xOwnerView.xEntity.dsfArbitraryTemporaryValues["ArrowFireBasicAttackEmpower"] = 1;
				if (BadgeOrbitParticleEffectWatcher.GetAssociated(xOwnerView, PinCodex.PinType.FiringArrowIncreasesNextBasicAttackDamage) == null) {
					Program.game._EntityMaster_AddWatcher(new BadgeOrbitParticleEffectWatcher(xOwnerView, PinCodex.PinType.FiringArrowIncreasesNextBasicAttackDamage), true);
				}
			}

			// The cast relies on Archer_Spell spawning a _Spells_ArrowInstance.
			_Spells_ArrowInstance lxArrow = (_Spells_ArrowInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellTypes.Archer_Spell, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2StartPos, true, fVelocity, xOwnerView.xEntity.byAnimationDirection, iCharge);
			lxArrow.xSpellOwner = xOwnerView.xEntity;

			lxArrow.fVelocity = fVelocity;
			lxArrow.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);

			((SphereCollider)lxArrow.xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius = 9;
			// The chained assignment gives the enemy collider and both environment colliders the
			// owner's movement layer bits, so the environment phase needs at least two colliders.
			lxArrow.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].ibitLayers = xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
			// Enemies can always be hit; players can be hit only when PvP is enabled.
			lxArrow.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
			if (Program.GetTheGame().xGameSessionData.bPvPEnabled) lxArrow.xAttackPhaseEnemy.lenLayers.Add( Collider.ColliderLayers.Players );

			lxArrow.xAttackPhaseEnemy.xStats.fKnockBack = 10;
			lxArrow.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = lxArrow.v2Direction;
			lxArrow.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
			lxArrow.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Bow;
			lxArrow.xAttackPhaseEnemy.xStats.sAttackHandle = "Arrow";
			// Bow levels outside 1 to 6 keep whatever base damage the instance already had.
			switch(xOwnerView.xEntity.BowLevel)
			{
				case 1:
					lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 80;
					break;
				case 2:
					lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 200;
					break;
				case 3:
					lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 280;
					break;
				case 4:
					lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 400;
					break;
				case 5:
					lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 600;
					break;
				case 6:
					lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 750;
					break;
			}
			// In rogue-like mode damage is halved with integer division; for example, level 3 goes
			// from 280 to 140.
			if (CAS.GameMode == StateMaster.GameModes.RogueLike)
				lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage /= 2;
			lxArrow.xAttackPhaseEnemy.xStats.fDamageModifier *= 1.0f;

			float fIonizeBonus = 0f;
			// Charge 1 sets the bonus to 0.75 with knockback 20, and charge 2 or more overwrites
			// both with 0.85 and 25. The bonus is added to the damage modifier further down.
			if (iCharge >= 1)
			{
				fIonizeBonus = 0.75f;
				lxArrow.xAttackPhaseEnemy.xStats.fKnockBack = 20;
			}
			if (iCharge >= 2)
			{
				fIonizeBonus = 0.85f;
				lxArrow.xAttackPhaseEnemy.xStats.fKnockBack = 25;
			}
			// The 15% increase is applied after the rogue-like halving and truncated, so 140
			// becomes 161.
			if (xOwnerView.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.Equipment_Bow_B))
				lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(lxArrow.xAttackPhaseEnemy.xStats.iBaseDamage * 1.15f);

			lxArrow.iCharge = iCharge;
			lxArrow.xAttackPhaseEnemy.xStats.fDamageModifier += fIonizeBonus;

			// Cooldown is the base divided by (1 + QuickShot level × percentage); for example, a
			// base of 60 with level 2 at 0.1 gives 60 / 1.2 = 50.
			this.xOwnerView.xEntity.iBowCooldown = (int)(SpellVariable.Get( SpellVariable.Handle.Equipment_Bow_BaseCooldown) / ( 1 + ( xOwnerView.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_General_QuickShot) * SpellVariable.Get( SpellVariable.Handle.Talent_QuickShot_FiringSpeedIncreaseInPCT ) ) ) );

			// Environment colliders
			lxArrow.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
			lxArrow.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

			lxArrow.xAttackPhaseEnvironment.xStats.sAttackHandle = "Arrow";

			// Stored archery charges are spent by this shot. The value is truncated to an int for
			// the burst watcher, and the key is removed so the next shot does not repeat the
			// burst.
			if (xOwnerView.xEntity.dsfArbitraryTemporaryValues.ContainsKey("ArcheryCharges")) {
				int archeryCharges = (int)xOwnerView.xEntity.dsfArbitraryTemporaryValues["ArcheryCharges"];

				if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
					Program.game._EntityMaster_AddWatcher(new ArrowMachineGunWatcher(this.xOwnerView, archeryCharges, this.xOwnerView.xEntity.xTransform.v2Pos, 6), true);
				}

				BadgeOrbitParticleEffectWatcher.Detonate(xOwnerView, PinCodex.PinType.DeactivateToRetainCharges);
				xOwnerView.xEntity.dsfArbitraryTemporaryValues.Remove("ArcheryCharges");
			}

			// Transform it accordingly to direction
			if (xOwnerView.xEntity.byAnimationDirection == 0) {
				// Environment collider 1 is shifted 6 units opposite the firing direction; for
				// example, direction 1 moves it by (-6,0).
				lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos = lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos + new Vector2(0, 6);
			}
			else if (xOwnerView.xEntity.byAnimationDirection == 1) {
				lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos = lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos + new Vector2(-6, 0);
			}
			else if (xOwnerView.xEntity.byAnimationDirection == 2) {
				lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos = lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos + new Vector2(0, -6);
			}
			else if (xOwnerView.xEntity.byAnimationDirection == 3) {
				lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos = lxArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos + new Vector2(6, 0);
			}

			// The arrow takes the shooter's virtual height, and its animation index is the facing
			// direction.
			lxArrow.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
			lxArrow.xRenderComponent.SwitchAnimation(xOwnerView.xEntity.byAnimationDirection, CancelOptions.IgnoreIfPlaying);
			// The trail effect is kept on the arrow and gets the charge level as well as the
			// direction.
			lxArrow.xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new Effect_ArrowTrail(lxArrow, this.xOwnerView.xEntity.byAnimationDirection, iCharge) );
		}

		#endregion Methods 
	}
}
