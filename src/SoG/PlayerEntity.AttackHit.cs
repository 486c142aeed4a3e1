/*
 * Reacts when one of the player's attacks connects with something. First, enemies, hit-effect
 * entities and smash balls get a slash sound and, where the phase allows, a hit effect. Then the
 * code branches. Smash balls only raise AttackHit. Enemies and crates can drop a recipe page.
 * Enemies also get talent buffs, badge charge counters, coin drops and a server broadcast. Badge
 * counters carry over between calls as floats stored under string keys in
 * dsfArbitraryTemporaryValues, and iBasicAttacksHit carries the distinct-hit count that Second
 * Wind reads.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
	public partial class PlayerEntity : WorldActor
	{
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xTargetBaseStats)
		{
			// Work on a local copy, because the collision data may replace the phase for the enemy
			// branch below and the field must not change.
			AttackPhase xAttackPhase = this.xAttackPhase;
			if (xTargetBaseStats != null)
			{
				if (xTargetBaseStats.xOwner.enEntityType == IEntity.EntityType.Enemy || xTargetBaseStats.xOwner.enEntityType == IEntity.EntityType.CreateHitEffectOnHit || xTargetBaseStats.xOwner is SmashBall)
				{
					// An effect event of zero skips both the sound and the visual effect.
					if (xAttackPhase.enEffectEvent != 0)
					{
						Program.game.xSoundSystem.PlayCue("Hit_Slash", new Vector2(xTargetBaseStats.xOwner.xTransform.v2Pos.X, xTargetBaseStats.xOwner.xTransform.v2Pos.Y));
						if (xAttackPhase.enEffectEvent != HitEffectMap.HitEffectEvent.SoundOnly)
						{
							Vector2 v2PointOfImpact = xAtColData.v2PointOfImpact;
							// Shielded hits still play the sound but get no hit effect.
							if (!xAtColData.bShielded)
							{
								CreateHitEffect(xAttackPhase.enEffectEvent, xAttackPhase.enEffectModifier, v2PointOfImpact, xTargetBaseStats.xOwner);
							}
						}
					}
				}
			}
			if (xTargetBaseStats != null)
			{
				// Smash balls receive no rewards or talent effects, only the AttackHit callback.
				if (xTargetBaseStats.xOwner is SmashBall)
				{
					if (this.AttackHit != null)
					{
						this.AttackHit(xAtColData, xTargetBaseStats, e);
					}
				}
				else
				{
					// This check uses the phase before any override is applied, and it covers
					// crates as well as enemies.
					if (xAttackPhase.xStats.sAttackHandle == "1HBasic" || xAttackPhase.xStats.sAttackHandle == "2HBasic" || xAttackPhase.xStats.sAttackHandle == "ShadowCloneX")
					{
						if (xTargetBaseStats.xOwner is Enemy || xTargetBaseStats.xOwner is CrateArchetype)
						{
							// Short-circuiting means a random number is drawn only when the weapon
							// effect is equipped; Next(10) == 0 gives a 1 in 10 chance.
							if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._MeleeWeapon_RareDropForRecipe) && CAS.RandomInLogic.Next(10) == 0)
							{
								Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Misc_Desert_RecipePage, xAtColData.v2PointOfImpact, xRenderComponent.fVirtualHeight, xCollisionComponent.ibitCurrentColliderLayer, Utility.RandomizeVector2Direction(CAS.RandomInLogic));
								Program.game.xSoundSystem.PlayCue("Itemdrop", xAtColData.v2PointOfImpact);
							}
						}
					}
					// Everything from here on applies only to enemy-type targets, so crates get no
					// badge, talent or coin effects and do not raise AttackHit.
					if (xTargetBaseStats.xOwner.enEntityType == IEntity.EntityType.Enemy)
					{
						if (xAtColData.xAttackPhaseOverride != null)
						{
							// From here on the override phase drives every check, including the
							// basic-attack handle test and its hit list.
							xAttackPhase = xAtColData.xAttackPhaseOverride;
						}
						// The buff duration is converted from seconds to ticks by multiplying by
						// 60. The DEF multiplier is the per-level percentage times the talent
						// level: 5 per level at level 2 gives 0.1.
						if (xAttackPhase.xStats.enAttackType == AttackStats.Type.Physical && Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Brawler) > 0)
						{
							xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Talent_Brawler, new BaseStats.EBuffFloat((int)(SpellVariable.Get(SpellVariable.Handle.Talent_Brawler_EffectDurationInSeconds) * 60f), SpellVariable.Get(SpellVariable.Handle.Talent_Brawler_DEFIncrease) * Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Brawler) / 100f, EquipmentInfo.StatEnum.DEFMultiplier, false));
						}
						if (xAttackPhase.xStats.sAttackHandle == "1HBasic" || xAttackPhase.xStats.sAttackHandle == "2HBasic" || xAttackPhase.xStats.sAttackHandle == "ShadowCloneX")
						{
							// This counts only the first hit on each enemy within the phase's hit
							// list, and never counts chickens.
							if (!Program.game._Player_HitListHasEnemy(xAttackPhase.lxHitEntities, xTargetBaseStats.xOwner as Enemy) && (xTargetBaseStats.xOwner as Enemy).enType != EnemyCodex.EnemyTypes.Chicken)
							{
								iBasicAttacksHit++;
								if (Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksCreateSpiritSlashesEveryXHits))
								{
									float spiritSlashHits = default(float);
									// Unlike the other badge counters, this one is stored on
									// Owner.xEntity. The orbit watcher is added only when the key
									// is missing, that is, on the first hit after a reset.
									if (!Owner.xEntity.dsfArbitraryTemporaryValues.TryGetValue("SpiritSlashEveryXBasicAttacks", out spiritSlashHits))
									{
										spiritSlashHits = 0f;
										Program.game._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(Owner, PinCodex.PinType.BasicAttacksCreateSpiritSlashesEveryXHits));
									}
									spiritSlashHits += 1f;
									// With a requirement of 5, the fifth counted hit fires the
									// slash. Removing the key restarts the count from zero and
									// lets the next hit add a new watcher.
									if (spiritSlashHits >= SpellVariable.GetInt(SpellVariable.Handle.Pin_CastSpiritSlashAfterXBasicAttacks_AttacksNeeded))
									{
										Owner.xEntity.dsfArbitraryTemporaryValues.Remove("SpiritSlashEveryXBasicAttacks");
										Watchers.BadgeOrbitParticleEffectWatcher.Detonate(Owner, PinCodex.PinType.BasicAttacksCreateSpiritSlashesEveryXHits);
										int iSlashes = 3;
										int iRange = 55;
										// The slashes deal 60 percent of ATK, truncated, so an ATK
										// of 25 gives 15.
										int iBaseDamage = (int)(xBaseStats.iATK * 0.6f);
										_Skills_SpiritSlashInstance spiritSlashInstance = (_Skills_SpiritSlashInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Skills_SpiritSlash, this, Vector2.Zero, true);
										// The slashes start at the player's position and aim along
										// the player's current animation direction.
										spiritSlashInstance.v2OverrideOrigin = xTransform.v2Pos;
										spiritSlashInstance.xPlayer = Owner;
										spiritSlashInstance.v2Dir = Utility.AnimationDirectionToVector2(byAnimationDirection);
										spiritSlashInstance.iLevel = 1;
										spiritSlashInstance.iPowerLevel = 1;
										spiritSlashInstance.iBaseDamage = iBaseDamage;
										spiritSlashInstance.iSlashes = iSlashes;
										spiritSlashInstance.iRange = iRange;
										spiritSlashInstance.fASPDFactor = 1f;
										spiritSlashInstance.bCastFromPerfectStance = false;
										spiritSlashInstance.xAttackPhase = new AttackPhase(this);
									}
									else
									{
										Owner.xEntity.dsfArbitraryTemporaryValues["SpiritSlashEveryXBasicAttacks"] = spiritSlashHits;
									}
								}
								// The archery, swift, spell and windup counters are only ever
								// incremented in this method, with no upper limit applied here.
								if (Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAddArcheryCharges))
								{
									float archeryCharges = default(float);
									if (!dsfArbitraryTemporaryValues.TryGetValue("ArcheryCharges", out archeryCharges))
									{
										archeryCharges = 0f;
										Program.game._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(Owner, PinCodex.PinType.BasicAttacksAddArcheryCharges));
									}
									archeryCharges += 1f;
									dsfArbitraryTemporaryValues["ArcheryCharges"] = archeryCharges;
								}
								if (Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAddSwiftChargesActivatedByMobilitySkills))
								{
									float swiftCharges = default(float);
									if (!dsfArbitraryTemporaryValues.TryGetValue("SwiftCharges", out swiftCharges))
									{
										swiftCharges = 0f;
										Program.game._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(Owner, PinCodex.PinType.BasicAttacksAddSwiftChargesActivatedByMobilitySkills));
									}
									swiftCharges += 1f;
									dsfArbitraryTemporaryValues["SwiftCharges"] = swiftCharges;
								}
								if (Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAndWandProjectilesAddSpellCharges))
								{
									float spellCharges = default(float);
									if (!dsfArbitraryTemporaryValues.TryGetValue("SpellCharges", out spellCharges))
									{
										spellCharges = 0f;
										Program.game._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(Owner, PinCodex.PinType.BasicAttacksAndWandProjectilesAddSpellCharges));
									}
									spellCharges += 1f;
									dsfArbitraryTemporaryValues["SpellCharges"] = spellCharges;
								}
								if (Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAddWindupChargesThatDetonate))
								{
									float windupCharges = default(float);
									if (!dsfArbitraryTemporaryValues.TryGetValue("WindupCharges", out windupCharges))
									{
										windupCharges = 0f;
										Program.game._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(Owner, PinCodex.PinType.BasicAttacksAddWindupChargesThatDetonate));
									}
									windupCharges += 1f;
									dsfArbitraryTemporaryValues["WindupCharges"] = windupCharges;
								}
								if (Owner.xEquipment.HasBadge(PinCodex.PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom))
								{
									// A stack is added only if the player already owns an instance
									// of this badge spell.
									_Spells_BadgeCritDMGOnBasicAttack instanceOwnedByPlayer = _Spells_BadgeCritDMGOnBasicAttack.GetInstanceOwnedByPlayer(Owner);
									if (instanceOwnedByPlayer != null)
									{
										instanceOwnedByPlayer.AddStack();
									}
								}
								if (Owner.xEquipment.HasBadge(PinCodex.PinType.IncreaseASPDPerBasicAttackForRestOfRoom))
								{
									_Spells_BadgeASPDOnBasicAttack instanceOwnedByPlayer2 = _Spells_BadgeASPDOnBasicAttack.GetInstanceOwnedByPlayer(Owner);
									if (instanceOwnedByPlayer2 != null)
									{
										instanceOwnedByPlayer2.AddStack();
									}
								}
								// Each distinct non-chicken basic-attack hit gets one mystery cube
								// roll.
								if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._Gloves_ChanceToFindCubes))
								{
									Program.game._Player_RollForMysteryCube(Owner, xTargetBaseStats.xOwner as Enemy);
								}
							}
							// Repeat hits on an already-hit enemy still refresh the Combo Starter
							// timer, because this sits outside the distinct-hit block.
							if (Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_ComboStarter) > 0)
							{
								iComboStarterActive = (int)(SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_BuffDuration) * 60f);
							}
							if (Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_SecondWind) > 0)
							{
								int hitsToProc = (int)SpellVariable.Get(SpellVariable.Handle.Talent_SecondWind_HitsToProc);
								// Two-handed basic attacks add an extra count unless the counter
								// is already on a multiple. With hitsToProc 4, a distinct hit
								// takes the counter from 1 to 2, and this step bumps it to 3. The
								// next hit reaches 4 and procs.
								if (xAttackPhase.xStats.sAttackHandle == "2HBasic" && iBasicAttacksHit % hitsToProc != 0)
								{
									iBasicAttacksHit++;
								}
								if (iBasicAttacksHit % hitsToProc == 0)
								{
									// The energy granted is the per-proc amount times the Second
									// Wind level.
									xBaseStats.AddEP((int)SpellVariable.Get(SpellVariable.Handle.Talent_SecondWind_EnergyPerProc) * Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_SecondWind));
									// The local player sees the glimmer directly; any other owner
									// is sent a message so their client can show it.
									if (Owner == CAS.LocalPlayer)
									{
										IEffect effect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PotionEffect_DefenseGlimmer, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
										// The effect shares the player's transform, so it follows
										// the player.
										effect.xRenderComponent.xTransform = xTransform;
									}
									else
									{
										OutMessage outMessage = Program.game._Network_CreateMessage(NetworkMessageType.SV_MULTI_MESSAGE, hasForcedArrivalOrder: false);
										outMessage.Write((byte)12);
										Program.game._Network_SendMessage(outMessage, Owner, SequenceChannel.SpawnedEffects_9);
									}
								}
							}
							// Owning the Frostling Rogue card gives a chance of coin drops on
							// basic attacks, excluding ShadowCloneX.
							if (xAttackPhase.xStats.sAttackHandle != "ShadowCloneX" && Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.FrostlingRogue))
							{
								float coinDropChance = SpellVariable.Get(SpellVariable.Handle.Card_Rogue_CoinDropChance) / 100f;
								if ((xTargetBaseStats.xOwner as Enemy).enType != EnemyCodex.EnemyTypes.Chicken && CAS.RandomInLogic.NextDouble() < (double)coinDropChance)
								{
									// Trace for target level 20, a value of 60. A gold coin takes
									// 25, leaving 35, and a big silver takes 10, leaving 25. Two
									// more big silvers bring it to 5, which becomes five small
									// silver. Result: 1 gold, 3 big silver, 5 small silver.
									int coinValue = xTargetBaseStats.iLevel * 3;
									// A level of zero or below gives no coins.
									if (coinValue > 0)
									{
										int smallSilverCoins = 0;
										int bigSilverCoins = 0;
										int smallGoldCoins = 0;
										while (coinValue > 0)
										{
											// The gold threshold is 30, but a gold coin subtracts
											// 25.
											if (coinValue > 30)
											{
												smallGoldCoins++;
												coinValue -= 25;
											}
											if (coinValue > 10)
											{
												bigSilverCoins++;
												coinValue -= 10;
											}
											if (coinValue <= 10)
											{
												// Whatever remains, up to 10, becomes that many
												// single small silver coins.
												smallSilverCoins += coinValue;
												coinValue = 0;
											}
										}
										for (int i = 0; i < smallSilverCoins; i++)
										{
											// Each coin gets a random velocity in the range -2 to
											// 2 on each axis and an iDenyGravity of 40.
											Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallSilver, xAtColData.v2PointOfImpact, xRenderComponent.fVirtualHeight, xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 40;
										}
										for (int i = 0; i < bigSilverCoins; i++)
										{
											Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver, xAtColData.v2PointOfImpact, xRenderComponent.fVirtualHeight, xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 40;
										}
										for (int i = 0; i < smallGoldCoins; i++)
										{
											Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallGold, xAtColData.v2PointOfImpact, xRenderComponent.fVirtualHeight, xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 40;
										}
									}
								}
							}
						}
						// This watcher is spawned on every enemy hit, whatever the attack type.
						if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._MeleeWeapon_TliquanTech))
						{
							Program.game._EntityMaster_AddWatcher(new Watchers.BladeOfEchoesSpawn(Owner));
						}
						Game1 game = Program.GetTheGame();
						// Only the server broadcasts. Each initialized remote player receives the
						// target position, truncated to shorts.
						if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
						{
							foreach (PlayerView player in game.dixPlayers.Values)
							{
								if (player != game.xLocalPlayer && player.bInitializedToServer)
								{
									OutMessage outMessage2 = Program.game._Network_CreateMessage();
									outMessage2.Write((byte)75);
									outMessage2.Write((ushort)0);
									outMessage2.Write((short)xTargetBaseStats.xOwner.xTransform.v2Pos.X);
									outMessage2.Write((short)xTargetBaseStats.xOwner.xTransform.v2Pos.Y);
									Program.game._Network_SendMessage(outMessage2, player, 7);
								}
							}
						}
						// The callback runs after all the state above has been updated.
						if (this.AttackHit != null)
						{
							this.AttackHit(xAtColData, xTargetBaseStats, e);
						}
					}
				}
			}
		}
	}
}
