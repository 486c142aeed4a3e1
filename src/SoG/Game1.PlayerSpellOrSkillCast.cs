/*
 * Reacts to a player's spell or skill cast in two passes. _Player_SpellOrSkillCast applies side
 * effects from equipment and badges: a temporary HP drain, an extra arrow, flags that boost the
 * next basic attack, and an attack and cast speed buff. _Player_AdjustAttackStatsOfSpellOrSkill
 * rewrites the new spell's AttackStats for badges that scale damage or crit. Both keep per-player
 * state between casts in string-keyed dictionaries on the entity (dsfArbitraryTemporaryValues,
 * dsiArbitraryCooldowns). The network role decides who acts: clients skip most spawning, and the
 * host messages remote players. BadgeOrbitParticleEffectWatcher instances are added and detonated
 * to show badge progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using static SoG.Utility;
using SpellAssets;
using System.Collections.Concurrent;
using Lidgren.Network;
using Watchers;

namespace SoG
{
    /// <summary>
    /// The game singleton class which encapsulates most aspects of the game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Used below to load a spell's assets before an instance of it is spawned.
        /// </summary>
        public SpellAssetLibrary xSpellAssetLibrary;

        /// <summary>
		/// This is called whenever the local player casts a spell or triggers a skill (Called from SpellAssetLibrary.InstantiateSpell)
		/// </summary>
		/// <param name="xView">The player view that is casting the spell</param>
		/// <param name="iCharge">How many times the player has charged this spell. Usually in proportion to the amount of EP used. -1 is passed via network to mean maximum charge.</param>
		/// <param name="enType">The spell type</param>
		public void _Player_SpellOrSkillCast( PlayerView xView, int iCharge, SpellCodex.SpellTypes enType )
		{
            
            // Casts of these types skip the Bloodlust and arrow-badge branches below. The list is
            // rebuilt on every call.
            List<SpellCodex.SpellTypes> lenExcludedFromPassivesTriggeringAgain = new List<SpellCodex.SpellTypes>() { SpellCodex.SpellTypes._Talent_Sharpshooter_HeadShot, SpellCodex.SpellTypes._Artefact_Discharge, SpellCodex.SpellTypes._Artefact_SpellArcherFrost, SpellCodex.SpellTypes._Frost_Skill_FrostFlea };

			// Everything in this block runs for any network role except Client, so a client never
			// applies these effects itself.
			if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
			{
                //Bloodlust Shoes
                if ( xView.xEquipment.lenActiveEquipmentEffects.Contains( EquipmentInfo.SpecialEffect.Bloodlust_OnHit_TemporaryHPDrain ) && !lenExcludedFromPassivesTriggeringAgain.Contains( enType ) )
                {
				    //Make the local player's character drain HP.
                    if ( !xView.xEntity.dsiArbitraryCooldowns.ContainsKey( "BloodlustShoes" ) && xView == CAS.LocalPlayer )
                        _Player_CreateBloodLustStartEffect();

				    // Converts seconds to frames by multiplying by 60, so 5 seconds becomes 300.
				    // Each cast overwrites the timer rather than adding to it. The key check just
				    // above must come before this write; otherwise the start effect could never
				    // show.
				    xView.xEntity.dsiArbitraryCooldowns[ "BloodlustShoes" ] = new CInt( (int)( SpellVariable.Get( SpellVariable.Handle.Equipment_BloodthirstShoes_HPDrainDurationInSeconds ) * 60f ) );

				    //Send to client if we are host
				    if ( xView != xLocalPlayer )
				    {
				        // Only the server sends this message. It goes to the remote player whose
				        // view cast the spell.
				        if ( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server )
				        {
				            OutMessage xMessage = _Network_CreateMessage( NetworkMessageType.TYPE_RequestPlayerEffect_ToClient, false );
				            // Writes the one-byte payload the message carries.
				            xMessage.Write( (byte)19 );
				            _Network_SendMessage( xMessage, xView, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered );
				        }
				    }
				}

				//Badge_ShootArrowWhenCastingSpell
				if ( xView.xEquipment.HasBadge( PinCodex.PinType.SpellsAndSkillsShootArrows ) && !lenExcludedFromPassivesTriggeringAgain.Contains( enType ) )
				{
				    // henOverrideLoading is reached through the type name, so it is static, and
				    // the entry stays after this call.
				    SpellAssetLibrary.henOverrideLoading.Add( SpellCodex.SpellTypes._Magic_Ice_IceNova );
				    xSpellAssetLibrary.LoadAssets( SpellCodex.SpellTypes._Magic_Ice_IceNova );

				    // Direction 0 keeps the offset (0,-4). Direction 1 gives (6,0), 2 gives (0,4)
				    // and 3 gives (-6,0).
				    Vector2 v2Offset = new Vector2( 0f, -4f ); //Always start from a little bit above the player's location.
				    float fSpeed = 16f;
				    if ( xView.xEntity.byAnimationDirection == 1 )
				        v2Offset = new Vector2( 6f, 0f );
				    else if ( xView.xEntity.byAnimationDirection == 2 )
				        v2Offset = new Vector2( 0f, 4f );
				    else if ( xView.xEntity.byAnimationDirection == 3 )
				        v2Offset = new Vector2( -6f, 0f );

				    // The float array carries the speed, the direction and the charge. The cast
				    // assumes the spawned instance is an _Spells_ArrowInstance.
				    _Spells_ArrowInstance xInstance = (_Spells_ArrowInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance( SpellCodex.SpellTypes._Magic_Air_Arrow, xView.xEntity, xView.xEntity.xTransform.v2Pos + v2Offset, true, new float[] { fSpeed, xView.xEntity.byAnimationDirection, iCharge } );

				    // Owner, velocity and direction are set on the instance again after
				    // construction. Its knockback and hit handling below read v2Direction.
				    xInstance.xSpellOwner = xView.xEntity;
				    xInstance.fVelocity = fSpeed;
				    xInstance.v2Direction = Utility.AnimationDirectionToVector2( xView.xEntity.byAnimationDirection );

                    ( (SphereCollider)xInstance.xAttackPhaseEnemy.lxCurrentColliders[ 0 ] ).fRadius = 9f;

				    // A chained assignment copies the caster's movement collider layer bits onto
				    // the enemy collider and both environment colliders.
				    xInstance.xAttackPhaseEnemy.lxCurrentColliders[ 0 ].ibitLayers = xInstance.xAttackPhaseEnvironment.lxCurrentColliders[ 0 ].ibitLayers = xInstance.xAttackPhaseEnvironment.lxCurrentColliders[ 1 ].ibitLayers = xView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
				    // The arrow always targets enemies. It targets players only when the session
				    // has PvP enabled.
				    xInstance.xAttackPhaseEnemy.lenLayers.Add( Collider.ColliderLayers.Enemies );
				    if ( Program.GetTheGame().xGameSessionData.bPvPEnabled )
				        xInstance.xAttackPhaseEnemy.lenLayers.Add( Collider.ColliderLayers.Players );

				    xInstance.xAttackPhaseEnemy.xStats.fKnockBack = 10f;
				    // Knockback is pushed along the arrow's flight direction, not away from the
				    // caster.
				    xInstance.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xInstance.v2Direction;
				    xInstance.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
				    xInstance.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Bow;
				    xInstance.xAttackPhaseEnemy.xStats.sAttackHandle = "Arrow";
				
				    //Base stats
				    switch ( xView.xEntity.BowLevel )
				    {
				        // Bow levels 1 to 6 each set a base damage. Any other level leaves
				        // whatever value the spawn gave. For example, level 3 gives 280, which the
				        // unconditional halving below makes 140, and RogueLike halves it again to
				        // 70.
				        case 1:
				            xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = 80;	//Adjust for being a spell
				        break;
				        case 2:
				            xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = 200;	//Adjust for being a spell
				        break;
				        case 3:
				            xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = 280;	//Adjust for being a spell
				        break;
				        case 4:
				            xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = 400;	//Adjust for being a spell
				        break;
				        case 5:
				            xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = 600;	//Adjust for being a spell
				        break;
                case 6:
                    xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = 750;	//Adjust for being a spell
                    break;
				    }

				    if ( CAS.GameMode == StateMaster.GameModes.RogueLike )
				        xInstance.xAttackPhaseEnemy.xStats.iBaseDamage /= 2;

				    // Integer halving truncates, so an odd value such as 75 becomes 37.
				    xInstance.xAttackPhaseEnemy.xStats.iBaseDamage /= 2;

				    xInstance.xAttackPhaseEnemy.xStats.fDamageModifier *= 1.0f;

				    // A charge of 0 or less adds nothing and keeps knockback at 10. A charge of 1
				    // adds 0.75 with knockback 20. A charge of 2 or more adds 0.85 with knockback
				    // 25.
				    float fAdd = 0f;
				    if ( iCharge >= 1 )
				    {
				        fAdd = 0.75f;
				        xInstance.xAttackPhaseEnemy.xStats.fKnockBack = 20f;
				    }
				    if ( iCharge >= 2 )
				    {
				        fAdd = 0.85f;
				        xInstance.xAttackPhaseEnemy.xStats.fKnockBack = 25f;
				    }

				    // Raises base damage by 15 percent, truncated: 140 becomes 161.
				    if ( xView.xEquipment.lenActiveEquipmentEffects.Contains( EquipmentInfo.SpecialEffect.HealOnKill ) )
				        xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = (int)( xInstance.xAttackPhaseEnemy.xStats.iBaseDamage * 1.15f );

                    xInstance.iCharge = iCharge;
				    // The charge bonus is added to the damage modifier, not multiplied, after
				    // every base damage change.
				    xInstance.xAttackPhaseEnemy.xStats.fDamageModifier += fAdd;

				    // Divides the base cooldown by 1 plus the QuickShot level times the per-level
				    // value. With a base of 30, level 2 and a value of 0.1, the result is 30 / 1.2
				    // = 25.
				    xView.xEntity.iBowCooldown = (int)( SpellVariable.Get( SpellVariable.Handle.Equipment_Bow_BaseCooldown ) / ( 1f + xView.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_General_QuickShot ) * SpellVariable.Get( SpellVariable.Handle.Talent_QuickShot_FiringSpeedIncreaseInPCT ) ) );
				
				    // The environment phase is stopped by both static and dynamic environment.
				    xInstance.xAttackPhaseEnvironment.lenLayers.Add( Collider.ColliderLayers.StaticEnvironment );
				    xInstance.xAttackPhaseEnvironment.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
				    xInstance.xAttackPhaseEnvironment.xStats.sAttackHandle = "Arrow";
				    // For each direction, the secondary collider moves 6 units opposite the spawn
				    // offset chosen above for that direction. Direction 1 spawned at +6 x, so its
				    // collider moves -6 x.
				    if ( xView.xEntity.byAnimationDirection == 0 )
				        xInstance.xAttackPhaseEnvironment.lxCurrentColliders[ 1 ].xLocalTransform.v2Pos += new Vector2( 0f, 6f ); //Offset the secondary collider
				    else if ( xView.xEntity.byAnimationDirection == 1 )
				        xInstance.xAttackPhaseEnvironment.lxCurrentColliders[ 1 ].xLocalTransform.v2Pos += new Vector2( -6f, 0f ); //Offset the secondary collider
				    else if ( xView.xEntity.byAnimationDirection == 2 )
				        xInstance.xAttackPhaseEnvironment.lxCurrentColliders[ 1 ].xLocalTransform.v2Pos += new Vector2( 0f, -6f ); //Offset the secondary collider
				    else if ( xView.xEntity.byAnimationDirection == 3 )
				        xInstance.xAttackPhaseEnvironment.lxCurrentColliders[ 1 ].xLocalTransform.v2Pos += new Vector2( 6f, 0f ); //Offset the secondary collider

                    xInstance.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight; //If the caster is on a cliff this will adjust for it
				    // Picks the animation matching the firing direction. If it is already playing,
				    // the request is ignored.
				    xInstance.xRenderComponent.SwitchAnimation(xView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying );
				    xInstance.xRenderComponent.fScale = 0.7f;
                    // The trail effect is stored on the instance and gets the direction and charge
                    // it was fired with.
                    xInstance.xEffect = Program.GetTheGame()._EffectMaster_AddEffect( new Effect_ArrowTrail( xInstance, xView.xEntity.byAnimationDirection, iCharge ) );
                }

                // CastingSpellDoublesNextBasicAttackDamage
                if ( xView.xEquipment.HasBadge( PinCodex.PinType.CastingSpellDoublesNextBasicAttackDamage ) && SpellCodex.DoesCostEP( enType ) )
                {
                    // Sets both the attack flag and the weapon flag to 1. Only casts that cost EP
                    // reach here.
                    xView.xEntity.dsfArbitraryTemporaryValues[ "PinDoubleAADMGAfterSpell" ] = 1f;
                    xView.xEntity.dsfArbitraryTemporaryValues[ "PinDoubleWPDMGAfterSpell" ] = 1f;

                    // The GetAssociated check keeps a player from ever getting a second indicator
                    // watcher for this badge.
                    if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated( xView, PinCodex.PinType.CastingSpellDoublesNextBasicAttackDamage ) == null )
                        Program.game._EntityMaster_AddWatcher( new Watchers.BadgeOrbitParticleEffectWatcher( xView, PinCodex.PinType.CastingSpellDoublesNextBasicAttackDamage ), true );
                }
            }

		    // Runs on every network role, but only for the local player's own view. Each queued
		    // indicator detonates once, and the list is then cleared so none fires again.
		    if ( CAS.LocalPlayer == xView )
		    {
            foreach ( BadgeOrbitParticleEffectWatcher x in xView.xEntity.lxBadgeIndicatorsToDestroyOnSpellCast )
                x.Detonate();

            xView.xEntity.lxBadgeIndicatorsToDestroyOnSpellCast.Clear();
		    }

		    // CastingSpellIncreaseASPDAndCSPD
		    if ( xView.xEquipment.HasBadge( PinCodex.PinType.CastingSpellIncreaseASPDAndCSPD ) )
		    {
	      // The buff amount depends on the charge. A charge of 2 gives 40, 3 gives 50 and 5 gives
	      // 70. Any other value, including 0, 1, 4 and -1, gives 30.
	      int iAdd = 30;
	      if ( iCharge == 2 )
          iAdd = 40;
	      else if ( iCharge == 3 )
          iAdd = 50;
        else if ( iCharge == 5 )
          iAdd = 70;

	      // Both buffs use the same amount and the same 120 duration. Each has its own source, one
	      // for ASPD and one for CSPD.
	      xView.xEntity.xBaseStats.AddStatusEffect( BaseStats.StatusEffectSource.Badge_SPDWhenCastingSpell_ASPD, new BaseStats.EBuffFloat( 120, iAdd, EquipmentInfo.StatEnum.ASPD, false ), true );
	      xView.xEntity.xBaseStats.AddStatusEffect( BaseStats.StatusEffectSource.Badge_SPDWhenCastingSpell_CSPD, new BaseStats.EBuffFloat( 120, iAdd, EquipmentInfo.StatEnum.CSPD, false ), true );

        if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
		      {
		       // An existing indicator is reused, so repeated casts update one watcher instead of
		       // stacking new ones.
		       BadgeOrbitParticleEffectWatcher xPrevious = BadgeOrbitParticleEffectWatcher.GetAssociated( xView, PinCodex.PinType.CastingSpellIncreaseASPDAndCSPD );
		       if ( xPrevious == null )
            xPrevious = (BadgeOrbitParticleEffectWatcher)Program.game._EntityMaster_AddWatcher( new BadgeOrbitParticleEffectWatcher( xView, PinCodex.PinType.CastingSpellIncreaseASPDAndCSPD ), true );

         // The indicator is given the charge of the latest cast.
         xPrevious.SetOverrideValue( iCharge );

         // A new expiry watcher is added on every cast. It is tied only to the ASPD buff source.
         Program.game._EntityMaster_AddWatcher( new DoSomethingWhenStatusEffectExpires( xView, BaseStats.StatusEffectSource.Badge_SPDWhenCastingSpell_ASPD ), true );
		      }
		    }

		}

        /// <summary>
		/// This is called only for the caster whenever the local player casts a spell or triggers a skill (Called from SpellAssetLibrary.InstantiateSpell)
		/// </summary>
		/// <param name="xView">The player view that is casting the spell</param>
		/// <param name="iCharge">How many times the player has charged this spell. Usually in proportion to the amount of EP used.</param>
		/// <param name="xStats">The attack stats of the instantiated spell/attack for modification, if needed.</param>
		/// <param name="enType">The spell type</param>
		public void _Player_AdjustAttackStatsOfSpellOrSkill( PlayerView xView, int iCharge, AttackStats xStats, SpellCodex.SpellTypes enType )
        {
            {
                // Spends the stored one-shot crit bonuses. The flat bonus is added and then reset
                // to 0. The modifier is kept as a factor around 1, so only its excess is added:
                // 1.25 adds 0.25, and the field then resets to 1.
                xStats.iBonusCritFlat += xView.xEntity.xBaseStats.iSpellTemporaryCritChanceBonus;
                xView.xEntity.xBaseStats.iSpellTemporaryCritChanceBonus = 0;
                xStats.fBonusCritMultiplier += xView.xEntity.xBaseStats.fSpellTemporaryCritChanceBonusModifier - 1;
                xView.xEntity.xBaseStats.fSpellTemporaryCritChanceBonusModifier = 1.0f;

                // Basic attacks and wand projectiles add charges for bonus spell power
                float fPseudo;
                // Each stored charge adds the configured percent to base damage. At 10 percent
                // with 3 charges, 100 becomes 130. The key is then removed and its indicator
                // detonated, so the charges are used once.
                if ( xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue( "SpellCharges", out fPseudo ) )
                {
                    xStats.iBaseDamage = (int)( xStats.iBaseDamage * ( 1f + SpellVariable.Get( SpellVariable.Handle.Pin_BasicAttacksAndWandProjectilesAddSpellCharges_PWRPerAttackInPCT ) / 100f * fPseudo ) );
                    BadgeOrbitParticleEffectWatcher.Detonate( xView, PinCodex.PinType.BasicAttacksAndWandProjectilesAddSpellCharges );
                    xView.xEntity.dsfArbitraryTemporaryValues.Remove( "SpellCharges" );
                }

			          // EveryOtherSpellIncreasedOtherDecreasedDamage
			          if ( SpellCodex.IsOffensive( enType ) && xView.xEquipment.HasBadge( PinCodex.PinType.EveryOtherSpellIncreasedOtherDecreasedDamage ) )
			          {
			              // This state toggles between casts. Without the key, damage goes up by
			              // half and the key is added. With it, damage is halved and the key is
			              // removed. Offensive casts therefore go 150, 50, 150 from a base of 100.
			              if ( xView.xEntity.dsfArbitraryTemporaryValues.ContainsKey( "EvrOtherSpellDmgBoostDmgPenalty" ) )
			              {
			                  xStats.iBaseDamage = (int)( xStats.iBaseDamage * 0.5f );
			                  xView.xEntity.dsfArbitraryTemporaryValues.Remove( "EvrOtherSpellDmgBoostDmgPenalty" );

			                  if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
			                      Program.game._EntityMaster_AddWatcher( new BadgeOrbitParticleEffectWatcher( xView, PinCodex.PinType.EveryOtherSpellIncreasedOtherDecreasedDamage ), true );
			              }
			              else
			              {
			                  xStats.iBaseDamage = (int)( xStats.iBaseDamage * 1.5f );
			                  xView.xEntity.dsfArbitraryTemporaryValues.Add( "EvrOtherSpellDmgBoostDmgPenalty", 1f );
			                  BadgeOrbitParticleEffectWatcher.Detonate( xView, PinCodex.PinType.EveryOtherSpellIncreasedOtherDecreasedDamage );
			              }
			          }

			          // ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell    - +50% each
			          if ( xView.xEquipment.HasBadge( PinCodex.PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell ) && SpellCodex.DoesCostEP( enType ) )
			          {
			              // Each spell type gets its own marker key, so a streak can tell which
			              // spells have already been cast in it.
			              string sSpellKey = "UniqueSpellsInRow_" + enType.ToString();
			              if ( !xView.xEntity.dsfArbitraryTemporaryValues.ContainsKey( sSpellKey ) )
			              {
			                  float fMemory;
			                  if ( !xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue( "UniqueSpellsInRow_Charges", out fMemory ) )
			                      fMemory = 0f;

			                  // The damage multiplier is 1 plus 0.5 times the unique spells
			                  // already in the streak. The third distinct spell sees a count of 2
			                  // and deals double damage. The first sees 0 and deals normal damage.
			                  xStats.iBaseDamage = (int)( xStats.iBaseDamage * ( 1f + 0.5f * fMemory ) );

			                  // The indicator is added only when a streak begins, which is when
			                  // the count is 0.
			                  if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && fMemory == 0f )
			                      Program.game._EntityMaster_AddWatcher( new BadgeOrbitParticleEffectWatcher( xView, PinCodex.PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell ), true );

			                  fMemory++;

			                  xView.xEntity.dsfArbitraryTemporaryValues[ sSpellKey ] = 1f;
			                  xView.xEntity.dsfArbitraryTemporaryValues[ "UniqueSpellsInRow_Charges" ] = fMemory;
			              }
			              else
			              {
			                  // Keys are collected first because removing entries while
			                  // enumerating Keys would throw. The Contains match also catches
			                  // UniqueSpellsInRow_Charges.
			                  List<string> l = new List<string>();
			                  foreach ( var v in xView.xEntity.dsfArbitraryTemporaryValues.Keys )
                            if ( v.Contains("UniqueSpellsInRow_") )
                                l.Add( v );

			                  foreach ( var v2 in l )
			                      xView.xEntity.dsfArbitraryTemporaryValues.Remove( v2 );

			                  if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
			                  {
			                      BadgeOrbitParticleEffectWatcher.Detonate( xView, PinCodex.PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell );
			                      Program.game._EntityMaster_AddWatcher( new BadgeOrbitParticleEffectWatcher( xView, PinCodex.PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell ), true );
			                  }

			                  // A repeated spell gets no bonus on this cast and starts a new
			                  // streak with a count of 1.
			                  xView.xEntity.dsfArbitraryTemporaryValues[ sSpellKey ] = 1f;
			                  xView.xEntity.dsfArbitraryTemporaryValues[ "UniqueSpellsInRow_Charges" ] = 1f;
			              }
			          }

			          // OverChargeSpellsOnMax
			          float fOverCharge;
                // The stored overcharge value is read here but not removed.
                if (xView.xEquipment.HasBadge(PinCodex.PinType.OverChargeSpellsOnMax) && xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue("SpellOverCharge", out fOverCharge))
			          {
			              // The bonus scales with the stored value divided by the time to max,
			              // times the max bonus. With 60 stored, a time of 120 and a max of 50
			              // percent, the factor is 1.25.
			              float fAdjust = 1f + fOverCharge / SpellVariable.Get(SpellVariable.Handle.Pin_OverCharge_TimeToMaxInFrames) * SpellVariable.Get(SpellVariable.Handle.Pin_OverCharge_DamageBonusOnMaxInPCT) / 100f;
			              xStats.fDamageModifier *= fAdjust;
			          }

			          // CastingSpellOnFullEPDealExtraDamage
			          if ( xView.xEquipment.HasBadge( PinCodex.PinType.CastingSpellOnFullEPDealExtraDamage ) && xView.xEntity.xBaseStats.iEP == xView.xEntity.xBaseStats.iMaxEP )
			              xStats.iBaseDamage = (int)( xStats.iBaseDamage * 1.5f );

			          // SpellCostAndDamageDoubled
			          if ( xView.xEquipment.HasBadge( PinCodex.PinType.SpellCostAndDamageDoubled ) )
			              xStats.iBaseDamage *= 2;

                // EveryThirdSpellIsGuaranteedCrit
                if ( xView.xEquipment.HasBadge( PinCodex.PinType.EveryThirdSpellIsGuaranteedCrit ) )
			          {
			              // The counter counts every cast made while the badge is held, with no
			              // type check. The first cast finds no key, starts the counter from 0 and
			              // adds the indicator on non-client roles.
			              int iMemory = 3;
			              float fMemory2;
			              if ( !xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue( "EveryThirdSpellCritTracker", out fMemory2 ) )
			              {
			                  fMemory2 = 0f;

			                  if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
			                      Program.game._EntityMaster_AddWatcher( new BadgeOrbitParticleEffectWatcher( xView, PinCodex.PinType.EveryThirdSpellIsGuaranteedCrit ), true );
			              }

			              fMemory2++;

			              // On the third cast the counter is removed and the flat crit bonus is
			              // set to 200. This is an assignment, so it replaces the bonus added at
			              // the top of the method.
			              if ( fMemory2 >= iMemory )
			              {
			                  xView.xEntity.dsfArbitraryTemporaryValues.Remove( "EveryThirdSpellCritTracker" );

			                  xStats.iBonusCritFlat = 200;

			                  BadgeOrbitParticleEffectWatcher.Detonate( xView, PinCodex.PinType.EveryThirdSpellIsGuaranteedCrit );
			              }
			              else
			                  xView.xEntity.dsfArbitraryTemporaryValues[ "EveryThirdSpellCritTracker" ] = fMemory2;

			              // After the second cast, the local player sees a buff icon warning that
			              // the next cast will crit.
			              if ( fMemory2 == iMemory - 1 && xView == xLocalPlayer )
			                  _Player_ShowArbitraryBuffIcon( xView, 0, HudRenderComponent.txBuff_BerserkBonus );
			          }

			          // EveryFifthSpellDealsExtraDamage
			          if ( xView.xEquipment.HasBadge( PinCodex.PinType.EveryFifthSpellDealsExtraDamage ) )
			          {
			              // The configured gap plus 1 sets the cycle length. A gap of 4 means
			              // every fifth cast is boosted.
			              int iMemory = SpellVariable.GetInt( SpellVariable.Handle.Pin_IncreasedSkillDamageAfterFiveSkills_NumberOfAttacksBetween ) + 1;
			              float fMemory2;
			              if ( !xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue( "EveryFifthSpellExtraDamageTracker", out fMemory2 ) )
			              {
			                  fMemory2 = 0f;

			                  if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
			                      Program.game._EntityMaster_AddWatcher( new BadgeOrbitParticleEffectWatcher( xView, PinCodex.PinType.EveryFifthSpellDealsExtraDamage ), true );
			              }

			              fMemory2++;

			              if ( fMemory2 >= iMemory )
			              {
			                  xView.xEntity.dsfArbitraryTemporaryValues.Remove( "EveryFifthSpellExtraDamageTracker" );

			                  // The boost multiplies the damage modifier by 1 plus the configured
			                  // percent over 100, so 50 gives a factor of 1.5.
			                  xStats.fDamageModifier *= 1f + SpellVariable.Get( SpellVariable.Handle.Pin_IncreasedSkillDamageAfterFiveSkills_DMGIncreaseInPCT ) / 100f;

			                  BadgeOrbitParticleEffectWatcher.Detonate( xView, PinCodex.PinType.EveryFifthSpellDealsExtraDamage );
			              }
			              else
			                  xView.xEntity.dsfArbitraryTemporaryValues[ "EveryFifthSpellExtraDamageTracker" ] = fMemory2;

			              // When the counter reaches one below the cycle length, the local player
			              // sees an icon for the coming boosted cast.
			              if ( fMemory2 == iMemory - 1 && xView == xLocalPlayer )
			                  _Player_ShowArbitraryBuffIcon( xView, 0, RogueLikeUniqueResources.txShrineBuff_ATKUp );
			          }
            }
		}
    }
}
