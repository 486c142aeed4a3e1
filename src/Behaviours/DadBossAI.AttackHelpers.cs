/*
 * Helpers for the boss behaviour that spawn its attacks, warnings and visual effects and keep some
 * fight state between calls. Most attack methods create a spell through
 * _EntityMaster_AddSpellInstance, then overwrite its speed, colliders and stats, scaling damage
 * from xOwner.xBaseStats.iATK and often limiting it to recHomeRectangle. Network role decides the
 * flow: some methods return early on clients, and others send a client instruction or message so
 * clients can rebuild the same attack. PrepareForFireballRow stores lanes in dsoVariables, and
 * CreateFireballWarnings reads them back, so it has to run first. FireMeteor registers each fire
 * in lxActiveFires with FiresAdded as its callback, and FiresAdded and IceAdded let fire and ice
 * within 35 units of each other cancel out.
 */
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
		/// <summary>
		/// Holds the two sprites of one ice patch. FiresAdded measures distance from the bottom
		/// sprite only, then switches both sprites to animation 2 together.
		/// </summary>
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

		/// <summary>
		/// Fight states for the boss; DoSlashInCutscene sets Cutscene_SwordSwing.
		/// </summary>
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

		/// <summary>
		/// An iPart of 1 plays the triangle sheet and resets iSpellCastEffectCounter to 1; any
		/// other value plays the circle sheet. Both clamp on their last frame and start at the
		/// owner's position, with virtual heights of 15 and -7.
		/// </summary>
		public void CreateSpellCastEffect(int iPart)
		{
			if (iPart == 1)
			{
				iSpellCastEffectCounter = 1;
				Dictionary<ushort, Animation> dictionary = new Dictionary<ushort, Animation>();
				dictionary[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SpellcastEffect/Triangle"), new Vector2(29f, 54f), 4, 9, 58, 58, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dictionary)).xRenderComponent.fVirtualHeight = 15f;
			}
			else
			{
				Dictionary<ushort, Animation> dictionary2 = new Dictionary<ushort, Animation>();
				dictionary2[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SpellcastEffect/Circle"), new Vector2(29f, 54f), 4, 8, 58, 58, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dictionary2)).xRenderComponent.fVirtualHeight = -7f;
			}
		}

		/// <summary>
		/// Starts the cutscene sword swing by setting the action, resetting the spin counter,
		/// setting spin state 20 and animation 51, and setting the owner's bUpdateInCutscene flag.
		/// </summary>
		public void DoSlashInCutscene()
		{
			enCurrentAction = Action.Cutscene_SwordSwing;
			iSwordSpinCounter = 0;
			iSwordSpinState = 20;
			xOwner.xRenderComponent.SwitchAnimation(51);
			xOwner.bUpdateInCutscene = true;
		}

		/// <summary>
		/// Moves all five artifact render components to the above-sorted list. Unregister comes
		/// before each registration so a component changes lists instead of being added twice.
		/// </summary>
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

		/// <summary>
		/// Counterpart of RegisterArtifactsAsAboveSorted: moves the same five components back to
		/// the sorted render list, using the same unregister-then-register order.
		/// </summary>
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

		/// <summary>
		/// Builds a stationary damaging area shaped like rec from a gas cloud spell, then covers
		/// the rectangle with burning-ground sprites that fade out at about the time the cloud is
		/// destroyed.
		/// </summary>
		public void CreateBurningGround_Rectangle(Rectangle rec)
		{
			// Both velocity values are zero, so the cloud does not drift away from the rectangle.
			float fVelocity = 0f;
			float velocityMultiplier = 0f;
			// The same 600 is passed to the spell, to iDestroyAt and to the sprite fade-outs, so
			// the visuals and the hit area end together.
			int iDuration = 600;
			_EnemySpells_GasCloud xCloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_GasCloud, xOwner, new Vector2(-100f, -100f), true, new float[1] { iDuration });
			xCloud.DisableNetwork();
			xCloud.fVelocity = fVelocity;
			xCloud.fVelocityMultiplier = velocityMultiplier;
			xCloud.iDestroyAt = iDuration;
			BoxCollider boxCollider = new BoxCollider(rec);
			// The cloud's first player collider is swapped for a box of rec. Unregistering before
			// the swap and registering after it keeps the attack phase registered with the new
			// collider and not the old one.
			xCloud.xAttackPhasePlayer.UnregisterCurrent();
			xCloud.xAttackPhasePlayer.lxCurrentColliders[0] = boxCollider;
			boxCollider.xAttackPhase = xCloud.xAttackPhasePlayer;
			xCloud.xAttackPhasePlayer.RegisterCurrent();
			// Damage uses integer division, so an ATK of 30 gives 7, and any ATK under 4 gives 0.
			xCloud.afCloudParameters = new float[2]
			{
				xOwner.xBaseStats.iATK / 4,
				120f
			};
			xCloud.Setup();
			// Sprites go on a 5-unit grid that reaches 6 units past each edge. For rec.X 100 and
			// width 20, i takes 94, 99 … 124, which gives seven columns.
			for (int i = rec.X - 6; i < rec.Right + 6; i += 5)
			{
				for (int j = rec.Y - 6; j < rec.Bottom + 6; j += 5)
				{
					SortedAnimated.SortedAnimatedEffects enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnA;
					// Next(3) picks variant A for 0, C for 1 and B for 2.
					switch (CAS.RandomInVisual.Next(3))
					{
					case 2:
						enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnB;
						break;
					case 1:
						enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnC;
						break;
					}
					// Each sprite is moved up to 5 units in a random direction so the grid does
					// not look regular.
					Vector2 v2Pos = new Vector2(i, j) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 5f;
					SortedAnimated sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, enAnimation));
					// Up to 19 random extra units are added to each fade-out so the sprites do not
					// all disappear on the same update.
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(sortedAnimated.xRenderComponent, 15, iDuration + CAS.RandomInVisual.Next(20), sortedAnimated), false);
					sortedAnimated.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
				}
			}
		}

		public void CreateBurningGround_Circle(Vector2 v2Pos, float fRadius)
		{
		}

		/// <summary>
		/// Picks which 20-unit lanes of the home rectangle get fireballs. The lane count rounds up,
		/// so a height of 130 gives 6 lanes with 10 left over, which makes 7.
		/// </summary>
		public void PrepareForFireballRow()
		{
			int iLaneHeight = 20;
			int iLaneCount = recHomeRectangle.Height / iLaneHeight;
			if (recHomeRectangle.Height % iLaneHeight > 0)
			{
				iLaneCount++;
			}
			List<int> liLanes = new List<int>();
			// The first and last lanes are always included.
			liLanes.Add(0);
			liLanes.Add(iLaneCount - 1);
			// About 85% of lanes are filled, minus the two edge lanes already added. With 7 lanes,
			// (int)5.95 is 5, so 3 random interior lanes are drawn from 1–5 without repeats.
			int iLanesToAdd = (int)(iLaneCount * 0.85f);
			iLanesToAdd -= 2;
			List<int> liFreeLanes = new List<int>();
			for (int i = 1; i < iLaneCount - 1; i++)
			{
				liFreeLanes.Add(i);
			}
			while (iLanesToAdd > 0)
			{
				int index = CAS.RandomInLogic.Next(liFreeLanes.Count);
				liLanes.Add(liFreeLanes[index]);
				liFreeLanes.RemoveAt(index);
				iLanesToAdd--;
			}
			liLanes.Sort();
			int iRun = 0;
			int iPrevLane = liLanes[0];
			// After sorting, iRun counts consecutive neighbours. When it reaches 4 (five lanes in
			// a row), the fifth lane is removed and the count restarts from the lane before it, so
			// every five-lane stretch keeps a gap.
			for (int j = 1; j < liLanes.Count; j++)
			{
				iRun = ((liLanes[j] == iPrevLane + 1) ? (iRun + 1) : 0);
				iPrevLane = liLanes[j];
				if (iRun == 4)
				{
					liLanes.RemoveAt(j--);
					iPrevLane = liLanes[j];
					iRun = 0;
				}
			}
			// CreateFireballWarnings reads FireballLanes back. FiredFireballs is reset so a new
			// row starts at zero.
			dsoVariables["FireballLanes"] = liLanes;
			dsoVariables["FiredFireballs"] = 0;
			// The client payload is the lane count followed by each lane index, e.g. lanes 0, 2, 6
			// are sent as 3, 0, 2, 6.
			float[] afLanes = new float[liLanes.Count + 1];
			afLanes[0] = liLanes.Count;
			for (int k = 0; k < liLanes.Count; k++)
			{
				afLanes[k + 1] = liLanes[k];
			}
			SendClientInstruction(12, afLanes);
		}

		/// <summary>
		/// Draws one warning box for each lane stored by PrepareForFireballRow, placed relative to
		/// GauntletTargetPos, and shows it for iDelay.
		/// </summary>
		public void CreateFireballWarnings(int iDelay)
		{
			int iLaneHeight = 20;
			Vector2 v2TargetPos = (Vector2)dsoVariables["GauntletTargetPos"];
			List<int> liLanes = (List<int>)dsoVariables["FireballLanes"];
			for (int i = 0; i < liLanes.Count; i++)
			{
				// The lane offset uses a literal 20 that matches iLaneHeight. Change both
				// together.
				Vector2 v2Origin = v2TargetPos + new Vector2(10f, liLanes[i] * 20);
				// The box starts 10 units left of the target, is 30 wider than the home rectangle
				// and is centred on the lane. With target (50,100) and lane 3, the origin is
				// (60,160) and the box is (40,150,W+30,20).
				Rectangle rectangle = new Rectangle((int)v2Origin.X - 20, (int)v2Origin.Y - iLaneHeight / 2, recHomeRectangle.Width + 30, iLaneHeight);
				BoxCollider tarCol = new BoxCollider(rectangle);
				Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher(tarCol, Color.OrangeRed, iDelay, 4f, 0.25f, 8f, 6, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer));
			}
		}

		/// <summary>
		/// Bounces the thrown blade off whatever it hit by reflecting BrandAim around the collision
		/// normal.
		/// </summary>
		public void SwordMovementCollision(CollisionData xCollisionData)
		{
			Vector2 v2Aim = (Vector2)dsoVariables["BrandAim"];
			// The sum of the absolute component differences must be at least 2 to bounce. With aim
			// (1,0) against normal (-1,0) it is 2, so the blade bounces. With aim (0.7,-0.7)
			// against normal (0,-1) it is 1, so the blade does not bounce.
			if (MathHelper.Distance(v2Aim.X, xCollisionData.v2CollisionNormal.X) + MathHelper.Distance(v2Aim.Y, xCollisionData.v2CollisionNormal.Y) >= 2f)
			{
				// The reversed aim is mirrored across the normal angle, giving normal − (in −
				// normal). In a head-on hit the two angles are equal, so the difference is 0 and
				// the new angle is the normal's.
				float fInAngle = Utility.Vector2ToRadiansReverse(-v2Aim);
				float fNormalAngle = Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);
				float fAngleDiff = fInAngle - fNormalAngle;
				float fRadians = fNormalAngle - fAngleDiff;
				v2Aim = Utility.RadiansToVector2(fRadians);
				dsoVariables["BrandAim"] = v2Aim;
				CAS.SoundSystem.PlayCue("Dad_LightningBladeBounce", xBrandFlyW.RenderedPosition);
				// The spark is drawn 2 to 3 units ahead along the new aim, so it shows the
				// direction the blade leaves in.
				_Spells_ChainLightningInstance.SimulateEffect(xBrandFlyW.xArc.xTransform.v2Pos + v2Aim * 2f, xBrandFlyW.xArc.xTransform.v2Pos + v2Aim * 3f, true, true, 0f, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent);
			}
		}

		/// <summary>
		/// Spawns ten small hearts at one origin with velocities v2Dir×0 through v2Dir×9, so they
		/// spread into a line along v2Dir. The first heart does not move.
		/// </summary>
		public void CreateThrowIndicatorEffect(Vector2 v2Origin, Vector2 v2Dir)
		{
			for (int i = 0; i < 10; i++)
			{
				_Effect_MovingAnimated xHeart = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2Dir * i, 24, 12));
				xHeart.xRenderComponent.fScale = 0.4f;
			}
			Program.game.xSoundSystem.PlayCue("DalbedexPlotting", xOwner.xTransform.v2Pos);
		}

		/// <summary>
		/// Runs only when not a client. The bullet has network updates turned off, and this method
		/// sends nothing to clients.
		/// </summary>
		public void FireMegaBullet(Vector2 v2Origin, Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				return;
			}
			// Values are passed in the creation array and then also assigned to the matching
			// fields below.
			_EnemySpells_PhasemanMegabullet xBullet = (_EnemySpells_PhasemanMegabullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_PhasemanMegaBullet, xOwner, v2Origin, true, new float[6]
			{
				fVelocity,
				fAcceleration,
				iSurviveTime,
				1f,
				v2Direction.X,
				v2Direction.Y
			});
			xBullet.bSendNetworkUpdates = false;
			xBullet.xSpellOwner = xOwner;
			xBullet.iOverrideDifficulty = 0;
			xBullet.fVelocity = fVelocity;
			xBullet.v2Direction = v2Direction;
			((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
			// The bullet's collision layers are copied from the owner's movement collider.
			xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			xBullet.xAttackPhasePlayer.xStats.fKnockBack = 50f;
			// The bullet hits for twice ATK, and the bullets it spawns use plain ATK.
			xBullet.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 2;
			xBullet.iDamageOfSpawnedBullets = xOwner.xBaseStats.iATK;
			xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
			xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			xBullet.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
			xBullet.bInheritShieldProperties = true;
			xBullet.iDestroyAt = iSurviveTime;
			xBullet.fAcceleration = fAcceleration;
			xBullet.recOnlyActivateWithin = recHomeRectangle;
			xBullet.bSpawnedBulletsDoNotColliderWithEnvironment = true;
			xBullet.xRenderComponent.SwitchAnimation(0);
			xBullet.xRenderComponent.fVirtualHeight = 200f;
			// The bullet starts at virtual height 200 and gets an AdjustVirtualHeight watcher on
			// its render component.
			Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(xBullet.xRenderComponent, 10, 200f, 0f, 20));
		}

		/// <summary>
		/// An iID of ushort.MaxValue means "allocate a new ID". A client returns unless an ID is
		/// given, so it only fires with an ID supplied from elsewhere.
		/// </summary>
		public void FireDelayedHomingBullet(PlayerView xTarget, Vector2 v2Origin, Vector2 v2Dir, float fStartVelocity, float fAfterAimVelocity, ushort iID = ushort.MaxValue)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && iID == ushort.MaxValue)
			{
				return;
			}
			if (iID == ushort.MaxValue)
			{
				// Takes the next shared spell ID and advances the pool. The ushort cast wraps
				// 65535 back to 0.
				ushort iPooledID = ISpellInstance.iIDPool;
				ISpellInstance.iIDPool = (ushort)(iPooledID + 1);
				iID = iPooledID;
			}
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				// The server sends the target's player number, the ID, the origin, the direction
				// and both speeds, so the bullet can be created with the same ID.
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
		/// Creates the homing bullet with a given ID and no parameter array, aiming it at the given
		/// transform.
		/// </summary>
		public void FireDelayedHomingBullet(Vector2 v2Origin, Vector2 v2Dir, float fMaxVelocity, float fAfterAimVelocity, TransformComponent xAimTowards, ushort iID)
		{
			Vector2 v2Pos = v2Origin;
			_EnemySpells_DelayedHomingBullet xBullet = (_EnemySpells_DelayedHomingBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySpells_DelayedHomingBullet, xOwner, v2Pos, false);
			xBullet.xSpellOwner = xOwner;
			xBullet.fVelocityAfterAim = fAfterAimVelocity;
			xBullet.fVelocityAtStart = fMaxVelocity;
			xBullet.v2MoveDir = v2Dir;
			xBullet.xAimTowards = xAimTowards;
			// The bullet uses a freeze time of 10, an aim time of 50 and a destroy time of 600.
			xBullet.iFreezeTime = 10;
			xBullet.iAimTime = 50;
			((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
			xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
			xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			xBullet.xAttackPhasePlayer.xStats.fKnockBack = 10f;
			xBullet.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
			xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
			xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			xBullet.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
			xBullet.iDestroyAt = 600;
			xBullet.recOnlyActivateWithin = recHomeRectangle;
			// In RogueLike mode only, the environment attack phase is unregistered.
			if (CAS.GameMode == StateMaster.GameModes.RogueLike)
			{
				xBullet.xAttackPhaseEnvironment.UnregisterCurrent();
			}
			xBullet.xRenderComponent.SwitchAnimation(0);
			xBullet.xRenderComponent.fVirtualHeight = 200f;
			Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(xBullet.xRenderComponent, 10, 200f, 0f, 180));
		}

		/// <summary>
		/// Fires one spark from the amulet flyer's position toward the locked-on player. Nothing
		/// happens on a client or when no player is locked on.
		/// </summary>
		public void FireWispProjectile(float fDir)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || xPlayerLockedOnto == null)
			{
				return;
			}
			Vector2 v2Direction = Utility.RadiansToVector2(fDir);
			float fMaxVelocity = 4f;
			float fTargetDistance = 30f;
			// The extra delay is 80% of the worst client frame delay, capped at 10 and truncated.
			// A delay of 8 gives 6, and a delay of 20 gives 10.
			int iMaximumExtraDelay = (int)Math.Min(10f, CAS.FrameDelayOfWorstClient * 0.8f);
			// Retargets are 2 plus difficulty, capped at 4. Difficulty 0 gives 2, 1 gives 3, and 2
			// or more gives 4.
			int iMaxRetargets = Math.Min(2 + CAS.DifficultySetting, 4);
			_EnemySpells_BallSparkSpark xSpark = (_EnemySpells_BallSparkSpark)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_BallSpark, xOwner, xAmaletFlyW.RenderedPosition, true, new float[6] { fMaxVelocity, fTargetDistance, fDir, iMaximumExtraDelay, iMaxRetargets, 100f });
			xSpark.xSpellOwner = xOwner;
			xSpark.fMaxVelocity = fMaxVelocity;
			xSpark.fCurrentVelocity = fMaxVelocity;
			xSpark.v2Direction = v2Direction;
			xSpark.iMaxRetargets = iMaxRetargets;
			xSpark.iExtraRetargetDelay = iMaximumExtraDelay;
			((SphereCollider)xSpark.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 8f;
			xSpark.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			// Clears the bits of the masking constant from the layers copied from the owner.
			xSpark.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers &= -1073741825;
			xSpark.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			xSpark.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
			xSpark.xAttackPhasePlayer.xStats.fKnockBack = 10f;
			xSpark.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
			xSpark.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			xSpark.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			xSpark.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.6f;
			// The knockback direction stays at the launch direction wherever the spark later
			// steers.
			xSpark.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
			xSpark.fTargetDistance = fTargetDistance;
			xSpark.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			// The spark's virtual height is added to the owner's, not replacing it.
			xSpark.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
			xSpark.xRenderComponent.SwitchAnimation(0);
			xSpark.xTargetActor = xPlayerLockedOnto;
		}

		/// <summary>
		/// Drops a meteor at v2LoLOPos and records its fire so ice can put it out. A pRainCounter
		/// of -1 uses iGauntletCounter.
		/// </summary>
		public void FireMeteor(Vector2 v2LoLOPos, int pRainCounter = -1)
		{
			float fVelocity = 4f;
			// The launch delay grows with network lag. A worst delay of 20 gives 30 + 10 = 40,
			// using integer division.
			int iDelay = 30 + iWorstNetworkDelay / 2;
			int iRainCounter = ((pRainCounter == -1) ? iGauntletCounter : pRainCounter);
			_EnemySpells_ZhamlaMeteorInstance xMeteor = (_EnemySpells_ZhamlaMeteorInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_ZhamlaMeteorInstance, xOwner, v2LoLOPos, false, new float[4]
			{
				fVelocity,
				0f,
				iDelay,
				iRainCounter
			});
			int iBaseDamage = xOwner.xBaseStats.iATK;
			xMeteor.xSpellOwner = xOwner;
			xMeteor.fVelocity = fVelocity;
			xMeteor.iDelayBeforeGo = iDelay;
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				// Clients cut up to 8 frames of their own delay from the wait.
				xMeteor.iDelayBeforeGo -= Math.Min(CAS.ClientDelayInFrames, 8);
			}
			// The meteor's direction is left or right, chosen at random.
			xMeteor.v2Direction = ((CAS.RandomInVisual.Next(2) != 0) ? new Vector2(-1f, 0f) : new Vector2(1f, 0f));
			xMeteor.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
			xMeteor.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			xMeteor.xAttackPhasePlayer.xStats.fKnockBack = 34f;
			xMeteor.xAttackPhasePlayer.xStats.iBaseDamage = iBaseDamage;
			xMeteor.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;
			xMeteor.iParentRainCounter = iRainCounter;
			xMeteor.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Fire;
			xMeteor.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Magical;
			xMeteor.xAttackPhasePlayer.xStats.iBreakingPower = 10;
			xMeteor.xRenderComponent.fVirtualHeight = 0f;
			xMeteor.xRenderComponent.bReSortHeight = true;
			xMeteor.Setup();
			// Burn damage is 75% of ATK, truncated. An ATK of 30 gives 22. It is set after Setup.
			xMeteor.iBurnDamage = (int)(iBaseDamage * 0.75f);
			xMeteor.xDependencyDeclaration = new _EnemySpells_ZhamlaMeteorInstance.Dependencies();
			// The fire is registered and given FiresAdded as its callback, which links it to the
			// ice handling below.
			lxActiveFires.Add(xMeteor.xDependencyDeclaration);
			xMeteor.xDependencyDeclaration.delMethodToRun = FiresAdded;
			// Clients receive the position and rain counter through instruction 22.
			SendClientInstruction(22, new float[3] { v2LoLOPos.X, v2LoLOPos.Y, iRainCounter });
		}

		/// <summary>
		/// Callback for a fire in lxActiveFires. Dependencies.CurrentCaller tells it which fire ran
		/// it. Every ice patch whose bottom sprite is within 35 units of that fire's cloud switches
		/// to animation 2 and is dropped from lxActiveIces.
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
				float fDX = v2Pos.X - v2Pos2.X;
				float fDY = v2Pos.Y - v2Pos2.Y;
				float fRadius = 35f;
				// Comparing squared distances avoids a square root: 35² is 1225.
				if (fDX * fDX + fDY * fDY < fRadius * fRadius)
				{
					lxActiveIces[i].xBottomIce.xRenderComponent.AsAnimated().SwitchAnimation(2);
					lxActiveIces[i].xTopIce.xRenderComponent.AsAnimated().SwitchAnimation(2);
					// i-- makes the loop recheck the slot the next ice patch moved into.
					lxActiveIces.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// Mirror of FiresAdded: every fire within 35 units of the new ice fades its effects over
		/// 4, has its cloud prepared for destruction and is removed from the list. The ice itself
		/// is not added to lxActiveIces here. With a fire at (0,0), ice at (20,25) gives 1025 &lt;
		/// 1225 and puts it out, while ice at (25,25) gives 1250 and does not.
		/// </summary>
		public void IceAdded(Vector2 v2IcePos)
		{
			for (int i = 0; i < lxActiveFires.Count; i++)
			{
				Vector2 v2Pos = lxActiveFires[i].xCloud.xTransform.v2Pos;
				Vector2 v2Ice = v2IcePos;
				float fDX = v2Pos.X - v2Ice.X;
				float fDY = v2Pos.Y - v2Ice.Y;
				float fRadius = 35f;
				if (!(fDX * fDX + fDY * fDY < fRadius * fRadius))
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

		/// <summary>
		/// Moves the five artifacts to (-1000,0) and flags them for destruction, then flags the
		/// five flyers and unregisters their shadows. Vector2 is a struct, so the chained
		/// assignment gives each transform its own copy.
		/// </summary>
		public void RemoveAllArtifacts()
		{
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
			xBraazletFlyW.rcShadow.Unregister();
			xAmaletFlyW.rcShadow.Unregister();
			xBrandFlyW.rcShadow.Unregister();
			xGaantletFlyW.rcShadow.Unregister();
			xCrownFlyW.rcShadow.Unregister();
		}

		/// <summary>
		/// Spawns a vine slam with the given ID, dealing half ATK and aimed at the locked-on
		/// player, then sends the ID, position and direction to clients.
		/// </summary>
		public void SpawnVine(ushort iID, Vector2 v2Spot, byte byDir)
		{
			_EnemySpells_GiantVineSlam xSlam = (_EnemySpells_GiantVineSlam)Program.game._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySpells_GiantVineSlam, xOwner, v2Spot, false);
			xSlam.SetInfo(xOwner.xBaseStats.iATK / 2, byDir, new Vector2(0.5f));
			xSlam.iBitColliderLayer = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
			xSlam.xPriorityTarget = xPlayerLockedOnto;
			xSlam.xAttackPhasePlayer.xStats.fKnockBack = 15f;
			xSlam.xAttackPhasePlayer.xStats.bDontTriggerPlayerInvincibility = true;
			xSlam.xAttackPhasePlayer.xStats.bForceShortStunTime = true;
			byte byAnimationDirection = xSlam.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
			// The animation index is 20 plus the direction of the current animation.
			xSlam.xRenderComponent.SwitchAnimation((ushort)(20 + byAnimationDirection));
			SendClientInstruction(21, new float[4] { iID, v2Spot.X, v2Spot.Y, byDir });
		}
	}
}
