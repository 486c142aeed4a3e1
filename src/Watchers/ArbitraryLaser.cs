/*
 * Draws a charging laser beam from v2Origin to v2Target and runs its attack through a
 * frame-counted state machine. iState 0 waits, 1 builds up with converging and spreading effects,
 * 2 fires with a registered box hitbox, sounds and impact effects, and 3 fades the beam before
 * marking the watcher for destruction. OnAdd registers Render as a render delegate sharing
 * xTransform, Update advances iCounter once per call and switches state when it reaches the
 * configured frame counts, and OnRemove releases the hitbox, render delegate and loop sound.
 * RecalculateHitbox re-fits the hitbox after the ends move while firing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;

namespace Watchers
{
	public class ArbitraryLaser : Watcher
	{
		//Render values
		public Vector2 v2Origin;
		/// <summary>
		/// Both ends are world coordinates; Render subtracts the camera's top-left, and the
		/// rasterized line between them drives drawing, effect spawning and depth sorting.
		/// </summary>
		public Vector2 v2Target;
		/// <summary>
		/// An empty string disables the sound; it plays once when firing starts, as an interface
		/// cue when bSoundIsInterface is set, otherwise positioned at v2Origin.
		/// </summary>
		public string sPlaySoundOnFire = "";
		public string sPlayImpactSound = "Explode2a";
		/// <summary>
		/// Frames between two impact sounds while firing.
		/// </summary>
		public int iImpactSoundCooldown = 4;
		/// <summary>
		/// Frame of the firing phase at which the hitbox is removed; -1 keeps it until the fade.
		/// </summary>
		public int iUnregisterAttackPhaseAfter = -1;
		/// <summary>
		/// The hitbox is this fraction of the firing core width.
		/// </summary>
		public float fHitboxWidthScaling = 1f;
		public bool bSoundIsInterface = true;
		/// <summary>
		/// Started when firing starts and held in cueLoopSound so it can be stopped at the fade, at
		/// the end, on Cancel or on removal; empty disables it.
		/// </summary>
		public string sPlayLoopSound = "";
		public bool bLoopSoundIsInterface = true;
		public SoundSystem.CueWrapper cueLoopSound;

		/// <summary>
		/// During buildup one entry is picked at random every third frame and spawned between the
		/// min and max distance from v2Origin, moving inward to it.
		/// </summary>
		public List<SortedAnimated.SortedAnimatedEffects> lenStartupEffects = new List<SortedAnimated.SortedAnimatedEffects>();
		public float fStartupEffects_MinDistance = 10;
		public float fStartupEffects_MaxDistance = 15;

		/// <summary>
		/// None disables it; otherwise five of these spawn on every buildup frame at random points
		/// along the beam.
		/// </summary>
		public SortedAnimated.SortedAnimatedEffects enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;

		/// <summary>
		/// 0 waiting, 1 buildup, 2 firing, 3 fading; Render draws nothing while it is 0.
		/// </summary>
		public int iState;
		/// <summary>
		/// Frames since the current state began; reset to 0 on each transition and incremented
		/// before the state checks, so the first Update in a new state sees 1.
		/// </summary>
		public int iCounter;

		/// <summary>
		/// Frame counts of the buildup, firing and fade states; iStartWaitEndAt below is the length
		/// of state 0.
		/// </summary>
		public int iBuildupEndAt = 60;
		public int iLaserFiringTime = 60;
		public int iDisappearCompleteAt = 12;

		//Attack values
		public IEntity xOwner;
		public int iStartWaitEndAt;

		/// <summary>
		/// Bitmask written to the hitbox's ibitLayers every time it is fitted, replacing the
		/// collider's own value.
		/// </summary>
		public int ibitColliderLayerForAttackPhase;

		public SortedAnimated.SortedAnimatedEffects enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.None;
		/// <summary>
		/// True spawns a new enEffectAtLaserEnd at the target every fourth firing frame; false
		/// spawns a single xEndEffect when firing starts, keeps it on the target and switches it to
		/// animation 2 when firing ends.
		/// </summary>
		public bool bEndEffectIsOneShot = true;
		public SortedAnimated xEndEffect;

		/// <summary>
		/// Chooses the above-sorted or the sorted render list in OnAdd; when false, Update also
		/// moves xTransform along the beam for depth sorting.
		/// </summary>
		public bool bAboveSorted = true;

		public LaserStyle xBuildUpLaserStyle;
		public LaserStyle xFiringLaserStyle;
		/// <summary>
		/// Widths are in pixels: iTotalWidth with cSideColor is the outer band, iCenterWidth with
		/// cCenterColor the core drawn over it.
		/// </summary>
		public class LaserStyle
		{
			public int iTotalWidth;
			public int iCenterWidth;
			public Color cSideColor;
			public Color cCenterColor;

			public LaserStyle(int iTotalWidth, int iCenterWidth, Color cSideColor, Color cCenterColor)
			{
				this.iTotalWidth = iTotalWidth;
				this.iCenterWidth = iCenterWidth;
				this.cSideColor = cSideColor;
				this.cCenterColor = cCenterColor;
			}
		}

		public DelegateRenderComponent delRender;


		/// <summary>
		/// Optional sprite whose animations follow the laser; 65535 in any of the animation fields
		/// below skips that switch.
		/// </summary>
		public SortedAnimated xThingThatIsFiring;
		public int iStartPrepareFireAnimationXFramesBeforeFire = 10;
		public ushort iAnimationForPrepareFire = 65535;
		public ushort iAnimationForFiring = 65535;
		public ushort iAnimationForEnd = 65535;

		/// <summary>
		/// Shake strength applied every fourth firing frame; 0 disables it.
		/// </summary>
		public int iCameraShake = 0;

		//Attack vars
		public Vector2 v2AttackPhaseOffset;
		public AttackStats xAttackStats;
		public AttackPhase xLaserAP;




		/// <summary>
		/// On a network client, frames still to catch up: each Update spends one of them by running
		/// an extra nested Update.
		/// </summary>
		public int iClientDelayToCover;
		public bool bInDelayUpdate;
		/// <summary>
		/// Rasterizes the beam into pixel points and draws each as a square of txNoTex scaled to
		/// the band width and centered on the point, first the outer band, then the core; widths
		/// truncate to whole pixels, so a scale below 1 draws nothing.
		/// </summary>
		public void Render( Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch )
		{
			if ( iState == 0 ) { return; }


			Vector2 v2UsedOrigin = v2Origin;
			List<Vector2> v2Points = Utility.BresenhamLine( (int)v2Target.X, (int)v2Target.Y, 
				(int)v2UsedOrigin.X, (int)v2UsedOrigin.Y );
			
			float fUsedAlpha = 0.2f + (( iCounter % 4 < 2 ) ? 0f : 0.8f);


			// The buildup style is used only in state 1; firing and fading both use the firing
			// style.
			LaserStyle xUsedStyle = ( iState == 1 ) ? xBuildUpLaserStyle : xFiringLaserStyle;

			// Flickers in two-frame steps: iCounter 0 and 1 give alpha 0.6, 2 and 3 give 1.0,
			// repeating.
			fUsedAlpha = 0.6f + ((iCounter % 4 < 2) ? 0f : 0.4f);

			v2UsedOrigin.Y -= 1f;
			v2Points = Utility.BresenhamLine( (int)v2Target.X, (int)v2Target.Y, 
				(int)v2UsedOrigin.X, (int)v2UsedOrigin.Y );

			if ( v2Points.Count >= 1 && xUsedStyle != null )
			{
				float fLayerAlpha = 1;
				float fAppearScale = 1f;
				// The fade shrinks every width linearly: with iDisappearCompleteAt 12, iCounter 6
				// gives half width and 12 gives zero.
				if ( iState == 3 ) { fAppearScale = 1f - (float)iCounter / iDisappearCompleteAt; } 


				



				float fWidthScale = 1;
				for ( int i = 0; i < v2Points.Count; i++ )
				{
					int iDistanceFromTarget = v2Points.Count - i;
					float fBreakpoint = 1f;
					// Tapers the last iTotalWidth points of the list to a point; fWidthScale is
					// not reset inside the loop, so it stays 1 until the tail. Example: width 20,
					// 100 points, i 90 gives distance 10 and scale 0.5, i 99 gives 0.05.
					if ( v2Points.Count > xUsedStyle.iTotalWidth )
					{
						if ( iDistanceFromTarget / fBreakpoint < xUsedStyle.iTotalWidth )
						{
							fWidthScale = Math.Max( 1, iDistanceFromTarget / fBreakpoint ) / xUsedStyle.iTotalWidth;
						}
					}

					float fAppearScale2 = 1f;

					if ( iState == 1 )
					{
						// The outer band grows to full width over the first 10 buildup frames.
						fAppearScale2 = Math.Min( 1f, iCounter / 10f );
					}



					// Points near index 0 fade in over the first 60 points, or over the first 10
					// during buildup.
					fLayerAlpha = Math.Min( 1f, i / 60f );
					if ( iState == 1 )
					{
						fLayerAlpha = Math.Min( 1f, i / 10f );

						float fFadeOutTime = 8f;
						// The last 8 buildup frames shrink the beam toward a tenth of its width:
						// with iBuildupEndAt 60, iCounter 56 gives 1 - 4/8*0.9 = 0.55 and 60 gives
						// 0.1.
						if ( iCounter > iBuildupEndAt - fFadeOutTime )
						{
							fAppearScale2 = 1f - ( iCounter - ( iBuildupEndAt - fFadeOutTime ) )
								/ fFadeOutTime * 0.9f;
						}
					}

					// The first three firing frames draw a faint black band and frames four to six
					// a faint side-colored band, both at total width, before the full beam
					// appears.
					if ( iState == 2 && iCounter <= 3 )
					{
						spriteBatch.Draw( RenderMaster.txNoTex, v2Points[i] - Program.game.xCamera.v2TopLeft,
							null, Color.Black * fUsedAlpha * fLayerAlpha * 0.2f,
							0.0f, Vector2.One / 2f, (int)( xUsedStyle.iTotalWidth * fAppearScale * fWidthScale * fAppearScale2 ), 0,
							0f );
					}
					else if ( iState == 2 && iCounter <= 6 )
					{
						spriteBatch.Draw( RenderMaster.txNoTex, v2Points[i] - Program.game.xCamera.v2TopLeft,
							null, xUsedStyle.cSideColor * fUsedAlpha * fLayerAlpha * 0.2f,
							0.0f, Vector2.One / 2f, (int)( xUsedStyle.iTotalWidth * fAppearScale * fWidthScale * fAppearScale2 ), 0,
							0f );
					}
					else
					{
						spriteBatch.Draw( RenderMaster.txNoTex, v2Points[i] - Program.game.xCamera.v2TopLeft,
						  null, xUsedStyle.cSideColor * fUsedAlpha * fLayerAlpha * 0.7f,
						  0.0f, Vector2.One / 2f, (int)( xUsedStyle.iTotalWidth * fAppearScale * fWidthScale * fAppearScale2 ), 0,
						  0f );
					}
				}

				fWidthScale = 1;
				// Core pass, with the same taper and fades as the outer band but measured against
				// iCenterWidth.
				for ( int i = 0; i < v2Points.Count; i++ )
				{
					int iDistanceFromTarget = v2Points.Count - i;
					float fBreakpoint = 1f;
					if ( v2Points.Count > xUsedStyle.iCenterWidth )
					{
						if ( iDistanceFromTarget / fBreakpoint < xUsedStyle.iCenterWidth )
						{
							fWidthScale = Math.Max( 1, iDistanceFromTarget / fBreakpoint ) / xUsedStyle.iCenterWidth;
						}
					}

					float fAppearScale2 = 1f;

					if ( iState == 1 )
					{
						// Unlike the outer band, the core grows over the whole buildup rather than
						// 10 frames.
						fAppearScale2 = Math.Min( 1f, iCounter / (float)iBuildupEndAt );
					}


					fLayerAlpha = Math.Min( 1f, i / 60f );
					if ( iState == 1 )
					{
						fLayerAlpha = Math.Min( 1f, i / 10f );

						float fFadeOutTime = 8f;
						if ( iCounter > iBuildupEndAt - fFadeOutTime )
						{
							fAppearScale2 = 1f - ( iCounter - ( iBuildupEndAt - fFadeOutTime ) )
								/ fFadeOutTime * 0.9f;
						}
					}

					if ( iState == 2 && iCounter <= 3 )
					{
						spriteBatch.Draw( RenderMaster.txNoTex, v2Points[i] - Program.game.xCamera.v2TopLeft,
							null, Color.Black * fUsedAlpha * fLayerAlpha * 0.2f,
							0.0f, Vector2.One / 2f, (int)( xUsedStyle.iTotalWidth * fAppearScale * fWidthScale * fAppearScale2 ), 0,
							0f );
					}
					else if ( iState == 2 && iCounter <= 6 )
					{
						spriteBatch.Draw( RenderMaster.txNoTex, v2Points[i] - Program.game.xCamera.v2TopLeft,
							null, xUsedStyle.cSideColor * fUsedAlpha * fLayerAlpha * 0.2f,
							0.0f, Vector2.One / 2f, (int)( xUsedStyle.iTotalWidth * fAppearScale * fWidthScale * fAppearScale2 ), 0,
							0f );
					}
					else
					{
						spriteBatch.Draw( RenderMaster.txNoTex, v2Points[i] - Program.game.xCamera.v2TopLeft,
							  null, xUsedStyle.cCenterColor * fUsedAlpha * fLayerAlpha * 0.9f,
							  0.0f, Vector2.One / 2f, (int)( xUsedStyle.iCenterWidth * fAppearScale * fWidthScale * fAppearScale2 ), 0,
							  0f );
					}
				}
			}
		}

		/// <summary>
		/// Registers Render in one of two render lists and as a dynamic light, and hands it
		/// xTransform so Update can move its sort position; OnRemove undoes both registrations.
		/// </summary>
		public override void OnAdd()
		{
			delRender = new DelegateRenderComponent( Render );
			if ( bAboveSorted )
			{
				Program.game.xRenderMaster.RegisterAboveSorted( delRender );
			}
			else
			{
				Program.game.xRenderMaster.RegisterSortedRenderComponent( delRender );
			}
			Program.game.xRenderMaster.lxDynamicLights.Add( delRender );
			xTransform = new TransformComponent( v2Origin );
			delRender.xTransform = xTransform;
		}

		/// <summary>
		/// Advances one frame: refreshes the sort position, steps the state machine and applies the
		/// effects, sounds, animations and hitbox of the current state.
		/// </summary>
		public override void Update()
		{
			// Client delay
			if ( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client
				&& iClientDelayToCover > 0 
				&& !bInDelayUpdate )
			{
				iClientDelayToCover--;
				// The flag stops the nested Update from recursing again, so a client with
				// iClientDelayToCover 3 advances two frames on each of its next three Updates; the
				// firing sprite's animation is stepped alongside.
				bInDelayUpdate = true;
				Update();
				if ( xThingThatIsFiring != null )
				{
					xThingThatIsFiring.xRenderComponent.AsAnimated().Update();
				}
				bInDelayUpdate = false;
				
			}




			xTransform.v2Pos = v2Origin;

			iCounter++;
			List<Vector2> v2Points = Utility.BresenhamLine( (int)v2Target.X, (int)v2Target.Y,
				(int)v2Origin.X, (int)v2Origin.Y );

			// Sorted rendering: the sort position moves to the first beam point in the local
			// player's column, with Y clamped to no less than 165, so the beam sorts against the
			// player where it crosses them.
			if ( !bAboveSorted )
			{
				int iPlayerX = (int)CAS.LocalPlayer.xEntity.xTransform.v2Pos.X;
				for ( int i = 0; i < v2Points.Count; i++)
				{
					if ( (int)v2Points[i].X == iPlayerX )
					{
						xTransform.v2Pos = v2Points[i];
						xTransform.v2Pos.Y = Math.Max( 165, xTransform.v2Pos.Y );
						break;
					}
				}
				xTransform.v2Pos.Y = Math.Max( 165, xTransform.v2Pos.Y );
			}


			if ( iState == 0 )
			{
				if ( iCounter >= iStartWaitEndAt )
				{
					iState = 1;
					iCounter = 0;
				}
			}
			else if ( iState == 1 )
			{
				if ( enSpreadEffectBeforeLaserFire != SortedAnimated.SortedAnimatedEffects.None
					&& iState == 1 )
				{
					for ( int i = 0; i < 5; i++ )
					{
						// Each spread effect starts at a random beam point pushed out by up to
						// 0.94 of the firing core width and drifts along the beam direction.
						Vector2 v2Pos = v2Points[CAS.RandomInVisual.Next( v2Points.Count )];
						v2Pos += Utility.RandomizeVector2Direction( CAS.RandomInVisual ) 
							* ((float)CAS.RandomInVisual.NextDouble() ) * xFiringLaserStyle.iCenterWidth * 0.94f;


						_Effect_MovingAnimated addEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            v2Pos, enSpreadEffectBeforeLaserFire,
                            Utility.Normalize(v2Target - v2Origin) * 0.5f, 20, 6, 0.98f,
                            RenderMaster.SubRenderLayer.Unregistered));
						addEffect.xRenderComponent.fScale = 1.25f;
					}
				}

				int iFastenDuration = 10;
				// Startup effects stop iFastenDuration frames before firing so the last ones can
				// finish converging.
				if ( iCounter < iBuildupEndAt - iFastenDuration
					&& lenStartupEffects.Count > 0 
					&& iCounter % 3 == 0 )
				{
					SortedAnimated.SortedAnimatedEffects enUsedEffect = lenStartupEffects[CAS.RandomInVisual.Next( lenStartupEffects.Count )];
					Vector2 v2UsedPos = v2Origin;
					Vector2 v2StartDirection = Utility.RandomizeVector2Direction( CAS.RandomInVisual );
					float fStartDistance = (float)(  CAS.RandomInVisual.NextDouble() 
						* ( fStartupEffects_MaxDistance - fStartupEffects_MinDistance ) + fStartupEffects_MinDistance );
					// Starts fStartDistance away from the origin and moves back toward it at
					// distance/iFastenDuration per frame: 12 pixels over 10 frames is 1.2 per
					// frame.
					v2UsedPos -= v2StartDirection * fStartDistance;
					_Effect_MovingAnimated effNew = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        v2UsedPos, enUsedEffect, v2StartDirection * (fStartDistance / iFastenDuration), iFastenDuration, 2, 0.99f));
					if ( bAboveSorted )
					{
						effNew.xRenderComponent.fVirtualHeight = 100f;
					}
				}
				
				
				
				// Switches only while the current animation index is lower than the prepare
				// animation, so it happens once in the last
				// iStartPrepareFireAnimationXFramesBeforeFire frames and never replaces a
				// higher-numbered animation.
				if ( xThingThatIsFiring != null && iAnimationForPrepareFire != 65535
					&& xThingThatIsFiring.xRenderComponent.AsAnimated().iActiveAnimation < iAnimationForPrepareFire
					&& iCounter >= iBuildupEndAt - iStartPrepareFireAnimationXFramesBeforeFire )
				{
					xThingThatIsFiring.xRenderComponent.AsAnimated().SwitchAnimation( iAnimationForPrepareFire );
				}

				// Firing starts on exactly this frame: end effect, sounds, firing animation and
				// hitbox are all set up before the next Update.
				if ( iCounter == iBuildupEndAt )
				{
					iState = 2;
					iCounter = 0;

					if (!bEndEffectIsOneShot)
					{
						xEndEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Target, enEffectAtLaserEnd,
                            RenderMaster.SubRenderLayer.AboveSorted));
					}

					if ( sPlaySoundOnFire != "" )
					{ 
						if ( bSoundIsInterface ) { Program.game.xSoundSystem.PlayInterfaceCue( sPlaySoundOnFire ); }
						else { Program.game.xSoundSystem.PlayCue( sPlaySoundOnFire, v2Origin ); }
					}

					if ( sPlayLoopSound != "" )
					{
						if ( bLoopSoundIsInterface ) { cueLoopSound = Program.game.xSoundSystem.PlayTrackableInterfaceCue( sPlayLoopSound ); }
						else { cueLoopSound = Program.game.xSoundSystem.PlayCue( sPlayLoopSound, v2Origin ); }
					}

					if ( xThingThatIsFiring != null && iAnimationForFiring != 65535 )
					{
						xThingThatIsFiring.xRenderComponent.AsAnimated().SwitchAnimation( this.iAnimationForFiring );
					}

					// Set up the attack stuff at the end
					if ( xAttackStats != null )
					{
						if ( xLaserAP != null )
						{
							xLaserAP.UnregisterCurrent(); // remove previous one first
						}
						// The hitbox hits players, neutrals and dynamic environment on behalf of
						// xOwner; the 10 by 10 box is resized below.
						xLaserAP = new AttackPhase( xOwner );
						xLaserAP.lenLayers.Add( Collider.ColliderLayers.Players );
						xLaserAP.lenLayers.Add( Collider.ColliderLayers.Neutrals );
						xLaserAP.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );

						BoxCollider boxNewCollider = new BoxCollider( 10, 10, 0f, Vector2.Zero,
							new TransformComponent( Vector2.Zero ), 0f, xOwner );
						boxNewCollider.xAttackPhase = xLaserAP;
						boxNewCollider.bIsLarge = true;
						xLaserAP.lxCurrentColliders.Add( boxNewCollider );

						xLaserAP.xStats = xAttackStats;
					}


					Vector2 v2UsedDir = Utility.Normalize( v2Target - v2Origin );
					Vector2 v2UsedTarget = v2Target;

					// Fits the box to the beam: centered on the midpoint, as long as the distance
					// plus one and as tall as the core width times fHitboxWidthScaling. Example:
					// origin (0,0), target (100,0), core 12, scaling 0.5 give a 101 by 6 box at
					// (50,0).
					if ( xLaserAP != null )
					{
						Vector2 v2UsedOrigin = v2Origin;
						float fDistToTarget = Vector2.Distance( v2UsedOrigin, v2UsedTarget );
						Vector2 v2HitboxCenter = ( v2UsedOrigin + v2UsedTarget ) / 2f;
						xLaserAP.lxCurrentColliders[0].xMountTransform.v2Pos = v2HitboxCenter;
						((BoxCollider)xLaserAP.lxCurrentColliders[0]).iWidth = (int)fDistToTarget+1;
						((BoxCollider)xLaserAP.lxCurrentColliders[0]).iHeight = (int)( xFiringLaserStyle.iCenterWidth * fHitboxWidthScaling );
						((BoxCollider)xLaserAP.lxCurrentColliders[0]).fRotation = Utility.Vector2ToRadiansReverse( v2UsedDir );
						xLaserAP.lxCurrentColliders[0].ibitLayers = ibitColliderLayerForAttackPhase;

						// iCounter was just reset to 0, so the hit list is always cleared when the
						// hitbox first registers.
						if ( iCounter % 4 == 0 )
						{
							xLaserAP.lxHitEntities.Clear();
						}
						xLaserAP.RegisterCurrent();
					}

				}
			}
			else if ( iState == 2 )
			{
				if ( iCounter % 4 == 0 )
				{
					if ( bEndEffectIsOneShot && enEffectAtLaserEnd != SortedAnimated.SortedAnimatedEffects.None )
					{
						Program.game._EffectMaster_AddEffect( new SortedAnimated( v2Target, enEffectAtLaserEnd,
							( bAboveSorted ? RenderMaster.SubRenderLayer.AboveSorted : RenderMaster.SubRenderLayer.Sorted ) ) );
					}
					if ( iCameraShake > 0 )
					{
						CAS.Camera.SetShake( iCameraShake );
					}
				}
				// iCounter starts firing at 1, so with a cooldown of 4 the impact sound plays on
				// frames 4, 8 and so on.
				if ( sPlayImpactSound != "" && iCounter % iImpactSoundCooldown == 0 )
				{
					Program.game.xSoundSystem.PlayCue( sPlayImpactSound, v2Target );
				}
				// The default -1 never matches because iCounter is at least 1 in this state.
				if ( iCounter == iUnregisterAttackPhaseAfter && xLaserAP != null )
				{
					xLaserAP.UnregisterCurrent();
					xLaserAP = null;
				}

				if ( !bEndEffectIsOneShot )
				{
					xEndEffect.xRenderComponent.xTransform.v2Pos = v2Target;
				}

				// Ending the firing stops the loop sound and removes the hitbox, so the fade deals
				// no damage.
				if ( iCounter == iLaserFiringTime )
				{
					iState = 3;
					iCounter = 0;

					if ( !bEndEffectIsOneShot )
					{
						xEndEffect.xRenderComponent.AsAnimated().SwitchAnimation( 2 );
					}
					if ( cueLoopSound != null )
					{
						cueLoopSound.Stop();
						cueLoopSound = null;
					}
					if ( xLaserAP != null )
					{
						xLaserAP.UnregisterCurrent();
						xLaserAP = null;
					}
				}
			}
			else if ( iState == 3 )
			{
				// At the end of the fade the watcher is marked for destruction and the firing
				// sprite switches to its end animation.
				if ( iCounter == iDisappearCompleteAt )
				{
					if ( cueLoopSound != null )
					{
						cueLoopSound.Stop();
						cueLoopSound = null;
					}
					bToBeDestroyed = true;
					if ( xThingThatIsFiring != null && iAnimationForEnd != 65535 )
					{
						xThingThatIsFiring.xRenderComponent.AsAnimated().SwitchAnimation( iAnimationForEnd );
					}
				}
			}
		}

		/// <summary>
		/// Re-fits the live hitbox to the current v2Origin and v2Target the same way firing setup
		/// does, clears the hit list every fourth frame so entities can be hit again, and moves any
		/// xEndEffect to the target; Update never re-fits the box after firing starts, so a moved
		/// beam needs this call. Does nothing without a hitbox.
		/// </summary>
		public void RecalculateHitbox()
		{
			if ( xLaserAP != null )
			{
				Vector2 v2UsedOrigin = v2Origin;
				Vector2 v2UsedDir = Utility.Normalize( v2Target - v2Origin );
				Vector2 v2UsedTarget = v2Target;

				float fDistToTarget = Vector2.Distance( v2UsedOrigin, v2UsedTarget );
				Vector2 v2HitboxCenter = ( v2UsedOrigin + v2UsedTarget ) / 2f;
				xLaserAP.lxCurrentColliders[0].xMountTransform.v2Pos = v2HitboxCenter;
				((BoxCollider)xLaserAP.lxCurrentColliders[0]).iWidth = (int)fDistToTarget + 1;
				((BoxCollider)xLaserAP.lxCurrentColliders[0]).iHeight = (int)( xFiringLaserStyle.iCenterWidth * fHitboxWidthScaling );
				((BoxCollider)xLaserAP.lxCurrentColliders[0]).fRotation = Utility.Vector2ToRadiansReverse( v2UsedDir );
				xLaserAP.lxCurrentColliders[0].ibitLayers = ibitColliderLayerForAttackPhase;

				if ( iCounter % 4 == 0 )
				{
					xLaserAP.lxHitEntities.Clear();
				}

				if (xEndEffect != null)
				{
					xEndEffect.xRenderComponent.xTransform.v2Pos = v2Target;

				}

			}
		}

		/// <summary>
		/// Only marks for destruction and stops the loop sound at once; the hitbox and render
		/// delegate are released in OnRemove.
		/// </summary>
		public void Cancel()
		{
			bToBeDestroyed = true;
			
			if ( cueLoopSound != null )
			{
				cueLoopSound.Stop();
				cueLoopSound = null;
			}
		}


		/// <summary>
		/// Releases what OnAdd and firing registered; removal during firing also switches a
		/// persistent end effect to animation 2, as the normal end of firing does.
		/// </summary>
		public override void OnRemove()
		{
			if ( xLaserAP != null )
			{
				xLaserAP.UnregisterCurrent();
			}

			if ( iState == 2 && !bEndEffectIsOneShot && xEndEffect != null )
			{
				xEndEffect.xRenderComponent.AsAnimated().SwitchAnimation( 2 );
			}

			Program.game.xRenderMaster.lxDynamicLights.Remove( delRender );
			delRender.Unregister();
			if ( cueLoopSound != null )
			{
				cueLoopSound.Stop();
				cueLoopSound = null;
			}
		}
	}
}
