/*
 * A projectile that travels in straight dashes. It flies at full speed until it has covered about
 * fTargetDistance, then brakes to a stop. The server then aims it at xTargetActor, pauses, and
 * launches it again, up to iMaxRetargets times. The server decides every state change and sends
 * numbered instructions that InstructionsFromServer replays on clients: 0 retarget, 1 reflect, 2
 * target lost, 3 destroy, 4 game-over tip. A perfect guard by a player reflects it toward its
 * caster, or toward a shuffled pick of nearby enemies, with more damage and speed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class _EnemySpells_BallSparkSpark : ISpellInstance
	{
		public AttackPhase xAttackPhasePlayer;

		public AttackPhase xAttackPhaseEnvironment;

		public WorldActor xTargetActor;

		public int iExistTimer;

		public float fCurDir;

		public int iReTargets;

		private int iCounter;

		private int iState;

		private bool bReflected;

		public int iExtraRetargetDelay;

		public int iClientDelayToCover;

		protected bool bInDelayUpdate;

		public int iMaxRetargets;

		public Vector2 v2Direction = Vector2.Zero;

		private float fMaximumAllowedLocalDistance = 5f;

		public float fMaxVelocity = 3f;

		public int iDestroyAt = 100;

		public float fCurrentVelocity = 3f;

		private Vector2 v2ChosenNextDir = Vector2.Zero;

		public float fTargetDistance = 80f;

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			// The init floats are, in order: speed, dash distance, an animation-direction byte,
			// extra pause frames and the retarget limit. Current and maximum speed start equal.
			fCurrentVelocity = (fMaxVelocity = p_afInitFloats[0]);
			fTargetDistance = p_afInitFloats[1];
			v2Direction = Utility.AnimationDirectionToVector2((byte)p_afInitFloats[2]);
			iExtraRetargetDelay = (int)p_afInitFloats[3];
			iMaxRetargets = (int)p_afInitFloats[4];
			iClientDelayToCover = CAS.ClientDelayInFrames;
		}

		public void DoTargetEffect(Vector2 v2Dir)
		{
			// Spawns ten particles whose velocities are v2ChosenNextDir times 0 to 9, so they
			// spread out along the new heading.
			for (int i = 0; i < 10; i++)
			{
				_Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, v2ChosenNextDir * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				xEffect.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos + new Vector2(0f, 0f);
				xEffect.xRenderComponent.fScale = 0.6f;
			}
		}

		public override void ClientUpdate()
		{
			Update();
			// While iClientDelayToCover is above zero, each call runs a second Update, so the
			// client moves at double rate for ClientDelayInFrames frames. bInDelayUpdate stops
			// that inner Update from nesting again.
			if (iClientDelayToCover > 0 && !bInDelayUpdate)
			{
				bInDelayUpdate = true;
				Update();
				iClientDelayToCover--;
				bInDelayUpdate = false;
			}
		}

		public override void Update()
		{
			float fBrake = 0.94f;
			// With the defaults, 80 / 3 gives 26 frames at full speed before braking starts.
			int iFullSpeedFrames = (int)(fTargetDistance / fMaxVelocity);
			iCounter++;
			// When the target dies on the server, iReTargets jumps to 100. This makes the braking
			// test below false while iMaxRetargets is smaller, so the spark keeps flying at 2 or
			// more. Clients are told through instruction 2.
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xTargetActor != null && xTargetActor.xBaseStats.iHP <= 0)
			{
				iReTargets = 100;
				if (fCurrentVelocity < 2f)
				{
					fCurrentVelocity = 2f;
				}
				SendClientInstruction(2);
				xTargetActor = null;
			}
			if (iState == 0)
			{
				// Braking scales speed by 0.94 per frame, then by 0.94 squared (about 0.884) once
				// six more frames pass. Without braking, a ghost image is left every fourth frame,
				// green when normal and blue once reflected.
				if (iCounter > iFullSpeedFrames && iReTargets < iMaxRetargets)
				{
					fCurrentVelocity *= fBrake;
					if (iCounter > iFullSpeedFrames + 6)
					{
						fCurrentVelocity *= fBrake;
					}
				}
				else if (iCounter % 4 == 0)
				{
					if (!bReflected)
					{
						Game1 game = Program.game;
						float fStartAlpha = 0.4f;
						float fAlphaChange = -0.1f;
						game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, Color.LightGreen, 0.03f, fStartAlpha, fAlphaChange));
					}
					else
					{
						Game1 game2 = Program.game;
						float fStartAlpha = 0.4f;
						float fAlphaChange = -0.1f;
						game2._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, Color.LightBlue, 0.03f, fStartAlpha, fAlphaChange));
					}
				}
				// Once speed drops to 0.5 or below, the spark stops moving and the server switches
				// it to the aiming pause, state 1.
				if (fCurrentVelocity > 0.5f)
				{
					xTransform.v2Pos += v2Direction * fCurrentVelocity;
				}
				else
				{
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						iState = 1;
						iCounter = 0;
						// The measured distance to the target becomes the dash length, which sets
						// the next dash's full-speed frame count.
						v2ChosenNextDir = Utility.Normalize(xTargetActor.xTransform.v2Pos - xTransform.v2Pos);
						fTargetDistance = Vector2.Distance(xTargetActor.xTransform.v2Pos, xTransform.v2Pos);
						DoTargetEffect(v2ChosenNextDir);
						SendClientInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2ChosenNextDir.X, v2ChosenNextDir.Y, fTargetDistance);
					}
					else
					{
						// Clients never enter state 1 on their own. They stay still until
						// instruction 0 arrives.
						fCurrentVelocity = 0f;
					}
				}
				// iCounter resets at each retarget, so this only fires after 200 frames in state 0
				// without one.
				if (iCounter == 200 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
				{
					bToBeDestroyed = true;
				}
			}
			else if (iCounter >= 20 + iExtraRetargetDelay)
			{
				// State 1 waits 20 + iExtraRetargetDelay frames, then launches along the chosen
				// direction at full speed and counts one retarget.
				if (xAttackPhasePlayer != null)
				{
					xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2ChosenNextDir;
				}
				fCurrentVelocity = fMaxVelocity;
				v2Direction = v2ChosenNextDir;
				iState = 0;
				iCounter = 0;
				iReTargets++;
			}
		}

		public override void UpdatePosition()
		{
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			// Mirrors the server's switch to state 1. The counter starts at 80% of the client
			// delay, which shortens the client's pause.
			if (byInstructionID == 0)
			{
				xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
				v2ChosenNextDir = new Vector2(afParams[2], afParams[3]);
				fTargetDistance = afParams[4];
				DoTargetEffect(v2ChosenNextDir);
				iState = 1;
				iCounter = (int)(CAS.ClientDelayInFrames * 0.8f);
			}
			else if (byInstructionID == 1)
			{
				// Mirrors a reflection, with the same reversed direction, the server's speeds and
				// a counter of 20.
				xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
				v2Direction *= -1f;
				fCurrentVelocity = afParams[2];
				fMaxVelocity = afParams[3];
				bReflected = true;
				iCounter = 20;
			}
			else
			{
				if (byInstructionID == 2)
				{
					// The client uses 200 where the server uses 100. Either value stops braking
					// while iMaxRetargets is below it.
					iReTargets = 200;
					if (fCurrentVelocity < 2f)
					{
						fCurrentVelocity = 2f;
					}
					return;
				}
				if (byInstructionID == 3)
				{
					bToBeDestroyed = true;
					xTransform.v2ServerPos = xTransform.v2Pos;
				}
				else if (byInstructionID == 4)
				{
					SetGameOverTip();
				}
			}
		}

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			// A reflected spark ignores dynamic environment objects and hits that carry no stats.
			if (xBaseStats != null)
			{
				bDidHitMonster = true;
				if (bReflected && xBaseStats.xOwner is DynamicEnvironment)
				{
					return;
				}
			}
			else if (bReflected)
			{
				return;
			}
			// Only a shielded hit on a target with a perfect-guard bonus reflects. Every other hit
			// goes to the final branch.
			if (xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
			{
				if (xSpellOwner != null && (xSpellOwner as WorldActor).xBaseStats.bDisableUltimateGuardOnPerfectGuard)
				{
					(xSpellOwner as WorldActor).xBaseStats.bUltimateGuard = false;
				}
				Vector2 v2Facing = Utility.AnimationDirectionToVector2((xBaseStats.xOwner as PlayerEntity).byAnimationDirection);
				Vector2 v2Reflected = v2Direction - 2f * (Vector2.Dot(v2Direction, v2Facing) * v2Facing);
				v2Reflected.Normalize();
				// From here the attack phase hits enemies instead of players and neutrals. Base
				// damage is multiplied by 5 in both difficulty branches.
				xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
				xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
				xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
				if (GameSessionData.iBaseDifficulty == 0)
				{
					xAttackPhasePlayer.xStats.iBaseDamage *= 5;
				}
				else
				{
					xAttackPhasePlayer.xStats.iBaseDamage *= 5;
				}
				bReflected = true;
				if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player && (xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.WispShield))
				{
					xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
				}
				v2Direction *= -1f;
				// The caster is kept before ownership passes to the guarding entity, so it can
				// become the new target.
				Enemy owner = xSpellOwner as Enemy;
				xSpellOwner = xBaseStats.xOwner;
				iDestroyAt += 300;
				if (fCurrentVelocity < 2f)
				{
					fCurrentVelocity = 2f;
				}
				// Setting iReTargets to -1 adds one more retarget to the budget. Extra speed and a
				// counter of 20 start the new run.
				iReTargets = -1;
				fMaxVelocity += 2f;
				iCounter = 20;
				SendClientInstruction(1, xTransform.v2Pos.X, xTransform.v2Pos.Y, fCurrentVelocity, fMaxVelocity);
				bReflected = true;
				// Aims back at the caster if it is not being destroyed. Otherwise the first of the
				// shuffled enemies within 300 is taken. If there are none, iReTargets becomes 10,
				// which stops braking when iMaxRetargets is 10 or less.
				if (!owner.bToBeDestroyed)
				{
					xTargetActor = owner;
					return;
				}
				List<Enemy> lxEnemies = Program.GetTheGame()._Enemies_GetEnemiesByDistanceToHitbox(xTransform.v2Pos, 300f, false);
				Utility.ShuffleList(lxEnemies, CAS.RandomInLogic);
				bool bFoundTarget = false;
				foreach (Enemy item in lxEnemies)
				{
					xTargetActor = item;
					bFoundTarget = true;
					break;
				}
				if (!bFoundTarget)
				{
					iReTargets = 10;
				}
			}
			else
			{
				// An unguarded hit ends the spark, sets the game-over hint locally and sends it to
				// clients with instruction 4.
				bToBeDestroyed = true;
				SetGameOverTip();
				SendClientInstruction(4);
			}
		}

		public void SetGameOverTip()
		{
			Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBWisp01");
		}

		public override void OnDestroy()
		{
			_ = bDidHitMonster;
			// Eight burst particles alternate between the A and B textures. Each gets a random
			// direction and a speed from 1 to 2.
			for (int i = 0; i < 8; i++)
			{
				Animation anim;
				if (i % 2 == 0)
				{
					anim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Sphere/Projectile/ParticleA"), new Vector2(4f, 4f), 6, 7, 8, 8, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true);
				}
				else
				{
					anim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Sphere/Projectile/ParticleB"), new Vector2(4f, 4f), 6, 6, 8, 8, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true);
				}
				Vector2 v2Drift = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				float fSpeed = (float)CAS.RandomInVisual.NextDouble() * 1f + 1f;
				Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos, anim, v2Drift * fSpeed, 40, 0, new Vector2(0.96f), RenderMaster.SubRenderLayer.Unregistered));
			}
			// Clients are told to destroy it, and both attack phases are unregistered before the
			// base cleanup runs.
			SendClientInstruction(3);
			xAttackPhasePlayer.UnregisterCurrent();
			xAttackPhaseEnvironment.UnregisterCurrent();
			base.OnDestroy();
		}
	}
}
