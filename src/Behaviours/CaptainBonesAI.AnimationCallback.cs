/*
 * Reacts to animation-event callbacks of the boss by testing the event's first alterable value: 0
 * starts a melee slash, 1 a spell charge, 2 the spell release, 3 detaches the head, 4 and 5 play a
 * flash and the death effect, 6 and 7 hide and show the shadow. Branches share fields:
 * bHeadSeparated, set in 3, moves the effects of 1 and 2 onto the head, and cueChargeLoop is
 * started in 1 and stopped in 1 and 2. iSpellChosen and enQueueAction pick the spell and its
 * count. Hitboxes and projectiles are made only off the client, with instructions sent to clients.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using Microsoft.Xna.Framework.Content;
using System.Net.Sockets;

namespace Behaviours
{
    public partial class CaptainBonesAI : EnemyBehaviour
	{
		/// <summary>
		/// Each branch compares afAlterableValues[0] of the triggering event exactly with a whole
		/// number, so the animation data decides which step runs; a value that matches none of 0 to
		/// 7 does nothing.
		/// </summary>
		public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
		{
			// Idle -> Wind up melee attack
			if(xIns.xEvent.afAlterableValues[0] == 0)
			{
				
				// Melee Atk phase start (Mkay, this was complicated)
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    // During the curse cutscene the slash visual below still plays, but no hitbox
                    // is created, so the swing deals no damage.
                    if (!bCurseCutscene)
                    {
                        // The hitbox is centred 20 units ahead of the boss in its facing direction
                        // and 10 units up; it takes the boss's ATK and the collider layer
                        // currently set on xSwordSlaveEntity, so it hits on the same layer as that
                        // sword entity.
                        SoG._EnemySpells_ArbitraryCircularExplosion xAtk = SoG.Program.game._Spells_CreateArbitraryCircularExplosion(
                            xOwner.xTransform.v2Pos + SoG.Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 20.0f + new Vector2(0, -10),
                            35, xOwner.xBaseStats.iATK, 15, xOwner, xSwordSlaveEntity.xCollisionComponent.ibitCurrentColliderLayer, true);

                        // Both the attack and knockback directions are forced to the facing
                        // direction instead of being worked out from the explosion centre, so a
                        // player is pushed straight along the swing.
                        xAtk.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = xAtk.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = SoG.Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                        // Together with the override above, a shield only blocks when held against
                        // the swing's direction, and shield redistribution of knockback is limited
                        // to perfect guards.
                        xAtk.xAttackPhasePlayer.xStats.bOnlyShieldAgainstOverrideDirection = true;
                        xAtk.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = SoG.AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;
                        
                    }
                }

				// Visual
				SoG.Animation xAtkEffect = new SoG.Animation(3, 3,
					SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Sword/Slash"),
					new Vector2(50, 80), 4, 3, 106, 108, 0, 0, 8, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);
				// Animation direction 3 mirrors the slash sprite; branches 1 and 2 treat the same
				// value as the mirrored case when choosing their offsets.
				if (xOwner.byAnimationDirection == 3) { xAtkEffect.enSpriteEffect = SpriteEffects.FlipHorizontally; }
				// The effect is placed at the boss's position at this moment and is not attached
				// to its transform, so it stays where the swing began if the boss moves.
				SoG.IEffect xAtkEffectRef = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAtkEffect));
				xAtkEffectRef.xRenderComponent.fVirtualHeight = -4.0f;

				// Prep
				v2TargetOst = Vector2.Zero;
				// Clearing the target offset and fading the indicator ends the aiming of the
				// previous action before the swing; iSubtleMovementCounter restarts from zero here
				// and again when a charge begins.
				FadeOutTargetIndicator();
                iSubtleMovementCounter = 0;

				return;
			}

			else if (xIns.xEvent.afAlterableValues[0] == 1)
			{

                // Not in cutscene?
                if (bCurseCutscene)
                {
                    // In the cutscene neither the charge visual nor its looping sound is started.
                    return;
                }


                // Visual
                string sDebugString = "Teal";
                // The colour suffix picks between the Teal and Red sprite sheets; only spell 1,
                // the ghost summon, uses Red, and branch 2 chooses its explosion sheet by the same
                // rule so the blast matches the charge.
                if (iSpellChosen == 1) { sDebugString = "Red"; }
				// Keys 0, 1 and 2 hold the charge, finish and blast animations that
				// CreateChameleon receives as one multi-animation effect; the default charge
				// animation carries instructions that fire AlterBasicAnimation on frame 1 and
				// ContinueAnimFunction at its end.
				Dictionary<ushort, SoG.Animation> dixChargeAnims = new Dictionary<ushort, SoG.Animation>();
				Vector2 v2HorizontalOst = new Vector2(0, 0);

				if (!bHeadSeparated)
				{
					// Charge
					dixChargeAnims[0] = new SoG.Animation(0, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/Charge" + sDebugString),
					new Vector2(23, 112), 4, 3, 21, 59, 94, 0, 11, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true,
					new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.PlayFrame, 1.0f), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.AlterBasicAnimation, 1.0f)),
					new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.ContinueAnimFunction, 1.0f)));

					// During a mid attack the charge is replaced by a looping version whose only
					// instruction plays sound 11 on frame 17, so it has no end event of its own to
					// move the effect on.
					if (enCurrentAction == Action.DuringMidAttack)
					{
						// Charge
						dixChargeAnims[0] = new SoG.Animation(0, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/Charge" + sDebugString),
						new Vector2(23, 112), 4, 3, 21, 59, 94, 0, 11, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.PlayFrame, 17), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.Sound, 11)));
					}

					// Finish
					dixChargeAnims[1] = new SoG.Animation(1, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/Finish" + sDebugString),
					new Vector2(58, 96), 4, 3, 85, 94, 0, 0, 11, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);

					// Blast
					dixChargeAnims[2] = new SoG.Animation(2, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/Blast"),
					new Vector2(60, 96), 4, 5, 122, 29, 0, 0, 9, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);

					// Special care needs to be taken for this if the animation is winding up on the 3rd axis direction
					if (xOwner.byAnimationDirection == 3)
					{
						// All three sheets are mirrored together; the finish animation's origin
						// moves from (58, 96) to (15, 96) to suit the flipped sheet, and
						// v2HorizontalOst shifts the whole effect 13 units left once it is
						// attached to the body below.
						dixChargeAnims[0].enSpriteEffect = dixChargeAnims[1].enSpriteEffect = dixChargeAnims[2].enSpriteEffect = SpriteEffects.FlipHorizontally;
						dixChargeAnims[1].v2PositionOffset = new Vector2(15, 96);
						v2HorizontalOst.X = -13;
					}
				}
				else
				{
					// Normal Head charge
					dixChargeAnims[0] = new SoG.Animation(0, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/HeadCharge_" + sDebugString),
					new Vector2(19, 18), 4, 3, 37, 35, 0, 0, 11, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);

					// Finish
					dixChargeAnims[1] = new SoG.Animation(1, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/Finish" + sDebugString),
					new Vector2(58, 96), 4, 3, 85, 94, 0, 0, 11, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);

					// Blast
					dixChargeAnims[2] = new SoG.Animation(2, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/Blast"),
					new Vector2(60, 96), 4, 5, 122, 29, 0, 0, 9, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);
				}

				// 1st option
				Vector2 v2Pos = xOwner.xTransform.v2Pos;
				// With the head off, the charge appears at the head's drawn position, its
				// transform position plus its render offset, rather than at the body.
				if (bHeadSeparated) { v2Pos = xHead.xTransform.v2Pos + xHead.xRenderComponent.v2OffsetRenderPos + new Vector2(0, 0); }



				// The new effect replaces the reference held in xChannelEffect; its virtual height
				// of 3 is overwritten with -100 when the head is separated.
				xChannelEffect = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(v2Pos, 0, dixChargeAnims));
				xChannelEffect.xRenderComponent.fVirtualHeight = 3;
				
				// Replace looped charge
				if (cueChargeLoop != null) { cueChargeLoop.Stop(); cueChargeLoop = null; }

				if (bHeadSeparated)
				{
					xChannelEffect.xRenderComponent.fVirtualHeight = -100;

					// Sharing the head's transform object makes the charge move with the head, and
					// the watcher keeps the effect's render offset in step with the head's,
					// shifted by (13, -10), so it also follows the head's drawn position.
					xChannelEffect.xRenderComponent.xTransform = xChannelEffect.xTransform = xHead.xTransform;
					SoG.Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xHead.xRenderComponent, xChannelEffect.xRenderComponent, new Vector2(13, -10)), true);
					


					// The head-mounted charge plays a one-shot spell-charge sound on top of the
					// loop; the body version plays only the loop.
					cueChargeLoop = SoG.CAS.SoundSystem.PlayCue("PostBattle_PriestBeamLoop", xHead.xTransform);
					SoG.Program.game.xSoundSystem.PlayCue("SkeletonWIzard_SpellCharge", xHead.xTransform);
				}
				else
				{
					// Here the effect follows the body's transform, with v2HorizontalOst giving
					// -13 in X when the boss faces direction 3 and zero otherwise.
					xChannelEffect.xRenderComponent.v2OffsetRenderPos = v2HorizontalOst;
					xChannelEffect.xRenderComponent.xTransform = xChannelEffect.xTransform = xOwner.xTransform;
					cueChargeLoop = SoG.CAS.SoundSystem.PlayCue("PostBattle_PriestBeamLoop", xOwner.xTransform);
				}

                iSubtleMovementCounter = 0;

				return;
			}
			else if (xIns.xEvent.afAlterableValues[0] == 2)
			{

				// Replace looped charge
				if (cueChargeLoop != null) { cueChargeLoop.Stop(); cueChargeLoop = null; }

				// Solve string
				string sDebugString = "Teal";
				if (iSpellChosen == 1) { sDebugString = "Red"; }

				// Solve animation
				SoG.Animation xExplodeAnim = new SoG.Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Explode/" + sDebugString),
				new Vector2(47, 87), 4, 6, 92, 91, 0, 0, 10, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);

				// Solve position
				Vector2 v2Pos = xOwner.xTransform.v2Pos;
				// When the head is separated the blast sits at the head's drawn position lowered
				// by 29 units; otherwise it is at the body's origin.
				if (bHeadSeparated) { v2Pos = xHead.xTransform.v2Pos + xHead.xRenderComponent.v2OffsetRenderPos + new Vector2(0, 29); }

				// Play cue
				SoG.Program.game.xSoundSystem.PlayCue("SkeletonWizard_SpellBlast", v2Pos);

				// Effect
				SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(v2Pos, xExplodeAnim));









				// Client player should end here
				if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
				{
					// Clients stop after the sound and explosion visual; every gameplay object
					// below is created only on a role other than Client, and the Server role tells
					// clients about them through SendClientInstruction.
					return;
				}




				// Solve target position
				Vector2 v2TargetPos = xOwner.xTransform.v2Pos + new Vector2(20, -69);
				// The launch origin sits 69 units above and 20 units ahead of the body, mirrored
				// to -20 for direction 3; a separated head overrides both with its drawn position.
				// Every spell below aims from this origin.
				if (xOwner.byAnimationDirection == 3)
				{
					v2TargetPos = xOwner.xTransform.v2Pos + new Vector2(-20, -69);
				}
				if (bHeadSeparated)
				{
					v2TargetPos = xHead.xTransform.v2Pos + xHead.xRenderComponent.v2OffsetRenderPos;
				}

				// Obtain target count
				if (iSpellChosen == 0)
				{
					// Three blocks by default; the queued action can change the count to 1, 2, 4
					// or 5, and any other queued action keeps 3.
					int iTargetCount = 3;

					// Magic Cannon Block attack
					if (enQueueAction == Action.Queue_MagicCannonballOnlyOne) { iTargetCount = 1; }
					else if (enQueueAction == Action.Queue_MagicCannonballOnlyTwo) { iTargetCount = 2; }
					else if (enQueueAction == Action.Queue_MagicCannonballFour) { iTargetCount = 4; }
					else if (enQueueAction == Action.Queue_MagicCannonballFive) { iTargetCount = 5; }

					// Gotta do that scale, right?
					List<Vector2> lpastTargets = new List<Vector2>();
					// lpastTargets collects the positions picked so far in this cast so later
					// picks can be scored against them; each iteration launches at most one block.
					for (int c = 0; c < iTargetCount; c++)
					{
						// Obtain list of good blocks
						List<SoG.TelekineticThing> ldatTargets = new List<SoG.TelekineticThing>();
						// The inert list is rebuilt on every iteration rather than once, so it
						// reflects each block's state at the moment of that pick.
						foreach (SoG.DynamicEnvironment datAux in SoG.Program.game.xEntityMaster.dixDynamicEnvironment.Values)
						{
							if (datAux is SoG.TelekineticThing)
							{
								SoG.TelekineticThing datNow = datAux as SoG.TelekineticThing;
								if (datNow.iState == (int)SoG.TelekineticThing.States.Inert)
								{
									ldatTargets.Add(datNow);
								}
							}
						}

						// Obtain player number
						List<SoG.PlayerView> lxActivePlayer = new List<SoG.PlayerView>(SoG.Program.game._Players_GetPlayersSortedByNumber());
						// The player list is copied before removal so the list returned by
						// _Players_GetPlayersSortedByNumber stays unchanged; walking backwards
						// keeps RemoveAt from skipping the entry after a removed one.
						for (int iAux = lxActivePlayer.Count - 1; iAux >= 0; iAux--)
						{
							if (lxActivePlayer[iAux].xViewStats.bIsDead) { lxActivePlayer.RemoveAt(iAux); }
						}

						// Spawn fallback block
						bool bOutOfWater = false;
						// With no inert block, an invisible object of type 317 is spawned at a
						// random point, drawn with RandomInLogic, inside the 270 by 27 rectangle
						// at (186, 375); it gets a water rectangle and sets bOutOfWater, which
						// later goes onto the watcher and the client message. Instruction 12
						// reports its ID, type and position.
						if (ldatTargets.Count == 0)
						{
							// You may not beleive this, but the lake is a tad problematic nowdays...
							// so we will spawn directly over it
							bOutOfWater = true;
							Rectangle recEmerg = new Rectangle(186, 375, 270, 27);
							Vector2 v2TargetPosCatch = SoG.Utility.RandomizePositionInsideRectangle(recEmerg, SoG.CAS.RandomInLogic);
							SoG.TelekineticThing xBalonAux = SoG.Program.game._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)317, v2TargetPosCatch, 0, 1) as SoG.TelekineticThing;
							xBalonAux.xRenderComponent.fAlpha = 0;
							xBalonAux.xShadow.fAlpha = 0;
							xBalonAux.lrecHereIsWater.Add(new Rectangle(169, 365, 305, 49));
							ldatTargets.Add(xBalonAux);

							// Send nonsense to client
							SendClientInstruction(12, xBalonAux.iID, (ushort)xBalonAux.enType, v2TargetPosCatch.X, v2TargetPosCatch.Y);
						}

						// Maybe we do?
						if (lxActivePlayer.Count > 0)
						{
							// Pick player number by assured random
							SoG.PlayerEntity xPlayerBaby = lxActivePlayer[SoG.CAS.RandomInLogic.Next(lxActivePlayer.Count)].xEntity;

							// Pick target
							float fHigherPrio = 9999;
							// If no living player remains the iteration launches nothing, though a
							// fallback block spawned above stays; otherwise the victim is a random
							// living player drawn with RandomInLogic.
							SoG.TelekineticThing datSelected = null;
							// Blocks score by how far their distance to the player is from 140,
							// lower being better: one 100 away scores 40 and one 200 away scores
							// 60, so the first wins. fHigherPrio starts at 9999 as the best score
							// so far, and datSelected stays null only if every score reaches that.
							float fMinDist = 140;
							for (int iTargetIndex = 0; iTargetIndex < ldatTargets.Count; iTargetIndex++)
							{
								// Compute distance to player
								float fCandPrio = Vector2.Distance(ldatTargets[iTargetIndex].xTransform.v2Pos, xPlayerBaby.xTransform.v2Pos);
								float fCurrPrio = MathHelper.Distance(fCandPrio, fMinDist);

								// This target is too close to another target?
								foreach (Vector2 v2Past in lpastTargets)
								{
									// A block within 40 units of a position already picked this
									// cast gains a penalty of twice that separation, e.g. one 30
									// units away gains 60; blocks 40 or more apart gain none.
									if (Vector2.Distance(v2Past, ldatTargets[iTargetIndex].xTransform.v2Pos) < 40.0f)
									{
										fCurrPrio += Vector2.Distance(v2Past, ldatTargets[iTargetIndex].xTransform.v2Pos) * 2;
									}
								}

								// Only a strictly lower score replaces the current choice, so on a
								// tie the block earlier in the list stays selected.
								if (fCurrPrio < fHigherPrio)
								{
									datSelected = ldatTargets[iTargetIndex];
									fHigherPrio = fCurrPrio;
								}
							}

							if (datSelected != null)
							{
								// Recording the chosen block's position lets the next iteration's
								// scoring penalise blocks near it.
								lpastTargets.Add(datSelected.xTransform.v2Pos);

								// Solve direction
								Vector2 v2TargetRnd = -SoG.Utility.Normalize(xPlayerBaby.xTransform.v2Pos - v2TargetPos);
								// v2TargetRnd starts as the negated unit vector from the origin
								// toward the player, pointing away from the player, and is then
								// rotated by a random amount in [-1, 1) drawn from RandomInLogic,
								// so each launch direction varies.
								v2TargetRnd = SoG.Utility.RotateDirectionVector(v2TargetRnd, -1.0f + (float)SoG.CAS.RandomInLogic.NextDouble() * 2.0f);

								// The watcher receives the origin, that direction, the targeted
								// player and the chosen block, with the same particle effect
								// passed for both effect arguments; its damage is the boss's ATK.
								Watchers.WizardTelekineticPoltergeistEffect xMagicBlock = new Watchers.WizardTelekineticPoltergeistEffect(v2TargetPos, v2TargetRnd, xPlayerBaby, datSelected,
									SoG.SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SoG.SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);
								xMagicBlock.iDamage = xOwner.xBaseStats.iATK;
								SoG.Program.game._EntityMaster_AddWatcher(xMagicBlock, true);
								// bOutOfWater is declared inside the loop, so it is set only when
								// the fallback block was spawned in this same iteration.
								if (bOutOfWater)
								{
									xMagicBlock.bOutOfWater = true;
								}

								// Send to client
								if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
								{
									// Instruction 1 carries the block ID, the origin, the
									// direction, the player's server number and the out-of-water
									// flag as a byte, so the client can rebuild the same launch;
									// it is sent only with the Server role.
									SendClientInstruction(1, datSelected.iID, v2TargetPos.X, v2TargetPos.Y, v2TargetRnd.X, v2TargetRnd.Y, xPlayerBaby.byPlayerNumberOnServer, bOutOfWater ? (byte)1 : (byte)0);
								}
							}
						}
					}
				}

				// Magic Tornado attack
				else if (iSpellChosen == 2)
				{
					// The waterball spell casts one ball, or three when
					// Queue_MagicWaterballTimesThree is queued or the head is separated.
					int iTargetCount = 1;
					if(enQueueAction == Action.Queue_MagicWaterballTimesThree || bHeadSeparated)
					{
						iTargetCount = 3;
					}

					// Balls are spread across a 224-unit span starting at x 210, each centred in
					// its own slot with integer division: for three balls the slot is 74 and the
					// half slot 37, giving x 247, 321 and 395; a single ball sits at x 322. All
					// spawn at y 385.
					for (int c = 0; c < iTargetCount; c++)
					{
						// Solve spawn point
						Vector2 v2StartOffset = new Vector2(210 + (224 / iTargetCount * c) + (224 / iTargetCount / 2), 385);

						// Spawn water ball
						SoG.TelekineticThing xBalon = SoG.Program.game._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)319, v2StartOffset, 0, 1) as SoG.TelekineticThing;
						// The object of type 319 spawns invisible, with body and shadow alpha at
						// zero, and the launched object is always this new ball rather than one of
						// the inert blocks gathered below.
						xBalon.xRenderComponent.fAlpha = 0;
						xBalon.xShadow.fAlpha = 0;

						// Obtain list of good blocks
						List<SoG.TelekineticThing> ldatTargets = new List<SoG.TelekineticThing>();
						foreach (SoG.DynamicEnvironment datAux in SoG.Program.game.xEntityMaster.dixDynamicEnvironment.Values)
						{
							if (datAux is SoG.TelekineticThing)
							{
								SoG.TelekineticThing datNow = datAux as SoG.TelekineticThing;
								if (datNow.iState == (int)SoG.TelekineticThing.States.Inert)
								{
									ldatTargets.Add(datNow);
								}
							}
						}

						// Obtain player number
						List<SoG.PlayerView> lxActivePlayer = SoG.Program.game._Players_GetPlayersSortedByNumber();
						for (int iAux = 0; iAux < lxActivePlayer.Count; iAux++)
						{
							if (lxActivePlayer[iAux].xViewStats.bIsDead) { continue; }
						}

						// Maybe we do?
						if (lxActivePlayer.Count > 0)
						{
							// Pick player number by assured random
							SoG.PlayerEntity xPlayerBaby = lxActivePlayer[SoG.CAS.RandomInLogic.Next(lxActivePlayer.Count)].xEntity;

							// Pick target (waterball)
							SoG.TelekineticThing datSelected = xBalon;

							// Fifty consecutive spell IDs starting at the current value of the
							// shared ISpellInstance.iIDPool are reserved for this ball, so
							// whatever takes IDs next starts after them; the start value goes to
							// clients in instruction 13.
							xBalon.iSpellIDStart = SoG.ISpellInstance.iIDPool;
							SoG.ISpellInstance.iIDPool += 50;

							if (datSelected != null)
							{
								// Solve direction
								Vector2 v2TargetRnd = -SoG.Utility.Normalize(xPlayerBaby.xTransform.v2Pos - v2TargetPos);
								v2TargetRnd = SoG.Utility.RotateDirectionVector(v2TargetRnd, -1.0f + (float)SoG.CAS.RandomInLogic.NextDouble() * 2.0f);

								Watchers.WizardTelekineticPoltergeistEffect xMagicTornado = new Watchers.WizardTelekineticPoltergeistEffect(v2TargetPos, v2TargetRnd, xPlayerBaby, datSelected,
									SoG.SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SoG.SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);
								xMagicTornado.iDamage = xOwner.xBaseStats.iATK;
								// bOutOfWater is set for every waterball, and the launch message
								// below sends 1 as the flag to match.
								xMagicTornado.bOutOfWater = true;
								SoG.Program.game._EntityMaster_AddWatcher(xMagicTornado, true);

								// Send to client
								if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
								{
									// Instruction 13, with the ball's ID, position and first spell
									// ID, is sent before the instruction 1 that launches it, so
									// the client learns of the ball before it is told to throw it.
									SendClientInstruction(13, xBalon.iID, xBalon.xTransform.v2Pos.X, xBalon.xTransform.v2Pos.Y, xBalon.iSpellIDStart);

                                    SendClientInstruction(1, datSelected.iID, v2TargetPos.X, v2TargetPos.Y, v2TargetRnd.X, v2TargetRnd.Y, xPlayerBaby.byPlayerNumberOnServer, 1);
                                }
							}
						}
					}
				}

				// Magic Molotov attack
				else if (iSpellChosen == 3)
				{
					// Obtain spell count
					int iTargetCount = 1;
					// Molotovs number one, or four when Queue_MagicMolotovTimesFour is queued.
					if (enQueueAction == Action.Queue_MagicMolotovTimesFour)
					{
						iTargetCount = 4;
					}

					for (int c = 0; c < iTargetCount; c++)
					{
						// Solve spawn point
						Vector2 v2StartOffset = new Vector2(449, 338);
						// Spawn points alternate on iMolotovsSpawned, which is a field and so
						// carries over between casts: an even count gives x 183 and an odd count x
						// 449, both at y 338; with the counter at 0 a four-molotov cast uses 183,
						// 449, 183 and 449.
						if (iMolotovsSpawned % 2 == 0)
						{
							v2StartOffset = new Vector2(183, 338);
						}
						iMolotovsSpawned++;

						// Spawn molotov
						SoG.TelekineticThing xBalon = SoG.Program.game._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)321, v2StartOffset, 0, 1) as SoG.TelekineticThing;
						xBalon.xRenderComponent.fAlpha = 0;
						xBalon.xShadow.fAlpha = 0;
						// The object of type 321 spawns invisible, with body and shadow alpha at
						// zero, and raised to virtual height 20.
						xBalon.xRenderComponent.fVirtualHeight = 20;

						// Obtain player number
						List<SoG.PlayerView> lxActivePlayer = SoG.Program.game._Players_GetPlayersSortedByNumber();
						for (int iAux = 0; iAux < lxActivePlayer.Count; iAux++)
						{
							if (lxActivePlayer[iAux].xViewStats.bIsDead) { continue; }
						}

						// Maybe we do?
						if (lxActivePlayer.Count > 0)
						{
							// Pick player number by assured random
							SoG.PlayerEntity xPlayerBaby = lxActivePlayer[SoG.CAS.RandomInLogic.Next(lxActivePlayer.Count)].xEntity;

							// Pick target (molotov)
							SoG.TelekineticThing datSelected = xBalon;

							// Ten spell IDs are reserved per molotov from the shared
							// ISpellInstance pool.
							xBalon.iSpellIDStart = SoG.ISpellInstance.iIDPool;
							SoG.ISpellInstance.iIDPool += 10;

							if (datSelected != null)
							{
								// Solve direction
								Vector2 v2TargetRnd = -SoG.Utility.Normalize(xPlayerBaby.xTransform.v2Pos - v2TargetPos);
								v2TargetRnd = SoG.Utility.RotateDirectionVector(v2TargetRnd, -1.0f + (float)SoG.CAS.RandomInLogic.NextDouble() * 2.0f);

								Watchers.WizardTelekineticPoltergeistEffect xMagicMolotov = new Watchers.WizardTelekineticPoltergeistEffect(v2TargetPos, v2TargetRnd, xPlayerBaby, datSelected,
									SoG.SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SoG.SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);
								// The watcher is registered before its velocity and damage are
								// set; those fields are written on the same object right after.
								SoG.Program.game._EntityMaster_AddWatcher(xMagicMolotov, true);

								// Each later molotov is slower by 0.5 per index: for four molotovs
								// the reductions are 0, 0.5, 1.0 and 1.5, so they travel at
								// different speeds.
								xMagicMolotov.fVelocity -= (c * 0.5f);
								xMagicMolotov.iDamage = xOwner.xBaseStats.iATK;

								// Send to client
								if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
								{
									// This launch message ends at the player number, without the
									// out-of-water byte the other spells append.
									SendClientInstruction(1, datSelected.iID, v2TargetPos.X, v2TargetPos.Y, v2TargetRnd.X, v2TargetRnd.Y, xPlayerBaby.byPlayerNumberOnServer);
								}
							}
						}
					}
				}

				// Magic Shuriken attack
				else if (iSpellChosen == 4)
				{
					// Shuriken always has a fixed count
					int iTargetCount = 3;

					// Three shurikens are always cast, spawned at the same slot positions as three
					// waterballs: x 247, 321 and 395 at y 385.
					for (int c = 0; c < iTargetCount; c++)
					{
						// Solve spawn point
						Vector2 v2StartOffset = new Vector2(210 + (224 / iTargetCount * c) + (224 / iTargetCount / 2), 385);

						// Spawn shuriken
						SoG.TelekineticThing xShuriken = SoG.Program.game._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)322, v2StartOffset, 0, 1) as SoG.TelekineticThing;
						// The object of type 322 spawns invisible at virtual height 0 and takes
						// one ID from Enemy.iIDPool rather than from the spell pool, advancing it
						// by one.
						xShuriken.xRenderComponent.fAlpha = 0;
						xShuriken.xShadow.fAlpha = 0;
						xShuriken.xRenderComponent.fVirtualHeight = 0;
						xShuriken.iSpellIDStart = SoG.Enemy.iIDPool;
						SoG.Enemy.iIDPool++;

						// Obtain list of good blocks
						List<SoG.TelekineticThing> ldatTargets = new List<SoG.TelekineticThing>();
						foreach (SoG.DynamicEnvironment datAux in SoG.Program.game.xEntityMaster.dixDynamicEnvironment.Values)
						{
							if (datAux is SoG.TelekineticThing)
							{
								SoG.TelekineticThing datNow = datAux as SoG.TelekineticThing;
								if (datNow.iState == (int)SoG.TelekineticThing.States.Inert)
								{
									ldatTargets.Add(datNow);
								}
							}
						}

						// Obtain player number
						List<SoG.PlayerView> lxActivePlayer = SoG.Program.game._Players_GetPlayersSortedByNumber();
						for (int iAux = 0; iAux < lxActivePlayer.Count; iAux++)
						{
							if (lxActivePlayer[iAux].xViewStats.bIsDead) { continue; }
						}

						// Maybe we do?
						if (lxActivePlayer.Count > 0)
						{
							// Pick player number by assured random
							SoG.PlayerEntity xPlayerBaby = lxActivePlayer[SoG.CAS.RandomInLogic.Next(lxActivePlayer.Count)].xEntity;

							// Pick target (shuriken)
							SoG.TelekineticThing datSelected = xShuriken;

							if (datSelected != null)
							{
								// Solve direction
								Vector2 v2TargetRnd = -SoG.Utility.Normalize(xPlayerBaby.xTransform.v2Pos - v2TargetPos);
								v2TargetRnd = SoG.Utility.RotateDirectionVector(v2TargetRnd, -1.0f + (float)SoG.CAS.RandomInLogic.NextDouble() * 2.0f);

								Watchers.WizardTelekineticPoltergeistEffect xMagicShuriken = new Watchers.WizardTelekineticPoltergeistEffect(v2TargetPos, v2TargetRnd, xPlayerBaby, datSelected,
									SoG.SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SoG.SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);
								xMagicShuriken.bOutOfWater = true;
								SoG.Program.game._EntityMaster_AddWatcher(xMagicShuriken, true);
								xMagicShuriken.iDamage = xOwner.xBaseStats.iATK;

								// Send to client
								if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
								{
									// Instruction 14, with the shuriken's ID, position and
									// reserved ID, is sent before the launch instruction, which
									// again sends 1 as the out-of-water flag.
									SendClientInstruction(14, xShuriken.iID, xShuriken.xTransform.v2Pos.X, xShuriken.xTransform.v2Pos.Y, xShuriken.iSpellIDStart);
									SendClientInstruction(1, datSelected.iID, v2TargetPos.X, v2TargetPos.Y, v2TargetRnd.X, v2TargetRnd.Y, xPlayerBaby.byPlayerNumberOnServer, 1);
                                }
							}
						}
					}
				}

				// Magic Ghost Summon attack
				else if (iSpellChosen == 1)
				{
					// Boolean userdata
					bGhostSummonDesignatedSound = false;

					// 20 Skull Boiz on the queue
					for (int iAux = 0; iAux < 20; iAux++)
					{
						// Twenty positions are appended along y 88, 16 units apart from x 175 to
						// 479; appending rather than replacing keeps any entries still left in
						// lv2GhostSummonsRemaining.
						lv2GhostSummonsRemaining.Add(new Vector2(175 + ((iAux + 0) * 16), 88));
					}

					// Stats for skulls (ids)
					iGhostSkullSpellID = SoG.ISpellInstance.iIDPool;
					// Two spell IDs are reserved per entry, counting every entry in the list at
					// this point, so a list that was empty before the cast reserves 40; the first
					// reserved ID is sent with instruction 15 and iGhostSummonHelpCountdown starts
					// at 90.
					SoG.ISpellInstance.iIDPool += (ushort)(lv2GhostSummonsRemaining.Count * 2);

					iGhostSummonHelpCountdown = 90;
					SendClientInstruction(15, iGhostSkullSpellID);
				}
			}

			else if (xIns.xEvent.afAlterableValues[0] == 3)
			{
				// Remove Skull from head
				(xHead.xRenderComponent.AsAnimated()).SwitchAnimation(1337);
				// Once set, bHeadSeparated moves the charge and blast of later casts to the head
				// and raises the waterball count to three; fSkullBoiCoreOffsetY keeps the head's
				// render Y offset as it was at detachment.
				bHeadSeparated = true;
				fSkullBoiCoreOffsetY = xHead.xRenderComponent.v2OffsetRenderPos.Y;

				// Create shadow
				xHeadShadow = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Idle/ShadowSingle"));
				// The shadow's real texture is kept in txTwilightRender while txTexture becomes
				// RenderMaster's forced-render null texture; the shadow is drawn in the
				// below-sorted layer and follows the head's transform, offset by (12, 6) and
				// scaled to 0.4 by 0.8.
				xHeadShadow.txTwilightRender = xHeadShadow.txTexture;
				xHeadShadow.txTexture = SoG.RenderMaster.txNullTex_ForceRender;
				SoG.Program.game.xRenderMaster.RegisterBelowSorted(xHeadShadow);
				xHeadShadow.xTransform = xHead.xTransform;
				xHeadShadow.v2Offset = new Vector2(12, 6);
				xHeadShadow.v2Scale = new Vector2(0.4f, 0.8f);

				iHeadFlyOffCounter = 1;

				// Effect for head detatchment
				SoG.Animation xCorePopAnim = new SoG.Animation(3, 3, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Spin/Effect/Blast"),
				new Vector2(28, 86), 4, 7, 58, 50, 0, 0, 8, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);
				// The pop effect shares the body's transform, so it moves with the boss, and draws
				// at virtual height 10; the body then switches to animation 31.
				SoG.IEffect xCorePopAnimRef = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xCorePopAnim));
				xCorePopAnimRef.xRenderComponent.xTransform = xOwner.xTransform;
				xCorePopAnimRef.xRenderComponent.fVirtualHeight = 10;
				
				xOwner.xRenderComponent.SwitchAnimation(31);
			}

			else if (xIns.xEvent.afAlterableValues[0] == 4)
			{
				// Effect for head detatchment (light card)
				SoG.Animation xCorePopAnim = new SoG.Animation(3, 3, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Spin/Effect/Light"),
				new Vector2(40, 67), 4, 3, 65, 65, 0, 0, 8, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);
				// A second flash follows the body's transform the same way, drawn slightly higher
				// at virtual height 12.
				SoG.IEffect xCorePopAnimRef = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xCorePopAnim));
				xCorePopAnimRef.xRenderComponent.xTransform = xOwner.xTransform;
				xCorePopAnimRef.xRenderComponent.fVirtualHeight = 12;
			}

			else if (xIns.xEvent.afAlterableValues[0] == 5)
			{
				// Make dictionary [Kept from previous funtion, not needed also]
				Dictionary<ushort, SoG.Animation> dixChargeAnims = new Dictionary<ushort, SoG.Animation>();
				// The three death animations form one effect: card 0 fires AlterBasicAnimation
				// with 24, 19, 12 and 6 on frames 3, 6, 9 and 12; card 1 plays sound 29 at its
				// start and fires ContinueAnimFunction at its end; card 2 plays sound 31 at its
				// start and sets the despawn flag at its end.
				Vector2 v2HorizontalOst = new Vector2(0, 0);

				// Second flash, clear, not even a card
				dixChargeAnims[0] = new SoG.Animation(0, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Death/Light"),
				new Vector2(71, 112), 4, 28, 142, 144, 0, 0, 9, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true,
				new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.PlayFrame, 3), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.AlterBasicAnimation, 24)),
				new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.PlayFrame, 6), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.AlterBasicAnimation, 19)),
				new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.PlayFrame, 9), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.AlterBasicAnimation, 12)),
				new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.PlayFrame, 12), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.AlterBasicAnimation, 6)));

				// Middle card
				dixChargeAnims[1] = new SoG.Animation(1, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Death/Light"),
				new Vector2(71, 112), 4, 30, 142, 144, 0, 0, 9, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true,
				new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.Sound, 29)),
				new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.ContinueAnimFunction, 1.0f)));

				// Final card
				dixChargeAnims[2] = new SoG.Animation(2, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Death/Light"),
				new Vector2(71, 112), 4, 36, 142, 144, 0, 0, 9, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true,
				new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.Sound, 31)),
				new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.SetDespawnFlag, 1.0f)));

				// 1st option
				Vector2 v2Pos = xOwner.xTransform.v2Pos;
				xDeathEffect = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(v2Pos, 0, dixChargeAnims));
				xDeathEffect.xRenderComponent.fVirtualHeight = 3;
				// bDestroyAtEnd is cleared; among these three animations the final card's
				// SetDespawnFlag event is the only despawn trigger, and xDeathEffect keeps the
				// reference to the effect.
				xDeathEffect.bDestroyAtEnd = false;

				return;
			}

			else if (xIns.xEvent.afAlterableValues[0] == 6)
			{
				// Branches 6 and 7 hide and show the shadow by alpha alone; a null xShadow is
				// skipped in both.
				if (xShadow != null)
				{
					xShadow.fAlpha = 0;
				}
			}

			else if (xIns.xEvent.afAlterableValues[0] == 7)
			{
				if (xShadow != null)
				{
					xShadow.fAlpha = 1;
				}
			}
		}
	}
}
