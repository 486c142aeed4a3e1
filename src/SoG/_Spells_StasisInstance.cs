/*
 * Freezes one enemy in stasis for a timed span and then restores it. Init finds the target from
 * the spawn parameters and calls Spawn, which adds glowing overlays, makes the enemy untargetable
 * and immovable, switches off its combat and attack colliders, and puts a proxy entity in its
 * place to take hits. Update counts ticks in iExistTimer, draws sparkles and warning flashes, and
 * calls Wake when time runs out. A hit, a cutscene or a game-state interrupt also calls Wake. Wake
 * undoes each change Spawn made, and the server forwards Wake and WakeSoon to clients as
 * instructions 0 and 1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class _Spells_StasisInstance : ISpellInstance
	{
		public Enemy xEnemy;
		/// <summary>
		/// Ticks since Spawn, compared against WakeTime; WakeSoon may push it forward.
		/// </summary>
		public int iExistTimer;
		public float fAccumulatedDamage;
		public int iEnemyHPLastFrame;
		public int iDetonationCounter;
		public float fDownDistancePerTick;
		public float fAddYOffset;
		public SortedAnimated xBlade;
		public int iMaxAmount;
		public int iTimesHit;
		public int iNextFlash;
		public bool bSetToDisappear;
		/// <summary>
		/// Movement collider weight saved by Spawn so Wake can restore it; -1 means the enemy had
		/// no movement collider.
		/// </summary>
		public float fTrueColliderWeight;
		/// <summary>
		/// When set, WakeTime is fixed at 60 ticks and the expiry flashes are suppressed.
		/// </summary>
		public bool bTemporary;
		public StasisRenderComponent rcStasisEnemyOverlay;
		public DeligateEntity xHitForwardFiesta;

		public static Texture2D txPreIcon;

		/// <summary>
		/// Attackbox colliders that Spawn switched off, so Wake re-enables exactly these and no
		/// others.
		/// </summary>
		public List<Collider> lcolDisabledColliders = new List<Collider>();
		public List<StasisRenderComponent> lrcBonusStasisComponents = new List<StasisRenderComponent>();

		public static void LoadTextures(ContentManager Content)
		{
			txPreIcon = Content.Load<Texture2D>("Sprites/Spells/Stasis/Select");
		}

		public float WakeTime
		{
			get
			{
				// Seconds are multiplied by 60 to get ticks. For example, a base of 3 s, 1 s per
				// level and power level 2 give 180 + 120 = 300 ticks.
				float fResult = (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_StasisBaseDurationInSeconds) * 60) + (iPowerLevel * SpellVariable.Get(SpellVariable.Handle.Spells_Utility_StasisPerLevelDurationInSeconds) * 60);
				// Bosses (any category other than Normal) and elites each get their own
				// multiplier, and a boss never gets the elite one. A boss modifier of 0.5 would
				// turn 300 into 150.
				if (xEnemy.xEnemyDescription.enCategory != EnemyDescription.Category.Normal)
				{
					fResult *= SpellVariable.Get(SpellVariable.Handle.Spells_Utility_StasisDurationModifier_VersusBosses);
				}
				else if (xEnemy.xBehaviour.bIsElite)
				{
					fResult *= SpellVariable.Get(SpellVariable.Handle.Spells_Utility_StasisDurationModifier_VersusElites);
				}

				fResult *= xEnemy.xBaseStats.fStasisModifier;
				if (bTemporary)
				{
					// A temporary stasis ignores every modifier above.
					fResult = 60;
				}
				return fResult;
			}
		}

		/// <summary>
		/// Wakes every active Stasis Instance that has the Enemy as its Target.
		/// </summary>
		/// <param name="xEnemy">Enemy that has to be broken out of stasis</param>
		public static void BreakStasisOnEnemy(Enemy xEnemy)
		{
			foreach (ISpellInstance curInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
			{
				// Instances already flagged for destruction are skipped. Wake also returns early
				// for them.
				if (curInst is _Spells_StasisInstance && !curInst.bToBeDestroyed && (curInst as _Spells_StasisInstance).xEnemy == xEnemy)
				{
					(curInst as _Spells_StasisInstance).Wake();
				}
			}
		}

		public static void BreakStasisIfAny()
		{
			foreach (ISpellInstance curInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
			{
				if (curInst is _Spells_StasisInstance && !curInst.bToBeDestroyed)
				{
					(curInst as _Spells_StasisInstance).Wake();
				}
			}
		}

		public static _Spells_StasisInstance GetActiveInstanceIfAny()
		{
			_Spells_StasisInstance xResult = null;
			foreach (ISpellInstance curInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
			{
				// Returns the first match in dictionary enumeration order, or null. Instances that
				// WakeSoon has marked to disappear count as inactive.
				if (curInst is _Spells_StasisInstance && !curInst.bToBeDestroyed && !(curInst as _Spells_StasisInstance).bSetToDisappear)
				{
					xResult = curInst as _Spells_StasisInstance;
					break;
				}
			}
			return xResult;
		}

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			// Parameter 0 is the enemy's key in dixEnemyList and parameter 1 is the power level.
			// If the enemy is gone, the instance destroys itself without Spawn, so none of the
			// stasis state is set up.
			ushort usEnemyndex = (ushort)p_afInitFloats[0];
			iPowerLevel = (int)p_afInitFloats[1];
			if (Program.game.dixEnemyList.ContainsKey(usEnemyndex))
			{
				xEnemy = Program.game.dixEnemyList[usEnemyndex];
				Spawn();
			}
			else
			{
				bToBeDestroyed = true;
				return;
			}
		}

		public void Spawn()
		{
			Game1 xGame = Program.game;
			SortedAnimated xTarget = xGame._EffectMaster_AddEffect(new SortedAnimated(Utility.PointToVector2(xEnemy.xRenderComponent.GetBounds().Center), SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_StasisEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			// Offsets the effect's virtual height by the Y gap between the enemy's position and
			// the bounds centre where the effect sits, so the effect's draw order follows the
			// enemy's.
			xTarget.xRenderComponent.fVirtualHeight = xEnemy.xRenderComponent.fVirtualHeight - 5 + (xEnemy.xRenderComponent.xTransform.v2Pos.Y - xTarget.xRenderComponent.xTransform.v2Pos.Y);

			rcStasisEnemyOverlay = new StasisRenderComponent(xEnemy.xTransform.v2Pos, xEnemy.xRenderComponent, xEnemy.xRenderComponent.GetCurrentAnimation().iRenderedFrame);
			Program.game.xRenderMaster.RegisterSortedRenderComponent(rcStasisEnemyOverlay);
			rcStasisEnemyOverlay.fVirtualHeight += 1;
			Rectangle recBox = xEnemy.xRenderComponent.GetBounds();
			// Passes the reciprocal of the bounds size. For example, 32x48 bounds give (0.03125,
			// about 0.0208).
			rcStasisEnemyOverlay.xGlowParams = new GlowParameters(Color.White, new Vector2(1f / recBox.Width, 1f / recBox.Height), 0f, 2,1f,0.5f,0.25f);
			rcStasisEnemyOverlay.xGlowParams.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
			rcStasisEnemyOverlay.xGlowParams.bControlsOverridden = false;
			if(xEnemy.enType == EnemyCodex.EnemyTypes.Ghosty || xEnemy.enType == EnemyCodex.EnemyTypes.GhostShip_Hauntie)
			{//they are more alpha, so we need to cheat here, because 0.25 cutoff makes them literally vanish, so I made them 0.8
				rcStasisEnemyOverlay.fAlphaCutoff = 0.8f;
			}
			// Attached parts get their own overlays so they freeze along with the body. Only
			// animated and static components can be copied.
			List<RenderComponent> allAttachedRenderComps = xEnemy.xBehaviour.GetAttachedRendercomponents();
			if(allAttachedRenderComps != null)
			{
				foreach(RenderComponent renCom in allAttachedRenderComps)
				{
					StasisRenderComponent tempRenCom;
					if(renCom is AnimatedRenderComponent)
					{
						tempRenCom = new StasisRenderComponent(renCom.xTransform.v2Pos, (AnimatedRenderComponent) renCom, renCom.AsAnimated().GetCurrentAnimation().iRenderedFrame);
					}
					else if(renCom is StaticRenderComponent)
					{
						tempRenCom = new StasisRenderComponent(renCom.xTransform.v2Pos, (renCom as StaticRenderComponent));
					}
					else
					{
						continue; //this is not a renderstate we can handle
					}
					Program.game.xRenderMaster.RegisterSortedRenderComponent(tempRenCom);
					tempRenCom.fVirtualHeight += 1;
					Rectangle boxr = renCom.GetBounds();
					tempRenCom.xGlowParams = new GlowParameters(Color.White, new Vector2(1f / boxr.Width, 1f / boxr.Height), 0f, 2,1f,0.5f,0.25f);
					tempRenCom.xGlowParams.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
					tempRenCom.xGlowParams.bControlsOverridden = false;
					lrcBonusStasisComponents.Add(tempRenCom);
				}
			}

			IEffect xGhostImage = xGame._EffectMaster_AddEffect(new VFX_GenericGhostImage(xEnemy.xTransform.v2Pos, xEnemy.xRenderComponent, Color.White, 0.1f, 1f, 0.02f));
			xGhostImage.xRenderComponent.fVirtualHeight += 2;

			xEnemy.bInStasis = true;

			Program.game.xSoundSystem.PlayCue("Stasis", xEnemy.xTransform.v2Pos);
			Program.game.xSoundSystem.PlayCue("PerfectGuard", xEnemy.xTransform.v2Pos);

			// Enemy sounds stay paused until Wake resumes them.
			Program.game.xSoundSystem.PauseCuesOfEntity(xEnemy);

			//create ForwardToTarget
			xHitForwardFiesta = new DeligateEntity();
			xHitForwardFiesta.enEntityType = IEntity.EntityType.CreateHitEffectOnHit;
			xHitForwardFiesta.lxOnHitByAttackDelegates.Add(new DeligateEntity.OnHitByAttackDelegate(OnHitByAttack));
			foreach(Collider curCol in xEnemy.xCollisionComponent.lxHitboxColliders)
			{
				Collider temp = curCol.Clone(xEnemy.xTransform);
				temp.xOwnerObject = xHitForwardFiesta;
				temp.xBaseStats = null;
				temp.xAttackPhase = null;
				xHitForwardFiesta.xCollisionComponent.AddHitboxCollider(temp, Collider.ColliderLayers.Enemies);
			}
			if(xEnemy.xCollisionComponent.xMovementCollider != null)
			{
				fTrueColliderWeight = xEnemy.xCollisionComponent.xMovementCollider.fWeight;
				// The huge weight keeps other movers from pushing the frozen enemy.
				xEnemy.xCollisionComponent.xMovementCollider.fWeight = 100000f;
			}
			else
			{
				fTrueColliderWeight = -1;
			}
			xEnemy.xBaseStats.bUntargetable = true;
			xEnemy.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
			// An attack in progress is unregistered here. Wake registers it again if the enemy is
			// still in that attack phase.
			if(xEnemy.xAttackPhase != null && xEnemy.xAttackPhase.bInAttackPhase)
			{
				xEnemy.xAttackPhase.UnregisterCurrent();
			}

			// The enemy's live attack hitboxes are switched off and recorded so Wake can switch
			// the same ones back on.
			foreach(Collider curCol in xGame.xCollisionMaster.lxAttackboxColliders)
			{
				if(curCol.bIsActive && curCol.xOwnerObject == xEnemy)
				{
					curCol.bIsActive = false;
					lcolDisabledColliders.Add(curCol);
				}
			}
			xEnemy.xBehaviour.OnStasisEnter();
		}

		public override void ClientUpdate()
		{
			base.ClientUpdate();
			Update();
		}

		public void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
			// The enemy's own attacks hitting the proxy must not break the stasis.
			if(xAtPhase.xOwner == xEnemy)
			{
				return;
			}
			Wake();
		}

		public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
		{
			Wake();
		}

		public void WakeSoon()
		{
			// Sets the timer to 30 ticks before expiry. On a client, half the network delay
			// (capped at 10) is taken off, so a 24-frame delay gives an offset of 20. The timer
			// only ever moves forward: if it is already past that point, it is left alone.
			int iDelayOffset = 30;
			if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				iDelayOffset -= Math.Min(CAS.ClientDelayInFrames / 2, 10);
			}
			if(iExistTimer < (WakeTime - iDelayOffset))
			{
				iExistTimer = (int)(WakeTime - iDelayOffset);
			}
			// Setting this makes GetActiveInstanceIfAny skip the instance while the countdown
			// finishes.
			bSetToDisappear = true;
			SendClientInstruction(1);

			return;
		}

		public void Wake()
		{
			// This guard makes Wake run once, even though hits, interrupts, cutscenes, expiry and
			// server instructions can all reach it.
			if(bToBeDestroyed)
			{
				return;
			}
			Program.game.xSoundSystem.ResumeCuesOfEntity(xEnemy);

			xEnemy.bInStasis = false;
			bToBeDestroyed = true;
			xEnemy.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
			xEnemy.xBaseStats.bUntargetable = false;
			if(xEnemy.xAttackPhase != null && xEnemy.xAttackPhase.bInAttackPhase)
			{
				xEnemy.xAttackPhase.RegisterCurrent();
			}
			foreach(Collider curCol in (lcolDisabledColliders))
			{
				curCol.bIsActive = true;
			}
			if(fTrueColliderWeight >= 0)
			{
				xEnemy.xCollisionComponent.xMovementCollider.fWeight = fTrueColliderWeight;
			}

			Game1 xGame = Program.game;
			Watchers.FadeAwayInPixelExplosion xWatch = (Watchers.FadeAwayInPixelExplosion)xGame._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(xEnemy.xRenderComponent, 0, 2, 0.95f, 5, 15, true), true);
			Program.game.xSoundSystem.PlayCue("Wisp_ProjectileHit", xEnemy.xTransform.v2Pos);
			Program.game.xSoundSystem.PlayCue("StasisBreak", xEnemy.xTransform.v2Pos);
			xHitForwardFiesta.xCollisionComponent.UnregisterAll();
			rcStasisEnemyOverlay.CleanUp();
			rcStasisEnemyOverlay.Unregister();
			foreach(StasisRenderComponent renCom in lrcBonusStasisComponents)
			{
				// Only the giant worm types also get the pixel fade on their attached parts.
				if(xEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm || xEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor)
				{
					Watchers.FadeAwayInPixelExplosion xWatchCopy = (Watchers.FadeAwayInPixelExplosion)xGame._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(renCom.GetSourceRendercomponent(), 0, 2, 0.95f, 5, 15, true), true);
				}
				renCom.CleanUp();
				renCom.Unregister();
			}
			// Tells clients to run Wake as well. InstructionsFromServer maps 0 to Wake and 1 to
			// WakeSoon.
			SendClientInstruction(0);
			xEnemy.xBehaviour.OnStasisExit();
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if(byInstructionID == 0)
			{
				Wake();
			}
			else if(byInstructionID == 1)
			{
				WakeSoon();
			}
			return;
		}

		public override void Update()
		{
			if(bToBeDestroyed)
			{
				return;
			}
			if(Program.game.xCutsceneMaster.bInCutscene)
			{
				Wake();
				return;
			}
			rcStasisEnemyOverlay.xGlowParams.Update();
			// The overlay is re-prerendered whenever the source's animation or frame no longer
			// matches the prerendered one.
			if(rcStasisEnemyOverlay.xARC.iActiveAnimation != rcStasisEnemyOverlay.iPrerenderedAnimation || rcStasisEnemyOverlay.recPrerenderedFrame != rcStasisEnemyOverlay.xARC.GetCurrentAnimation().recCurrentFrame)
			{
				rcStasisEnemyOverlay.AnimationChanged();
			}
			foreach(StasisRenderComponent renCom in lrcBonusStasisComponents)
			{
				renCom.xGlowParams.Update();
				if(renCom.GetSourceRendercomponent() is AnimatedRenderComponent)
				{
					AnimatedRenderComponent arc = renCom.GetSourceRendercomponent() as AnimatedRenderComponent;
					if(arc.iActiveAnimation != renCom.iPrerenderedAnimation || renCom.recPrerenderedFrame != arc.GetCurrentAnimation().recCurrentFrame)
					{
						renCom.AnimationChanged();
					}
				}
			}
			// Every fifth tick, and only while the enemy is visible with a real texture, a rising
			// sparkle spawns at a random point inside the enemy's approximate box, converted to
			// world space.
			if(iExistTimer % 5 == 0)
			{

				if(xEnemy.xRenderComponent.fAlpha > 0 && xEnemy.xRenderComponent.GetCurrentAnimation().txTexture != RenderMaster.txNullTex)
				{
					Microsoft.Xna.Framework.Vector2 v2Temp = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid - xEnemy.xEnemyDescription.v2ApproximateSize / 2;
					v2Temp.X += CAS.RandomInVisual.Next((int)xEnemy.xEnemyDescription.v2ApproximateSize.X);
					v2Temp.Y += CAS.RandomInVisual.Next((int)xEnemy.xEnemyDescription.v2ApproximateSize.Y);
					v2Temp += xEnemy.xRenderComponent.v2OffsetRenderPos + xEnemy.xTransform.v2Pos + xEnemy.v2AnimationSpecificDamageNumberPosOffset;
					_Effect_MovingAnimated xSparkle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Temp, SortedAnimated.SortedAnimatedEffects.Glitter_Small, new Vector2(0, -0.25f), 20, 4));
					xSparkle.bMoveOffsetNotPosition = true;
					// Adds the Y gap between the enemy and the sparkle to the virtual height, so a
					// sparkle placed higher up still draws in front of the enemy.
					xSparkle.xRenderComponent.fVirtualHeight = xEnemy.xRenderComponent.fVirtualHeight + 3 + (xEnemy.xTransform.v2Pos.Y - v2Temp.Y);
				}
			}

			int iTimeRemaining = (int)(WakeTime - iExistTimer);
			// Once fewer than 50 ticks remain, ghost images of the enemy and its parts flash as a
			// warning. iNextFlash is tested before it is decremented, so a reset to 8 fires again
			// 9 ticks later.
			if(iNextFlash-- <= 0 && iTimeRemaining<50 && !bTemporary)
			{
				Game1 xGame = Program.game;
				IEffect xGhostImage = xGame._EffectMaster_AddEffect(new VFX_GenericGhostImage(xEnemy.xTransform.v2Pos, xEnemy.xRenderComponent, Color.White, 0.1f, 1f, 0f));
				xGhostImage.xRenderComponent.fVirtualHeight += 2;
				foreach (StasisRenderComponent renCom in lrcBonusStasisComponents)
				{
					xGhostImage = xGame._EffectMaster_AddEffect(new VFX_GenericGhostImage(renCom.GetSourceRendercomponent().xTransform.v2Pos, renCom.GetSourceRendercomponent(), Color.White, 0.1f, 1f, 0f));
					xGhostImage.xRenderComponent.fVirtualHeight += 2;
				}
				if (iTimeRemaining > 50)
				{
					iNextFlash = 15;
				}
				else
				{
					iNextFlash = 8;
				}
			}
			iExistTimer++;
			// Only the server or a single-player game ends the stasis on time. A client keeps it
			// for 15 extra ticks so that the server's Wake instruction normally arrives first.
			if(iExistTimer >= WakeTime && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				Wake();
				return;
			}
			if(iExistTimer >= WakeTime + 15)
			{
				Wake();
				return;
			}
			return;
		}

		public override void UpdatePosition()
		{
			// The instance stays where it is; the enemy it holds is what matters.
			return;
		}

		public override void OnDestroy()
		{
			// The blade effect is flagged for removal only when one is set.
			if(xBlade != null)
			{
				xBlade.bToBeDestroyed = true;
			}
			base.OnDestroy();
		}
	}
}
