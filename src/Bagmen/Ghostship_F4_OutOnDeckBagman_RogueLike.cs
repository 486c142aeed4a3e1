/*
 * Scripts a ship-deck boss scene. OnInstruction receives numbered steps from the cutscene script.
 * Each step either changes the boss, the props and the sound directly, or picks a state for Update
 * to animate frame by frame. The state field and the frame counter are shared by both methods.
 * Transitions usually zero the counter, so each state's frame checks count from its own start.
 * Several states clear xCutsceneMaster.bBreak when they finish, which is what lets the waiting
 * script go on. A heartbeat timer and the rain ambience cue run alongside the states. The static
 * CreateDebris spawns one spinning wood chip that flies in an arc.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System.Collections.Generic;
using Watchers;
using Behaviours;

namespace Bagmen
{
	/// <summary>
	/// Drives the Dalbedex deck scenes as a frame-counted state machine. Cutscene instructions pick
	/// iDalbedexCutsceneState and reset iDalbedexCutsceneCounter, then Update advances that state once per
	/// frame. State 0 is idle, and each non-zero state handles its own exit.
	/// </summary>
	public class Ghostship_F4_OutOnDeckBagman_RogueLike : Bagman
	{
		/// <summary>
		/// The boss these scenes act on. It is dereferenced without a null check throughout, and is
		/// cast to Boss and to DalbedexBattleAI, so it must be set before any instruction or state
		/// that uses it.
		/// </summary>
		public Enemy xDalbedex;
		/// <summary>
		/// Frames spent in the current state. Update increments it before running any state, so a
		/// state entered with 0 reads 1 on its first frame.
		/// </summary>
		public int iDalbedexCutsceneCounter;
		/// <summary>
		/// Values used: 0 idle, 1 to 4 axe throw and mast hit, 10, 11 and 20 to 22 mast fall and
		/// blocking mast, 100 to 150 Braazlet scenes, and 1000 monologue glitter. Any other value
		/// makes Update do nothing beyond the rain and heartbeat handling.
		/// </summary>
		public int iDalbedexCutsceneState;
		/// <summary>
		/// Screen-sized black overlay, fading in during state 140. Its virtual height of 1500 (3001
		/// for rcBlackness2) is set against the heights instruction 16 gives: players 2500, and Mr
		/// Bag and the Braazlet 4000.
		/// </summary>
		public RectangleRenderComponent rcBlackness;
		public RectangleRenderComponent rcBlackness2;
		/// <summary>
		/// Rain loop. Update keeps requesting it while this is null. Volume watchers later move it
		/// between 80, 70 and 30.
		/// </summary>
		public SoundSystem.CueWrapper cueRainAmbience;
		/// <summary>
		/// Set by the first run of instruction 1, so the heal and the resistance change apply only
		/// once.
		/// </summary>
		public bool bDalbedexHasBeenHealed;
		/// <summary>
		/// Effect created by instruction 2. States 1 to 3 and 20, and instruction 99, move it,
		/// reattach it or remove it.
		/// </summary>
		public SortedAnimated xAxeInCutscene;
		/// <summary>
		/// Frames since the last heartbeat cue. It restarts at 1 after each cue.
		/// </summary>
		public int iHeartBeatCounter;
		/// <summary>
		/// 0 or below stops the heartbeat. A larger value lengthens the gap, because a cue plays
		/// once the counter reaches 120+15*state (150 for state 2).
		/// </summary>
		public int iHeartBeatState;
		public StaticEnvironment xMastBot;
		public StaticEnvironment xMastMid;
		/// <summary>
		/// Upper mast piece that drops and tilts during state 3.
		/// </summary>
		public StaticEnvironment xMastTop;
		/// <summary>
		/// Mast that slides in and drops from above in state 21, then slides left in state 22.
		/// Instruction 99 puts it back at (631,358).
		/// </summary>
		public StaticEnvironment xBlockingMast;
		/// <summary>
		/// Piece thrown at the boss in state 3. From the hit until state 10 ends, it shares the
		/// boss's transform.
		/// </summary>
		public StaticEnvironment xFlyingMast;
		/// <summary>
		/// Ground shadow. Instruction 6 gives it the Braazlet's transform, and its scale and alpha
		/// are animated to match the Braazlet's height.
		/// </summary>
		public StaticRenderComponent rcBraazletShadow;
		/// <summary>
		/// Effect created by instruction 6 and driven by states 100 to 150.
		/// </summary>
		public SortedAnimated xBraazlet;

		/// <summary>
		/// Builds both overlays at alpha 0, each with its own Camera instance and a transform at
		/// the world camera's top-left. They are not registered for drawing here; instruction 16
		/// registers them.
		/// </summary>
		public override void OnAdd()
		{
			this.rcBlackness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
			this.rcBlackness.xTransform = new TransformComponent(CAS.Camera.v2TopLeft);
			this.rcBlackness.xCamera = new Camera();
			this.rcBlackness.fVirtualHeight = 1500f;
			this.rcBlackness.fAlpha = 0f;
			this.rcBlackness2 = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
			this.rcBlackness2.xTransform = new TransformComponent(CAS.Camera.v2TopLeft);
			this.rcBlackness2.xCamera = new Camera();
			this.rcBlackness2.fVirtualHeight = 3001f;
			this.rcBlackness2.fAlpha = 0f;
		}

		/// <summary>
		/// Spawns one chip. An iVariant of -1 picks 0 or 1 at random: 0 uses the larger Debris
		/// sheet and 1 uses DebrisSmall. Any other value spawns nothing. v2Dir is used
		/// unnormalised, so its length scales every offset below.
		/// </summary>
		public static void CreateDebris(Vector2 v2Position, Vector2 v2Dir, float fStartHeight = 0f, int iVariant = -1)
		{
			if(iVariant == -1)
			{
				iVariant = CAS.RandomInVisual.Next(2);
			}
			if(iVariant == 0 || iVariant == 1)
			{
				Animation xAnim;
				if(iVariant == 1)
				{
					xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/WoodDebris/DebrisSmall"), new Vector2(6f, 5f), 4, 1, 12, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				}
				else
				{
					xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/WoodDebris/Debris"), new Vector2(10f, 8f), 4, 1, 20, 15, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				}
				
				SortedAnimated xEffect;
				Vector2 v2StartPos;
				Watchers.WhateverFlyingInArcWatcher xWatcher;

				// The start is 3 times v2Dir away from v2Position. For a caller's (0.3,0.5), that
				// is (0.9,1.5).
				v2StartPos = v2Position + v2Dir*3;

				xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2StartPos, xAnim));
				// Keeps the effect alive when its animation ends. It is passed to the
				// FadeOutRenderComponent watcher below along with its render component.
				xEffect.bDestroyAtEnd = false;

				float fEntityScale;
				float fStartHeightMod;

				fEntityScale = 0.5f;
				fStartHeightMod = fStartHeight;

				// The arc target lies 8 to 20 times v2Dir from v2Position. The fourth argument is
				// 30 to 44 plus fStartHeight, which is 80 to 94 for the callers' 50. The fifth
				// argument is 40 to 59.
				xWatcher = (Watchers.WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher( new Watchers.WhateverFlyingInArcWatcher(xEffect, 
					xEffect.xTransform.v2Pos, v2Position + v2Dir*(8f + (float)CAS.RandomInVisual.NextDouble()*12f), 
					30f + CAS.RandomInVisual.Next( 15 ) + fStartHeight, 40 + CAS.RandomInVisual.Next( 20 ), ushort.MaxValue, fEntityScale, fStartHeightMod), true );
				xWatcher.fSecondLoopFraction = 0.5f;

				xWatcher.xRenderComponent.fVirtualHeight = 100;

				Program.game._EntityMaster_AddWatcher( new FadeOutRenderComponent(xEffect.xRenderComponent, 12, 200, xEffect), false );
				// Three equally likely turn amounts: 0 gives +90°, 1 gives -90° and 2 gives 180°.
				// RotateInSteps receives 4 or 5 as its step argument.
				int iRotWay = CAS.RandomInVisual.Next(3);
				float fRotOffset = MathHelper.ToRadians(90);
				if(iRotWay == 1)
				{
					fRotOffset = MathHelper.ToRadians(-90);
				}
				else if(iRotWay == 2)
				{
					fRotOffset = MathHelper.ToRadians(180);
				}
				Program.game._EntityMaster_AddWatcher( new RotateInSteps(xEffect.xRenderComponent, fRotOffset, 4 + CAS.RandomInVisual.Next(2), 75), true);
			}
		}

		/// <summary>
		/// Order per frame: counter, then rain cue, then at most one branch of the axe and mast
		/// ladder, then the heartbeat, then at most one branch of the Braazlet ladder. The two
		/// ladders test disjoint state values, so only one state's code runs per frame.
		/// </summary>
		public override void Update()
		{
			this.iDalbedexCutsceneCounter++;
			// Retried every frame while null. Volume 80 matches the level instruction 20 restores.
			if(this.cueRainAmbience == null)
			{
				this.cueRainAmbience = Program.game.xSoundSystem.PlayTrackableInterfaceCue("RainAmbience");
				if(this.cueRainAmbience != null)
				{
					this.cueRainAmbience.xCue.SetVariable("Volume", 80.0f);
				}
			}
			// Moves the axe 18 units per frame in a straight line toward the fixed impact point
			// (547,243). The direction is recomputed every frame.
			if(this.iDalbedexCutsceneState == 1)
			{ // DALBEDEX THROWS THE AXE
				Vector2 dest = new Vector2(547f, 243f);
				Vector2 dir = Utility.Normalize(dest-this.xAxeInCutscene.xTransform.v2Pos);
				float fSpeed = 18f;
				float dist = Vector2.Distance(dest, this.xAxeInCutscene.xTransform.v2Pos);

				// Once the axe is left of x 740, the viewport is overridden to (775,259) and the
				// axe is lifted to virtual height 200. This repeats on every later frame of the
				// state.
				if(this.xAxeInCutscene.xTransform.v2Pos.X < 740f)
				{
					CAS.Camera.OverrideViewPort(new Vector2(571f+204f, 259f), 14f);
					this.xAxeInCutscene.xRenderComponent.fVirtualHeight = 200;
				}

				// A player still in animation 1 whom the axe has passed by more than 20 units
				// switches to animation 3. That makes the check false afterwards, so the local
				// player's exclamation emote spawns once.
				foreach(PlayerView i in Program.game.dixPlayers.Values)
				{
					if(i.xEntity.xRenderComponent.iActiveAnimation == 1 && this.xAxeInCutscene.xTransform.v2Pos.X < (i.xEntity.xTransform.v2Pos.X-20))
					{ // AXED A FRIEND
						i.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
						if(CAS.LocalPlayer == i)
						{
							Program.game._EffectMaster_AddEffect( new SortedAnimated(i.xEntity.xTransform.v2Pos+new Vector2(3, -26), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation));
						}
					}
				}

				// The arrival test uses the step size, so the axe snaps rather than overshoots.
				// Example: 25 away, it moves to 7 away, and it snaps next frame.
				if(dist <= fSpeed)
				{ // HITS
					// Idle again, with bBreak cleared so the script resumes. The axe stays in
					// place in animation 1.
					this.iDalbedexCutsceneState = 0;
					this.iDalbedexCutsceneCounter = 0;
					Program.game.xCutsceneMaster.bBreak = false;
					this.xAxeInCutscene.xTransform.v2Pos = dest;
					CAS.Camera.SetShake(50);
					this.xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(1);
					CreateDebris(new Vector2(542f, 289f), new Vector2(0.3f, 0.5f), 50f);
					CreateDebris(new Vector2(538f, 293f), new Vector2(0.5f, 0.4f), 50f);
					CreateDebris(new Vector2(549f, 288f), new Vector2(0.2f, 0.3f), 50f);
					CreateDebris(new Vector2(554f, 285f), new Vector2(0.4f, 0.1f), 50f);
					Program.game.xSoundSystem.PlayCue("Dalbedex_ThrowAxe_MastImpact", this.xAxeInCutscene.xTransform);
				}
				else
				{
					// A ghost image is left at the old position before each step, giving a trail.
					Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xAxeInCutscene.xTransform.v2Pos, this.xAxeInCutscene.xRenderComponent, Color.White, 0.03f, 0.7f, 0f ) );
					this.xAxeInCutscene.xTransform.v2Pos += dir*fSpeed;
				}
			}
			else if(this.iDalbedexCutsceneState == 2)
			{ // FALLING DOWN
				// Particles fly from the axe toward the boss. The interval is every 3 frames at
				// speed 1, every 2 frames at speed 2 from frame 60, and every frame at speed 4.5
				// from frame 100, with alpha and scale rising too. The mast breaks off at 140.
				int iSpawnMod = 3;
				float fSpawnSpeed = 1f;
				float fSpawnAlpha = 0.25f;
				float fSpawnScale = 0.8f;
				// Exact frame checks fire once per entry because the counter passes each value
				// once. The later >= checks override the defaults from that frame on.
				if(this.iDalbedexCutsceneCounter == 60)
				{
					this.xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(2);
					CAS.Camera.SetShake(30);

					CreateDebris(new Vector2(538f, 293f), new Vector2(0.5f, 0.4f), 50f);
					CreateDebris(new Vector2(549f, 288f), new Vector2(0.2f, 0.3f), 50f);
				}
				if(this.iDalbedexCutsceneCounter >= 60)
				{
					iSpawnMod = 2;
					fSpawnSpeed = 2f;
					fSpawnAlpha = 0.35f;
					fSpawnScale = 0.82f;

				}
				if(this.iDalbedexCutsceneCounter == 100)
				{
					this.xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(4);
					CAS.Camera.SetShake(40);

					CreateDebris(new Vector2(542f, 289f), new Vector2(0.3f, 0.5f), 50f);
					CreateDebris(new Vector2(554f, 285f), new Vector2(0.4f, 0.1f), 50f);

					// Every player switches to animation 3 at the second crack.
					foreach(PlayerView i in Program.game.dixPlayers.Values)
					{
						i.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
					}
				}
				if(this.iDalbedexCutsceneCounter >= 100)
				{
					iSpawnMod = 1;
					fSpawnSpeed = 4.5f;
					fSpawnAlpha = 0.4f;
					fSpawnScale = 0.86f;
				}

				// Example: from frame 60 the interval is 2, so frame 61 skips and frame 62 spawns.
				if(this.iDalbedexCutsceneCounter%iSpawnMod == 0)
				{
					// The spawn point is 0 to 17 units above the axe. The velocity is the
					// normalised direction to the boss times the current speed.
					Vector2 v2Pos = this.xAxeInCutscene.xTransform.v2Pos + new Vector2(0, -CAS.RandomInVisual.Next(18) );
					
					SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, Utility.Normalize(this.xDalbedex.xTransform.v2Pos - v2Pos) * fSpawnSpeed, 100));
					xEffect.xRenderComponent.fVirtualHeight = 1000f;
					xEffect.xRenderComponent.fAlpha = fSpawnAlpha;
					xEffect.xRenderComponent.fScale = fSpawnScale;
				}

				// Hand-off to state 3. The mid mast is hidden, the flying mast is shown, and both
				// it and the axe are tilted 35°.
				if(this.iDalbedexCutsceneCounter == 140)
				{
					this.xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(6);
					// Only the axe's render component takes the mast's transform, so the axe is
					// drawn riding the mast. Its own xTransform stays at the impact point until
					// state 3 copies the drawn position back.
					this.xAxeInCutscene.xRenderComponent.xTransform = this.xFlyingMast.xTransform;
					this.iDalbedexCutsceneCounter = 0;
					this.iDalbedexCutsceneState = 3;
					
					CAS.Camera.SetShake(74);

					CreateDebris(new Vector2(542f, 289f), new Vector2(0.3f, 0.5f), 50f);
					CreateDebris(new Vector2(538f, 293f), new Vector2(0.5f, 0.4f), 50f);
					CreateDebris(new Vector2(549f, 288f), new Vector2(0.2f, 0.3f), 50f);
					CreateDebris(new Vector2(554f, 285f), new Vector2(0.4f, 0.1f), 50f);

					this.xMastMid.xRenderComponent.fAlpha = 0f;
					this.xFlyingMast.xRenderComponent.fAlpha = 1f;
					this.xFlyingMast.xRenderComponent.fRotation = this.xAxeInCutscene.xRenderComponent.fRotation = MathHelper.ToRadians(35);
				}
			}
			else if(this.iDalbedexCutsceneState == 3)
			{ // MAST FLY
				// The drop grows by 0.5 each frame, so after n frames it totals 0.25·n(n+1). After
				// 10 frames that is 27.5.
				this.xMastTop.xTransform.v2Pos.Y += this.iDalbedexCutsceneCounter*0.5f;
				this.xMastTop.xRenderComponent.fRotation -= 0.02f;

				float iTime = 8;
				// The tilt eases linearly from 35° to 0 over 8 frames: 17.5° at frame 4 and 0 at
				// frame 8. The counter is divided by a float, so this is not integer division.
				if(this.iDalbedexCutsceneCounter <= iTime)
				{
					this.xFlyingMast.xRenderComponent.fRotation = this.xAxeInCutscene.xRenderComponent.fRotation = MathHelper.ToRadians(35)*(1-this.iDalbedexCutsceneCounter/iTime);
				}
				if(this.xFlyingMast.xTransform.v2Pos.X > 700)
				{
					// Once past x 700, the viewport is overridden to (937,259).
					CAS.Camera.OverrideViewPort(new Vector2(937f, 259f), 12);
				}

				foreach(PlayerView i in Program.game.dixPlayers.Values)
				{
					// Players left in animation 3 whom the mast has passed switch to animation
					// 5019.
					if(i.xEntity.xRenderComponent.iActiveAnimation == 3 && this.xFlyingMast.xTransform.v2Pos.X > (i.xEntity.xTransform.v2Pos.X))
					{ // AXED A FRIEND
						i.xEntity.xRenderComponent.SwitchAnimation(5019, Animation.CancelOptions.IgnoreIfPlaying);
					}
				}
				
				// The target is 12 above the boss and is re-read every frame, so the mast homes on
				// him at 12 units per frame.
				Vector2 dest = this.xDalbedex.xTransform.v2Pos + new Vector2(0, -12);
				Vector2 dir = Utility.Normalize(dest-this.xFlyingMast.xTransform.v2Pos);
				float fSpeed = 12f;
				float dist = Vector2.Distance(dest, this.xFlyingMast.xTransform.v2Pos);

				// Unlike the axe, the mast's position is not snapped here, because it adopts
				// Dalbedex's transform on the next line anyway.
				if(dist <= fSpeed)
				{ // HITS
					// The boss switches to animation 1315 and the battle song starts as the mast
					// lands.
					this.xDalbedex.xRenderComponent.SwitchAnimation(1315);
					this.iDalbedexCutsceneState = 4;
					this.iDalbedexCutsceneCounter = 0;

					CAS.SoundSystem.PlaySong("DalbedexBattle", false);

					// The mast now shares Dalbedex's transform, so it follows him while he is knocked
					// back in state 4.
					this.xFlyingMast.xRenderComponent.xTransform = this.xFlyingMast.xTransform = this.xDalbedex.xTransform;
					this.xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y = -25f;
					// Copies the axe's drawn position (the mast's) into its own transform, then
					// points the renderer back at that transform. The axe thus leaves the mast at
					// the same spot.
					this.xAxeInCutscene.xTransform.v2Pos = this.xAxeInCutscene.xRenderComponent.xTransform.v2Pos;
					this.xAxeInCutscene.xRenderComponent.xTransform = this.xAxeInCutscene.xTransform;
					this.xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(7);

					// The axe arcs from the boss's position to 66 right and 9 down from it.
					Program.game._EntityMaster_AddWatcher( new Watchers.WhateverFlyingInArcWatcher(this.xAxeInCutscene, 
						this.xDalbedex.xTransform.v2Pos, this.xDalbedex.xTransform.v2Pos + new Vector2(76f - 10, 9), 
						100f, 60, 8, 1f, 47f), true );
				}
				else
				{
					Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xFlyingMast.xTransform.v2Pos, this.xFlyingMast.xRenderComponent, Color.White, 0.03f, 0.4f, 0f ) );
					this.xFlyingMast.xTransform.v2Pos += dir*fSpeed;
				}
			}
			else if(this.iDalbedexCutsceneState == 4)
			{ // LINE CUTSCENE END
				// The boss is pushed right by (6 - counter/10)·0.4 per frame: 2.36 at frame 1,
				// 0.04 at frame 59, about 71 units in all. A smoke puff spawns within 4 units of
				// him each frame.
				if(this.iDalbedexCutsceneCounter < 60)
				{
					float fRem = 6.0f-(this.iDalbedexCutsceneCounter/10f);
					this.xDalbedex.xTransform.v2Pos.X += fRem*0.4f;
					Program.game._EffectMaster_AddEffect( new SortedAnimated( this.xDalbedex.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual)*(float)CAS.RandomInVisual.NextDouble()*4f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke) );
				}
				// Frames 60 to 89 hold still. The state returns to idle but the counter is not
				// reset, so it keeps counting while idle.
				if(this.iDalbedexCutsceneCounter == 90)
				{
					this.iDalbedexCutsceneState = 0;
					Program.game.xCutsceneMaster.bBreak = false;
				}				
			}
			else if(this.iDalbedexCutsceneState == 10)
			{ // MAST FALLING DOWN
				// Entered through instruction 3. The mast's drawn offset is nudged +3, +1, -2 and
				// -4 at frames 4, 16, 24 and 28, a net -2, before state 11.
				if(this.iDalbedexCutsceneCounter == 4)
				{
					this.xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y += 3;
				}
				if(this.iDalbedexCutsceneCounter == 16)
				{
					this.xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y += 1;
				}
				if(this.iDalbedexCutsceneCounter == 24)
				{
					this.xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y -= 2;
				}
				if(this.iDalbedexCutsceneCounter == 28)
				{
					this.xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y -= 4;
				}
				if(this.iDalbedexCutsceneCounter == 31)
				{
					this.iDalbedexCutsceneState = 11;
					this.iDalbedexCutsceneCounter = 0;
					// Gives the mast a fresh transform at its current spot. This detaches it from
					// Dalbedex's transform, which it has shared since the hit.
					this.xFlyingMast.xTransform = this.xFlyingMast.xRenderComponent.xTransform = new TransformComponent(this.xFlyingMast.xTransform.v2Pos);
				}
			}
			else if(this.iDalbedexCutsceneState == 11)
			{ // MAST FALLING DOWN (FADING)
				// Per frame the offset moves -10 in Y and -3 in X and the mast turns -0.015. Over
				// the 40 frames that is -400, -120 and -0.6 radians, with a ghost trail.
				this.xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y -= 10;
				this.xFlyingMast.xRenderComponent.v2OffsetRenderPos.X -= 3;
				this.xFlyingMast.xRenderComponent.fRotation -= 0.015f;

				Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xFlyingMast.xTransform.v2Pos, this.xFlyingMast.xRenderComponent, Color.White, 0.03f, 0.2f, 0f ) );

				if(this.iDalbedexCutsceneCounter == 40)
				{ //ALL MOVED DOWN
					this.iDalbedexCutsceneState = 21;
					this.iDalbedexCutsceneCounter = 0;

					// The blocking mast is parked at x 742, ready for state 21 to slide it in.
					this.xBlockingMast.xTransform.v2Pos.X = 742f;
				}
			}
			else if(this.iDalbedexCutsceneState == 20)
			{ // MAST FALLING DOWN END CUTSCENE
				// Entered through instruction 4. At frame 48 the axe is removed and the script
				// resumes. The state then stays 20 with nothing left to do.
				if(this.iDalbedexCutsceneCounter == 48)
				{
					this.xAxeInCutscene.bToBeDestroyed = true;
					Program.game.xCutsceneMaster.bBreak = false;
				}
			}
			else if(this.iDalbedexCutsceneState == 21)
			{ // FLYING MAST - BLOCKING POS
				float fTime = 20;
				// The offset eases linearly from -340 to 0 over 20 frames (-170 at frame 10). X
				// moves 2 left per frame, ending at 702.
				this.xBlockingMast.xRenderComponent.v2OffsetRenderPos.Y = -340+340*(this.iDalbedexCutsceneCounter/fTime);
				this.xBlockingMast.xTransform.v2Pos.X -= 2;

				Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xBlockingMast.xTransform.v2Pos, this.xBlockingMast.xRenderComponent, Color.White, 0.03f, 0.2f, 0f ) );

				// The float fTime is cast so the frame count can be compared as an int. A shake of
				// 55 marks the landing.
				if(this.iDalbedexCutsceneCounter == (int)fTime)
				{
					CAS.Camera.SetShake(55);
					this.iDalbedexCutsceneState = 22;
					this.iDalbedexCutsceneCounter = 0;
					Program.game.xCutsceneMaster.bBreak = false;
				}
			}
			else if(this.iDalbedexCutsceneState == 22)
			{ // FLYING MAST - WHIPPING DOWN END CUTSCENE
				// The same slowing curve as state 4, but leftward, about 71 units. Ten smoke puffs
				// per frame fill a 176-unit column that starts 30 right of and 171 above the mast.
				// Nothing leaves this state; an instruction must change it.
				if(this.iDalbedexCutsceneCounter < 60)
				{
					float fRem = 6.0f-(this.iDalbedexCutsceneCounter/10f);
					this.xBlockingMast.xTransform.v2Pos.X -= fRem*0.4f;
					for(int i = 0; i < 10; ++i)
					{
						float fSmokeHeight = 176;
						Program.game._EffectMaster_AddEffect( new SortedAnimated( this.xBlockingMast.xTransform.v2Pos + new Vector2(30, -171) + new Vector2(0, (float)CAS.RandomInVisual.NextDouble()*fSmokeHeight), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke) );
					}
				}
			}


			//BRAAZLET
			if(this.iHeartBeatState > 0)
			{
				// Because of the pre-increment, with state 1 the first cue plays on frame 135, and
				// later cues every 134 frames since the counter restarts at 1.
				if(++this.iHeartBeatCounter >= 120+15*this.iHeartBeatState)
				{
					Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_HeartBeat");
					this.iHeartBeatCounter = 1;
				}
			}


			if(this.iDalbedexCutsceneState == 100)
			{ //BRAAZLET BROKE
				// The Braazlet flies left 16 per frame while spinning. The second ghost sits 8 to
				// the right, half a step back along its path.
				float fSpeed = 16;
				Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xBraazlet.xTransform.v2Pos, this.xBraazlet.xRenderComponent, Color.White, 0.03f, 0.45f, 0f ) );
				Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xBraazlet.xTransform.v2Pos + new Vector2(fSpeed/2, 0), this.xBraazlet.xRenderComponent, Color.White, 0.03f, 0.45f, 0f ) );
				this.xBraazlet.xTransform.v2Pos.X -= fSpeed;
				this.xBraazlet.xRenderComponent.fRotation += 0.25f;

				foreach(PlayerView i in Program.game.dixPlayers.Values)
				{
					// Players the Braazlet has passed switch to animation 3. IgnoreIfPlaying stops
					// the repeated call each frame from restarting it.
					if(this.xBraazlet.xTransform.v2Pos.X < i.xEntity.xTransform.v2Pos.X)
					{ // AXED A FRIEND
						i.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
					}
				}

				NPC xBag = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC;
				// Mr Bag reacts only while in animation 1, so the switch to 15 happens once.
				if(xBag.xRenderComponent.iActiveAnimation == 1 && this.xBraazlet.xTransform.v2Pos.X < xBag.xTransform.v2Pos.X)
				{
					xBag.xRenderComponent.SwitchAnimation(15);
				}
				
				// Left of x 655 the Braazlet breaks: a shake, the song stops, and a burst of three
				// stars and three hearts. The HP bar moves to stage 2 with three cracks at
				// (182,11), piece 2 and 120 frames of shake.
				if(this.xBraazlet.xTransform.v2Pos.X < 655)
				{
					CAS.Camera.SetShake(30);
					Program.game.xSoundSystem.StopSong(140);

					for(int i = 0; i < 3; ++i)
					{
						_Effect_MovingAnimated xFadeEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xBraazlet.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA_Star, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
						// Vector2 is a struct, so each particle gets its own copy of the
						// Braazlet's current offset. It starts at the same drawn height and moves
						// its offset rather than its ground position.
						xFadeEffect.bMoveOffsetNotPosition = true;
						xFadeEffect.xRenderComponent.v2OffsetRenderPos = this.xBraazlet.xRenderComponent.v2OffsetRenderPos;
						
						xFadeEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xBraazlet.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
						xFadeEffect.bMoveOffsetNotPosition = true;
						xFadeEffect.xRenderComponent.v2OffsetRenderPos = this.xBraazlet.xRenderComponent.v2OffsetRenderPos;
					}

					this.iDalbedexCutsceneState = 101;
					this.iDalbedexCutsceneCounter = 0;


					DalbedexBossHPRenderComponent dalbedexHP = (this.xDalbedex as Boss).xHPRenderComponent as DalbedexBossHPRenderComponent;
					dalbedexHP.iHPBarState = 2;
					dalbedexHP.SpawnCrackEffects(new Vector2(182f, 11f));
					dalbedexHP.SpawnCrackEffects(new Vector2(182f, 11f));
					dalbedexHP.SpawnCrackEffects(new Vector2(182f, 11f));
					dalbedexHP.SpawnBarPiece(2);
					dalbedexHP.iShaker = 120;

					Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_HPBarBreakP1");
				}
			}
			else if(this.iDalbedexCutsceneState == 101)
			{ //BRAAZLET MOVE
				// The Braazlet rises: X +1 and offset Y -9 per frame while spinning fast. The
				// shadow shrinks 0.005 and fades 0.02 per frame.
				float fSpeed = 1f;
				float fFlySpeed = 9f;
				
				Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xBraazlet.xTransform.v2Pos, this.xBraazlet.xRenderComponent, Color.Pink, 0.03f, 0.65f, 0f ) );
				// This ghost is offset by half of one frame's movement, placing it between the
				// previous and current drawn positions.
				Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xBraazlet.xTransform.v2Pos-new Vector2(fSpeed, -fFlySpeed)/2, this.xBraazlet.xRenderComponent, Color.Pink, 0.03f, 0.6f, 0f ) );

				this.xBraazlet.xTransform.v2Pos.X += fSpeed;
				this.xBraazlet.xRenderComponent.v2OffsetRenderPos.Y -= fFlySpeed;
				this.xBraazlet.xRenderComponent.fRotation += 0.7f;


				this.rcBraazletShadow.fScale -= 0.005f;
				this.rcBraazletShadow.fAlpha -= 0.02f;

				// Starting from the -20 set by instruction 6, the offset passes -300 on frame 32
				// (-20-9·32 = -308). By then the shadow's alpha is 0.7-0.64 = 0.06.
				if(this.xBraazlet.xRenderComponent.v2OffsetRenderPos.Y < -300)
				{
					this.iDalbedexCutsceneCounter = 0;
					this.iDalbedexCutsceneState = 0;
				}
			}
			else if(this.iDalbedexCutsceneState == 110)
			{ //MOVE PLAYER TO CENTER
				// The main character walks right 2 per frame in animation 5 for 20 frames, 40
				// units, then switches to 5030.
				PlayerView pView = Program.game.xGameSessionData.xMainCharacter;
				pView.xEntity.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
				pView.xEntity.xTransform.v2Pos.X += 2;
				if(this.iDalbedexCutsceneCounter == 20)
				{
					this.iDalbedexCutsceneCounter = 0;
					this.iDalbedexCutsceneState = 111;

					pView.xEntity.xRenderComponent.SwitchAnimation(5030, Animation.CancelOptions.IgnoreIfPlaying);
				}
			}
			else if(this.iDalbedexCutsceneState == 111)
			{ //GESTURE AT TARGET
				PlayerView pView = Program.game.xGameSessionData.xMainCharacter;
				
				float aTime = 16;
				// Slowing drift of 2 - counter/8 per frame: 1.875 at frame 1 down to 0 at frame
				// 16, 15 units in all.
				float c = 2f-2f*(this.iDalbedexCutsceneCounter/aTime);
				
				pView.xEntity.xTransform.v2Pos.X += c;

				// At the end of the gesture Dalbedex is hidden by setting alpha to 0, not by removing
				// him.
				if(this.iDalbedexCutsceneCounter == aTime)
				{
					this.xDalbedex.xRenderComponent.fAlpha = 0f;
					this.iDalbedexCutsceneState = 0;
					Program.game.xCutsceneMaster.bBreak = false;
				}
			}
			else if(this.iDalbedexCutsceneState == 120)
			{ //BRAAZLET + MR BAG
				// The shadow grows and brightens by 0.05 per frame until scale reaches 0.5.
				// Landing snaps both to 0.5.
				if(this.rcBraazletShadow.fScale < 0.5f)
				{
					this.rcBraazletShadow.fScale += 0.05f;
					this.rcBraazletShadow.fAlpha += 0.05f;
				}

				Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( this.xBraazlet.xTransform.v2Pos, this.xBraazlet.xRenderComponent, Color.White, 0.03f, 0.3f, 0f ) );

				// The Braazlet falls 12 per frame from the -300 set by instruction 12. It is still
				// at 0 after 25 frames and passes it on frame 26, where it is clamped.
				this.xBraazlet.xRenderComponent.v2OffsetRenderPos.Y += 12;
				this.xBraazlet.xTransform.v2Pos.X += 0.5f;
				this.xBraazlet.xRenderComponent.fRotation += 0.5f;
				// Landing: shake, Mr Bag animation 15, rain eased toward 70, both overlays faded
				// from their current alpha to 0 over 30 frames, an exclamation emote and a glitter
				// burst. The script resumes and the bounces start at 121.
				if(this.xBraazlet.xRenderComponent.v2OffsetRenderPos.Y > 0)
				{
					this.xBraazlet.xRenderComponent.v2OffsetRenderPos.Y = 0;

					CAS.Camera.SetShake(30);
					NPC xBag = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC;
					xBag.xRenderComponent.SwitchAnimation(15);
					
					Program.game._EntityMaster_AddWatcher( new Watchers.GraduallyChangeVolumeInCueWatcher(this.cueRainAmbience, 70, 0.01f), true);
					Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent(this.rcBlackness, 30, this.rcBlackness.fAlpha, 0f), true);
					Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent(this.rcBlackness2, 30, this.rcBlackness2.fAlpha, 0f), true);
					Program.game._EffectMaster_AddEffect( new SortedAnimated(xBag.xTransform.v2Pos + new Vector2(0, -22), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation));
					
					this.rcBraazletShadow.fScale = 0.5f;
					this.rcBraazletShadow.fAlpha = 0.5f;
					this.iDalbedexCutsceneState = 121;
					this.iDalbedexCutsceneCounter = 0;
					Program.game.xCutsceneMaster.bBreak = false;

					for(int i = 0; i < 3; ++i)
					{
						_Effect_MovingAnimated xFadeEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xBraazlet.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA_Star, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
						xFadeEffect.bMoveOffsetNotPosition = true;
						xFadeEffect.xRenderComponent.v2OffsetRenderPos = this.xBraazlet.xRenderComponent.v2OffsetRenderPos;
						
						xFadeEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xBraazlet.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
						xFadeEffect.bMoveOffsetNotPosition = true;
						xFadeEffect.xRenderComponent.v2OffsetRenderPos = this.xBraazlet.xRenderComponent.v2OffsetRenderPos;
					}
				}
			}
			else if(this.iDalbedexCutsceneState >= 121 && this.iDalbedexCutsceneState < 124)
			{ //BRAAZLET + MR BAG 
				// Three bounces with iNum 1, 2 and 3. Peaks are 40, 20 and 0 (123 is forced flat),
				// and durations 60, 30 and 20 frames. Spin per frame is 0.4/iNum, and X gains 1
				// per frame.
				int iNum = this.iDalbedexCutsceneState-120;
				float fHeight = 40f/iNum;
				this.xBraazlet.xRenderComponent.fRotation += 0.4f/iNum;
				this.xBraazlet.xTransform.v2Pos.X += 1f;

				float fTime = 60 / iNum;
				if( this.iDalbedexCutsceneState == 123 )
				{
					fHeight = 0;
				}
				// The extra 2 keeps the Braazlet drawn at least 2 above its shadow even at a zero
				// curve value.
				this.xBraazlet.xRenderComponent.v2OffsetRenderPos.Y = -(Utility.Percent_RealAndragrad(this.iDalbedexCutsceneCounter / fTime)*fHeight+2);
				if(this.iDalbedexCutsceneCounter == fTime)
				{
					this.iDalbedexCutsceneCounter = 0;
					// 121 and 122 move on to the next bounce state, and 123 goes on to 125.
					if(this.iDalbedexCutsceneState <= 122)
					{
						++this.iDalbedexCutsceneState;
					}
					else
					{
						this.iDalbedexCutsceneState = 125;
					}
				}
			}
			else if(this.iDalbedexCutsceneState == 125)
			{// BRAZLET FALLING DOWN
				// Rolls to a stop: the X step and the spin both shrink linearly to 0 over 40
				// frames. X gains 19.5 in all.
				int iTime = 40;
				this.xBraazlet.xTransform.v2Pos.X += (1-1*(this.iDalbedexCutsceneCounter/(float)(iTime)));
				this.xBraazlet.xRenderComponent.fRotation += 0.13f*(1-(this.iDalbedexCutsceneCounter/(float)(iTime)));
				if(this.iDalbedexCutsceneCounter == iTime)
				{
					this.iDalbedexCutsceneState = 0;
					this.iDalbedexCutsceneCounter = 0;
				}
			}
			else if(this.iDalbedexCutsceneState == 130)
			{ // BRAAZLET BREAK END CUTSCENE
				// Entered through instruction 13. Timeline: a sound at frame 67, an upset emote at
				// 1.6 animation speed at 89, the Braazlet and shadow hidden at 97, Mr Bag
				// animation 111 with a sound at 157, and a reappearance at 356.
				int iTime = 97;
				if(this.iDalbedexCutsceneCounter == iTime-30)
				{
					Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_BagHulkSmashP2");
				}

				if(this.iDalbedexCutsceneCounter == iTime-8)
				{
					SortedAnimated xAnim = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBraazlet.xTransform.v2Pos + new Vector2(2, -7), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset));
					xAnim.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1.6f;
				}
				if(this.iDalbedexCutsceneCounter == iTime)
				{
					this.xBraazlet.xRenderComponent.fAlpha = 0f;
					this.rcBraazletShadow.fAlpha = 0f;
				}

				if(this.iDalbedexCutsceneCounter == iTime+60)
				{
					NPC xBag = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC;
					xBag.xRenderComponent.SwitchAnimation(111);
					Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_BagHulkSmashP3");
				}

				if(this.iDalbedexCutsceneCounter == iTime+259)
				{
					
					NPC xBag = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC;
					// The Braazlet reappears 37 right of Mr Bag, with the shadow back at 0.5.
					this.xBraazlet.xTransform.v2Pos.X = xBag.xTransform.v2Pos.X+37;
					this.iDalbedexCutsceneState = 131;
					// Starting at 4 means state 131's first frame reads 5. It releases the script
					// at frame 10, its sixth frame.
					this.iDalbedexCutsceneCounter = 4;
					this.xBraazlet.xRenderComponent.fAlpha = 1f;
					this.rcBraazletShadow.fAlpha = 0.5f;
				}
			}
			else if(this.iDalbedexCutsceneState == 131)
			{ // BRAAZLET JUMP END CUTSCENE
				int iTime = 60;

				// The hop height is the curve value times 45, with constant spin. Nothing leaves
				// this state; an instruction must change it.
				float fFrac = Utility.Percent_RealAndragrad(this.iDalbedexCutsceneCounter/(float)iTime);

				this.xBraazlet.xRenderComponent.fRotation += 0.25f;

				if(this.iDalbedexCutsceneCounter == iTime-50)
				{
					Program.game.xCutsceneMaster.bBreak = false;
				}
				this.xBraazlet.xRenderComponent.v2OffsetRenderPos.Y = fFrac*-45f;
			}
			else if(this.iDalbedexCutsceneState == 140)
			{ // FADE INTO BLACK
				// Both overlays fade in over about 100 frames: rcBlackness by 0.007 up to 0.7, and
				// rcBlackness2 by 0.0025 up to 0.25.
				if(this.rcBlackness.fAlpha < 0.7f)
				{
					this.rcBlackness.fAlpha += 0.007f;
				}
				if(this.rcBlackness2.fAlpha < 0.25f)
				{
					this.rcBlackness2.fAlpha += 0.0025f;
				}
			}
			else if(this.iDalbedexCutsceneState == 150)
			{ // FADE BRAAZLET OUT
				float fTime = 28;
				// Alpha drops linearly to 0 over 28 frames (0.5 at frame 14). The state then idles
				// without a counter reset.
				this.xBraazlet.xRenderComponent.fAlpha = 1f-this.iDalbedexCutsceneCounter/fTime;

				if(this.iDalbedexCutsceneCounter == fTime)
				{
					this.iDalbedexCutsceneState = 0;
				}
			}
			else if(this.iDalbedexCutsceneState == 1000)
			{ //MONOLIGUE UP GLITTER
				// Frames 1 to 11 spawn nothing, so the glitter starts at frame 12.
				if(this.iDalbedexCutsceneCounter < 12)
				{
					return;
				}
				else if(this.iDalbedexCutsceneCounter < 50)
				{
				
					// Up to frame 49, puffs alternate every 10 frames: one type at 20 and 40, the
					// other at 30. The upward speed is 0.5 + counter/40 minus a random 0 to 1, so
					// at frame 20 it is between 0 and 1.
					if(iDalbedexCutsceneCounter%20 == 0)
					{
						// The spawn point is 12 left to 11 right of the boss and 2 to 5 below him.
						_Effect_MovingAnimated xGlitter = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xDalbedex.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(24), 2 + CAS.RandomInVisual.Next(4)), SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0, -0.5f - this.iDalbedexCutsceneCounter / 40f + (float)(CAS.RandomInVisual.NextDouble() * 1)), 30, 6, 0.94f, RenderMaster.SubRenderLayer.AboveSorted));
					}
					if(iDalbedexCutsceneCounter%20 == 10)
					{
						_Effect_MovingAnimated xGlitter = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xDalbedex.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(24), 2 + CAS.RandomInVisual.Next(4)), SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer, new Vector2(0, -0.5f - this.iDalbedexCutsceneCounter / 40f + (float)(CAS.RandomInVisual.NextDouble() * 1)), 30, 6, 0.94f, RenderMaster.SubRenderLayer.AboveSorted));
					}
				}
				else
				{
					// From frame 50, puffs come every 6 frames, alternating type, at 1.2 scale.
					// The upward speed is 1 to 2.
					if(iDalbedexCutsceneCounter%(12) == 0)
					{
						_Effect_MovingAnimated xGlitter = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xDalbedex.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(24), 2 + CAS.RandomInVisual.Next(4)), SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0, -2 + (float)(CAS.RandomInVisual.NextDouble() * 1)), 30, 6, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
						xGlitter.xRenderComponent.fScale = 1.2f;
					}
					if(iDalbedexCutsceneCounter%(12) == 6)
					{
						_Effect_MovingAnimated xGlitter = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xDalbedex.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(24), 2 + CAS.RandomInVisual.Next(4)), SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer, new Vector2(0, -2 + (float)(CAS.RandomInVisual.NextDouble() * 1)), 30, 6, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
						xGlitter.xRenderComponent.fScale = 1.2f;
					}
				}
				
				
			}
		}
		/// <summary>
		/// Each ID either acts at once or selects a state, usually with a counter reset, for Update
		/// to animate. IDs not handled here do nothing. afParams is read only by ID 21.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if(byInstructionID == 0) // DALBEDEX KICK PHASE CUTSCENE START
			{
				(xDalbedex.xBehaviour as DalbedexBattleAI).EnterLastStageOfDeath();
			} 
			else if(byInstructionID == 1) // KICK PHASE EFFECT
			{
				// Repeat calls return early, so the heal never stacks.
				if(this.bDalbedexHasBeenHealed == true)
				{
					return;
				}
				this.bDalbedexHasBeenHealed = true;
				// Heals a third of max HP with integer division, so a max of 1000 heals 333.
				Program.game._Enemy_Heal(xDalbedex, xDalbedex.xBaseStats.iMaxHP / 3);
				xDalbedex.xBaseStats.fDamageResistance = 2f;

				Vector2 v2Pos = xDalbedex.xTransform.v2Pos+new Vector2(-3,0);
				Program.game._EffectMaster_AddEffect( new SortedAnimated( v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealRegenGlimmer) ).xRenderComponent.fVirtualHeight = 2;
				Program.game._EffectMaster_AddEffect( new SortedAnimated( v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarFront) ).xRenderComponent.fVirtualHeight = 1;
				Program.game._EffectMaster_AddEffect( new SortedAnimated( v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarBack) ).xRenderComponent.fVirtualHeight = -2;
				
				// The later assignment wins: difficulty settings below 3 end with resistance 4,
				// and the others keep 2.
				if(CAS.DifficultySetting < 3)
				{
					xDalbedex.xBaseStats.fDamageResistance = 4f;
				}
				// From here Dalbedex's HP cannot be brought below 22%. The current HP is also recorded
				// as the berserk threshold.
				xDalbedex.xBaseStats.fHPCantGoBelow = 0.22f;
				(xDalbedex.xBehaviour as DalbedexBattleAI).iHPAtBerserk = xDalbedex.xBaseStats.iHP;

				// Damage takes effect again and the state goes to idle.
				xDalbedex.xBaseStats.bDamageIneffective = false;
				iDalbedexCutsceneState = 0;

			}
			else if(byInstructionID == 2) // FIRST THROW SETUP
			{
				// State 1 starts on the next Update, throwing this axe toward the mast.
				this.iDalbedexCutsceneState = 1;
				this.iDalbedexCutsceneCounter = 0;

				// Chaining: animations 2 and 3 jump to a frame at start and hand over to 3 at
				// their end, and 4 and 5 do the same into 5. The clamped stuck poses therefore end
				// on a held loop. 0 is flipped to face left.
				Dictionary<ushort, Animation> xAnims = new Dictionary<ushort, Animation>();
				xAnims[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeSpin"), new Vector2(23, 25), 2, 4, 46, 50, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				xAnims[0].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
				xAnims[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 6, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				xAnims[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 7, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, 
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 7)), 
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)));
				xAnims[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 9, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 8)), 
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)));
				xAnims[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 12, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, 
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 10)), 
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));
				xAnims[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 14, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
					 new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 13)), 
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));
				xAnims[6] = new Animation(6, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/TiltedAxe"), new Vector2(10, 30), 4, 1, 32, 42, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);

				xAnims[7] = new Animation(7, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeSpin"), new Vector2(23, 25), 4, 4, 46, 50, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				xAnims[8] = new Animation(8, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeSpin"), new Vector2(23, 35), 4, 8, 46, 50, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 5)));

				// The axe spawns at Dalbedex's hand and uses animation set 0 to 8. Update switches
				// between these by ID, so the IDs must stay in step with the states.
				this.xAxeInCutscene = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xDalbedex.xTransform.v2Pos + new Vector2(-6, -12), 0, xAnims));
				// The clamped animations would otherwise end the effect. It stays until state 20
				// or instruction 99 sets bToBeDestroyed.
				this.xAxeInCutscene.bDestroyAtEnd = false;

				Program.game.xSoundSystem.PlayCue("Dalbedex_ThrowAxe_InAir", this.xAxeInCutscene.xTransform);
			}
			else if(byInstructionID == 3) // AXE THROWN
			{
				// State 10 shakes the mast while it still shares the boss's transform.
				this.xDalbedex.xRenderComponent.SwitchAnimation(1316);
				this.iDalbedexCutsceneState = 10;
				this.iDalbedexCutsceneCounter = 0;
				
			}
			else if(byInstructionID == 4) // IS SWIMMING
			{
				this.xDalbedex.xRenderComponent.SwitchAnimation(1320);
				this.iDalbedexCutsceneState = 20;
				this.iDalbedexCutsceneCounter = 0;
			}
			else if(byInstructionID == 5) // SECOND FALL CUTSCENE
			{
				// State 2 starts, and the rain eases toward 30.
				this.iDalbedexCutsceneState = 2;
				this.iDalbedexCutsceneCounter = 0;

				Program.game._EntityMaster_AddWatcher( new Watchers.GraduallyChangeVolumeInCueWatcher(this.cueRainAmbience, 30f, 0.01f), true);
			}
			else if(byInstructionID == 6) // BROKEN BRAAZLE
			{
				Dictionary<ushort, Animation> xAnims = new Dictionary<ushort, Animation>();
				// The Braazlet appears 32 left of the boss with a -20 drawn offset, and state 100
				// flies it left.
				xAnims[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Dead/BraazletFly"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				xAnims[0].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
				xAnims[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Dead/BraazletFly"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
						
				this.xBraazlet = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xDalbedex.xTransform.v2Pos + new Vector2(-32, 0), 0, xAnims));
				this.xBraazlet.xRenderComponent.v2OffsetRenderPos.Y = -20;
				this.xBraazlet.bDestroyAtEnd = false;

				// The shadow shares the Braazlet's transform, so it follows its ground position
				// but not its offset. rcBraazletShadow must exist before this runs, since it is
				// only configured here.
				this.rcBraazletShadow.xTransform = this.xBraazlet.xTransform;
				this.rcBraazletShadow.fAlpha = 0.7f;
				Program.game.xRenderMaster.RegisterBelowSorted(this.rcBraazletShadow);

				this.iDalbedexCutsceneState = 100;
				this.iDalbedexCutsceneCounter = 0;
			}
			else if(byInstructionID == 7) // BRAAZLET FIRST HEALTH LOSS
			{
				// The first HP bar stage: two cracks at (199,11), piece 1 and 120 frames of shake.
				// State 100's break later moves it to stage 2.
				DalbedexBossHPRenderComponent dalbedexHP = (this.xDalbedex as Boss).xHPRenderComponent as DalbedexBossHPRenderComponent;
				dalbedexHP.iHPBarState = 1;
				dalbedexHP.SpawnCrackEffects(new Vector2(199f, 11f));
				dalbedexHP.SpawnCrackEffects(new Vector2(199f, 11f));
				dalbedexHP.SpawnBarPiece(1);
				dalbedexHP.iShaker = 120;

				Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_HPBarBreakP1");
			}
			else if(byInstructionID == 8) // RESET TEXTBOX
			{
				// Raises dialogue by 34. IDs 13 and 111 set it back to zero.
				DialogueSystem.DialogueRenderOffset = new Vector2(0, -34);
			}
			else if(byInstructionID == 9) // HEARTBEAT START
			{
				DalbedexBossHPRenderComponent dalbedexHP = (this.xDalbedex as Boss).xHPRenderComponent as DalbedexBossHPRenderComponent;
				// The bar shakes until ID 11 clears it. The heartbeat starts with its first cue
				// 135 frames later.
				dalbedexHP.fPermaShake = 2f;
				this.iHeartBeatState = 1;
			}
			else if(byInstructionID == 10) // TIME TO BREAK THIS BRAAZLET
			{
				// Starts the walk and gesture of states 110 and 111.
				this.iDalbedexCutsceneState = 110;
				this.iDalbedexCutsceneCounter = 0;
			}
			else if(byInstructionID == 11) // THE HEALTHBAR GIVES
			{
				DalbedexBossHPRenderComponent dalbedexHP = (this.xDalbedex as Boss).xHPRenderComponent as DalbedexBossHPRenderComponent;
				// The final bar piece, 3, falls.
				dalbedexHP.SpawnBarPiece(3);
				dalbedexHP.fPermaShake = 0f;

				Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_HPBarBreakFinal");
			}
			else if(byInstructionID == 12) // NOW THE ACTUAL BRAAZLE BREAK ANIMATION
			{
				this.iDalbedexCutsceneState = 120;
				this.iDalbedexCutsceneCounter = 0;

				// Places the Braazlet 300 above (721,280), with a tiny faint shadow, for state 120
				// to drop.
				this.xBraazlet.xTransform.v2Pos = new Vector2(721f, 280f);
				this.xBraazlet.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -300);
				this.xBraazlet.xRenderComponent.fRotation = -45.66503f;
				this.rcBraazletShadow.fAlpha = 0.05f;
				this.rcBraazletShadow.fScale = 0.05f;
			}
			else if(byInstructionID == 13) // BRAAZLE HAS BEEN BURST
			{
				NPC xBag = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC;
				// Mr Bag animation 110 and a sound start the state 130 timeline.
				xBag.xRenderComponent.SwitchAnimation(110);
				Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_BagHulkSmashP1");
				this.iDalbedexCutsceneState = 130;
				this.iDalbedexCutsceneCounter = 0;

				// Undoes the dialogue offset and the player and Mr Bag heights raised by ID 16.
				DialogueSystem.DialogueRenderOffset = Vector2.Zero;
				foreach(PlayerView i in Program.game.dixPlayers.Values)
				{
					i.xEntity.xRenderComponent.fVirtualHeight = 0;
				}
				(CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC).xRenderComponent.fVirtualHeight = 0;
			}
			else if(byInstructionID == 14) // BRAAZLE FADE OUT
			{
				this.iDalbedexCutsceneState = 150;
				this.iDalbedexCutsceneCounter = 0;

				// The shadow is hidden, and the Braazlet is lifted to virtual height 1000 while
				// state 150 fades it.
				this.rcBraazletShadow.fAlpha = 0;
				this.xBraazlet.xRenderComponent.fVirtualHeight = 1000f;
			}
			else if(byInstructionID == 15) // AXE STABBED IN THE GROUND
			{
				// Leaves a static axe sprite 49 left and 33 above the boss.
				Program.game._LoadObject_LoadArbitraryBelowSorted("Sprites/Monster/Bosses/Dalbedex/Dead/DeadAxe", xDalbedex.xTransform.v2Pos + new Vector2(-49, -33));
			}
			else if(byInstructionID == 16) // MONOLOGUE + SONG 
			{
				// The rain eases to 30. Players, Mr Bag and the Braazlet are raised above
				// rcBlackness (1500) and rcBlackness2 (3001), so state 140's fade darkens the
				// scene behind them.
				Program.game._EntityMaster_AddWatcher( new Watchers.GraduallyChangeVolumeInCueWatcher(this.cueRainAmbience, 30f, 0.01f), true);
				foreach(PlayerView i in Program.game.dixPlayers.Values)
				{
					i.xEntity.xRenderComponent.fVirtualHeight = 2500;
				}
				(CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC).xRenderComponent.fVirtualHeight = 4000;
				this.xBraazlet.xRenderComponent.fVirtualHeight = 4000;

				Program.game.xRenderMaster.RegisterSortedRenderComponent(rcBlackness);
				Program.game.xRenderMaster.RegisterSortedRenderComponent(rcBlackness2);

				this.iDalbedexCutsceneState = 140;
				this.iDalbedexCutsceneCounter = 0;
			}
			else if(byInstructionID == 17) // MONOLOGUE POPUP GLITTER
			{
				// State 1000 spawns glitter around the boss until another instruction changes the
				// state.
				this.iDalbedexCutsceneState = 1000;
				this.iDalbedexCutsceneCounter = 0;
			} 
			else if(byInstructionID == 18) // STOP INSTUCTION
			{
				// Drops any running state. Props stay wherever they are.
				this.iDalbedexCutsceneCounter = 0;
				this.iDalbedexCutsceneState = 0;
			}
			else if(byInstructionID == 19) // STOP HEART BEAT
			{
				// The heartbeat stops. The next start counts from zero.
				this.iHeartBeatCounter = 0;
				this.iHeartBeatState = 0;
			}
			else if(byInstructionID == 20) // RESTORE VOLUME
			{
				// The rain eases back to 80, the level it started at.
				Program.game._EntityMaster_AddWatcher( new Watchers.GraduallyChangeVolumeInCueWatcher(this.cueRainAmbience, 80f, 0.01f), true);
			}
			else if(byInstructionID == 21)
			{
				// The cast truncates toward zero, so 2.7 becomes 2 (a threshold of 150). 0 or a
				// negative value stops the heartbeat.
				this.iHeartBeatState = (int)afParams[0];
			}
			else if(byInstructionID == 22)
			{ // RETREAT
				(this.xDalbedex.xBehaviour as DalbedexBattleAI).FadeOutTargetIndicator();
				// The boss becomes untargetable and its combat colliders are switched off.
				this.xDalbedex.xBaseStats.bUntargetable = true;
				this.xDalbedex.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
			}
			else if(byInstructionID == 90) // TIME TO FINAL FLY
			{
				// Returns without acting.
				return;
			}
			else if(byInstructionID == 99) // KICK PHASE END
			{
				// Resets the props: the blocking mast goes to (631,358) with no offset, and the
				// rain eases to 30.
				this.xBlockingMast.xTransform.v2Pos = new Vector2(631, 358);
				this.xBlockingMast.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 0);
				Program.game._EntityMaster_AddWatcher( new Watchers.GraduallyChangeVolumeInCueWatcher(this.cueRainAmbience, 30f, 0.01f), true);

				// A fresh transform at (0,-200) moves the flying mast off and cuts any link to the
				// boss's transform.
				this.xFlyingMast.xTransform = this.xFlyingMast.xRenderComponent.xTransform = new TransformComponent(new Vector2(0, -200));
				// The axe exists only after ID 2, hence the null check.
				if(this.xAxeInCutscene != null)
				{
					this.xAxeInCutscene.bToBeDestroyed = true;
				}
				this.iDalbedexCutsceneCounter = 0;
				this.iDalbedexCutsceneState = 0;
			}
			else if(byInstructionID == 100)
			{
				// Only the server adds the "Boss" connect guard and passes the worst client frame
				// delay to the AI.
				if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("Boss");
					(xDalbedex.xBehaviour as DalbedexBattleAI).SetWorstClientDelay( CAS.FrameDelayOfWorstClient );
				}

				// The "boss" reason blocks teleporting until ID 110 removes it.
				Program.game.xLevelMaster.AddTeleportDisableReason("boss");
				// Max HP scales with player count: 1 player gives 1.0, 2 give 1.7 and 4 give 3.1.
				// HP is filled after the multiplier is set.
				xDalbedex.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * CAS.NumberOfPlayers;
				xDalbedex.xBaseStats.iHP = xDalbedex.xBaseStats.iMaxHP;

				xDalbedex.xBehaviour.bActive = true;
				(xDalbedex as Boss).EnterBattle();

				// A static box collider is registered at (576,155), 87 by 260.
				Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(576, 155, 87, 260));
			}
			else if(byInstructionID == 110)
			{ // SHORTCUT AFTER DEFEATING DALBEDEX
				// The boss's colliders are removed, and a small static box is registered at
				// (960,273), 36 by 7.
				xDalbedex.xCollisionComponent.UnregisterAll();

				//COLLIDER
				Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(960, 273, 36, 7));
				Program.game.xLevelMaster.RemoveTeleportDisableReason("boss");

				//SOT MARKER - RENDERCOMPONENT + COLLIDER
				DynamicEnvironmentCodex.bClientCreationEnabled = false;
				// Client creation is switched off only around this one creation and back on after
				// it. The plate's box covers (954,265), 47 by 20, with dialogue "Dalbedex01".
				DialogueInteractionTrigger xDialoguePlate = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(30000, (DynamicEnvironmentCodex.ObjectTypes)397);
				xDialoguePlate.SetInfo(new BoxCollider(new Rectangle(954, 265, 47, 20)), "Dalbedex01", 4);
				xDialoguePlate.bIsPlate = false;
				xDialoguePlate.bEnforceDirection = false;

				DynamicEnvironmentCodex.bClientCreationEnabled = true;
				xDalbedex.xBaseStats.bUntargetable = true;

				// Updates the objective at index 6 only while the quest is active for the local
				// player, then refreshes it on the HUD.
				Quests.Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_Desert_WhatFloatsYourBoat);
				if(xQuest != null)
				{
					xQuest.lxObjectives[6].SetNewDescription("WhatFloatsYourBoatObjective08", "WhatFloatsYourBoatObjective08");
					Program.game.xHUD.SetQuestForUpdate(xQuest);
				}
			}
			else if(byInstructionID == 111)
			{ // NORMAL + LOAD DALBEDEX
				// Resets the dialogue offset and player heights, queues the next song and
				// unregisters the boss HP bar.
				DialogueSystem.DialogueRenderOffset = Vector2.Zero;
				foreach(PlayerView i in Program.game.dixPlayers.Values)
				{
					i.xEntity.xRenderComponent.fVirtualHeight = 0;
				}
				Program.game.xSoundSystem.QueueSong("Sorrow");
				(xDalbedex as Boss).xHPRenderComponent.Unregister();
			}
		}

	}
}
