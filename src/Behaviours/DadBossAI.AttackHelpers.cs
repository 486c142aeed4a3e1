using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using static SoG.NetworkHelperInterface;

namespace Behaviours
{
	public partial class DadBossAI : EnemyBehaviour
	{
		public class IceDependency
		{
			public SortedAnimated xTopIce;

			public SortedAnimated xBottomIce;

			public IceDependency(SortedAnimated xTopIce, SortedAnimated xBottomIce)
			{
				this.xTopIce = xTopIce;
				this.xBottomIce = xBottomIce;
			}
		}

		public enum Action
		{
			Cutscene_OpenForDamage,
			Cutscene_SwordSwing,
			Chillin,
			Walkin,
			NormalAttack,
			TakingDamage,
			SpecialAttack,
			SwordSpinContinuousStart,
			SwordSpinContinuousDuring,
			SwordSpinContinuousEnd,
			Defeated_Sequence,
			Defeated_Idle,
			GameOver_Chill,
			Empty
		}

		public void CreateSpellCastEffect(int iPart)
		{
			// Part 1 also resets the spell-cast counter. Any other value draws the circle variant
			// below the owner.
			if (iPart == 1)
			{
				iSpellCastEffectCounter = 1;
				Dictionary<ushort, Animation> dictionary = new Dictionary<ushort, Animation>();
				dictionary[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SpellcastEffect/Triangle"), new Vector2(29f, 54f), 4, 9, 58, 58, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
				((SortedAnimated)Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dictionary))).xRenderComponent.fVirtualHeight = 15f;
			}
			else
			{
				Dictionary<ushort, Animation> dictionary2 = new Dictionary<ushort, Animation>();
				dictionary2[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SpellcastEffect/Circle"), new Vector2(29f, 54f), 4, 8, 58, 58, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
				((SortedAnimated)Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dictionary2))).xRenderComponent.fVirtualHeight = -7f;
			}
		}

		public void DoSlashInCutscene()
		{
			enCurrentAction = Action.Cutscene_SwordSwing;
			iSwordSpinCounter = 0;
			iSwordSpinState = 20;
			xOwner.xRenderComponent.SwitchAnimation(51);
			xOwner.bUpdateInCutscene = true;
		}

		public void RegisterArtifactsAsAboveSorted()
		{
			xArtifact_Amulet.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterAboveSorted(xArtifact_Amulet.xRenderComponent);
			xArtifact_Bracelet.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterAboveSorted(xArtifact_Bracelet.xRenderComponent);
			xArtifact_Crown.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterAboveSorted(xArtifact_Crown.xRenderComponent);
			xArtifact_Gauntlet.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterAboveSorted(xArtifact_Gauntlet.xRenderComponent);
			xArtifact_Sword.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterAboveSorted(xArtifact_Sword.xRenderComponent);
		}

		public void RegisterArtifactsAsSorted()
		{
			xArtifact_Amulet.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterSortedRenderComponent(xArtifact_Amulet.xRenderComponent);
			xArtifact_Bracelet.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterSortedRenderComponent(xArtifact_Bracelet.xRenderComponent);
			xArtifact_Crown.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterSortedRenderComponent(xArtifact_Crown.xRenderComponent);
			xArtifact_Gauntlet.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterSortedRenderComponent(xArtifact_Gauntlet.xRenderComponent);
			xArtifact_Sword.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterSortedRenderComponent(xArtifact_Sword.xRenderComponent);
		}

		public void CreateBurningGround_Rectangle(Rectangle rec)
		{
			float fVelocity = 0f;
			float velocityMultiplier = 0f;
			int num = 600;
			// The cloud is spawned off-map and its lifetime is set to 600 frames. Its collider is
			// then swapped for the given rectangle.
			_EnemySpells_GasCloud obj = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_GasCloud, xOwner, new Vector2(-100f, -100f), true, new float[1] { num });
			obj.DisableNetwork();
			obj.fVelocity = fVelocity;
			obj.fVelocityMultiplier = velocityMultiplier;
			obj.iDestroyAt = num;
			BoxCollider boxCollider = new BoxCollider(rec);
			// The attack phase must be unregistered before the collider swap and registered again
			// afterwards, so the new box is the one that gets tracked.
			obj.xAttackPhasePlayer.UnregisterCurrent();
			obj.xAttackPhasePlayer.lxCurrentColliders[0] = boxCollider;
			boxCollider.xAttackPhase = obj.xAttackPhasePlayer;
			obj.xAttackPhasePlayer.RegisterCurrent();
			obj.afCloudParameters = new float[2]
			{
				xOwner.xBaseStats.iATK / 4,
				120f
			};
			obj.Setup();
			// Burn sprites are laid on a 5-pixel grid that reaches 6 pixels past each edge of the
			// rectangle and is jittered by up to 5 pixels. Each sprite fades at the cloud's end
			// plus up to 19 random frames.
			for (int i = rec.X - 6; i < rec.Right + 6; i += 5)
			{
				for (int j = rec.Y - 6; j < rec.Bottom + 6; j += 5)
				{
					SortedAnimated.SortedAnimatedEffects enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnA;
					switch (CAS.RandomInVisual.Next(3))
					{
					case 2:
						enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnB;
						break;
					case 1:
						enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnC;
						break;
					}
					Vector2 vector = new Vector2(i, j) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 5f;
					SortedAnimated sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(vector, enAnimation)) as SortedAnimated;
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(sortedAnimated.xRenderComponent, 15, num + CAS.RandomInVisual.Next(20), sortedAnimated), false);
					sortedAnimated.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
				}
			}
		}

		public void CreateBurningGround_Circle(Vector2 v2Pos, float fRadius)
		{
		}

		/// <summary>
		/// Picks the fireball lanes as row indices across the home rectangle, one lane per 20
		/// pixels of height, so a 130-high rectangle gives 7 rows (6 full plus 1 for the
		/// remainder).
		/// </summary>
		public void PrepareForFireballRow()
		{
			int num = 20;
			int num2 = recHomeRectangle.Height / num;
			if (recHomeRectangle.Height % num > 0)
			{
				num2++;
			}
			List<int> list = new List<int>();
			// The first and last rows are always lanes, so both edges are covered whatever the
			// random picks are.
			list.Add(0);
			list.Add(num2 - 1);
			// About 85% of the rows become lanes, with the two edge rows counted in that share;
			// with 7 rows that is (int)(5.95) - 2 = 3 extra random rows.
			int num3 = (int)((float)num2 * 0.85f);
			num3 -= 2;
			List<int> list2 = new List<int>();
			for (int i = 1; i < num2 - 1; i++)
			{
				list2.Add(i);
			}
			// Each inner row can be drawn at most once because it is removed from the pool after
			// being picked. If the row count is below 3, the pool is empty but num3 is zero or
			// less, so Next is never called on an empty list.
			while (num3 > 0)
			{
				int index = CAS.RandomInLogic.Next(list2.Count);
				list.Add(list2[index]);
				list2.RemoveAt(index);
				num3--;
			}
			// Sorting is required before the run check below, which only compares each row with
			// the previous one.
			list.Sort();
			int num4 = 0;
			int num5 = list[0];
			// A run of five consecutive lanes loses its fifth row and the counter restarts, so no
			// more than four adjacent rows fire together. For lanes 0,1,2,3,4,5 the 4 is removed
			// and 5 starts a new run.
			for (int j = 1; j < list.Count; j++)
			{
				num4 = ((list[j] == num5 + 1) ? (num4 + 1) : 0);
				num5 = list[j];
				if (num4 == 4)
				{
					list.RemoveAt(j--);
					num5 = list[j];
					num4 = 0;
				}
			}
			// The lane list is shared with CreateFireballWarnings and the firing code through
			// dsoVariables. "FiredFireballs" restarts at zero for each new row.
			dsoVariables["FireballLanes"] = list;
			dsoVariables["FiredFireballs"] = 0;
			// Clients get the lanes as a count followed by the row indices, e.g. lanes 0,2,6 are
			// sent as [3,0,2,6].
			float[] array = new float[list.Count + 1];
			array[0] = list.Count;
			for (int k = 0; k < list.Count; k++)
			{
				array[k + 1] = list[k];
			}
			SendClientInstruction(12, array);
		}

		public void CreateFireballWarnings(int iDelay)
		{
			int num = 20;
			Vector2 vector = (Vector2)dsoVariables["GauntletTargetPos"];
			List<int> list = (List<int>)dsoVariables["FireballLanes"];
			for (int i = 0; i < list.Count; i++)
			{
				// Row i sits i * 20 pixels below the gauntlet target, which keeps the warnings on
				// the same 20-pixel grid used to pick the lanes.
				Vector2 v2Origin = vector + new Vector2(10f, list[i] * 20);
				// Each warning strip is 20 high and centred on its lane, and it runs 30 pixels
				// wider than the home rectangle, starting 10 pixels to the left of the target.
				Rectangle rectangle = new Rectangle((int)v2Origin.X - 20, (int)v2Origin.Y - num / 2, recHomeRectangle.Width + 30, num);
				BoxCollider tarCol = new BoxCollider(rectangle);
				Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher(tarCol, Color.OrangeRed, iDelay, 4f, 0.25f, 8f, 6, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer));
			}
		}

		public void SwordMovementCollision(CollisionData xCollisionData)
		{
			Vector2 vector = (Vector2)dsoVariables["BrandAim"];
			// A bounce happens only when the aim and the collision normal differ by 2 or more in
			// summed per-axis distance. Without this check, repeated contacts that are already
			// heading away would keep flipping the aim.
			if (MathHelper.Distance(vector.X, xCollisionData.v2CollisionNormal.X) + MathHelper.Distance(vector.Y, xCollisionData.v2CollisionNormal.Y) >= 2f)
			{
				// This reflects the reversed aim about the normal: the new angle is normal -
				// (incoming - normal).
				float num = Utility.Vector2ToRadiansReverse(-vector);
				float num2 = Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);
				float num3 = num - num2;
				float fRadians = num2 - num3;
				vector = Utility.RadiansToVector2(fRadians);
				dsoVariables["BrandAim"] = vector;
				CAS.SoundSystem.PlayCue("Dad_LightningBladeBounce", xBrandFlyW.RenderedPosition);
				_Spells_ChainLightningInstance.SimulateEffect(xBrandFlyW.xArc.xTransform.v2Pos + vector * 2f, xBrandFlyW.xArc.xTransform.v2Pos + vector * 3f, true, true, 0f, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent);
			}
		}

		public void CreateThrowIndicatorEffect(Vector2 v2Origin, Vector2 v2Dir)
		{
			for (int i = 0; i < 10; i++)
			{
				_Effect_MovingAnimated obj = (_Effect_MovingAnimated)Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2Dir * i, 24, 12));
				obj.xRenderComponent.fScale = 0.4f;
			}
			Program.game.xSoundSystem.PlayCue("DalbedexPlotting", xOwner.xTransform.v2Pos);
		}

		public void FireMegaBullet(Vector2 v2Origin, Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
		{
			// Only the host creates mega bullets; clients get them through the spell's own network
			// update.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				return;
			}
			_EnemySpells_PhasemanMegabullet obj = (_EnemySpells_PhasemanMegabullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_PhasemanMegaBullet, xOwner, v2Origin, true, new float[6]
			{
				fVelocity,
				fAcceleration,
				iSurviveTime,
				1f,
				v2Direction.X,
				v2Direction.Y
			});
			obj.bSendNetworkUpdates = false;
			obj.xSpellOwner = xOwner;
			obj.iOverrideDifficulty = 0;
			obj.fVelocity = fVelocity;
			obj.v2Direction = v2Direction;
			((SphereCollider)obj.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
			obj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			obj.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			obj.xAttackPhasePlayer.xStats.fKnockBack = 50f;
			obj.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 2;
			obj.iDamageOfSpawnedBullets = xOwner.xBaseStats.iATK;
			obj.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
			obj.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			obj.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			obj.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
			obj.bInheritShieldProperties = true;
			obj.iDestroyAt = iSurviveTime;
			obj.fAcceleration = fAcceleration;
			obj.recOnlyActivateWithin = recHomeRectangle;
			obj.bSpawnedBulletsDoNotColliderWithEnvironment = true;
			obj.xRenderComponent.SwitchAnimation(0);
			obj.xRenderComponent.fVirtualHeight = 200f;
			// The bullet starts 200 units high and drops to 0 over 20 frames after a 10-frame
			// wait.
			Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(obj.xRenderComponent, 10, 200f, 0f, 20));
		}

		/// <summary>
		/// With the default id, only the host creates the bullet, takes a new id from the shared
		/// pool and broadcasts it. A client calls this with the received id so both sides refer to
		/// the same spell instance.
		/// </summary>
		public void FireDelayedHomingBullet(PlayerView xTarget, Vector2 v2Origin, Vector2 v2Dir, float fStartVelocity, float fAfterAimVelocity, ushort iID = ushort.MaxValue)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && iID == ushort.MaxValue)
			{
				return;
			}
			if (iID == ushort.MaxValue)
			{
				// The pool counter is a ushort and wraps past 65535. If it reaches MaxValue, that
				// id would be read as "no id" on a later call.
				ushort num = ISpellInstance.iIDPool;
				ISpellInstance.iIDPool = (ushort)(num + 1);
				iID = num;
			}
			// The message fields follow a fixed order: type 2, player, id, origin, direction,
			// start velocity, after-aim velocity. The reader must use the same order.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage outMessage = CreateMessage(false);
				outMessage.Write((byte)2);
				outMessage.Write(xTarget.xEntity.byPlayerNumberOnServer);
				outMessage.Write(iID);
				outMessage.Write(v2Origin);
				outMessage.Write(v2Dir);
				outMessage.Write(fStartVelocity);
				outMessage.Write(fAfterAimVelocity);
				SendMessage(outMessage);
			}
			FireDelayedHomingBullet(v2Origin, v2Dir, fStartVelocity, fAfterAimVelocity, xTarget.xEntity.xTransform, iID);
		}

		/// <summary>
		/// This spawns the bullet locally under a given id without any network update, so the host
		/// and clients each build their own copy.
		/// </summary>
		public void FireDelayedHomingBullet(Vector2 v2Origin, Vector2 v2Dir, float fMaxVelocity, float fAfterAimVelocity, TransformComponent xAimTowards, ushort iID)
		{
			Vector2 v2Pos = v2Origin;
			_EnemySpells_DelayedHomingBullet obj = (_EnemySpells_DelayedHomingBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySpells_DelayedHomingBullet, xOwner, v2Pos, false);
			obj.xSpellOwner = xOwner;
			obj.fVelocityAfterAim = fAfterAimVelocity;
			obj.fVelocityAtStart = fMaxVelocity;
			obj.v2MoveDir = v2Dir;
			obj.xAimTowards = xAimTowards;
			obj.iFreezeTime = 10;
			obj.iAimTime = 50;
			((SphereCollider)obj.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
			obj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
			obj.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			obj.xAttackPhasePlayer.xStats.fKnockBack = 10f;
			obj.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
			obj.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
			obj.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			obj.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			obj.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
			obj.iDestroyAt = 600;
			obj.recOnlyActivateWithin = recHomeRectangle;
			if (CAS.GameMode == StateMaster.GameModes.RogueLike)
			{
				obj.xAttackPhaseEnvironment.UnregisterCurrent();
			}
			obj.xRenderComponent.SwitchAnimation(0);
			obj.xRenderComponent.fVirtualHeight = 200f;
			Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(obj.xRenderComponent, 10, 200f, 0f, 180));
		}

		public void FireWispProjectile(float fDir)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || xPlayerLockedOnto == null)
			{
				return;
			}
			Vector2 v2Direction = Utility.RadiansToVector2(fDir);
			float fMaxVelocity = 4f;
			float fTargetDistance = 30f;
			// The extra retarget delay follows the worst client's lag at 80%, capped at 10 frames.
			// For example, a 15-frame delay gives 10, and a 5-frame delay gives 4.
			int iMaximumExtraDelay = (int)Math.Min(10f, (float)CAS.FrameDelayOfWorstClient * 0.8f);
			// Retargets rise with difficulty from 2 and are capped at 4.
			int num = Math.Min(2 + CAS.DifficultySetting, 4);
			_EnemySpells_BallSparkSpark obj = (_EnemySpells_BallSparkSpark)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_BallSpark, xOwner, xAmaletFlyW.RenderedPosition, true, new float[6] { fMaxVelocity, fTargetDistance, fDir, iMaximumExtraDelay, num, 100f });
			obj.xSpellOwner = xOwner;
			obj.fMaxVelocity = fMaxVelocity;
			obj.fCurrentVelocity = fMaxVelocity;
			obj.v2Direction = v2Direction;
			obj.iMaxRetargets = num;
			obj.iExtraRetargetDelay = iMaximumExtraDelay;
			((SphereCollider)obj.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 8f;
			obj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			// Clears bit 30 (0x40000000) from the layers copied from the owner's movement
			// collider.
			obj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers &= -1073741825;
			obj.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			obj.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
			obj.xAttackPhasePlayer.xStats.fKnockBack = 10f;
			obj.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
			obj.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			obj.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			obj.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.6f;
			obj.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
			obj.fTargetDistance = fTargetDistance;
			obj.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			obj.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
			obj.xRenderComponent.SwitchAnimation(0);
			obj.xTargetActor = xPlayerLockedOnto;
		}

		public void FireMeteor(Vector2 v2LoLOPos, int pRainCounter = -1)
		{
			float num = 4f;
			// The meteor waits 30 frames plus half the worst network delay. Clients subtract up to
			// 8 frames of their own delay so they land closer to the host.
			int num2 = 30 + iWorstNetworkDelay / 2;
			// -1 means the meteor belongs to the current gauntlet counter and is not part of a
			// numbered rain.
			int num3 = ((pRainCounter == -1) ? iGauntletCounter : pRainCounter);
			_EnemySpells_ZhamlaMeteorInstance obj = (_EnemySpells_ZhamlaMeteorInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_ZhamlaMeteorInstance, xOwner, v2LoLOPos, false, new float[4]
			{
				num,
				0f,
				num2,
				num3
			});
			int iBaseDamage = xOwner.xBaseStats.iATK;
			obj.xSpellOwner = xOwner;
			obj.fVelocity = num;
			obj.iDelayBeforeGo = num2;
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				obj.iDelayBeforeGo -= Math.Min(CAS.ClientDelayInFrames, 8);
			}
			obj.v2Direction = ((CAS.RandomInVisual.Next(2) != 0) ? new Vector2(-1f, 0f) : new Vector2(1f, 0f));
			obj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
			obj.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			obj.xAttackPhasePlayer.xStats.fKnockBack = 34f;
			obj.xAttackPhasePlayer.xStats.iBaseDamage = iBaseDamage;
			obj.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;
			obj.iParentRainCounter = num3;
			obj.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Fire;
			obj.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Magical;
			obj.xAttackPhasePlayer.xStats.iBreakingPower = 10;
			obj.xRenderComponent.fVirtualHeight = 0f;
			obj.xRenderComponent.bReSortHeight = true;
			obj.Setup();
			obj.iBurnDamage = (int)((float)iBaseDamage * 0.75f);
			// The dependency record is registered in lxActiveFires so ice placed later can put the
			// fire out. FiresAdded runs through it when the fire appears.
			obj.xDependencyDeclaration = new _EnemySpells_ZhamlaMeteorInstance.Dependencies();
			lxActiveFires.Add(obj.xDependencyDeclaration);
			obj.xDependencyDeclaration.delMethodToRun = FiresAdded;
			SendClientInstruction(22, new float[3] { v2LoLOPos.X, v2LoLOPos.Y, num3 });
		}

		/// <summary>
		/// A new fire within 35 pixels of an ice pair switches both ice sprites to animation 2 and
		/// drops the pair from tracking. Distances are compared squared to avoid a square root.
		/// </summary>
		public void FiresAdded()
		{
			if (lxActiveFires.Count <= 0)
			{
				return;
			}
			_EnemySpells_ZhamlaMeteorInstance.Dependencies currentCaller = _EnemySpells_ZhamlaMeteorInstance.Dependencies.CurrentCaller;
			for (int i = 0; i < lxActiveIces.Count; i++)
			{
				Vector2 v2Pos = currentCaller.xCloud.xTransform.v2Pos;
				Vector2 v2Pos2 = lxActiveIces[i].xBottomIce.xTransform.v2Pos;
				float num = v2Pos.X - v2Pos2.X;
				float num2 = v2Pos.Y - v2Pos2.Y;
				float num3 = 35f;
				if (num * num + num2 * num2 < num3 * num3)
				{
					lxActiveIces[i].xBottomIce.xRenderComponent.AsAnimated().SwitchAnimation(2);
					lxActiveIces[i].xTopIce.xRenderComponent.AsAnimated().SwitchAnimation(2);
					// i is stepped back after RemoveAt so the element that shifts into the slot is
					// still checked.
					lxActiveIces.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// New ice within 35 pixels of a tracked fire fades that fire's effects out over 4 frames,
		/// destroys its cloud, and stops tracking it.
		/// </summary>
		public void IceAdded(Vector2 v2IcePos)
		{
			for (int i = 0; i < lxActiveFires.Count; i++)
			{
				Vector2 v2Pos = lxActiveFires[i].xCloud.xTransform.v2Pos;
				Vector2 vector = v2IcePos;
				float num = v2Pos.X - vector.X;
				float num2 = v2Pos.Y - vector.Y;
				float num3 = 35f;
				if (!(num * num + num2 * num2 < num3 * num3))
				{
					continue;
				}
				foreach (SortedAnimated lxEffect in lxActiveFires[i].lxEffects)
				{
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(lxEffect.xRenderComponent, 4, lxEffect));
				}
				lxActiveFires[i].xCloud.PrepareDestroy();
				lxActiveFires.RemoveAt(i--);
			}
		}

		public void RemoveAllArtifacts()
		{
			// The artifacts are moved far off-screen before being flagged, so nothing shows at
			// their old spot until they are destroyed.
			xArtifact_Amulet.xTransform.v2Pos = (xArtifact_Bracelet.xTransform.v2Pos = (xArtifact_Crown.xTransform.v2Pos = (xArtifact_Gauntlet.xTransform.v2Pos = (xArtifact_Sword.xTransform.v2Pos = new Vector2(-1000f, 0f)))));
			xArtifact_Amulet.bToBeDestroyed = true;
			xArtifact_Bracelet.bToBeDestroyed = true;
			xArtifact_Crown.bToBeDestroyed = true;
			xArtifact_Gauntlet.bToBeDestroyed = true;
			xArtifact_Sword.bToBeDestroyed = true;
			xBraazletFlyW.bToBeDestroyed = true;
			xAmaletFlyW.bToBeDestroyed = true;
			xBrandFlyW.bToBeDestroyed = true;
			xGaantletFlyW.bToBeDestroyed = true;
			xCrownFlyW.bToBeDestroyed = true;
			// Shadows are render components of their own and are unregistered explicitly alongside
			// the destroy flag.
			xBraazletFlyW.rcShadow.Unregister();
			xAmaletFlyW.rcShadow.Unregister();
			xBrandFlyW.rcShadow.Unregister();
			xGaantletFlyW.rcShadow.Unregister();
			xCrownFlyW.rcShadow.Unregister();
		}

		public void SpawnVine(ushort iID, Vector2 v2Spot, byte byDir)
		{
			_EnemySpells_GiantVineSlam obj = (_EnemySpells_GiantVineSlam)Program.game._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySpells_GiantVineSlam, xOwner, v2Spot, false);
			obj.SetInfo(xOwner.xBaseStats.iATK / 2, byDir, new Vector2(0.5f));
			obj.iBitColliderLayer = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
			obj.xPriorityTarget = xPlayerLockedOnto;
			obj.xAttackPhasePlayer.xStats.fKnockBack = 15f;
			obj.xAttackPhasePlayer.xStats.bDontTriggerPlayerInvincibility = true;
			obj.xAttackPhasePlayer.xStats.bForceShortStunTime = true;
			// The vine's animation is offset by 20 plus its current direction, so the direction
			// chosen in SetInfo is kept.
			byte byAnimationDirection = obj.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
			obj.xRenderComponent.SwitchAnimation((ushort)(20 + byAnimationDirection));
			// Clients receive the id, position and direction so they can spawn the same vine under
			// the same id.
			SendClientInstruction(21, new float[4] { iID, v2Spot.X, v2Spot.Y, byDir });
		}
	}
}
