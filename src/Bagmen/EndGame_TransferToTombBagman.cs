/*
 * Runs a tower bridge that builds itself as players move upward (toward smaller Y). OnAdd
 * registers the fixed colliders and lays out 20 rows of block pairs, which are only registered for
 * drawing once triggered. Each Update, every player can trigger the lowest untriggered row above
 * them. That row's blocks are pushed 400 px to each side, and an elevator extension is made for
 * each block. ElevatorExtensionManagement then steps each extension through its per-variant state
 * machine, moving and flashing the blocks back into place. BuildBridgeImmediately skips all of
 * this: it shows every row in place, registers wider side colliders and empties the row list, so
 * Update triggers nothing more.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class EndGame_TransferToTombBagman : Bagman
    {
		public class BridgePart
		{
			public Vector2 v2TopLeft;
			public Rectangle recWalkArea;
			public SoG.StaticRenderComponent rc;
			public float fUpProgress;

		}


		/// <summary>
		/// One bridge row of two blocks 38 px apart. iCounter is 0 until the row is triggered, then
		/// Update counts it up to 60, and iEffectCounter is set to 1 when it reaches 60.
		/// </summary>
		public class BridgePartTypeB
		{
			public SoG.StaticRenderComponent rcLeft;
			public SoG.StaticRenderComponent rcRight;
			/// <summary>
			/// Only its Bottom is read: a player whose Y is above it triggers the row.
			/// </summary>
			public Rectangle recWalkArea;

			public int iCounter;
			public int iEffectCounter;
		}

		/// <summary>
		/// Blocking box that Update moves to each newly triggered row and switches off once every
		/// row has been triggered; BuildBridgeImmediately also switches it off.
		/// </summary>
		public SoG.BoxCollider colBoxBridgeTop;
		/// <summary>
		/// Two entries per triggered row, never removed, so the count equals twice the row count
		/// once all rows are triggered.
		/// </summary>
		public List<EndGame_TowerBaseBagman.ElevatorExtention> lxElevatorExtentions = new List<EndGame_TowerBaseBagman.ElevatorExtention>();
		public List<BridgePartTypeB> lxBridgePartB = new List<BridgePartTypeB>();

        public override void OnAdd()
        {
			colBoxBridgeTop = new SoG.BoxCollider(244, 899, 155, 49);
			SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBoxBridgeTop);

			SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new SoG.BoxCollider(185, 332, 101, 668));
			SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new SoG.BoxCollider(355, 332, 101, 668));


			SoG.CAS.Camera.SetAdjustment(new Vector2(0f, -90f), true, 2f);

			// Rows start every 34 px from y = 335 while the offset is under 665, which gives 20
			// rows with offsets 0 to 646.
			float fLength = 665f;
			int iInterval = 33;
			iInterval = 34;
			for (int i = 0; i < fLength; i += iInterval)
			{
				Vector2 v2TopLeft = new Vector2(282, 335 + i);
				BridgePartTypeB bpB = new BridgePartTypeB();
				bpB.rcLeft = new StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Transfer/BridgeBlock"), new TransformComponent(v2TopLeft));
				bpB.rcRight = new StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Transfer/BridgeBlock"), new TransformComponent(v2TopLeft + new Vector2(38f, 0f)));
				bpB.rcLeft.v2Offset = Vector2.Zero;
				bpB.rcRight.v2Offset = Vector2.Zero;

				// Starts 15 px left of the left block and spans 100 by 130, so a row triggers
				// while the player is still up to 130 px below its top.
				bpB.recWalkArea = new Rectangle((int)v2TopLeft.X - 15, (int)v2TopLeft.Y, 100, 130); //create the correct area

				lxBridgePartB.Add(bpB);
			}
		}

		
		public override void Update()
		{
			// A set, so a row reached by two players in the same frame is set up only once.
			HashSet<BridgePartTypeB> lxShowBridgeTop = new HashSet<BridgePartTypeB>();

			//Check if player stepped inside certain areas: displace the left and right part.

			foreach (SoG.PlayerView player in SoG.Program.game.dixPlayers.Values)
			{
				// Counter value at which a triggered row stops counting; BuildBridgeImmediately
				// sets every row to it.
				int iDisabledIndex = 60; //Let counting stop at 60.
				// Rows were built with rising Y, so this walks from the bottom row up. The first
				// untriggered row whose bottom is below the player is the lowest untriggered one,
				// and the break limits each player to one new row per frame.
				for(int i = lxBridgePartB.Count - 1; i >= 0; i--)
				{
					BridgePartTypeB bpB = lxBridgePartB[i];
					// Triggered rows advance their counter once in each player's pass and are
					// never triggered again.
					if (bpB.iCounter > 0)
					{
						if (bpB.iCounter >= iDisabledIndex)
						{
							continue;
						}
						bpB.iCounter++;

						if ( bpB.iCounter == iDisabledIndex)
						{
							bpB.iEffectCounter = 1;
						}


						continue;
					}

					if (player.xEntity.xTransform.v2Pos.Y < bpB.recWalkArea.Bottom)
					{
						lxShowBridgeTop.Add(bpB);
						// Moves the blocker to the row's Y less half its height (49 / 2 = 24 in
						// integer division), so it climbs row by row.
						colBoxBridgeTop.xLocalTransform.v2Pos.Y = bpB.rcLeft.xTransform.v2Pos.Y - colBoxBridgeTop.iHeight / 2;
						break;
					}
				}
			}

			foreach(BridgePartTypeB bpB in lxShowBridgeTop)
			{
				// Marks the row as triggered, so Update's loop only counts it up from now on.
				bpB.iCounter = 1;

				// Read before the 400 px shift, so each extension gets the block's resting
				// position.
				Vector2 v2OriginalPos = bpB.rcLeft.xTransform.v2Pos;
				Vector2 v2OriginalPosRight = bpB.rcRight.xTransform.v2Pos;

				//Displace the left and the right
				bpB.rcLeft.xTransform.v2Pos.X -= 400;
				bpB.rcRight.xTransform.v2Pos.X += 400;

				SoG.Program.game.xRenderMaster.RegisterBelowSorted(bpB.rcLeft, 0);
				SoG.Program.game.xRenderMaster.RegisterBelowSorted(bpB.rcRight, 0);

				EndGame_TowerBaseBagman.ElevatorExtention ee = new EndGame_TowerBaseBagman.ElevatorExtention(v2OriginalPos, bpB.rcLeft, 0, 1f, 1, 0);
				lxElevatorExtentions.Add(ee);

				ee = new EndGame_TowerBaseBagman.ElevatorExtention(v2OriginalPosRight, bpB.rcRight, 0, 1f, 1, 0);
				lxElevatorExtentions.Add(ee);

				// Two extensions per row make this true right after the last row is triggered.
				if (lxElevatorExtentions.Count == lxBridgePartB.Count * 2)
				{
					colBoxBridgeTop.bIsActive = false;
				}
			}

			// Runs after new extensions are added, so a row starts animating in the frame it is
			// triggered.
			ElevatorExtensionManagement();
		}

		/// <summary>
		/// Shows every row at its OnAdd position with no animation, and swaps in side colliders
		/// wider and taller than those registered in OnAdd.
		/// </summary>
		public void BuildBridgeImmediately()
		{
			colBoxBridgeTop.bIsActive = false;


			foreach (BridgePartTypeB bpB in lxBridgePartB)
			{
				// The stop value, so Update would only skip these rows.
				bpB.iCounter = 60;

				SoG.Program.game.xRenderMaster.RegisterBelowSorted(bpB.rcLeft);
				SoG.Program.game.xRenderMaster.RegisterBelowSorted(bpB.rcRight);
			}

			//Build the left and right colliders
			//left
			SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new SoG.BoxCollider(143, 267, 143, 733));
			//right
			SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new SoG.BoxCollider(355, 267, 143, 733));

			// With the list empty, Update's loops have nothing to trigger or count.
			lxBridgePartB.Clear();
		}

		/// <summary>
		/// Advances every extension by one step per call; variant 3 ends by switching to variant 1,
		/// and variant 2 only moves the block.
		/// </summary>
		public void ElevatorExtensionManagement()
		{
			// 10 px per call for the far phase of variants 2 and 3, scaled by fSpeedFactor.
			float fSpeed = 4.0f * 2.5f;

			for (int i = 0; i < lxElevatorExtentions.Count; i++)
			{
				EndGame_TowerBaseBagman.ElevatorExtention ee = lxElevatorExtentions[i];

				//iEnterVariant = 1: animate lightly moving up
				//iEnterVariant = 2: animate moving towards the target position
				//iEnterVariant = 3: animate going from underneath to a distance which goes to the original position (such as a fossil that needed to be moved from underneath)
				//					- this is an excessively complicated animation.

				if (ee.iEnterVariant == 2)
				{
					// Example at factor 1, starting 100 px away: 90, 80, 70, 60, 50, 40, then
					// easing 40 to 38.4 and so on at 4% per call, then a snap once within 1 px.
					float fOriginalDistance = Vector2.Distance(ee.v2TargetPosition, ee.rc.xTransform.v2Pos);
					if (fOriginalDistance > 40)
					{
						Vector2 v2Dir = Utility.Normalize(ee.v2TargetPosition - ee.rc.xTransform.v2Pos);
						ee.rc.xTransform.v2Pos += v2Dir * fSpeed * ee.fSpeedFactor;
					}
					else if (fOriginalDistance > 1f)
					{
						ee.rc.xTransform.v2Pos = Vector2.Lerp(ee.rc.xTransform.v2Pos, ee.v2TargetPosition, 0.04f * ee.fSpeedFactor);
					}
					else
					{
						ee.rc.xTransform.v2Pos = ee.v2TargetPosition;
					}
				}
				else if (ee.iEnterVariant == 3)
				{
					ee.iCounter++;

					Vector2 v2NegativeStartPos;
					// The start point sits 77 px from the target on a side chosen by direction;
					// vertical offsets are scaled to 53.9 px.
					float fDistance = 77f;

					byte bDir = Utility.ConvertV2DirectionToClosestAnimationDirection(ee.v2Dir);
					if (bDir == 0)
					{
						v2NegativeStartPos = ee.v2TargetPosition + new Vector2(0f, fDistance * 0.7f);
					}
					else if (bDir == 1)
					{
						v2NegativeStartPos = ee.v2TargetPosition - new Vector2(fDistance * 1f, 0f );
					}
					else if (bDir == 2)
					{
						v2NegativeStartPos = ee.v2TargetPosition - new Vector2(0f, fDistance * 0.7f);
					}
					else
					{
						v2NegativeStartPos = ee.v2TargetPosition + new Vector2(fDistance * 1f, 0f);
					}

					//start waiting, then move to...
					if (ee.iState == 0)
					{
						//animate: go to...
						float fOriginalDistance = Vector2.Distance(v2NegativeStartPos, ee.rc.xTransform.v2Pos);
						if (fOriginalDistance > 40)
						{
							Vector2 v2Dir = Utility.Normalize(v2NegativeStartPos - ee.rc.xTransform.v2Pos);
							ee.rc.xTransform.v2Pos += v2Dir * fSpeed * ee.fSpeedFactor;
						}
						else if (fOriginalDistance > 1f)
						{
							ee.rc.xTransform.v2Pos = Vector2.Lerp(ee.rc.xTransform.v2Pos, v2NegativeStartPos, 0.04f * ee.fSpeedFactor);
						}
						else
						{
							ee.rc.xTransform.v2Pos = v2NegativeStartPos;
						}

						// After 45 calls it stops approaching whether or not it arrived. The
						// negative counter makes state 1 wait iV3WaitDelay calls before shaking.
						if (ee.iCounter == 45)
						{
							ee.iState = 1;
							ee.iCounter = -ee.iV3WaitDelay;
						}
					}
					else if (ee.iState == 1)
					{
						if (ee.iCounter >= 0)
						{
							// Shake of 2 px across the direction: +2 at counters 0, 6, 12 and so
							// on, and −2 at 3, 9 and so on, so it flips every 3 calls.
							Vector2 v2 = Utility.RotateDirectionVector(ee.v2Dir, MathHelper.PiOver2);
							v2 = v2 * 2;

							if (ee.iCounter % 6 == 0)
							{
								ee.rc.v2OffsetRenderPos = v2;
							}
							else if ( ee.iCounter % 6 == 3)
							{
								ee.rc.v2OffsetRenderPos = v2 * -1;
							}
						}

						// The shake ends here and the extension continues as variant 1 from state
						// 0.
						if (ee.iCounter == 40)
						{
							ee.rc.v2OffsetRenderPos = Vector2.Zero;
							ee.iEnterVariant = 1;
							ee.iState = 0;
							ee.iCounter = 0;
						}
					}
				}
				else if (ee.iEnterVariant == 1)
				{
					// Steps the block 24 px per call along v2Dir until it is within 24 px of the
					// target, then runs a 20-call flash in state 1.
					float fUpDistance = 24f;
					ee.iCounter++;

					Vector2 v2AnimateDir = ee.v2Dir;

					if (ee.iState == 0)
					{
						if (ee.bPlayedSound == false)
						{
							// Example: a block 400 px away that closes 24 px per call reads 16,
							// 15, 14, so the long cue plays on the third call. Either cue sets
							// bPlayedSound, so at most one plays.
							float fFraction = Vector2.Distance(ee.v2TargetPosition, ee.rc.xTransform.v2Pos) / fUpDistance;
							if ((int)fFraction == 14)
							{
								ee.bPlayedSound = true;
								SoG.CAS.SoundSystem.PlayInterfaceCue("BridgePieceCrash");
							}
							if((int)fFraction == 1)
							{
								ee.bPlayedSound = true;
								SoG.CAS.SoundSystem.PlayInterfaceCue("BridgePieceCrash_Short");
							}
						}

						// Shared by the smoke and trail effects so they line up with the direction
						// of travel.
						float fRotationRadians = Utility.Vector2ToRadiansReverse(v2AnimateDir) - MathHelper.Pi;

						byte bAnimationDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2AnimateDir);

						if (Vector2.Distance(ee.v2TargetPosition, ee.rc.xTransform.v2Pos) <= fUpDistance)
						{
							ee.rc.xTransform.v2Pos = ee.v2TargetPosition;
							ee.iState = 1;
							ee.iCounter = 0;

							// Flat tint for the impact; state 1 changes it at counter 4 and clears
							// it at 8.
							ee.rc.SetEffect(SoG.Program.game.dsxEffects["RenderAsColor"], 10);
							ee.rc.cColor = new Color(19, 62, 74);

							ee.rc.v2OffsetRenderPos = v2AnimateDir;

							List<Vector2> lSmokePositions = new List<Vector2>();
							// Three points along one edge of the block's bounds, chosen by
							// direction; only the middle one (index 1) gets smoke below.
							Rectangle recLumpBounds = ee.rc.GetBounds();
							if (bAnimationDir == 0)
							{
								//Dir = down: displace top.
								lSmokePositions.Add(new Vector2(recLumpBounds.Right, recLumpBounds.Top));
								lSmokePositions.Add(new Vector2(recLumpBounds.Center.X, recLumpBounds.Top));
								lSmokePositions.Add(new Vector2(recLumpBounds.Left, recLumpBounds.Top));
							}
							else if( bAnimationDir == 1)
							{
								//Dir = left: displace right
								lSmokePositions.Add(new Vector2(recLumpBounds.Right, recLumpBounds.Bottom));
								lSmokePositions.Add(new Vector2(recLumpBounds.Right, recLumpBounds.Center.Y));
								lSmokePositions.Add(new Vector2(recLumpBounds.Right, recLumpBounds.Top));
							}
							else if( bAnimationDir == 2)
							{
								//Dir = up: displace bottom
								lSmokePositions.Add(new Vector2(recLumpBounds.Left, recLumpBounds.Bottom - 9));
								lSmokePositions.Add(new Vector2(recLumpBounds.Center.X, recLumpBounds.Bottom - 9));
								lSmokePositions.Add(new Vector2(recLumpBounds.Right, recLumpBounds.Bottom - 9));
							}
							else
							{
								//Dir = right: displace left
								lSmokePositions.Add(new Vector2(recLumpBounds.Left, recLumpBounds.Top));
								lSmokePositions.Add(new Vector2(recLumpBounds.Left, recLumpBounds.Center.Y));
								lSmokePositions.Add(new Vector2(recLumpBounds.Left, recLumpBounds.Bottom));
							}

							for (int j = 0; j < 3; j++)
							{
								if (j == 0)
									continue;

								if (j == 1)
								{
									//Animate to central edge!

									Animation anim = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/ElevatorEffect/Assemble/SmokeMid"),
										new Vector2(24, 11 + 6), 4, 9, 34, 29, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);


									// Next(18) gives 0 to 17, so the smoke lands between 15 px
									// above and 2 px below the edge point.
									SoG.SortedAnimated saEffect2 = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(lSmokePositions[j] + new Vector2(0, -15 + SoG.CAS.RandomInVisual.Next(18)), anim));
									saEffect2.xRenderComponent.fRotation = fRotationRadians;
								}
							}


							Dictionary<ushort, Animation> Indexed_Animations = new Dictionary<ushort, Animation>();

							Indexed_Animations[0] = new Animation(0, 1, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/ElevatorEffect/EffectGreen"), new Vector2(0, 0), 2, 21,
							189, 112, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)));
						}
						else
						{
							// Each step leaves a fading ghost at the pre-move position, moved to
							// the background layer.
							SoG.IEffect xGhostEffect = SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(ee.rc.xTransform.v2Pos, ee.rc, new Color(110, 116, 124), 0.11f, 0.6f, -0.008f));
							xGhostEffect.xRenderComponent.Unregister();
							SoG.Program.game.xRenderMaster.RegisterBackground(xGhostEffect.xRenderComponent);

							// A strip 24 px deep along one side of the texture, taken before the
							// move below, so the trails start where the block was.
							Rectangle recMainSmokeHitBox;
							//Let's displace a 24px width on the actual elevator position, move it up by 24 px and call it a day!
							if (bAnimationDir == 0)
							{
								//Dir = down: displace top.
								recMainSmokeHitBox = new Rectangle((int)ee.rc.xTransform.v2Pos.X, (int)ee.rc.xTransform.v2Pos.Y + ee.rc.txTexture.Height - (int)fUpDistance, ee.rc.txTexture.Width, (int)fUpDistance);
							}
							else if( bAnimationDir == 1)
							{
								//Dir = left: displace left
								recMainSmokeHitBox = new Rectangle((int)ee.rc.xTransform.v2Pos.X, (int)ee.rc.xTransform.v2Pos.Y, (int)fUpDistance, ee.rc.txTexture.Height);
							}
							else if( bAnimationDir == 2)
							{
								//Dir = up: displace bottom
								recMainSmokeHitBox = new Rectangle((int)ee.rc.xTransform.v2Pos.X, (int)ee.rc.xTransform.v2Pos.Y, ee.rc.txTexture.Width, (int)fUpDistance);
							}
							else
							{
								//Dir = right: displace right
								recMainSmokeHitBox = new Rectangle((int)ee.rc.xTransform.v2Pos.X + ee.rc.txTexture.Width - (int)fUpDistance, (int)ee.rc.xTransform.v2Pos.Y, (int)fUpDistance, ee.rc.txTexture.Height);
							}

							ee.rc.xTransform.v2Pos += v2AnimateDir * fUpDistance;

							List<Animation> lxEffects = new List<Animation>();
							lxEffects.Add(new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/ElevatorEffect/Assemble/TrailA"), new Vector2(20, 1), 4, 7, 40, 2, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
							lxEffects.Add(new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/ElevatorEffect/Assemble/TrailB"), new Vector2(23, 2), 4, 5, 46, 4, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
							lxEffects.Add(new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/ElevatorEffect/Assemble/TrailC"), new Vector2(15, 3), 4, 6, 30, 6, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
							lxEffects.Add(new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/ElevatorEffect/Assemble/ParticleA"), new Vector2(4, 4), 4, 6, 8, 8, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
							lxEffects.Add(new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/ElevatorEffect/Assemble/ParticleB"), new Vector2(4, 4), 4, 6, 8, 8, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));

							// Five animations, two copies each: ten effects per step at random
							// points in the strip. They move along the direction and are redrawn
							// in the below-sorted layer at 40% alpha.
							foreach (Animation anim in lxEffects)
							{
								for (int j = 0; j < 2; j++)
								{
									Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(recMainSmokeHitBox, SoG.CAS.RandomInVisual);

									SoG._Effect_MovingAnimated meEffect = SoG.Program.game._EffectMaster_AddEffect(SoG._Effect_MovingAnimated.CreateChameleon(v2Pos, anim, v2AnimateDir, 120, 0, new Vector2(1), SoG.RenderMaster.SubRenderLayer.BelowSorted));
									meEffect.xRenderComponent.fRotation = fRotationRadians;
									meEffect.xRenderComponent.Unregister();

									meEffect.xRenderComponent.fAlpha = 0.4f;
									SoG.Program.game.xRenderMaster.RegisterBelowSorted(meEffect.xRenderComponent, 0);
								}
							}
						}
					}
					else if (ee.iState == 1)
					{
						// Timeline from the counter reset at arrival: tint at 4, clear the tint
						// and show the secondary outline at 8, grow at 12, fade at 16, remove at
						// 20. The render offset swaps between plus and minus the direction to make
						// a jolt.
						if (ee.iCounter == 4)
						{
							ee.rc.cColor = new Color(232, 218, 243);
						}
						else if (ee.iCounter == 8)
						{
							ee.rc.ClearEffect();
							ee.rc.cColor = Color.White;
							ee.rc.v2OffsetRenderPos = v2AnimateDir * -1f;
							// Adds 5 px to each dimension; for example, a 50 px wide texture
							// scales by 1.1 to 55 px.
							ee.rcSecondary.v2Scale = Vector2.One + new Vector2(5f / ee.rcSecondary.txTexture.Width, 5f / ee.rcSecondary.txTexture.Height);
							ee.rcSecondary.SetEffect(SoG.Program.game.dsxEffects["RenderAsColor"], 10);
							ee.rcSecondary.cColor = new Color(255, 233, 198);
							ee.rcSecondary.fAlpha = 0.75f;
							ee.rcSecondary.xTransform.v2Pos = ee.rc.xTransform.v2Pos + Utility.PointToVector2(ee.rc.txTexture.Bounds.Center);
						}
						else if (ee.iCounter == 12)
						{
							ee.rc.v2OffsetRenderPos = v2AnimateDir;
							ee.rcSecondary.v2Scale = Vector2.One + new Vector2(10f / ee.rcSecondary.txTexture.Width, 10f / ee.rcSecondary.txTexture.Height);
							ee.rcSecondary.cColor = new Color(36, 159, 161);
							ee.rcSecondary.fAlpha = 0.5f;
						}
						else if (ee.iCounter == 16)
						{
							ee.rcSecondary.fAlpha = 0.25f;
							ee.rc.v2OffsetRenderPos = v2AnimateDir * -1f;
						}
						else if (ee.iCounter == 20)
						{
							// After 20 nothing more changes, though the extension stays in the
							// list and its counter keeps rising.
							ee.rcSecondary.Unregister();
							ee.rc.v2OffsetRenderPos = Vector2.Zero;
						}
					}
				}
			}
		}
	}
}
