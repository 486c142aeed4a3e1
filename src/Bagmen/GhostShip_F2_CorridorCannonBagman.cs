/*
 * Runs a scripted corridor event in which a cannon is lit, fires a ball that blasts open a locked
 * door, and scatters debris. OnAdd builds the cannon's animations, registers its collider and
 * publishes the cannon as a named entity. OnInstruction takes numbered script steps: shake the
 * door, show or remove a quest marker, black out and fade back, light the cannon, or detonate at
 * once. Update plays the door shake and moves iCannonState from 1 (countdown) to 2 (ball in
 * flight) to 3 (finished), where the flight ends in CreateDebris. Instruction 5 reaches the same
 * final state through CreateDebris_FastForwarded. xLockedDoor and xLock are not assigned in this
 * class, so they must be set before instructions 0 or 5 or the end of the flight.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;
using Watchers;

namespace Bagmen
{
	public class GhostShip_F2_CorridorCannonBagman : Bagman
	{
		public SortedAnimated xCannon;

		/// <summary>
		/// 0 is idle, 1 counts frames after lighting, 2 moves the ball, 3 is finished; Update has
		/// no branch for 0 or 3, so it stays idle in those states.
		/// </summary>
		public int iCannonState = 0;
		/// <summary>
		/// Frames counted in state 1; it is reset to 0 when the state changes.
		/// </summary>
		public int iCannonCounter = 0;
		/// <summary>
		/// Zero means no shake; instruction 0 sets it to 1 and Update advances it until it reaches
		/// 22.
		/// </summary>
		public int iDoorShakeCounter = 0;
		/// <summary>
		/// Static collider for the cannon; each debris method pushes it 20 units right.
		/// </summary>
		BoxCollider colCannon;

		public StaticEnvironment xLockedDoor;
		public StaticEnvironment xLock;
		public OverlayRenderComponent rcFade;
		public SortedAnimated xFakeQuestUpdate;
		/// <summary>
		/// Holds the fuse loop while it plays; it is set to null once stopped, so Update and
		/// instruction 5 each stop it at most once.
		/// </summary>
		public SoundSystem.CueWrapper cueFuseLoop;
		public DynamicEnvironment xCannonBallThatDisappears;
		public SortedAnimated xFlyingCannonBall;

		/// <summary>
		/// Landing points indexed by debris number i, so both debris methods need at least ten
		/// entries.
		/// </summary>
		public List<Vector2> lv2DebrisTargets;

		public override void OnAdd()
		{
			lv2DebrisTargets = new List<Vector2> {
				new Vector2(100, 152),
				new Vector2(116, 157),
				new Vector2(108, 167),
				new Vector2(115, 182),
				new Vector2(130, 167),
				new Vector2(136, 154),
				new Vector2(142, 164),
				new Vector2(145, 176),
				new Vector2(160, 167),
				new Vector2(150, 154)
			};

			// Key 0 is idle, 1 is the fuse, and 2 and 3 both use the Fire sheet; 2 is the pose set
			// when the event has already happened, and 3 is what instruction 6 plays.
			Dictionary<ushort, Animation> dic = new Dictionary<ushort, Animation>();

			dic[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/Canon/Idle"), new Vector2(72, 44),
				4, 1, 84 , 56, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
				new AnimationInstruction[0]);

			// The GoToFrame rules jump back to earlier frames a set number of times, so the fuse
			// flickers in loops before moving on. Frame 15 plays the fuse-out sound, and the clip
			// ends by switching to animation 2.
			dic[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/Canon/Fuse"), new Vector2(72, 44),
				4, 24, 84 , 56, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
				new AnimationInstruction[] {
					new AnimationInstruction(
						new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerYTimesAtFrameX, 4, 3), 
						new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 1)
					),
					new AnimationInstruction(
						new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerYTimesAtFrameX, 7, 3), 
						new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4 )
					),
					new AnimationInstruction(
						new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerYTimesAtFrameX, 10, 4), 
						new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 7 )
					),
					new AnimationInstruction(
						new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerYTimesAtFrameX, 13, 5), 
						new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 10 )
					),
					new AnimationInstruction(
						new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 15), 
						new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "CannonFuseGoesOut", new float[] { 0 })
					),
					new AnimationInstruction(
						new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), 
						new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2 )
					)
				}
			);

			dic[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/Canon/Fire"), new Vector2(125, 54),
				4, 1, 152, 67, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
				new AnimationInstruction[0]);

			// Jumps to frame 2 on start, so the first two frames of the fire sheet are skipped.
			dic[3] = new Animation(3, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/Canon/Fire"), new Vector2(125, 54),
				4, 14, 152, 67, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
				new AnimationInstruction[] {
					new AnimationInstruction(
						new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
						new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)
					)
				}
			);

			// Default spot; if the flag is set, the cannon sits 16 units further right at 462, but
			// the collider is not moved here.
			Vector2 v2 = new Vector2(446, 190); 
			
			colCannon = new BoxCollider(new Rectangle(386, 183, 67, 19));
			if (CAS.Flags.Contains(FlagCodex.FlagID.MeltedStubbeWeaponry))
			{
				v2 = new Vector2(462, 190);
			}

			// The flag is checked twice: once to pick the position before the effect is created,
			// and once to pick the animation after.
			xCannon = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2, 0, dic));
			xCannon.xRenderComponent.fVirtualHeight = 3f;
			// Keeps the cannon alive after its clamped animations finish.
			xCannon.bDestroyAtEnd = false;
			Program.game.xCollisionMaster.RegisterStaticCollider(colCannon);
			
			if (CAS.Flags.Contains(FlagCodex.FlagID.MeltedStubbeWeaponry))
			{
				xCannon.xRenderComponent.AsAnimated().SwitchAnimation(2);
			}

			// Lets scripts find the cannon under this key; the indexer replaces any earlier entry.
			Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.CarrotStubbe] = xCannon;
		}

		public override void Update()
		{
			if(iDoorShakeCounter > 0)
			{
				iDoorShakeCounter++;
				// The offset flips every 4 frames: counts 2 and 3 give -1, 4 to 7 give +1, 8 to 11
				// give -1, and so on.
				xLockedDoor.xRenderComponent.v2OffsetRenderPos.X = ((iDoorShakeCounter / 4) % 2 == 0) ? -1 : 1;
				xLock.xRenderComponent.v2OffsetRenderPos.X = ((iDoorShakeCounter / 4) % 2 == 0) ? -1 : 1;

				// At 22 the shake ends and both offsets return to 0, so the door is drawn where it
				// started.
				if(iDoorShakeCounter == 22)
				{
					xLock.xRenderComponent.v2OffsetRenderPos.X = 0;
					xLockedDoor.xRenderComponent.v2OffsetRenderPos.X = 0;
					iDoorShakeCounter = 0;
				}
			}		

			// Frame 15 of the fuse clip is the frame that plays the fuse-out sound, so the loop
			// cue stops at the same point.
			if(cueFuseLoop != null && xCannon.xRenderComponent.AsAnimated().iActiveAnimation == 1 && xCannon.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 15)
			{
				//Fuse is set to instantly pop
				cueFuseLoop.Stop();
				cueFuseLoop = null;
			}

			if(iCannonState == 1)
			{
				iCannonCounter++;
				// Instruction 6 starts the counter at 1, so the ball appears after 19 updates, at
				// (366,163).
				if(iCannonCounter == 20)
				{
					iCannonCounter = 0;
					iCannonState = 2;
					
					xFlyingCannonBall = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(366, 163),
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/kanonkula"), new Vector2(6, 10),
                        4, 1, 13, 13, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0])));
				}
			}
			else if(iCannonState == 2)
			{
				float fSpeed = 18;

				Vector2 v2 = new Vector2(136,132);

				// Caps the step at the remaining distance so the ball lands exactly on the target
				// instead of passing it.
				fSpeed = MathHelper.Min(fSpeed, Vector2.Distance(v2,xFlyingCannonBall.xTransform.v2Pos));
				Vector2 vecMove = Utility.Normalize(v2-xFlyingCannonBall.xTransform.v2Pos);

				xFlyingCannonBall.xTransform.v2Pos += vecMove*fSpeed;

				// Places a ghost image every 2 units back along this step; a full 18-unit step
				// gives 9 (i = 0, 2, ..., 16).
				for(int i = 0; i < fSpeed; i+=2)
				{
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xFlyingCannonBall.xTransform.v2Pos-vecMove*i, xFlyingCannonBall.xRenderComponent, Color.White, 0.03f, 0.7f, -0.1f));
				}

				// The ball starts at X 366 and moves left toward X 136, so reaching the target X
				// marks the hit.
				if(xFlyingCannonBall.xTransform.v2Pos.X <= v2.X)
				{
					iCannonState = 3;
					iCannonCounter = 0;
					// Hides the lock and door, replaces them with an explosion, and removes the
					// ball before debris spawns.
					xLock.xRenderComponent.Unregister();
					xLockedDoor.xRenderComponent.Unregister();

					Program.game._EffectMaster_AddEffect(new SortedAnimated(v2, SortedAnimated.SortedAnimatedEffects.ExplosionBombA));

					xFlyingCannonBall.bToBeDestroyed = true;

					CreateDebris();
				}
			}
		}

		public void CreateDebris()
		{
			CAS.Camera.SetShake(40);

			//x 125 -> 146, y 114->147
			Rectangle r = new Rectangle(125,114,21,33);
			// For piece i, iX = i % 5 and iY = i / 2. For i = 7 that gives iX 2 and iY 3, so x =
			// 125 + 2*4 + Next(3) and y = 114 + 3*6 + Next(5), using integer division 21/5 = 4 and
			// 33/5 = 6.
			for(int i = 0; i < 10; i++)
			{
				int iX = i % 5;
				int iY = i / 2;

				Animation ani;
				// Odd pieces use the small debris sheet and even pieces use the large one.
				if(i % 2 == 1)
					ani = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSmall"), new Vector2(6,5),
						4,1,12,10,0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				else
					ani = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/Debris"), new Vector2(10,8),
						4,1,20,15,0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				
				Vector2 v2 = new Vector2(r.Left + iX*(r.Width/5) + CAS.RandomInVisual.Next(r.Width/6), r.Top + iY*(r.Height/5) + CAS.RandomInVisual.Next(r.Height/6));
				SortedAnimated a = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2, ani));
				// Pieces stay on the floor after landing instead of being removed.
				a.bDestroyAtEnd = false;

				// Each piece arcs from where it spawns to lv2DebrisTargets[i], with two randomized
				// values in the ranges 30 to 44 and 40 to 59.
				WhateverFlyingInArcWatcher w = (WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher( new WhateverFlyingInArcWatcher(
					a, a.xTransform.v2Pos, lv2DebrisTargets[i], 30 + CAS.RandomInVisual.Next(15), 40 + CAS.RandomInVisual.Next(20), 0xFFFF, 0.5f, 0) );
				w.fSecondLoopFraction = 0.5f;

				// The spin is chosen by i % 3: 0 gives +π/2, 1 gives -π/2, and 2 gives π, turned
				// in 4 or 5 steps.
				float fAngle = MathHelper.PiOver2;
				if(i % 3 == 1)
					fAngle = -MathHelper.PiOver2;
				else if(i % 3 == 2)
					fAngle = MathHelper.Pi;

				Program.game._EntityMaster_AddWatcher( new RotateInSteps( a.xRenderComponent, fAngle, 4 + CAS.RandomInVisual.Next(2), 75, true ) );

				v2 = new Vector2(r.Left + iX*(r.Width/5) + CAS.RandomInVisual.Next(r.Width/6), r.Top + iY*(r.Height/5) + CAS.RandomInVisual.Next(r.Height/6));
			}

			Animation ani2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/Corridor_Lock"), new Vector2(5,6),
				4,1,10,13,0,0,16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
			
			// The lock arcs from the door at (136,131) down to (136,158), turning a quarter in 6
			// steps.
			SortedAnimated sa2 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(136, 131), ani2));
			sa2.bDestroyAtEnd = false;
			WhateverFlyingInArcWatcher wa = (WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher(
				new WhateverFlyingInArcWatcher( sa2, sa2.xTransform.v2Pos, new Vector2(136,158), 40f, 50, 0xFFFF, 0.5f, 0) );
			wa.fSecondLoopFraction = 0.5f;
			Program.game._EntityMaster_AddWatcher( new RotateInSteps( sa2.xRenderComponent, MathHelper.PiOver2, 6, 75, true ) );

			// The shift adds up, so running both debris methods, or one twice, moves the collider
			// 40 units.
			colCannon.xLocalTransform.v2Pos.X += 20;

			Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/PropsF2/Corridor_BlastedDoor", new Vector2(114,107), new Vector2(0, 0), 0);
		}

		/// <summary>
		/// Builds the same end state without motion: no shake, pieces placed straight on their
		/// targets, and the lock placed at its landing point.
		/// </summary>
		public void CreateDebris_FastForwarded()
		{
			for(int i = 0; i < 10; i++)
			{
				Animation ani;
				if(i % 2 == 1)
					ani = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSmall"), new Vector2(6,5),
						4,1,12,10,0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				else
					ani = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/Debris"), new Vector2(10,8),
						4,1,20,15,0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				
				Vector2 v2 = lv2DebrisTargets[i];
				SortedAnimated a = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2, ani));
				a.bDestroyAtEnd = false;
			}

			Animation ani2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/Corridor_Lock"), new Vector2(5,6),
				4,1,10,13,0,0,16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
			
			SortedAnimated sa2 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(136, 158), ani2));
			sa2.bDestroyAtEnd = false;

			colCannon.xLocalTransform.v2Pos.X += 20;

			Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/PropsF2/Corridor_BlastedDoor", new Vector2(114,107), new Vector2(0, 0), 0);
		}

		/// <summary>
		/// IDs 0 to 8 are handled; any other ID does nothing.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			//Open Door
			if(byInstructionID == 0)
			{
				iDoorShakeCounter = 1;
				// The sound plays 80 units above the door's position.
				Program.game.xSoundSystem.PlayCue("door_open", xLockedDoor.xTransform.v2Pos + new Vector2(0, -80));
			}
			//Show quest
			else if(byInstructionID == 1)
			{
				xFakeQuestUpdate = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Vector2(441, 154), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_QuestUpdate));
			}
			//Destroy quest
			else if(byInstructionID == 2)
			{
				if(xFakeQuestUpdate != null)
					xFakeQuestUpdate.bToBeDestroyed = true;
			}
			//Begin blackout
			else if(byInstructionID == 3)
			{
				// A full 640x360 black overlay at full opacity, drawn above everything else.
				rcFade = new OverlayRenderComponent(new Rectangle(0,0,640,360), Color.Black);
				rcFade.fAlpha = 1;
				Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcFade);
			}
			//Fade back in
			else if(byInstructionID == 4)
			{
				// Fades rcFade with the values 60, 1 and 0; rcFade is only created by instruction
				// 3, so that step must run first.
				Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcFade, 60, 1, 0));

				if(xCannonBallThatDisappears != null)
				{
					xCannonBallThatDisappears.bToBeDestroyed = true;
				}
			}
			//Detonate Cannon
			else if(byInstructionID == 5)
			{
				// The skip path removes any blackout, silences the fuse, and sets state 3 so
				// Update stops driving the flight, then places the finished scene.
				if(rcFade != null)
					rcFade.Unregister();

				if(cueFuseLoop != null)
				{
					cueFuseLoop.Stop();
					cueFuseLoop = null;
				}

				iCannonState = 3;
				xLockedDoor.xRenderComponent.Unregister();
				xLock.xRenderComponent.Unregister();
				CreateDebris_FastForwarded();
			}
			else if(byInstructionID == 6)
			{
				//Light the thing!
				iCannonState = 1;
				// Starting the counter at 1 instead of 0 gives a 19-update countdown in Update.
				iCannonCounter = 1;
				// Animation 3 begins at frame 2 because of its start rule.
				xCannon.xRenderComponent.AsAnimated().SwitchAnimation(3);
			}
			else if(byInstructionID == 7)
			{
				Animation ani = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/Canon/Shine"), new Vector2(0, 0),
				4, 15, 89 , 29, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
				CAS.SoundSystem.PlayCue("SwordShine", xCannon.xTransform.v2Pos);
				// The shine is a separate effect placed at the cannon. xCannon still refers to the
				// cannon, so later lookups such as the fuse cue in instruction 8 follow the cannon.
				SortedAnimated xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xCannon.xTransform.v2Pos, ani));
				// Moves the shine graphic away from the cannon's anchor point, and the virtual
				// height of 20 sets how it sorts against the scene.
				xShine.xRenderComponent.v2OffsetRenderPos = new Vector2(-72, -35);
				xShine.xRenderComponent.fVirtualHeight = 20;
			}
			else if(byInstructionID == 8)
			{
				// The cue is tied to the cannon's transform; it is stopped either by Update at
				// fuse frame 15 or by instruction 5.
				cueFuseLoop = Program.game.xSoundSystem.PlayCue("CannonFuseLoop", xCannon.xTransform);
			}
		}
	}
}
