/*
 * Runs a swinging eye whose light cone sweeps back and forth. When the local player is in twilight
 * mode and inside the cone, the eye holds them: it darkens and zooms the scene, and after enough
 * held frames it teleports them to a fixed spot and forces them out of twilight. Setup builds the
 * cone light and three layered animated effects (lid, eyeball, pupil). SetInfo must follow it,
 * because it supplies the sweep and creates the teleport plate and second light that Update and
 * UndimOtherEyes use. Each Update tests the cone and runs the catch, the blink that shrinks and
 * regrows the cone, the light fade, the eye's open/close states and the sweep angle. A static
 * field lets only one eye hold the player at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
	public class GhostEye_Scanning : DynamicEnvironment
	{
		/// <summary>
		/// Phase counter of the sweep; Update adds one per frame but subtracts it back while the
		/// player is held, so the sweep freezes during a catch.
		/// </summary>
		public int 				iCounter;
		
		/// <summary>
		/// Bitmask tested against the player's current collider layer; the default sets every bit
		/// except the sign bit, so layers 0 through 30 all count.
		/// </summary>
		public int				ibitAffectedLayers			= int.MaxValue;
		/// <summary>
		/// Total swing in radians; the look direction moves up to half of this to each side of
		/// fPendulumStart.
		/// </summary>
		public float			fPendulumLength				= 3.0f;
		public float			fCurrentLookDir;
		/// <summary>
		/// Angular width of the cone in radians, split evenly either side of fCurrentLookDir.
		/// </summary>
		public float			fFieldWidth					= 0.6f;
		/// <summary>
		/// Maximum distance from the eye at which the player can be seen.
		/// </summary>
		public float			fFieldHeight				= 151.0f;
		/// <summary>
		/// Frames per full sweep, and also the wrap size for iFramesBehind. It must be nonzero,
		/// since Update takes iCounter modulo it.
		/// </summary>
		public int				iCycleLength				= 10;

		public DelegateRenderComponent	delRender;
		public DynamicLight				xLight;
		public DynamicLight				xOnEyeLight;
		
		/// <summary>
		/// Optional; every use checks it for null.
		/// </summary>
		public StaticRenderComponent	xColoredLight;
		/// <summary>
		/// When above zero, a catch deals this much damage each frame and pushes the player away
		/// instead of freezing and teleporting them; invincible players are then not seen.
		/// </summary>
		public int						iDealDamageInstead;
		/// <summary>
		/// Drives the cone light's alpha ramp: positive counts up toward full, negative counts down
		/// toward 0.4, and zero means idle.
		/// </summary>
		int								iLightFadeCounter;
		/// <summary>
		/// Frames the player has been held in the current catch, wrapped by iCycleLength; on
		/// release it is added to iCounter.
		/// </summary>
		public int						iFramesBehind;
		public float					fPendulumStart;
		/// <summary>
		/// 0 means idle, 1 to 4 shrink the cone to nothing, and 5 to 9 regrow it. The eye cannot
		/// see while this is above zero.
		/// </summary>
		public int						iBlinkProgress;
		/// <summary>
		/// When set, this eye leaves the level's darkness colour alone, both while holding and
		/// after release.
		/// </summary>
		public bool						bDoNotDarken;

		public Vector2					v2PositionToTeleportTo;
		public int						ibitColliderLayerToTeleportTo;
		/// <summary>
		/// Invisible plate at the teleport target; its position is where a caught player is moved.
		/// </summary>
		public PhaseShiftPlate			xFakePlate;

		public SortedAnimated			xPupilEffect;
		public SortedAnimated			xEyeBallEffect;
		public SortedAnimated			xEyeLidEffect;
		
		/// <summary>
		/// Frames until the closed eye opens; the lid starts its pre-open loop 30 frames before.
		/// </summary>
		public int						iOpenEyeIn					= 120;
		
		/// <summary>
		/// -10000 marks no override; any value above -1000 replaces the swept direction for the
		/// cone, pupil and coloured light.
		/// </summary>
		public float					fOverrideLookDir			= -10000.0f;
		
		/// <summary>
		/// Set when this eye first holds the player. While it is set and the player stays in
		/// twilight, the player counts as seen even outside the cone.
		/// </summary>
		public bool						bHasTargeted;
		
		
		/// <summary>
		/// 0 closed, 1 lid opening, 2 open, 4 closing; detection needs a state of 2 or more, which
		/// state 3 also satisfies.
		/// </summary>
		public int						iVisualState;
		/// <summary>
		/// Frames since iVisualState last changed; the state machine keys its steps off this count.
		/// </summary>
		public int						iVisualCounter;

		/// <summary>
		/// Spotted sound, kept so it starts once per catch and can be stopped when the player
		/// escapes.
		/// </summary>
		public SoundSystem.CueWrapper	cueSpotted;
		
		/// <summary>
		/// The eye currently holding the player, shared by all eyes; null when no catch is in
		/// progress. Every other eye's detection is ignored while it is set.
		/// </summary>
		public static DynamicEnvironment CurrentSeeingEye;
		
		public override void Setup()
		{
			base.Setup();

			// Render is empty, so this component draws nothing; it only shares this object's
			// transform.
			delRender						= new DelegateRenderComponent( Render );
			Program.game.xRenderMaster.RegisterBelowSorted( delRender );
			delRender.xTransform			= xTransform;

				// Cone light made from one clamped frame of the cone texture. It starts at scale 0
				// and stays invisible until the blink regrow in state 1 enlarges it.
				xLight					= new DynamicLight();
				xLight.xRenderComponent.xTransform	= xTransform;
				
				xLight.xRenderComponent.dixAnimations.Add(
                    0,
					new Animation(0, 0,
									CAS.RegionContent.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/eyeconeC" ),
									new Vector2( 37, -6 ), 4, 1,
									74, 147,
									0, 0,
									1,
									Animation.LoopSettings.Clamp,
									Animation.CancelOptions.IgnoreIfPlaying,
									true, true ) );
				xLight.enDestructionType				= DynamicLight.DestructionType.Flash;
				xLight.fFlicker							= 0.3f; xLight.iFlickerInterval					= 15;
				xLight.SetScale( 0.0f );

				Program.game._DynamicLight_CreateDynamicLight( xLight );
				// -1 starts the alpha ramp from near full down toward the 0.4 floor.
				iLightFadeCounter				= -1;
			
			xRenderComponent.fAlpha			= 0.0f;
				
				
				ContentManager cm	= CAS.RegionContent;
				
				#region pupil
				// Keys shared by all three layers: 0 is the opening, which chains at its end to
				// looping 1 (idle); 2 is lock-on, which chains at its end to looping 3.
				Dictionary<ushort, Animation>	dixTwilightStatePupils		= new Dictionary<ushort,Animation>();
					dixTwilightStatePupils.Add(
                        0, new Animation(0, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Open/Iris" ),
												new Vector2( 6, 7 ), 4, 2,
												12, 13,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true, new AnimationInstruction[]{
													new AnimationInstruction(
														new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ),
														new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 1.0f ) ) } ) );
					dixTwilightStatePupils.Add(
                        1, new Animation(1, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Idle/Iris" ),
												new Vector2( 6, 6 ), 4, 1,
												12, 11,
												0, 0,
												19,
												Animation.LoopSettings.Looping,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
					dixTwilightStatePupils.Add(
                        2, new Animation(2, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Iris" ),
												new Vector2( 7, 7 ), 4, 1,
												14, 12,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true, new AnimationInstruction[]{
													new AnimationInstruction(
														new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ),
														new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 3.0f ) ) } ) );
					dixTwilightStatePupils.Add(
                        3, new Animation(3, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Iris" ),
												new Vector2( 7, 7 ), 4, 2,
												14, 12, 14, 0,
												19,
												Animation.LoopSettings.Looping,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
	
					// Created at the eye's position with alpha 0, kept alive after its animation
					// ends, and switched to twilight-only.
					xPupilEffect					= Program.game._EffectMaster_AddEffect(
                                                            SortedAnimated.CreateChameleon(xTransform.v2Pos, 0, dixTwilightStatePupils));
						xPupilEffect.bDestroyAtEnd			= false;
						// The pupil gets virtual height 1 and the lid 2; the eyeball keeps its
						// default.
						xPupilEffect.xRenderComponent.fVirtualHeight	= 1.0f;
						xPupilEffect.xRenderComponent.fAlpha			= 0.0f;
						xPupilEffect.xRenderComponent.AsAnimated().TurnToTwilightOnly();
				#endregion
				
				#region eyeball
				Dictionary<ushort, Animation>	dixTwilightStateEyeBall			= new Dictionary<ushort,Animation>();
					dixTwilightStateEyeBall.Add(
                        0, new Animation(0, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyeball" ),
												new Vector2( 16, 10 ), 4, 2,
												32, 22,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true, new AnimationInstruction[]{
													new AnimationInstruction(
														new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ),
														new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 1.0f ) ) } ) );
					dixTwilightStateEyeBall.Add(
                        1, new Animation(1, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Idle/Eyeball" ),
												new Vector2( 15, 9 ), 4, 1,
												30, 20,
												0, 0,
												19,
												Animation.LoopSettings.Looping,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
					dixTwilightStateEyeBall.Add(
                        2, new Animation(2, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyeball" ),
												new Vector2( 15, 10 ), 4, 1,
												30, 22,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true, new AnimationInstruction[]{
													new AnimationInstruction(
														new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ),
														new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 3.0f ) ) } ) );
					dixTwilightStateEyeBall.Add(
                        3, new Animation(3, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyeball" ),
												new Vector2( 15, 10 ), 4, 2,
												30, 22, 30, 0,
												19,
												Animation.LoopSettings.Looping,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
					// Key 20 replays the opening frames in reverse to close the eyeball.
					dixTwilightStateEyeBall.Add(
                        20, new Animation(20, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyeball" ),
												new Vector2( 16, 10 ), 4, 2,
												32, 22,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
					dixTwilightStateEyeBall[20].bReversePlayback			= true;
	
					xEyeBallEffect					= Program.game._EffectMaster_AddEffect(
                                                            SortedAnimated.CreateChameleon(xTransform.v2Pos, 0, dixTwilightStateEyeBall));
						xEyeBallEffect.bDestroyAtEnd		= false;
						xEyeBallEffect.xRenderComponent.fAlpha			= 0.0f;
						xEyeBallEffect.xRenderComponent.AsAnimated().TurnToTwilightOnly();
				#endregion
					
				#region eyelid
				Dictionary<ushort, Animation>	dixTwilightStateEyeLid			= new Dictionary<ushort,Animation>();
					dixTwilightStateEyeLid.Add(
                        0, new Animation(0, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyelid" ),
												new Vector2( 16, 10 ), 4, 5,
												32, 22,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true, new AnimationInstruction[]{
													new AnimationInstruction(
														new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ),
														new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 1.0f ) ) } ) );
					dixTwilightStateEyeLid.Add(
                        1, new Animation(1, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Idle/Eyelid" ),
												new Vector2( 15, 9 ), 4, 1,
												30, 20,
												0, 0,
												19,
												Animation.LoopSettings.Looping,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
					dixTwilightStateEyeLid.Add(
                        2, new Animation(2, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyelid" ),
												new Vector2( 15, 10 ), 4, 1,
												30, 22,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true, new AnimationInstruction[]{
													new AnimationInstruction(
														new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ),
														new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 3.0f ) ) } ) );
					dixTwilightStateEyeLid.Add(
                        3, new Animation(3, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyelid" ),
												new Vector2( 15, 10 ), 4, 2,
												30, 22, 30, 0,
												19,
												Animation.LoopSettings.Looping,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
					// Lid-only keys: 10 is a single held frame and the starting pose, 11 a
					// two-frame loop played just before opening, and 20 the reversed opening,
					// which chains to 10 at its end.
					dixTwilightStateEyeLid.Add(
                        10, new Animation(10, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyelid" ),
												new Vector2( 16, 10 ), 4, 1,
												32, 22,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
					dixTwilightStateEyeLid.Add(
                        11, new Animation(11, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyelid" ),
												new Vector2( 16, 10 ), 4, 2,
												32, 22, 0,0,
												19,
												Animation.LoopSettings.Looping,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true ) );
					dixTwilightStateEyeLid.Add(
                        20, new Animation(20, 1,
												cm.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyelid" ),
												new Vector2( 16, 10 ), 4, 3,
												32, 22,
												0, 0,
												19,
												Animation.LoopSettings.Clamp,
												Animation.CancelOptions.IgnoreIfPlaying,
												true, true, new AnimationInstruction[]{
													new AnimationInstruction(
														new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ),
														new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 10.0f ) ) } ) );
					dixTwilightStateEyeLid[20].bReversePlayback			= true;
	
					xEyeLidEffect					= Program.game._EffectMaster_AddEffect(
                                                            SortedAnimated.CreateChameleon(xTransform.v2Pos, 0, dixTwilightStateEyeLid));
						xEyeLidEffect.bDestroyAtEnd				= false;
						xEyeLidEffect.xRenderComponent.fVirtualHeight	= 2.0f;
						
						// The lid starts on 10 so the eye shows shut until iOpenEyeIn runs out.
						xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation( 10 );
						xEyeLidEffect.xRenderComponent.AsAnimated().TurnToTwilightOnly();
				#endregion
		}
		
		/// <summary>
		/// Stores the sweep values and builds the teleport plate and the on-eye light. Update
		/// dereferences both of these during a catch, so this call must come first.
		/// </summary>
		public void SetInfo(	int iCycleLength,
				float fPendulumStart, float fPendulumLength,
				Vector2 v2PositionToTeleportTo, int ibitColliderLayerToTeleportTo )
		{
			this.iCycleLength				= iCycleLength;
			this.fPendulumLength			= fPendulumLength;
			this.fPendulumStart				= fPendulumStart;

			// The plate is created at the teleport target on the given collider layer with alpha
			// 0, so it marks the spot without being seen.
			xFakePlate						= (PhaseShiftPlate)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(
																DynamicEnvironmentCodex.ObjectTypes.PhaseShiftPlate,
																v2PositionToTeleportTo, 150.0f,
																ibitColliderLayerToTeleportTo );
			xFakePlate.xRenderComponent.fAlpha			= 0.0f;
			xFakePlate.xRenderComponent.SwitchAnimation(2);
			
			Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add( this );
			
			
				// Second light on the eye's transform, showing the lock-on eyeball frame; it stays
				// at alpha 0 until this eye catches the player.
				xOnEyeLight					= new DynamicLight();
				xOnEyeLight.xRenderComponent.xTransform		= xTransform;
				
				xOnEyeLight.xRenderComponent.dixAnimations.Add(
                    0,
					new Animation(0, 0,
									CAS.RegionContent.Load<Texture2D>( "Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyeball" ),
									new Vector2( 15, 10 ), 4, 2,
									30, 22,
									30, 0,
									19,
									Animation.LoopSettings.Clamp,
									Animation.CancelOptions.IgnoreIfPlaying,
									true, true ) );
				xOnEyeLight.xRenderComponent.v2OffsetRenderPos	= new Vector2( 0, 0 );
				xOnEyeLight.enDestructionType				= DynamicLight.DestructionType.Flash;
				xOnEyeLight.fFlicker						= 0.3f; xOnEyeLight.iFlickerInterval					= 60;
				
				xOnEyeLight.SetAlpha( 0.0f );

				Program.GetTheGame()._DynamicLight_CreateDynamicLight( xOnEyeLight );

		}
		
		/// <summary>
		/// Closes the eye at once and keeps it shut, because the 1,000,000-frame countdown keeps
		/// state 0 from reopening it. It does not clear a catch in progress or CurrentSeeingEye.
		/// </summary>
		public void ShutEye()
		{
			iVisualState	= 0;
			iVisualCounter	= 0;
			iOpenEyeIn		= 1000000;

			xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation(20);
			xEyeBallEffect.xRenderComponent.AsAnimated().SwitchAnimation(20);
			xPupilEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
			
			xEyeBallEffect.xRenderComponent.fAlpha			= 0.0f;
			xPupilEffect.xRenderComponent.fAlpha			= 0.0f;

			if( xColoredLight != null )
			{
				// The coloured light fades from its current alpha to 0 over 30 frames through a
				// watcher.
				Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( xColoredLight, 30, xColoredLight.fAlpha, 0.0f ), true );
			}
		}
		
		/// <summary>
		/// Shrinks every other eye's cone to scale 0, so only this eye's cone shows during a catch.
		/// </summary>
		public void DimOtherEyes()
		{
			foreach( DynamicEnvironment dyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values )
			{
				if( dyn != this && dyn is GhostEye_Scanning )
				{
					(dyn as GhostEye_Scanning).xLight.SetScale( 0.0f );
				}
			}
		}
		
		/// <summary>
		/// Hides this eye's on-eye light and restores every other eye's cone to scale 1, whatever
		/// state those eyes are in.
		/// </summary>
		public void UndimOtherEyes()
		{
			xOnEyeLight.SetAlpha( 0.0f );
			foreach( DynamicEnvironment dyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values )
			{
				if( dyn != this && dyn is GhostEye_Scanning )
				{
					(dyn as GhostEye_Scanning).xLight.SetScale( 1.0f );
				}
			}
		}
		
		public override void Update ()
		{
			iCounter++;
			iVisualCounter++;
			
			// Always true, so a particle spawns on every frame below.
			bool bLightIncreaseAlpha			= true;
			
			// Once the eye is open, the coloured light eases 10% of the way each frame toward 0.9
			// in twilight, or 0.35 otherwise.
			if( iVisualState >= 2 && xColoredLight != null )
			{
				if( CAS.LocalPlayer.xEntity.bInTwilightMode )
				{
					xColoredLight.fAlpha	= MathHelper.Lerp( xColoredLight.fAlpha, 0.90f, 0.1f );
				}
				else
				{
					xColoredLight.fAlpha	= MathHelper.Lerp( xColoredLight.fAlpha, 0.35f, 0.1f );
				}
			}
			
			PlayerView xPlayer				= CAS.LocalPlayer;
			bool bWasLooked					= false;
			
			// The cone test runs only when the eye is open, the player is in twilight, alive, on
			// an affected collider layer and within fFieldHeight, and byLightShiftDir is not 6.
			if( iVisualState >= 2 &&
				xPlayer.xEntity.bInTwilightMode &&
				xPlayer.xEntity.byLightShiftDir != 6 &&
				xPlayer.xViewStats.bIsDead == false &&
				( xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer & ibitAffectedLayers ) != 0 &&
				Vector2.Distance( xTransform.v2Pos, xPlayer.xEntity.xTransform.v2Pos ) < fFieldHeight )
			{
				// Cone bounds are wrapped into the -π..π range. Example: look 3.0 and width 0.6
				// give fMax 3.3, which wraps to about -2.98, and fMin 2.7. fMax is then below
				// fMin, so the else branch accepts angles above 2.7 or below -2.98.
				float fMax				= fCurrentLookDir + fFieldWidth / 2.0f;
				float fMin				= fCurrentLookDir - fFieldWidth / 2.0f;
				
				if( fMax > (float)Math.PI )
				{
					fMax				-= (float)Math.PI * 2.0f;
				}
				if( fMin < (float)-Math.PI )
				{
					fMin				+= (float)Math.PI * 2.0f;
				}
				
				float fAngle			= Utility.Vector2ToRadiansReverse(
										Utility.Normalize( xPlayer.xEntity.xTransform.v2Pos - xTransform.v2Pos ) );
				
				if( fMax > fMin )
				{
					if( fAngle < fMax && fAngle > fMin )
					{
						bWasLooked		= true;
					}
				}
				else
				{
					if( fAngle > fMin || fAngle  < fMax )
					{
						bWasLooked		= true;
					}
				}
			}
			
			if( iDealDamageInstead > 0 && xPlayer.xEntity.IsInvincible() == true )
			{
				bWasLooked				= false;
			}
			
			// Once a catch has begun, staying in twilight keeps the player seen wherever they
			// move.
			if( xPlayer.xEntity.bInTwilightMode == true && bHasTargeted == true )
			{
				bWasLooked				= true;
			}
			
			// No catch can start during a blink. Only the eye in CurrentSeeingEye may act, or any
			// eye when it is null; the others take the not-seen path.
			if( bWasLooked == true && iBlinkProgress <= 0 )
			{
				if( CurrentSeeingEye == this || CurrentSeeingEye == null )
				{
					// First frame of a catch: freeze the override at the current sweep angle,
					// claim the static slot, dim the other eyes and show the on-eye light.
					if( CurrentSeeingEye == null )
					{
						bHasTargeted							= true;
						fOverrideLookDir						= fCurrentLookDir;
						CurrentSeeingEye						= this;
						
						DimOtherEyes();
						xOnEyeLight.SetAlpha( 1.0f );
					}
					
					if( bDoNotDarken == false )
					{
						// Darkness eases 15% per frame toward black unless bDoNotDarken is set.
						Program.game.xLevelMaster.xCurrentLevel.cDark				= Color.Lerp(
							Program.game.xLevelMaster.xCurrentLevel.cDark, new Color( 0, 0, 0 ) * 1.0f, 0.15f );
					}
					
					float fAngle											= Utility.Vector2ToRadiansReverse(
										Utility.Normalize( xPlayer.xEntity.xTransform.v2Pos - xTransform.v2Pos ) );
					
					// The cone turns 20% of the remaining angle per frame toward the player.
					fOverrideLookDir										= MathHelper.Lerp( fOverrideLookDir, fAngle, 0.20f );

					// Zoom eases 5% per frame toward 1.5, centred on the player's screen position,
					// and camera shake is requested on every held frame.
					Program.game.xRenderMaster.xZoomControls.fScale						= MathHelper.Lerp(
						Program.game.xRenderMaster.xZoomControls.fScale, 1.5f, 0.05f );				
					Program.game.xRenderMaster.xZoomControls.v2ScreenPosition			=
						xPlayer.xEntity.xTransform.v2Pos - CAS.Camera.v2TopLeft;
					
					CAS.Camera.SetShake( 25 );
					
					// The cone widens to 1.25 horizontally while the player is held.
					xLight.SetScale( new Vector2( 1.25f, 1.0f ) );
					
					if( iDealDamageInstead > 0 )
					{
						// Damage mode: this decrement cancels the increment below, so
						// iFramesBehind never advances and the catch lasts as long as the player
						// stays seen. Damage and a 30-unit push away from the eye apply on every
						// such frame.
						iFramesBehind--;

						Program.game._Player_TakeDamage( xPlayer, iDealDamageInstead, 0 );
						
						xPlayer.xEntity.xTransform.v2SmoothPush		= Utility.Normalize(
							xPlayer.xEntity.xTransform.v2Pos - xTransform.v2Pos ) * 30;
					}
					else
					{
						// Freeze mode: the spotted sound is started once per catch.
						if( cueSpotted == null )
						{
							cueSpotted								= Program.game.xSoundSystem.PlayTrackableInterfaceCue( "EyeSpotted" );
						}
						
						// Lock-on starts on all three layers only while the lid is still opening
						// or idle (below 2), so later frames don't restart it.
						if( xEyeLidEffect.xRenderComponent.AsAnimated().iActiveAnimation < 2 )
						{
							xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation( 2 );
							xEyeBallEffect.xRenderComponent.AsAnimated().SwitchAnimation( 2 );
							xPupilEffect.xRenderComponent.AsAnimated().SwitchAnimation( 2 );
						}
						
						// Adds the GhostEyeFrozenMS move-speed debuff with value 0 on every held
						// frame.
						xPlayer.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff( new BaseStats.BuffFloat( BaseStats.BuffOrDebuffID.GhostEyeFrozenMS, 0.0f ), false );
						
						// The thresholds 34 and 40 can only be reached when iCycleLength exceeds
						// 40, because the wrap below keeps iFramesBehind under iCycleLength. At
						// 34, a screen-wide blink starts and twilight transitions are blocked for
						// 20 frames.
						if( iFramesBehind == 34 )
						{
							CAS.LocalPlayer.xEntity.iBlockTwilightTransitionsFor	= 20;
							Program.game._EntityMaster_AddWatcher(
								new Watchers.ScreenWideEyeBlinkEffect( 6, 10, 4 ), true );
						}
						
						// At 40 the catch completes. The player is moved to the plate, the zoom,
						// cone and other eyes are reset, the player is forced out of twilight, and
						// the eye closes through state 4.
						if( iFramesBehind == 40 )
						{
							CurrentSeeingEye								= null;
							cueSpotted										= null;
							
							xPlayer.xEntity.xTransform.SetBoth( xFakePlate.xTransform.v2Pos );
							
							Program.game.xRenderMaster.xZoomControls.fScale				= 1.0f;
							fOverrideLookDir							= -10000.0f;
							xLight.SetScale( new Vector2( 1.0f, 1.0f ) );
							
							
							UndimOtherEyes();

							// The 20-frame block set at frame 34 is cleared before the exit call,
							// and a 12-frame block is set after it.
							CAS.LocalPlayer.xEntity.iBlockTwilightTransitionsFor				= 0;
							Program.game.ExitTwilightMode( CAS.LocalPlayer );
							CAS.LocalPlayer.xEntity.iBlockTwilightTransitionsFor				= 12;
							
							iVisualState		= 4; iVisualCounter		= 0;
							
							xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation(20);
							xEyeBallEffect.xRenderComponent.AsAnimated().SwitchAnimation(20);
							xPupilEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
							
							xEyeBallEffect.xRenderComponent.fAlpha			= 0.0f;
							xPupilEffect.xRenderComponent.fAlpha			= 0.0f;	
							
							// The new position is sent reliable and ordered. A server writes the
							// local player's number after byte 127; a client writes only the
							// position.
							if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server )
							{
								OutMessage xMessage		= Program.game._Network_CreateMessage();
									xMessage.Write( (byte)127 );
									xMessage.Write( CAS.LocalPlayer.xEntity.byPlayerNumberOnServer );
									xMessage.Write( CAS.LocalPlayer.xEntity.xTransform.v2Pos );
								Program.game._Network_SendMessage(
									xMessage, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered );
							}
							else if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client )
							{
								OutMessage xMessage		= Program.game._Network_CreateMessage();
									xMessage.Write( (byte)127 );
									xMessage.Write( CAS.LocalPlayer.xEntity.xTransform.v2Pos );
								Program.game._Network_SendMessage(
									xMessage, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered );
							}
						}
					}
						
					// Undo this frame's iCounter increment so the sweep phase holds still, and
					// count the held frame.
					iCounter--;
					iFramesBehind++;
					
					// The wrap keeps iFramesBehind below iCycleLength. Adding a whole cycle to
					// iCounter leaves iCounter mod iCycleLength unchanged. Example: cycle 10,
					// behind 10 and counter 23 become behind 0 and counter 33, with phase 3 both
					// times.
					if( iFramesBehind >= iCycleLength )
					{
						iFramesBehind		-= iCycleLength;
						iCounter			+= iCycleLength;
					}
				}
				else
				{
					bWasLooked		= false;
				}
			}
			else
			{
				bWasLooked			= false;
			}
			
			// Not seen this frame, or blocked by another eye: targeting is released. If no eye
			// holds the player, darkness eases 10% per frame back toward the level's true
			// darkness.
			if( bWasLooked == false )
			{
				bHasTargeted		= false;
				
				if( bDoNotDarken == false && CurrentSeeingEye == null )
				{
					Program.game.xLevelMaster.xCurrentLevel.cDark	= Color.Lerp(
						Program.game.xLevelMaster.xCurrentLevel.cDark,
						Program.game.xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor *
						Program.game.xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha, 0.1f );
				}

				// iFramesBehind above zero means a catch was interrupted; this release runs every
				// frame until the blink completes.
				if( iFramesBehind > 0 )
				{
					if( cueSpotted != null )
					{
						cueSpotted.Stop();
						cueSpotted			= null;
					}
					
					// Zoom drops 0.1 per frame while above 1, until the blink snaps it back to 1.
					if( Program.game.xRenderMaster.xZoomControls.fScale > 1.0f )
					{
						Program.game.xRenderMaster.xZoomControls.fScale		-= 0.1f;
					}
				
					// If lock-on had already reached its looping stage 3, the eye gives up,
					// releases the slot and closes through state 4.
					if( xEyeLidEffect.xRenderComponent.AsAnimated().iActiveAnimation == 3 )
					{
						iVisualState = 4; iVisualCounter = 0;
						CurrentSeeingEye										= null;
						fOverrideLookDir										= -10000.0f;
						UndimOtherEyes();
						xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation(20);
						xEyeBallEffect.xRenderComponent.AsAnimated().SwitchAnimation(20);
						xPupilEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
	
						xEyeBallEffect.xRenderComponent.fAlpha			= 0.0f;
						xPupilEffect.xRenderComponent.fAlpha			= 0.0f;					
					}
	
					// Blink shrink: progress 1 to 4 gives cone scales 0.75, 0.5, 0.25 and 0.
					iBlinkProgress++;
					xLight.SetScale( 1.0f - ( iBlinkProgress / 4.0f ) );
					
					// At 4, the held frames are added to iCounter, so the sweep jumps ahead by the
					// time spent holding. A closing eye resets the blink to 0, leaving the cone at
					// scale 0 until state 1 regrows it; otherwise the regrow below starts in this
					// same frame.
					if( iBlinkProgress == 4 )
					{
						iCounter					+= iFramesBehind;
						iFramesBehind				= 0;
			
						Program.game.xRenderMaster.xZoomControls.fScale			= 1.0f;
						
						if( iVisualState == 4 )
						{
							iBlinkProgress		= 0;
						}
					}
				}
			}
			
			// Regrow: progress 5 to 9 gives scales 0, 0.25, 0.5, 0.75 and 1, then the blink ends
			// and the eye can see again.
			if( iBlinkProgress >= 4 )
			{
				iBlinkProgress		+= 1;
				xLight.SetScale( ( iBlinkProgress - 5 ) / 4.0f );
				
				if( iBlinkProgress == 9 )
				{
					iBlinkProgress	= 0;
				}
			}
			

			if( bLightIncreaseAlpha == true )
			{
				// A particle spawns at a random offset of -14..18 in x and -6..2 in y around the
				// eye. It is unregistered from normal rendering and added to the twilight mask
				// list instead.
				SortedAnimated xNewParticle	=
                                                Program.game._EffectMaster_AddEffect(
                                                    new SortedAnimated(xTransform.v2Pos +
                                                new Vector2(-14 + CAS.RandomInVisual.Next(33), -6 + CAS.RandomInVisual.Next(9)),
                                                SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig,
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				
				xNewParticle.xRenderComponent.fAlpha	= 0.2f;
				xNewParticle.xRenderComponent.fScale	= 1.4f;
				
				xNewParticle.xRenderComponent.Unregister();
				
				Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Add(
					xNewParticle.xRenderComponent );
			}
			
			
			// Sweep: phase p = (iCounter mod iCycleLength) / iCycleLength, and look =
			// fPendulumStart + sin(2πp) × fPendulumLength / 2. Example: cycle 10, counter 22 and
			// length 3 give p 0.2, sin ≈ 0.95, so look ≈ start + 1.43.
			float fAlpha		= iCounter % iCycleLength / (float)iCycleLength;
			
			fAlpha				= (float)Math.Sin( fAlpha * Math.PI * 2.0f );
			
			
			fCurrentLookDir		= fPendulumStart + fAlpha * fPendulumLength / 2.0f;
			float fLookDir		= fCurrentLookDir;

			// An active override replaces the sweep for the cone sprite and pupil but not
			// fCurrentLookDir, which the cone test keeps using.
			if( fOverrideLookDir > -1000.0f )
			{
				fLookDir		= fOverrideLookDir;
			}

			// The cone texture is rotated a quarter turn back from the look direction.
			xLight.xRenderComponent.fRotation	= fLookDir - MathHelper.PiOver2;
			
			float fMinAlpha					= 0.4f;
			float fMaxAlpha					= 1.0f;
			float fFadeTime				= 10.0f;
			
			// Fade-in: counter 1 to 10 gives alpha 0.46 to 1.0, then the counter stops at 0.
			// Fade-out: counter -1 to -10 gives 0.94 to 0.4, then it stops.
			if( iLightFadeCounter > 0 )
			{
				xLight.SetAlpha( fMinAlpha + ( fMaxAlpha - fMinAlpha ) * ( iLightFadeCounter / fFadeTime ) );
				iLightFadeCounter++;
				
				if( iLightFadeCounter > fFadeTime )
				{
					iLightFadeCounter	= 0;
				}
			}
			else if( iLightFadeCounter < 0 )
			{
				int iFrames				= -iLightFadeCounter;
				
				xLight.SetAlpha( fMaxAlpha - ( fMaxAlpha - fMinAlpha ) * ( iFrames / fFadeTime ) );
				iLightFadeCounter--;
				
				if( iFrames == fFadeTime )
				{
					iLightFadeCounter	= 0;
				}
			}
			
			
			// Eye state machine, stepped by iVisualCounter.
			if( iVisualState == 0 )
			{
				// With 30 frames left, the lid starts loop 11; at 0 it plays opening 0 and state 1
				// begins.
				if( iOpenEyeIn == 30 )
				{
					xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation(11);
				}
				
				if( --iOpenEyeIn == 0 )
				{
					xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation(0);
					
					iVisualState	= 1; iVisualCounter	= 0;
				}
			}
			else if( iVisualState == 1 )
			{
				// Eleven frames into the lid opening, the eyeball and pupil restart their opening
				// and become visible. Setting iBlinkProgress to 4 makes the cone regrow from 0,
				// and state 2 then enables detection.
				if( iVisualCounter == 11 )
				{
					iBlinkProgress		= 4;
					xEyeBallEffect.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying );
					xEyeBallEffect.xRenderComponent.fAlpha			= 1.0f;
					xPupilEffect.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying );
					xPupilEffect.xRenderComponent.fAlpha			= 1.0f;
				
					iVisualState = 2; iVisualCounter = 0;
				}
			}
			else if( iVisualState == 2 )
			{
			}
			else if( iVisualState == 3 )
			{
			}
			else if( iVisualState == 4 )
			{
				// Closing: the pupil hides at frame 7 and the eyeball at 11, and at 12 the eye
				// returns to closed. A spent iOpenEyeIn is set to 1 so the eye reopens on the next
				// frame; a countdown still running is left as it is.
				if( iVisualCounter == 7 )
				{
					xPupilEffect.xRenderComponent.fAlpha			= 0.0f;	
				}
				if( iVisualCounter == 11 )
				{
					xEyeBallEffect.xRenderComponent.fAlpha			= 0.0f;
				}
				if( iVisualCounter == 12 )
				{
					iVisualState		= 0; iVisualCounter		= 0;
					
					if( iOpenEyeIn <= 0 )
					{
						iOpenEyeIn		= 1;
					}
				}
			}
			
			// The pupil follows the look direction: a 4-unit offset squashed to 60% vertically,
			// then lowered by 1.
			Vector2 v2PupilOffset		= Utility.RadiansToVector2( fLookDir );
			xPupilEffect.xRenderComponent.v2OffsetRenderPos	= v2PupilOffset * 4.0f * new Vector2( 1.0f, 0.6f ) + new Vector2( 0.0f, 1.0f );
			
			
			// While iOpenEyeIn is spent, the coloured light turns with the cone.
			if( xColoredLight != null && iOpenEyeIn <= 0 )
			{
				xColoredLight.fRotation		= xLight.xRenderComponent.fRotation;
			}
		}

		/// <summary>
		/// Sets the cone light's fade: +1 starts the rise to full alpha on entering twilight, and
		/// -1 starts the fall to 0.4 on leaving.
		/// </summary>
		public override void OnTwilightShift( bool bIntoTwilight )
		{
			if( bIntoTwilight == true )
			{
				iLightFadeCounter		= +1;
			}
			else
			{
				iLightFadeCounter		= -1;
			}
		}
		
		/// <summary>
		/// Draws nothing; the visible parts are the lights and effects created in Setup and
		/// SetInfo.
		/// </summary>
		public void Render( SpriteBatch spriteBatch ) { }
	}
}
