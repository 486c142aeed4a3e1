/*
 * Stages a scene in which a statue shakes, breaks and releases a sword that rises, bobs and falls
 * to the ground, after which a flag trigger lets the player collect it. OnAdd builds one of two
 * layouts: if the story flag is not yet set, the intact statue, the sword and a blocking collider;
 * otherwise only the broken statue. OnInstruction(0) starts the sequence, and Update then steps
 * iState from 1 to 5, using iCounter as a per-state frame count. StatueBreak and SwordOnGround are
 * not called by Update; animation instructions call them at fixed frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System.Collections.Generic;

namespace Bagmen
{
	public class Ghostship_FX_DeceitPushPuzzleBagman : Bagman
	{
		public SortedAnimated xStatue;
		public SortedAnimated xSword;
		public Collider colStatue;
		/// <summary>
		/// Sequence stage: 1 and 2 shake the statue, 3 raises and bobs the sword, 4 waits for the
		/// sword animation to end, and 5 waits for pickup. Update has no branch for 0 or 5.
		/// </summary>
		public int iState;
		/// <summary>
		/// Incremented on every Update while a sword exists. It is reset on the 1→2, 2→3 and 4→5
		/// transitions but not on 3→4, because state 4 never reads it.
		/// </summary>
		public int iCounter;

		public override void OnAdd()
		{
			Vector2 v2Center = new Vector2(298f, 172f);

			if (!CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotSword))
			{
				// Blocks movement only while the statue is whole; StatueBreak deactivates it. In
				// the flag-set layout it stays null.
				colStatue = new BoxCollider(275, 166, 46, 15); Program.game.xCollisionMaster.RegisterStaticCollider(colStatue);
				Dictionary<ushort, Animation> dxAnimsStatue = new Dictionary<ushort, Animation>();
                dxAnimsStatue[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/MamaSword/Statue"), new Vector2(46f/2f, 68-10), 4, 1, 46, 68, 0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

				// The break animation's first instruction, a delegate at frame 5, is the one wired
				// to StatueBreak below. Reordering these instructions would attach the callback to
				// the wrong event.
				dxAnimsStatue[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/MamaSword/StatueBreak"), new Vector2(47f, 59), 4, 14, 92, 75, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
				    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.RunDelegate)),
				    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)),
				    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SkipFrameFractions, 2)));

				dxAnimsStatue[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/MamaSword/StatueBreakRis"), new Vector2(47f, 59), 4, 1, 92, 75, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

			    xStatue = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Center, 0, dxAnimsStatue));
				xStatue.bDestroyAtEnd = false;
				// Index [0] depends on the instruction order of animation 1 above.
				xStatue.xRenderComponent.AsAnimated().dixAnimations[1].lxAnimationInstructions[0].xEvent.xDelegateFunction = StatueBreak;

                Dictionary<ushort, Animation> dxAnims = new Dictionary<ushort, Animation>();
                dxAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/MamaSword/Sword"), new Vector2(10f, 59f), 4, 8, 26, 61, 0, 0, 35, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.RunAnimationFrames, 35)));
				// Animation 1 plays animation 2 when it ends, and animation 2 runs its delegate
				// (SwordOnGround) at frame 24. As a result, switching the sword to animation 1 in
				// Update leads to the ground impact without further calls.
				dxAnims[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/MamaSword/Sword"), new Vector2(10f, 59f), 4, 17, 26, 61, 0, 0, 35, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)));
				dxAnims[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/MamaSword/Sword"), new Vector2(10f, 59f), 4, 35, 26, 61, 0, 0, 35, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 24), new AnimInsEvent(AnimInsEvent.EventType.RunDelegate)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18)));
				
				xSword = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Center + new Vector2(-2f, 7f), 0, dxAnims));
                xSword.bDestroyAtEnd = false;
				// The sword starts drawn at a negative virtual height; Update resets it to 0 once
				// the statue's break reaches frame 6.
				xSword.xRenderComponent.fVirtualHeight = -8f;
				xSword.xRenderComponent.AsAnimated().dixAnimations[2].lxAnimationInstructions[0].xEvent.xDelegateFunction = this.SwordOnGround;
                
                // Returning here skips the broken-statue layout used when the flag is already set.
                return;
			}

			// The flag is already set, so only the broken statue is built. No sword or collider is
			// created, which leaves xSword null and makes Update return at once.
			Dictionary<ushort, Animation> dxAnimsStatue2 = new Dictionary<ushort, Animation>();
            dxAnimsStatue2[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/MamaSword/StatueBreakRis"), new Vector2(47f, 59), 4, 1, 92, 75, 0, 0, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
			
			xStatue = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Center, 0, dxAnimsStatue2));
			xStatue.bDestroyAtEnd = false;

			// Uses the same height that Update applies after the break passes frame 9, so both
			// layouts draw the broken statue alike.
			xStatue.xRenderComponent.fVirtualHeight = -100f;
		}

		/// <summary>
		/// Runs from sword animation 2 at frame 24. The zoom settings are assigned before Enter so
		/// the effect uses them, and the statue switches to its broken still frame.
		/// </summary>
		public void SwordOnGround()
		{
			Program.game.xRenderMaster.xCoolZoomControls.iFadeOutAt = 40;
			Program.game.xRenderMaster.xCoolZoomControls.iDelayBetween = 5;
			Program.game.xRenderMaster.xCoolZoomControls.iSurvivePerThing = 30;
			Program.game.xRenderMaster.xCoolZoomControls.fScaleLength = 0.4f;
			Program.game.xRenderMaster.xCoolZoomControls.fMaxAlpha = 0.2f;

            Program.game.xSoundSystem.PlayCue("DadShieldHitsFloor", xSword.xTransform.v2Pos);
			xStatue.xRenderComponent.AsAnimated().SwitchAnimation(2);
			Program.game.xRenderMaster.xCoolZoomControls.Enter(xSword.xTransform.v2Pos, 2, 5, 50, 2, 0.3f, 0.1f, 0f);

			(Program.game.xLevelMaster.dsxNamedEntities["wa"] as Watchers.SpookingtonTextureReplacementWatcher).ReplaceTextures();

			CAS.Camera.SetShake(30);
		}

		public void StatueBreak()
		{
			// Particles spawn 24 pixels above the statue's position.
			Vector2 v2Center = xStatue.xTransform.v2Pos + new Vector2(0,-24);

			colStatue.bIsActive = false;

			// Particle types for the 30 particles: i from 16 to 29 gives 14 winter particles. For
			// i from 0 to 15, multiples of 3 (0, 3, 6, 9, 12, 15) give 6 small summer particles
			// and the other 10 are medium summer. The winter check comes second, so i=18 is winter
			// even though it is a multiple of 3.
			int numner = 30;
			for (int i = 0; i < numner; i++)
			{
				// Each particle starts 5 times its random direction away from the center and moves
				// at 2 to 6 times that direction.
				Vector2 v2Pos = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				SortedAnimated.SortedAnimatedEffects type = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
				if (i % 3 == 0)
				{
					type = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;
				}
				if (i > numner / 2)
				{
					type = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
				}
				_Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center + v2Pos * 5, type, v2Pos * (2 + (float)CAS.RandomInVisual.NextDouble() * 4), 60, 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				// Randomizes animation speed to between 0.2 and 0.6.
				eff.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.2f + (float)CAS.RandomInVisual.NextDouble() * 0.4f;
			}
		}

		public override void Update()
		{
			// xSword is null in the flag-set layout, so no sequence runs.
			if (xSword == null)
			{
				return;
			}

			iCounter++;

			// With debug enabled, the O key starts the sequence directly, the same as instruction 0.
			if (Program.game.bUseDebugInRelease && Program.game.xInput_Game.KeyPressed(Microsoft.Xna.Framework.Input.Keys.O))
			{
				OnInstruction(0);
			}

			if (iState == 1)
			{
				// Shifts the statue 1 pixel left every fourth frame. State 2 shifts it every
				// second frame with stronger shake, and each stage lasts 32 frames.
				xStatue.xRenderComponent.v2OffsetRenderPos.X = iCounter % 4 == 0 ? -1 : 0;
				CAS.Camera.SetShake(12);
				if (iCounter == 32)
				{
					iState = 2;
					iCounter = 0;
				}
			}
			else if (iState == 2)
			{
				xStatue.xRenderComponent.v2OffsetRenderPos.X = iCounter % 2 == 0 ? -1 : 0;
				CAS.Camera.SetShake(20);
				if (iCounter == 32)
				{
					iState = 3;
					iCounter = 0;
					// Starting the break animation is what later triggers StatueBreak at frame 5.
					xStatue.xRenderComponent.AsAnimated().SwitchAnimation(1);
					CAS.Camera.SetShake(36);
					xStatue.xRenderComponent.v2OffsetRenderPos.X = 0;
				}


			}
			else if (iState == 3)
			{
				int iLength = 90;
				// Bob of amplitude 2 pixels: the phase is iCounter/63·2π·0.8, giving a period of
				// about 79 frames, so by iCounter 90 slightly more than one cycle has passed.
				xSword.xRenderComponent.v2OffsetRenderPos.Y = (float)Math.Sin(iCounter / (iLength*0.7f) * MathHelper.TwoPi*0.8f)*2;
				if (iCounter < 20)
				{
					// The first 20 frames lift the sword 10 pixels in total.
					xSword.xTransform.v2Pos.Y -= 0.5f;
				}
				if (iCounter == iLength)
				{
					xSword.xRenderComponent.AsAnimated().SwitchAnimation(1);
					iState = 4;

				}
			}
			else if (iState == 4)
			{
				// Eases the bob offset 10% toward zero each frame while the fall animation plays.
				xSword.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(xSword.xRenderComponent.v2OffsetRenderPos.Y, 0, 0.1f);
				if (xSword.xRenderComponent.AsAnimated().GetCurrentAnimation().bAtEnd)
				{
					// Trigger box of 20×8 pixels centered on the sword's position. Touching it
					// sets the same flag OnAdd checks, so later visits build the broken layout.
					GroundFlagTrigger trigger = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotSword, Program.game.xLocalPlayer.xEntity.byPlayerNumberOnServer, new BoxCollider((int)xSword.xTransform.v2Pos.X - 10, (int)xSword.xTransform.v2Pos.Y - 4, 20, 8), null);
					trigger.bRunOnClients = true;
					trigger.bDisableOnTrigger = true;
					trigger.bCheckVsPlayers = true;
					trigger.bForwardFlagAsClient = true;
					Program.game.xLevelMaster.lxSceneTriggers.Add(trigger);
					iState = 5;
					iCounter = 0;
				}
			}

			// Runs in every state. It follows the statue's current animation frame, so it takes
			// effect as the break animation advances.
			if (xStatue.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame >= 6)
			{
				xSword.xRenderComponent.fVirtualHeight = 0;
			}
			if (xStatue.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame >= 9)
			{
				xStatue.xRenderComponent.fVirtualHeight = -100f;
			}
		}

		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				iState = 1;
				iCounter = 0;
				Program.game.xSoundSystem.PlayCue("StatueSequence", xStatue.xTransform.v2Pos);
				// Music stops as the statue sound starts.
				Program.game.xSoundSystem.StopSong(80);

                // Disables the current level's first zoning field; nothing in this class
                // re-enables it.
                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].bActive = false;
			}
			else if (byInstructionID == 1)
			{
				// Only marks the sword for destruction. xSword stays non-null, so Update keeps
				// reading it.
				xSword.bToBeDestroyed = true;
			}
		}
	}
}
