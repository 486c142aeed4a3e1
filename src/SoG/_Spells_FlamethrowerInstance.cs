/*
 * Runs a channeled flame spray bound to one player's entity. Init resolves the caster from a
 * network message. Update advances a tick counter: it registers the attack phases at tick 12,
 * spawns particles through CreateEffect, periodically clears hit lists, and ends or extends the
 * channel. ClientUpdate reproduces only the particle side, chosen by the caster's active
 * animation. InstructionsFromServer sets bMoving, which Update and CreateEffect both read, and
 * OnDestroy tells clients to dispose and restores the caster's animation and stats. The two attack
 * phases are never created here, so they must be assigned before Update or OnDestroy runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _Spells_FlamethrowerInstance : ISpellInstance
    {
		#region Members

		public AttackPhase xAttackPhaseEnemy;
		public AttackPhase xAttackPhaseEnvironment;
		public BaseStats.BuffFloat xDeBuff;
		
		public PlayerView xPlayer;
			
		public Vector2 v2Direction = Vector2.Zero;
		public Vector2 v2Dir;
		public SoundSystem.CueWrapper cueFireLoop;

		private Vector2 v2PlayerPosLast;
		public int iInitialDamage;
		public float fCSPDFactor = 1f;
		/// <summary>
		/// Length of the channel, counted in iInFlamesCounter steps rather than raw ticks. At power
		/// 4 and above it is raised each time the channel is extended.
		/// </summary>
		public int iChannelTime = 40;
		public int iExistTimer;
		private int iInFlamesCounter;
		private int iSpawnedEffects;
		public bool bMoving;
		private bool bInFlames;
		
		private float fHitResetCounter;
		
		/// <summary>
		/// Particles that follow the caster's movement. Only effects spawned at power 3 or higher
		/// are added.
		/// </summary>
		private List<SortedAnimated> lxTrackedEffects = new List<SortedAnimated>();
		
		#endregion
		
		public _Spells_FlamethrowerInstance()
		{
			// Init on a client reads the caster's connection ID first, so the host sends it.
			bSendOwnerID = true;
		}
		
		#region Init
		
		/// <summary>
		/// Reads p_afInitFloats[0] as the power level and p_afInitFloats[2] as the speed factor.
		/// The Int64 must be the first thing read from msg.
		/// </summary>
		public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
			Program.GetTheGame().xSoundSystem.PlayCue("Fireball", this);
			iPowerLevel = (int)p_afInitFloats[0];
			
			Int64 lePlayerID = msg.ReadInt64();
			if (Program.GetTheGame().dixPlayers.ContainsKey(lePlayerID))
			{
				xSpellOwner = Program.GetTheGame().dixPlayers[lePlayerID].xEntity;
				xPlayer = Program.GetTheGame().dixPlayers[lePlayerID];
				v2Direction = Utility.AnimationDirectionToVector2(xPlayer.xEntity.byAnimationDirection);
				
				v2PlayerPosLast = xSpellOwner.xTransform.v2Pos;
			}
			else
			{
				// An unknown player ID marks the instance for destruction. It also skips reading
				// fCSPDFactor, which then keeps its default of 1.
				bToBeDestroyed = true;
				return;
			}
			
			fCSPDFactor = p_afInitFloats[2];
		}
		
		#endregion

		#region Update
		
		public override void Update()
        {
			if (bToBeDestroyed)
			{
				return;
			}
			
			// The first tick re-takes the owner's position, so any movement between Init and now
			// is not applied to effects.
			if (iExistTimer == 0)
			{
				v2PlayerPosLast = xSpellOwner.xTransform.v2Pos;
			}


			// At power 3 and above, live tracked particles move by 80% of the caster's
			// displacement. A 10-unit step moves them 8. Destroyed ones are dropped; the i-- keeps
			// the loop from skipping the next entry.
			if (iPowerLevel >= 3 && xSpellOwner.xTransform.v2Pos != v2PlayerPosLast)
			{
				Vector2 v2Diff = xSpellOwner.xTransform.v2Pos - v2PlayerPosLast;
				
				for (int i = 0; i < lxTrackedEffects.Count; i++)
				{
					if (lxTrackedEffects[i].bToBeDestroyed)
					{
						lxTrackedEffects.RemoveAt(i--);
						continue;
					}
					
					lxTrackedEffects[i].xRenderComponent.xTransform.v2Pos += v2Diff * 0.8f;
				}
				
				v2PlayerPosLast = xSpellOwner.xTransform.v2Pos;

				// Colliders 0 and 1 of both phases are kept on the caster's current movement
				// layers while the caster moves.
				xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xAttackPhaseEnemy.lxCurrentColliders[1].ibitLayers =
																	 xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers =
																 	 xAttackPhaseEnvironment.lxCurrentColliders[1].ibitLayers =
							xPlayer.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
			}
			
			++iExistTimer;	
			
			// Both branches do the same thing: at tick 12 the hitboxes go live and flames start,
			// whatever the power level.
			if (iPowerLevel < 3 && iExistTimer == 12)
			{
				xAttackPhaseEnemy.RegisterCurrent();
				xAttackPhaseEnvironment.RegisterCurrent();
				
				bInFlames = true;
			}
			
			if (iPowerLevel >= 3 && iExistTimer == 12)
			{
				xAttackPhaseEnemy.RegisterCurrent();
				xAttackPhaseEnvironment.RegisterCurrent();	
				
				bInFlames = true;
			}
			if (iExistTimer == 30)
			{
				xPlayer.xEntity.bMoveCancelable = true;
			}
			
			if (xPlayer != null)
			{
				if (bInFlames)
				{
					CreateEffect();
				}
				
				if (bInFlames)
				{
					// While moving, the channel counter advances only on even ticks, so a moving
					// caster channels about twice as long.
					if (bMoving == false || (iExistTimer % 2) == 0)
					{
						++iInFlamesCounter;
					}
					
					fHitResetCounter += fCSPDFactor;
				}
				
				// Each tick adds fCSPDFactor, and reaching 6 lets enemies be hit again at the
				// initial damage. With a factor of 1.5 that happens every 4 ticks. While moving,
				// only the last step is undone, so the counter stays near 6 and triggers on the
				// first stationary tick.
				if (fHitResetCounter >= 6f)
				{
					if (bMoving == false)
					{
						fHitResetCounter -= 6f;
						
						xAttackPhaseEnemy.lxHitEntities.Clear();
					
						xAttackPhaseEnemy.xStats.iBaseDamage = iInitialDamage ;
					}
					else
					{	
						fHitResetCounter -= fCSPDFactor;
					}
				}
				
				
				// Integer remainder makes this true at tick 2 (−18 % 18 is 0) and then at ticks
				// 20, 38, 56 and so on. At those ticks environment objects can be hit again.
				if (((iExistTimer - 20) % 18) == 0)
				{
					xAttackPhaseEnvironment.lxHitEntities.Clear();
				}
				
				if (iInFlamesCounter >= iChannelTime)
				{
					if (iPowerLevel <= 2)
					{
						xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(1008 + xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
					
						bToBeDestroyed = true;
					}
					else if (iPowerLevel == 3)
					{
						xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(1020 + xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
					
						bToBeDestroyed = true;
					}
					else
					{
						// At power 4 and above the channel continues while the caster has EP. It
						// ends as soon as EP is zero or less.
						if (((PlayerEntity)xSpellOwner).xBaseStats.iEP <= 0)
						{
							bToBeDestroyed = true;
							return;
						}
						else
						{
							// The variables are divided by 10. Duration is further divided by the
							// speed factor and multiplied by 60 before being added. A duration
							// variable of 5 with factor 1 adds 30. The cost is never below 1.
							float fDuration = SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_ContinuousDuration) / 10f;
							fDuration = fDuration / fCSPDFactor;
							
							float fCost = SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_ContinuousCost) / 10f;
							if (fCost < 1f)
							{
								fCost = 1f;
							}
							((PlayerEntity)xSpellOwner).xBaseStats.RemoveEP((int)fCost);
							
							iChannelTime = iChannelTime + (int)(fDuration * 60f);
						}
					}
				}
				
				// Leaving both animation ranges, for example through a cancel, destroys the spell
				// at once.
				if (Utility.IsWithinRange(
                    xPlayer.xEntity.xRenderComponent.iActiveAnimation, 1000, 1007) == false &&
				   Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation

                                        , 1012, 1019) == false)
				{
					bToBeDestroyed = true;
					return;
				}
			}
			else
			{
				bToBeDestroyed = true;
			}
        }
		
		public override void ClientUpdate()
		{
			if (bToBeDestroyed)
			{
				return;
			}
			
			// Same particle drag as in Update, but without touching collider layers.
			if (iPowerLevel >= 3 && xSpellOwner.xTransform.v2Pos != v2PlayerPosLast)
			{
				Vector2 v2Diff = xSpellOwner.xTransform.v2Pos - v2PlayerPosLast;
				
				for (int i = 0; i < lxTrackedEffects.Count; i++)
				{
					if (lxTrackedEffects[i].bToBeDestroyed)
					{
						lxTrackedEffects.RemoveAt(i--);
						continue;
					}
					
					lxTrackedEffects[i].xRenderComponent.xTransform.v2Pos += v2Diff * 0.8f;
				}
				
				v2PlayerPosLast = xSpellOwner.xTransform.v2Pos;

			}
			
			// Particles spawn through the whole of the 1004–1007 and 1016–1019 ranges. In
			// 1012–1015 they spawn only after the rendered frame passes 4.
			if (Utility.IsWithinRange(
                    xPlayer.xEntity.xRenderComponent.iActiveAnimation, 1004, 1007) == true ||
				   Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation

                                        , 1016, 1019) == true)
			{
				CreateEffect();
			}
			else if (Utility.IsWithinRange(
                    xPlayer.xEntity.xRenderComponent.iActiveAnimation, 1012, 1015) == true &&
					xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 4)
			{
				CreateEffect();
			}
			
		}
		
		public void CreateEffect()
		{
			// The loop sound starts on the first particle and lasts until OnDestroy stops it.
			if (cueFireLoop == null)
			{
				cueFireLoop = Program.game.xSoundSystem.PlayCue("Flamethrower_Loop", xPlayer.xEntity.xTransform);
			}
			Vector2 v2Offset;
			bool bClear = true;
			
			// fSpray in [0,1) maps to a rotation between −45° and +45°. The ±0.2 applied to
			// directions 1 and 3 at power 3+ shifts that to −27°..+63° or −63°..+27°.
			float fSpray = (float)CAS.RandomInVisual.NextDouble();
			
			// Speed lies in [0.8, 1.7). Directions 0 and 2 add 0.15.
			float fVelocity = (float)CAS.RandomInVisual.NextDouble() * 0.9f + 0.8f;
							
			
			
			if (xPlayer.xEntity.byAnimationDirection == 0)
			{
				if (iPowerLevel < 3)
				{
					v2Offset = new Vector2(0f, -12f);
				}
				else
				{
					v2Offset = new Vector2(0f, -18f);
				}
				
				bClear = false;
				fVelocity += 0.15f;
			}
			else if (xPlayer.xEntity.byAnimationDirection == 1)
			{
				if (iPowerLevel < 3)
				{
					v2Offset = new Vector2(14f, -9f);
				}
				else
				{
					v2Offset = new Vector2(11f, -15f);
				}
			}
			else if (xPlayer.xEntity.byAnimationDirection == 2)
			{
				if (iPowerLevel < 3)
				{
					v2Offset = new Vector2(0f, 4f);
				}
				else
				{
					v2Offset = new Vector2(1f, -7f);
				}
				
				fVelocity += 0.15f;
				bClear = false;
			}
			else
			{
				if (iPowerLevel < 3)
				{
					v2Offset = new Vector2(-12f, -9f);
				}
				else
				{
					v2Offset = new Vector2(-9f, -15f);
				}
			}
			
			Vector2 v2Vel = v2Direction;
			
			float fModuli = 1f;
			
			if (iPowerLevel >= 3)
			{
				if (xPlayer.xEntity.byAnimationDirection == 1)
				{
					fSpray += 0.2f;
				}
				else if (xPlayer.xEntity.byAnimationDirection == 3)
				{
					fSpray -= 0.2f;
				}
				
			
				if (xPlayer.xEntity.byAnimationDirection == 0)
				{
					fModuli = 0.97f;
				}
				else
				{
					fModuli = 1.01f;
				}
			}
			
			
			v2Vel = Utility.RotateDirectionVector(
				v2Vel, -MathHelper.PiOver4 + MathHelper.PiOver2 * fSpray);
			
			SortedAnimated.SortedAnimatedEffects efType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleSmall;
			
			if (iPowerLevel == 3 && CAS.RandomInVisual.Next(3) == 0)
			{
				efType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleMedium;
			}
			
			// A moving caster at power 3 skips 75 of every 100 draws on average. Those that
			// survive use the moving variants and scale fModuli by 0.8.
			if (iPowerLevel == 3 && bMoving == true)
			{
				if (CAS.RandomInVisual.Next(100) < 75)
				{
					return;
				}
					
				if (efType == SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleSmall)
				{
					efType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleSmallMoving;
				}
				else
				{
					efType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleMediumMoving;
				}
				
				fModuli = fModuli * 0.8f;
			}
			
			// Power 4 picks medium blue two times in three and big blue otherwise, replacing any
			// earlier choice.
			if (iPowerLevel == 4)
			{
				if (CAS.RandomInVisual.Next(3) <= 1)
				{
					efType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleMediumBlue;
				}
				else
				{
					efType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleBigBlue;
				}
			}
			
			_Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimated(v2Offset + xPlayer.xEntity.xTransform.v2Pos, efType,
                                           v2Vel * fVelocity, 60, 0, bClear == true ? new Vector2(0.98f * fModuli, 0.95f) : new Vector2(0.95f, 0.98f * fModuli)));
			
			// Drawn 8 units above the caster's virtual height.
			xEffect.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight + 8f;
			
			++iSpawnedEffects;
			
			if (iPowerLevel >= 3 && (iSpawnedEffects % 5) < 5)
			{
				lxTrackedEffects.Add(xEffect);
			}
			
		}
		
		#endregion
		
		#region OnAttackHit
		
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			
		}
		
		#endregion
        #region MultiplayerStuff

        /// <summary>
        /// ID 0 disposes the instance; 1 and 2 set and clear bMoving. Any other ID is ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
			if (byInstructionID == 0)	//Dispose over the network
			{
				bToBeDestroyed = true;
			}
			else if (byInstructionID == 1)
			{
				bMoving = true;
			}
			else if (byInstructionID == 2)
			{
				bMoving = false;
			}
        }
		
		/// <summary>
		/// Instruction 0 goes to clients before local teardown, which matches the dispose case in
		/// InstructionsFromServer.
		/// </summary>
		public override void OnDestroy()
        {
			SendClientInstruction(0);
			
			xAttackPhaseEnemy.UnregisterCurrent();
			xAttackPhaseEnvironment.UnregisterCurrent();
			
			if (xPlayer != null)
			{
				xPlayer.xEntity.xBaseStats.iArbitraryPoise = 0;
				
				// Each channel animation range is mapped to its follow-up: 1000–1007 becomes
				// 1008+direction, and 1012–1019 becomes 1020+direction. Any other animation is
				// left as it is.
				if (Utility.IsWithinRange(
                    xPlayer.xEntity.xRenderComponent.iActiveAnimation, 1000, 1007) == true)
				{
					xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(1008 + xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
				}
				else if (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation
                    , 1012, 1019) == true)
				{
					xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(1020 + xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
				}
				
				xPlayer.xEntity.xBaseStats.RemoveTrackedMovespeedBuff(xDeBuff, false);
			}
			
			// Clearing the cue after Stop keeps a later CreateEffect call from treating the sound
			// as still playing.
			if (cueFireLoop != null)
			{
				cueFireLoop.Stop();
				cueFireLoop = null;
			}
			
			base.OnDestroy();
        }
		
        #endregion
		
    }
}
