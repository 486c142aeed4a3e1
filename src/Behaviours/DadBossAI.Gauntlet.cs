/*
 * Runs the gauntlet attacks of the dad boss as a state machine that advances one step per call.
 * Each call raises iGauntletCounter and branches on iGauntletState. Each state waits for set
 * counter values to switch animations, add effects or spells, and then move to another state,
 * usually resetting the counter to zero. State 100 charges the spell named by
 * dsoVariables["MagicChoice"] and branches to meteor (30–32), ice nova (40), lightning (50), vine
 * slam (60–62) or ice spikes (80), while 70–78 run the fireball sweep. Logic that needs
 * RandomInLogic or creates damaging spells mostly runs only when the role is not Client, and is
 * mirrored to clients through SendClientInstruction codes; particles use RandomInVisual and run on
 * every role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Behaviours
{
	using Watchers;

	public partial class DadBossAI : EnemyBehaviour
	{
		/// <summary>
		/// Animation ids of the gauntlet artifact.
		/// </summary>
		public enum GauntletMovements_Frames : ushort
		{
		    /// <summary>
		    /// Each value is cast to ushort and passed to the gauntlet artifact's SwitchAnimation,
		    /// for example GauntletMeteor_Quake when a meteor round starts.
		    /// </summary>
		    GauntletAttackHold = 1,
		    GauntletOpeningRelease = 2,
		    GauntletMeteor_Quake = 3,
		    GauntletMeteor_FireReleaseIdle = 4,
		    GauntletIceBarrage_OutFront = 5
		}
		/// <summary>
		/// Animation ids of the dad for the gauntlet moves.
		/// </summary>
		public enum FrameCodeDad : ushort
		{
		    /// <summary>
		    /// These ids are passed to the dad's own render component, usually in the same step
		    /// where the gauntlet gets the matching GauntletMovements_Frames id.
		    /// </summary>
		    GauntletOpeningRelease = 30,
		    GauntletMeteor_Quake = 31,
		    GauntletMeteor_FireReleaseIdle = 32
		}

		/// <summary>
		/// Advances the gauntlet attack by one step. The method reads and writes fields it shares
		/// with the rest of DadBossAI: iMainState and iCounter, which the end states reset to give
		/// control back, and dsoVariables, which must already hold the keys each state casts, such
		/// as MagicChoice, TeleType, IceSpikeDir, GauntletTargetPos and the fireball counters.
		/// Nothing is returned, and every effect comes from these fields and from the spells,
		/// effects and watchers it registers with Program.game.
		/// </summary>
		public void UpdateGauntlet()
		{
			// On a client, each tick with iClientDelayToCover_Gauntlet above zero runs one extra
			// UpdateGauntlet and uses up one unit of that delay, so the client catches up on lag one
			// step at a time. The flag is raised around the call so this branch cannot run again
			// while the extra update is in progress.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && this.iClientDelayToCover_Gauntlet > 0 && !this.bInExtraUpdate_Gauntlet)
			{
				this.bInExtraUpdate_Gauntlet = true;
				this.UpdateGauntlet(); //This is an extra update of the gauntlet IA.
				this.iClientDelayToCover_Gauntlet--;
				this.bInExtraUpdate_Gauntlet = false;
			}
			
			// The counter goes up before any state is checked, so a state entered with the counter
			// at 0 first sees 1. State 1 therefore acts on its sixth call, and a state entered at
			// -60 waits 60 calls before it sees 0 again.
			this.iGauntletCounter++;

			#region State 1, Transition to Gauntlet attacks
			// Ends the short transition into the gauntlet attacks. At tick 6 it always moves on to
			// state 2 and plays the teleport cue, and TeleType decides where the dad is placed.
			if (this.iGauntletState == 1)
			{
				if (this.iGauntletCounter == 6)
				{
					this.iGauntletCounter = 0;
					this.iGauntletState = 2;
					this.v2PassiveTargetPos = Vector2.Zero;

					// TeleType 0 places the dad along a ray cast toward the player, 2 places him
					// beside TeleTarget with the sword facing it, and 3 places him near TeleTarget
					// inside a shrunken copy of the room. Any other value leaves him where he is,
					// but the state change and the sound still happen.
					int iChoice = (int)this.dsoVariables["TeleType"];
					if (iChoice == 0)
					{
						Vector2 vDir = Utility.Normalize(this.xPlayerLockedOnto.xTransform.v2Pos - this.xBrandFlyW.xArc.xTransform.v2Pos);
						// The ray starts 50 px and ends 600 px from the brand artifact along the
						// unit direction toward the locked-on player, and the dad is moved to the
						// last point without a static collision. If the player is 300 px due east,
						// the search runs from 50 px to 600 px east of the brand.
						Vector2 teletardentPos = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(this.xBrandFlyW.xArc.xTransform.v2Pos + vDir * 50, this.xBrandFlyW.xArc.xTransform.v2Pos + vDir * 600, 6f, 5, 1); // Collision homedirection/range
						this.xOwner.xTransform.v2Pos = teletardentPos;
					}
					else if (iChoice == 2)
					{
						// Only a non-client picks the side and builds the result. A client gets
						// the chosen position and axis through instruction 9 at the end of this
						// branch, because the pick draws from RandomInLogic.
						if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
						{
							CAS.Camera.SetShake(36);
							WorldActor xTeleTarget = (WorldActor)this.dsoVariables["TeleTarget"];
							Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent));
							this.SetStickinessInAllFlyWatchers(true);
							this.xGaantletFlyW.bAutoCreateTrails = false;
							this.xGaantletFlyW.bMatchDadMovementsPerfectly = false;
							this.xGaantletFlyW.fSpeedFactor = 0f;
							// The list holds candidate sides around TeleTarget. If
							// ForbiddenSwingDir is set, its opposite side (dir + 2) mod 4 is
							// removed, so a forbidden value of 1 removes 3. At most three of the
							// four are ever removed, one for this rule and one for each axis check
							// below, so the random pick always has at least one side left.
							List<int> legitimateAxis = new List<int>() { 0, 1, 2, 3 };
							if (this.dsoVariables.ContainsKey("ForbiddenSwingDir"))
							{
								byte nDir = (byte)this.dsoVariables["ForbiddenSwingDir"];
								nDir = (byte)((nDir + 2) % 4);
								legitimateAxis.Remove(nDir);
							}

							// A player closer than 60 px to the left or right edge of
							// recHomeRectangle loses the matching west or east side, and one
							// closer to the top or bottom loses north or south. The test uses the
							// locked-on player's position, not TeleTarget's.
							if (this.xPlayerLockedOnto.xTransform.v2Pos.X < recHomeRectangle.Left + 60)
							{
								legitimateAxis.Remove(3);
							}
							else if (this.xPlayerLockedOnto.xTransform.v2Pos.X > recHomeRectangle.Right - 60)
							{
								legitimateAxis.Remove(1);
							}
							if (this.xPlayerLockedOnto.xTransform.v2Pos.Y < recHomeRectangle.Top + 60)
							{
								legitimateAxis.Remove(0);
							}
							else if (this.xPlayerLockedOnto.xTransform.v2Pos.Y > recHomeRectangle.Bottom - 60)
							{
								legitimateAxis.Remove(2);
							}

							// 0 is North, 1 est, 2 S, 3 O
							int iAxis = legitimateAxis[CAS.RandomInLogic.Next(legitimateAxis.Count)];
							// The dad's animation is set to the opposite direction (iAxis + 2) mod
							// 4 so he faces back toward the target. Picking east (1) gives
							// animation 3.
							Vector2 v2DirHolderino = Utility.AnimationDirectionToVector2(iAxis);
							this.xOwner.xRenderComponent.SwitchAnimation((ushort)((iAxis + 2) % 4));
							// The offset is 38 px along the chosen direction with the Y part
							// scaled by 0.65, so a vertical pick puts the dad 24.7 px above or
							// below TeleTarget and a horizontal one 38 px to its side.
							Vector2 v2DadPos = xTeleTarget.xTransform.v2Pos + v2DirHolderino * 38f * new Vector2(1f, 0.65f);
							// The brand sits 25 px from the dad on the same side, is made fully
							// visible, and gets a different animation for each of the four sides.
							this.xBrandFlyW.v2CurrentOffsetFromDad = v2DirHolderino * 25f;
							this.xBrandFlyW.xArc.fAlpha = 1f;
							if (iAxis == 0)
							{
								this.xBrandFlyW.xArc.SwitchAnimation(19);
							}
							else if (iAxis == 1)
							{
								this.xBrandFlyW.xArc.SwitchAnimation(10);
							}
							else if (iAxis == 2)
							{
								this.xBrandFlyW.xArc.SwitchAnimation(13);
							}
							else if (iAxis == 3)
							{
								this.xBrandFlyW.xArc.SwitchAnimation(16);
							}
							// SetBoth is called after the offset is computed, and the crown and
							// amulet are made visible again. White fade-in watchers of 8 ticks
							// then run on the dad, crown, bracelet and gauntlet.
							this.xOwner.xTransform.SetBoth(v2DadPos);
							this.xCrownFlyW.xArc.fAlpha = 1f;
							this.xAmaletFlyW.xArc.fAlpha = 1f;
							Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(this.xOwner.xRenderComponent, 8, 0), true);
							Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(this.xCrownFlyW.xArc, 8, 0), true);
							Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(this.xBraazletFlyW.xArc, 8, 0), true);
							Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(this.xGaantletFlyW.xArc, 8, 0), true);
							// Adds two columns of ten sword particles. The first climbs from 10 px
							// to 28 px above the dad, the second falls from 30 px to 12 px above,
							// and in both the scale shrinks from 1 down to 0.325 (1 - 9 × 0.075).
							for (int i = 0; i < 10; i++)
							{
								Vector2 v2PartDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
								Vector2 v2PartPos = this.xOwner.xTransform.v2Pos + new Vector2(0f, -10 - 2 * i);
								Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PartPos + v2PartDir * 4f, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, v2PartDir, 20, 4, 1f, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fScale = 1f - i * 0.075f;
							}
							for (int i = 0; i < 10; i++)
							{
								Vector2 v2PartDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
								Vector2 v2PartPos = this.xOwner.xTransform.v2Pos + new Vector2(0f, -30 + 2 * i);
								Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PartPos + v2PartDir * 4f, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, v2PartDir, 20, 4, 1f, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fScale = 1f - i * 0.075f;
							}
							// If the main AI was in state 10, it moves to 11 with its counter
							// restarted. Any other main state is left alone.
							if (this.iMainState == 10)
							{
								this.iMainState = 11;
								this.iCounter = 0;
							}
							// Instruction 9 carries the final X, Y and the chosen axis as floats,
							// which is all a client needs to repeat this placement without drawing
							// random numbers.
							byte iUkCode = 9;
							float[] foutput = new float[3] { this.xOwner.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.Y, iAxis };
							this.SendClientInstruction(iUkCode, foutput);
						}
					}
					else if (iChoice == 3)
					{
						// Same side pick as TeleType 2 without the ForbiddenSwingDir rule. The dad
						// is placed 40 px from TeleTarget with Y scaled to 0.6, so 24 px for a
						// vertical side.
						if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
						{
						WorldActor xTeleTarget = (WorldActor)this.dsoVariables["TeleTarget"];
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent));
						this.SetStickinessInAllFlyWatchers(true);
						this.xGaantletFlyW.bMatchDadMovementsPerfectly = false;
						this.xGaantletFlyW.fSpeedFactor = 0f;
						List<int> legitimateAxis = new List<int>() { 0, 1, 2, 3 };


						if (this.xPlayerLockedOnto.xTransform.v2Pos.X < recHomeRectangle.Left + 60)
						{
							legitimateAxis.Remove(3);
						}
						else if (this.xPlayerLockedOnto.xTransform.v2Pos.X > recHomeRectangle.Right - 60)
						{
							legitimateAxis.Remove(1);
						}
						if (this.xPlayerLockedOnto.xTransform.v2Pos.Y < recHomeRectangle.Top + 60)
						{
							legitimateAxis.Remove(0);
						}
						else if (this.xPlayerLockedOnto.xTransform.v2Pos.Y > recHomeRectangle.Bottom - 60)
						{
							legitimateAxis.Remove(2);
						}

						// 0 is North, 1 est, 2 S, 3 O
						int iAxis = legitimateAxis[CAS.RandomInLogic.Next(legitimateAxis.Count)];
						Vector2 v2DirHolderino = Utility.AnimationDirectionToVector2(iAxis);


						Vector2 v2DadOffset = v2DirHolderino * 40 * new Vector2(1f, 0.6f);
						Vector2 v2DadPos = xTeleTarget.xTransform.v2Pos + v2DadOffset;
						// Rectangle.Inflate(-80, -60) shrinks the copy by 80 px on the left and
						// right and 60 px on the top and bottom, so a 400×300 room leaves a
						// 240×180 area. If the dad's target point falls outside it, each
						// coordinate is clamped onto its edge.
						Rectangle surrogateRec = this.recHomeRectangle;
						surrogateRec.Inflate(-80, -60);
						if (!surrogateRec.Contains(Utility.Vector2ToPoint(v2DadPos)))
						{
							v2DadPos.X = MathHelper.Clamp(v2DadPos.X, surrogateRec.Left, surrogateRec.Right);
							v2DadPos.Y = MathHelper.Clamp(v2DadPos.Y, surrogateRec.Top, surrogateRec.Bottom);
						}
						this.xOwner.xTransform.SetBoth(v2DadPos);

						this.xOwner.xRenderComponent.SwitchAnimation(20);

						// Puts the main AI into state 26 with a fresh counter. Instruction 10
						// sends the clamped position only, since a client has no use for the axis
						// here.
						this.iMainState = 26;
						this.iCounter = 0;
						byte iUkCode = 10;
						float[] foutput = new float[2] { this.xOwner.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.Y };
						this.SendClientInstruction(iUkCode, foutput);
						}
					}
					// Plays on every role and for every TeleType, including on clients that
					// skipped the placement.
					CAS.SoundSystem.PlayCue("Dad_QuickTeleportNoSnap", this.xOwner.xTransform.v2Pos);
				}
			}
			#endregion
			#region State 2, Eminent Death attack
			else if (this.iGauntletState == 2)
			{
				// After 25 ticks the gauntlet leaves this attack and goes back to state 0, with
				// the artifact on animation 12 and a slow follow speed of 0.05.
				if (this.iGauntletCounter == 25)
				{
					this.iGauntletState = 0;
					this.xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(12);
					this.xGaantletFlyW.fSpeedFactor = 0.05f;
				}
			}
			#endregion
            #region State 100 - Periphery Artifact Attack Charge
            else if (this.iGauntletState == 100)
            {
                // The spell name is read on every tick of the charge and decides the particles,
                // the length of the charge and which release state comes next.
                string _magT = (string)this.dsoVariables["MagicChoice"];
				// At tick 10 the pose for each spell is set. Meteor raises the gauntlet and shifts
				// the amulet, VineSlam sets both dad and gauntlet animations, IceSpikes keeps the
				// current gauntlet animation, and every other spell name only switches the
				// gauntlet to 20.
				if (this.iGauntletCounter == 10)
				{
					// Set the possibly variant animations
					this.xGaantletFlyW.fSpeedFactor = 0.05f;
					this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(0f, 10f);
					this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-19f, 4f);
					
					if (_magT == "Meteor")
					{
						this.xOwner.xRenderComponent.SwitchAnimation(24);
						this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation(24);
						this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(this.xGaantletFlyW.v2DefaultOffset.X + 5, -10f);
						this.xGaantletFlyW.bBobbing = false;

						this.xAmaletFlyW.v2CurrentOffsetFromDad = this.xAmaletFlyW.v2DefaultOffset + new Vector2(10f, -4f);
						this.xAmaletFlyW.fSpeedFactor = 0.02f;
					}
                    else if (_magT == "VineSlam")
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(80);
                        this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation(20);
                    }
					else if (_magT != "IceSpikes")
					{
						this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation(20);
					}
				}
				// From tick 20, on every even tick, a particle flies toward the gauntlet from 20
				// px away. Every eighth tick also adds a spell-specific ground effect up to 10 px
				// from the dad, with Y squashed to 70%.
				if (this.iGauntletCounter >= 20 && this.iGauntletCounter % 2 == 0)
				{
					if (_magT == "Meteor")
					{
                        // Each spell that plays a charge cue does so only once, at tick 20.
                        if (this.iGauntletCounter == 20) { CAS.SoundSystem.PlayCue("Dad_MeteorCharge", this.xGaantletFlyW.RenderedPosition); }
                        Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                        if (this.iGauntletCounter % 8 == 0) { Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(10.0 * CAS.RandomInVisual.NextDouble()) * new Vector2(1f, 0.7f), (SortedAnimated.SortedAnimatedEffects)(CAS.RandomInVisual.Next(2) == 0 ? 15199 : 15200), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); }
                    }
					else if (_magT == "IceNova")
					{
                        Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
						if (this.iGauntletCounter % 8 == 0) { Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(10.0 * CAS.RandomInVisual.NextDouble()) * new Vector2(1f, 0.7f), (SortedAnimated.SortedAnimatedEffects)(CAS.RandomInVisual.Next(2) == 0 ? 15201 : 15202), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); }
					}
					else if (_magT == "IceSpikes")
					{
						if (this.iGauntletCounter == 20) { CAS.SoundSystem.PlayCue("Dad_IceSpikesCharge", this.xGaantletFlyW.RenderedPosition); }
						Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));

						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - (v2FireParticleDir * 40), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                        if (this.iGauntletCounter % 8 == 0) { Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(10.0 * CAS.RandomInVisual.NextDouble()) * new Vector2(1f, 0.7f), (SortedAnimated.SortedAnimatedEffects)(CAS.RandomInVisual.Next(2) == 0 ? 15201 : 15202), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); }
					}
					else if (_magT == "Lightning")
					{
						if (this.iGauntletCounter == 20) { CAS.SoundSystem.PlayCue("Dad_IceSpikesCharge", this.xGaantletFlyW.RenderedPosition); }
						Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Air, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                        // The divisor 20 - counter/10 uses integer division, so chain-lightning
                        // visuals come more often as the charge goes on. At tick 36 the divisor is
                        // 17 and nothing fires, while at tick 100 it is 10 and 100 divides evenly.
                        // Within the 110-tick lightning charge the divisor never drops below 9, so
                        // it is never zero.
                        int ihalfctr = (20 - (this.iGauntletCounter / 10));
						if (this.iGauntletCounter % ihalfctr == 0)
						{
							float lowerLimit = (0.25f + (this.iGauntletCounter / 200f));
							bool forceTele = false;
							_Spells_ChainLightningInstance.SimulateEffect(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.xTransform.v2Pos, false, false, 0f, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent);
						}
						// From tick 60, every 20 ticks (60, 80, 100) a narrow, 70%-opaque
						// lightning strike lands up to 10 px from the locked-on player.
						if (this.iGauntletCounter >= 60 && this.iGauntletCounter % 20 == 0)
						{
							SortedAnimated beer = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xPlayerLockedOnto.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(CAS.RandomInVisual.NextDouble() * 10.0), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_LightningStrike, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
							beer.xRenderComponent.v2Scale.X = 0.25f;
							beer.xRenderComponent.fAlpha = 0.7f;
						}
						if (this.iGauntletCounter % 8 == 0) { Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(10.0 * CAS.RandomInVisual.NextDouble()) * new Vector2(1f, 0.7f), (SortedAnimated.SortedAnimatedEffects)(CAS.RandomInVisual.Next(2) == 0 ? 15203 : 15204), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); }
                    }
                    else if (_magT == "VineSlam")
                    {
						if (this.iGauntletCounter == 20) { CAS.SoundSystem.PlayCue("Dad_IceSpikesCharge", this.xGaantletFlyW.RenderedPosition); }
						Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted)).xRenderComponent.fScale = 0.5f;
						if (this.iGauntletCounter % 8 == 0) { Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(10.0 * CAS.RandomInVisual.NextDouble()) * new Vector2(1f, 0.7f), (SortedAnimated.SortedAnimatedEffects)(CAS.RandomInVisual.Next(2) == 0 ? 15197 : 15198), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); }
					}
				}

				// Finish State
				bool bAddExtraAnimationStep = true;
				// The charge lasts 80 ticks by default. Lightning and VineSlam lengthen it to 110
				// and IceSpikes to 100. bAddExtraAnimationStep controls whether the dad's release
				// animation starts 12 ticks before the end.
				int iGauntletStateLength = 80;

				if (_magT == "Lightning")
				{
					iGauntletStateLength = 110;
					// From tick 25 to the end of the lightning charge, each tick adds one rising
					// air particle 2–7 px from the locked-on player.
					if (this.iGauntletCounter >= 25)
					{
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xPlayerLockedOnto.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (2 + CAS.RandomInVisual.Next(6)), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Air, new Vector2(0f, -1f), 12, 4, 0.99f, RenderMaster.SubRenderLayer.Unregistered));
                    }
				}
				else if (_magT == "Meteor")
				{
					bAddExtraAnimationStep = false;
				}
				else if (_magT == "VineSlam")
				{
					iGauntletStateLength = 110;
					bAddExtraAnimationStep = false;
					// With the 110-tick length this switches the dad to animation 81 at tick 98.
					if (this.iGauntletCounter == iGauntletStateLength - 12)
					{
						this.xOwner.xRenderComponent.SwitchAnimation(81);
					}
				}
				else if (_magT == "IceSpikes")
				{
					// Only a non-client aims. It does so at tick 55 minus iWorstNetworkDelay, so
					// with a delay of 10 the aim is fixed at tick 45. The direction is stored in
					// IceSpikeDir, shown through a throw indicator and sent as instruction 15,
					// which leaves time to reach clients before the release at tick 100.
					if (this.iGauntletCounter == 55 - this.iWorstNetworkDelay && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Vector2 v2Dir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - this.xGaantletFlyW.RenderedPosition);
                        this.dsoVariables["IceSpikeDir"] = v2Dir;
						CreateThrowIndicatorEffect(this.xGaantletFlyW.RenderedPosition, v2Dir);
						byte iUkCode = 15;
						float[] fOutput = new float[2] { v2Dir.X, v2Dir.Y };
						this.SendClientInstruction(iUkCode, fOutput);
					}

					iGauntletStateLength = 100;
					// With the 100-tick length the dad switches to animation 20 at tick 20 and to
					// the opening-release animation at tick 84.
					if (this.iGauntletCounter == 20)
					{
						this.xOwner.xRenderComponent.SwitchAnimation(20);
					}
					if (this.iGauntletCounter == iGauntletStateLength - 16)
					{
						this.xOwner.xRenderComponent.SwitchAnimation((ushort)Behaviours.DadBossAI.FrameCodeDad.GauntletOpeningRelease);
					}
					bAddExtraAnimationStep = false;
				}
				// Used only by spells that keep the default step, such as Lightning, IceNova and
				// UltraFireBall. It fires at tick 68 for an 80-tick charge and at tick 98 for
				// Lightning.
				if (bAddExtraAnimationStep && this.iGauntletCounter == (iGauntletStateLength - 12))
				{
					this.xOwner.xRenderComponent.SwitchAnimation((ushort)Behaviours.DadBossAI.FrameCodeDad.GauntletOpeningRelease);
				}

				// At the end of the charge the counter is reset and the spell name picks the
				// release state. A name that matches none of these branches leaves iGauntletState
				// at 100, so the charge starts over from tick 1.
				if (this.iGauntletCounter == iGauntletStateLength)
				{
					this.iGauntletCounter = 0;
					if (_magT == "UltraFireBall")
					{
						this.iGauntletState = 20;
					}
					else if (_magT == "Meteor")
					{
						// Meteor starts its first quake at once: gauntlet lowered, iFreezeFor set
						// to 12, both quake animations started and a faster follow speed of 0.45.
						this.iGauntletState = 30;
						this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(this.xGaantletFlyW.v2DefaultOffset.X + 5, 10f);

						this.xGaantletFlyW.iFreezeFor = 12;
						this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)GauntletMovements_Frames.GauntletMeteor_Quake);
						this.xOwner.xRenderComponent.SwitchAnimation((ushort)FrameCodeDad.GauntletMeteor_Quake);
						this.xGaantletFlyW.fSpeedFactor = 0.45f;
					}
					else if (_magT == "IceNova")
					{
						this.xOwner.xRenderComponent.SwitchAnimation((ushort)FrameCodeDad.GauntletOpeningRelease);

						// IceNova and Lightning both push the gauntlet 30 px in front with follow
						// speed 0.5 before their release states. Lightning also triggers the
						// stored GroundSeal effect, which must exist in dsoVariables.
						this.iGauntletState = 40;
						this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0f);
						this.xGaantletFlyW.fSpeedFactor = 0.5f;
						this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)GauntletMovements_Frames.GauntletOpeningRelease);
					}
					else if (_magT == "Lightning")
					{
						this.iGauntletState = 50;
						this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0f);
						this.xGaantletFlyW.fSpeedFactor = 0.5f;
						this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)GauntletMovements_Frames.GauntletOpeningRelease);
						(this.dsoVariables["GroundSeal"] as SortedAnimated).xRenderComponent.AsAnimated().SwitchAnimation((ushort)CAS.AnimationFrames.General.Trigger);
					}
					else if (_magT == "VineSlam")
					{
						this.iGauntletState = 60;
						this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0f);
						this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)GauntletMovements_Frames.GauntletOpeningRelease);

					}
					else if (_magT == "IceSpikes")
					{
						// A client that has not yet received IceSpikeDirReceived undoes this
						// tick's increment and returns. The next call raises the counter back to
						// 100 and checks again, so the client holds at the end of the charge until
						// the direction arrives.
						if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && !this.dsoVariables.ContainsKey("IceSpikeDirReceived"))
						{
							this.iGauntletCounter--;
							return;
						}
						// The direction was set on a non-client at its aim tick. The gauntlet
						// replays animation 20 at double rate, starting 8 ticks in, and is pushed
						// 25 px along the aim before state 80 fires.
						Vector2 v2Dir = (Vector2)this.dsoVariables["IceSpikeDir"];
						this.xGaantletFlyW.xArc.SwitchAnimation(20);
						this.xGaantletFlyW.xArc.fAnimationTimeWarp = 2f;
						this.xGaantletFlyW.xArc.fPassedTicks = 8;
						this.iGauntletState = 80;
						this.xGaantletFlyW.v2CurrentOffsetFromDad = this.xGaantletFlyW.v2CurrentOffsetFromDad + v2Dir * 25f;
						this.xGaantletFlyW.fSpeedFactor = 0.5f;
					}
				}
            }
            #endregion
            #region State 20 - UltraFireBall Release
            else if (this.iGauntletState == 20)
			{
                if (this.iGauntletCounter == 30)
                {
					return;
				}
			}
			else if (this.iGauntletState == 21)
			{
				return;
			}
			#endregion
			#region State 30 - IryndaSpell_Meteor Phase
			else if (this.iGauntletState == 30 || this.iGauntletState == 32)
			{
				if (this.iGauntletCounter >= 0)
				{
					// A meteor round lasts iEmanationID × 16 ticks: 80 normally, 112 in the crown
					// version. Meteors fire on ticks where counter mod 16 is 1 (1, 17, 33, 49,
					// 65), giving 5 per round, or 7 with the crown.
					int iEmanationID = 5; // 7 if Crown version
					int iEmanationProjectles = 16;
					if (this.dsoVariables.ContainsKey("CrownVersion"))
					{
						iEmanationID = 7;
					}
					if ((this.iGauntletCounter % iEmanationProjectles == 1) && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						// Only a non-client fires meteors, and only at the first entry of the
						// target list. An empty list skips that meteor without shifting the
						// timing.
						List<WorldActor> victims = Program.game._Enemy_GetTargetList(this, true);
						if (victims.Count > 0)
						{
							WorldActor victim = victims[0];
							this.FireMeteor(victim.xTransform.v2Pos, -1);
						}
					}
					// State 30 is the first round and leads to the idle hold in 31. State 32 is
					// the second round and ends the attack, so a full meteor cast fires 10
					// meteors, or 14 with the crown.
					if (this.iGauntletCounter == iEmanationID * iEmanationProjectles)
					{
						if (this.iGauntletState == 30)
						{
							this.iGauntletCounter = 0;
							this.iGauntletState = 31;
							this.xOwner.xRenderComponent.SwitchAnimation((ushort)Behaviours.DadBossAI.FrameCodeDad.GauntletMeteor_FireReleaseIdle);
							this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)Behaviours.DadBossAI.GauntletMovements_Frames.GauntletMeteor_FireReleaseIdle);
							this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(this.xGaantletFlyW.v2DefaultOffset.X + 5, -10f);
						}
						else if (this.iGauntletState == 32)
						{
							this.xOwner.xRenderComponent.SwitchAnimation(26);
							this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation(26);
							this.xGaantletFlyW.v2CurrentOffsetFromDad = this.xGaantletFlyW.v2DefaultOffset;
							this.xGaantletFlyW.bBobbing = true;
							this.xGaantletFlyW.fSpeedFactor = 0.04f;

							this.xAmaletFlyW.v2CurrentOffsetFromDad = this.xAmaletFlyW.v2DefaultOffset;
							
							// The gauntlet counter is set to -60 and iCounter to -60 while
							// iMainState returns to 0. The negative values count up for 60 ticks
							// before reaching zero, which gives a pause after the attack.
							this.iGauntletCounter = -60;
							this.iGauntletState = 0;
							this.iMainState = 0;
							this.iCounter = -60;
						}
					}
				}
			}
			else if (this.iGauntletState == 31)
			{
				// During the 50-tick hold between the two meteor rounds, fire particles surround
				// the gauntlet every tick and a ground effect appears every eighth tick. At tick
				// 50 the second quake begins with the same setup as the first round.
				Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.Unregistered));
                if (this.iGauntletCounter % 8 == 0) { Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(10.0 * CAS.RandomInVisual.NextDouble()) * new Vector2(1f, 0.7f), (SortedAnimated.SortedAnimatedEffects)(CAS.RandomInVisual.Next(2) == 0 ? 15199 : 15200), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); }

                if (this.iGauntletCounter == 50)
				{
					this.xOwner.xRenderComponent.SwitchAnimation((ushort)FrameCodeDad.GauntletMeteor_Quake);
					this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)GauntletMovements_Frames.GauntletMeteor_Quake);
					this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(this.xGaantletFlyW.v2DefaultOffset.X + 5, 10f);
					this.xGaantletFlyW.iFreezeFor = 12;
					this.xGaantletFlyW.fSpeedFactor = 0.45f;
					this.iGauntletState = 32;
					this.iGauntletCounter = 0;
				}
			}
			#endregion
			#region State 40 - IceNova
			else if (this.iGauntletState == 40)
			{
				// A light-blue ghost trail of the gauntlet is added on ticks 1 to 6. The gauntlet
				// is thrown out front at 12, the cue plays at 14, and the nova goes off at 16.
				if (this.iGauntletCounter <= 6) { Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xGaantletFlyW.xArc.xTransform.v2Pos, this.xGaantletFlyW.xArc, Color.LightBlue, 0.03f)); }
				if (this.iGauntletCounter == 12)
				{
					this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)GauntletMovements_Frames.GauntletIceBarrage_OutFront);
					this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-24f, 0f);
					this.xGaantletFlyW.fSpeedFactor = 0.45f;
				}
				if (this.iGauntletCounter == 14) { CAS.SoundSystem.PlayCue("Dad_IceNovaAttack", this.xOwner.xTransform.v2Pos); }
				if (this.iGauntletCounter == 16)
				{
					CAS.Camera.SetShake(40);
					this.iMainState = 0;
					this.iCounter = -90;
					this.iGauntletCounter = -60;
					this.iGauntletState = 0;

					// Ice lasts 700 ticks, or 1000 when DifficultySetting is above 0. The value is
					// used both for the frost sprites' final-frame switch and for the slippery
					// surface's iDeath.
					int iLowerLim = 700 + (CAS.DifficultySetting > 0 ? 300 : 0);
					Vector2 deathPos = this.xOwner.xTransform.v2Pos + new Vector2(10, 0);
					int rWidth = 146;
					int rHeight = 144;
					// The frost area is a 146×144 rectangle centred 10 px right of the dad.
					// Integer division gives a 14×14 grid of cells, each 10 px apart.
					Rectangle rec = new Rectangle((int)(deathPos.X - rWidth / 2), (int)(deathPos.Y - rHeight / 2), rWidth, rHeight);
					int iXPoss = rec.Width / 10;
					int iYposs = rec.Height / 10;
					for (int i = 0; i < iXPoss; i++)
					{
						for (int j = 0; j < iYposs; j++)
						{
							// iScore counts how many grid edges a cell is within two cells of. A
							// score of 2 or more only happens in the four 2×2 corner blocks, so
							// those 16 cells are skipped and 180 of the 196 cells get frost, which
							// rounds the square.
							int iScore = (i > 1 ? 0 : 1) + (j > 1 ? 0 : 1) + (i < iXPoss - 2 ? 0 : 1) + (j < iYposs - 2 ? 0 : 1);
							if (iScore < 2)
							{
								// Each patch is jittered up to 5 px and built from an upper and a
								// lower frost sprite. Both are tracked together as an
								// IceDependency and reported through IceAdded.
								Vector2 v2Pos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f * (float)(CAS.RandomInVisual.NextDouble()) + new Vector2(rec.X + i * 10, rec.Y + j * 10);
								SortedAnimated a = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, RenderMaster.SubRenderLayer.ShadowLayer, Level.WorldRegion.NotLoaded);
								SortedAnimated b = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, RenderMaster.SubRenderLayer.ShadowLayer, Level.WorldRegion.NotLoaded);
								Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(a).xRenderComponent.AsAnimated(), (ushort)CAS.AnimationFrames.General.FInalFrame, iLowerLim), true);
								Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(b).xRenderComponent.AsAnimated(), (ushort)CAS.AnimationFrames.General.FInalFrame, iLowerLim), true);
								this.lxActiveIces.Add(new DadBossAI.IceDependency(a, b));
								this.IceAdded(v2Pos);
							}
						}
					}

					Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + new Vector2(0, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaTop, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + new Vector2(0, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaBot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", this.xOwner.xTransform.v2Pos);
					// The slippery surface sits at deathPos, but its 75 px debuff sphere is
					// centred on the dad and uses his current collider layers.
					SlipperySurface surface = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlipperySurface, deathPos);
					surface.colDebuffCollider = new SphereCollider(75f, this.xOwner.xTransform.v2Pos, 0, surface);
					surface.colDebuffCollider.xOwnerObject = this.xOwner;
					surface.colDebuffCollider.ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
					surface.iDeath = iLowerLim;

					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						// Only a non-client creates the damaging blast: radius 75, base damage
						// equal to the dad's iATK, knockback 45, breaking power 100, and an 8-tick
						// delay. It leaves out the DynamicEnvironment layer and blocks everything
						// except a perfect guard.
						_EnemySpells_ArbitraryCircularExplosion s = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_Dad_DyingWinter, this.xOwner, this.xOwner.xTransform.v2Pos, false);
						s.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
						s.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(s.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
						s.xAttackPhasePlayer.xStats.iBreakingPower = 100;
						s.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
						s.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
						s.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
						s.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
						s.xAttackPhasePlayer.xStats.fKnockBack = 45f;
						(s.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 75;
						s.iDelay = 8;
					}
					
					// The crown version also fires a spike along every direction in SpikeDirs from
					// 8 px above the dad. It turns off the dad's movement colliders and sets
					// RegisterMoveColliderIn to 80, runs on every role, and needs SpikeDirs to be
					// present.
					if (this.dsoVariables.ContainsKey("CrownVersion"))
					{
						this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
						this.dsoVariables["RegisterMoveColliderIn"] = 80;
						List<Vector2> spikeDirs = (List<Vector2>)this.dsoVariables["SpikeDirs"];
						float fBulletSpeed = 6f;
						Vector2 SpikeOrig = this.xOwner.xTransform.v2Pos - new Vector2(0, 8);
						for (int i = 0; i < spikeDirs.Count; i++)
						{
							Vector2 IceActualDir = spikeDirs[i];

							// Each spike has two parts. A 60-tick visual watcher travels at 6 px
							// per tick with its own small collider, and an invisible straight
							// bullet with radius 14 travels the same path and deals the damage
							// until tick 90.
							FakeIceSpikesWatcher iceWatcher = (FakeIceSpikesWatcher)Program.game._EntityMaster_AddWatcher(new FakeIceSpikesWatcher(SpikeOrig, IceActualDir * fBulletSpeed, 60), true);
							SphereCollider iceCollider = new SphereCollider(8, Vector2.Zero, 0, null)
							{
								ibitLayers = Utility.CreateIntMask(new int[]
							{
									30,
									}) //This thing needs to update its position, else the collision will be off from its visual.
							};
							iceWatcher.SetCollider(iceCollider);
							Program.game._EntityMaster_AddWatcher(new DadIceSpikeColliderHandlerWatcher(SpikeOrig, iceCollider.xMountTransform, 1, (int)CAS.AnimationFrames.DadIceSpikePartTransform.RedRoot), true);
							_EnemySpells_GenericStraightBullet ken = (_EnemySpells_GenericStraightBullet)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet, this.xOwner, SpikeOrig);
							ken.bReflectableOnPerfectGuard = false;
							ken.xRenderComponent.fAlpha = 0f;
							(ken.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 14;
							(ken.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
							ken.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
							ken.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
							ken.v2Direction = IceActualDir;
							ken.fVelocity = fBulletSpeed;
							ken.iDestroyAt = 90;
							ken.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
							ken.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
							ken.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = IceActualDir * 0.5f;
							ken.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = IceActualDir;
							ken.xAttackPhasePlayer.xStats.fKnockBack = 20f;
							ken.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 15f;
							ken.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
							ken.iRegisterAgainstStaticAt = 90;
						}
					}
				}
			}
			#endregion
			#region State 50 - Lightning
			else if (this.iGauntletState == 50)
			{
				// A yellow ghost trail of the gauntlet is added on ticks 1 to 6. The lightning
				// prison appears at tick 6 and the gauntlet releases at tick 70.
				if (this.iGauntletCounter <= 6)
				{
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xGaantletFlyW.xArc.xTransform.v2Pos, this.xGaantletFlyW.xArc, Color.Yellow, 0.03f));
				}

				int iLigthningAt = 70;
				if (this.iGauntletCounter == 6)
				{
					// Create lightning chainwork Spell
					Vector2 deathPos = this.xPlayerLockedOnto.xTransform.v2Pos;
					// The prison spell is placed on the locked-on player. Its damage is the dad's
					// iATK × 1.1 truncated, so 50 gives 55, and it zaps at 70 plus
					// iWorstNetworkDelay ticks.
					_EnemySpells_DadLightning xLightning = (_EnemySpells_DadLightning)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_Dad_Lightning, this.xOwner, deathPos);
					xLightning.iDamage = (int)(this.xOwner.xBaseStats.iATK * 1.1f);
					CAS.SoundSystem.PlayCue("Dad_LightningPrisonAppear", deathPos);
					Program.game.xRenderMaster.RegisterOverShadows(xLightning.xSpecialRC);
					xLightning.iZapAt = iLigthningAt + this.iWorstNetworkDelay;
					int iConduits = 6;
					// Because the Random is seeded from LightningSeed, every peer with the same
					// seed builds the same conduits. Each of the six 60° sectors gets one conduit
					// at 35%–100% of the way through the sector, 60–91 px from the spell.
					Random randomTardent = new Random((int)this.dsoVariables["LightningSeed"]);
					float fSpacerBase = MathHelper.TwoPi / iConduits;
					float fMinFactor = 0.35f;
					for (int i = 0; i < iConduits; i++)
					{
						float fBaseAngle = fSpacerBase * i + (fMinFactor + (1 - fMinFactor) * (float)randomTardent.NextDouble()) * fSpacerBase;
						Vector2 rand = Utility.RadiansToVector2(fBaseAngle);
						float fDistance = 60 + randomTardent.Next(32);

						xLightning.AddConduit(xLightning.xTransform.v2Pos + rand * fDistance);
					}
					this.dsoVariables["LightningSpell"] = xLightning;

					// If LightningSpellPosMod is set, the spell is moved after its conduits are
					// added. Instruction 20 then sends the spell's position as it stands after
					// that move.
					if (this.dsoVariables.ContainsKey("LightningSpellPosMod"))
					{
						xLightning.SetNewPosition((Vector2)this.dsoVariables["LightningSpellPosMod"]);
					}

					Dictionary<ushort, Animation> anims = new Dictionary<ushort, Animation>();
					anims[(ushort)CAS.AnimationFrames.General.Idle] = new Animation((ushort)CAS.AnimationFrames.General.Idle, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/LightningPrison"), new Vector2(110, 99), 4, 10, 212, 222, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0] { });
					SortedAnimated xPrison = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(deathPos, (ushort)CAS.AnimationFrames.General.Idle, anims));
					xPrison.xRenderComponent.fVirtualHeight = 15;
					byte iUkCode = 20;
					float[] fOutput = new float[2] { xLightning.xTransform.v2Pos.X, xLightning.xTransform.v2Pos.Y };
					this.SendClientInstruction(iUkCode, fOutput);
				}
				// The dad's release animation starts 13 ticks early, at tick 57. At tick 70 the
				// gauntlet is thrown out front and the attack ends, with both lightning keys
				// removed so a later cast starts without them.
				if (this.iGauntletCounter == iLigthningAt - 13)
				{
					this.xOwner.xRenderComponent.SwitchAnimation((ushort)FrameCodeDad.GauntletOpeningRelease);
				}
				if (this.iGauntletCounter == iLigthningAt)
				{
					this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)GauntletMovements_Frames.GauntletIceBarrage_OutFront);
					this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-24f, 0f);
					this.xGaantletFlyW.fSpeedFactor = 0.45f;



					this.iGauntletCounter = 0;
					this.iGauntletState = 0;
					this.dsoVariables.Remove("LightningSpell");
					this.dsoVariables.Remove("LightningSpellPosMod");
					this.iMainState = 0;
					this.iCounter = -60;
				}
			}
            #endregion
            #region State 60 - Vine Slam
            else if (this.iGauntletState == 60)
			{
				// At tick 8 the vine root is aimed at the locked-on player's believed position and
				// spawns 6 px along that aim. The spell is created only on a non-client, while the
				// green ghost and five particles within ±0.25 rad of the aim appear on every role.
				if (this.iGauntletCounter == 8)
				{
					this.iGauntletCounter = 0;
					this.iGauntletState = 61;
					float iVinePanSpeed = 3.5f;
					Vector2 v2Dir = Utility.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos);
					Vector2 v2VinePos = v2Dir * 6f;
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						_EnemySpells_SummerElderRoot awebo = (_EnemySpells_SummerElderRoot)Program.GetTheGame()._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)40097, this.xOwner, this.xOwner.xTransform.v2Pos + v2VinePos, true, iVinePanSpeed, v2Dir.X, v2Dir.Y);
						awebo.fVelocity = iVinePanSpeed;
						awebo.v2Direction = v2Dir;
						(awebo.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 4;
						awebo.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
						awebo.xAttackPhasePlayer.xStats.fKnockBack = 0;
						// The root gets speed 3.5, radius 4, no knockback, an exist timer starting
						// at -40, and Players added to its layers.
						awebo.iExistTimer = -40;
						awebo.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
					}
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent, new Color(19, 184, 69), 0.03f)).xRenderComponent.fVirtualHeight = 8f;
					for (int i = 0; i < 5; i++)
					{
						float fVar = 0.25f;
						Vector2 v2DirPart = Utility.RotateDirectionVector(v2Dir, -fVar + fVar * 2f * (float)CAS.RandomInVisual.NextDouble());
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xOwner.xTransform.v2Pos + v2VinePos, SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall, v2DirPart * (2f + 2f * (float)CAS.RandomInVisual.NextDouble()), 60, 4, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
					}
				}
			}
			else if (this.iGauntletState == 61)
			{
				// Earth particles surround the gauntlet each tick. The dad starts the release at
				// tick 21, and at tick 34 the gauntlet is thrown out front and the vine slams
				// begin.
				Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.Unregistered));
				if (this.iGauntletCounter == 21) { this.xOwner.xRenderComponent.SwitchAnimation((ushort)Behaviours.DadBossAI.FrameCodeDad.GauntletOpeningRelease); }
				if (this.iGauntletCounter == 34)
				{
					this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)Behaviours.DadBossAI.GauntletMovements_Frames.GauntletIceBarrage_OutFront);
					this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-24f, 0f);
					this.xGaantletFlyW.fSpeedFactor = 0.45f;
					this.iGauntletState = 62;
					this.iGauntletCounter = 0;
				}
			}
			else if (this.iGauntletState == 62)
			{
				// All vine logic and the end of this state run only on a non-client, so a client
				// stays in state 62 as far as this method goes.
				if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
				{
					List<int> iVinesAt = new List<int>()
					{
						4,
						12,
						24,
						36
					};
					// At ticks 4, 12, 24 and 36 the i-th vine uses direction i and is placed 30 px
					// on the opposite side of the player, with up to 8 px of jitter.
					for (int i = 0; i < iVinesAt.Count; i++)
					{
						if (iVinesAt[i] == this.iGauntletCounter)
						{
							Random rand = CAS.RandomInLogic;
							byte iDir = (byte)i;
							Vector2 v2Pos = this.xPlayerLockedOnto.xTransform.v2Pos + -Utility.AnimationDirectionToVector2(iDir) * 30 + Utility.RandomizeVector2Direction(rand) * 8;
							if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2Pos)))
							{
								// Each vine takes the next value of ISpellInstance.iIDPool as its
								// id, and the pool is advanced so later spawns get a different id.
								ushort wId = ISpellInstance.iIDPool;
								ISpellInstance.iIDPool += 1;
								this.SpawnVine(wId, v2Pos, iDir);
							}
							else
							{
								// When the first spot is outside the room, the spot starts at the
								// player and moves 40 px toward the room centre. It then takes
								// random 14 px steps, at least one, until no existing
								// GiantVineSlam is within 12 px, and spawns only if the result is
								// inside recHomeRectangle.
								List<_EnemySpells_GiantVineSlam> olle4 = Program.game.xEntityMaster.dixActiveSpellInstances.Values.OfType<_EnemySpells_GiantVineSlam>().ToList();

								v2Pos = this.xPlayerLockedOnto.xTransform.v2Pos;
								Vector2 v2ShortenDir = Utility.Normalize(Utility.PointToVector2(recHomeRectangle.Center) - v2Pos);
								v2Pos += v2ShortenDir * 40;
								bool colliding;
								do
								{
									v2Pos += Utility.RandomizeVector2Direction(rand) * 14;
									colliding = false;
									foreach (var item in olle4)
									{
										if (Vector2.Distance(item.xTransform.v2Pos, v2Pos) < 12)
										{
											colliding = true;
										}
									}
								} while (colliding);
								if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2Pos)))
								{
									ushort wId = ISpellInstance.iIDPool;
									ISpellInstance.iIDPool += 1;
									this.SpawnVine(wId, v2Pos, iDir);
								}
							}
						}
					}
					// The crown version spawns extra vines at random spots in the room, each at
					// least 20 px from every existing vine, on ticks from 30 to 70 divisible by 4.
					// That gives ticks 32, 36 … 68, ten vines with random directions. It also adds
					// the dad to lxToRecall at ticks 40 and 60.
					if (this.dsoVariables.ContainsKey("CrownVersion"))
					{
						int iTimes = 4;
						int iInterval = 10;
						// Appending 30 + 4 × 10 + 6 = 76 moves the last entry, so the state ends
						// at tick 77 instead of 37.
						iVinesAt.Add(30 + iTimes * iInterval + 6);
						if (this.iGauntletCounter == 40 || this.iGauntletCounter == 60) { Program.game.xEntityMaster.lxToRecall.Add(this.xOwner); }
						if (this.iGauntletCounter >= 30 && (this.iGauntletCounter % iTimes == 0) && (this.iGauntletCounter <= 30 + iTimes * iInterval))
						{
							List<_EnemySpells_GiantVineSlam> olle4 = Program.game.xEntityMaster.dixActiveSpellInstances.Values.OfType<_EnemySpells_GiantVineSlam>().ToList();
							Vector2 v2Pos;
							bool colliding;
							do
							{
								v2Pos = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
								colliding = false;
								foreach (var item in olle4)
								{
									colliding |= (Vector2.Distance(v2Pos, item.xTransform.v2Pos) < 20);
								}
							} while (colliding);
							byte iDir = (byte)CAS.RandomInLogic.Next(4);
							ushort wId = ISpellInstance.iIDPool;
							ISpellInstance.iIDPool += 1;
							this.SpawnVine(wId, v2Pos, iDir);
						}
					}
					// The state ends one tick after the last scheduled vine, and the main AI gets
					// a 120-tick pause through iCounter = -120.
					if (this.iGauntletCounter == iVinesAt[iVinesAt.Count - 1] + 1)
					{
						this.iGauntletState = 0;
						this.iGauntletCounter = 0;
						this.iMainState = 0;
						this.iCounter = -120;
					}
				}
			}
			#endregion
			#region State 70-73 - Fireball
			else if (this.iGauntletState == 70)
			{
				// The gauntlet flies toward GauntletTargetPos at the larger of 3 px and 2.5% of
				// the remaining distance per tick: 200 px away gives 5 px, 80 px away gives 3 px.
				// Once within one step it snaps, so the render offset plus position lands on the
				// target.
				Vector2 v2TargetArtifactPosition = (Vector2)this.dsoVariables["GauntletTargetPos"];
				Vector2 v2ObjectPosition = this.xGaantletFlyW.RenderedPosition;
				float distanceDiff = Vector2.Distance(v2TargetArtifactPosition, v2ObjectPosition);
				float fMovementSpeedFactor = System.Math.Max(3f, distanceDiff * 0.025f);
				Vector2 v2MovementDir = Utility.Normalize(v2TargetArtifactPosition - v2ObjectPosition);
				if (distanceDiff > fMovementSpeedFactor)
				{
					this.xGaantletFlyW.xArc.xTransform.v2Pos += v2MovementDir * fMovementSpeedFactor;
				}
				else
				{
					this.xGaantletFlyW.xArc.xTransform.v2Pos = v2TargetArtifactPosition - this.xGaantletFlyW.xArc.v2OffsetRenderPos;
					this.iGauntletState = 71;
					// The counter is capped at 20 on arrival, so state 71's wait for 40 lasts at
					// least 20 more ticks.
					this.iGauntletCounter = System.Math.Min(20, this.iGauntletCounter);
				}
				v2MovementDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2MovementDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, v2MovementDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
			}
			else if (this.iGauntletState == 71)
			{
				Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));

				// After the wait the sweep cue plays, fireball warnings are created with the value
				// 26, and the sweep starts with a fresh counter.
				if (this.iGauntletCounter >= 40)
				{
					this.iGauntletCounter = 0;
					this.iGauntletState = 72;
                    CAS.SoundSystem.PlayCue("Dad_FireballGauntletSweep", this.xGaantletFlyW.xArc.xTransform);
					this.CreateFireballWarnings(26);
				}
			}
			else if (this.iGauntletState == 72)
			{
				// Begin the spawning of fireballs here. Kill this state in the middle of the routine.

				// parallel fireballs 20px separation

				int iSideFireballs = (int)this.dsoVariables["FireballVolleysFired"]; // Also doubles as volleys fired
				int iFireballsFired = (int)this.dsoVariables["FiredFireballs"]; // Doubles just as the ball counter
				List<int> iBallLaneRates = (List<int>)this.dsoVariables["FireballLanes"];

				// iYElements is the room height in 20 px lanes, rounded up: a height of 230 gives
				// 11 + 1 = 12 lanes. The sweep ends 20 × 12 + 20 = 260 px below GauntletTargetPos.
				int iYElements = this.recHomeRectangle.Height / 20 + ((this.recHomeRectangle.Height % 20 > 0) ? 1 : 0); //Amount of separated zones/lanes
				Vector2 referencePos = (Vector2)this.dsoVariables["GauntletTargetPos"];
				Vector2 referencePos2 = referencePos + new Vector2(0, 20 * iYElements + 20);
				bool bEvenSweep = iSideFireballs % 2 == 0;

				// Even sweeps move the gauntlet 10 px down each tick and odd sweeps 10 px up. Odd
				// sweeps also read FireballLanes from the back, so the lanes fire in the reverse
				// order.
				this.xGaantletFlyW.xArc.xTransform.v2Pos.Y += (bEvenSweep ? 10 : -10); //Gives the pattern a noticeable difference in 2 sides.
				if (iBallLaneRates.Count > iFireballsFired)
				{
					int iHeightFireball = iBallLaneRates[iFireballsFired];
					if (!bEvenSweep)
					{
						iHeightFireball = iBallLaneRates[iBallLaneRates.Count - 1 - iFireballsFired];
					}
					float fYPos = iHeightFireball * 20;
					// The first ball of a sweep records the frame it fired on in FirstBallAt.
					// Later balls measure their counter offset from that frame.
					if (iFireballsFired == 0)
					{
						this.dsoVariables["FirstBallAt"] = Program.game.xStateMaster.iInGameFrameUpdates;
						this.dsoVariables["UntilFireballLeave"] = 40 + (int)(CAS.FrameDelayOfWorstClient * 0.75f);
					}
					bool bcond;
					if (bEvenSweep)
					{
						bcond = this.xGaantletFlyW.RenderedPosition.Y > (referencePos.Y + fYPos);
					}
					else
					{
						bcond = this.xGaantletFlyW.RenderedPosition.Y < (referencePos.Y + fYPos);
					}

					// A ball fires once the gauntlet passes its lane, at reference Y + lane × 20,
					// moving in the sweep's direction. Only one ball can fire per tick, so lanes
					// passed in the same tick fire on the following ticks.
					if (bcond)
					{		
						iFireballsFired++;
						this.dsoVariables["FiredFireballs"] = iFireballsFired;

						uint first = (uint)this.dsoVariables["FirstBallAt"];

						Vector2 fireObjPos = referencePos + new Vector2(10, fYPos);
						int iCounterValue = (int)(Program.game.xStateMaster.iInGameFrameUpdates - first);
						if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
						{
							byte iUkCode = 1;
							// The fuse is 40 + 0.75 × iWorstNetworkDelay ticks, so a delay of 20
							// gives 55. Each ball's counter starts at the frames elapsed since the
							// first ball plus a random 0–3, and only the first ball of a sweep
							// plays a sound.
							int iDelay = 40 + (int)(this.iWorstNetworkDelay * 0.75f);
							int iRand = CAS.RandomInLogic.Next(4);
							_EnemySpells_DadFireball pking = (_EnemySpells_DadFireball)Program.game._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)40095, this.xOwner, fireObjPos, true, iUkCode, iDelay, iCounterValue + iRand);
							pking.SetInfo(iUkCode, this.xOwner.xBaseStats.iATK, iDelay, 1);
							pking.iCounter = (iCounterValue + iRand); //In case anything was flawed because it was created later.
							if (iFireballsFired == 1)
							{
								pking.bPlaySound = true;
							}
						}
					}
				}
				// An orange-red ghost trail of the gauntlet is added on every tick of the sweep.
				Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xGaantletFlyW.xArc.xTransform.v2Pos, this.xGaantletFlyW.xArc, Color.OrangeRed, 0.03f));

				// The sweep ends when the gauntlet's transform Y reaches the far reference: at or
				// below referencePos2 for even sweeps, or back at or above referencePos for odd
				// ones.
				if ((bEvenSweep && this.xGaantletFlyW.xArc.xTransform.v2Pos.Y >= referencePos2.Y) || (!bEvenSweep && this.xGaantletFlyW.xArc.xTransform.v2Pos.Y <= referencePos.Y))
				{
					// If client mode, make this loop end prematurely
					if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
					{
						// A client stops in the empty state 74. It does not count volleys and
						// relies on the non-client's instructions 13 and 14.
						this.iGauntletState = 74;
						this.iGauntletCounter = 0;
					}
					else
					{
						int iSweeps = (int)this.dsoVariables["FireballVolleysToFire"];
						iSideFireballs++;
						this.dsoVariables["FireballVolleysFired"] = iSideFireballs;
						// If more volleys remain, the next sweep waits again in state 71 from
						// counter 18, or 26 when DifficultySetting is 3 or more, which leaves 22
						// or 14 ticks before it starts. Clients are told with instruction 13, and
						// after the last volley instruction 14 moves everyone on to state 78.
						if (iSideFireballs < iSweeps)
						{
							this.iGauntletState = 71;
							this.iGauntletCounter = 18 + (CAS.DifficultySetting >= 3 ? 8 : 0);
							PrepareForFireballRow();
							this.SendClientInstruction(13, new float[0] { });
						}
						else
						{
							this.iGauntletState = 78;
							this.iGauntletCounter = 0;
							this.SendClientInstruction(14, new float[0] { });
						}
					}
				}
			}
			else if (this.iGauntletState == 74)
			{
				// Only reached if this mode is the Client's.
			}
			else if (this.iGauntletState == 75)
			{
				// For 40 ticks two fire particles per tick circle the gauntlet, at 20 px and 40
				// px. Then it stops following the dad and moves on to the slide in state 76.
				Vector2 v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - v2FireParticleDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
				v2FireParticleDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xGaantletFlyW.RenderedPosition - (v2FireParticleDir * 40), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, v2FireParticleDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));

				if (this.iGauntletCounter >= 40)
				{
					this.iGauntletCounter = 0;
					this.iGauntletState = 76;
					this.xGaantletFlyW.fSpeedFactor = 0;
				}
			}
			else if (this.iGauntletState == 76)
			{
				// The gauntlet moves 14 px right per tick until its X reaches the brand's X. The
				// sword swipe then starts with both artifacts no longer following.
				float velocidad = 14;
				this.xGaantletFlyW.xArc.xTransform.v2Pos.X += velocidad;

				if (this.xGaantletFlyW.xArc.xTransform.v2Pos.X >= this.xBrandFlyW.xArc.xTransform.v2Pos.X)
				{
					this.iGauntletState = 77;
					this.iGauntletCounter = 0;
					this.v2PassiveTargetPos = Vector2.Zero;
					this.xGaantletFlyW.fSpeedFactor = 0f;
					this.xBrandFlyW.fSpeedFactor = 0f;

					// The swipe is an 18 px sphere on the sword, set 4 px below its render offset
					// and warped to 80% height. It deals 2 × iATK with knockback 35 pushing to the
					// side, and is kept in SwordAP so state 77 can unregister it.
					AttackPhase swipeAP = new AttackPhase(xArtifact_Sword);
					SphereCollider swipeCol = new SphereCollider(18, new Vector2(0, 4) + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos, xArtifact_Sword.xRenderComponent.xTransform, 0f, xArtifact_Sword);
					swipeCol.xAttackPhase = swipeAP;
					swipeCol.SetWarp(new Vector2(1f, 0.8f));
					swipeAP.lxCurrentColliders.Add(swipeCol);
					swipeAP.xStats.iBaseDamage = (int)(this.xOwner.xBaseStats.iATK * 2.0f);
					swipeAP.xStats.fKnockBack = 35f;
					swipeAP.xStats.fKnockBackOnPerfectGuard = 25f;
					swipeAP.xStats.bKnockbackShieldRedistribution = false;
					swipeAP.xStats.v2SideKnockbackOverride = new Vector2(1, 0);
					swipeAP.lenLayers.Add(Collider.ColliderLayers.Players);
					swipeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
					swipeAP.RegisterCurrent();
					this.dsoVariables["SwordAP"] = swipeAP;
				}
			}
			else if (this.iGauntletState == 77)
			{
				// Each tick the dad, gauntlet and brand all move 14 px right and 36 fire impacts
				// (12 + 24 × 1) appear within 18 px of the sword.
				float fBurnGroundVelocity = 14;
				Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent, Color.OrangeRed, 0.03f));
				this.xOwner.xTransform.v2Pos.X += fBurnGroundVelocity;
				this.xGaantletFlyW.xArc.xTransform.v2Pos.X += fBurnGroundVelocity;
				this.xBrandFlyW.xArc.xTransform.v2Pos.X += fBurnGroundVelocity;
				float fFactor = 1f;
				int iELementsOfBurning = (int)(12 + 24 * fFactor);
				for (int i = 0; i < iELementsOfBurning; i++)
				{
					Vector2 bruh = xArtifact_Sword.xRenderComponent.xTransform.v2Pos + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos;
					Vector2 v2FirePos = bruh + (CAS.RandomInVisual.Next(18) * Utility.RandomizeVector2Direction(CAS.RandomInVisual));
					Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FirePos, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_FireImpact, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}

				int SLIDEThinHeight = 30;
				// The burning strip covers exactly the 14 px the dad just moved, 30 px tall and
				// centred on his Y, so successive ticks leave an unbroken trail.
				this.CreateBurningGround_Rectangle(new Rectangle((int)(this.xOwner.xTransform.v2Pos.X - fBurnGroundVelocity), (int)(this.xOwner.xTransform.v2Pos.Y - SLIDEThinHeight / 2), (int)fBurnGroundVelocity, SLIDEThinHeight));

                // The slide stops once the dad is within 30 px of the room's right edge. The swipe
                // is unregistered there, so it only hits during the slide.
                if (this.xOwner.xTransform.v2Pos.X >= (this.recHomeRectangle.Right - 30))
				{
					this.iGauntletState = 78;
					this.iGauntletCounter = 0;
					AttackPhase swipeAP = (AttackPhase)this.dsoVariables["SwordAP"];
					swipeAP.UnregisterCurrent();
				}
			}
			else if (this.iGauntletState == 78)
			{
				int iVolleysFired = (int)this.dsoVariables["FireballVolleysFired"];

				// At tick 60 the dad switches to 46 if his active animation is 41 and to 45
				// otherwise, while the artifacts drift back to their default offsets. At tick 90
				// the attack ends with a 60-tick pause for the main AI.
				if (this.iGauntletCounter == 60)
				{
					this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.xRenderComponent.iActiveAnimation == 41 ? 46 : 45));
					this.xBrandFlyW.v2CurrentOffsetFromDad = this.xBrandFlyW.v2DefaultOffset;
					this.xGaantletFlyW.v2CurrentOffsetFromDad = this.xGaantletFlyW.v2DefaultOffset; // Fly back to home.
					this.xGaantletFlyW.fSpeedFactor = 0.1f;
				}
				if (this.iGauntletCounter == 90)
				{
					this.iGauntletState = 0;
					this.iGauntletCounter = 0;
					this.iMainState = 0;
					this.iCounter = -60;
					this.xGaantletFlyW.fSpeedFactor = 0.5f;
				}
			}
			#endregion
			#region State 80 - IceSpikes
			else if (this.iGauntletState == 80)
			{
				// At tick 4 the dad's movement colliders are turned off and RegisterMoveColliderIn
				// is set to 80. Three spikes go out from 4 px below the gauntlet: one straight
				// along IceSpikeDir and two rotated by -0.5 and +0.5 rad.
				if (this.iGauntletCounter == 4)
				{
					CAS.SoundSystem.PlayCue("Dad_IceSpikesAttack", this.xGaantletFlyW.RenderedPosition);
					this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
					this.dsoVariables["RegisterMoveColliderIn"] = 80;
					Vector2 v2IceDir = (Vector2)this.dsoVariables["IceSpikeDir"];
					float fBulletSpeed = 8f;
					int iDiesAt = 60;
					float fSpread = 0.5f;
					Vector2 v2SpikeOrig = this.xGaantletFlyW.RenderedPosition + new Vector2(0, 4);
					for (int i = 0; i < 3; i++)
					{
						Vector2 v2IceActualDir;
						if (i == 0)
						{
							v2IceActualDir = v2IceDir;
						}
						else if (i == 1)
						{
							v2IceActualDir = Utility.RotateDirectionVector(v2IceDir, -fSpread);
						}
						else
						{
							v2IceActualDir = Utility.RotateDirectionVector(v2IceDir, fSpread);
						}

						CAS.Camera.SetShake(30);

						// As in the crown nova, each spike has a visual watcher, which lives 60
						// ticks at 8 px per tick, and an invisible bullet that does the damage.
						// The bullet has radius 14, base damage iATK and knockback 30, breaks even
						// a perfect guard, and is destroyed at tick 90.
						FakeIceSpikesWatcher iceWatcher = (FakeIceSpikesWatcher)Program.game._EntityMaster_AddWatcher(new FakeIceSpikesWatcher(v2SpikeOrig, v2IceActualDir * fBulletSpeed, iDiesAt), true);

						SphereCollider iceCollider = new SphereCollider(1, Vector2.Zero, 0, null)
						{
							ibitLayers = Utility.CreateIntMask(new int[]
						{
								30,
								}) //This thing needs to update its position, else the collision will be off from its visual.
						};
						iceWatcher.SetCollider(iceCollider);
						Program.game._EntityMaster_AddWatcher(new DadIceSpikeColliderHandlerWatcher(v2SpikeOrig, iceCollider.xMountTransform, 1, (int)CAS.AnimationFrames.DadIceSpikePartTransform.RedRoot), true);
						_EnemySpells_GenericStraightBullet mandarina = (_EnemySpells_GenericStraightBullet)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet, this.xOwner, v2SpikeOrig);
						mandarina.bReflectableOnPerfectGuard = false;
						mandarina.xRenderComponent.fAlpha = 0f;

						(mandarina.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 14;
						(mandarina.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
						mandarina.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
						mandarina.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
						mandarina.v2Direction = v2IceActualDir;
						mandarina.fVelocity = fBulletSpeed;
						mandarina.iDestroyAt = 90;
						mandarina.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
						mandarina.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
						mandarina.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = v2IceActualDir * 0.5f;
						mandarina.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2IceActualDir;
						mandarina.xAttackPhasePlayer.xStats.fKnockBack = 30f;
						mandarina.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 15f;
						mandarina.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
						mandarina.iRegisterAgainstStaticAt = 90;
					}
				}
				// At tick 60 the gauntlet returns to its hold animation 24 px behind the dad, and
				// the main AI is handed back with iCounter = -60. iGauntletState stays 80, and
				// nothing else happens in it after tick 60.
				if (this.iGauntletCounter == 60)
				{
					this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation((ushort)GauntletMovements_Frames.GauntletAttackHold);
					this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-24f, 0f);
					this.xGaantletFlyW.fSpeedFactor = 0.45f;
					this.iMainState = 0;
					this.iCounter = -60;
				}
			}
			#endregion
		}
	}
}
